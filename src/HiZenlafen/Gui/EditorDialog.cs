using Microsoft.Xna.Framework;
using System;
using App.Launcher;
using Elder.Core;
using Elder.Core.Screen;
using Elder.Core.Interface;

namespace HiZenlafen.Gui
{
    /// <summary>
    /// Menu of the level editor: save, cancel or quit.
    /// </summary>
    public class EditorDialog : GuiScreen
    {
        /// <summary>
        /// Receives the row that was highlighted in the list when the choice was confirmed, counted
        /// from 0 in the order the items were added: 0 save, 1 cancel, 2 quit.
        /// </summary>
        public delegate void ResultCallback(int index);
        public event ResultCallback OnResult;

        private Image background;
        private TextList menuList;

        public EditorDialog(GameBase game, ResultCallback callback) : base(game)
        {
            this.TransitionTimeEnter = TimeSpan.FromSeconds(0.5);
            this.TransitionTimeExit = TimeSpan.FromSeconds(0.5);
            this.IsPopup = true;
            // The half-transparent black backdrop dims everything behind the popup, which stays
            // visible.
            this.FadeBackBuffer = true;
            this.OnResult += callback;

            // Create Menu Contents
            background = new Image("window", new string[] { "Position=30% 35%", "Size=40% 30%", "Texture=Content/Textures/Dialog" });
            menuList = new TextList("menu", new string[] { "Position=5% 5%", "Size=90% 60%", "Font=Content/Fonts/Default", "Items=Save|Cancel|Quit" });
            background.AddWidget(menuList);
            // Cancel switches this off again.
            this.UseLeftThumb = true;
            this.OnUpPressed += this.menuList.Decrement;
            this.OnDownPressed += this.menuList.Increment;
            this.OnEnterPressed += this.SelectEntry;
            this.OnAPressed += this.SelectEntry;
            this.OnBPressed += this.Cancel;
            this.OnEscapePressed += this.Cancel;
            this.OnBackPressed += this.Cancel;
            AddWidget(background);
        }

        private void Cancel()
        {
            this.Exit();
            // Lets code that reads Config tell a cancelled dialog apart from one that reported a
            // result.
            Config.EditorCancelled = true;
            this.UseLeftThumb = false;
            this.Game.System.AudioManager.Play2D("MenuTick4");
        }

        private void SelectEntry()
        {
            // The dialog closes whether or not anyone has subscribed.
            if (this.OnResult != null)
            {
                this.OnResult(this.menuList.Selected);
            }
            this.Exit();
        }
    }
}
