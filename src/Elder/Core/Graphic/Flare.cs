using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Elder.Core.Graphic
{
	/// <summary>
	/// Lens flare of the sky's sun, read by the FlareReader.
	/// </summary>
	public class Flare
	{
		/// <summary>
		/// Direction of the sun the flare follows.
		/// </summary>
		public Vector3 Direction { get; set; }

		/// <summary>
		/// Reads the asset data.
		/// </summary>
		public void Load(ContentReader reader)
		{
		}

		/// <summary>
		/// Draws the flare.
		/// </summary>
		public void Draw()
		{
		}

		/// <summary>
		/// Runs the flare's occlusion query.
		/// </summary>
		public void Occlude()
		{
		}
	}
}
