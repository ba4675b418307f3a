/*
 * Builds a screen of twenty numbered entries, each with a description, under a header, and locks
 * or unlocks them from the saved profile on each content load. The constructor builds the names,
 * descriptions and widgets and nests the description text inside the list. It wires Left/Right to
 * step through entries, while A, Enter, B, Escape and Back all call Exit, so no entry opens
 * anything. LoadContent then sets each entry's disabled state, appends a note to locked
 * descriptions, binds a texture to the list shader and selects entry 0. Showing the screen posts a
 * three-part notice.
 */
using App.Launcher;
using App.Security;
using Elder.Core.Interface;
using Elder.Core.Screen;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Screens {
	/// <summary>
	/// Options list whose entries are enabled or greyed out from the bit flags in
	/// Config.Profile.Achievements, one bit per entry.
	/// </summary>
	class OptionsScreen : GuiScreen {
		/// <summary>
		/// The three widget fields are typed object and cast at each use; all are set in the
		/// constructor, and optionList is read again in LoadContent.
		/// </summary>
		object optionList;
		object headerText;
		object descriptionText;

		public OptionsScreen(Elder.Core.GameBase game) : base(game) {
			// names and descriptions both hold 20 entries and are matched by position, so entry i
			// shows names[i] and descriptions[i].
			string[] names = new string[20];
			string[] descriptions = new string[] { (string)GetDescription01(), (string)GetDescription02(), (string)GetDescription03(), (string)GetDescription04(), (string)GetDescription05(), (string)GetDescription06(), (string)GetDescription07(), (string)GetDescription08(), (string)GetDescription09(), (string)GetDescription10(), (string)GetDescription11(), (string)GetDescription12(), (string)GetDescription13(), (string)GetDescription14(), (string)GetDescription15(), (string)GetDescription16(), (string)GetDescription17(), (string)GetDescription18(), (string)GetDescription19(), (string)GetDescription20() };
			for (int i = 0; i < 20; i++) {
				// The format gets i + 1, so indexes 0 to 19 show the numbers 1 to 20;
				// string.Format throws FormatException if the format refers to a placeholder
				// beyond {0}.
				names[i] = (string)FormatText(GetNameFormat(), i + 1);
			}
			SetTransitionEnterTime(this, SecondsToSpan(0.5));
			SetTransitionExitTime(this, SecondsToSpan(0.5));
			SetTransitionEnterType(this, TransitionFlags.AlphaFade);
			SetTransitionExitType(this, TransitionFlags.AlphaFade);
			headerText = new Text("header", new string[] { "Position=10% 10%", "Size=80% 10%", "Font=Content/Fonts/Default", "Caption=" + (string)GetHeaderCaption() });
			// Items and Descriptions are each joined with |, giving twenty of each. LoadContent's
			// loop and its index - 1 arithmetic assume exactly twenty.
			optionList = new TextSpinList("achievements", new string[] { "Position=10% 30%", "Size=80% 30%", "Font=Content/Fonts/Default", "Shader=Content/Shaders/List", "Items=" + string.Join("|", names), "Descriptions=" + string.Join("|", descriptions) });
			descriptionText = new Text("description", new string[] { "Position=0% 120%", "Size=100% 50%", "Font=Content/Fonts/Default" });
			// The description widget becomes a child of the list rather than of the screen, and
			// the list is also handed it as its Description.
			AttachWidgetToWidget(optionList, descriptionText);
			SetDescription(optionList, descriptionText);
			AttachWidgetToScreen(this, headerText);
			AttachWidgetToScreen(this, optionList);
			// Left and Right move the selection, and no select action is wired, since A and Enter
			// exit just as B does.
			AddOnLeftPressedHandler(this, new GuiScreen.ActionCallback(((SpinListBase)optionList).Decrement));
			AddOnRightPressedHandler(this, new GuiScreen.ActionCallback(((SpinListBase)optionList).Increment));
			AddOnAPressedHandler(this, new GuiScreen.ActionCallback(Exit));
			AddOnEnterPressedHandler(this, new GuiScreen.ActionCallback(Exit));
			AddOnBPressedHandler(this, new GuiScreen.ActionCallback(Exit));
			AddOnEscapePressedHandler(this, new GuiScreen.ActionCallback(Exit));
			AddOnBackPressedHandler(this, new GuiScreen.ActionCallback(Exit));
			AddShowHandler(this, new ScreenBase.ScreenEventHandler(OnScreenShow));
		}

		public override void LoadContent() {
			List<string> descriptions;

			base.LoadContent();

			// index runs from 1 to 20 as the bit number, and index - 1 is the entry. Bit 0 of
			// Achievements is never tested, and bit 20 maps to the last entry, 19.
			for (int index = 1; index <= 20; index++) {
				// A clear bit locks the entry. For example, Achievements = 0b110 sets bits 1 and 2, so
				// entries 0 and 1 are enabled and entries 2 to 19 are disabled.
				if ((Config.Profile.Achievements & 1 << index) == 0) {
					SetItemDisabled(optionList, index - 1, true);
					descriptions = (List<string>)GetItemDescriptions(optionList);
					// Each locked entry's description gets the extra note appended. base.LoadContent
					// reads the descriptions afresh on every load, so the note is there once.
					descriptions[index - 1] = (string)ConcatTwo(descriptions[index - 1], GetLockedNote());
				} else {
					// Passing false re-enables an entry whose bit is now set, so a lock from an
					// earlier load does not linger.
					SetItemDisabled(optionList, index - 1, false);
				}
			}

			// The texture from Config.GetAchievementTexturePath is loaded through this screen's
			// ContentManager and set on the list shader's parameter named by
			// StringDecryptor.DecryptString2(2024).
			SetTextureParameter(GetShaderParameter(GetShaderParameters(GetShader(optionList)), StringDecryptor.DecryptString2(2024)), ((Microsoft.Xna.Framework.Content.ContentManager)GetContentManager(this)).Load<Microsoft.Xna.Framework.Graphics.Texture2D>((string)GetAchievementTexturePath()));
			// Selection goes back to entry 0 on every load, even when that entry was just
			// disabled.
			SetSelectedIndex(optionList, 0);
		}

		/// <summary>
		/// Shows GetNoticeStart, a fixed separator and GetNoticeEnd joined as one string. Each value
		/// must be a string or null, or the cast in ConcatThree throws; a null part adds nothing.
		/// </summary>
		void OnScreenShow(ScreenBase screen) => ShowNotice(ConcatThree(GetNoticeStart(), StringDecryptor.DecryptString2(2028), GetNoticeEnd()));

		internal static void InitializeRuntime() {
			Platform.Bootstrap.SLV0fFIsptsZtjvFft17();
		}

		internal static TimeSpan SecondsToSpan(double seconds) {
			return TimeSpan.FromSeconds(seconds);
		}

		/// <summary>
		/// These four setters cast to ScreenBase, so a non-screen argument throws
		/// InvalidCastException.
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
			((GuiScreen)screen).SoundExit = (string)sound;
		}

		/// <summary>
		/// Subscribes with +=, so a second call would run OnScreenShow twice per show.
		/// </summary>
		internal static void AddShowHandler(object screen, object handler) {
			((ScreenBase)screen).OnShow += (ScreenBase.ScreenEventHandler)handler;
		}

		internal static object GetNoticeStart() {
			return DataProvider.bcq();
		}

		internal static object GetNoticeEnd() {
			return DataProvider.bcp();
		}

		/// <summary>
		/// Never returns null, since string + with null operands still yields a string.
		/// </summary>
		internal static object ConcatThree(object first, object second, object third) {
			return (string)first + (string)second + (string)third;
		}

		internal static void ShowNotice(object value) {
			Config.ShowMessage(value);
		}

		/// <summary>
		/// Casts both to WidgetBase and adds the child to the parent widget's own children, not to
		/// the screen.
		/// </summary>
		internal static void AttachWidgetToWidget(object parent, object child) {
			((WidgetBase)parent).AddWidget((WidgetBase)child);
		}

		internal static object GetHeaderCaption() {
			return DataProvider.aze();
		}

		/// <summary>
		/// Appends the locked note: for a description "D" and a note "N" it returns "DN", with
		/// nothing between them, and a null on either side counts as empty.
		/// </summary>
		internal static object ConcatTwo(object first, object second) {
			return (string)first + (string)second;
		}

		/// <summary>
		/// Must be a composite format that uses at most {0}, which receives the entry number.
		/// </summary>
		internal static object GetNameFormat() {
			return DataProvider.azb();
		}

		internal static object FormatText(object format, object argument) {
			return string.Format((string)format, argument);
		}

		/// <summary>
		/// Description getters 01 to 20 fill the descriptions array in order, so GetDescriptionNN
		/// belongs to entry NN - 1; for example, GetDescription05 goes to entry 4.
		/// </summary>
		internal static object GetDescription01() {
			return DataProvider.ayh();
		}

		internal static object GetDescription02() {
			return DataProvider.ayi();
		}

		internal static object GetDescription03() {
			return DataProvider.ayj();
		}

		internal static object GetDescription04() {
			return DataProvider.ayk();
		}

		internal static object GetDescription05() {
			return DataProvider.ayl();
		}

		internal static object GetDescription06() {
			return DataProvider.aym();
		}

		internal static object GetDescription07() {
			return DataProvider.ayn();
		}

		internal static object GetDescription08() {
			return DataProvider.ayo();
		}

		internal static object GetDescription09() {
			return DataProvider.ayp();
		}

		internal static object GetDescription10() {
			return DataProvider.ayq();
		}

		internal static object GetDescription11() {
			return DataProvider.ayr();
		}

		internal static object GetDescription12() {
			return DataProvider.ays();
		}

		internal static object GetDescription13() {
			return DataProvider.ayt();
		}

		internal static object GetDescription14() {
			return DataProvider.ayu();
		}

		internal static object GetDescription15() {
			return DataProvider.ayv();
		}

		internal static object GetDescription16() {
			return DataProvider.ayw();
		}

		internal static object GetDescription17() {
			return DataProvider.ayx();
		}

		internal static object GetDescription18() {
			return DataProvider.ayy();
		}

		internal static object GetDescription19() {
			return DataProvider.ayz();
		}

		internal static object GetDescription20() {
			return DataProvider.aza();
		}

		internal static object ConcatStrings(object parts) {
			return string.Concat((string[])parts);
		}

		/// <summary>
		/// Stores the widget as the list's Description; it must be a Text, or the cast throws.
		/// </summary>
		internal static void SetDescription(object list, object description) {
			((SpinListBase)list).Description = (Text)description;
		}

		internal static void AttachWidgetToScreen(object screen, object widget) {
			((GuiScreen)screen).AddWidget((WidgetBase)widget);
		}

		/// <summary>
		/// Each handler helper subscribes with +=; in the constructor, five input events share the
		/// same Exit callback.
		/// </summary>
		internal static void AddOnAPressedHandler(object screen, object callback) {
			((GuiScreen)screen).OnAPressed += (GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnEnterPressedHandler(object screen, object callback) {
			((GuiScreen)screen).OnEnterPressed += (GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnBPressedHandler(object screen, object callback) {
			((GuiScreen)screen).OnBPressed += (GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnEscapePressedHandler(object screen, object callback) {
			((GuiScreen)screen).OnEscapePressed += (GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnBackPressedHandler(object screen, object callback) {
			((GuiScreen)screen).OnBackPressed += (GuiScreen.ActionCallback)callback;
		}

		internal static void AddOnLeftPressedHandler(object screen, object callback) {
			((GuiScreen)screen).OnLeftPressed += (GuiScreen.ActionCallback)callback;
		}
		internal static void AddOnRightPressedHandler(object screen, object callback) {
			((GuiScreen)screen).OnRightPressed += (GuiScreen.ActionCallback)callback;
		}
		internal static bool IsEnabled() => true;
		internal static bool IsDisabled() => false;
		internal static void LoadBaseContent(object screen) => ((GuiScreen)screen).LoadContent();
		/// <summary>
		/// true disables and false enables; LoadContent calls this for all twenty entries on every
		/// load.
		/// </summary>
		internal static void SetItemDisabled(object list, int index, bool disabled) => ((SpinListBase)list).DisableItem(index, disabled);
		/// <summary>
		/// LoadContent casts this to List&lt;string&gt; and replaces entries in it by index 0 to
		/// 19.
		/// </summary>
		internal static object GetItemDescriptions(object list) => ((SpinListBase)list).ItemDescriptions;
		internal static object GetLockedNote() => DataProvider.bap();
		internal static object GetShader(object widget) => ((WidgetBase)widget).Shader;
		internal static object GetShaderParameters(object effect) => ((Microsoft.Xna.Framework.Graphics.Effect)effect).Parameters;
		internal static object GetShaderParameter(object parameters, object name) => ((Microsoft.Xna.Framework.Graphics.EffectParameterCollection)parameters)[(string)name];
		internal static object GetContentManager(object screen) => ((ScreenBase)screen).ContentManager;
		internal static object GetAchievementTexturePath() => Config.GetAchievementTexturePath();
		internal static void SetTextureParameter(object parameter, object texture) => ((Microsoft.Xna.Framework.Graphics.EffectParameter)parameter).SetValue((Microsoft.Xna.Framework.Graphics.Texture)texture);
		internal static void SetSelectedIndex(object list, int index) => ((SpinListBase)list).Selected = index;
	}
}
