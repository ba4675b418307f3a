namespace Elder.Core
{
	/// <summary>
	/// Base class of the game.
	/// </summary>
	public class GameBase : Microsoft.Xna.Framework.Game
	{
	}
}
