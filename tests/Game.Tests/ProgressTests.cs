/*
 * With a profile in place and Config.aqq() false, opening main-menu entry 3 must do nothing: no
 * ProgressDialog or RequestDialog appears and TitleScreen2 stays the topmost screen.
 */
using System;
using App.Launcher;
using HiZenlafen.Gui;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class ProgressTests
    {
        [Fact]
        public void WithoutALicenceTheProgressEntryDoesNothing()
        {
            GameDriver.UseProfile(new Session { Name = "p", Id = Guid.NewGuid().ToString() });
            try
            {
                using (var driver = new GameDriver())
                {
                    Assert.False(Config.aqq());
                    driver.Press(Keys.Enter);
                    for (int i = 0; i < 3; i++) driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);

                    Assert.Equal(0, driver.Count<ProgressDialog>());
                    Assert.Null(driver.Top<RequestDialog>());
                    // Same instance as the last entry in the screen list, so no screen was pushed
                    // over it.
                    Assert.Same(driver.Top<TitleScreen2>(), driver.Screens.Screens[driver.Screens.Screens.Count - 1]);
                }
            }
            finally { GameDriver.UseProfile(null); }
        }
    }
}
