// Part of the XNA 3.1 stand-in (stubs/Xna): AudioListener and AudioEmitter (3D positions for cues and sound effects).
namespace Microsoft.Xna.Framework.Audio
{
    public class AudioListener
    {
        public Vector3 Position { get; set; }
    }

    public class AudioEmitter
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; } = new Vector3(0f, 0f, -1f);
        public Vector3 Up { get; set; } = new Vector3(0f, 1f, 0f);
        public Vector3 Velocity { get; set; }
    }
}
