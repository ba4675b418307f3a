using System;
using System.IO;
using System.Linq;
using App.Launcher;
using Elder.Core;
using Elder.Core.Screen;
using Microsoft.Xna.Framework.Input;

namespace Game.Tests
{
    /// <summary>
    /// Runs the game in this process frame by frame, with its storage in a temporary folder.
    /// </summary>
    internal sealed class GameDriver : IDisposable
    {
        static GameDriver()
        {
            // Before Config is first touched: its storage paths follow LocalApplicationData.
            string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        }

        public readonly Config Game;

        public GameDriver(bool showLocalId = false)
        {
            Game = new Config(showLocalId);
            Game.RunOneFrame();
        }

        public ScreenManager Screens => GameManager.Instance.ScreenManager;

        public T Top<T>() where T : ScreenBase => Screens.Screens.OfType<T>().LastOrDefault();

        public int Count<T>() => Screens.Screens.OfType<T>().Count();

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Game.RunOneFrame();
        }

        /// <summary>
        /// Presses and releases a key, then lets transitions end.
        /// </summary>
        public void Press(Keys key, int settleFrames = 90)
        {
            Keyboard.SetKeyDown(key, true);
            Step(2);
            Keyboard.SetKeyDown(key, false);
            Step(settleFrames);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
