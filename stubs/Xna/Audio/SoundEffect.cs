// Part of the XNA 3.1 stand-in (stubs/Xna): SoundEffect (silent; what ContentManager gives for a sound asset).
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect : IDisposable
    {
        static float masterVolume = 1f;

        internal SoundEffect(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; set; }
        public TimeSpan Duration => TimeSpan.Zero;
        public bool IsDisposed { get; private set; }

        public static float MasterVolume
        {
            get => masterVolume;
            set
            {
                if (value < 0f || value > 1f) throw new ArgumentOutOfRangeException(nameof(value));
                masterVolume = value;
            }
        }

        public static float DistanceScale { get; set; } = 1f;
        public static float DopplerScale { get; set; } = 1f;
        public static float SpeedOfSound { get; set; } = 343.5f;

        public bool Play() => Play(1f, 0f, 0f);

        public bool Play(float volume, float pitch, float pan)
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(SoundEffect));
            return true;
        }

        public void Dispose() => IsDisposed = true;
    }
}
