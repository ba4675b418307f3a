// Part of the XNA 3.1 stand-in (stubs/Xna): Keyboard and KeyboardState, fed by the game window's key events.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public struct KeyboardState
    {
        ulong k0, k1, k2, k3;  // one bit per key code 0..255

        public bool IsKeyDown(Keys key)
        {
            int code = (int)key;
            if (code <= 0 || code > 255) return false;
            ulong word = code < 64 ? k0 : code < 128 ? k1 : code < 192 ? k2 : k3;
            return (word & (1UL << (code & 63))) != 0;
        }

        public bool IsKeyUp(Keys key) => !IsKeyDown(key);

        public Keys[] GetPressedKeys()
        {
            var keys = new List<Keys>();
            for (int code = 1; code < 256; code++)
                if (IsKeyDown((Keys)code)) keys.Add((Keys)code);
            return keys.ToArray();
        }

        internal void Set(Keys key, bool down)
        {
            int code = (int)key;
            if (code <= 0 || code > 255) return;
            ulong bit = 1UL << (code & 63);
            switch (code >> 6)
            {
                case 0: k0 = down ? k0 | bit : k0 & ~bit; break;
                case 1: k1 = down ? k1 | bit : k1 & ~bit; break;
                case 2: k2 = down ? k2 | bit : k2 & ~bit; break;
                default: k3 = down ? k3 | bit : k3 & ~bit; break;
            }
        }

        public static bool operator ==(KeyboardState a, KeyboardState b) => a.k0 == b.k0 && a.k1 == b.k1 && a.k2 == b.k2 && a.k3 == b.k3;
        public static bool operator !=(KeyboardState a, KeyboardState b) => !(a == b);
        public override bool Equals(object obj) => obj is KeyboardState other && this == other;
        public override int GetHashCode() => (k0 ^ k1 ^ k2 ^ k3).GetHashCode();
    }

    public static class Keyboard
    {
        static readonly object gate = new object();
        static KeyboardState state;

        public static KeyboardState GetState()
        {
            lock (gate) return state;
        }

        // The PC keyboard serves every player index.
        public static KeyboardState GetState(PlayerIndex playerIndex) => GetState();

        // Stand-in only (no such member in XNA): presses or releases a key without a window, for tests.
        public static void SetKeyDown(Keys key, bool down)
        {
            lock (gate) state.Set(key, down);
        }

        internal static void ReleaseAll()
        {
            lock (gate) state = new KeyboardState();
        }

        // Windows Forms key codes are the virtual-key codes XNA's Keys use; the generic modifier
        // codes map to the left-hand keys (a release frees both sides).
        internal static void SetFromWindow(System.Windows.Forms.Keys keyCode, bool down)
        {
            int code = (int)(keyCode & System.Windows.Forms.Keys.KeyCode);
            lock (gate)
            {
                switch (code)
                {
                    case 16: SetPair(Keys.LeftShift, Keys.RightShift, down); return;
                    case 17: SetPair(Keys.LeftControl, Keys.RightControl, down); return;
                    case 18: SetPair(Keys.LeftAlt, Keys.RightAlt, down); return;
                }
                if (code > 0 && code < 256 && Enum.IsDefined(typeof(Keys), code)) state.Set((Keys)code, down);
            }
        }

        static void SetPair(Keys left, Keys right, bool down)
        {
            state.Set(left, down);
            if (!down) state.Set(right, false);
        }
    }
}
