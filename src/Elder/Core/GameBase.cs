namespace Elder.Core
{
	/// <summary>
	/// Base class of the game.
	/// </summary>
	public class GameBase : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// The game's managers.
		/// </summary>
		public GameManager System { get; protected set; }
	}
}
