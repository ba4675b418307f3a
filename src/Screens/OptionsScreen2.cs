using Elder.Core.Screen;

namespace Screens
{
	/// <summary>
	/// Popup that closes and reports one of three selections. Several handlers share a value, so
	/// the callback only ever receives 0, 1 or 2.
	/// </summary>
	internal class OptionsScreen2 : GuiScreen
	{
		private object state;

		private bool isActive;

		private SelectionCallback selectionCallback;

		private object firstOption;

		private object secondOption;

		private object thirdOption;

		private object backOption;

		private void HandleOption0A()
		{
			// Exit runs before the callback, so the caller acts after this popup has started
			// closing.
			Exit();
			selectionCallback(0);
		}

		private void HandleOption0B()
		{
			Exit();
			selectionCallback(0);
		}

		private void HandleOption1A()
		{
			Exit();
			selectionCallback(1);
		}

		private void HandleOption1B()
		{
			Exit();
			selectionCallback(1);
		}

		private void HandleOption1C()
		{
			Exit();
			selectionCallback(1);
		}

		private void HandleOption2()
		{
			Exit();
			selectionCallback(2);
		}

		public delegate void SelectionCallback(int selection);
	}
}
