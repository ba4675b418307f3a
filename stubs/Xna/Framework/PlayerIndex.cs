// Part of the XNA 3.1 stand-in (stubs/Xna): PlayerIndex.
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One = 0, Two = 1, Three = 2, Four = 3 }
}
