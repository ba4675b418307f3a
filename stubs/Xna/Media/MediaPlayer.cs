// Part of the XNA 3.1 stand-in (stubs/Xna): MediaPlayer, MediaQueue, MediaState.
// Silent: the player keeps its state, queue, volume and position, and raises its events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped = 0, Playing = 1, Paused = 2 }

    public sealed class MediaQueue
    {
        internal List<Song> Songs = new List<Song>();
        internal int Index = -1;

        internal MediaQueue() { }

        public Song ActiveSong
        {
            get { lock (MediaPlayer.Gate) return Index >= 0 && Index < Songs.Count ? Songs[Index] : null; }
        }
    }

    public static class MediaPlayer
    {
        internal static readonly object Gate = new object();
        static readonly MediaQueue queue = new MediaQueue();
        /// <summary>
        /// The Stopwatch keeps counting with no song length to stop it. XNA moves to the next
        /// queued song when one ends and raises ActiveSongChanged, but here the queue moves only
        /// through MoveNext or MovePrevious.
        /// </summary>
        static readonly Stopwatch position = new Stopwatch();
        static readonly Random random = new Random();
        static MediaState state = MediaState.Stopped;
        static float volume = 1f;
        static bool isMuted, isRepeating, isShuffled;

        public static event EventHandler ActiveSongChanged;
        public static event EventHandler MediaStateChanged;

        public static MediaQueue Queue => queue;

        public static MediaState State
        {
            get { lock (Gate) return state; }
        }

        public static TimeSpan PlayPosition
        {
            get { lock (Gate) return state == MediaState.Stopped ? TimeSpan.Zero : position.Elapsed; }
        }

        public static float Volume
        {
            get { lock (Gate) return volume; }
            set { lock (Gate) volume = MathHelper.Clamp(value, 0f, 1f); }
        }

        public static bool IsMuted
        {
            get { lock (Gate) return isMuted; }
            set { lock (Gate) isMuted = value; }
        }

        public static bool IsRepeating
        {
            get { lock (Gate) return isRepeating; }
            set { lock (Gate) isRepeating = value; }
        }

        public static bool IsShuffled
        {
            get { lock (Gate) return isShuffled; }
            set { lock (Gate) isShuffled = value; }
        }

        public static void Play(Song song)
        {
            if (song == null) throw new ArgumentNullException(nameof(song));
            Start(new List<Song> { song }, 0);
        }

        // An empty collection empties the queue and stops.
        public static void Play(SongCollection songs, int index)
        {
            if (songs == null) throw new ArgumentNullException(nameof(songs));
            if (songs.Count > 0 && (index < 0 || index >= songs.Count)) throw new ArgumentOutOfRangeException(nameof(index));
            Start(songs.ToList(), songs.Count > 0 ? index : -1);
        }

        public static void Pause()
        {
            Change(() =>
            {
                if (state != MediaState.Playing) return false;
                position.Stop();
                state = MediaState.Paused;
                return false;
            });
        }

        public static void Resume()
        {
            Change(() =>
            {
                if (state != MediaState.Paused) return false;
                position.Start();
                state = MediaState.Playing;
                return false;
            });
        }

        public static void Stop()
        {
            Change(() =>
            {
                position.Reset();
                state = MediaState.Stopped;
                return false;
            });
        }

        // Next song (a random other one when shuffled); past the end, back to the first when
        // repeating, else the player stops.
        public static void MoveNext()
        {
            Change(() =>
            {
                int count = queue.Songs.Count;
                if (count == 0) return false;
                int next;
                if (isShuffled && count > 1)
                {
                    next = random.Next(count - 1);
                    if (next >= queue.Index) next++;
                }
                else next = queue.Index + 1;
                if (next >= count)
                {
                    if (!isRepeating)
                    {
                        position.Reset();
                        state = MediaState.Stopped;
                        return false;
                    }
                    next = 0;
                }
                return StartAt(next);
            });
        }

        public static void MovePrevious()
        {
            Change(() =>
            {
                int count = queue.Songs.Count;
                if (count == 0) return false;
                int previous = queue.Index - 1;
                if (previous < 0) previous = isRepeating ? count - 1 : 0;
                return StartAt(previous);
            });
        }

        static void Start(List<Song> songs, int index)
        {
            Change(() =>
            {
                bool hadSong = queue.Index >= 0;
                queue.Songs = songs;
                queue.Index = -1;
                if (index >= 0) return StartAt(index);
                position.Reset();
                state = MediaState.Stopped;
                return hadSong;
            });
        }

        // Makes the song at index active and playing from the start; returns whether the active song changed.
        static bool StartAt(int index)
        {
            bool changed = queue.Index != index;
            queue.Index = index;
            queue.Songs[index].PlayCount++;
            position.Restart();
            state = MediaState.Playing;
            return changed;
        }

        // Runs a change under the lock, then raises the events for what changed.
        static void Change(Func<bool> action)
        {
            bool songChanged;
            MediaState before, after;
            lock (Gate)
            {
                before = state;
                songChanged = action();
                after = state;
            }
            if (songChanged) ActiveSongChanged?.Invoke(null, EventArgs.Empty);
            if (before != after) MediaStateChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
