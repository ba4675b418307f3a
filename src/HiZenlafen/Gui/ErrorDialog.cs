using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using App.Launcher;

namespace HiZenlafen.Gui
{
    public class ErrorDialog : GuiScreen
    {
        Image background;

        void ShowError(ScreenBase screen)
        {
            // Shows whatever DataProvider returns as the error text, unformatted.
            Config.ShowMessage(DataProvider.GetErrorMessage());
        }
    }
}
