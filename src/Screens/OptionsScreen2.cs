/*
 * Shows a popup with a level's title, category and summary over a dialog background, then closes
 * and reports the player's choice as a number through a callback. A or Enter report 0; B, Escape
 * or Back report 1; Space reports 2. Every handler calls Exit before it invokes the callback.
 */
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Screen;

namespace Screens
{
	internal class OptionsScreen2 : GuiScreen
	{
		private object state;

		private bool isActive;

		/// <summary>
		/// Each handler calls this once, after Exit, with its selection code.
		/// </summary>
		private SelectionCallback selectionCallback;

		private object titleText;

		private object authorText;

		private object summaryText;

		private object background;

		public OptionsScreen2(GameBase game, int state, ref ScoreTier level, SelectionCallback selectionCallback, bool isActive, bool lockPages) : base(game)
		{
			IsPopup = true;
			TransitionTimeEnter = TransitionTimeExit = System.TimeSpan.FromSeconds(0.25);
			TransitionTypeEnter = TransitionTypeExit = TransitionFlags.AlphaFade;
			this.state = state;
			this.isActive = isActive;
			this.selectionCallback = selectionCallback;
			// Each caption appends a ScoreTier field to "Caption=", so a Title of "Intro" gives
			// "Caption=Intro".
			titleText = new Text("title", new string[] { "Position=20% 30%", "Size=60% 10%", "Font=Content/Fonts/Default", "Caption=" + level.Title });
			authorText = new Text("author", new string[] { "Position=20% 40%", "Size=60% 10%", "Font=Content/Fonts/Default", "Caption=" + level.Category });
			summaryText = new Text("summary", new string[] { "Position=20% 50%", "Size=60% 10%", "Font=Content/Fonts/Default", "Caption=" + level.Summary });
			background = new Image("background", new string[] { "Position=15% 25%", "Size=70% 40%", "Texture=Content/Textures/Dialog" });
			AddWidget((WidgetBase)background);
			AddWidget((WidgetBase)titleText);
			AddWidget((WidgetBase)authorText);
			AddWidget((WidgetBase)summaryText);
			OnAPressed += HandleOption0A;
			OnEnterPressed += HandleOption0B;
			OnBPressed += HandleOption1A;
			OnEscapePressed += HandleOption1B;
			OnBackPressed += HandleOption1C;
			OnSpacePressed += HandleOption2;
		}

		private void HandleOption0A()
		{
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

		/// <summary>
		/// Receives 0, 1 or 2 from the handlers above, which tells the caller which group of keys
		/// closed the popup.
		/// </summary>
		public delegate void SelectionCallback(int selection);
	}
}
