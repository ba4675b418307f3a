/*
 * Creates a profile through the menus with key presses and checks it against what
 * SessionFactory.Load reads from the database file, which is what the next start sees. Every test
 * clears the profile with UseProfile(null) before it and again in finally, so no test inherits
 * another's profile. The culture test saves a session under de-DE and loads it under the invariant
 * culture, so a value like 12.25, which de-DE writes as 12,25, must come back whole.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using App.Launcher;
using Elder.Core.Storage;
using HiZenlafen.Gui;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class ProfileTests
    {

        /// <summary>
        /// The profile as the next start reads it from the storage folder.
        /// </summary>
        static Session Stored() => SessionFactory.Load(new Database(GameDriver.DatabasePath));

        /// <summary>
        /// Each Press of Down moves one menu entry, so this opens main-menu entry 2 from the first
        /// screen.
        /// </summary>
        static void OpenAchievements(GameDriver driver)
        {
            driver.Press(Keys.Enter);
            driver.Press(Keys.Down, 5);
            driver.Press(Keys.Down, 5);
            driver.Press(Keys.Enter);
        }

        [Fact]
        public void AnEntryWithoutAProfileCreatesOneThatIsThereAfterARestart()
        {
            GameDriver.UseProfile(null);
            try
            {
                using (var driver = new GameDriver())
                {
                    OpenAchievements(driver);
                    // Without a profile, Enter here leads to a TransitionScreen where the name is
                    // typed.
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<TransitionScreen>());
                    // Types j, o and k; the Back below takes the k away, leaving the name "jo".
                    driver.Press(Keys.J, 2);
                    driver.Press(Keys.O, 2);
                    driver.Press(Keys.K, 2);
                    driver.Press(Keys.Back, 2); // takes back the typo
                    driver.Press(Keys.Right, 2);
                    driver.Press(Keys.Enter);

                    Assert.Null(driver.Top<TransitionScreen>());
                    Assert.Null(driver.Top<OptionsScreen>());
                    Assert.Equal("jo", Config.Profile.Name);
                    Assert.Equal(2, Config.Profile.ard);
                    // The Id on disk matches at once, so confirming saves the profile rather than
                    // waiting for the game to close.
                    Assert.Equal(Config.Profile.Id, Stored().Id);
                }

                // A fresh Database on the same file makes the second start read the profile from
                // disk, not from the first driver's objects.
                Config.Database = new Database(GameDriver.DatabasePath);
                using (var driver = new GameDriver())
                {
                    OpenAchievements(driver);
                    // With a stored profile nothing is asked and the entry goes straight to its
                    // OptionsScreen.
                    Assert.Null(driver.Top<RequestDialog>());
                    Assert.NotNull(driver.Top<OptionsScreen>());
                    Assert.Equal("jo", Config.Profile.Name);
                }
            }
            finally { GameDriver.UseProfile(null); }
        }

        [Theory]
        [InlineData(Keys.Escape, false)]
        [InlineData(Keys.Enter, true)]
        public void CancelKeepsNoProfileAndAnEmptyNameIsKeptAsEmpty(Keys key, bool created)
        {
            GameDriver.UseProfile(null);
            try
            {
                using (var driver = new GameDriver())
                {
                    OpenAchievements(driver);
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Back, 2); // nothing to delete
                    driver.Press(key);

                    Assert.Null(driver.Top<TransitionScreen>());
                    // Memory, database and file must agree: after Escape no database file is
                    // written at all.
                    Assert.Equal(created, Config.Profile.IsCreated());
                    Assert.Equal(created, Stored().IsCreated());
                    Assert.Equal(created, File.Exists(GameDriver.DatabasePath));
                    // An empty name is stored as the empty string, not lost.
                    if (created) Assert.Equal("", Stored().Name);
                }
            }
            finally { GameDriver.UseProfile(null); }
        }

        [Fact]
        public void TheProfileSavedUnderOneCultureLoadsBackWhole()
        {
            GameDriver.UseProfile(null);
            // Kept so finally can put the thread's culture back for the later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // A name with spaces, an equals sign and a trailing space must come back
                // unchanged.
                Session session = SessionFactory.Create(Config.Database, "a = b ", 2, 0);
                session.Achievements = (int)(HiZenlafen.AchievementFlags.Achievement01 | HiZenlafen.AchievementFlags.Achievement20);
                session.arh = true;
                session.SetUnlockedCount(4);
                session.SetValue("key", 7);
                session.ranks["level"] = 2;
                session.bestTimes["level"] = 12.25;
                // Passed by ref, so Save can write back into session; the Id compared below is
                // read after it.
                SessionFactory.Save(Config.Database, ref session);
                // Flush puts the data on disk before Stored opens a second Database on the file.
                Config.Database.Flush();

                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Session loaded = Stored();
                Assert.True(loaded.IsCreated());
                Assert.Equal(session.Id, loaded.Id);
                Assert.Equal("a = b ", loaded.Name);
                Assert.Equal(3, loaded.ard);
                Assert.Equal(0, loaded.are);
                Assert.Equal(session.Achievements, loaded.Achievements);
                Assert.True(loaded.arh);
                Assert.Equal(4, loaded.UnlockedCount);
                Assert.Equal(7, loaded.values["key"]);
                Assert.Equal(2, loaded.GetRank("level"));
                Assert.Equal(12.25, loaded.GetBestTime("level"));
                // Keys that were never set read as zero.
                Assert.Equal(0, loaded.GetRank("other"));
                Assert.Equal(0d, loaded.GetBestTime("other"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                GameDriver.UseProfile(null);
            }
        }
    }
}
