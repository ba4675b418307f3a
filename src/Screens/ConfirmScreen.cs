using App.Launcher;
using App.Security;
using Elder.Core.Interface;
using Elder.Core.Screen;

namespace Screens
{
	internal class ConfirmScreen : GuiScreen
	{
		private object headerWidget;

		private SpinListBase valueList;

		private string settingKey;

		private ConfirmCallback confirmCallback;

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
			SoundExit = StringDecryptor.DecryptString2(4660);
			Config.apv.asj(settingKey, valueList.Selected);
			SessionFactory.ama(Config.apw, ref Config.apv);
			// Storage is flushed before Exit and the callback, so the caller runs after the write.
			Config.apw.Flush();
			Exit();
			confirmCallback();
		}

		public delegate void ConfirmCallback();
	}
}
