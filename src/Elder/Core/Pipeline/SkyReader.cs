namespace Elder.Core.Pipeline
{
	using Microsoft.Xna.Framework.Content;
	using Elder.Core.Graphic;

	/// <summary>
	/// Content reader that builds Sky objects from compiled content data.
	/// </summary>
	public class SkyReader : ContentTypeReader<Sky>
	{
		/// <summary>
		/// Reads the asset data.
		/// </summary>
		protected override Sky Read (ContentReader reader, Sky instance)
		{
			var sky = new Sky();
			sky.Load (reader);

			return sky;
		}
	}
}
