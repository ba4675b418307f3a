/*
 * Builds a menu of graphics settings, fills it from the stored settings on load, and writes the
 * player's choices back when they confirm. The constructor encodes every row and its choices into
 * one configuration string for an OptionsSpinList and routes controller and keyboard buttons to
 * it. LoadContent must run before the list is shown so each row starts on the current setting.
 * ApplySettings copies the chosen values into Game.System.Settings and, if any change needs a
 * device restart, asks for one through a RequestDialog whose answer reaches OnRestartConfirmed.
 */
using System;
using App.Launcher;
using App.Security;
using Elder.Core;
using Elder.Core.Helper;
using Elder.Core.Interface;
using Elder.Core.Properties;
using Elder.Core.Screen;
using HiZenlafen.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Screens
{
    /// <summary>
    /// Options screen for the display: resolution, full screen, vertical sync, multisampling,
    /// detail, shadows and high dynamic range.
    /// </summary>
    internal class GraphicsOptionsScreen : GuiScreen
    {
        /// <summary>
        /// The single widget on this screen; the constructor creates it, LoadContent seeds it, and
        /// ApplySettings reads it back.
        /// </summary>
        private OptionsSpinList m_optionsList;

        public GraphicsOptionsScreen(GameBase game) : base(game)
        {
            // Shared choice list for every plain on/off row, built once so those rows all compare
            // against the same two strings in ApplySettings.
            string onOff = GetOnValue() + ";" + GetOffValue();
            // Detail rows list the DetailType names in enum order, so a row's selected index is
            // later cast straight back to DetailType; this holds only while the enum values run 0,
            // 1, 2 and so on.
            string details = string.Join(";", Enum.GetNames(typeof(DetailType)));
            TransitionTimeEnter = TransitionTimeExit = TimeSpan.FromSeconds(0.5);
            TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
            // Rows are separated by '|', each row is key:choices, and choices are separated by
            // ';'. ApplySettings is passed as the callback the list invokes when a selection is
            // confirmed.
            m_optionsList = new OptionsSpinList("options", new string[] { "Position=10% 20%", "Size=80% 60%", "Orientation=Vertical", "font=Content/Fonts/Default", "Shader=Content/Shaders/List",
                StringDecryptor.DecryptString2(12092) + "=" + GetResolutionKey() + ":800x600;1024x768;1280x720;1280x1024;1600x900;1920x1080|"
                + GetFullscreenKey() + ":" + GetFullscreenOnValue() + ";" + GetFullscreenOffValue() + "|" + GetVSyncKey() + ":" + onOff + "|" + GetMultiSampleKey() + ":" + onOff + "|"
                + GetDetailGlobalKey() + ":" + details + "|" + GetShadowsKey() + ":" + onOff + "|" + GetDetailShadowKey() + ":" + details + "|" + GetHighDynamicRangeKey() + ":" + onOff }, ApplySettings);
            AddWidget(m_optionsList);
            // Up and Down go to the list's Decrement and Increment, Left and Right to its
            // option-level counterparts, so one pair of keys and the other pair act on different
            // things.
            OnUpPressed += m_optionsList.Decrement;
            OnDownPressed += m_optionsList.Increment;
            OnLeftPressed += m_optionsList.DecrementOption;
            OnRightPressed += m_optionsList.IncrementOption;
            OnAPressed += m_optionsList.Select;
            OnEnterPressed += m_optionsList.Select;
            OnBPressed += Exit;
            OnEscapePressed += Exit;
            OnBackPressed += Exit;
            // The help notice is raised every time the screen is shown, not only on the first
            // show.
            OnShow += ShowHelp;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // graphics
            m_optionsList.SetInitial(GetResolutionKey(), Game.System.Settings.Graphic_Width + "x" + Game.System.Settings.Graphic_Height);
            // Fullscreen uses its own on/off strings rather than onOff, so ApplySettings must
            // compare it against GetFullscreenOnValue.
            m_optionsList.SetInitial(GetFullscreenKey(), Game.System.Settings.Graphic_UseFullscreen ? GetFullscreenOnValue() : GetFullscreenOffValue());
            m_optionsList.SetInitial(GetVSyncKey(), Game.System.Settings.Graphic_UseVSync ? GetOnValue() : GetOffValue());
            // Any multisample type other than None appears as On; the exact sample count is not
            // shown.
            m_optionsList.SetInitial(GetMultiSampleKey(), Game.System.Settings.Graphic_MultiSampleType == MultiSampleType.None ? GetOffValue() : GetOnValue());
            // Detail rows are seeded by index, not by name, matching the GetValueIndex reads in
            // ApplySettings.
            m_optionsList.SetInitial(GetDetailGlobalKey(), (int)Game.System.Settings.Graphic_DetailGlobal);
            m_optionsList.SetInitial(GetShadowsKey(), Game.System.Settings.Graphic_UseShadows ? GetOnValue() : GetOffValue());
            m_optionsList.SetInitial(GetDetailShadowKey(), (int)Game.System.Settings.Graphic_DetailShadow);
            m_optionsList.SetInitial(GetHighDynamicRangeKey(), Game.System.Settings.Graphic_UseHighDynamicRange ? GetOnValue() : GetOffValue());

            // Loads a texture through ContentManager and binds it to a named parameter of the
            // list's shader.
            m_optionsList.Shader.Parameters[StringDecryptor.DecryptString2(2756)].SetValue(ContentManager.Load<Texture2D>(GetTexturePath()));
        }

        #region Events (Private)

        /// <summary>
        /// A true result ends the whole game; otherwise only this screen closes, with its exit
        /// sound cleared. In both cases the new settings were already stored by ApplySettings.
        /// </summary>
        private void OnRestartConfirmed(bool result)
        {
            if (result)
            {
                Game.Exit();
            }
            else
            {
                SoundExit = String.Empty;
                Exit();
            }
        }

        private void ShowHelp(ScreenBase screen)
        {
            // Seven pieces alternate between text and separator strings and are joined into one
            // message.
            string[] parts = new string[7];
            parts[0] = GetTitleText();
            parts[1] = StringDecryptor.DecryptString2(2760);
            parts[2] = GetSubtitleText();
            parts[3] = StringDecryptor.DecryptString2(2764);
            parts[4] = GetDescriptionText();
            parts[5] = StringDecryptor.DecryptString2(2768);
            parts[6] = GetFooterText();
            ShowNotice(String.Concat(parts));
        }

        /// <summary>
        /// Only resolution, fullscreen, vertical sync, multisampling and high dynamic range set
        /// needReset; the two detail rows and shadows are stored without asking for a restart.
        /// </summary>
        private void ApplySettings(int playerIndex)
        {
            bool needReset = false;
            bool value;
            DetailType detail;

            // Example: "1280x720" splits on 'x' into "1280" and "720", giving width 1280 and
            // height 720.
            string[] resolution = m_optionsList.GetValue(GetResolutionKey()).Split(new char[] { 'x' });
            int width = StringUtils.ToInt32(resolution[0]);
            int height = StringUtils.ToInt32(resolution[1]);
            if (Game.System.Settings.Graphic_Width != width || Game.System.Settings.Graphic_Height != height)
            {
                needReset = true;
                Game.System.Settings.Graphic_Width = width;
                Game.System.Settings.Graphic_Height = height;
            }

            value = m_optionsList.GetValue(GetFullscreenKey()) == GetFullscreenOnValue();
            if (Game.System.Settings.Graphic_UseFullscreen != value)
            {
                needReset = true;
                Game.System.Settings.Graphic_UseFullscreen = value;
            }

            value = m_optionsList.GetValue(GetVSyncKey()) == GetOnValue();
            if (Game.System.Settings.Graphic_UseVSync != value)
            {
                needReset = true;
                Game.System.Settings.Graphic_UseVSync = value;
            }

            value = m_optionsList.GetValue(GetMultiSampleKey()) == GetOnValue();
            // On always means TwoSamples. With a stored FourSamples the row shows On, and
            // confirming it unchanged still differs from TwoSamples, so the setting becomes
            // TwoSamples and a restart is requested.
            if (Game.System.Settings.Graphic_MultiSampleType != (value ? MultiSampleType.TwoSamples : MultiSampleType.None))
            {
                needReset = true;
                Game.System.Settings.Graphic_MultiSampleType = value ? MultiSampleType.TwoSamples : MultiSampleType.None;
            }

            // The index is cast directly, so index 0 becomes the DetailType whose value is 0.
            detail = (DetailType)m_optionsList.GetValueIndex(GetDetailGlobalKey());
            if (Game.System.Settings.Graphic_DetailGlobal != detail)
            {
                Game.System.Settings.Graphic_DetailGlobal = detail;
            }

            value = m_optionsList.GetValue(GetShadowsKey()) == GetOnValue();
            if (Game.System.Settings.Graphic_UseShadows != value)
            {
                Game.System.Settings.Graphic_UseShadows = value;
            }

            detail = (DetailType)m_optionsList.GetValueIndex(GetDetailShadowKey());
            if (Game.System.Settings.Graphic_DetailShadow != detail)
            {
                Game.System.Settings.Graphic_DetailShadow = detail;
            }

            value = m_optionsList.GetValue(GetHighDynamicRangeKey()) == GetOnValue();
            if (Game.System.Settings.Graphic_UseHighDynamicRange != value)
            {
                needReset = true;
                Game.System.Settings.Graphic_UseHighDynamicRange = value;
            }

            // When a restart is needed the screen stays open under the dialog and
            // OnRestartConfirmed decides whether it closes; otherwise it closes at once with its
            // exit sound cleared.
            if (needReset)
            {
                Game.System.ScreenManager.Add(new RequestDialog(Game, GetDialogTitle(), OnRestartConfirmed));
            }
            else
            {
                SoundExit = String.Empty;
                Exit();
            }
        }

        #endregion

        #region Texts

        /// <summary>
        /// The getters below forward to DataProvider or Config and hold no state, so the keys used
        /// to build the list, seed it and read it back always agree.
        /// </summary>
        internal static string GetTitleText()
        {
            return DataProvider.bcu();
        }

        internal static string GetSubtitleText()
        {
            return DataProvider.bcs();
        }

        internal static string GetDescriptionText()
        {
            return DataProvider.bco();
        }

        internal static string GetFooterText()
        {
            return DataProvider.bda();
        }

        /// <summary>
        /// Takes object rather than string and passes the value straight to Config.ShowMessage.
        /// </summary>
        internal static void ShowNotice(object message)
        {
            Config.ShowMessage(message);
        }

        internal static string GetResolutionKey()
        {
            return DataProvider.bbr();
        }

        internal static string GetFullscreenKey()
        {
            return DataProvider.bac();
        }

        internal static string GetFullscreenOnValue()
        {
            return DataProvider.bcl();
        }

        internal static string GetFullscreenOffValue()
        {
            return DataProvider.bax();
        }

        internal static string GetVSyncKey()
        {
            return DataProvider.bck();
        }

        internal static string GetOnValue()
        {
            return DataProvider.bbc();
        }

        internal static string GetOffValue()
        {
            return DataProvider.bbb();
        }

        internal static string GetMultiSampleKey()
        {
            return DataProvider.bau();
        }

        internal static string GetDetailGlobalKey()
        {
            return DataProvider.azt();
        }

        internal static string GetShadowsKey()
        {
            return DataProvider.bbz();
        }

        internal static string GetDetailShadowKey()
        {
            return DataProvider.bby();
        }

        internal static string GetHighDynamicRangeKey()
        {
            return DataProvider.bal();
        }

        /// <summary>
        /// The texture path comes from Config, not DataProvider, and is read on every LoadContent.
        /// </summary>
        internal static string GetTexturePath()
        {
            return Config.GetTexturePath();
        }

        /// <summary>
        /// Caption for the restart dialog that ApplySettings opens.
        /// </summary>
        internal static string GetDialogTitle()
        {
            return DataProvider.bbt();
        }

        #endregion
    }
}
