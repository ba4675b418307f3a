/*
 * Runs the game headless through GameDriver to check the start sequence: the logo screen, the main
 * menu reached by a key or by waiting, arrow movement through the menu, and which screen each
 * entry opens with and without a profile. The "Game" collection keeps these tests from running in
 * parallel with each other.
 */
using System.Reflection;
using Elder.Core.Interface;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        /// <summary>
        /// Reads the non-public menuList field by reflection; if the field is renamed, GetField
        /// returns null and GetValue throws.
        /// </summary>
        static SpinListBase Menu(TitleScreen2 screen) =>
            (SpinListBase)typeof(TitleScreen2).GetField("menuList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);

        [Fact]
        public void LogoThenOneMainMenuOnAKeyAndTheArrowsMoveThroughIt()
        {
            using (var driver = new GameDriver())
            {
                // The logo is still showing after 30 steps, so the Enter below is what dismisses
                // it.
                driver.Step(30);
                Assert.NotNull(driver.Top<TitleScreen>());

                driver.Press(Keys.Enter);

                Assert.Null(driver.Top<TitleScreen>());
                // Exactly one of each screen means the key press does not stack duplicate menus.
                Assert.Equal(1, driver.Count<CaptionScreen>());
                Assert.Equal(1, driver.Count<TitleScreen2>());
                SpinListBase menu = Menu(driver.Top<TitleScreen2>());
                Assert.Equal(0, menu.Selected);
                driver.Press(Keys.Down, 5);
                driver.Press(Keys.Down, 5);
                // Selection starts at 0, two Down presses reach 2, and one Up press brings it back
                // to 1.
                Assert.Equal(2, menu.Selected);
                driver.Press(Keys.Up, 5);
                Assert.Equal(1, menu.Selected);

                // Without a profile, an entry asks for one first; Escape closes the question.
                driver.Press(Keys.Enter);
                Assert.NotNull(driver.Top<HiZenlafen.Gui.RequestDialog>());
                driver.Press(Keys.Escape);
                Assert.Null(driver.Top<HiZenlafen.Gui.RequestDialog>());
                Assert.NotNull(driver.Top<TitleScreen2>());
            }
        }

        [Theory]
        [InlineData(0, typeof(PageSelectScreen))]
        [InlineData(1, typeof(PageSelectScreen))]
        [InlineData(2, typeof(OptionsScreen))]
        [InlineData(4, typeof(NavigationScreen))]
        public void WithAProfileAnEntryOpensItsScreenAndEscapeClosesIt(int entry, System.Type screen)
        {
            // The profile is static state shared across drivers, so finally resets it to null for
            // later tests.
            GameDriver.UseProfile(new App.Launcher.Session { Name = "menu", Id = "menu-test" });
            try
            {
                using (var driver = new GameDriver())
                {
                    driver.Press(Keys.Enter);
                    // Entry 4 takes four Down presses from the default selection of 0.
                    for (int i = 0; i < entry; i++) driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    // The last entry in Screens is the topmost screen.
                    Assert.IsType(screen, driver.Screens.Screens[driver.Screens.Screens.Count - 1]);
                    driver.Press(Keys.Escape);
                    Assert.IsType<TitleScreen2>(driver.Screens.Screens[driver.Screens.Screens.Count - 1]);
                }
            }
            finally
            {
                GameDriver.UseProfile(null);
            }
        }

        [Fact]
        public void TheLogoGivesWayToTheMenuAfterFourSeconds()
        {
            using (var driver = new GameDriver())
            {
                driver.Step(60 * 3);
                Assert.NotNull(driver.Top<TitleScreen>());
                // The logo is present at step 180 and gone by step 300, so the switch falls
                // between them.
                driver.Step(60 * 2);
                Assert.Null(driver.Top<TitleScreen>());
                Assert.Equal(1, driver.Count<TitleScreen2>());
            }
        }
    }
}
