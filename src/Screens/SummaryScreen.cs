using Elder.Core.Screen;

namespace Screens
{
	/// <summary>
	/// Summary screen holding a header part and a content part.
	/// </summary>
	internal class SummaryScreen : GuiScreen
	{
		private object headerWidget;

		private object contentWidget;
	}
}
