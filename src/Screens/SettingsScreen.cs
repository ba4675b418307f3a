/*
 * Shows one setting, labelled with the key from DataProvider.bbk, and a spin list of 1, 2 and 3
 * moved with left and right. Saving stores the selected item in Config.Profile under that key,
 * writes and flushes the database, then exits; cancelling exits without storing. Both paths then
 * call confirmCallback.
 */
using App.Launcher;
using App.Security;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;

namespace Screens
{
	internal class SettingsScreen : GuiScreen
	{
		private object headerWidget;

		private SpinListBase valueList;

		private string settingKey;

		private ConfirmCallback confirmCallback;

		public SettingsScreen(GameBase game) : base(game)
		{
			TransitionTimeEnter = TransitionTimeExit = System.TimeSpan.FromSeconds(0.5);
			TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
			settingKey = DataProvider.bbk();
			// An empty delegate, so invoking confirmCallback never hits null.
			confirmCallback = delegate { };
			headerWidget = new Text("header", new string[] { "Position=10% 20%", "Size=80% 10%", "Font=Content/Fonts/Default", "Caption=" + settingKey });
			valueList = new TextSpinList("values", new string[] { "Position=10% 40%", "Size=80% 10%", "Font=Content/Fonts/Default", "Items=1|2|3" });
			AddWidget((WidgetBase)headerWidget);
			AddWidget(valueList);
			OnLeftPressed += valueList.Decrement;
			OnRightPressed += valueList.Increment;
			OnAPressed += SaveAndClose;
			OnEnterPressed += SaveAndClose;
			OnBPressed += CloseAndNotify;
			OnEscapePressed += CloseAndNotify;
			OnBackPressed += CloseAndNotify;
		}

		/// <summary>
		/// Closes without saving; the caller is notified the same way as after a save.
		/// </summary>
		private void CloseAndNotify()
		{
			Exit();
			confirmCallback();
		}

		private void SaveAndClose()
		{
			// The exit cue is set only on the save path, so GuiScreen.Exit plays it after a save
			// and not after a cancel, unless it was set by an earlier save.
			SoundExit = StringDecryptor.DecryptString2(4660);
			Config.Profile.SetValue(settingKey, valueList.Selected);
			SessionFactory.Save(Config.Database, ref Config.Profile);
			// Storage is flushed before Exit and the callback, so the caller runs after the write.
			Config.Database.Flush();
			Exit();
			confirmCallback();
		}

		public delegate void ConfirmCallback();
	}
}
