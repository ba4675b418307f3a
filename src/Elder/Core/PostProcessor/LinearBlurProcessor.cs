namespace Elder.Core.PostProcessor
{
    using Elder.Core.Exceptions;
    using Elder.Core.Graphic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public class LinearBlurProcessor : ProcessorBase
    {
        #region Fields

        private EffectParameter resolutionParameter;
        private EffectParameter intensityParameter;

        #endregion

        /// <summary>
        /// Fills the defaults: no blur.
        /// </summary>
        public LinearBlurProcessor()
        {
            this.defaultParameters["Intensity"] = 0f;
        }

        #region Public Properties

        public float Intensity
        {
            set
            {
                this.intensityParameter.SetValue(value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the effect
        /// <example>
        /// <code>
        /// processorInstance.Draw(somePostProcessedTexture, 
        ///     this.context.RendrableTarget1);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="texture">
        /// A texture to be drawn using this effect. In case of null, only the 
        /// current texture in the pipeline will be used.
        /// </param>
        /// <param name="target">A target to be drawn into.</param>
        public override void Draw(Texture2D texture = null, RenderTarget2D target = null)
        {
            // The resolution is read from the current viewport on every draw rather than from the
            // width and height given to LoadContent, so the blur follows viewport changes. For
            // example, a 1280x720 viewport sends (1280, 720).
            Vector2 renderTargetRes = Vector2.Zero;

            RenderContext rc = GameManager.Instance.RenderContext;
            renderTargetRes.X = rc.Viewport.Width;
            renderTargetRes.Y = rc.Viewport.Height;

            // This must be set before base.Draw, which runs the effect with the values present at
            // that moment.
            this.resolutionParameter.SetValue(renderTargetRes);

            base.Draw(texture, target);
        }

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
                this.effect = contentManager.Load<Effect>("Effects\\LinearBlurProcessor");

                // If the shader has no "RenderTargetRes" parameter, Draw fails on the null handle.
                this.resolutionParameter = this.Parameters["RenderTargetRes"];
                this.intensityParameter = this.Parameters["Intensity"];

                // init parameters
                this.ResetToDefault();
            }
            catch (System.Exception ex)
            {
                throw new ContentException(
                    ErrorCodes.Content_FailedCreateEffect("LinearBlurProcessor"),
                    ex);
            }
        }

        /// <inheritdoc />
        public override void ResetToDefault()
        {
            // Only the intensity has a default; the resolution is always overwritten in Draw, so
            // it needs none.
            this.intensityParameter.SetValue((float)this.defaultParameters["Intensity"]);
        }

        /// <inheritdoc />
        public override void UnloadContent()
        {
            // The intensity handle is not cleared here, so after unloading, setting Intensity
            // still reaches the handle of the effect the base class released.
            this.resolutionParameter = null;

            base.UnloadContent();
        }

        #endregion
    }
}
