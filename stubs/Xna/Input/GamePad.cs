// Part of the XNA 3.1 stand-in (stubs/Xna): GamePad (no pad is ever connected) and its state types.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// XNA's GamePadDeadZone also defines None and Circular; only IndependentAxes exists in this
    /// stub.
    /// </summary>
    public enum GamePadDeadZone { IndependentAxes = 1 }

    public struct GamePadButtons
    {
        public ButtonState A { get; internal set; }
        public ButtonState B { get; internal set; }
        public ButtonState Back { get; internal set; }
        public ButtonState LeftShoulder { get; internal set; }
        public ButtonState LeftStick { get; internal set; }
        public ButtonState RightShoulder { get; internal set; }
        public ButtonState RightStick { get; internal set; }
        public ButtonState Start { get; internal set; }
        public ButtonState X { get; internal set; }
        public ButtonState Y { get; internal set; }
    }

    public struct GamePadDPad
    {
        public ButtonState Up { get; internal set; }
        public ButtonState Down { get; internal set; }
        public ButtonState Left { get; internal set; }
        public ButtonState Right { get; internal set; }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; internal set; }
        public Vector2 Right { get; internal set; }
    }

    public struct GamePadTriggers
    {
        public float Left { get; internal set; }
        public float Right { get; internal set; }
    }

    public struct GamePadState
    {
        public bool IsConnected { get; internal set; }
        public GamePadButtons Buttons { get; internal set; }
        public GamePadDPad DPad { get; internal set; }
        public GamePadThumbSticks ThumbSticks { get; internal set; }
        public GamePadTriggers Triggers { get; internal set; }
    }

    /// <summary>
    /// This struct has no members here. XNA's GamePadCapabilities reports IsConnected, GamePadType
    /// and per-control Has flags.
    /// </summary>
    public struct GamePadCapabilities
    {
    }

    public static class GamePad
    {
        static readonly float[] leftMotor = new float[4], rightMotor = new float[4];

        public static GamePadState GetState(PlayerIndex playerIndex) => GetState(playerIndex, GamePadDeadZone.IndependentAxes);

        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZoneMode)
        {
            Check(playerIndex);
            return new GamePadState();
        }

        public static GamePadCapabilities GetCapabilities(PlayerIndex playerIndex)
        {
            Check(playerIndex);
            return new GamePadCapabilities();
        }

        // Keeps the values; returns false, as XNA does for a pad that is not connected.
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            Check(playerIndex);
            lock (GamePad.leftMotor)
            {
                GamePad.leftMotor[(int)playerIndex] = MathHelper.Clamp(leftMotor, 0f, 1f);
                GamePad.rightMotor[(int)playerIndex] = MathHelper.Clamp(rightMotor, 0f, 1f);
            }
            return false;
        }

        static void Check(PlayerIndex playerIndex)
        {
            if ((int)playerIndex < 0 || (int)playerIndex > 3) throw new ArgumentOutOfRangeException(nameof(playerIndex));
        }
    }
}
