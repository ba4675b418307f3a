/*
 * A popup busy screen with quarter-second transitions and one caption whose text comes from
 * Config. Its setup goes through static helpers that take object and cast it, so passing a value
 * of the wrong type throws InvalidCastException. Finishing hands the result to the base and then
 * saves the settings through Config.
 */
using System;
using App.Launcher;
using App.Security;
using Elder.Core.Interface;
using Elder.Core.Screen;

namespace Screens
{
    /// <summary>
    /// Busy screen that closes itself when its work finishes and then saves the settings.
    /// </summary>
    internal class ProgressDialog : Elder.Core.Screen.BusyScreen
    {
        public ProgressDialog(Elder.Core.GameBase game) : base(game, new string[0], -1)
        {
            IsPopup = true;
            SetTransitionTimeEnter(this, SecondsToTimeSpan(0.25));
            SetTransitionTimeExit(this, SecondsToTimeSpan(0.25));
            // The caption sits at 10% 45% of the screen with a size of 80% by 10%. Its text is
            // "Caption=" followed by the value from Config.GetProgressCaption.
            AddWidgetToScreen(this, new Text("text", new string[] { "Position=10% 45%", "Size=80% 10%", "Font=Content/Fonts/Default", (string)ConcatStrings("Caption=", GetCaption()) }));
        }

        protected override void Evaluate(string first, string second)
        {
            // Every call to this override ends in an exception whose message comes from
            // StringDecryptor.
            throw new Exception(StringDecryptor.DecryptString2(3244));
        }

        protected override void Finished(int result)
        {
            // The base closes the screen; the settings are saved after.
            base.Finished(result);
            SaveSettings();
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
            return Config.GetProgressCaption();
        }

        internal static object ConcatStrings(object first, object second)
        {
            // Both values are cast to string, so a null one adds no text, while a non-string one
            // throws InvalidCastException.
            return (string)first + (string)second;
        }

        internal static void AddWidgetToScreen(object screen, object widget)
        {
            ((GuiScreen)screen).AddWidget((WidgetBase)widget);
        }

        internal static bool IsSessionReady()
        {
            return Config.aqq();
        }

        internal static void SaveSettings()
        {
            Config.SaveSettings();
        }

        internal static void ExitScreen(object screen)
        {
            ((ScreenBase)screen).Exit();
        }
    }
}
