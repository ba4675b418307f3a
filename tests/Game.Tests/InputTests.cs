/*
 * Feeds input through the static Mouse and Keyboard of the XNA framework and checks how the game's
 * input layer reads it. A mouse binding must work with no gamepad connected. GetStateOnce must
 * report a held button only on the first update after the press. TextState must stop accepting
 * typed characters at its length limit. Each test releases its keys and buttons in finally,
 * because this input state is shared by every test.
 */
using System.Reflection;
using Elder.Core.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class InputTests
    {
        /// <summary>
        /// Presses or releases the left mouse button as the game window's mouse events do.
        /// </summary>
        static void SetLeftButton(bool down)
        {
            // Reaches the non-public static SetFromWindow by reflection; if no method with that
            // name exists, GetMethod returns null and the call throws.
            typeof(Mouse).GetMethod("SetFromWindow", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { 0, 0, System.Windows.Forms.MouseButtons.Left, down, 0 });
        }

        [Fact]
        public void AMouseButtonBindingIsReadWithNoGamepadConnected()
        {
            using (var driver = new GameDriver())
            {
                var input = new InputManager(driver.Game);
                input.AutoAssign(PlayerIndex.One, "Click", SignalType.Digital, MouseSignal.ButtonLeft);
                try
                {
                    SetLeftButton(true);
                    input.Update(new GameTime());
                    Assert.False(input.IsConnected(PlayerIndex.One));
                    Assert.Equal(1f, input.GetState(PlayerIndex.One, "Click"));
                    Assert.Equal(1f, input.GetStateOnce(PlayerIndex.One, "Click"));
                    input.Update(new GameTime());
                    Assert.Equal(1f, input.GetState(PlayerIndex.One, "Click"));
                    // While the button stays held through a second update, GetState still reads 1
                    // but GetStateOnce drops to 0.
                    Assert.Equal(0f, input.GetStateOnce(PlayerIndex.One, "Click"));
                }
                finally { SetLeftButton(false); }
            }
        }

        [Fact]
        public void KeysPressedTogetherStopAtTheTextLengthLimit()
        {
            TextState text = TextState.Instance;
            text.Update();
            text.Value = "abcd";
            text.Length = 5;
            try
            {
                Keyboard.SetKeyDown(Keys.X, true);
                Keyboard.SetKeyDown(Keys.Y, true);
                // X and Y go down in the same update while "abcd" has room for only one character
                // under the length of 5. Just "x" is added.
                text.Update();
                Assert.Equal("abcdx", text.Value);

                Keyboard.SetKeyDown(Keys.X, false);
                Keyboard.SetKeyDown(Keys.Y, false);
                Keyboard.SetKeyDown(Keys.Z, true);
                text.Update();
                // With the value full, a newly pressed Z adds nothing.
                Assert.Equal("abcdx", text.Value);
            }
            finally
            {
                Keyboard.SetKeyDown(Keys.X, false);
                Keyboard.SetKeyDown(Keys.Y, false);
                Keyboard.SetKeyDown(Keys.Z, false);
                text.Update();
                // TextState.Instance is shared, so its length and value are put back to -1 and
                // empty for later tests.
                text.Length = -1;
                text.Value = string.Empty;
            }
        }
    }
}
