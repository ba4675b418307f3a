/*
 * Builds a full-screen loading background with a spinning icon on top, and passes the callback it
 * receives on to BusyScreen. Entering and leaving both fade alpha over a quarter second. The
 * static helpers cast plain object arguments to the engine's screen, widget and animation types,
 * so an argument of the wrong type throws InvalidCastException.
 */
using System;
using App.Security;
using Elder.Core.Interface;
using Elder.Core.Screen;

namespace Screens
{
    internal class LoadingScreen : Elder.Core.Screen.BusyScreen
    {
        private object background;
        private object spinner;

        public LoadingScreen(Elder.Core.GameBase game, Elder.Core.Thread.ExecuteCallback callback) : base(game, callback)
        {
            SetTransitionTimeEnter(this, SecondsToTimeSpan(0.25));
            SetTransitionTimeExit(this, SecondsToTimeSpan(0.25));
            SetTransitionTypeEnter(this, TransitionFlags.AlphaFade);
            SetTransitionTypeExit(this, TransitionFlags.AlphaFade);
            // The background covers the whole screen (0 0, 100% 100%), while the spinner is placed
            // at 85% 80% with a fixed 64 by 64 size.
            background = new Image("background", new string[] { "Position=0 0", "Size=100% 100%", "Texture=Content/Textures/Loading" });
            spinner = new Image("spinner", new string[] { "Position=85% 80%", "Size=64 64", "Texture=Content/Textures/Spinner" });
            RotationAnimation spin = new RotationAnimation();
            // At 180 degrees per second the spinner makes one full turn every two seconds.
            spin.DegreePerSeconds = 180f;
            // The rotation is registered on the spinner under the name spin.
            AddAnimationToWidget(spinner, "spin", spin);
            // The spinner becomes a child of the background, and only the background is added to
            // the screen, so the spinner reaches the screen through its parent.
            AddWidgetToWidget(background, spinner);
            AddWidgetToScreen(this, background);
        }

        protected override void Evaluate(string first, string second)
        {
            // Every call to Evaluate throws, with the message returned by
            // StringDecryptor.DecryptString2.
            throw new Exception(StringDecryptor.DecryptString2(3160));
        }

        protected override void Finished(int result)
        {
            // The base closes only this screen and leaves the game running, unlike ExitDialog.
            base.Finished(result);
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

        internal static void SetTransitionTypeEnter(object screen, TransitionFlags flags)
        {
            ((ScreenBase)screen).TransitionTypeEnter = flags;
        }

        internal static void SetTransitionTypeExit(object screen, TransitionFlags flags)
        {
            ((ScreenBase)screen).TransitionTypeExit = flags;
        }

        internal static object ConcatStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        internal static void AddWidgetToWidget(object parent, object child)
        {
            ((WidgetBase)parent).AddWidget((WidgetBase)child);
        }

        internal static void AddAnimationToWidget(object widget, object name, object animation)
        {
            ((WidgetBase)widget).AddAnimation((string)name, (AnimationBase)animation);
        }

        internal static void AddWidgetToScreen(object screen, object widget)
        {
            ((GuiScreen)screen).AddWidget((WidgetBase)widget);
        }

        internal static void ExitScreen(object screen)
        {
            ((ScreenBase)screen).Exit();
        }
    }
}
