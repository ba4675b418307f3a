/*
 * Drives screens and widgets in-process through GameDriver, one frame per step. Screen rules: only
 * the top screen gets input and focus, a covered screen hides and comes back once, and a popup
 * leaves the screen below shown. Screens enter and leave the stack according to their transition
 * time. Widget rules: a disabled spin-list entry does nothing, removing a button keeps a
 * highlight, a heading row takes no option steps, and rows have a fixed size. Also checked are a
 * busy screen's final progress, text wrapping, and a scheduler callback that clears another owner.
 * Each test exits the screens it added and steps on, so the next test starts with an empty stack.
 */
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
            /// <summary>
            /// Incremented by the handlers wired up in the constructor, so a test can count how
            /// often each event reached this screen.
            /// </summary>
            public int UpPresses, Shown, Hidden;

            public Probe(GameBase game, bool popup = false) : base(game)
            {
                IsPopup = popup;
                // The transition tests rely on 15 driver steps falling short of this half second
                // and 40 steps going past it.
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
                // Once upper covers it, lower must have gone to Hidden and raised OnHide exactly
                // once, not once per frame.
                Assert.Equal(ScreenState.Hidden, lower.State);
                Assert.Equal(1, lower.Hidden);

                upper.Exit();
                driver.Step(40);
                Assert.DoesNotContain(upper, driver.Screens.Screens);
                Assert.Equal(ScreenState.Active, lower.State);
                Assert.True(lower.IsFocused);
                // Two showings: the first one, plus its return after upper has left the stack.
                Assert.Equal(2, lower.Shown);
                driver.Press(Keys.Up, 2);
                // The earlier Up press went to upper alone, so this press is the first one to
                // reach lower.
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

                // A popup takes the focus away, yet lower stays Active and its OnHide never fires,
                // unlike the full screen in the previous test.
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
                // Item 1 is disabled. The first Increment stops on it rather than skipping past
                // it, so Select adds nothing; the second Increment reaches item 2, which is
                // reported.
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
                // "clearing" is due first, at 10, and removes the owner "cleared" before that
                // callback's turn at 100. "kept" has the same due time as "cleared" and must still
                // run, so twenty steps must be enough to pass both due times.
                scheduler.Add(() => { clearing++; scheduler.Clear("cleared"); }, "clearing", 10d);
                scheduler.Add(() => kept++, "kept", 100d);
                driver.Step(20);
                Assert.Equal(new[] { 0, 1, 1 }, new[] { cleared, clearing, kept });
            }
        }

        [Fact]
        public void RemovingAButtonKeepsTheHighlightOnAButtonOfTheList()
        {
            var list = new ButtonList("buttons", null);
            var a = new ButtonBase("a", null);
            var b = new ButtonBase("b", null);
            var c = new ButtonBase("c", null);
            list.AddButton(a);
            list.AddButton(b);
            list.AddButton(c);
            // Index 2 highlights c. Removing c moves the selection to 1, which is b. Removing a
            // then shifts b to index 0. With b as the only button left, Decrement followed by
            // Increment must still land on it.
            list.Selected = 2;

            list.RemoveButton(c);
            Assert.Equal(1, list.Selected);
            Assert.True(b.Selected);
            list.RemoveButton(a);
            Assert.Equal(0, list.Selected);
            list.Decrement();
            list.Increment();
            Assert.True(b.Selected);
        }

        [Fact]
        public void AnOptionsSpinListStepsNoChoicesOnAHeadingAndReloadsItsItemsInLine()
        {
            var changes = new List<int>();
            var list = new OptionsSpinList("options", new[] { "S12092=Sound:On;Off|Video:S12096" }, null, null, (item, choice) => changes.Add(item));
            list.LoadContent(null);
            list.Selected = 1;
            // Row 1 is the Video entry, which this test treats as a heading: stepping its option
            // must not call the change callback.
            list.IncrementOption();
            Assert.Empty(changes);

            Assert.True(list.SetInitial("Sound", "Off"));
            list.UnloadContent();
            // Reloading rebuilds the rows from the definition. There are still two rows, not four,
            // and the value set by SetInitial is not kept: Sound reads On again, at index 0.
            list.LoadContent(null);
            Assert.Equal(2, list.Count);
            Assert.Equal("On", list.GetValue("Sound"));
            Assert.Equal(0, list.GetValueIndex("Sound"));
        }

        [Fact]
        public void TextAndOptionListRowsAreTheWidgetWideAndOneLineHigh()
        {
            using (var driver = new GameDriver())
            {
                var text = new TextList("text", new[] { "Position=0 0", "Size=300 100", "Font=Content/Fonts/Default", "Items=a|b" });
                var options = new OptionList("options", new[] { "Position=0 0", "Size=300 100", "fontname=Content/Fonts/Default" });
                text.LoadContent(driver.Screens.ContentManager);
                options.LoadContent(driver.Screens.ContentManager);

                // Each row must be as wide as the widget's 300 pixels and exactly one font line
                // high.
                Assert.Equal(new Microsoft.Xna.Framework.Point(300, text.Font.LineHeight), text.ItemSize);
                Assert.Equal(new Microsoft.Xna.Framework.Point(300, options.Font.LineHeight), options.ItemSize);
            }
        }

        [Fact]
        public void ABusyScreenRunningACallbackEndsWithItsProgressAtItsMaximum()
        {
            using (var driver = new GameDriver())
            {
                var busy = new BusyScreen(driver.Game, () => { });
                driver.Screens.Add(busy);
                // The busy screen runs an empty callback. Stepping continues until IsReady,
                // failing after five seconds. At that point the progress must equal Maximum and
                // the screen must already be off the stack.
                Assert.True(SpinWait.SpinUntil(() => { driver.Step(); return busy.IsReady; }, 5000));
                Assert.Equal(busy.Maximum, busy.Progress);
                Assert.DoesNotContain(busy, driver.Screens.Screens);
            }
        }

        [Fact]
        public void WrappedTextKeepsEachInputLineOnItsOwnLine()
        {
            using (var driver = new GameDriver())
            {
                var text = new Text("text", new[] { "Font=Content/Fonts/Default" });
                text.LoadContent(driver.Screens.ContentManager);
                var lines = new Elder.Core.Collections.StringCollection { "one", "two" };

                // With a width of 1000, both short lines fit side by side, yet each input line
                // must stay separate, and each ends with a trailing space.
                text.SetText(lines, 1000);
                Assert.Equal(new[] { "one ", "two " }, text.Lines);
            }
        }
    }
}
