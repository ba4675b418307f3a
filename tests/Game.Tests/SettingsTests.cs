/*
 * Changes settings through the settings menu and checks them three ways: live in the running game,
 * in Settings.xml in the GameStorage folder, and after a second GameDriver start reads them back.
 * WithStored wraps each menu test, storing the given settings with a test profile and putting back
 * the old file, UI culture and profile afterwards. Option rows are read from each screen's private
 * OptionsSpinList by reflection, keyed by DataProvider values, and sound volumes from the
 * AudioEngine categories. The media tests point XNA_MEDIA_LIBRARY at a temporary folder of empty
 * song files and remove both in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using App.Launcher;
using App.Security;
using Elder.Core;
using Elder.Core.Audio;
using Elder.Core.Interface;
using Elder.Core.Properties;
using Elder.Core.Storage;
using HiZenlafen.Gui;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Screens;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shares the Game collection, so it never runs alongside the other game tests.
    /// </summary>
    [Collection("Game")]
    public class SettingsTests
    {
        /// <summary>
        /// Built on every use from the StorageManager path, the same file Stored reads for the next
        /// start.
        /// </summary>
        static string SettingsPath => Path.Combine(new StorageManager("GameStorage").Path, "Settings.xml");

        /// <summary>
        /// The settings as the next start reads them from the storage folder.
        /// </summary>
        static Settings Stored() => Settings.Load(SettingsPath);

        /// <summary>
        /// Runs body with a profile and the given settings stored; puts back what was there.
        /// </summary>
        static void WithStored(Settings settings, Action body)
        {
            // Null when there was no file, so finally deletes the test's file instead of writing
            // one back.
            string before = File.Exists(SettingsPath) ? File.ReadAllText(SettingsPath) : null;
            // Saved because a start with a stored language changes the UI culture, as the language
            // test asserts.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            GameDriver.UseProfile(new Session { Name = "Tester", Id = Guid.NewGuid().ToString() });
            try
            {
                // Written before body so the GameDriver that body creates loads these settings.
                settings.Save(SettingsPath);
                body();
            }
            finally
            {
                GameDriver.UseProfile(null);
                Thread.CurrentThread.CurrentUICulture = culture;
                if (before == null) File.Delete(SettingsPath); else File.WriteAllText(SettingsPath, before);
            }
        }

        /// <summary>
        /// From the logo through main-menu entry 4 (the settings menu) into one of its entries.
        /// </summary>
        static void OpenSettingsEntry(GameDriver driver, int entry)
        {
            driver.Press(Keys.Enter);
            for (int i = 0; i < 4; i++) driver.Press(Keys.Down, 5);
            driver.Press(Keys.Enter);
            // Fails here if the menu position is wrong, before the entry presses go astray.
            Assert.NotNull(driver.Top<NavigationScreen>());
            // Entry 0 is the first row, reached with Enter alone.
            for (int i = 0; i < entry; i++) driver.Press(Keys.Down, 5);
            driver.Press(Keys.Enter);
        }

        /// <summary>
        /// A media library of two artists with an album and a song each (a, b), as the next start reads it.
        /// </summary>
        static string UseLibrary()
        {
            // The GUID in "N" form is 32 hex digits without dashes, so each call gets its own
            // folder.
            string library = Path.Combine(Path.GetTempPath(), "game-tests-media-" + Guid.NewGuid().ToString("N"));
            // The folder layout is artist/album/song, giving artists Alpha and Beta with one album
            // and one song each.
            foreach (string song in new[] { "Alpha/One/a.mp3", "Beta/Two/b.mp3" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(library, song)));
                // Zero-byte files; the tests only use their names and folders.
                File.WriteAllBytes(Path.Combine(library, song), new byte[0]);
            }
            // Process-wide, so every caller clears it and deletes the folder in its finally.
            Environment.SetEnvironmentVariable("XNA_MEDIA_LIBRARY", library);
            return library;
        }

        /// <summary>
        /// Uses the runtime type, so the field must be declared on the screen's own class; private
        /// fields of base classes are not found.
        /// </summary>
        static T Field<T>(object screen, string name) =>
            (T)screen.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);

        /// <summary>
        /// Takes the AudioEngine from the AudioManager's private field and reads the Volume of the
        /// category whose name DecryptString2 gives for id.
        /// </summary>
        static float CategoryVolume(int id) =>
            Field<AudioEngine>(GameManager.Instance.AudioManager, "audioEngine").GetCategory(StringDecryptor.DecryptString2(id)).Volume;

        [Fact]
        public void TheProfileSettingIsPickedAndSavedInTheProfile()
        {
            WithStored(new Settings(), () =>
            {
                using (var driver = new GameDriver())
                {
                    OpenSettingsEntry(driver, 0);
                    Assert.NotNull(driver.Top<SettingsScreen>());
                    driver.Press(Keys.Right, 5);
                    driver.Press(Keys.Enter);

                    Assert.Null(driver.Top<SettingsScreen>());
                    // Picking and confirming stores 1 under the DataProvider.bbk() key of the
                    // profile in the database file.
                    Assert.Equal(1, SessionFactory.Load(new Database(GameDriver.DatabasePath)).values[DataProvider.bbk()]);
                }
            });
        }

        [Fact]
        public void TheStoredLanguageShowsAsItselfAndAChangeAsksForARestartThatKeepsIt()
        {
            WithStored(new Settings { General_Language = Language.French }, () =>
            {
                // Set by Game.Exiting, which shows whether confirming the restart ends the game.
                bool exiting = false;
                using (var driver = new GameDriver())
                {
                    driver.Game.Exiting += delegate { exiting = true; };
                    OpenSettingsEntry(driver, 1);
                    var screen = driver.Top<LanguageOptionsScreen>();
                    var list = Field<OptionsSpinList>(screen, "spinList");
                    Assert.Equal(DataProvider.bab(), list.GetValue(DataProvider.bao()));
                    Assert.Equal(DataProvider.bax(), list.GetValue(DataProvider.bam()));

                    driver.Press(Keys.Left, 5);   // French -> Spanish
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Left, 5);   // the profile toggle on
                    // Confirming saves the choice and opens a RequestDialog; the game keeps
                    // running until that is accepted too.
                    driver.Press(Keys.Enter);
                    Assert.True(Config.Profile.arh);
                    Assert.NotNull(driver.Top<RequestDialog>());
                    Assert.False(exiting);
                    driver.Press(Keys.Enter);
                    Assert.True(exiting);
                }
                // Spanish has reached the settings file by the time the first driver is gone.
                Assert.Equal(Language.Spanish, Stored().General_Language);

                // A fresh Database and ResetProfile make the second start load the profile from
                // disk rather than keep the first one's.
                Config.Database = new Database(GameDriver.DatabasePath);
                Config.ResetProfile();
                using (var driver = new GameDriver())
                {
                    // The second start applies the stored language to the UI culture; WithStored
                    // sets it back afterwards.
                    Assert.Equal("es-ES", Thread.CurrentThread.CurrentUICulture.Name);
                    OpenSettingsEntry(driver, 1);
                    var list = Field<OptionsSpinList>(driver.Top<LanguageOptionsScreen>(), "spinList");
                    Assert.Equal(DataProvider.bce(), list.GetValue(DataProvider.bao()));
                    Assert.Equal(DataProvider.bcl(), list.GetValue(DataProvider.bam()));
                }
            });
        }

        [Theory]
        [InlineData(2, true)]   // vsync: the game ends for a restart
        [InlineData(4, false)]  // global detail: the screen just closes
        public void TheGraphicsRowsShowTheSettingsAndAChangeIsThereAfterARestart(int row, bool asksRestart)
        {
            // VSync off and global detail High are stored so each row starts from a known value.
            WithStored(new Settings { Graphic_Width = 1024, Graphic_Height = 768, Graphic_UseVSync = false, Graphic_DetailGlobal = DetailType.High }, () =>
            {
                bool exiting = false;
                using (var driver = new GameDriver())
                {
                    driver.Game.Exiting += delegate { exiting = true; };
                    OpenSettingsEntry(driver, 2);
                    var list = Field<OptionsSpinList>(driver.Top<GraphicsOptionsScreen>(), "m_optionsList");
                    Assert.Equal("1024x768", list.GetValue(DataProvider.bbr()));
                    Assert.Equal(DataProvider.bbb(), list.GetValue(DataProvider.bck()));
                    Assert.Equal("High", list.GetValue(DataProvider.azt()));

                    for (int i = 0; i < row; i++) driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Left, 5);   // vsync on / detail Medium
                    driver.Press(Keys.Enter);
                    // Vsync asks for a restart, is confirmed and ends the game while its screen
                    // stays on top; detail asks nothing, does not exit and closes the screen.
                    Assert.Equal(asksRestart, driver.Top<RequestDialog>() != null);
                    if (asksRestart) driver.Press(Keys.Enter);
                    Assert.Equal(asksRestart, exiting);
                    Assert.Equal(asksRestart, driver.Top<GraphicsOptionsScreen>() != null);
                }

                using (var driver = new GameDriver())
                {
                    OpenSettingsEntry(driver, 2);
                    var list = Field<OptionsSpinList>(driver.Top<GraphicsOptionsScreen>(), "m_optionsList");
                    // After the restart only the changed row differs: the vsync case gives
                    // DataProvider.bbc() with High, the detail case keeps DataProvider.bbb() and
                    // shows Medium.
                    Assert.Equal(asksRestart ? DataProvider.bbc() : DataProvider.bbb(), list.GetValue(DataProvider.bck()));
                    Assert.Equal(asksRestart ? "High" : "Medium", list.GetValue(DataProvider.azt()));
                    // The resolution is untouched in both cases.
                    Assert.Equal("1024x768", list.GetValue(DataProvider.bbr()));
                }
            });
        }

        [Fact]
        public void VolumesApplyLiveAndTheMediaLibrarySourceIsThereAfterARestart()
        {
            string library = UseLibrary();
            try
            {
                WithStored(new Settings { Audio_VolumeSound = 50, Audio_VolumeMusic = 40, Audio_MediaLibraryUsage = MediaLibraryType.Artist, Audio_MediaLibrarySource = 1 }, () =>
                {
                    using (var driver = new GameDriver())
                    {
                        // Stored volumes use two scales: sound 50 shows as category volume 0.5,
                        // while music 40 reaches MediaManager.Volume as 40.
                        Assert.Equal(0.5f, CategoryVolume(2940));
                        Assert.Equal(40f, GameManager.Instance.MediaManager.Volume, 3);
                        OpenSettingsEntry(driver, 3);
                        // The stored usage fills the source row from the library once confirmed.
                        Assert.NotNull(driver.Top<SelectionDialog>());
                        // Enter accepts the dialog; the source row then shows "Beta", the second
                        // artist, for stored source 1.
                        driver.Press(Keys.Enter);
                        var list = Field<OptionsSpinList>(driver.Top<AudioOptionsScreen>(), "m_listOptions");
                        Assert.Equal(DataProvider.azh(), list.GetValue(DataProvider.bas()));
                        Assert.Equal("Beta", list.GetValue(DataProvider.azz()));

                        driver.Press(Keys.Right, 5);  // sound 60, heard at once
                        // One step right takes sound from 50 to 60, and both categories follow at
                        // once as 0.6.
                        Assert.Equal(0.6f, CategoryVolume(2940), 3);
                        Assert.Equal(0.6f, CategoryVolume(2944), 3);
                        driver.Press(Keys.Down, 5);
                        driver.Press(Keys.Left, 5);   // music 30
                        // Music 40 minus one step is 30, heard at once as 0.3; MediaManager.Volume
                        // reads 30 after the screen closes.
                        Assert.Equal(0.3f, CategoryVolume(2948), 3);
                        driver.Press(Keys.Enter);
                        Assert.Null(driver.Top<AudioOptionsScreen>());
                        Assert.Equal(30f, GameManager.Instance.MediaManager.Volume, 3);
                    }

                    using (var driver = new GameDriver())
                    {
                        // The second start loads 60 and 30 from the file.
                        Assert.Equal(0.6f, CategoryVolume(2944), 3);
                        Assert.Equal(30f, GameManager.Instance.MediaManager.Volume, 3);
                        OpenSettingsEntry(driver, 3);
                        // Enter passes the SelectionDialog that the stored Artist usage opens
                        // again.
                        driver.Press(Keys.Enter);
                        var list = Field<OptionsSpinList>(driver.Top<AudioOptionsScreen>(), "m_listOptions");
                        Assert.Equal("60", list.GetValue(DataProvider.bcd()));
                        Assert.Equal("Beta", list.GetValue(DataProvider.azz()));
                    }
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("XNA_MEDIA_LIBRARY", null);
                Directory.Delete(library, true);
            }
        }

        [Fact]
        public void TheRandomLibraryPicksReachTheLastEntryAndFalseStopsThePlayer()
        {
            string library = UseLibrary();
            // One playlist per song, giving two playlists just as there are two albums, artists
            // and songs.
            File.WriteAllText(Path.Combine(library, "p1.m3u"), "Alpha/One/a.mp3");
            File.WriteAllText(Path.Combine(library, "p2.m3u"), "Beta/Two/b.mp3");
            try
            {
                WithStored(new Settings(), () =>
                {
                    using (var driver = new GameDriver())
                    {
                        MediaManager media = GameManager.Instance.MediaManager;
                        // Two of each, the second holding song b: a random pick reaches it.
                        foreach (MediaLibraryType type in new[] { MediaLibraryType.Playlist, MediaLibraryType.Album, MediaLibraryType.Artist, MediaLibraryType.Songs, MediaLibraryType.Unfiltered })
                        {
                            bool last = false;
                            // Stops as soon as b plays; with two even choices the chance of 40
                            // misses is 2^-40, under one in a trillion.
                            for (int i = 0; i < 40 && !last; i++)
                            {
                                media.Play(type);
                                // The song b.mp3 shows up under the name b.
                                last = media.ActiveSong.Name == "b";
                            }
                            // The type name is the assert message, so a failure says which kind of
                            // pick never reached b.
                            Assert.True(last, type.ToString());
                        }
                        // The library has no genres: nothing to pick, the player stays stopped.
                        media.Play(MediaLibraryType.Genre);
                        Assert.False(media.IsPlaying);

                        media.Play(MediaLibraryType.Unfiltered);
                        // Setting IsPlaying to false must stop the MediaPlayer itself, also when
                        // it was paused first.
                        media.IsPlaying = false;
                        Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                        media.Play(MediaLibraryType.Unfiltered);
                        media.IsPaused = true;
                        media.IsPlaying = false;
                        Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                    }
                });
            }
            finally
            {
                // Stopped here too so a failing assert doesn't leave a song playing into later
                // tests.
                MediaPlayer.Stop();
                Environment.SetEnvironmentVariable("XNA_MEDIA_LIBRARY", null);
                Directory.Delete(library, true);
            }
        }

        [Fact]
        public void SettingsAreSavedAndLoadedAndAMissingFileGivesTheDefaults()
        {
            // Its own temp file per run, outside the game's storage folder.
            string path = Path.Combine(Path.GetTempPath(), "game-tests-settings-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // Nothing is at path yet, so Load gives the defaults, English among them.
                Assert.Equal(Language.English, Settings.Load(path).General_Language);
                new Settings
                {
                    Audio_VolumeSound = 10, Audio_VolumeMusic = 20, Audio_MediaLibraryUsage = MediaLibraryType.Playlist, Audio_MediaLibrarySource = 3,
                    Audio_UseMediaLibraryRepeat = true, Audio_UseMediaLibraryShuffle = true, Graphic_Width = 800, Graphic_Height = 600,
                    Graphic_UseFullscreen = true, Graphic_UseVSync = false, Graphic_MultiSampleType = MultiSampleType.TwoSamples,
                    Graphic_DetailGlobal = DetailType.Ultra, Graphic_DetailShadow = DetailType.Low, Graphic_UseShadows = false,
                    Graphic_UseHighDynamicRange = true, General_Language = Language.Italian
                }.Save(path);
                Settings loaded = Settings.Load(path);
                // One array compare per side shows the whole row on a mismatch; boxed values
                // compare with Equals, so ints, bools and enums compare by value.
                Assert.Equal(new object[] { 10, 20, MediaLibraryType.Playlist, 3, true, true, 800, 600, true, false, MultiSampleType.TwoSamples, DetailType.Ultra, DetailType.Low, false, true, Language.Italian },
                    new object[] { loaded.Audio_VolumeSound, loaded.Audio_VolumeMusic, loaded.Audio_MediaLibraryUsage, loaded.Audio_MediaLibrarySource, loaded.Audio_UseMediaLibraryRepeat, loaded.Audio_UseMediaLibraryShuffle,
                        loaded.Graphic_Width, loaded.Graphic_Height, loaded.Graphic_UseFullscreen, loaded.Graphic_UseVSync, loaded.Graphic_MultiSampleType, loaded.Graphic_DetailGlobal, loaded.Graphic_DetailShadow,
                        loaded.Graphic_UseShadows, loaded.Graphic_UseHighDynamicRange, loaded.General_Language });
            }
            finally { File.Delete(path); }
        }
    }
}
