using Elder.Core.Exceptions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Elder.Core.PostProcessor
{
    /// <summary>
    /// A PostProcessor that inherits ProcessorBase and uses EmbossEffect.fx
    /// </summary>
    public class EmbossProcessor : ProcessorBase
    {
        #region Private Fields
        EffectParameter intensity, width;
        #endregion

        /// <summary>
        /// Fills the defaults: no emboss, one texel wide.
        /// </summary>
        public EmbossProcessor()
        {
            defaultParameters["Intensity"] = 0f;
            defaultParameters["Width"] = 1f;
        }

        #region Public Properties
        /// <summary>
        /// Intensity of EmbossProcessor renderings
        /// </summary>
        public float Intensity
        {
            set { intensity.SetValue(value); }
        }

        /// <summary>
        /// Width of EmbossProcessor renderings
        /// </summary>
        public float Width
        {
            set { width.SetValue(value); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads content from the file "EmbossEffect"
        /// </summary>
        /// <param name="width">Width of target rendertarget</param>
        /// <param name="height">Height of target rendertarget</param>
        /// <param name="contentManager">Contentmanager to load effect from</param>
        public override void LoadContent(int width, int height, ResourceContentManager contentManager)
        {
            try
            {
                // The asset name is fixed; the width and height arguments are not used here.
                effect = contentManager.Load<Effect>("Effects/EmbossEffect");

                // These handles belong to the loaded effect, so they must be fetched again after
                // every reload.
                intensity = this["Intensity"];
                this.width = this["Width"];

                // Reads "Intensity" and "Width" from defaultParameters; if either entry is
                // missing, the failure surfaces as the ContentException below.
                ResetToDefault();
            }
            catch (Exception ex)
            {
                // Any failure while loading, finding parameters or applying defaults is wrapped
                // with the original as the inner exception.
                throw new ContentException(ErrorCodes.Content_FailedCreateEffect("Emboss"), ex);
            }
        }

        /// <summary>
        /// Resets the EmbossProcessor to default values
        /// </summary>
        public override void ResetToDefault()
        {
            // The stored values are unboxed straight to float, so they must be boxed floats, not
            // ints or doubles.
            intensity.SetValue((float)defaultParameters["Intensity"]);
            width.SetValue((float)defaultParameters["Width"]);
        }

        public override void UnloadContent()
        {
            // Cleared before the effect is disposed so no handle outlives it; Intensity and Width
            // must not be set until LoadContent runs again.
            intensity = width = null;

            base.UnloadContent();
        }
        #endregion
    }
}
