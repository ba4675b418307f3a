using System;
using System.Runtime.CompilerServices;
using App.Launcher;
using App.Security;
using Elder.Core.Interface;
using Elder.Core.Screen;

namespace Screens
{
    /// <summary>
    /// Busy screen that resets the session and then closes itself when its work finishes.
    /// </summary>
    internal class ProgressBusyScreen : Elder.Core.Screen.BusyScreen
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Evaluate(string first, string second)
        {
            // Every call to this override ends in an exception whose message comes from
            // StringDecryptor.
            throw new Exception(StringDecryptor.DecryptString2(3244));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Finished(int result)
        {
            // Order matters here: base handling of the result first, then the session reset, and
            // only then the exit.
            base.Finished(result);
            // Runs before Exit, so the session is already reset when the exit transition starts.
            ResetSession();
            ExitScreen3(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan SecondsToTimeSpan(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTransitionTimeEnter(object screen, TimeSpan time)
        {
            ((ScreenBase)screen).TransitionTimeEnter = time;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTransitionTimeExit(object screen, TimeSpan time)
        {
            ((ScreenBase)screen).TransitionTimeExit = time;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSessionToken()
        {
            return Config.aqk();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddWidgetToScreen(object screen, object widget)
        {
            ((GuiScreen)screen).AddWidget((WidgetBase)widget);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSessionReady()
        {
            return Config.aqq();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResetSession()
        {
            Config.aqs();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExitScreen3(object screen)
        {
            ((ScreenBase)screen).Exit();
        }
    }
}
