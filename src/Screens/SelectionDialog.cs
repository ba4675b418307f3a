/*
 * A popup with one centred text showing the question. A or Enter accept, while B, Escape and pad
 * Back close it without running the callback.
 */
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Elder.Core.Thread;

namespace Screens
{
    /// <summary>
    /// Popup that asks a question; accepting closes it and runs the callback.
    /// </summary>
    internal class SelectionDialog : GuiScreen
    {
        private ExecuteCallback callback;

        public SelectionDialog(GameBase game, string text, ExecuteCallback callback) : base(game)
        {
            IsPopup = true;
            TransitionTimeEnter = TransitionTimeExit = System.TimeSpan.FromSeconds(0.25);
            TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
            this.callback = callback;
            AddWidget(new Text("text", new string[] { "Position=20% 40%", "Size=60% 20%", "Font=Content/Fonts/Default", "Caption=" + text }));
            OnAPressed += Accept;
            OnEnterPressed += Accept;
            OnBPressed += Exit;
            OnEscapePressed += Exit;
            OnBackPressed += Exit;
        }

        private void Accept()
        {
            // The exit starts before the callback runs, so the callback sees this dialog already
            // exiting. A null callback throws only after the exit has begun.
            Exit();
            callback();
        }
    }
}
