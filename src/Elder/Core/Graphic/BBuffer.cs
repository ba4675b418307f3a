/*
 * Implements an HDR post-processing chain. When high dynamic range is enabled in the game
 * settings, scenes drawn between Begin and End go into a floating-point render target. End then
 * downsamples that image, measures its average luminance and adapts it over time, extracts and
 * blurs the bright parts, scales the bloom back up and blends it with the original into the back
 * buffer. Every pass goes through one private Draw, which binds up to three source textures and
 * renders a full-screen quad with the technique the caller selected on the shared effect. With HDR
 * turned off, Begin and End only check their call order, and Resolve copies the back buffer into a
 * texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using Elder.Core.Exceptions;
using Elder.Resources;

namespace Elder.Core.Graphic
{
    /// <summary>
    /// Provides support for render buffers with effects.
    /// </summary>
    public class BBuffer : IDisposable
    {
        /// <summary>
        /// Device used for every target switch, clear and draw; Draw also reads its back-buffer
        /// dimensions when a pass writes to the screen.
        /// </summary>
        private GraphicsDevice graphicsDevice = null;

        //Settings
        private bool disabled = false;
        /// <summary>
        /// True between Begin and End; Begin and End throw when they are called out of this order.
        /// </summary>
        private bool inSequence = false;
        /// <summary>
        /// Set once Resolve has copied the back buffer, so later Resolve calls return the cached
        /// texture until End clears it.
        /// </summary>
        private bool resolved = false;
        private Rectangle viewport;
        /// <summary>
        /// Scratch vector reused by Draw to pass the source and destination dimensions to the
        /// effect.
        /// </summary>
        private Vector2 size;

        // RenderTargets
        private ResolveTexture2D resolveTexture;
        /// <summary>
        /// Full-size floating-point scene target that Begin redirects rendering into; it uses the
        /// same multisample type as workDepthStencil.
        /// </summary>
        private RenderTarget2D target;
        private DepthStencilBuffer workDepthStencil;
        /// <summary>
        /// Depth buffer the device held when Begin ran; End restores it, and Disposing does not
        /// release it.
        /// </summary>
        private DepthStencilBuffer backDepthStencil;

        /// <summary>
        /// 1x1 target that receives the frame's average luminance before adaptation.
        /// </summary>
        private RenderTarget2D selectBrightSource;
        /// <summary>
        /// workHDR and workLDR are 1x1 targets holding adapted luminance; they swap after each
        /// frame, so workLDR carries the previous frame's value into the next adaptation.
        /// </summary>
        private RenderTarget2D workHDR;
        private RenderTarget2D workLDR;
        /// <summary>
        /// Square luminance reduction chain, largest first, with each side a quarter of the one
        /// before.
        /// </summary>
        private RenderTarget2D[] blurs;

        // Filter Effect and Assets.
        private Effect effect;
        /// <summary>
        /// Looked up once from the Filter effect; the Encoded variants are picked wherever encode
        /// is set.
        /// </summary>
        private EffectTechnique luminanceTechnique;
        private EffectTechnique adaptLuminanceTechnique;
        private EffectTechnique luminanceEncodedTechnique;
        private EffectTechnique blendTechnique;
        private EffectTechnique blendEncodedTechnique;
        private EffectTechnique downsampleTechnique;
        private EffectTechnique downsampleEncodedTechnique;
        private EffectTechnique averageLuminanceTechnique;
        private EffectTechnique downsampleHardwareTechnique;
        private EffectTechnique selectBrightTechnique;
        private EffectTechnique selectBrightEncodedTechnique;
        private EffectTechnique horizBlurTechnique;
        private EffectTechnique horizBlurEncodedTechnique;
        private EffectTechnique vertBlurTechnique;
        private EffectTechnique vertBlurEncodedTechnique;
        private EffectParameter bloomIntensityParameter;
        private EffectParameter bloomThresholdParameter;
        private EffectParameter blurIntensityParameter;
        private EffectParameter exposureParameter;
        private EffectParameter toneKeyParameter;
        private EffectParameter colorParameter;
        private EffectParameter depthParameter;
        private EffectParameter baseParameter;
        private EffectParameter sampleParameter;
        private EffectParameter texelSizeParameter;
        private EffectParameter elapsedTimeParameter;
        /// <summary>
        /// Loads the Filter effect from embedded resources; disposing it also drops the effect.
        /// </summary>
        private ResourceContentManager content;

        // BBuffer primitive
        public struct QuadVertex
        {
            /// <summary>
            /// Field order must match the vertex declaration built in the constructor: a 12-byte
            /// position, then texture coordinates at offset 12.
            /// </summary>
            public Vector3 Position;
            public Vector2 TexCoord;
        }

        /// <summary>
        /// Four-vertex full-screen quad, drawn as a two-triangle strip by every pass.
        /// </summary>
        private VertexBuffer vertexBuffer;
        private VertexDeclaration vertexDeclaration;

        // Configs
        private bool encode = false;
        /// <summary>
        /// Both flags are read at each pass, so changing them through the properties affects the
        /// next End.
        /// </summary>
        private bool downsampleHW = false;

        /// <summary>
        /// Excluded from serialization; Dispose sets it from the result of Disposing.
        /// </summary>
        [NonSerialized]
        private bool disposed = false;

        //Method
        /// <summary>
        /// Initialize a new instance of <see cref="BBuffer"/>
        /// </summary>
        /// <param name="graphicDevice">The GraphicDevice that BBuffer use.</param>
        public  BBuffer(GraphicsDevice graphicDevice) : this(graphicDevice, false, false)
        {
        }

        /// <summary>
        /// Initialize a new instance of <see cref="BBuffer"/>
        /// </summary>
        /// <param name="graphicDevice">The GraphicDevice that BBuffer use.</param>
        /// <param name="encode">Whether use the encoded techniques.</param>
        /// <param name="downsampleHW">Whether downsample the buffer with hardware.</param>
        public BBuffer(GraphicsDevice graphicDevice, bool encode, bool downsampleHW)
        {
            this.graphicsDevice = graphicDevice;

            // Basic Settings
            this.size = Vector2.Zero;
            // Content manager backed by embedded resources, used here only for the Filter effect.
            this.content = new ResourceContentManager(GameManager.Instance.Game.Services,
                EmbeddedResources.ResourceManagerInstance);
            this.encode = encode;
            this.downsampleHW = downsampleHW;
            this.viewport = new Rectangle(0, 0, graphicDevice.PresentationParameters.BackBufferWidth,
                graphicDevice.PresentationParameters.BackBufferHeight);

            // Check for Multisample support
            MultiSampleType multiSample = MultiSampleType.None;
            // Uses the configured multisample type only if the default adapter supports it for
            // HalfVector4 surfaces, otherwise none. The result is shared by the scene target and
            // workDepthStencil so that the two match.
            if (GraphicsAdapter.DefaultAdapter.CheckDeviceMultiSampleType(DeviceType.Hardware, SurfaceFormat.HalfVector4, false,
                GameManager.Instance.Settings.Graphic_MultiSampleType))
                multiSample = GameManager.Instance.Settings.Graphic_MultiSampleType;

            // Without HDR the back buffer is only resolved.
            if (!GameManager.Instance.Settings.Graphic_UseHighDynamicRange)
            {
                // With HDR off only the resolve texture exists. Every other field stays null,
                // Begin and End do nothing beyond their order checks, and the effect-parameter
                // setters do nothing.
                disabled = true;
                resolveTexture = new ResolveTexture2D(graphicsDevice, graphicDevice.PresentationParameters.BackBufferWidth,
                    graphicDevice.PresentationParameters.BackBufferHeight, 1,
                    graphicDevice.PresentationParameters.BackBufferFormat);
                return;
            }

            // Create Targets
            try
            {
                // Full back-buffer-size scene target in the HDR surface format; any failure here
                // or below is rethrown as a ContentException wrapping the cause.
                GameManager.Instance.RenderContext.CreateRenderTarget2D(graphicDevice.PresentationParameters.BackBufferWidth,
                graphicDevice.PresentationParameters.BackBufferHeight, 1, multiSample, 0, RenderTargetUsage.DiscardContents,
                RenderContext.HighDynamicRangeFormat, out target);
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateRenderTarget2D(typeof(RenderTarget2D).FullName), e);
            }

            try
            {
                // selectBrightSource, workHDR and workLDR are all 1x1 Single-format targets
                // holding one luminance value each.
                GameManager.Instance.RenderContext.CreateRenderTarget2D(1,
                1, 1, MultiSampleType.None, 0, RenderTargetUsage.DiscardContents,
                SurfaceFormat.Single, out selectBrightSource);
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateRenderTarget2D(typeof(RenderTarget2D).FullName), e);
            }

            try
            {
                GameManager.Instance.RenderContext.CreateRenderTarget2D(1,
                1, 1, MultiSampleType.None, 0, RenderTargetUsage.DiscardContents,
                SurfaceFormat.Single, out workHDR);
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateRenderTarget2D(typeof(RenderTarget2D).FullName), e);
            }
            try
            {
                GameManager.Instance.RenderContext.CreateRenderTarget2D(1, 1, 1,
                MultiSampleType.None, 0, RenderTargetUsage.DiscardContents,
                SurfaceFormat.Single, out workLDR);

                // Clears workLDR to white so the first frame's adaptation starts from a defined
                // previous luminance instead of arbitrary contents.
                graphicsDevice.SetRenderTarget(0, workLDR);
                graphicsDevice.Clear(Color.White);
                graphicsDevice.SetRenderTarget(0, null);
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateRenderTarget2D(typeof(RenderTarget2D).FullName), e);
            }

            try
            {
                //Find the smaller of our backbuffer height or width.
                float minBlurDimension = MathHelper.Min(
                    graphicDevice.PresentationParameters.BackBufferWidth / 16,
                    graphicDevice.PresentationParameters.BackBufferHeight / 16);

                //Calculate the number of downsamples required to step from
                //backbuffer size down to blur size.
                int blurCount = 1;
                // Example for 1280x720: minBlurDimension is min(80, 45) = 45, and startDimension
                // grows from 16 to 64 with blurCount 2. For 1920x1080, min(120, 67) = 67 gives 256
                // with blurCount 3.
                int startDimension = 16;

                while (startDimension < minBlurDimension)
                {
                    startDimension *= 4;
                    blurCount++;
                }

                // startDimension is now 16 times a power of four, the first such value not below
                // minBlurDimension.
                blurs = new RenderTarget2D[blurCount];

                //Loop through and create each blur target, largest first.
                int blurSize = startDimension / 4;
                // Starting at startDimension / 4 and dividing by four per entry, the last target
                // is always 4x4. For example, 1280x720 gives 16x16 and 4x4, and 1920x1080 gives
                // 64, 16 and 4.
                for (int index = 0; index < blurs.Length; ++index)
                {
                    GameManager.Instance.RenderContext.CreateRenderTarget2D(blurSize, blurSize, 1, MultiSampleType.None, 0,
                        RenderTargetUsage.DiscardContents, SurfaceFormat.Single, out blurs[index]);

                    //Get next blur size.
                    blurSize /= 4;
                }
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateRenderTarget2D(typeof(RenderTarget2D).FullName), e);
            }

            //Create the Bloom effect and cache all techniques and parameters
            try
            {
                // Techniques and parameters are fetched once here and reused by every pass instead
                // of being looked up per draw.
                effect = content.Load<Effect>("Content/Filter");

                horizBlurTechnique = effect.Techniques["HorizBlur"];
                horizBlurEncodedTechnique = effect.Techniques["HorizBlurEncoded"];
                vertBlurTechnique = effect.Techniques["VertBlur"];
                vertBlurEncodedTechnique = effect.Techniques["VertBlurEncoded"];
                downsampleTechnique = effect.Techniques["Downsample"];
                downsampleEncodedTechnique = effect.Techniques["DownsampleEncoded"];
                averageLuminanceTechnique = effect.Techniques["AverageLuminance"];
                downsampleHardwareTechnique = effect.Techniques["DownsampleHardware"];
                luminanceTechnique = effect.Techniques["Luminance"];
                adaptLuminanceTechnique = effect.Techniques["AdaptLuminance"];
                luminanceEncodedTechnique = effect.Techniques["LuminanceEncoded"];
                selectBrightTechnique = effect.Techniques["SelectBright"];
                selectBrightEncodedTechnique = effect.Techniques["SelectBrightEncoded"];
                blendTechnique = effect.Techniques["Blend"];
                blendEncodedTechnique = effect.Techniques["BlendEncoded"];

                bloomIntensityParameter = effect.Parameters["BloomIntensity"];
                texelSizeParameter = effect.Parameters["TexelSize"];
                exposureParameter = effect.Parameters["Exposure"];
                toneKeyParameter = effect.Parameters["ToneKey"];
                blurIntensityParameter = effect.Parameters["BlurIntensity"];

                colorParameter = effect.Parameters["Color"];
                baseParameter = effect.Parameters["Base"];
                depthParameter = effect.Parameters["Depth"];
                sampleParameter = effect.Parameters["Sample"];

                bloomThresholdParameter = effect.Parameters["BloomThreshold"];
                elapsedTimeParameter = effect.Parameters["ElapsedTime"];

                // Initial tuning values, pushed straight into the effect through the write-only
                // properties.
                this.ToneKey = 12.0f;
                this.BloomThreshold = 0.85f;
                this.Exposure = 512.0f;
                this.BloomIntensity = 1.0f;
                this.BlurIntensity = 2.5f;
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateEffect(typeof(Effect).FullName), e);
            }

            // Create vertex declaration
            try
            {
                // Describes QuadVertex: a Vector3 position at byte 0 and a Vector2 texture
                // coordinate at byte 12, after three 4-byte floats, giving a 20-byte stride.
                VertexElement[] vertexElements = new VertexElement[2];
                vertexElements[0].Offset = 0;
                vertexElements[0].Stream = 0;

                vertexElements[0].UsageIndex = 0;
                vertexElements[0].VertexElementUsage = VertexElementUsage.Position;

                vertexElements[0].VertexElementFormat = VertexElementFormat.Vector3;

                vertexElements[0].VertexElementMethod = VertexElementMethod.Default;

                vertexElements[1].Offset = 12;
                vertexElements[1].Stream = 0;

                vertexElements[1].UsageIndex = 0;
                vertexElements[1].VertexElementUsage = VertexElementUsage.TextureCoordinate;

                vertexElements[1].VertexElementFormat = VertexElementFormat.Vector2;

                vertexElements[1].VertexElementMethod = VertexElementMethod.Default;

                vertexDeclaration = new VertexDeclaration(graphicsDevice, vertexElements);
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateVertexDeclaration(typeof(VertexDeclaration).FullName), e);
            }

            // Create vertex buffer
            try
            {
                // Sized as the stride times four vertices, which is 80 bytes.
                vertexBuffer = new VertexBuffer(graphicsDevice,
                    typeof(QuadVertex), vertexDeclaration.GetVertexStrideSize(0) * 4, BufferUsage.None);

                QuadVertex[] vertices = new QuadVertex[4];

                //Setup posistions
                vertices[0].Position = new Vector3(1, 1, 1);
                // Corners sit at the clip-space extremes with z = 1, in an order where the strip
                // triangles 0-1-2 and 1-2-3 cover the whole screen.
                vertices[1].Position = new Vector3(1, -1, 1);
                vertices[2].Position = new Vector3(-1, 1, 1);
                vertices[3].Position = new Vector3(-1, -1, 1);

                //Setup tex coords.
                vertices[0].TexCoord = new Vector2(1, 0);
                // V runs opposite to clip-space Y: the top edge (y = 1) maps to v = 0, so each
                // source texture lands upright.
                vertices[1].TexCoord = new Vector2(1, 1);
                vertices[2].TexCoord = new Vector2(0, 0);
                vertices[3].TexCoord = new Vector2(0, 1);

                vertexBuffer.SetData<QuadVertex>(vertices);
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateVertexBuffer(typeof(VertexBuffer).FullName), e);
            }

            // Create just one depth-stencil buffer
            try
            {
                // Single depth buffer matching the scene target's size and multisample type; Begin
                // puts it on the device.
                GameManager.Instance.RenderContext.CreateDepthStencilBuffer(graphicDevice.PresentationParameters.BackBufferWidth,
                graphicDevice.PresentationParameters.BackBufferHeight, multiSample, 0, RenderContext.DepthStencilFormat,
                out workDepthStencil);
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateDepthStencilBuffer(typeof(DepthStencilBuffer).FullName), e);
            }
        }

        /// <summary>
        /// These write-only setters forward to the effect. Each one skips a null parameter, which
        /// is the case when HDR is disabled and the effect was never loaded.
        /// </summary>
        public float BloomThreshold
        {
            set
            {
                if (bloomThresholdParameter != null) bloomThresholdParameter.SetValue(value);
            }
        }

        public float BlurIntensity
        {
            set
            {
                if (blurIntensityParameter != null) blurIntensityParameter.SetValue(value);
            }
        }

        public float BloomIntensity
        {
            set
            {
                if (bloomIntensityParameter != null) bloomIntensityParameter.SetValue(value);
            }
        }

        public float Exposure
        {
            set
            {
                if (exposureParameter != null) exposureParameter.SetValue(value);
            }
        }

        /// <summary>
        /// False after End until Resolve is next called.
        /// </summary>
        public bool IsResolved
        {
            get
            {
                return resolved;
            }
        }

        public float ToneKey
        {
            set
            {
                if (toneKeyParameter != null) toneKeyParameter.SetValue(value);
            }
        }

        /// <summary>
        /// Selects the Encoded variants of the luminance, select-bright, blur, downsample and blend
        /// passes; the downsample steps inside CalculateLuminance always use the plain technique.
        /// </summary>
        public bool UseEncode
        {
            get
            {
                return encode;
            }
            set
            {
                this.encode = value;
            }
        }

        /// <summary>
        /// When set, the 1/16 scene reduction runs as three halvings through DownsampleHardware
        /// instead of two quarter steps.
        /// </summary>
        public bool UseHardwareDownsample
        {
            get
            {
                return downsampleHW;
            }
            set
            {
                this.downsampleHW = value;
            }
        }

        /// <summary>
        /// Wraps a single source in an array so it is bound to Base by the array overload.
        /// </summary>
        private void Draw(RenderTarget2D source, RenderTarget2D dest)
        {
            RenderTarget2D[] sources = new RenderTarget2D[1];
            sources[0] = source;
            Draw(sources, dest);
        }

        /// <summary>
        /// Core pass: renders the quad into dest, or into the back buffer when dest is null, with
        /// whatever technique the caller set. It depends on the vertex declaration and vertex
        /// buffer bound first by the elapsed-time Draw.
        /// </summary>
        private void Draw(RenderTarget2D[] sources, RenderTarget2D dest)
        {
            //Set the destination render target.
            graphicsDevice.SetRenderTarget(0, dest);
            // Clears before drawing, so each pass fully replaces its destination.
            graphicsDevice.Clear(Color.Black);

            //Choose parameter depend on index.
            for (int index = 0; index < sources.Length; ++index)
            {
                // Sources bind by position: index 0 to Base, 1 to Depth and 2 to Sample. A fourth
                // source throws a RenderException.
                if (index == 0)
                    baseParameter.SetValue(sources[index].GetTexture());
                else if (index == 1)
                    depthParameter.SetValue(sources[index].GetTexture());
                else if (index == 2)
                    sampleParameter.SetValue(sources[index].GetTexture());
                else
                    throw new RenderException(ErrorCodes.Render_FailedBBufferAssign("dest"));
            }

            // The Color parameter receives the first source's width and height, for example (80,
            // 45) for the 1/16 target of a 1280x720 scene.
            size.X = sources[0].Width;
            size.Y = sources[0].Height;
            colorParameter.SetValue(size);

            // TexelSize receives the destination dimensions, falling back to the back-buffer size
            // when drawing to the screen.
            if (dest != null)
            {
                size.X = dest.Width;
                size.Y = dest.Height;
            }
            else
            {
                size.X = graphicsDevice.PresentationParameters.BackBufferWidth;
                size.Y = graphicsDevice.PresentationParameters.BackBufferHeight;
            }
            texelSizeParameter.SetValue(size);

            //Fire the shader.
            effect.Begin(SaveStateMode.None);
            effect.CurrentTechnique.Passes[0].Begin();
            // Two primitives from the four-vertex strip make up the quad.
            graphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        /// <summary>
        /// Begins rendering to this BBuffer and sets any internally required state.
        /// </summary>
        public void Begin()
        {
            // A second Begin before End throws.
            if (inSequence) throw new RenderException(ErrorCodes.Render_FailedBBufferSequenceBegin());

            // The flag is set before the disabled check so the Begin/End order is enforced even
            // without HDR.
            inSequence = true;
            if (disabled) return;

            // Saves the device's depth buffer for End, then routes drawing into the scene target
            // with its matching depth buffer.
            backDepthStencil = graphicsDevice.DepthStencilBuffer;
            graphicsDevice.SetRenderTarget(0, target);
            graphicsDevice.DepthStencilBuffer = workDepthStencil;
        }

        /// <summary>
        /// Finishes rendering and resets state.
        /// </summary>
        public void End()
        {
            // End without a matching Begin throws.
            if (!inSequence) throw new RenderException(ErrorCodes.Render_FailedBBufferSequenceEnd());
            inSequence = false;
            // Invalidates any earlier resolve, because new content is about to reach the back
            // buffer.
            resolved = false;
            if (disabled) return;

            //Reset the device.
            graphicsDevice.SetRenderTarget(0, null);
            // Gives the device back its own depth buffer before the HDR chain draws to the screen.
            graphicsDevice.DepthStencilBuffer = backDepthStencil;

            // Runs the full HDR chain from the scene target into the back buffer, with the frame's
            // elapsed game time driving luminance adaptation.
            Draw(target, null, (float)GameManager.Instance.Time.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// Resolves the render target and prepares to pass it to an effect.
        /// </summary>
        /// <returns></returns>
        public ResolveTexture2D Resolve()
        {
            // Copies the back buffer only once between Ends; repeated calls return the same
            // texture.
            if (!resolved)
            {
                graphicsDevice.ResolveBackBuffer(resolveTexture);
                resolved = true;
            }

            return resolveTexture;
        }

        /// <summary>
        /// Swaps the references of two render targets.
        /// </summary>
        /// <param name="tex1">The first texture to be referenced.</param>
        /// <param name="tex2">The second texture to be referenced.</param>
        private void SwitchTargets(ref RenderTarget2D tex1, ref RenderTarget2D tex2)
        {
            // Swaps through ref, so the caller's fields themselves exchange targets.
            RenderTarget2D temp = tex1;
            tex1 = tex2;
            tex2 = temp;
        }

        /// <summary>
        /// Blurs the source horizontally and then vertically into the destination.
        /// </summary>
        private void Blur(RenderTarget2D source, RenderTarget2D dest)
        {
            // The intermediate copies the source's size, format and multisample settings, so the
            // blur keeps the source's resolution.
            RenderContext.CachedRenderTarget2D intermediateContent =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(source.Width,
                        source.Height, source.Format, source.MultiSampleType, source.MultiSampleQuality);

            // Horizontal pass into the intermediate, then a vertical pass from it into dest.
            effect.CurrentTechnique = (encode ? horizBlurEncodedTechnique : horizBlurTechnique);
            Draw(source, intermediateContent.Instance);
            effect.CurrentTechnique = (encode ? vertBlurEncodedTechnique : vertBlurTechnique);
            Draw(intermediateContent.Instance, dest);
            // Clears Locked on the intermediate only after the vertical pass has read it.
            intermediateContent.Locked = false;
        }

        /// <summary>
        /// Downsamples the source in two steps of a quarter each.
        /// </summary>
        private void Downsample(RenderTarget2D source, RenderTarget2D dest)
        {
            // Two passes with the same technique: source to a quarter-size intermediate, then into
            // dest. For a 1280x720 source that is 320x180, then the 80x45 dest.
            RenderContext.CachedRenderTarget2D intermediateContent =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(source.Width / 4,
                        source.Height / 4, source.Format);

            effect.CurrentTechnique = (encode ? downsampleEncodedTechnique : downsampleTechnique);
            Draw(source, intermediateContent.Instance);
            Draw(intermediateContent.Instance, dest);
            intermediateContent.Locked = false;
        }

        /// <summary>
        /// Downsamples the source in steps of a half each with hardware filtering.
        /// </summary>
        private void DownsampleHardware(RenderTarget2D source, RenderTarget2D dest)
        {
            // Halves three times, then draws into dest. For 1280x720 that is 640x360, 320x180 and
            // 160x90, then the 80x45 dest. Every step uses downsampleHardwareTechnique, whatever
            // encode says.
            RenderContext.CachedRenderTarget2D half =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(source.Width / 2,
                        source.Height / 2, source.Format);

            effect.CurrentTechnique = downsampleHardwareTechnique;
            Draw(source, half.Instance);

            RenderContext.CachedRenderTarget2D quarter =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(half.Instance.Width / 2,
                        half.Instance.Height / 2, source.Format);
            Draw(half.Instance, quarter.Instance);
            // Each intermediate is released right after the next level has been drawn from it.
            half.Locked = false;

            RenderContext.CachedRenderTarget2D eighth =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(quarter.Instance.Width / 2,
                        quarter.Instance.Height / 2, source.Format);
            Draw(quarter.Instance, eighth.Instance);
            quarter.Locked = false;

            Draw(eighth.Instance, dest);
            eighth.Locked = false;
        }

        /// <summary>
        /// Measures the luminance of the source and adapts it over time.
        /// </summary>
        /// <param name="source">The downsampled scene.</param>
        /// <param name="elapsedTime">The elapsed time in seconds.</param>
        private void CalculateLuminance(RenderTarget2D source, float elapsedTime)
        {
            // Converts the downsampled scene to luminance in the largest blur target.
            effect.CurrentTechnique = (encode ? luminanceEncodedTechnique : luminanceTechnique);
            Draw(source, blurs[0]);

            // Reduces through the blur chain with the plain downsample technique, for example from
            // 16x16 down to 4x4.
            effect.CurrentTechnique = downsampleTechnique;
            for (int index = 1; index < blurs.Length; ++index)
                Draw(blurs[index - 1], blurs[index]);

            effect.CurrentTechnique = averageLuminanceTechnique;
            // Averages the final 4x4 level into the 1x1 selectBrightSource.
            Draw(blurs[blurs.Length - 1], selectBrightSource);

            // Adaptation reads this frame's average as Base and the previous adapted value from
            // workLDR as Depth, together with the elapsed time, and writes the result to workHDR.
            elapsedTimeParameter.SetValue(elapsedTime);
            effect.CurrentTechnique = adaptLuminanceTechnique;
            RenderTarget2D[] luminances = new RenderTarget2D[2];
            luminances[0] = selectBrightSource;
            luminances[1] = workLDR;
            Draw(luminances, workHDR);
        }

        /// <summary>
        /// Renders the enhanced content into rendertargets.
        /// </summary>
        /// <param name="source">The rendertarget to be enhanced.</param>
        /// <param name="dest">The rendertarget that will hold the enhanced content.</param>
        /// <param name="elapsedTime">The elapsed time in seconds.</param>
        private void Draw(RenderTarget2D source, RenderTarget2D dest, float elapsedTime)
        {
            // Binds the quad once for the whole chain, since the inner Draw only issues
            // DrawPrimitives.
            graphicsDevice.VertexDeclaration = vertexDeclaration;
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, vertexDeclaration.GetVertexStrideSize(0));
            // The HDR render state stays on for the whole chain and is switched off at the end.
            GameManager.Instance.RenderContext.SetRenderState(RenderStates.HDR, true);

            // Downsample the scene to a sixteenth.
            RenderContext.CachedRenderTarget2D downsampled =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(source.Width / 16,
                        source.Height / 16, source.Format);
            // The current downsampleHW flag picks the 1/16 reduction path for this frame.
            if (downsampleHW)
                DownsampleHardware(source, downsampled.Instance);
            else
                Downsample(source, downsampled.Instance);

            // Leaves this frame's adapted luminance in workHDR.
            CalculateLuminance(downsampled.Instance, elapsedTime);

            // Select the bright parts with the adapted luminance.
            RenderContext.CachedRenderTarget2D bright =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(downsampled.Instance.Width,
                        downsampled.Instance.Height, source.Format);
            // Selects bright parts from the downsampled scene (Base) using the adapted luminance
            // in workHDR (Depth).
            effect.CurrentTechnique = (encode ? selectBrightEncodedTechnique : selectBrightTechnique);
            RenderTarget2D[] brightSources = new RenderTarget2D[2];
            brightSources[0] = downsampled.Instance;
            brightSources[1] = workHDR;
            Draw(brightSources, bright.Instance);

            // The blur output is in Color format at the downsampled size.
            RenderContext.CachedRenderTarget2D blurred =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(downsampled.Instance.Width,
                        downsampled.Instance.Height, SurfaceFormat.Color);
            Blur(bright.Instance, blurred.Instance);
            // bright is released once blurred; downsampled stays locked until the chain ends.
            bright.Locked = false;

            // Scale the bloom back up.
            RenderContext.CachedRenderTarget2D eighth =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(source.Width / 8,
                        source.Height / 8, SurfaceFormat.Color);
            // Scales up through 1/8, 1/4 and 1/2 of the source size with the hardware downsample
            // technique. For a 1280x720 scene that is 80x45 to 160x90, 320x180 and 640x360.
            effect.CurrentTechnique = downsampleHardwareTechnique;
            Draw(blurred.Instance, eighth.Instance);
            blurred.Locked = false;

            RenderContext.CachedRenderTarget2D quarter =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(source.Width / 4,
                        source.Height / 4, SurfaceFormat.Color);
            Draw(eighth.Instance, quarter.Instance);
            eighth.Locked = false;

            RenderContext.CachedRenderTarget2D half =
                    GameManager.Instance.RenderContext.PopRenderTarget2D(source.Width / 2,
                        source.Height / 2, SurfaceFormat.Color);
            Draw(quarter.Instance, half.Instance);
            quarter.Locked = false;

            //Combine the tone-mapped bloom image with out original input.
            RenderTarget2D[] temp = new RenderTarget2D[3];
            // Blend gets the full scene as Base, the adapted luminance as Depth and the half-size
            // bloom as Sample.
            temp[0] = source;
            temp[1] = workHDR;
            temp[2] = half.Instance;

            effect.CurrentTechnique = (encode ? blendEncodedTechnique : blendTechnique);
            Draw(temp, dest);

            // After blending, swaps the luminance targets so next frame's adaptation reads this
            // result from workLDR and overwrites the older value in workHDR.
            SwitchTargets(ref workHDR, ref workLDR);
            half.Locked = false;
            downsampled.Locked = false;
            GameManager.Instance.RenderContext.SetRenderState(RenderStates.HDR, false);
        }

        /// <summary>
        /// Disposes of this BBuffer.
        /// </summary>
        public void Dispose()
        {
            // Disposing runs only while the instance is not yet disposed; its return value sets
            // the flag.
            if (!disposed)
            {
                disposed = this.Disposing();
            }
            // Finalization is suppressed on every call, including repeated ones.
            GC.SuppressFinalize(this);
        }

        public bool IsDisposed
        {
            get
            {
                return disposed;
            }
        }

        /// <summary>
        /// Releases the resolve texture, the render targets, private depth buffer, quad buffers and
        /// the content manager with its effect, and nulls them so a second pass skips them.
        /// </summary>
        protected virtual bool Disposing()
        {
            // Releases only targets and buffers this class created; intermediates popped from the
            // render context and the saved device depth buffer are left alone.
            if (resolveTexture != null)
            {
                resolveTexture.Dispose();
                resolveTexture = null;
            }
            if (target != null)
            {
                target.Dispose();
                target = null;
            }
            if (workDepthStencil != null)
            {
                workDepthStencil.Dispose();
                workDepthStencil = null;
            }
            if (selectBrightSource != null)
            {
                selectBrightSource.Dispose();
                selectBrightSource = null;
            }
            if (workHDR != null)
            {
                workHDR.Dispose();
                workHDR = null;
            }
            if (workLDR != null)
            {
                workLDR.Dispose();
                workLDR = null;
            }
            if (blurs != null)
            {
                // Each blur target in the chain is released before the array reference is dropped.
                foreach (RenderTarget2D blur in blurs)
                    blur.Dispose();
                blurs = null;
            }
            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                vertexBuffer = null;
            }
            if (vertexDeclaration != null)
            {
                vertexDeclaration.Dispose();
                vertexDeclaration = null;
            }
            if (content != null)
            {
                // Unloading the content manager releases the effect it loaded.
                content.Dispose();
                content = null;
                effect = null;
            }

            // Always returns true, so a single Dispose call marks the instance disposed.
            return true;
        }
    }
}
