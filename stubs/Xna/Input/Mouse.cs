// Part of the XNA 3.1 stand-in (stubs/Xna): Mouse and MouseState, fed by the game window's mouse events.
using System;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released = 0, Pressed = 1 }

    public struct MouseState
    {

        public int X { get; internal set; }
        public int Y { get; internal set; }
        public int ScrollWheelValue { get; internal set; }
        public ButtonState LeftButton { get; internal set; }
        public ButtonState MiddleButton { get; internal set; }
        public ButtonState RightButton { get; internal set; }
        public ButtonState XButton1 { get; internal set; }
        public ButtonState XButton2 { get; internal set; }

        public static bool operator ==(MouseState a, MouseState b) =>
            a.X == b.X && a.Y == b.Y && a.ScrollWheelValue == b.ScrollWheelValue && a.LeftButton == b.LeftButton &&
            a.MiddleButton == b.MiddleButton && a.RightButton == b.RightButton && a.XButton1 == b.XButton1 && a.XButton2 == b.XButton2;
        public static bool operator !=(MouseState a, MouseState b) => !(a == b);
        public override bool Equals(object obj) => obj is MouseState other && this == other;
        public override int GetHashCode() => X ^ (Y << 16) ^ ScrollWheelValue;
    }

    /// <summary>
    /// XNA's Mouse also offers SetPosition and WindowHandle, which this stub lacks. Here the state
    /// changes only through SetFromWindow and ReleaseButtons.
    /// </summary>
    public static class Mouse
    {
        static readonly object gate = new object();
        static MouseState state;

        // Position relative to the game window's client area; the wheel value accumulates (120 per notch).
        public static MouseState GetState()
        {
            lock (gate) return state;
        }

        internal static void SetFromWindow(int x, int y, MouseButtons? button, bool down, int wheelDelta)
        {
            lock (gate)
            {
                state.X = x;
                state.Y = y;
                state.ScrollWheelValue += wheelDelta;
                if (button == null) return;
                ButtonState bs = down ? ButtonState.Pressed : ButtonState.Released;
                switch (button.Value)
                {
                    case MouseButtons.Left: state.LeftButton = bs; break;
                    case MouseButtons.Middle: state.MiddleButton = bs; break;
                    case MouseButtons.Right: state.RightButton = bs; break;
                    case MouseButtons.XButton1: state.XButton1 = bs; break;
                    case MouseButtons.XButton2: state.XButton2 = bs; break;
                }
            }
        }

        internal static void ReleaseButtons()
        {
            lock (gate)
            {
                state.LeftButton = state.MiddleButton = state.RightButton = ButtonState.Released;
                state.XButton1 = state.XButton2 = ButtonState.Released;
            }
        }
    }
}
