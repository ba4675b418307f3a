/*
 * Loads a posterize effect and exposes its gamma and colour-count inputs as write-only properties
 * that forward straight to the effect's parameters. The constructor records the defaults,
 * LoadContent fetches the effect and its two parameter handles and then pushes those defaults, and
 * UnloadContent drops the handles. The setters therefore work only between LoadContent and
 * UnloadContent, because outside that span the handles are null.
 */
namespace Elder.Core.PostProcessor
{
    using Elder.Core.Exceptions;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public class PosterizeProcessor : ProcessorBase
    {
        #region Fields

        private EffectParameter gammaParam;
        private EffectParameter colorNumParam;

        #endregion

        /// <summary>
        /// Fills the defaults: every colour of a byte channel, linear gamma.
        /// </summary>
        public PosterizeProcessor()
        {
            this.defaultParameters["Gamma"] = 1f;
            // Stored as a boxed int, so the (int) unboxing in ResetToDefault succeeds; a value of
            // any other numeric type here, such as 256f, would make that cast throw
            // InvalidCastException.
            this.defaultParameters["ColorCount"] = 256;
        }

        #region Public Properties

        public int ColorCount
        {
            set
            {
                this.colorNumParam.SetValue(value);
            }
        }

        public float Gamma
        {
            set
            {
                this.gammaParam.SetValue(value);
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
                // The effect must be loaded before the parameter lookups below, and both lookups
                // must finish before ResetToDefault, which writes through both handles.
                this.effect = contentManager.Load<Effect>("Effects\\PosterizeProcessor");

                this.colorNumParam = this.Parameters["ColorCount"];
                this.gammaParam = this.Parameters["Gamma"];

                // effect init
                this.ResetToDefault();
            }
            catch (System.Exception ex)
            {
                throw new ContentException(
                    ErrorCodes.Content_FailedCreateEffect("PosterizeProcessor"),
                    ex);
            }
        }

        /// <inheritdoc />
        public override void ResetToDefault()
        {
            this.gammaParam.SetValue((float)this.defaultParameters["Gamma"]);
            this.colorNumParam.SetValue((int)this.defaultParameters["ColorCount"]);
        }

        /// <inheritdoc />
        public override void UnloadContent()
        {
            this.gammaParam = this.colorNumParam = null;

            base.UnloadContent();
        }

        #endregion
    }
}
