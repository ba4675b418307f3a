using System;
using System.IO;
using App.Launcher;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class PageSelectTests
    {
        [Fact]
        public void WithoutALicenceEnterOpensAnOpenCampaignLevelButNotALockedOne()
        {
            var session = new Session { arb = "p", arc = Guid.NewGuid().ToString() };
            session.SetUnlockedCount(1);
            GameDriver.UseProfile(session);
            string[] levels = { Path.Combine(Config.LevelDirectory, "a.lvl"), Path.Combine(Config.LevelDirectory, "b.lvl") };
            try
            {
                using (var driver = new GameDriver())
                {
                    foreach (string level in levels) File.WriteAllText(level, string.Empty);
                    Assert.False(Config.aqq());
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<PageSelectScreen>());

                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    Assert.Null(driver.Top<OptionsScreen2>());

                    driver.Press(Keys.Up, 5);
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<OptionsScreen2>());
                }
            }
            finally
            {
                foreach (string level in levels) File.Delete(level);
                GameDriver.UseProfile(null);
            }
        }
    }
}
