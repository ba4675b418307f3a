/*
 * Builds a fading popup in which a text widget inside a dialog image shows the given message, and
 * any of the five bound keys closes it. When the screen enters, it also passes the DataProvider
 * error message to Config.ShowMessage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using App.Launcher;

namespace HiZenlafen.Gui
{
    /// <summary>
    /// Popup that shows an error message; any of A, B, Enter, Escape or Back closes it.
    /// </summary>
    public class ErrorDialog : GuiScreen
    {
        Image background;

        public ErrorDialog(GameBase game, string message) : base(game)
        {
            IsPopup = true;
            TransitionTimeEnter = TransitionTimeExit = System.TimeSpan.FromSeconds(0.25);
            TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
            background = new Image("background", new string[] { "Position=20% 35%", "Size=60% 30%", "Texture=Content/Textures/Dialog" });
            // The message is appended to the Caption option, so the text widget gets it as part of
            // its settings strings.
            background.AddWidget(new Text("text", new string[] { "Position=5% 10%", "Size=90% 80%", "Font=Content/Fonts/Default", "Caption=" + message }));
            AddWidget(background);
            OnAPressed += Exit;
            OnEnterPressed += Exit;
            OnBPressed += Exit;
            OnEscapePressed += Exit;
            OnBackPressed += Exit;
            OnEnter += ShowError;
        }

        /// <summary>
        /// Runs through OnEnter. It ignores the screen argument and the constructor's message, and
        /// takes its text from DataProvider instead.
        /// </summary>
        void ShowError(ScreenBase screen)
        {
            Config.ShowMessage(DataProvider.GetErrorMessage());
        }
    }
}
