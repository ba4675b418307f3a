namespace Elder.Core.PostProcessor
{
	using Elder.Core.Exceptions;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;

	/// <summary>
	/// A pre-configured pipeline shader which does bleach bypass effect post-processing.
	/// </summary>
	public class BleachByPassProcessor : ProcessorBase
	{
		/// <summary>
		/// Bound in LoadContent and cleared in UnloadContent, so setting Intensity outside that
		/// window dereferences null.
		/// </summary>
		private EffectParameter intensity;

		/// <summary>
		/// Fills the defaults: no bleach bypass.
		/// </summary>
		public BleachByPassProcessor ()
		{
			this.defaultParameters["Intensity"] = 0f;
		}

		/// <summary>
		/// Sets the shader intensity.
		/// </summary>
		public float Intensity {
			set { this.intensity.SetValue (value); }
		}

		/// <summary>
		/// Loads the shader content.
		/// </summary>
		/// <exception cref="ContentException">If the was a problem loading the shader.</exception>
		public override void LoadContent (int width, int height, ResourceContentManager contentManager)
		{
			// Any failure, including a missing parameter or default, is rethrown as a
			// ContentException naming this processor.
			try {
				// load the content for the pre configured shader
				this.effect = contentManager.Load<Effect>("Content/Post Processing/BleachByPassWithNoiseFlash");

				// store the shaders parameters
				this.intensity = this ["inParam0"];

				// reset the shader values
				this.ResetToDefault();
			}
			catch (System.Exception ex) {
				throw new Exceptions.ContentException (ErrorCodes.Content_FailedCreateEffect ("BleachByPassProcessor"), ex);
			}
		}

		/// <summary>
		/// Resets the effect parameters to the default initialization values.
		/// </summary>
		public override void ResetToDefault ()
		{
			this.intensity.SetValue ((float)this.defaultParameters["Intensity"]);
		}

		/// <summary>
		/// Removes the loaded in shader effect from the processor and clears
		/// all the effect parameter bindings.
		/// </summary>
		public override void UnloadContent ()
		{
			// Cleared before the base unload so no binding outlives the effect it came from.
			this.intensity = null;
			base.UnloadContent();
		}
	}
}
