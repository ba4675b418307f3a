/*
 * Drives the game through GameDriver to check the exit entry of the main menu, which first asks in
 * a SelectionDialog. Enter writes the changed profile achievements and music volume into the
 * GameStorage folder and shows an ExitDialog, and the Exiting event comes only after more steps.
 * Escape writes nothing and the game keeps running. finally restores the music volume in
 * Settings.xml.
 */
using System;
using System.IO;
using App.Launcher;
using Elder.Core.Properties;
using Elder.Core.Storage;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shared xUnit collection keeps this test from running in parallel with the others that
    /// change the static profile.
    /// </summary>
    [Collection("Game")]
    public class ExitTests
    {
        [Theory]
        [InlineData(Keys.Enter, true)]
        [InlineData(Keys.Escape, false)]
        public void TheExitEntryAsksThenSavesWhatIsUnsavedAndEndsTheGameAfterTheDialog(Keys answer, bool exits)
        {
            // A new Guid gives the profile an id of its own.
            GameDriver.UseProfile(new Session { Name = "p", Id = Guid.NewGuid().ToString() });
            // Profile.db and Settings.xml are read back from this folder to see what the exit
            // wrote.
            string storage = new StorageManager("GameStorage").Path;
            // These are kept outside the using block so that finally can restore the volume found
            // when the game started.
            Settings settings = null;
            int volume = 0;
            try
            {
                using (var driver = new GameDriver())
                {
                    bool exited = false;
                    // Set by the game's Exiting event. It must stay false right after the dialog
                    // and turn true only later, on confirm.
                    driver.Game.Exiting += delegate { exited = true; };
                    settings = driver.Game.System.Settings;
                    volume = settings.Audio_VolumeMusic;
                    driver.Press(Keys.Enter);
                    // 6 and 37 differ from what the files hold before, so reading them back shows
                    // that a write took place.
                    Config.Profile.Achievements = 6;
                    settings.Audio_VolumeMusic = 37;
                    // Five runs of Down reach the exit entry of the menu.
                    for (int i = 0; i < 5; i++) driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<SelectionDialog>());

                    driver.Press(answer, 60);
                    Assert.Null(driver.Top<SelectionDialog>());
                    Assert.Equal(exits, driver.Top<ExitDialog>() != null);
                    Assert.False(exited);
                    // A stored value of 6 shows the profile was saved; the Escape case expects 0.
                    Assert.Equal(exits ? 6 : 0, SessionFactory.Load(new Database(Path.Combine(storage, "Profile.db"))).Achievements);
                    Assert.Equal(exits, Settings.Load(Path.Combine(storage, "Settings.xml")).Audio_VolumeMusic == 37);

                    // 120 more steps let the ExitDialog finish, and only then does confirming
                    // raise Exiting.
                    driver.Step(120);
                    Assert.Equal(exits, exited);
                }
            }
            finally
            {
                // The confirm case wrote 37 into Settings.xml, so the old volume is set back and
                // the file is saved again for later tests.
                settings.Audio_VolumeMusic = volume;
                settings.Save(Path.Combine(storage, "Settings.xml"));
                GameDriver.UseProfile(null);
            }
        }
    }
}
