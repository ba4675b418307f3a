/*
 * Without a licence and with one campaign level unlocked, Enter on the page select screen must
 * open OptionsScreen2 for the first level. For the locked second level it must not.
 */
using System;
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
            var session = new Session { Name = "p", Id = Guid.NewGuid().ToString() };
            session.SetUnlockedCount(1);
            GameDriver.UseProfile(session);
            try
            {
                using (var driver = new GameDriver())
                {
                    Assert.False(Config.aqq());
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<PageSelectScreen>());

                    // Down moves to level 2, which is disabled by SetUnlockedCount(1), so Enter
                    // must open nothing. Up moves back to level 1, which opens.
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    Assert.Null(driver.Top<OptionsScreen2>());

                    driver.Press(Keys.Up, 5);
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<OptionsScreen2>());
                }
            }
            finally { GameDriver.UseProfile(null); }
        }
    }
}
