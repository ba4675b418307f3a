// Part of the XNA 3.1 stand-in (stubs/Xna): SoundEffect (silent; what ContentManager gives for a sound asset).
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect : IDisposable
    {

        internal SoundEffect(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; set; }
        public bool IsDisposed { get; private set; }

        public bool Play() => Play(1f, 0f, 0f);

        public bool Play(float volume, float pitch, float pan)
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(SoundEffect));
            return true;
        }

        public void Dispose() => IsDisposed = true;
    }
}
