/*
 * Shows a level-select menu and starts play of the chosen level. Its list comes either from the
 * numbered campaign level files or from every file in the level folder, and moving the highlight
 * shows that level's preview, rank, author and best time. Picking an entry opens an options popup,
 * whose callback plays the level or opens the editor. In campaign mode each finished page reports
 * back to OnPageFinished, which saves the unlocked count, sets Config.ProgressChanged so that
 * Update refreshes which entries are disabled, and chains to the next page. Every handler reads
 * the level at pageList.Selected from ItemObjects, so that list must keep the same order as the
 * displayed titles.
 */
using System.Collections.Generic;
using System.IO;
using App.Launcher;
using App.Security;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using HiZenlafen.Serializer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Screens2;
using o;

namespace Screens
{
    class PageSelectScreen : GuiScreen
    {
        TextSpinList pageList;
        Text authorText, timeText;
        Image previewImage, rankImage;
        /// <summary>
        /// True for the campaign, where entries past the unlocked count are disabled and finished
        /// pages chain to the next one; false for free play.
        /// </summary>
        bool lockPages;

        public PageSelectScreen(GameBase game, bool lockPages) : base(game)
        {
            // The campaign is its levels in number order, free play the level files of the level
            // folder; each entry is the level info of its file.
            List<string> files = new List<string>();
            if (lockPages)
            {
                // The scan stops at the first missing number, so with files 1, 2 and 4 only levels
                // 1 and 2 are listed.
                for (int n = 1; File.Exists(LevelFileLoader.GetCampaignLevel(n)); n++)
                {
                    files.Add(LevelFileLoader.GetCampaignLevel(n));
                }
            }
            else
            {
                files.AddRange(Directory.GetFiles(Config.LevelDirectory));
                // An ordinal sort gives the same order on every culture, so for example "level10"
                // sorts before "level2".
                files.Sort(System.StringComparer.Ordinal);
            }
            List<ScoreTier> levels = new List<ScoreTier>();
            foreach (string file in files)
            {
                // The file path goes into Name before LoadInfo reads the rest; a file whose info
                // fails to load is left out of both the titles and the item objects.
                ScoreTier info = ScoreTier.Default;
                info.Name = file;
                if (LevelFileLoader.LoadInfo(ref info) == SerializationResult.Ok)
                {
                    levels.Add(info);
                }
            }
            string[] titles = new string[levels.Count];
            this.lockPages = lockPages;
            TransitionTimeEnter = TransitionTimeExit = System.TimeSpan.FromSeconds(0.5);
            TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
            for (int i = 0; i < levels.Count; i++)
            {
                titles[i] = levels[i].Title;
            }
            // The titles are joined with '|' into a single Items setting. Activating an entry
            // calls OpenOptions, and moving the highlight calls OnSelectionChanged.
            pageList = new TextSpinList("pages", new string[] { "Position=5% 20%", "Size=40% 60%", "Orientation=Vertical", "Font=Content/Fonts/Default", "Shader=Content/Shaders/List", "Items=" + string.Join("|", titles) }, OpenOptions, OnSelectionChanged);
            // Items are added in the same order as the titles, so list index i maps to levels[i].
            for (int i = 0; i < levels.Count; i++)
            {
                pageList.ItemObjects.Add(levels[i]);
            }
            previewImage = new Image("preview", new string[] { "Position=55% 20%", "Size=40% 30%" });
            rankImage = new Image("rank", new string[] { "Position=55% 55%", "Size=64 64" });
            authorText = new Text("author", new string[] { "Position=55% 65%", "Size=40% 5%", "Font=Content/Fonts/Default" });
            timeText = new Text("time", new string[] { "Position=55% 70%", "Size=40% 5%", "Font=Content/Fonts/Default" });
            AddWidget(pageList);
            AddWidget(previewImage);
            AddWidget(rankImage);
            AddWidget(authorText);
            AddWidget(timeText);
            OnUpPressed += pageList.Decrement;
            OnDownPressed += pageList.Increment;
            OnAPressed += pageList.Select;
            OnEnterPressed += pageList.Select;
            OnBPressed += Exit;
            OnEscapePressed += Exit;
            OnBackPressed += Exit;
            OnShow += OnScreenShown;
        }

        /// <summary>
        /// page is the 1-based number that the game screen was started with. It saves and stops at
        /// page 5 or later when Config.IsPageLoaded() is false, and after the last listed page.
        /// Otherwise finishing page 3 sets the unlocked count to 4, which enables list indices 0 to
        /// 3, and then starts page 4.
        /// </summary>
        void OnPageFinished(int page, double score)
        {
            PageStepper stepper = new PageStepper();
            stepper.screen = this;
            stepper.pageIndex = page;
            if (stepper.pageIndex >= 5 && !Config.IsPageLoaded())
            {
                Config.SaveProgress();
                return;
            }

            if (stepper.pageIndex == pageList.Count)
            {
                Config.SaveProgress();
                return;
            }

            Config.Progress.SetUnlockedCount(stepper.pageIndex + 1);
            // Progress is saved and flushed before the flag is set, so the refresh that Update
            // runs on the next frame sees the stored count.
            SessionFactory.Save(Config.Database, ref Config.Progress);
            Config.Database.Flush();
            Config.ProgressChanged = true;
            Game.System.ScreenManager.Add(new LoadingScreen(Game, new Elder.Core.Thread.ExecuteCallback(stepper.StepToNextPage)));
        }

        /// <summary>
        /// Runs each time the screen is shown and joins four DataProvider values with fixed
        /// separators into one notice.
        /// </summary>
        void OnScreenShown(ScreenBase screen)
        {
            string message = DataProvider.GetPageTitle() + StringDecryptor.DecryptString2(1400) + DataProvider.GetPageDescription() + StringDecryptor.DecryptString2(1404) + DataProvider.GetPageImagePath() + StringDecryptor.DecryptString2(1408) + DataProvider.GetPageFooter();
            Config.ShowNotice(message);
        }

        void OpenOptions(int index)
        {
            ScoreTier level;
            Game.System.AudioManager.Play2D(StringDecryptor.DecryptString2(1412));
            // Reads the current Selected rather than the index argument, and casts ItemObjects to
            // List<object>.
            level = (ScoreTier)((List<object>)pageList.ItemObjects)[pageList.Selected];
            ScreenNavigator navigator = new ScreenNavigator();
            navigator.screen = this;
            navigator.lockPages = lockPages;
            // The navigator carries this screen and the mode, so that the popup's choice callback
            // can start the right kind of game.
            Game.System.ScreenManager.Add(new OptionsScreen2(Game, 0, ref level, new OptionsScreen2.SelectionCallback(navigator.Navigate), false, lockPages));
        }

        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            // Sets the disabled states before the first frame, so locked entries never appear
            // enabled.
            UpdateItemStates();
            pageList.Shader.Parameters[StringDecryptor.DecryptString2(1416)].SetValue(ContentManager.Load<Texture2D>(Config.GetTexturePath()));
        }

        /// <summary>
        /// Updates the state of this screen.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (Config.ProgressChanged)
            {
                UpdateItemStates();
                // The flag is cleared after the refresh, so each progress change recomputes the
                // states only once.
                Config.ProgressChanged = false;
            }

            base.Update(gameTime);
        }

        void UpdateItemStates()
        {
            int i;

            // Free play never disables entries.
            if (lockPages == false)
            {
                return;
            }

            for (i = 0; i < pageList.Items.Count; i++)
            {
                // With an unlocked count of 3, indices 0 to 2 are enabled and the rest disabled; a
                // count of 0 disables every entry.
                pageList.ItemStates[i] = i <= Config.Progress.UnlockedCount - 1 ? ItemFlags.None : ItemFlags.Disabled;
            }
        }

        void OnSelectionChanged(int index)
        {
            ScoreTier level;
            string path;
            level = (ScoreTier)((List<object>)pageList.ItemObjects)[pageList.Selected];
            // The name is cut at its first '.' anywhere in the path and a fixed suffix is
            // appended. For example, "levels/a.lvl" becomes "levels/a" plus the suffix.
            path = level.Name.Split(new char[] { '.' })[0] + StringDecryptor.DecryptString2(1420);
            if (File.Exists(path) == false)
            {
                // When the level has no preview file beside it, a built-in content texture is
                // shown instead.
                previewImage.Texture = ContentManager.Load<Texture2D>(StringDecryptor.DecryptString2(1424));
            }
            else
            {
                previewImage.Texture = Texture2D.FromFile(Game.System.RenderContext.GraphicDevice, path);
            }

            // Rank and best time are both keyed by level.Notes, and the rank number is appended to
            // a texture path to pick the badge image.
            int rank = Config.Progress.GetRank(level.Notes);
            rankImage.Texture = ContentManager.Load<Texture2D>(StringDecryptor.DecryptString2(1428) + rank.ToString());
            authorText.Caption = DataProvider.GetPlayerName() + StringDecryptor.DecryptString2(1432) + level.Category;
            double time = Config.Progress.GetBestTime(level.Notes);
            timeText.Caption = DataProvider.GetCurrentProfile() + StringDecryptor.DecryptString2(1436) + time.ToString(StringDecryptor.DecryptString2(1440));
        }

        private sealed class ScreenNavigator
        {
            public PageSelectScreen screen;
            public bool lockPages;

            /// <summary>
            /// choice is the popup option index; choice 2 opens the editor and then returns without
            /// playing, like every other nonzero choice.
            /// </summary>
            public void Navigate(int choice)
            {
                // The third choice opens the editor on the selected level.
                if (choice == 2)
                {
                    screen.Game.System.ScreenManager.Add(new LevelScreen(screen.Game, (ScoreTier)((List<object>)screen.pageList.ItemObjects)[screen.pageList.Selected]));
                }
                // Only the first choice plays the level; the others close the popup.
                if (choice != 0)
                {
                    return;
                }

                // lockPages chooses between starting the page after the selected index, with
                // result tracking, and replaying the selected level by name with no callback.
                if (lockPages)
                {
                    screen.Game.System.ScreenManager.Add(new LoadingScreen(screen.Game, new Elder.Core.Thread.ExecuteCallback(StartNextPage)));
                }
                else
                {
                    screen.Game.System.ScreenManager.Add(new LoadingScreen(screen.Game, new Elder.Core.Thread.ExecuteCallback(StartSelectedPage)));
                }
            }

            /// <summary>
            /// Selected + 1 turns the 0-based list index into the 1-based page number used for
            /// campaign files, and the result goes to OnPageFinished.
            /// </summary>
            void StartNextPage()
            {
                screen.Game.System.ScreenManager.Add(new GameScreen(screen.Game, screen.pageList.Selected + 1, new GameScreen.ResultCallback(screen.OnPageFinished), false, true));
            }

            void StartSelectedPage()
            {
                ScoreTier level = (ScoreTier)((List<object>)screen.pageList.ItemObjects)[screen.pageList.Selected];
                // The level is played by its file path with a null callback, so free-play results
                // never change the saved progress.
                screen.Game.System.ScreenManager.Add(new GameScreen(screen.Game, level.Name, null, false, false));
            }
        }

        /// <summary>
        /// Holds the page just finished, because the loading screen's callback takes no arguments.
        /// </summary>
        private sealed class PageStepper
        {
            public PageSelectScreen screen;
            public int pageIndex;

            public void StepToNextPage()
            {
                // Starts the page after pageIndex, again reporting to OnPageFinished, so campaign
                // pages keep chaining until OnPageFinished stops the chain.
                screen.Game.System.ScreenManager.Add(new GameScreen(screen.Game, pageIndex + 1, new GameScreen.ResultCallback(screen.OnPageFinished), false, screen.lockPages));
            }
        }
    }
}
