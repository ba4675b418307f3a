/*
 * Drives the game through GameDriver to check that the list on the OptionsScreen, reached from the
 * title menu, has twenty entries. Each entry is enabled or disabled by one bit of the profile's
 * achievements, and only the closed entries carry the note. The same must hold after a content
 * reload, and Escape must lead back to TitleScreen2.
 */
using System;
using System.Reflection;
using App.Launcher;
using Elder.Core.Interface;
using HiZenlafen;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in the one xUnit collection "Game" never run in parallel with each other, so the
    /// profile set through the static GameDriver.UseProfile is not shared between two running
    /// tests.
    /// </summary>
    [Collection("Game")]
    public class AchievementsTests
    {
        [Fact]
        public void TheTwentyEntriesAreOpenPerTheProfilesFlagsAndStaySoOnAReload()
        {
            // Three entries should be open: the loop below reads entry i from bit i+1 of these
            // flags.
            AchievementFlags flags = AchievementFlags.Achievement01 | AchievementFlags.Achievement07 | AchievementFlags.Achievement20;
            // The stored value also has bit 0 set. No entry reads bit 0, since i+1 is at least 1,
            // so that bit leaves the expected entries unchanged. The profile is set before the
            // GameDriver is built and is reset to null in finally.
            GameDriver.UseProfile(new Session { Name = "p", Id = Guid.NewGuid().ToString(), Achievements = (int)flags | 1 });
            try
            {
                using (var driver = new GameDriver())
                {
                    // Enter, two runs of Down and Enter lead from the title menu to the
                    // OptionsScreen with this list; a changed menu order breaks this key path.
                    driver.Press(Keys.Enter);
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    OptionsScreen screen = driver.Top<OptionsScreen>();
                    // optionList is private and is read by reflection. After a rename, GetField
                    // returns null and the test fails with a NullReferenceException rather than an
                    // assertion.
                    var list = (SpinListBase)typeof(OptionsScreen).GetField("optionList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
                    // The text that a closed entry must carry once in its description.
                    string note = DataProvider.bap();

                    // The second pass runs after UnloadContent and LoadContent, so it checks that
                    // a reload rebuilds the same twenty entries with the same states.
                    for (int reload = 0; reload < 2; reload++)
                    {
                        Assert.Equal(20, list.Count);
                        for (int i = 0; i < 20; i++)
                        {
                            // Example: i = 0 tests bit 1 (value 2), and i = 19 tests bit 20 (value
                            // 1048576).
                            bool open = (flags & (AchievementFlags)(1 << (i + 1))) != 0;
                            Assert.Equal(!open, list.IsItemDisabled(i));
                            string text = list.ItemDescriptions[i];
                            // Counts occurrences of note: removing each one shortens the text by
                            // note.Length, so one occurrence gives 1. Open entries must have none
                            // and closed entries exactly one.
                            Assert.Equal(open ? 0 : 1, (text.Length - text.Replace(note, "").Length) / note.Length);
                        }
                        driver.Screens.UnloadContent();
                        driver.Screens.LoadContent();
                    }

                    // Escape closes the options screen, and the TitleScreen2 below it must be on
                    // top again.
                    driver.Press(Keys.Escape);
                    Assert.Null(driver.Top<OptionsScreen>());
                    Assert.NotNull(driver.Top<TitleScreen2>());
                }
            }
            finally { GameDriver.UseProfile(null); }
        }
    }
}
