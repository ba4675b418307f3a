/*
 * Declares the four vectors a sound source reports to place it in 3D, and the int-backed media
 * library views from Off to Songs.
 */
using Microsoft.Xna.Framework;

namespace Elder.Core.Audio
{
    public interface IAudioEmitter
    {
        Vector3 SoundPosition { get; }

        Vector3 SoundForward { get; }

        Vector3 SoundUp { get; }

        Vector3 SoundVelocity { get; }
    }

    public enum MediaLibraryType : int
    {
        Off = 0,
        Unfiltered = 1,
        Artist = 2,
        Album = 3,
        Genre = 4,
        Playlist = 5,
        Songs = 6,
    }
}
