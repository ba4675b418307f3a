using System;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Elder.Core.Exceptions;

namespace Elder.Core.PostProcessor
{
    /// <summary>
    /// Desaturation filter with a single intensity parameter. Intensity can only be set while
    /// content is loaded.
    /// </summary>
    public class DesaturateProcessor : ProcessorBase
    {
        #region Private variables

        /// <summary>
        /// This field is null outside the LoadContent to UnloadContent window.
        /// </summary>
        private EffectParameter intensityEffectParameter;

        #endregion

        /// <summary>
        /// Fills the defaults: no desaturation.
        /// </summary>
        public DesaturateProcessor()
        {
            defaultParameters["Intensity"] = 0f;
        }

        #region Public properties

        /// <summary>
        /// The value is passed to the shader unchanged, and the setter throws
        /// NullReferenceException if no content is loaded.
        /// </summary>
        public float Intensity { set { intensityEffectParameter.SetValue(value); } }
        
        #endregion

        #region Public methods

        /// <summary>
        /// Loads and initializes the processor.
        /// </summary>
        /// 
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="contentManager"></param>
        /// 
        /// <exception cref="ContentException">When loading or initializing the processor fails.</exception>
        public override void LoadContent(int width, int height, ResourceContentManager contentManager)
        {
            // Failure of the load, the "Intensity" lookup or the default cast in ResetToDefault
            // all surface as ContentException.
            try
            {
                // Create the effect from the effects content manager.
                effect = contentManager.Load<Effect>(@"Core/Shaders");

                // Set the effect parameters.
                // NOTE: Any effect parameters that you add to the shader MUST be added below (as properties!),
                //       otherwise the reset to default will NOT be able to set them!
                //       While you do NOT have to add properties to each effect parameter (i.e. the defaults cannot
                //       be changed outside of the class by code), they MUST be found below.
                
                intensityEffectParameter = this["Intensity"];

                // Now let's load and set the default parameters for our effect.
                ResetToDefault();
            }
            catch (Exception ex)
            {
                // Oops, for some reason we couldn't create the effect from the effects file.
                throw new ContentException(ErrorCodes.Content_FailedCreateEffect(@"Core\Shaders"), ex);
            }
        }

        /// <summary>
        /// Sets the processor effect to its default parameters.
        /// </summary>
        public override void ResetToDefault() { intensityEffectParameter.SetValue((float)defaultParameters["Intensity"]); }

        /// <summary>
        /// Unloads the effect and related content.
        /// </summary>
        /// <remarks>
        /// This MUST unload all content that the processor is responsible for.
        /// </remarks>
        public override void UnloadContent()
        {
            // The reference is cleared before the base releases the effect, so Intensity cannot
            // reach a released parameter.
            intensityEffectParameter = null;

            // This must come last because the base class owns the effect itself.
            base.UnloadContent();
        }

        #endregion
    }
}
