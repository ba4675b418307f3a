using System;
using System.Collections.Generic;
using System.Threading;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class GuiRulesTests
    {
        /// <summary>
        /// A plain screen that counts what reaches it.
        /// </summary>
        class Probe : GuiScreen
        {
            public int UpPresses, Shown, Hidden;

            public Probe(GameBase game, bool popup = false) : base(game)
            {
                IsPopup = popup;
                TransitionTimeEnter = TransitionTimeExit = TimeSpan.FromSeconds(0.5);
                OnUpPressed += () => UpPresses++;
                OnShow += s => Shown++;
                OnHide += s => Hidden++;
            }
        }

        [Fact]
        public void OnlyTheTopScreenGetsInputAndACoveredScreenHidesAndComesBackOnce()
        {
            using (var driver = new GameDriver())
            {
                var lower = new Probe(driver.Game);
                var upper = new Probe(driver.Game);
                driver.Screens.Add(lower);
                driver.Step(40);
                Assert.Equal(1, lower.Shown);
                driver.Screens.Add(upper);
                driver.Press(Keys.Up, 40);

                Assert.Equal(1, upper.UpPresses);
                Assert.Equal(0, lower.UpPresses);
                Assert.True(upper.IsFocused);
                Assert.False(lower.IsFocused);
                Assert.Equal(ScreenState.Hidden, lower.State);
                Assert.Equal(1, lower.Hidden);

                upper.Exit();
                driver.Step(40);
                Assert.DoesNotContain(upper, driver.Screens.Screens);
                Assert.Equal(ScreenState.Active, lower.State);
                Assert.True(lower.IsFocused);
                Assert.Equal(2, lower.Shown);
                driver.Press(Keys.Up, 2);
                Assert.Equal(1, lower.UpPresses);
                lower.Exit();
                driver.Step(40);
            }
        }

        [Fact]
        public void APopupTakesTheFocusButLeavesTheScreenBelowShown()
        {
            using (var driver = new GameDriver())
            {
                var lower = new Probe(driver.Game);
                var popup = new Probe(driver.Game, popup: true);
                driver.Screens.Add(lower);
                driver.Step(40);
                driver.Screens.Add(popup);
                driver.Step(40);

                Assert.False(lower.IsFocused);
                Assert.Equal(ScreenState.Active, lower.State);
                Assert.Equal(0, lower.Hidden);
                popup.Exit();
                lower.Exit();
                driver.Step(40);
            }
        }

        [Fact]
        public void AScreenEntersOverItsTransitionTimeAndLeavesTheStackAfterItsExit()
        {
            using (var driver = new GameDriver())
            {
                var screen = new Probe(driver.Game);
                driver.Screens.Add(screen);
                driver.Step(15);
                Assert.Equal(ScreenState.Entering, screen.State);
                driver.Step(25);
                Assert.Equal(ScreenState.Active, screen.State);

                screen.Exit();
                driver.Step(15);
                Assert.Equal(ScreenState.Exiting, screen.State);
                Assert.Contains(screen, driver.Screens.Screens);
                driver.Step(25);
                Assert.DoesNotContain(screen, driver.Screens.Screens);
            }
        }

        [Fact]
        public void ADisabledEntryOfASpinListDoesNothingWhenChosen()
        {
            using (var driver = new GameDriver())
            {
                var chosen = new List<int>();
                var list = new TextSpinList("list", new[] { "Font=Content/Fonts/Default", "Items=a|b|c" }, i => chosen.Add(i));
                var screen = new Probe(driver.Game);
                screen.AddWidget(list);
                driver.Screens.Add(screen);
                list.DisableItem(1, true);

                list.Increment();
                list.Select();
                Assert.Empty(chosen);
                list.Increment();
                list.Select();
                Assert.Equal(new[] { 2 }, chosen);
                screen.Exit();
                driver.Step(40);
            }
        }

        [Fact]
        public void AScheduledCallbackThatClearsAnotherOwnerFiresOnceAndLeavesTheOthersScheduled()
        {
            using (var driver = new GameDriver())
            {
                Scheduler scheduler = GameManager.Instance.Scheduler;
                int cleared = 0, clearing = 0, kept = 0;
                scheduler.Add(() => cleared++, "cleared", 100d);
                scheduler.Add(() => { clearing++; scheduler.Clear("cleared"); }, "clearing", 10d);
                scheduler.Add(() => kept++, "kept", 100d);
                driver.Step(20);
                Assert.Equal(new[] { 0, 1, 1 }, new[] { cleared, clearing, kept });
            }
        }

        [Fact]
        public void ABusyScreenRunningACallbackEndsWithItsProgressAtItsMaximum()
        {
            using (var driver = new GameDriver())
            {
                var busy = new BusyScreen(driver.Game, () => { });
                driver.Screens.Add(busy);
                Assert.True(SpinWait.SpinUntil(() => { driver.Step(); return busy.IsReady; }, 5000));
                Assert.Equal(busy.Maximum, busy.Progress);
                Assert.DoesNotContain(busy, driver.Screens.Screens);
            }
        }
    }
}
