using Elder.Core;
using Microsoft.Xna.Framework;

namespace App.Launcher
{
	/// <summary>
	/// The game.
	/// </summary>
	public class Config : GameBase
	{
		private GraphicsDeviceManager graphics;
		private bool showLocalId;

		/// <param name="showLocalId">true for a "/cid" start</param>
		public Config(bool showLocalId)
		{
			this.showLocalId = showLocalId;
			this.graphics = new GraphicsDeviceManager(this);
		}
	}
}
