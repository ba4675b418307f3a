using System;
using System.Globalization;
using App.Security;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;

namespace Screens
{
	/// <summary>
	/// Popup that shows a finished level's time and rank.
	/// </summary>
	internal class SummaryScreen : GuiScreen
	{
		private object timeText;

		private object rankImage;

		/// <summary>
		/// Shows a finished level's time in the header and its rank icon as the content; any of
		/// A, B, Enter, Escape or Back leaves it.
		/// </summary>
		public SummaryScreen(GameBase game, double time, int rank) : base(game)
		{
			IsPopup = true;
			TransitionTimeEnter = TransitionTimeExit = TimeSpan.FromSeconds(0.25);
			TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
			timeText = new Text("time", new string[] { "Position=30% 30%", "Size=40% 10%", "Font=Content/Fonts/Default", "Caption=" + time.ToString("0.00", CultureInfo.InvariantCulture) });
			rankImage = new Image("rank", new string[] { "Position=30% 45%", "Size=64 64", "Texture=" + StringDecryptor.DecryptString2(1428) + rank.ToString() });
			AddWidget((WidgetBase)timeText);
			AddWidget((WidgetBase)rankImage);
			OnAPressed += Exit;
			OnEnterPressed += Exit;
			OnBPressed += Exit;
			OnEscapePressed += Exit;
			OnBackPressed += Exit;
		}
	}
}
