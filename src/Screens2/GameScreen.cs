using Elder.Core;
using Elder.Core.Screen;

namespace Screens2
{
    /// <summary>
    /// The gameplay screen. It plays nothing yet (the level issue gives it its game); B or Escape
    /// leaves it.
    /// </summary>
    internal class GameScreen : GuiScreen
    {
        public delegate void ResultCallback(int levelNumber, double score);

        public GameScreen(GameBase game, int levelNumber, ResultCallback onFinished, bool first, bool second)
            : base(game)
        {
            OnBPressed += Exit;
            OnEscapePressed += Exit;
        }

        public GameScreen(GameBase game, string levelFile, ResultCallback onFinished, bool first, bool second)
            : base(game)
        {
            OnBPressed += Exit;
            OnEscapePressed += Exit;
        }
    }
}
