using System;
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
    public class ProgressTests
    {
        [Fact]
        public void WithoutALicenceTheProgressEntryDoesNothing()
        {
            GameDriver.UseProfile(new Session { arb = "p", arc = Guid.NewGuid().ToString() });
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
                    Assert.Same(driver.Top<TitleScreen2>(), driver.Screens.Screens[driver.Screens.Screens.Count - 1]);
                }
            }
            finally { GameDriver.UseProfile(null); }
        }

        [Fact]
        public void TheDialogRunsItsWorkThenSavesTheSettingsAndCloses()
        {
            using (var driver = new GameDriver())
            {
                string settings = Path.Combine(new StorageManager("GameStorage").Path, "Settings.xml");
                File.Delete(settings);
                driver.Screens.Add(new ProgressDialog(driver.Game));
                for (int i = 0; i < 300 && driver.Count<ProgressDialog>() > 0; i++)
                {
                    driver.Step();
                    Thread.Sleep(10); // the work runs on its own thread
                }

                Assert.Equal(0, driver.Count<ProgressDialog>());
                Assert.True(File.Exists(settings));
            }
        }
    }
}
