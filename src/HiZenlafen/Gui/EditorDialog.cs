using Microsoft.Xna.Framework;
using System;
using App.Launcher;
using Elder.Core.Screen;
using Elder.Core.Interface;

namespace HiZenlafen.Gui
{
    /// <summary>
    /// Dialog to pick a preset for the level editor.
    /// </summary>
    public class EditorDialog : GuiScreen
    {
        /// <summary>
        /// Receives the row that was highlighted in the preset list when the choice was confirmed,
        /// counted from 0 in the order the items were added.
        /// </summary>
        public delegate void ResultCallback(int index);
        public event ResultCallback OnResult;

        private Image background;
        private TextList presetList;

        public EditorDialog() : base()
        {
            this.TransitionTimeEnter = TimeSpan.FromSeconds(0.5);
            this.TransitionTimeExit = TimeSpan.FromSeconds(0.5);
            this.IsPopup = true;
            // The dialog draws its own half-transparent black backdrop below, so the screen behind
            // it stays visible.
            this.FadeBackBuffer = false;

            // Create Background
            background = new Image(Vector2.Zero, UI.TexturePixel, this.WidgetGroup);
            // Covers the whole virtual resolution so the backdrop dims everything behind the
            // popup.
            background.Size = UI.ViewportAdapter.VirtualResolution;
            background.Color = Color.Black * 0.5f;

            // Create Menu Contents
            Image window = new Image(
                new Vector2(
                    (background.Size.X / 2) - Program.GameControl.S(128),
                    (background.Size.Y / 2) - Program.GameControl.S(56)),
                UI.TextureWindow, this.WidgetGroup);
            window.StretchType = WidgetStretchType.Stretch;
            // Offsets of S(128) and S(56) from the centre, paired with a size of S(256) by S(112),
            // keep the window centred on screen.
            window.Size = new Vector2(
                Program.GameControl.S(128+128), 
                Program.GameControl.S(56+56));

            presetList = new TextList(
                new Vector2(
                    window.Origin.X + Program.GameControl.S(8), 
                    window.Origin.Y + Program.GameControl.S(8)),
                0, this.WidgetGroup);
            presetList.Alignment = AlignTypes.TopLeft;
            presetList.Scale = UI.GlobalScale;
            // The order of these items sets the index reported through OnResult: Right is 0 and
            // the last entry is 4.
            presetList.AddItem("Right");
            presetList.AddItem("Left");
            presetList.AddItem("Up");
            presetList.AddItem("Down");
            presetList.AddItem("Eigth");
            // Cancel switches this off again.
            this.UseLeftThumb = true;
            this.OnEnterPressed += (index) =>
            {
                this.SelectPreset(index);
            };
            this.OnAPressed += (index) =>
            {
                this.SelectPreset(index);
            };         
            this.OnBPressed += (index) =>
            {
                this.Cancel();
            };
            this.OnEscapePressed += (index) =>
            {
                this.Cancel();
            };
            this.OnBackPressed += (index) =>
            {
                this.Cancel();
            };

            // Pins an S(128) by S(48) box to the window's bottom-right corner.
            Text label = new Text(
                new Vector2(
                    window.Origin.X + window.Size.X - Program.GameControl.S(128),
                    window.Origin.Y + window.Size.Y - Program.GameControl.S(48)),
                "", UI.FontSmall, this.WidgetGroup);
            label.Alignment = AlignTypes.TopRight;
            label.Scale = UI.GlobalScale;
            label.RedrawCachedTexture = true;
            label.AutoSize = false;
            label.DrawShadow = true;
            label.Size = new Vector2(
                Program.GameControl.S(128),
                Program.GameControl.S(48));
            label.Value = 
                "";
        }

        private void Cancel()
        {
            this.Exit();
            // Lets code that reads Config tell a cancelled dialog apart from one that reported a
            // result.
            Config.EditorCancelled = true;
            this.UseLeftThumb = false;
            this.Game.System.AudioManager.Play2D(Sfx.MenuTick4);
        }

        private void SelectPreset(int index)
        {
            // The dialog closes whether or not anyone has subscribed.
            if (this.OnResult != null)
            {
                // Reports the list's current selection, not the index passed in by the key
                // handler.
                this.OnResult(this.presetList.Selected);
            }
            this.Exit();
        }
    }
}
