// Part of the XNA 3.1 stand-in (stubs/Xna): Song, Artist, Album, Genre, Playlist.
using System;

namespace Microsoft.Xna.Framework.Media
{
    // A song of the media library: one audio file (silent here; Duration is not known without decoding).
    public sealed class Song : IEquatable<Song>, IDisposable
    {
        internal Song(string filePath, string name, Artist artist, Album album)
        {
            FilePath = filePath;
            Name = name;
            Artist = artist;
            Album = album;
        }

        internal string FilePath { get; }
        public string Name { get; }
        public Artist Artist { get; }
        public Album Album { get; }
        /// <summary>
        /// Starts at 0 in every MediaLibrary instance and counts only StartAt calls in this
        /// process. XNA reports the play count that the platform's media library keeps.
        /// </summary>
        public int PlayCount { get; internal set; }
        public bool IsDisposed { get; private set; }

        public void Dispose() => IsDisposed = true;

        public bool Equals(Song other) => !(other is null) && string.Equals(FilePath, other.FilePath, StringComparison.Ordinal);
        public override bool Equals(object obj) => Equals(obj as Song);
        public override int GetHashCode() => FilePath.GetHashCode();
        public override string ToString() => Name;
        public static bool operator ==(Song song1, Song song2) => song1 is null ? song2 is null : song1.Equals(song2);
        public static bool operator !=(Song song1, Song song2) => !(song1 == song2);
    }

    public sealed class Artist : IDisposable
    {
        internal Artist(string name) { Name = name; }

        public string Name { get; }
        public SongCollection Songs { get; internal set; } = new SongCollection(null);
        public AlbumCollection Albums { get; internal set; } = new AlbumCollection(null);
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public override string ToString() => Name;
    }

    public sealed class Album : IDisposable
    {
        internal Album(string name, Artist artist) { Name = name; Artist = artist; }

        public string Name { get; }
        public Artist Artist { get; }
        public SongCollection Songs { get; internal set; } = new SongCollection(null);
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public override string ToString() => Name;
    }

    public sealed class Genre : IDisposable
    {
        internal Genre(string name) { Name = name; }

        public string Name { get; }
        public SongCollection Songs { get; internal set; } = new SongCollection(null);
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public override string ToString() => Name;
    }

    public sealed class Playlist : IDisposable
    {
        internal Playlist(string name, SongCollection songs) { Name = name; Songs = songs; }

        public string Name { get; }
        public SongCollection Songs { get; }
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
        public override string ToString() => Name;
    }
}
