using System.IO;
using App.Security;
using Elder.Core;
using Elder.Core.Properties;
using Elder.Core.Screen;
using Elder.Core.Services;
using Elder.Core.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Screens;

namespace App.Launcher
{
    /// <summary>
    /// The game.
    /// </summary>
    public class Config : GameBase
    {
        private GraphicsDeviceManager graphics;
        private bool showLocalId;
        private string settingsPath;

        /// <summary>
        /// Loads the settings from the storage folder, applies the graphics settings and creates
        /// the GameManager with its managers.
        /// </summary>
        /// <param name="showLocalId">true for a "/cid" start</param>
        public Config(bool showLocalId)
        {
            this.showLocalId = showLocalId;
            this.graphics = new GraphicsDeviceManager(this);

            StoragePathExtensions.EnsureStorageDirectories(storage);
            this.settingsPath = Path.Combine(storage.Path, "Settings.xml");
            Settings settings = Settings.Load(this.settingsPath);

            this.graphics.PreferredBackBufferWidth = settings.Graphic_Width;
            this.graphics.PreferredBackBufferHeight = settings.Graphic_Height;
            this.graphics.IsFullScreen = settings.Graphic_UseFullscreen;
            this.graphics.SynchronizeWithVerticalRetrace = settings.Graphic_UseVSync;
            this.graphics.PreferMultiSampling = settings.Graphic_MultiSampleType != MultiSampleType.None;
            this.Content.RootDirectory = "Content";

            this.System = new GameManager(this, this.graphics, settings, storage.Path);
        }

        /// <summary>
        /// Loads the shared content, then shows the logo screen (and, for "/cid", the licence id).
        /// </summary>
        protected override void LoadContent()
        {
            this.System.RenderContext.LoadContent();
            this.System.ScreenManager.LoadContent();
            this.System.GuideManager.LoadContent();
            // The saved volumes and language, as the audio and language options apply them.
            this.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2940), this.System.Settings.Audio_VolumeSound);
            this.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2944), this.System.Settings.Audio_VolumeSound);
            this.System.AudioManager.SetVolume(StringDecryptor.DecryptString2(2948), this.System.Settings.Audio_VolumeMusic);
            this.System.MediaManager.Volume = this.System.Settings.Audio_VolumeMusic;
            global::System.Threading.Thread.CurrentThread.CurrentUICulture = this.System.Settings.Culture;
            this.System.ScreenManager.Add(new TitleScreen(this));
            if (this.showLocalId)
                this.System.GuideManager.ShowNotification(License.LocalId, NotificationType.ElderLicense);
        }

        /// <summary>
        /// Unloads the content and saves the settings.
        /// </summary>
        protected override void UnloadContent()
        {
            this.System.GuideManager.UnloadContent();
            this.System.ScreenManager.UnloadContent();
            this.System.RenderContext.UnloadContent();
            this.System.Settings.Save(this.settingsPath);
        }

        /// <summary>
        /// Updates the components (input first), then the scheduler and the screens.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            this.System.Time = gameTime;
            base.Update(gameTime);
            this.System.Scheduler.Update(gameTime);
            this.System.ScreenManager.Update(gameTime);
        }

        /// <summary>
        /// Draws the screens and after them the notifications.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            this.System.FrameCount++;
            this.GraphicsDevice.Clear(Color.Black);
            this.System.ScreenManager.Draw(gameTime);
            this.System.GuideManager.Draw();
            base.Draw(gameTime);
        }

        #region Statics

        /// <summary>
        /// The storage folder, which holds the settings, the profile database and the licence.
        /// </summary>
        private static StorageManager storage = new StorageManager("GameStorage");

        /// <summary>
        /// The profile database in the storage folder.
        /// </summary>
        public static Database Database = new Database(Path.Combine(storage.Path, "Profile.db"));

        /// <summary>
        /// The player's profile, loaded from the profile database: Category is its name, Owner its
        /// id.
        /// </summary>
        public static Session Profile = SessionFactory.Load(Database);

        /// <summary>
        /// The stored licence, in the storage folder.
        /// </summary>
        public static Elder.License.LicenseInfo License = new Elder.License.LicenseInfo(storage.Path, StringDecryptor.DecryptString2(3344));

        /// <summary>
        /// The level folder of the storage.
        /// </summary>
        public static string LevelDirectory = StoragePathExtensions.GetLevelPath(storage);

        /// <summary>
        /// Set when the unlocked pages changed, so the page list refreshes.
        /// </summary>
        public static bool ProgressChanged;

        /// <summary>
        /// Set while the level editor is open.
        /// </summary>
        public static bool EditorActive;

        /// <summary>
        /// Set when the editor's menu was left without a choice.
        /// </summary>
        public static bool EditorCancelled;

        public static ref Session Progress
        {
            get { return ref Profile; }
        }

        /// <summary>
        /// Shows text in the hint line of the caption strip.
        /// </summary>
        public static void ShowMessage(object text)
        {
            foreach (ScreenBase screen in GameManager.Instance.ScreenManager.GetScreens())
            {
                if (screen is CaptionScreen)
                    ((CaptionScreen)screen).SetCaption((string)text);
            }
        }

        public static void ShowNotice(string text)
        {
            ShowMessage(text);
        }

        /// <summary>
        /// The asset of the lists' background texture.
        /// </summary>
        public static string GetTexturePath()
        {
            return "aqg";
        }

        /// <summary>
        /// The asset of the achievement list's background texture.
        /// </summary>
        public static string GetAchievementTexturePath()
        {
            return "aqf";
        }

        /// <summary>
        /// The text of the dialog shown while the game exits.
        /// </summary>
        public static string GetExitCaption()
        {
            return "aqh";
        }

        /// <summary>
        /// The text of the progress dialog.
        /// </summary>
        public static string GetProgressCaption()
        {
            return "aqk";
        }

        public static string aqn()
        {
            return "aqn";
        }

        /// <summary>
        /// True when the game is licensed.
        /// </summary>
        public static bool aqq()
        {
            return License.IsLicensed;
        }

        /// <summary>
        /// True when the pages past the trial may be played.
        /// </summary>
        public static bool IsPageLoaded()
        {
            return aqq();
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public static void SaveSettings()
        {
            Config game = (Config)GameManager.Instance.Game;
            game.System.Settings.Save(game.settingsPath);
        }

        /// <summary>
        /// Saves the profile.
        /// </summary>
        public static void SaveProgress()
        {
            SessionFactory.Save(Database, ref Progress);
            Database.Flush();
        }

        /// <summary>
        /// Takes the profile back to the one stored in the database.
        /// </summary>
        public static void ResetProfile()
        {
            Profile = SessionFactory.Load(Database);
        }

        public static void ResetProgress()
        {
            ResetProfile();
        }

        #endregion
    }
}
