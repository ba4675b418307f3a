/*
 * Supplies XNA content readers for five graphic asset types: Font, AnimationFrame, AnimationClip,
 * AnimationSkin and Flare. When the content manager loads an asset of one of these types, it calls
 * the matching Read method. That method ignores any existing instance, creates a new object and
 * lets the object fill itself from the reader's stream.
 */
namespace Elder.Core.Pipeline
{
	using Microsoft.Xna.Framework.Content;
	using Elder.Core.Graphic;

	public class FontReader : ContentTypeReader<Font>
	{
		/// <summary>
		/// Reads the asset data.
		/// </summary>
		protected override Font Read (ContentReader reader, Font instance)
		{
			// The passed-in instance is ignored, so every load returns a new Font rather than
			// updating one.
			var font = new Font();
			// Load consumes the font's data straight from the reader, so it must read fields in
			// the order they were written.
			font.Load (reader);

			return font;
		}
	}
}

namespace Elder.Core.Pipeline
{
	using Microsoft.Xna.Framework.Content;
	using Elder.Core.Graphic;

	public class AnimationFrameReader : ContentTypeReader<AnimationFrame>
	{
		/// <summary>
		/// Reads the asset data.
		/// </summary>
		protected override AnimationFrame Read (ContentReader reader, AnimationFrame instance)
		{
			var frame = new AnimationFrame();
			frame.Load (reader);

			return frame;
		}
	}
}

namespace Elder.Core.Pipeline
{
	using Microsoft.Xna.Framework.Content;
	using Elder.Core.Graphic;

	public class AnimationClipReader : ContentTypeReader<AnimationClip>
	{
		/// <summary>
		/// Reads the asset data.
		/// </summary>
		protected override AnimationClip Read (ContentReader reader, AnimationClip instance)
		{
			var clip = new AnimationClip();
			clip.Load (reader);

			return clip;
		}
	}
}

namespace Elder.Core.Pipeline
{
	using Microsoft.Xna.Framework.Content;
	using Elder.Core.Graphic;

	public class AnimationSkinReader : ContentTypeReader<AnimationSkin>
	{
		/// <summary>
		/// Reads the asset data.
		/// </summary>
		protected override AnimationSkin Read (ContentReader reader, AnimationSkin instance)
		{
			var skin = new AnimationSkin();
			skin.Load (reader);

			return skin;
		}
	}
}

namespace Elder.Core.Pipeline
{
	using Microsoft.Xna.Framework.Content;
	using Elder.Core.Graphic;

	public class FlareReader : ContentTypeReader<Flare>
	{
		/// <summary>
		/// Reads the asset data.
		/// </summary>
		protected override Flare Read (ContentReader reader, Flare instance)
		{
			// The flare reader follows the same pattern, so a load never reuses an existing Flare.
			var flare = new Flare();
			flare.Load (reader);

			return flare;
		}
	}
}
