/*
 * Lets the player pick the game language and a second on/off value from one spin list, then stores
 * both choices. The constructor builds the list from a configuration string and binds the
 * directional, accept and back inputs to the list or to Exit. LoadContent then seeds the list from
 * the stored settings and the profile's arh flag, and binds a texture to the list's shader.
 * Accepting writes arh back to a created profile and maps the chosen label to a Language. If the
 * language is unchanged, the screen closes; otherwise the UI culture is switched and a
 * RequestDialog asks whether to exit the game.
 */
namespace Screens
{
    using HiZenlafen;
    using HiZenlafen.Gui;
    using Elder.Core;
    using Elder.Core.Interface;
    using Elder.Core.Properties;
    using Elder.Core.Screen;
    using Elder.Core.Storage;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    partial class LanguageOptionsScreen : GuiScreen
    {
        /// <summary>
        /// Holds the OptionsSpinList used by the helpers below. It carries one entry keyed by
        /// GetLanguageKey for the language and one keyed by GetSpinListValueKey for the extra
        /// setting.
        /// </summary>
        private object spinList;
        /// <summary>
        /// The language in force when the screen opened or at the last accepted change; OnAccept
        /// compares against it to decide whether the restart prompt is needed, and
        /// OnRestartConfirmed writes it back into the settings.
        /// </summary>
        private Language currentLanguage;

        /// <summary>
        /// Both transitions fade alpha over half a second. Up and down are bound to Decrement and
        /// Increment, and left and right to DecrementOption and IncrementOption. A and Enter call
        /// Select, while B, Escape and Back all call Exit. OnAccept is handed to the list as its
        /// callback.
        /// </summary>
        public LanguageOptionsScreen(GameBase game) : base(game)
        {
            SetTransitionTimeEnter(this, ToTimeSpan(0.5));
            SetTransitionTimeExit(this, ToTimeSpan(0.5));
            SetTransitionTypeEnter(this, TransitionFlags.AlphaFade);
            SetTransitionTypeExit(this, TransitionFlags.AlphaFade);
            // Captured before any change so that OnAccept can tell whether the chosen language
            // differs from the stored one.
            currentLanguage = ((Settings)GetGameSettings(GetGameSystem(game))).General_Language;
            // The entries are joined by '|', each key is followed by ':' and its options are
            // joined by ';'. The language entry lists English, German, Italian, Spanish and
            // French. That order is shared with GetLanguageLabel and the chain in OnAccept, so a
            // new language has to be added in all three places.
            spinList = new OptionsSpinList("options", new string[] { "Position=10% 30%", "Size=80% 40%", "Orientation=Vertical", "font=Content/Fonts/Default", "Shader=Content/Shaders/List", App.Security.StringDecryptor.DecryptString2(12092) + "=" + GetLanguageKey() + ":" + string.Join(";", new string[] { (string)GetEnglishLabel(), (string)GetGermanLabel(), (string)GetItalianLabel(), (string)GetSpanishLabel(), (string)GetFrenchLabel() }) + "|" + GetSpinListValueKey() + ":" + GetEnabledValue() + ";" + GetDisabledValue() }, OnAccept);
            AddWidgetToScreen(this, spinList);
            AddOnUpPressedHandler(this, new GuiScreen.ActionCallback(((OptionsSpinList)spinList).Decrement));
            AddOnDownPressedHandler(this, new GuiScreen.ActionCallback(((OptionsSpinList)spinList).Increment));
            AddOnLeftPressedHandler(this, new GuiScreen.ActionCallback(((OptionsSpinList)spinList).DecrementOption));
            AddOnRightPressedHandler(this, new GuiScreen.ActionCallback(((OptionsSpinList)spinList).IncrementOption));
            AddOnAPressedHandler(this, new GuiScreen.ActionCallback(((OptionsSpinList)spinList).Select));
            AddOnEnterPressedHandler(this, new GuiScreen.ActionCallback(((OptionsSpinList)spinList).Select));
            AddOnBPressedHandler(this, new GuiScreen.ActionCallback(Exit));
            AddOnEscapePressedHandler(this, new GuiScreen.ActionCallback(Exit));
            AddOnBackPressedHandler(this, new GuiScreen.ActionCallback(Exit));
            // OnScreenShown is attached to the OnShow event, so the notice is raised from that
            // event rather than from construction.
            AddOnShowHandler(this, new ScreenBase.ScreenEventHandler(OnScreenShown));
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // The language list starts on the stored language's label; a language without a label
            // starts on English, as OnAccept maps an unknown label to English.
            SetSpinListInitial(spinList, GetLanguageKey(), GetLanguageLabel(((Settings)GetGameSettings(GetGameSystem(GetGame(this)))).General_Language));
            // When IsCreated() is false, the toggle always starts on the disabled value, whatever arh
            // holds.
            if (App.Launcher.Config.Profile.IsCreated())
            {
                SetSpinListInitial(spinList, GetSpinListValueKey(), App.Launcher.Config.Profile.arh ? GetEnabledValue() : GetDisabledValue());
            }
            else
            {
                SetSpinListInitial(spinList, GetSpinListValueKey(), GetDisabledValue());
            }
            // GetShader yields the list's Effect, whose parameter collection is indexed by name.
            // The texture assigned to that parameter is loaded through this screen's
            // ContentManager from the path returned by Config.GetTexturePath.
            SetTextureValue(GetEffectParameter(GetEffectParameters(GetShader(spinList)), App.Security.StringDecryptor.DecryptString2(2516)), ((Microsoft.Xna.Framework.Content.ContentManager)GetContentManager(this)).Load<Texture2D>((string)GetTexturePath()));
        }
        /// <summary>
        /// The spin list label of a language, the reverse of OnAccept's mapping.
        /// </summary>
        private static object GetLanguageLabel(Language language)
        {
            switch (language)
            {
                case Language.German:
                    return GetGermanLabel();
                case Language.Italian:
                    return GetItalianLabel();
                case Language.Spanish:
                    return GetSpanishLabel();
                case Language.French:
                    return GetFrenchLabel();
                default:
                    return GetEnglishLabel();
            }
        }

        /// <summary>
        /// Switches the user-interface culture of the game thread.
        /// </summary>
        private static void ApplyCulture(object culture)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = (System.Globalization.CultureInfo)culture;
        }
        /// <summary>
        /// Callback for the RequestDialog opened by OnAccept. It first writes currentLanguage into
        /// the settings, which at that point already matches the language OnAccept chose. A yes
        /// exits the whole game; a no closes only this screen, leaving the new language and culture
        /// in place.
        /// </summary>
        private void OnRestartConfirmed(bool confirmed)
        {
            ((Settings)GetGameSettings(GetGameSystem(GetGame(this)))).General_Language = currentLanguage;
            if (confirmed)
            {
                ExitGame(GetGame(this));
                return;
            }
            SetSoundExit(this, string.Empty);
            ExitScreen(this);
        }
        /// <summary>
        /// Builds the notice from seven pieces in a fixed order, alternating four DataProvider
        /// texts with three decrypted strings. It concatenates them without separators and passes
        /// the result to Config.ShowMessage.
        /// </summary>
        private void OnScreenShown(ScreenBase screen)
        {
            string[] parts = new string[7];
            parts[0] = (string)GetNoticeHeader();
            parts[1] = App.Security.StringDecryptor.DecryptString2(2520);
            parts[2] = (string)GetNoticeBody();
            parts[3] = App.Security.StringDecryptor.DecryptString2(2524);
            parts[4] = (string)GetNoticeFooter();
            parts[5] = App.Security.StringDecryptor.DecryptString2(2528);
            parts[6] = (string)GetNoticeClosing();
            ShowNotice(JoinNoticeParts(parts));
        }
        /// <summary>
        /// The profile step runs before the language step and does not depend on it, so arh is
        /// saved even when the language stays the same.
        /// </summary>
        private void OnAccept(int index)
        {
            if (App.Launcher.Config.Profile.IsCreated())
            {
                // arh becomes true only when the value entry equals the enabled value exactly; any
                // other text, including the disabled value, stores false. The profile is then
                // saved through SessionFactory and the database is flushed.
                App.Launcher.Config.Profile.arh = AreStringsEqual(GetSpinListValue(spinList, GetSpinListValueKey()), GetEnabledValue());
                App.Launcher.SessionFactory.Save(App.Launcher.Config.Database, ref App.Launcher.Config.Profile);
                FlushDatabase(App.Launcher.Config.Database);
            }
            // Both values are read back from the list by key. Label matching uses exact string
            // equality, and a value that equals none of the German, Italian, Spanish or French
            // labels falls through to English. Example: if the list returns the Italian label, the
            // second test matches and Italian is stored.
            string value = (string)GetSpinListValue(spinList, GetLanguageKey());
            Settings settings = (Settings)GetGameSettings(GetGameSystem(GetGame(this)));
            if (AreStringsEqual(value, GetGermanLabel()))
            {
                settings.General_Language = Language.German;
            }
            else if (AreStringsEqual(value, GetItalianLabel()))
            {
                settings.General_Language = Language.Italian;
            }
            else if (AreStringsEqual(value, GetSpanishLabel()))
            {
                settings.General_Language = Language.Spanish;
            }
            else if (AreStringsEqual(value, GetFrenchLabel()))
            {
                settings.General_Language = Language.French;
            }
            else
            {
                settings.General_Language = Language.English;
            }
            // Only a real change switches the culture and opens the prompt. currentLanguage is
            // updated first so that OnRestartConfirmed writes back the new language. The return
            // skips closing the screen here and leaves the outcome to OnRestartConfirmed.
            if (settings.General_Language != currentLanguage)
            {
                currentLanguage = settings.General_Language;
                // Reads settings.Culture after General_Language has been assigned and sets
                // CurrentUICulture only for the thread running OnAccept.
                ApplyCulture(GetCulture(settings));
                AddScreen(GetScreenManager(GetGameSystem(GetGame(this))), new RequestDialog((GameBase)GetGame(this), (string)GetRequestDialogText(), new RequestDialog.ResultCallback(OnRestartConfirmed)));
                return;
            }
            // Reached when the language is unchanged: the settings already hold the same value, so
            // the screen just closes.
            SetSoundExit(this, string.Empty);
            ExitScreen(this);
        }
        internal static void RunStartupChecks() => Platform.Bootstrap.SLV0fFIsptsZtjvFft17();
        /// <summary>
        /// These static helpers take and return object and cast to the expected type on use. A
        /// value of the wrong type therefore fails with an InvalidCastException at the cast rather
        /// than at compile time.
        /// </summary>
        internal static object GetGame(object a)
        {
            return ((ScreenBase)a).Game;
        }
        internal static object GetGameSystem(object a)
        {
            return ((GameBase)a).System;
        }
        internal static object GetGameSettings(object a)
        {
            return ((GameManager)a).Settings;
        }
        internal static TimeSpan ToTimeSpan(double a)
        {
            return TimeSpan.FromSeconds(a);
        }
        internal static void SetTransitionTimeEnter(object a, TimeSpan b) => ((ScreenBase)a).TransitionTimeEnter = b;
        internal static void SetTransitionTimeExit(object a, TimeSpan b) => ((ScreenBase)a).TransitionTimeExit = b;
        internal static void SetTransitionTypeEnter(object a, TransitionFlags b) => ((ScreenBase)a).TransitionTypeEnter = b;
        internal static void SetTransitionTypeExit(object a, TransitionFlags b) => ((ScreenBase)a).TransitionTypeExit = b;
        internal static void SetSoundExit(object a, object b) => ((GuiScreen)a).SoundExit = (string)b;
        internal static void AddOnShowHandler(object a, object b) => ((ScreenBase)a).OnShow += (ScreenBase.ScreenEventHandler)b;
        /// <summary>
        /// The notice pieces, the language key and labels, the value key, and the enabled and
        /// disabled values all come from App.Launcher.DataProvider. The list text, LoadContent's
        /// seeding and OnAccept's comparisons only agree while those methods return the same
        /// strings on each call.
        /// </summary>
        internal static object GetNoticeHeader()
        {
            return App.Launcher.DataProvider.bcu();
        }
        internal static object GetNoticeBody()
        {
            return App.Launcher.DataProvider.bcs();
        }
        internal static object GetNoticeFooter()
        {
            return App.Launcher.DataProvider.bco();
        }
        internal static object GetNoticeClosing()
        {
            return App.Launcher.DataProvider.bda();
        }
        internal static object JoinNoticeParts(object a)
        {
            // string.Concat treats null array elements as empty strings, so a missing piece simply
            // vanishes from the notice; a null array throws ArgumentNullException.
            return string.Concat((string[])a);
        }
        internal static void ShowNotice(object a)
        {
            App.Launcher.Config.ShowMessage(a);
        }
        internal static object GetSessionSnapshot()
        {
            return App.Launcher.Config.aqn();
        }
        internal static object ConcatStrings(object a, object b)
        {
            return string.Concat((string)a, (string)b);
        }
        internal static object GetLanguageKey()
        {
            return App.Launcher.DataProvider.bao();
        }
        internal static object GetEnglishLabel()
        {
            return App.Launcher.DataProvider.azw();
        }
        internal static object GetGermanLabel()
        {
            return App.Launcher.DataProvider.baf();
        }
        internal static object GetItalianLabel()
        {
            return App.Launcher.DataProvider.ban();
        }
        internal static object GetSpanishLabel()
        {
            return App.Launcher.DataProvider.bce();
        }
        internal static object GetFrenchLabel()
        {
            return App.Launcher.DataProvider.bab();
        }
        internal static object GetSpinListValueKey()
        {
            return App.Launcher.DataProvider.bam();
        }
        internal static object GetEnabledValue()
        {
            return App.Launcher.DataProvider.bcl();
        }
        internal static object GetDisabledValue()
        {
            return App.Launcher.DataProvider.bax();
        }
        internal static void AddWidgetToScreen(object a, object b) => ((GuiScreen)a).AddWidget((WidgetBase)b);
        internal static void AddOnUpPressedHandler(object a, object b) => ((GuiScreen)a).OnUpPressed += (GuiScreen.ActionCallback)b;
        internal static void AddOnDownPressedHandler(object a, object b) => ((GuiScreen)a).OnDownPressed += (GuiScreen.ActionCallback)b;
        internal static void AddOnLeftPressedHandler(object a, object b) => ((GuiScreen)a).OnLeftPressed += (GuiScreen.ActionCallback)b;
        internal static void AddOnRightPressedHandler(object a, object b) => ((GuiScreen)a).OnRightPressed += (GuiScreen.ActionCallback)b;
        internal static void AddOnBPressedHandler(object a, object b) => ((GuiScreen)a).OnBPressed += (GuiScreen.ActionCallback)b;
        internal static void AddOnEscapePressedHandler(object a, object b) => ((GuiScreen)a).OnEscapePressed += (GuiScreen.ActionCallback)b;
        internal static void AddOnBackPressedHandler(object a, object b) => ((GuiScreen)a).OnBackPressed += (GuiScreen.ActionCallback)b;
        internal static void AddOnAPressedHandler(object a, object b) => ((GuiScreen)a).OnAPressed += (GuiScreen.ActionCallback)b;
        internal static void AddOnEnterPressedHandler(object a, object b) => ((GuiScreen)a).OnEnterPressed += (GuiScreen.ActionCallback)b;
        /// <summary>
        /// SetInitial's bool result is passed through, but the calls in LoadContent do not use it.
        /// </summary>
        internal static bool SetSpinListInitial(object a, object b, object c) => ((OptionsSpinList)a).SetInitial((string)b, (string)c);
        internal static object GetShader(object a) => ((WidgetBase)a).Shader;
        internal static object GetEffectParameters(object a) => ((Effect)a).Parameters;
        internal static object GetEffectParameter(object a, object b) => ((EffectParameterCollection)a)[(string)b];
        internal static object GetContentManager(object a) => ((ScreenBase)a).ContentManager;
        internal static object GetTexturePath()
        {
            return App.Launcher.Config.GetTexturePath();
        }
        internal static void SetTextureValue(object a, object b) => ((EffectParameter)a).SetValue((Texture)b);
        /// <summary>
        /// ExitGame ends the whole game through Game.Exit, while ExitScreen closes only the given
        /// screen through ScreenBase.Exit.
        /// </summary>
        internal static void ExitGame(object a) => ((Microsoft.Xna.Framework.Game)a).Exit();
        internal static void ExitScreen(object a) => ((ScreenBase)a).Exit();
        internal static object GetSpinListValue(object a, object b) => ((OptionsSpinList)a).GetValue((string)b);
        internal static bool AreStringsEqual(object a, object b)
        {
            // Casting both values and comparing with == gives ordinal, case-sensitive equality;
            // two nulls compare equal, and a non-string argument throws InvalidCastException.
            return (string)a == (string)b;
        }
        internal static void FlushDatabase(object a) => ((Database)a).Flush();
        internal static object GetCulture(object a) => ((Settings)a).Culture;
        internal static object GetScreenManager(object a) => ((GameManager)a).ScreenManager;
        internal static object GetRequestDialogText()
        {
            return App.Launcher.DataProvider.bbt();
        }
        /// <summary>
        /// Adds the dialog to the ScreenManager while this screen stays open; OnRestartConfirmed
        /// later closes either the game or this screen.
        /// </summary>
        internal static void AddScreen(object a, object b) => ((ScreenManager)a).Add((ScreenBase)b);
    }
}
