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
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<TransitionScreen>());
                    driver.Press(Keys.J, 2);
                    driver.Press(Keys.O, 2);
                    driver.Press(Keys.K, 2);
                    driver.Press(Keys.Back, 2); // takes back the typo
                    driver.Press(Keys.Right, 2);
                    driver.Press(Keys.Enter);

                    Assert.Null(driver.Top<TransitionScreen>());
                    Assert.Null(driver.Top<OptionsScreen>());
                    Assert.Equal("jo", Config.apv.arb);
                    Assert.Equal(2, Config.apv.ard);
                    Assert.Equal(Config.apv.arc, Stored().arc);
                }

                Config.apw = new Database(GameDriver.DatabasePath);
                using (var driver = new GameDriver())
                {
                    OpenAchievements(driver);
                    Assert.Null(driver.Top<RequestDialog>());
                    Assert.NotNull(driver.Top<OptionsScreen>());
                    Assert.Equal("jo", Config.apv.arb);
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
                    Assert.Equal(created, Config.apv.art());
                    Assert.Equal(created, Stored().art());
                    Assert.Equal(created, File.Exists(GameDriver.DatabasePath));
                    if (created) Assert.Equal("", Stored().arb);
                }
            }
            finally { GameDriver.UseProfile(null); }
        }

        [Fact]
        public void TheProfileSavedUnderOneCultureLoadsBackWhole()
        {
            GameDriver.UseProfile(null);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Session session = SessionFactory.alt(Config.apw, "a = b ", 2, 0);
                session.arf = (int)(HiZenlafen.AchievementFlags.Achievement01 | HiZenlafen.AchievementFlags.Achievement20);
                session.arh = true;
                session.SetUnlockedCount(4);
                session.asj("key", 7);
                session.ranks["level"] = 2;
                session.bestTimes["level"] = 12.25;
                SessionFactory.ama(Config.apw, ref session);
                Config.apw.Flush();

                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Session loaded = Stored();
                Assert.True(loaded.art());
                Assert.Equal(session.arc, loaded.arc);
                Assert.Equal("a = b ", loaded.arb);
                Assert.Equal(3, loaded.ard);
                Assert.Equal(0, loaded.are);
                Assert.Equal(session.arf, loaded.arf);
                Assert.True(loaded.arh);
                Assert.Equal(4, loaded.UnlockedCount);
                Assert.Equal(7, loaded.values["key"]);
                Assert.Equal(2, loaded.GetRank("level"));
                Assert.Equal(12.25, loaded.GetBestTime("level"));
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
