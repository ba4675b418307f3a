using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Elder.Core.Helper;
using Elder.Core.Properties;

namespace Elder.Core.Audio
{
    /// <summary>
    /// Encapsulates functionality provided by Microsoft.Xna.Framework.Media.MediaPlayer and XNA's media collection and meta data objects.
    /// To play songs from the media library, use the Play method overloads.
    /// </summary>
    public partial class MediaManager : GameComponent
    {
        public delegate void SongCallback(Song song);

        public delegate void StateCallback(MediaState state);

        private MediaLibrary mediaLibrary;

        public MediaManager(Game game)
            : base(game)
        {
            mediaLibrary = new MediaLibrary();
            MediaPlayer.ActiveSongChanged += Song_ActiveSongChanged;
            MediaPlayer.MediaStateChanged += Song_StateChanged;
        }

        private void Song_ActiveSongChanged(object sender, EventArgs e)
        {
            // The event is raised only when there is a current song and library usage is not Off,
            // so subscribers never receive a null song.
            if (OnSongChanged != null && ActiveSong != null)
                if (GameManager.Instance.Settings.Audio_MediaLibraryUsage != MediaLibraryType.Off)
                    OnSongChanged(ActiveSong);
        }

        private void Song_StateChanged(object sender, EventArgs e)
        {
            // This is suppressed while library usage is Off, so state changes caused by other code
            // do not reach subscribers in that mode.
            if (OnStateChanged != null)
                if (GameManager.Instance.Settings.Audio_MediaLibraryUsage != MediaLibraryType.Off)
                    OnStateChanged(MediaPlayer.State);
        }

        /// <summary>
        /// Gets the currently playing song.
        /// </summary>
        public Song ActiveSong
        {
            // This returns null when the queue has no active song.
            get { return MediaPlayer.Queue.ActiveSong; }
        }

        /// <summary>
        /// Gets the media library albums.
        /// </summary>
        public AlbumCollection Albums
        {
            get { return mediaLibrary.Albums; }
        }

        /// <summary>
        /// Gets the media library artists.
        /// </summary>
        public ArtistCollection Artists
        {
            get { return mediaLibrary.Artists; }
        }

        /// <summary>
        /// Gets the media library genres.
        /// </summary>
        public GenreCollection Genres
        {
            get { return mediaLibrary.Genres; }
        }

        /// <summary>
        /// Gets or sets whether song playback is muted. Affects the Volume property.
        /// </summary>
        public bool IsMuted
        {
            // Muting does not change the stored Volume value; unmuting restores the previous
            // level.
            get { return MediaPlayer.IsMuted; }
            set { MediaPlayer.IsMuted = value; }
        }

        /// <summary>
        /// Gets or sets whether song playback is paused. Affects the State property.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return MediaPlayer.State == MediaState.Paused;
            }
            // Only two transitions are acted on: Paused to resumed, and Playing to paused.
            // Assigning while Stopped changes nothing, so IsPaused stays false afterwards.
            set
            {
                if (MediaPlayer.State == MediaState.Paused)
                {
                    if (!value)
                        MediaPlayer.Resume();
                }
                else if (MediaPlayer.State == MediaState.Playing)
                {
                    if (value)
                        MediaPlayer.Pause();
                }
            }
        }

        /// <summary>
        /// Gets whether the song is currently playing. Tied to State property.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return MediaPlayer.State != MediaState.Stopped;
            }
            // False stops playback. True resumes a paused song or starts library playback from a
            // stopped state, and it does nothing while already playing.
            set
            {
                if (!value) Stop();
                else if (MediaPlayer.State == MediaState.Paused) MediaPlayer.Resume();
                else if (MediaPlayer.State == MediaState.Stopped)
                {
                    // This starts playback from the settings-driven overload, so it follows the
                    // current library usage and source settings, including doing nothing when
                    // usage is Off.
                    Play();
                }
            }
        }

        /// <summary>
        /// Gets the media library playlists.
        /// </summary>
        public PlaylistCollection Playlists
        {
            get { return mediaLibrary.Playlists; }
        }

        /// <summary>
        /// Gets the position within the active song.
        /// </summary>
        public TimeSpan Position
        {
            // This is the position within the active song only; it resets when the song changes or
            // playback stops.
            get { return MediaPlayer.PlayPosition; }
        }

        /// <summary>
        /// Gets the song playback queue.
        /// </summary>
        public MediaQueue Queue
        {
            get { return MediaPlayer.Queue; }
        }

        /// <summary>
        /// Gets or sets whether song playback repeats on completion. Used for the default playlist only.
        /// </summary>
        public bool UseRepeat
        {
            // These settings apply to the player itself, so they persist across queue changes
            // until they are changed again, including by Play().
            get { return MediaPlayer.IsRepeating; }
            set { MediaPlayer.IsRepeating = value; }
        }

        /// <summary>
        /// Gets or sets whether song playback shuffles on song changed. Used for the default playlist only.
        /// </summary>
        public bool UseShuffle
        {
            get { return MediaPlayer.IsShuffled; }
            set { MediaPlayer.IsShuffled = value; }
        }

        /// <summary>
        /// Gets or sets playback volume. Affected by IsMuted property.
        /// </summary>
        public float Volume
        {
            // Volume uses a 0 to 100 scale while MediaPlayer.Volume uses 0 to 1, so both
            // directions convert by 100; for example, setting 50 stores 0.5 and reading 0.5
            // returns 50.
            get { return MediaPlayer.Volume * 100f; }
            set { MediaPlayer.Volume = value / 100f; }
        }

        /// <summary>
        /// Occurs when the active song has changed.
        /// </summary>
        public event SongCallback OnSongChanged;

        /// <summary>
        /// Occurs when the playback state has changed. Excludes play position.
        /// </summary>
        public event StateCallback OnStateChanged;

        /// <summary>
        /// Moves to the next song in the queue.
        /// </summary>
        public void Next()
        {
            MediaPlayer.MoveNext();
        }

        /// <summary>
        /// Plays songs from the media library, depending on the library usage and source settings.
        /// </summary>
        public void Play()
        {
            // Apply playlist settings.
            MediaPlayer.IsShuffled = GameManager.Instance.Settings.Audio_UseMediaLibraryShuffle;
            // Shuffle and repeat are copied from settings before the queue is replaced, so the new
            // queue starts with the current settings; the other Play overloads leave them
            // unchanged.
            MediaPlayer.IsRepeating = GameManager.Instance.Settings.Audio_UseMediaLibraryRepeat;

            // The meaning of source depends on the library usage: it indexes playlists, albums,
            // artists, genres or songs. It is not used for Unfiltered or Off.
            int source = GameManager.Instance.Settings.Audio_MediaLibrarySource;

            // Playback is stopped before the switch, so usage Off ends any current song instead of
            // leaving it playing.
            Stop();

            MediaLibraryType library = GameManager.Instance.Settings.Audio_MediaLibraryUsage;

            switch (library)
            {
                case MediaLibraryType.Playlist:
                    // Play the songs in the selected playlist.
                    MediaPlayer.Play(mediaLibrary.Playlists[source].Songs, 0);
                    break;

                case MediaLibraryType.Album:
                    // Play the songs in the selected album.
                    MediaPlayer.Play(mediaLibrary.Albums[source].Songs, 0);
                    break;

                case MediaLibraryType.Artist:
                    // Play the songs by the selected artist.
                    MediaPlayer.Play(mediaLibrary.Artists[source].Songs, 0);
                    break;

                case MediaLibraryType.Genre:
                    // Play the songs in the selected genre.
                    MediaPlayer.Play(mediaLibrary.Genres[source].Songs, 0);
                    break;

                case MediaLibraryType.Songs:
                    // This plays a single song rather than a collection, so the queue holds only
                    // that song.
                    MediaPlayer.Play(mediaLibrary.Songs[source]);
                    break;

                case MediaLibraryType.Unfiltered:
                    // All songs are queued, always starting at the first one whatever the shuffle
                    // setting; shuffle then affects only the order after that.
                    MediaPlayer.Play(mediaLibrary.Songs, 0);
                    break;

                case MediaLibraryType.Off:
                    // Do nothing.
                    break;
            }
        }

        /// <summary>
        /// Plays a specific song.
        /// </summary>
        /// <param name="song">Song to play.</param>
        public void Play(Song song)
        {
            // Playback is stopped even when song is null, so a null argument just leaves the
            // player stopped.
            Stop();

            if (song != null)
                MediaPlayer.Play(song);
        }

        /// <summary>
        /// Plays media library song(s), depending on the specified LibraryType.
        /// </summary>
        /// <param name="type">Library entry type.</param>
        public void Play(MediaLibraryType type)
        {
            // Start at a random song if shuffle is turned on.
            bool shuffle = GameManager.Instance.Settings.Audio_UseMediaLibraryShuffle;

            // Playback is stopped first, so usage Off, a type with no case here, or a type with
            // nothing to choose from leaves the player stopped.
            Stop();

            // Each collection case picks a random item of that type. The starting song within it
            // is random only when shuffle is enabled, and otherwise it is the first song.
            switch (type)
            {
                case MediaLibraryType.Playlist:
                    // Random playlist.
                    if (mediaLibrary.Playlists.Count == 0) break;
                    int playlist = MathUtils.Randomizer.Next(0, mediaLibrary.Playlists.Count);
                    MediaPlayer.Play(mediaLibrary.Playlists[playlist].Songs, shuffle ? MathUtils.Randomizer.Next(0, mediaLibrary.Playlists[playlist].Songs.Count) : 0);
                    break;

                case MediaLibraryType.Album:
                    // Random album.
                    if (mediaLibrary.Albums.Count == 0) break;
                    int album = MathUtils.Randomizer.Next(0, mediaLibrary.Albums.Count);
                    MediaPlayer.Play(mediaLibrary.Albums[album].Songs, shuffle ? MathUtils.Randomizer.Next(0, mediaLibrary.Albums[album].Songs.Count) : 0);
                    break;

                case MediaLibraryType.Artist:
                    // Random artist.
                    if (mediaLibrary.Artists.Count == 0) break;
                    int artist = MathUtils.Randomizer.Next(0, mediaLibrary.Artists.Count);
                    MediaPlayer.Play(mediaLibrary.Artists[artist].Songs, shuffle ? MathUtils.Randomizer.Next(0, mediaLibrary.Artists[artist].Songs.Count) : 0);
                    break;

                case MediaLibraryType.Genre:
                    // Random genre.
                    if (mediaLibrary.Genres.Count == 0) break;
                    int genre = MathUtils.Randomizer.Next(0, mediaLibrary.Genres.Count);
                    MediaPlayer.Play(mediaLibrary.Genres[genre].Songs, shuffle ? MathUtils.Randomizer.Next(0, mediaLibrary.Genres[genre].Songs.Count) : 0);
                    break;

                case MediaLibraryType.Songs:
                    // Random song.
                    if (mediaLibrary.Songs.Count == 0) break;
                    int song = MathUtils.Randomizer.Next(0, mediaLibrary.Songs.Count);
                    MediaPlayer.Play(mediaLibrary.Songs[song]);
                    break;

                case MediaLibraryType.Unfiltered:
                    // All songs, starting at a random one.
                    int unfiltered = MathUtils.Randomizer.Next(0, mediaLibrary.Songs.Count);
                    MediaPlayer.Play(mediaLibrary.Songs, unfiltered);
                    break;

                case MediaLibraryType.Off:
                    //Do nothing.
                    break;
            }
        }

        /// <summary>
        /// Plays media library song(s), depending on the specified type and source.
        /// </summary>
        /// <param name="type">Library entry type.</param>
        /// <param name="source">Song, artist, album, or genre ID to play songs from.</param>
        public void Play(MediaLibraryType type, int source)
        {
            // When shuffle is enabled, the starting index within the chosen collection is random;
            // otherwise playback starts at index 0.
            bool random = GameManager.Instance.Settings.Audio_UseMediaLibraryShuffle;

            Stop();

            // The source value indexes the collection that matches type, so the same number
            // selects different items for different types.
            switch (type)
            {
                case MediaLibraryType.Playlist:
                    // Play the songs from the specified playlist ID.
                    MediaPlayer.Play(mediaLibrary.Playlists[source].Songs, random ? MathUtils.Randomizer.Next(0, mediaLibrary.Playlists[source].Songs.Count) : 0);
                    break;

                case MediaLibraryType.Album:
                    // Play the songs from the specified album ID.
                    MediaPlayer.Play(mediaLibrary.Albums[source].Songs, random ? MathUtils.Randomizer.Next(0, mediaLibrary.Albums[source].Songs.Count) : 0);
                    break;

                case MediaLibraryType.Artist:
                    // Play the songs from the specified artist ID.
                    MediaPlayer.Play(mediaLibrary.Artists[source].Songs, random ? MathUtils.Randomizer.Next(0, mediaLibrary.Artists[source].Songs.Count) : 0);
                    break;

                case MediaLibraryType.Genre:
                    // Play the songs from the specified genre ID.
                    MediaPlayer.Play(mediaLibrary.Genres[source].Songs, random ? MathUtils.Randomizer.Next(0, mediaLibrary.Genres[source].Songs.Count) : 0);
                    break;

                case MediaLibraryType.Songs:
                    // Play the specified song ID.
                    MediaPlayer.Play(mediaLibrary.Songs[source]);
                    break;

                case MediaLibraryType.Unfiltered:
                    // Play all songs.
                    MediaPlayer.Play(mediaLibrary.Songs, random ? MathUtils.Randomizer.Next(0, mediaLibrary.Songs.Count) : 0);
                    break;

                case MediaLibraryType.Off:
                    // Do nothing.
                    break;
            }
        }

        /// <summary>
        /// Populates a list of media library item names, depending on the specified type.
        /// </summary>
        /// <param name="type">Library entry type.</param>
        /// <param name="separator">Optional delimiter to use.</param>
        /// <param name="result">Output list.</param>
        public void PopulateList(MediaLibraryType type, string separator, out string result)
        {
            // Starting from an empty string means that Unfiltered, Off, or an empty collection all
            // give an empty result.
            result = String.Empty;

            // A null or empty separator falls back to a comma and a space.
            if (String.IsNullOrEmpty(separator)) separator = ", ";

            switch (type)
            {
                case MediaLibraryType.Album:
                    for (int i = 0; i < mediaLibrary.Albums.Count; )
                    {
                        // The separator is appended after every name, including the last one; for
                        // example, albums "A" and "B" give "A, B, ".
                        result += mediaLibrary.Albums[i].Name + separator;
                        i++;
                    }
                    break;

                case MediaLibraryType.Artist:
                    for (int j = 0; j < mediaLibrary.Artists.Count; )
                    {
                        result += mediaLibrary.Artists[j].Name + separator;
                        j++;
                    }
                    break;

                case MediaLibraryType.Genre:
                    for (int k = 0; k < mediaLibrary.Genres.Count; )
                    {
                        result += mediaLibrary.Genres[k].Name + separator;
                        k++;
                    }
                    break;

                case MediaLibraryType.Playlist:
                    for (int l = 0; l < mediaLibrary.Playlists.Count; )
                    {
                        result += mediaLibrary.Playlists[l].Name + separator;
                        l++;
                    }
                    break;

                case MediaLibraryType.Songs:
                    for (int m = 0; m < mediaLibrary.Songs.Count; )
                    {
                        result += mediaLibrary.Songs[m].Name + separator;
                        m++;
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves to the previous song in the queue.
        /// </summary>
        public void Previous()
        {
            MediaPlayer.MovePrevious();
        }

        /// <summary>
        /// Stops and resets playback.
        /// </summary>
        public void Stop()
        {
            MediaPlayer.Stop();
        }
    }
}
