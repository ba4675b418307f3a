using Elder.Core.Audio;
using Elder.Core.Graphic;
using Elder.Core.Input;
using Elder.Core.Properties;
using Elder.Core.Screen;
using Elder.Core.Services;
using Microsoft.Xna.Framework;

namespace Elder.Core
{
	/// <summary>
	/// Holds the running game's managers; the one instance is reached through Instance.
	/// </summary>
	public class GameManager
	{
		private static GameManager instance;

		/// <summary>
		/// Creates the managers and adds the components among them to the game; screenshots are
		/// written into screenshotDirectory.
		/// </summary>
		public GameManager(GameBase game, GraphicsDeviceManager graphics, Settings settings, string screenshotDirectory)
		{
			instance = this;
			this.Game = game;
			this.Settings = settings;
			this.RenderContext = new RenderContext(graphics);
			this.InputManager = new InputManager(game);
			this.RumbleManager = new RumbleManager(game);
			this.AudioManager = new AudioManager(game);
			this.MediaManager = new MediaManager(game);
			this.GuideManager = new GuideManager(game);
			this.ScreenCapture = new ScreenCapture(game, screenshotDirectory);
			this.ScreenManager = new ScreenManager();
			this.Scheduler = new Scheduler();

			game.Components.Add(this.InputManager);
			game.Components.Add(this.RumbleManager);
			game.Components.Add(this.AudioManager);
			game.Components.Add(this.MediaManager);
			game.Components.Add(this.GuideManager);
			game.Components.Add(this.ScreenCapture);
		}

		public static GameManager Instance { get { return instance; } }

		public GameBase Game { get; private set; }

		public GameWindow Window { get { return Game.Window; } }

		/// <summary>
		/// The time of the current frame.
		/// </summary>
		public GameTime Time { get; internal set; }

		/// <summary>
		/// Frames drawn so far.
		/// </summary>
		public int FrameCount { get; internal set; }

		/// <summary>
		/// True while the game window is active.
		/// </summary>
		public bool Activated { get { return Game.IsActive; } }

		public Settings Settings { get; private set; }

		public RenderContext RenderContext { get; private set; }

		public InputManager InputManager { get; private set; }

		public RumbleManager RumbleManager { get; private set; }

		public AudioManager AudioManager { get; private set; }

		public MediaManager MediaManager { get; private set; }

		public GuideManager GuideManager { get; private set; }

		public ScreenManager ScreenManager { get; private set; }

		public Scheduler Scheduler { get; private set; }

		public ScreenCapture ScreenCapture { get; private set; }
	}
}
