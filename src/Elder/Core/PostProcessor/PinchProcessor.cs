using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Elder.Core.Exceptions;

namespace Elder.Core.PostProcessor
{
    /// <summary>
    /// Pinch distortion around a centre point. Like the other processors, its setters are only
    /// usable while content is loaded.
    /// </summary>
    public class PinchProcessor : ProcessorBase
    {
        #region Private variables

        /// <summary>
        /// These fields are null until LoadContent and again after UnloadContent.
        /// </summary>
        private EffectParameter centerEffectParameter, intensityEffectParameter, radiusEffectParameter;

        #endregion

        /// <summary>
        /// Fills the defaults: no pinch, centred on the screen.
        /// </summary>
        public PinchProcessor()
        {
            defaultParameters["Center"] = new Vector2(0.5f, 0.5f);
            defaultParameters["Intensity"] = 0f;
            defaultParameters["Radius"] = 0.5f;
        }

        #region Public properties

        /// <summary>
        /// The value is passed straight to the shader without any range check or conversion.
        /// </summary>
        public Vector2 Center { set { centerEffectParameter.SetValue(value); } }

        public float Intensity { set { intensityEffectParameter.SetValue(value); } }

        public float Radius { set { radiusEffectParameter.SetValue(value); } }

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
            // A lookup or reset failure is wrapped in ContentException along with a load failure.
            try
            {
                // Create the effect from the effects content manager.
                effect = contentManager.Load<Effect>(@"Core/Shaders");

                // Set the effect parameters.
                // NOTE: Any effect parameters that you add to the shader MUST be added below (as properties!),
                //       otherwise the reset to default will NOT be able to set them!
                //       While you do NOT have to add properties to each effect parameter (i.e. the defaults cannot
                //       be changed outside of the class by code), they MUST be found below.
                
                centerEffectParameter = this["Center"];

                // Each key here must have a matching entry in defaultParameters, or ResetToDefault
                // fails and loading aborts.
                intensityEffectParameter = this["Intensity"];

                radiusEffectParameter = this["Radius"];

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
        public override void ResetToDefault()
        {
            // This relies on LoadContent having assigned all three fields first. The stored
            // "Center" default must be a boxed Vector2.
            centerEffectParameter.SetValue((Vector2)defaultParameters["Center"]);
            intensityEffectParameter.SetValue((float)defaultParameters["Intensity"]);
            radiusEffectParameter.SetValue((float)defaultParameters["Radius"]);
        }

        /// <summary>
        /// Unloads the effect and related content.
        /// </summary>
        /// <remarks>
        /// This MUST unload all content that the processor is responsible for.
        /// </remarks>
        public override void UnloadContent()
        {
            // The references are cleared first so that setters fail instead of touching the
            // released effect.
            centerEffectParameter = intensityEffectParameter = radiusEffectParameter = null;

            base.UnloadContent();
        }

        #endregion
    }
}
