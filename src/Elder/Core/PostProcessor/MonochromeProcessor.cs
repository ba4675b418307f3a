/*
 * A monochrome post-processor whose constructor stores default values in the base
 * defaultParameters table. LoadContent loads the effect, caches one handle per effect parameter
 * through the base indexer, and then pushes those defaults into the effect. The property setters
 * write straight to the cached handles, so they only work between LoadContent and UnloadContent.
 * ResetToDefault can be called again later to restore the stored values.
 */
namespace Elder.Core.PostProcessor
{
    using Elder.Core.Exceptions;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    public class MonochromeProcessor : ProcessorBase
    {
        /// <summary>
        /// These handles are filled by LoadContent and set to null by UnloadContent. Outside that
        /// window, any setter or ResetToDefault call throws NullReferenceException.
        /// </summary>
        private EffectParameter Parameter_Alpha;
        private EffectParameter Parameter_Gray;
        private EffectParameter Parameter_Green;
        private EffectParameter Parameter_Red;
        private EffectParameter Parameter_Tint;
        private EffectParameter Parameter_White;

        /// <summary>
        /// Fills the defaults: grey from the usual luminance weights, opaque and untinted.
        /// </summary>
        public MonochromeProcessor()
        {
            base.defaultParameters["ResetAlpha"] = 1f;
            base.defaultParameters["ResetGray"] = 1f;
            base.defaultParameters["ResetGreen"] = 0.587f;
            base.defaultParameters["ResetWhite"] = 0.114f;
            base.defaultParameters["ResetRed"] = 0.299f;
            // The tint is stored as a Vector4 because ResetToDefault unboxes this entry as
            // Vector4, not as Color.
            base.defaultParameters["ResetTint"] = Color.White.ToVector4();
        }

        public float Alpha
        {
            set => this.Parameter_Alpha.SetValue(value);
        }

        /// <summary>
        /// Blue writes the effect's "White" parameter, whose default of 0.114 is stored under
        /// ResetWhite.
        /// </summary>
        public float Blue
        {
            set => this.Parameter_White.SetValue(value);
        }

        public float Gray
        {
            set => this.Parameter_Gray.SetValue(value);
        }

        public float Green
        {
            set => this.Parameter_Green.SetValue(value);
        }

        public float Red
        {
            set => this.Parameter_Red.SetValue(value);
        }

        public Color Tint
        {
            // The effect takes the tint as a Vector4, so the Color is converted on every set.
            set => this.Parameter_Tint.SetValue(value.ToVector4());
        }

        public override void LoadContent(int width, int height, ResourceContentManager contentManager)
        {
            try
            {
                this.effect = contentManager.Load<Effect>("Effects/PostProcessors/MonochromeProcessor");
                this.Parameter_Alpha = base["Alpha"];
                this.Parameter_Gray = base["Gray"];
                this.Parameter_Green = base["Green"];
                this.Parameter_White = base["White"];
                this.Parameter_Red = base["Red"];
                this.Parameter_Tint = base["Tint"];
                // This runs only after all six handles are fetched, since it writes to each of
                // them.
                this.ResetToDefault();
                return;
            }
            catch (Exception e)
            {
                // Failures from the parameter lookups or the reset are wrapped here too, not only
                // failures from Load.
                throw new ContentException(ErrorCodes.Content_FailedCreateEffect("Failed to create an effect"), e);
            }
        }

        public override void ResetToDefault()
        {
            // Each unboxing cast must match the stored type exactly. The float defaults are float
            // literals, and unboxing them as double would throw InvalidCastException.
            this.Parameter_Alpha.SetValue((float)base.defaultParameters["ResetAlpha"]);
            this.Parameter_Gray.SetValue((float)base.defaultParameters["ResetGray"]);
            this.Parameter_Green.SetValue((float)base.defaultParameters["ResetGreen"]);
            this.Parameter_White.SetValue((float)base.defaultParameters["ResetWhite"]);
            this.Parameter_Red.SetValue((float)base.defaultParameters["ResetRed"]);
            this.Parameter_Tint.SetValue((Vector4)base.defaultParameters["ResetTint"]);
        }

        public override void UnloadContent()
        {
            // The handles are dropped together, so they cannot be used against an unloaded effect.
            this.Parameter_Alpha = this.Parameter_Gray = this.Parameter_Green = this.Parameter_White = this.Parameter_Red = this.Parameter_Tint = null;
            base.UnloadContent();
        }
    }
}
