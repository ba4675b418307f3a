/*
 * Renders a depth-of-field effect in three shader passes: a horizontal blur into a down-sampled
 * target, a vertical blur into a second one, and a final mix with the sharp frame weighted by the
 * scene's depth map. The intensity setters rebuild the normalized Gaussian weights and the tap
 * offsets whenever their value changes. LoadContent must run before Draw or the focal setters,
 * because it creates the targets, loads the effect and fetches the parameters that both use. It
 * then calls ResetToDefault, which applies the defaults the constructor stored.
 */
namespace Elder.Core.PostProcessor
{
    using System;

    using App.Security;

    using Elder.Core.Graphic;
    using Elder.Core.Properties;
    using Elder.Core.SceneGraph;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Blurs the frame by depth, sharp around FocalDistance within FocalRange, from the depth map
    /// of its scene.
    /// </summary>
    public class DepthOfFieldProcessor : ProcessorBase
    {
        /// <summary>
        /// Supplies the depth map that pass 2 reads on every Draw.
        /// </summary>
        private Scene scene;

        /// <summary>
        /// Normalized blur weights, one per tap, so their sum is 1.
        /// </summary>
        private float[] gaussian;

        /// <summary>
        /// Per-tap offsets for pass 0, along x only.
        /// </summary>
        private Vector2[] coordHorizontal;

        private Vector2[] coordVertical;

        private RenderTarget2D renderTargetDownSample;

        private RenderTarget2D renderTargetDownSample2;

        private EffectParameter bokehVector;

        private EffectParameter focalDistance;

        private EffectParameter focalRange;

        private EffectParameter gaussianBlurInfo;

        private EffectParameter gaussianIntensity;

        private EffectParameter linearBlurInfo;

        private EffectParameter linearIntensity;

        private int steps;

        private float gaussianBlurDistribution;

        private float linearBlurDistribution;

        /// <summary>
        /// Divisor of the frame size for both blur targets, chosen in LoadContent from the detail
        /// setting.
        /// </summary>
        private int downSample;

        /// <summary>
        /// Fills the defaults: everything in focus, a blur of 15 taps at unit spread.
        /// </summary>
        /// <param name="scene">The scene whose depth map decides the focus.</param>
        public DepthOfFieldProcessor(Scene scene)
        {
            this.scene = scene;
            // Fixed at 15 taps, so CreateBlurWeights centers the kernel on index 7.
            this.steps = 15;
            // ResetToDefault reads these four keys in the same order and applies them to focal
            // distance, focal range, Gaussian intensity and linear intensity.
            this.defaultParameters[StringDecryptor.DecryptString2(8932)] = 0f;
            this.defaultParameters[StringDecryptor.DecryptString2(8936)] = 1f;
            this.defaultParameters[StringDecryptor.DecryptString2(8940)] = 1f;
            this.defaultParameters[StringDecryptor.DecryptString2(8944)] = 1f;
        }

        /// <summary>
        /// Gets or sets the GaussianIntensity.
        /// </summary>
        public float GaussianIntensity
        {
            get => this.gaussianBlurDistribution;
            set
            {
                // An unchanged value skips rebuilding all three arrays.
                if (this.gaussianBlurDistribution == value)
                {
                    return;
                }

                this.gaussianBlurDistribution = value;
                this.CreateBlurWeights();
            }
        }

        /// <summary>
        /// Gets or sets the LinearIntensity.
        /// </summary>
        public float LinearIntensity
        {
            get => this.linearBlurDistribution;
            set
            {
                if (this.linearBlurDistribution == value)
                {
                    return;
                }

                this.linearBlurDistribution = value;
                this.CreateBlurWeights();
            }
        }

        /// <summary>
        /// Sets the FocalDistance.
        /// </summary>
        public float FocalDistance
        {
            // Writes straight to the effect parameter, so it needs LoadContent to have run first.
            set => SetEffectValue(this.focalDistance, value);
        }

        /// <summary>
        /// Sets the FocalRange.
        /// </summary>
        public float FocalRange
        {
            set => SetEffectValue(this.focalRange, value);
        }

        private void CreateBlurWeights()
        {
            int center = this.steps / 2;
            this.gaussian = new float[this.steps];
            this.coordHorizontal = new Vector2[this.steps];
            this.coordVertical = new Vector2[this.steps];
            float sumOfWeights = 0;

            for (var i = 0; i < this.steps; i++)
            {
                // This is the Gaussian σ/√(2π)·e^(−(i−c)²/2σ²); the constant factor cancels in the
                // normalization below. With σ = 1 the raw weights at distances 0, 1 and 2 relate
                // as 1 : 0.607 : 0.135.
                this.gaussian[i] = 1f / ((float)SquareRoot(6.283185307179586) / this.gaussianBlurDistribution * (float)Power(2.718281828459045, Power(i - center, 2) / (2d * Power(this.gaussianBlurDistribution, 2))));
                sumOfWeights += this.gaussian[i];
                // With linear intensity 1, tap 7 gives (0.5, 0.5)·2 = (1, 1) and tap 8 gives (2.5,
                // 0.5)·2 = (5, 1); the spread grows linearly with the intensity.
                this.coordHorizontal[i] = new Vector2((i - center) * 2f * this.linearBlurDistribution + 0.5f, 0.5f) * 2f;
                this.coordVertical[i] = new Vector2(0.5f, (i - center) * 2f * this.linearBlurDistribution + 0.5f) * 2f;
            }

            // Dividing by the sum keeps overall brightness unchanged whatever σ is.
            for (var i = 0; i < this.gaussian.Length; i++)
            {
                this.gaussian[i] /= sumOfWeights;
            }
        }

        /// <inheritdoc/>
        public override void Draw(Texture2D texture, RenderTarget2D target)
        {
            var device = (GraphicsDevice)GetGraphicDevice(GetRenderContext(GetGameInstance()));

            // The weights and spreads as the intensity setters last built them; the bokeh vector
            // is one texel of the down-sampled targets.
            this.gaussianBlurInfo.SetValue(this.gaussian);
            this.gaussianIntensity.SetValue(this.gaussianBlurDistribution);
            this.linearIntensity.SetValue(this.linearBlurDistribution);
            // One source texel times the divisor is one texel of the smaller target: a 1280-wide
            // frame at divisor 4 gives 4/1280 = 1/320.
            this.bokehVector.SetValue(ScaleVector(new Vector2(1f / texture.Width, 1f / texture.Height), this.downSample));
            this["DepthMap"].SetValue(this.scene.DepthMap);

            // Pass 0 blurs the frame horizontally into the first down-sampled target.
            device.SetRenderTarget(0, this.renderTargetDownSample);
            // The same parameter carries both offset sets, so it is rewritten before each blur
            // pass.
            this.linearBlurInfo.SetValue(this.coordHorizontal);
            ProcessorBase.Draw(texture, this.effect, 0);
            // The target is unbound before the next pass reads its texture.
            device.SetRenderTarget(0, null);

            // Pass 1 blurs that vertically into the second.
            device.SetRenderTarget(0, this.renderTargetDownSample2);
            this.linearBlurInfo.SetValue(this.coordVertical);
            ProcessorBase.Draw(this.renderTargetDownSample.GetTexture(), this.effect, 1);
            device.SetRenderTarget(0, null);

            // Pass 2 mixes the sharp frame and the blurred one by depth into the caller's target
            // (null for the back buffer).
            device.SetRenderTarget(0, target);
            this["BlurTexture"].SetValue(this.renderTargetDownSample2.GetTexture());
            ProcessorBase.Draw(texture, this.effect, 2);
            device.SetRenderTarget(0, null);
        }

        /// <inheritdoc/>
        public override void LoadContent(int width, int height, ResourceContentManager contentManager)
        {
            // This stays the divisor when the detail setting matches none of the cases.
            this.downSample = 4;
            var detailEffect = ((Settings)GetSettings(GetGameInstance())).Graphic_DetailEffect;
            switch (detailEffect)
            {
                case DetailType.Low:
                    // Low detail at 1280×720 gives 160×90 blur targets; the integer division
                    // truncates.
                    this.downSample = 8;
                    break;
                case DetailType.Medium:
                    this.downSample = 4;
                    break;
                case DetailType.High:
                    this.downSample = 2;
                    break;
                case DetailType.Ultra:
                    this.downSample = 1;
                    break;
            }

            // The effect must exist before the parameter lookups below.
            this.effect = contentManager.Load<Effect>(StringDecryptor.DecryptString2(8900));

            this.renderTargetDownSample = new RenderTarget2D((GraphicsDevice)GetGraphicDevice(GetRenderContext(GetGameInstance())), width / this.downSample, height / this.downSample, 1, SurfaceFormat.Color);
            this.renderTargetDownSample2 = new RenderTarget2D((GraphicsDevice)GetGraphicDevice(GetRenderContext(GetGameInstance())), width / this.downSample, height / this.downSample, 1, SurfaceFormat.Color);

            this.gaussianBlurInfo = this[StringDecryptor.DecryptString2(8904)];
            this.linearIntensity = this[StringDecryptor.DecryptString2(8908)];
            this.gaussianIntensity = this[StringDecryptor.DecryptString2(8912)];
            this.linearBlurInfo = this[StringDecryptor.DecryptString2(8916)];
            this.focalDistance = this[StringDecryptor.DecryptString2(8920)];
            this.focalRange = this[StringDecryptor.DecryptString2(8924)];
            this.bokehVector = this[StringDecryptor.DecryptString2(8928)];

            // Runs last, since it writes to the parameters fetched above and rebuilds the blur
            // arrays.
            InvokeResetToDefault(this);
        }

        /// <inheritdoc/>
        public override void ResetToDefault()
        {
            this.focalDistance.SetValue((float)this.defaultParameters[StringDecryptor.DecryptString2(8932)]);
            this.focalRange.SetValue((float)this.defaultParameters[StringDecryptor.DecryptString2(8936)]);
            // This setter and the next each rebuild the weights; the first build still sees the
            // old linear intensity, and the second replaces it.
            this.GaussianIntensity = (float)this.defaultParameters[StringDecryptor.DecryptString2(8940)];
            this.LinearIntensity = (float)this.defaultParameters[StringDecryptor.DecryptString2(8944)];
        }

        /// <inheritdoc/>
        public override void UnloadContent()
        {
            // Dropping the parameters means the focal setters and Draw need LoadContent again.
            this.bokehVector = null;
            this.focalRange = null;
            this.focalDistance = null;
            this.linearBlurInfo = null;
            this.gaussianIntensity = null;
            this.linearIntensity = null;
            this.gaussianBlurInfo = null;

            // Each target is nulled after disposal, so a second call skips it.
            if (this.renderTargetDownSample != null)
            {
                this.renderTargetDownSample.Dispose();
                this.renderTargetDownSample = null;
            }

            if (this.renderTargetDownSample2 != null)
            {
                this.renderTargetDownSample2.Dispose();
                this.renderTargetDownSample2 = null;
            }

            // The base class gets its turn after this class's own resources are released.
            base.UnloadContent();
        }

        internal static void SetEffectValue(object a, float b) => ((EffectParameter)a).SetValue(b);

        internal static double SquareRoot(double a)
        {
            return Math.Sqrt(a);
        }

        internal static double Power(double a, double b)
        {
            return Math.Pow(a, b);
        }

        internal static Vector2 ScaleVector(Vector2 a, float b)
        {
            return a * b;
        }

        /// <summary>
        /// Every device and settings lookup in this class starts from this shared instance.
        /// </summary>
        internal static object GetGameInstance()
        {
            return GameManager.Instance;
        }

        internal static object GetSettings(object a) => ((GameManager)a).Settings;

        internal static object GetRenderContext(object a) => ((GameManager)a).RenderContext;

        internal static object GetGraphicDevice(object a) => ((RenderContext)a).GraphicDevice;

        internal static void InvokeResetToDefault(object a) => ((ProcessorBase)a).ResetToDefault();

        internal static void DisposeRenderTarget(object a) => ((RenderTarget)a).Dispose();
    }
}
