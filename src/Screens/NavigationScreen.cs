/*
 * Builds a vertical menu of five labelled entries and opens a matching screen for the entry that
 * is selected. The constructor sets half-second fade-and-slide transitions and creates the list
 * with OnSelectPressed as its select callback. It wires Up/Down to move, A/Enter to select, and
 * B/Escape/Back to Exit. LoadContent binds a texture to the list's shader and, when Config.aqq
 * returns true, disables the fifth entry. The static helpers take object arguments and cast them,
 * so a value of the wrong type fails with InvalidCastException at run time.
 */
using App.Launcher;
using App.Security;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Microsoft.Xna.Framework.Content;
using System;
using System.Linq;

namespace Screens {
	class NavigationScreen : Elder.Core.Screen.GuiScreen {
		/// <summary>
		/// Held as object and cast to SpinListBase or WidgetBase at each use; it is set once in the
		/// constructor and read again by LoadContent and OnSelectPressed.
		/// </summary>
		object menuList;

		public NavigationScreen(Elder.Core.GameBase game) : base(game) {
			SetTransitionEnterTime(this, SecondsToSpanValue(0.5));
			SetTransitionExitTime(this, SecondsToSpanValue(0.5));
			// The flags are combined with |, so entering and leaving both fade and slide left at
			// once.
			SetTransitionEnterType(this, TransitionFlags.AlphaFade | TransitionFlags.SlideLeft);
			SetTransitionExitType(this, TransitionFlags.AlphaFade | TransitionFlags.SlideLeft);
			// The Items setting joins the five labels with | in the order settings, language,
			// graphics, audio, license. OnSelectPressed's cases 0 to 4 and LoadContent's index 4
			// rely on that order, so a reordering here must be matched there.
			menuList = new TextSpinList("menu", new string[] { "Position=10% 30%", "Size=40% 50%", "Orientation=Vertical", "Font=Content/Fonts/Default", "Shader=Content/Shaders/List", "Items=" + string.Join("|", new string[] { (string)GetSettingsLabel(), (string)GetLanguageLabel(), (string)GetGraphicsLabel(), (string)GetAudioLabel(), (string)GetLicenseLabel() }) }, OnSelectPressed);
			AttachWidgetToScreen(this, menuList);
			AddOnUpPressedHandler(this, new Elder.Core.Screen.GuiScreen.ActionCallback(((SpinListBase)menuList).Decrement));
			AddOnDownPressedHandler(this, new Elder.Core.Screen.GuiScreen.ActionCallback(((SpinListBase)menuList).Increment));
			// A and Enter both call the list's Select, while B, Escape and Back all go to this
			// screen's Exit.
			AddOnAPressedHandler(this, new Elder.Core.Screen.GuiScreen.ActionCallback(((SpinListBase)menuList).Select));
			AddOnEnterPressedHandler(this, new Elder.Core.Screen.GuiScreen.ActionCallback(((SpinListBase)menuList).Select));
			AddOnBPressedHandler(this, new Elder.Core.Screen.GuiScreen.ActionCallback(Exit));
			AddOnEscapePressedHandler(this, new Elder.Core.Screen.GuiScreen.ActionCallback(Exit));
			AddOnBackPressedHandler(this, new Elder.Core.Screen.GuiScreen.ActionCallback(Exit));
			// OnScreenShow runs whenever OnShow is raised, not only on the first show.
			AddShowHandler(this, new ScreenBase.ScreenEventHandler(OnScreenShow));
		}

		public override void LoadContent() {
			base.LoadContent();
			// The texture at Config.GetTexturePath is loaded through this screen's ContentManager
			// and set on one named parameter of the list's shader effect, with the name taken from
			// StringDecryptor.DecryptString2(2136).
			SetTextureParameter(GetShaderParameter(GetShaderParameters(GetShader(menuList)), StringDecryptor.DecryptString2(2136)), ((ContentManager)GetContentManager(this)).Load<Microsoft.Xna.Framework.Graphics.Texture2D>((string)GetTexturePath()));

			// When CheckReady (Config.aqq) returns false, the method stops here and the license
			// entry keeps the state the list gave it; when it returns true, index 4, the fifth
			// entry, is flagged Disabled.
			if (!CheckReady()) {
				return;
			}

			((SpinListBase)menuList).ItemStates[4] = ItemFlags.Disabled;
		}

		/// <summary>
		/// Shows a notice made of five pieces: three readings with a fixed separator between
		/// each pair. GetNoticeEnd reads the same source as GetNoticeEnd in OptionsScreen.
		/// </summary>
		void OnScreenShow(Elder.Core.Screen.ScreenBase screen) {
			string[] parts;

			// Element order is display order: start, fixed piece, middle, fixed piece, end.
			// ConcatLines adds nothing between elements, so any spacing has to come from the parts
			// themselves.
			parts = new string[5];
			parts[0] = (string)GetNoticeStart();
			parts[1] = StringDecryptor.DecryptString2(2140);
			parts[2] = (string)GetNoticeMiddle();
			parts[3] = StringDecryptor.DecryptString2(2144);
			parts[4] = (string)GetNoticeEnd();
			// string.Concat treats a null element as empty, so a null reading simply drops out of
			// the notice.
			ShowNotice(ConcatLines(parts));
		}

		/// <summary>
		/// The choice depends only on the list's Selected value. For example, Selected = 2 creates
		/// a GraphicsOptionsScreen and adds it to the screen manager reached through Game, then
		/// System, then ScreenManager. A value outside 0 to 4 matches no case, and each press
		/// builds a new screen instance.
		/// </summary>
		void OnSelectPressed(int playerIndex) {
			switch (GetSelectedIndex(menuList)) {
			case 0:
				AddScreen(GetScreenManager(GetGameSystem(GetGame(this))), new SettingsScreen((Elder.Core.GameBase)GetGame(this)));
				break;
			case 1:
				AddScreen(GetScreenManager(GetGameSystem(GetGame(this))), new LanguageOptionsScreen((Elder.Core.GameBase)GetGame(this)));
				break;
			case 2:
				AddScreen(GetScreenManager(GetGameSystem(GetGame(this))), new GraphicsOptionsScreen((Elder.Core.GameBase)GetGame(this)));
				break;
			case 3:
				AddScreen(GetScreenManager(GetGameSystem(GetGame(this))), new AudioOptionsScreen((Elder.Core.GameBase)GetGame(this)));
				break;
			case 4:
				AddScreen(GetScreenManager(GetGameSystem(GetGame(this))), new LicenseScreen((Elder.Core.GameBase)GetGame(this)));
				break;
			}
		}

		internal static void ResetRuntimeState() {
			Platform.Bootstrap.SLV0fFIsptsZtjvFft17();
		}

		/// <summary>
		/// Wraps TimeSpan.FromSeconds, so 0.5 gives 500 milliseconds.
		/// </summary>
		internal static TimeSpan SecondsToSpanValue(double seconds) {
			return TimeSpan.FromSeconds(seconds);
		}

		/// <summary>
		/// This setter and the three below cast the screen to ScreenBase and write one transition
		/// property each.
		/// </summary>
		internal static void SetTransitionEnterTime(object screen, TimeSpan time) {
			((ScreenBase)screen).TransitionTimeEnter = time;
		}

		internal static void SetTransitionExitTime(object screen, TimeSpan time) {
			((ScreenBase)screen).TransitionTimeExit = time;
		}

		internal static void SetTransitionEnterType(object screen, TransitionFlags flags) {
			((ScreenBase)screen).TransitionTypeEnter = flags;
		}

		internal static void SetTransitionExitType(object screen, TransitionFlags flags) {
			((ScreenBase)screen).TransitionTypeExit = flags;
		}

		internal static void SetExitSound(object screen, object sound) {
			((Elder.Core.Screen.GuiScreen)screen).SoundExit = (string)sound;
		}

		/// <summary>
		/// Subscribes with +=, so each call adds another subscription, and calling it twice would
		/// run the handler twice per show.
		/// </summary>
		internal static void AddShowHandler(object screen, object handler) {
			((ScreenBase)screen).OnShow += (ScreenBase.ScreenEventHandler)handler;
		}

		/// <summary>
		/// These three return DataProvider values as object; OnScreenShow casts each to string,
		/// which throws if the value is some other type.
		/// </summary>
		internal static object GetNoticeStart() {
			return DataProvider.bcu();
		}

		internal static object GetNoticeMiddle() {
			return DataProvider.bdc();
		}

		internal static object GetNoticeEnd() {
			return DataProvider.bcp();
		}

		/// <summary>
		/// Expects a string[]. A null array makes string.Concat throw ArgumentNullException, while
		/// null elements count as empty.
		/// </summary>
		internal static object ConcatLines(object parts) {
			return string.Concat((string[])parts);
		}

		internal static void ShowNotice(object value) {
			Config.ShowMessage(value);
		}

		internal static object GetConfigValue() {
			return Config.aqn();
		}

		internal static object ConcatPair(object first, object second) {
			return string.Concat((string)first, (string)second);
		}

		internal static object GetSettingsLabel() {
			return DataProvider.bbk();
		}

		internal static object GetLanguageLabel() {
			return DataProvider.bad();
		}

		internal static object GetGraphicsLabel() {
			return DataProvider.baj();
		}

		internal static object GetAudioLabel() {
			return DataProvider.bcc();
		}

		internal static object GetLicenseLabel() {
			return DataProvider.bbw();
		}

		internal static void AttachWidgetToScreen(object screen, object widget) {
			((Elder.Core.Screen.GuiScreen)screen).AddWidget((WidgetBase)widget);
		}

		internal static void AddOnUpPressedHandler(object screen, object callback) {
			((Elder.Core.Screen.GuiScreen)screen).OnUpPressed += (Elder.Core.Screen.GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnDownPressedHandler(object screen, object callback) {
			((Elder.Core.Screen.GuiScreen)screen).OnDownPressed += (Elder.Core.Screen.GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnBPressedHandler(object screen, object callback) {
			((Elder.Core.Screen.GuiScreen)screen).OnBPressed += (Elder.Core.Screen.GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnEscapePressedHandler(object screen, object callback) {
			((Elder.Core.Screen.GuiScreen)screen).OnEscapePressed += (Elder.Core.Screen.GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnBackPressedHandler(object screen, object callback) {
			((Elder.Core.Screen.GuiScreen)screen).OnBackPressed += (Elder.Core.Screen.GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnAPressedHandler(object screen, object callback) {
			((Elder.Core.Screen.GuiScreen)screen).OnAPressed += (Elder.Core.Screen.GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnEnterPressedHandler(object screen, object callback) {
			((Elder.Core.Screen.GuiScreen)screen).OnEnterPressed += (Elder.Core.Screen.GuiScreen.ActionCallback)callback;
		}

		internal static bool IsEnabled() => true;
		internal static bool IsDisabled() => false;
		/// <summary>
		/// LoadContent is virtual, so for a NavigationScreen this runs the override above, texture
		/// binding included, and not only the base load.
		/// </summary>
		internal static void LoadBaseContent(object screen) => ((Elder.Core.Screen.GuiScreen)screen).LoadContent();
		internal static object GetShader(object widget) => ((WidgetBase)widget).Shader;
		internal static object GetShaderParameters(object effect) => ((Microsoft.Xna.Framework.Graphics.Effect)effect).Parameters;
		internal static object GetShaderParameter(object parameters, object name) => ((Microsoft.Xna.Framework.Graphics.EffectParameterCollection)parameters)[(string)name];
		internal static object GetContentManager(object screen) => ((ScreenBase)screen).ContentManager;
		internal static object GetTexturePath() => Config.GetTexturePath();
		internal static void SetTextureParameter(object parameter, object texture) => ((Microsoft.Xna.Framework.Graphics.EffectParameter)parameter).SetValue((Microsoft.Xna.Framework.Graphics.Texture)texture);
		internal static bool CheckReady() => Config.aqq();
		internal static int GetSelectedIndex(object list) => ((SpinListBase)list).Selected;
		internal static object GetGame(object screen) => ((ScreenBase)screen).Game;
		internal static object GetGameSystem(object game) => ((Elder.Core.GameBase)game).System;
		/// <summary>
		/// The parameter named manager is the game's System, cast to GameManager to reach its
		/// ScreenManager.
		/// </summary>
		internal static object GetScreenManager(object manager) => ((Elder.Core.GameManager)manager).ScreenManager;
		internal static void AddScreen(object manager, object screen) => ((Elder.Core.Screen.ScreenManager)manager).Add((ScreenBase)screen);
	}
}
