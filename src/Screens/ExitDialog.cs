/*
 * Shows a popup with the configured exit caption and closes the whole game once two seconds of
 * game time have passed. The constructor sets the timing and builds the single text widget. Update
 * adds each frame's elapsed time to a running total and compares it with duration. The static
 * helpers take plain objects and cast them to the engine's screen, widget, game and callback
 * types, so an argument of the wrong type throws InvalidCastException at the cast.
 */
using System;
using App.Launcher;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Microsoft.Xna.Framework;

namespace Screens
{
    internal class ExitDialog : Elder.Core.Screen.GuiScreen
    {
        /// <summary>
        /// Running total of game time in milliseconds since construction; it is never reset, so
        /// once it passes duration every later Update calls ExitGame again.
        /// </summary>
        private double elapsedMilliseconds;
        /// <summary>
        /// Set by the constructor.
        /// </summary>
        private TimeSpan duration;

        public ExitDialog(Elder.Core.GameBase game) : base(game)
        {
            IsPopup = true;
            // At about 16.7 ms per frame (60 frames per second), two seconds is reached on roughly
            // the 120th Update.
            duration = SecondsToTimeSpan(2.0);
            SetTransitionTimeEnter(this, SecondsToTimeSpan(0.5));
            SetTransitionTimeExit(this, SecondsToTimeSpan(0.5));
            // The widget is configured by Key=value strings; the caption from
            // Config.GetExitCaption is prefixed with Caption= through ConcatStrings, whose object
            // result is cast back to string.
            AddWidgetToScreen(this, new Text("text", new string[] { "Position=10% 45%", "Size=80% 10%", "Font=Content/Fonts/Default", (string)ConcatStrings("Caption=", GetCaption()) }));
        }

        public override void Update(GameTime gameTime)
        {
            elapsedMilliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;

            // The comparison is >= rather than == so the exit still happens when a frame steps
            // past the exact total, e.g. 1990 ms plus 16 ms gives 2006 ms.
            if (elapsedMilliseconds >= duration.TotalMilliseconds)
            {
                ExitGame(GetScreenGame(this));
            }

            // This runs on the exiting frame too, so the base screen still updates on the frame
            // that requests exit.
            base.Update(gameTime);
        }

        internal static TimeSpan SecondsToTimeSpan(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        internal static void SetTransitionTimeEnter(object screen, TimeSpan time)
        {
            ((ScreenBase)screen).TransitionTimeEnter = time;
        }

        internal static void SetTransitionTimeExit(object screen, TimeSpan time)
        {
            ((ScreenBase)screen).TransitionTimeExit = time;
        }

        internal static object GetCaption()
        {
            return Config.GetExitCaption();
        }

        /// <summary>
        /// A null argument casts to a null string, which + treats as empty; a non-string argument
        /// throws InvalidCastException.
        /// </summary>
        internal static object ConcatStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        internal static void AddWidgetToScreen(object screen, object widget)
        {
            ((GuiScreen)screen).AddWidget((WidgetBase)widget);
        }

        internal static object GetScreenGame(object screen)
        {
            return ((ScreenBase)screen).Game;
        }

        /// <summary>
        /// Each Subscribe helper adds the callback with += to one GuiScreen input event, so
        /// subscribing the same delegate twice makes it run twice per press.
        /// </summary>
        internal static void SubscribeUpPressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnUpPressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeLeftPressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnLeftPressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeDownPressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnDownPressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeRightPressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnRightPressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeEnterPressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnEnterPressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeBPressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnBPressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeBackPressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnBackPressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeEscapePressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnEscapePressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeAPressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnAPressed += (GuiScreen.ActionCallback)callback;
        }

        internal static void SubscribeSpacePressed(object screen, object callback)
        {
            ((GuiScreen)screen).OnSpacePressed += (GuiScreen.ActionCallback)callback;
        }

        internal static TimeSpan GetElapsedGameTime(object gameTime)
        {
            return ((GameTime)gameTime).ElapsedGameTime;
        }

        /// <summary>
        /// The object must be an XNA Game; Update supplies it from the screen's Game property
        /// through GetScreenGame.
        /// </summary>
        internal static void ExitGame(object game)
        {
            ((Game)game).Exit();
        }

        internal static void UpdateScreen(object screen, object gameTime)
        {
            ((GuiScreen)screen).Update((GameTime)gameTime);
        }
    }
}
