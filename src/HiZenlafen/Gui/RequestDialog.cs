/*
 * Shows a confirm-or-cancel popup with the given text and reports the choice through the OnResult
 * event, which the constructor subscribes the caller's callback to. A and Enter report true, while
 * B, Escape and Back report false, and either way the dialog then exits. When the screen enters,
 * it passes a DataProvider title and body to Config.ShowMessage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using App.Launcher;
using App.Security;

namespace HiZenlafen.Gui
{
    public class RequestDialog : GuiScreen
    {
        public delegate void ResultCallback(bool state);
        public event ResultCallback OnResult;

        Image background;

        public RequestDialog(GameBase game, string text, ResultCallback callback) : base(game)
        {
            IsPopup = true;
            TransitionTimeEnter = TransitionTimeExit = System.TimeSpan.FromSeconds(0.25);
            TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
            background = new Image("background", new string[] { "Position=20% 35%", "Size=60% 30%", "Texture=Content/Textures/Dialog" });
            background.AddWidget(new Text("text", new string[] { "Position=5% 10%", "Size=90% 80%", "Font=Content/Fonts/Default", "Caption=" + text }));
            AddWidget(background);
            // Adding a null callback leaves OnResult without handlers, which is why Confirm and
            // Cancel check it for null before raising it.
            OnResult += callback;
            OnAPressed += Confirm;
            OnEnterPressed += Confirm;
            OnBPressed += Cancel;
            OnEscapePressed += Cancel;
            OnBackPressed += Cancel;
            OnEnter += ShowInfo;
        }

        void Confirm()
        {
            // The exit sound is set only on confirm, and before Exit is called. Cancel leaves it
            // unchanged.
            SoundExit = StringDecryptor.DecryptString2(3408);
            // The result is raised before Exit is called, so handlers run while this dialog is
            // still the active screen.
            if (OnResult != null) OnResult(true);
            Exit();
        }

        void Cancel()
        {
            if (OnResult != null) OnResult(false);
            Exit();
        }

        void ShowInfo(ScreenBase screen)
        {
            // The title and body are joined with the string from DecryptString2(3412) between
            // them.
            Config.ShowMessage(DataProvider.GetMessageTitle() + StringDecryptor.DecryptString2(3412) + DataProvider.GetMessageBody());
        }
    }
}
