/*
 * Loads a radial blur effect and forwards a blur centre, intensity and offset to it through
 * write-only properties. The constructor records the defaults, and ResetToDefault writes them to
 * the effect; LoadContent calls it once the three parameter handles are fetched. UnloadContent
 * clears the handles, so any setter called before loading or after unloading dereferences null.
 */
namespace Elder.Core.PostProcessor
{
    using Elder.Core.Exceptions;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// This post processor should give a feeling that you 'driving into the hyperspace'. 
    /// </summary>
    public class RadialBlurProcessor : ProcessorBase
    {
        #region Fields

        private EffectParameter offsetParameter;
        private EffectParameter intensityParameter;
        private EffectParameter centerParameter;

        #endregion

        /// <summary>
        /// Fills the defaults: no blur, centred on the screen.
        /// </summary>
        public RadialBlurProcessor()
        {
            // Each default is boxed with the exact type that ResetToDefault unboxes it as
            // (Vector2, float, float), so storing 0 instead of 0f would make the float cast throw
            // InvalidCastException.
            this.defaultParameters["Center"] = new Vector2(0.5f, 0.5f);
            this.defaultParameters["Intensity"] = 0f;
            this.defaultParameters["Offset"] = 0f;
        }

        #region Public Properties

        public Vector2 Center 
        {
            set
            {
                this.centerParameter.SetValue(value);
            }
        }

        public float Intensity
        {
            set
            {
                this.intensityParameter.SetValue(value);
            }
        }

        public float Offset
        {
            set
            {
                this.offsetParameter.SetValue(value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the effect
        /// </summary>
        /// <param name="width">The desired width</param>
        /// <param name="height">The desired height</param>
        /// <param name="contentManager">The proper content manager</param>
        public override void LoadContent(int width, int height, ResourceContentManager contentManager)
        {
            try
            {
                this.effect = contentManager.Load<Effect>("Effects\\RadialBlurProcessor");

                this.offsetParameter = this.Parameters["Offset"];
                this.intensityParameter = this.Parameters["Intensity"];
                this.centerParameter = this.Parameters["Center"];

                // effect init
                this.ResetToDefault();
            }
            catch (System.Exception ex)
            {
                // Any exception from loading the effect, from the parameter lookups or from
                // ResetToDefault is rethrown as a ContentException that keeps the original as its
                // inner exception.
                throw new ContentException(
                    ErrorCodes.Content_FailedCreateEffect("RadialBlurEffect"), 
                    ex);
            }
        }

        /// <inheritdoc />
        public override void ResetToDefault()
        {
            // The defaults are read from defaultParameters on every call rather than cached, so
            // each reset writes whatever the dictionary holds at that moment.
            this.centerParameter.SetValue((Vector2)this.defaultParameters["Center"]);
            this.intensityParameter.SetValue((float)this.defaultParameters["Intensity"]);
            this.offsetParameter.SetValue((float)this.defaultParameters["Offset"]);
        }

        /// <inheritdoc />
        public override void UnloadContent()
        {
            // The chained assignment sets all three handles to null, right to left, before
            // base.UnloadContent runs.
            this.offsetParameter = 
                this.intensityParameter = 
                this.centerParameter = null;

            base.UnloadContent();
        }

        #endregion
    }
}
