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

        void Confirm()
        {
            // Set before Exit so the confirm path plays this exit sound; Cancel leaves SoundExit
            // unchanged.
            SoundExit = StringDecryptor.DecryptString2(3408);
            // Listeners hear the result before the dialog exits; with no subscribers only Exit
            // runs.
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
            Config.ShowMessage(DataProvider.GetMessageTitle() + StringDecryptor.DecryptString2(3412) + DataProvider.GetMessageBody());
        }
    }
}
