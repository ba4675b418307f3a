using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Elder.Core.Exceptions;

namespace Elder.Core.PostProcessor
{
    /// <summary>
    /// Sepia tint that colours highlights and shadows separately. Its properties are write-only and
    /// must only be set between LoadContent and UnloadContent, because the parameter fields are
    /// null outside that window and a setter would throw NullReferenceException.
    /// </summary>
    public class SepiaProcessor : ProcessorBase
    {
        #region Private variables

        /// <summary>
        /// Parameter that controls the light tint of the highlights in the image.
        /// </summary>
        private EffectParameter lightEffectParameter;

        /// <summary>
        /// Parameter that controls the dark tint of the shadows in the image.
        /// </summary>
        private EffectParameter darkEffectParameter;

        /// <summary>
        /// Parameter that controls the intensity of the tint across the image.
        /// </summary>
        private EffectParameter intensityEffectParameter;

        /// <summary>
        /// Parameter that controls how much saturation is removed from the original image.
        /// </summary>
        private EffectParameter desatEffectParameter;

        #endregion

        /// <summary>
        /// Fills the defaults: no tint, no desaturation.
        /// </summary>
        public SepiaProcessor()
        {
            defaultParameters["Light"] = Color.White.ToVector4();
            defaultParameters["Dark"] = Color.Black.ToVector4();
            defaultParameters["Intensity"] = 0f;
            defaultParameters["Desat"] = 0f;
        }

        #region Public properties

        /// <summary>
        ///  The color to add to the highlights of the image.
        /// </summary>
        public Color Light { set { lightEffectParameter.SetValue(value.ToVector3()); } }

        /// <summary>
        /// The color to add to the shadows of the image.
        /// </summary>
        public Color Dark { set { darkEffectParameter.SetValue(value.ToVector3()); } }

        /// <summary>
        /// How strong the sepia effect will be applied.
        /// </summary>
        public float Intensity { set { intensityEffectParameter.SetValue(value); } }

        /// <summary>
        /// How much saturation will be removed from the original image.
        /// </summary>
        public float Desaturate { set { desatEffectParameter.SetValue(value); } }
        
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
            // Every failure in this block, including a missing parameter name or a failed default
            // cast inside ResetToDefault, is rethrown as ContentException with the original as
            // inner exception.
            try
            {
                // Create the effect from the effects content manager.
                effect = contentManager.Load<Effect>(@"Core/Shaders");

                // Set the effect parameters.
                // NOTE: Any effect parameters that you add to the shader MUST be added below (as properties!),
                //       otherwise the reset to default will NOT be able to set them!
                //       While you do NOT have to add properties to each effect parameter (i.e. the defaults cannot
                //       be changed outside of the class by code), they MUST be found below.
                
                lightEffectParameter = this["Light"];

                // The string keys looked up here must match the keys ResetToDefault reads from
                // defaultParameters. "Desat" is used for both the lookup and the default, not the
                // property name.
                darkEffectParameter = this["Dark"];

                intensityEffectParameter = this["Intensity"];

                desatEffectParameter = this["Desat"];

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
            // This must only run after all four fields are assigned in LoadContent. Each cast
            // requires the stored default to be exactly that boxed type, otherwise it throws
            // InvalidCastException.
            lightEffectParameter.SetValue((Vector4)defaultParameters["Light"]);
            darkEffectParameter.SetValue((Vector4)defaultParameters["Dark"]);
            intensityEffectParameter.SetValue((float)defaultParameters["Intensity"]);
            desatEffectParameter.SetValue((float)defaultParameters["Desat"]);
        }

        /// <summary>
        /// Unloads the effect and related content.
        /// </summary>
        /// <remarks>
        /// This MUST unload all content that the processor is responsible for.
        /// </remarks>
        public override void UnloadContent()
        {
            // The references are cleared before the base unload so that no setter can write to a
            // parameter of an unloaded effect. After this, the setters throw until LoadContent
            // runs again.
            lightEffectParameter = darkEffectParameter = intensityEffectParameter = desatEffectParameter = null;

            base.UnloadContent();
        }

        #endregion
    }
}
