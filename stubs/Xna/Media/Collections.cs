// Part of the XNA 3.1 stand-in (stubs/Xna): the media library's read-only collections.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class SongCollection : IEnumerable<Song>, IDisposable
    {
        readonly List<Song> items;
        internal SongCollection(IEnumerable<Song> items) { this.items = items == null ? new List<Song>() : new List<Song>(items); }
        public int Count => items.Count;
        public Song this[int index] => items[index];
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public IEnumerator<Song> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class AlbumCollection : IEnumerable<Album>, IDisposable
    {
        readonly List<Album> items;
        internal AlbumCollection(IEnumerable<Album> items) { this.items = items == null ? new List<Album>() : new List<Album>(items); }
        public int Count => items.Count;
        public Album this[int index] => items[index];
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public IEnumerator<Album> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ArtistCollection : IEnumerable<Artist>, IDisposable
    {
        readonly List<Artist> items;
        internal ArtistCollection(IEnumerable<Artist> items) { this.items = items == null ? new List<Artist>() : new List<Artist>(items); }
        public int Count => items.Count;
        public Artist this[int index] => items[index];
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public IEnumerator<Artist> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class GenreCollection : IEnumerable<Genre>, IDisposable
    {
        readonly List<Genre> items;
        internal GenreCollection(IEnumerable<Genre> items) { this.items = items == null ? new List<Genre>() : new List<Genre>(items); }
        public int Count => items.Count;
        public Genre this[int index] => items[index];
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public IEnumerator<Genre> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class PlaylistCollection : IEnumerable<Playlist>, IDisposable
    {
        readonly List<Playlist> items;
        internal PlaylistCollection(IEnumerable<Playlist> items) { this.items = items == null ? new List<Playlist>() : new List<Playlist>(items); }
        public int Count => items.Count;
        public Playlist this[int index] => items[index];
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public IEnumerator<Playlist> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
