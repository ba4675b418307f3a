using Microsoft.Xna.Framework.Content;

namespace Elder.Core.Graphic
{
	/// <summary>
	/// Content type read by the AnimationClipReader; nothing in the game reads its data.
	/// </summary>
	public class AnimationClip
	{
		/// <summary>
		/// Reads the asset data.
		/// </summary>
		public void Load(ContentReader reader)
		{
		}
	}
}
