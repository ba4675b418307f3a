/*
 * Runs a title menu: a six-item vertical spin list that fades and slides left on entry and exit,
 * is driven by Up, Down, A and Enter, and reports selections to OnMenuSelect. Items 0 to 4 each
 * push a screen only once Config.Profile is created. Otherwise a RequestDialog chain can create
 * and flush a new profile. Item 5 asks for confirmation, then saves progress and settings and
 * shows an ExitDialog.
 */
using App.Launcher;
using App.Security;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Elder.Core.Thread;
using HiZenlafen.Gui;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Screens
{
    class TitleScreen2 : GuiScreen
    {
        /// <summary>
        /// The one widget on this screen, shared by the constructor, LoadContent and OnMenuSelect.
        /// </summary>
        private SpinListBase menuList;

        public TitleScreen2(GameBase game)
            : base(game)
        {
            this.TransitionTimeEnter = TimeSpan.FromSeconds(0.5);
            this.TransitionTypeEnter = TransitionFlags.AlphaFade | TransitionFlags.SlideLeft;
            this.TransitionTimeExit = TimeSpan.FromSeconds(0.5);
            this.TransitionTypeExit = TransitionFlags.AlphaFade | TransitionFlags.SlideLeft;
            // The six entries in Items give item indices 0 to 5, which match the cases in
            // OnMenuSelect and the ItemStates[3] entry in LoadContent.
            this.menuList = new TextSpinList("menu", new string[] { "Position=10% 30%", "Size=40% 50%", "Orientation=Vertical", "Font=Content/Fonts/Default", "Shader=Content/Shaders/List", "Items=0|1|2|3|4|5" }, new SpinListBase.ActionCallback(this.OnMenuSelect));
            this.AddWidget(this.menuList);
            // Up moves to the previous item and Down to the next. A and Enter both select, which
            // calls OnMenuSelect through the callback passed above.
            this.OnUpPressed += this.menuList.Decrement;
            this.OnDownPressed += this.menuList.Increment;
            this.OnAPressed += this.menuList.Select;
            this.OnEnterPressed += this.menuList.Select;
            this.OnShow += this.OnShown;
        }

        private void OnSessionCreated(bool confirmed, string name, int firstOption, int secondOption)
        {
            // A cancelled transition leaves Config.Profile as it was and flushes nothing.
            if (!confirmed)
                return;

            // Config.Profile is replaced before Flush, so the flushed Config.Database already reflects
            // the new session.
            Config.Profile = SessionFactory.Create(Config.Database, name, firstOption, secondOption);
            Config.Database.Flush();
        }

        /// <summary>
        /// A declined request does nothing. An accepted one pushes a TransitionScreen that reports
        /// back to OnSessionCreated.
        /// </summary>
        private void OnRequestResult(bool accepted)
        {
            if (accepted)
            {
                this.Game.System.ScreenManager.Add(new TransitionScreen(this.Game, new TransitionScreen.TransitionHandler(this.OnSessionCreated)));
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // One of the list shader's parameters is given a texture loaded through this screen's
            // ContentManager from the path Config.GetTexturePath returns.
            this.menuList.Shader.Parameters[StringDecryptor.DecryptString2(1176)].SetValue(this.ContentManager.Load<Texture2D>(Config.GetTexturePath()));

            // When Config.aqq() returns true, item 3 keeps its state. Otherwise item 3, the
            // ProgressDialog entry, is marked Disabled.
            if (Config.aqq())
                return;

            this.menuList.ItemStates[3] = ItemFlags.Disabled;
        }

        private void OnShown(ScreenBase screen)
        {
            // Runs each time the screen is shown, joining three strings into one message.
            Config.ShowMessage(string.Concat((string)DataProvider.bcu(), StringDecryptor.DecryptString2(1180), (string)DataProvider.bdc()));
        }

        private void OnMenuSelect(int index)
        {
            // The switch reads the list's current Selected value rather than the index argument.
            int selected = this.menuList.Selected;

            // Cases 0 to 4 run only when Config.Profile.IsCreated() holds. Otherwise a RequestDialog is
            // shown, and accepting it leads through OnRequestResult and TransitionScreen to
            // OnSessionCreated. Case 5 is not gated. Any other index does nothing.
            switch (selected)
            {
                case 0:
                    if (Config.Profile.IsCreated())
                        this.Game.System.ScreenManager.Add(new PageSelectScreen(this.Game, true));
                    else
                        this.Game.System.ScreenManager.Add(new RequestDialog(this.Game, DataProvider.baz(), new RequestDialog.ResultCallback(this.OnRequestResult)));
                    break;
                case 1:
                    if (Config.Profile.IsCreated())
                        this.Game.System.ScreenManager.Add(new PageSelectScreen(this.Game, false));
                    else
                        this.Game.System.ScreenManager.Add(new RequestDialog(this.Game, DataProvider.baz(), new RequestDialog.ResultCallback(this.OnRequestResult)));
                    break;
                case 2:
                    if (Config.Profile.IsCreated())
                        this.Game.System.ScreenManager.Add(new OptionsScreen(this.Game));
                    else
                        this.Game.System.ScreenManager.Add(new RequestDialog(this.Game, DataProvider.baz(), new RequestDialog.ResultCallback(this.OnRequestResult)));
                    break;
                case 3:
                    if (Config.Profile.IsCreated())
                        this.Game.System.ScreenManager.Add(new ProgressDialog(this.Game));
                    else
                        this.Game.System.ScreenManager.Add(new RequestDialog(this.Game, DataProvider.baz(), new RequestDialog.ResultCallback(this.OnRequestResult)));
                    break;
                case 4:
                    if (Config.Profile.IsCreated())
                        this.Game.System.ScreenManager.Add(new NavigationScreen(this.Game));
                    else
                        this.Game.System.ScreenManager.Add(new RequestDialog(this.Game, DataProvider.baz(), new RequestDialog.ResultCallback(this.OnRequestResult)));
                    break;
                case 5:
                    // Exiting is not gated by the profile check, and nothing is saved until the
                    // SelectionDialog calls OnExitConfirmed.
                    this.Game.System.ScreenManager.Add(new SelectionDialog(this.Game, DataProvider.azo(), new ExecuteCallback(this.OnExitConfirmed)));
                    break;
            }
        }

        private void OnExitConfirmed()
        {
            // Progress and settings are both saved before the ExitDialog is pushed.
            Config.SaveProgress();
            Config.SaveSettings();
            this.Game.System.ScreenManager.Add(new ExitDialog(this.Game));
        }
    }
}
