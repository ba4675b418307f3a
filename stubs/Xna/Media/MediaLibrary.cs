// Part of the XNA 3.1 stand-in (stubs/Xna): MediaLibrary, the audio files under $XNA_MEDIA_LIBRARY.
//
// Layout <root>/<Artist>/<Album>/<file>: a file's artist and album are the two folders above it
// (a name is empty where the file lies higher up, and such a song joins no artist or album).
// Playlists are the .m3u/.m3u8 files under the root, listing library files. No tags are read,
// so there are no genres. Without the variable (or the folder) the library is empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary : IDisposable
    {
        const string RootVariable = "XNA_MEDIA_LIBRARY";
        static readonly string[] audioExtensions = { ".mp3", ".wma", ".wav", ".ogg", ".m4a", ".flac", ".aac" };

        public MediaLibrary()
        {
            string root = Environment.GetEnvironmentVariable(RootVariable);
            var songs = new List<Song>();
            var playlists = new List<Playlist>();
            if (!string.IsNullOrEmpty(root) && Directory.Exists(root))
            {
                root = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string[] files = SafeFiles(root);
                var artists = new Dictionary<string, Artist>(StringComparer.Ordinal);
                var albums = new Dictionary<string, Album>(StringComparer.Ordinal);
                // A file counts as a song by its extension alone, without being opened. XNA's
                // MediaLibrary lists only what the platform's media library holds.
                foreach (string file in files.Where(f => audioExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())))
                {
                    string albumDir = Path.GetDirectoryName(file);
                    string artistDir = albumDir == root ? null : Path.GetDirectoryName(albumDir);
                    string albumName = albumDir == root ? string.Empty : Path.GetFileName(albumDir);
                    string artistName = artistDir == null || artistDir.Length < root.Length ? string.Empty
                        : artistDir == root ? string.Empty : Path.GetFileName(artistDir);
                    if (!artists.TryGetValue(artistName, out Artist artist)) artists[artistName] = artist = new Artist(artistName);
                    string albumKey = artistName + "\0" + albumName;
                    if (!albums.TryGetValue(albumKey, out Album album)) albums[albumKey] = album = new Album(albumName, artist);
                    songs.Add(new Song(file, Path.GetFileNameWithoutExtension(file), artist, album));
                }
                songs = songs.OrderBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase).ThenBy(s => s.FilePath, StringComparer.Ordinal).ToList();

                foreach (Album album in albums.Values)
                    album.Songs = new SongCollection(songs.Where(s => s.Album == album));
                foreach (Artist artist in artists.Values)
                {
                    artist.Songs = new SongCollection(songs.Where(s => s.Artist == artist));
                    artist.Albums = new AlbumCollection(albums.Values.Where(a => a.Artist == artist && a.Name.Length > 0).OrderBy(a => a.Name, StringComparer.CurrentCultureIgnoreCase));
                }
                Artists = new ArtistCollection(artists.Values.Where(a => a.Name.Length > 0).OrderBy(a => a.Name, StringComparer.CurrentCultureIgnoreCase));
                Albums = new AlbumCollection(albums.Values.Where(a => a.Name.Length > 0).OrderBy(a => a.Name, StringComparer.CurrentCultureIgnoreCase).ThenBy(a => a.Artist.Name, StringComparer.CurrentCultureIgnoreCase));

                var byPath = songs.ToDictionary(s => s.FilePath, StringComparer.Ordinal);
                foreach (string list in files.Where(f => f.EndsWith(".m3u", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".m3u8", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal))
                    playlists.Add(new Playlist(Path.GetFileNameWithoutExtension(list), new SongCollection(ReadPlaylist(list, byPath))));
            }
            Songs = new SongCollection(songs);
            Playlists = new PlaylistCollection(playlists);
            Artists = Artists ?? new ArtistCollection(null);
            Albums = Albums ?? new AlbumCollection(null);
            Genres = new GenreCollection(null);
        }

        public SongCollection Songs { get; }
        public ArtistCollection Artists { get; }
        public AlbumCollection Albums { get; }
        public GenreCollection Genres { get; }
        public PlaylistCollection Playlists { get; }
        public bool IsDisposed { get; private set; }

        public void Dispose() => IsDisposed = true;

        static string[] SafeFiles(string root)
        {
            try { return Directory.GetFiles(root, "*", SearchOption.AllDirectories); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { return new string[0]; }
        }

        static IEnumerable<Song> ReadPlaylist(string list, Dictionary<string, Song> byPath)
        {
            string[] lines;
            try { lines = File.ReadAllLines(list); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { yield break; }
            string dir = Path.GetDirectoryName(list);
            foreach (string raw in lines)
            {
                string line = raw.Trim().TrimStart('\uFEFF');
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string path;
                try { path = Path.GetFullPath(Path.Combine(dir, line.Replace('\\', Path.DirectorySeparatorChar))); }
                catch (Exception) { continue; }
                if (byPath.TryGetValue(path, out Song song)) yield return song;
            }
        }
    }
}
