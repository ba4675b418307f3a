/*
 * Shows a popup with a text field that starts out holding the given text, and reports the typed
 * line to subscribers. A or Enter submit it and B, Escape or Back cancel it. Either way,
 * subscribers receive the field's current text and a confirmed flag, and then the screen exits.
 * While the screen is shown, the Y, X, B and A key-ignore flags are set, and they are cleared
 * again on exit.
 */
using Elder.Core;
using Elder.Core.Screen;
using Elder.Core.Interface;

namespace Screens
{
    /// <summary>
    /// Popup that asks the player to type a line of text.
    /// </summary>
    internal class TextPromptDialog : GuiScreen
    {
        /// <summary>
        /// The flag is true for A or Enter and false for B, Escape or Back. The value is the
        /// field's current text in both cases.
        /// </summary>
        public delegate void TextEntryCallback(string value, bool confirmed);
        public event TextEntryCallback TextSubmitted;

        private Image background;
        private TextInput input;

        public TextPromptDialog(GameBase game, string text, TextEntryCallback callback) : base(game)
        {
            IsPopup = true;
            TransitionTimeEnter = TransitionTimeExit = System.TimeSpan.FromSeconds(0.25);
            TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
            TextSubmitted += callback;
            background = new Image("background", new string[] { "Position=20% 35%", "Size=60% 30%", "Texture=Content/Textures/Dialog" });
            // The starting text is appended to the Value setting, so the field opens already
            // holding it.
            input = new TextInput("input", new string[] { "Position=5% 35%", "Size=90% 30%", "Font=Content/Fonts/Default", "Value=" + text, "Length=32", "IsSelected=true" });
            background.AddWidget(input);
            AddWidget(background);
            OnAPressed += Submit;
            OnEnterPressed += Submit;
            OnBPressed += Cancel;
            OnEscapePressed += Cancel;
            OnBackPressed += Cancel;
            OnEnter += IgnoreButtonKeys;
            OnExit += RestoreButtonKeys;
        }

        private void Cancel()
        {
            if (this.TextSubmitted != null)
            {
                // Cancelling still passes back the edited text, so callers must check the flag
                // before using the value.
                this.TextSubmitted(this.input.Value, false);
            }
            this.Exit();
        }

        private void Submit()
        {
            if (this.TextSubmitted != null)
            {
                this.TextSubmitted(this.input.Value, true);
            }
            this.Exit();
        }

        private void RestoreButtonKeys(ScreenBase screen)
        {
            this.IgnoreYKey = false;
            this.IgnoreXKey = false;
            this.IgnoreBKey = false;
            this.IgnoreAKey = false;
        }

        /// <summary>
        /// This runs from OnEnter and is undone by RestoreButtonKeys from OnExit, so the four flags
        /// stay set only while the screen is shown.
        /// </summary>
        private void IgnoreButtonKeys(ScreenBase screen)
        {
            this.IgnoreYKey = true;
            this.IgnoreXKey = true;
            this.IgnoreBKey = true;
            this.IgnoreAKey = true;
        }
    }
}
