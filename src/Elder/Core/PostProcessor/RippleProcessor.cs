using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core.Exceptions;

namespace Elder.Core.PostProcessor
{
	/// <summary>
	/// Ripple effect - Can be used as an explosion effect
	/// </summary>
	public class RippleProcessor : ProcessorBase
	{
		#region Variables
		/// Effect Parameters
		private EffectParameter centerParam;
		private EffectParameter intensityParam;
		private EffectParameter sizeParam;
		#endregion

		/// <summary>
		/// Fills the defaults: no ripple, centred on the screen.
		/// </summary>
		public RippleProcessor()
		{
			defaultParameters["Center"] = new Vector2(0.5f, 0.5f);
			defaultParameters["Size"] = 0f;
			defaultParameters["Intensity"] = 0f;
		}

		#region Properties
		/// Effect Properties
		public Vector2 Center { set { centerParam.SetValue(value); } }
		public float Intensity { set { intensityParam.SetValue(value); } }
		public float Size { set { sizeParam.SetValue(value); } }
		#endregion

		#region Methods
		/// <summary>
		/// This is called when the process should load all content.
		/// </summary>
		public override void LoadContent(int width, int height, ResourceContentManager contentManager)
		{
			try
			{
				// Load content
				effect = contentManager.Load<Effect>("PostProcessor/Ripple");
				// Parameter handles must be fetched before ResetToDefault, which writes through
				// them; a lookup failure here is rethrown as a ContentException with the original
				// as the inner exception.
				intensityParam = this["Intensity"];
				sizeParam = this["Size"];
				centerParam = this["Center"];
				ResetToDefault();
			}
			catch (Exception e)
			{
				// Throw meaningful exception
				throw new ContentException(ErrorCodes.Content_FailedCreateEffect("Ripple"), e);
			}
		}

		/// <summary>
		/// Resets effect parameters to default values
		/// </summary>
		public override void ResetToDefault()
		{
			// Reset parameters
			centerParam.SetValue((Vector2)defaultParameters["Center"]);
			sizeParam.SetValue((float)defaultParameters["Size"]);
			intensityParam.SetValue((float)defaultParameters["Intensity"]);
		}

		/// <summary>
		/// Releases all resources.
		/// </summary>
		public override void UnloadContent()
		{
			// Destroy effect resources
			centerParam = null;
			// Handles are cleared before the base unload so no stale parameter from the released
			// effect stays reachable.
			intensityParam = sizeParam = null;
			base.UnloadContent();
		}
		#endregion
	}
}
