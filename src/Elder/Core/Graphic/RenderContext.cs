using System.Collections.Generic;
using Elder.Core.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Graphic
{
    /// <summary>
    /// The graphics device and the drawing state shared by the engine.
    /// </summary>
    public class RenderContext
    {
        private GraphicsDeviceManager graphicsDeviceManager;
        private SpriteBatch spriteBatch;
        private BBuffer bbuffer;
        private readonly List<CachedRenderTarget2D> renderTargets = new List<CachedRenderTarget2D>();
        private readonly List<CachedDepthStencilBuffer> depthStencilBuffers = new List<CachedDepthStencilBuffer>();

        /// <summary>
        /// The surface format of the high dynamic range scene target.
        /// </summary>
        public static readonly SurfaceFormat HighDynamicRangeFormat = SurfaceFormat.HalfVector4;

        /// <summary>
        /// The format of the depth-stencil buffers the engine creates.
        /// </summary>
        public static readonly DepthFormat DepthStencilFormat = DepthFormat.Depth24Stencil8;

        public RenderContext(GraphicsDeviceManager graphicsDeviceManager)
        {
            this.graphicsDeviceManager = graphicsDeviceManager;
        }

        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return graphicsDeviceManager; }
        }

        public GraphicsDevice GraphicDevice
        {
            get { return graphicsDeviceManager.GraphicsDevice; }
        }

        public Viewport Viewport
        {
            get { return GraphicDevice.Viewport; }
        }

        /// <summary>
        /// The shared sprite batch; it exists between LoadContent and UnloadContent.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// Width of the screen the GUI is laid out for.
        /// </summary>
        public int ScreenWidthBase
        {
            get { return 1280; }
        }

        /// <summary>
        /// Height of the screen the GUI is laid out for.
        /// </summary>
        public int ScreenHeightBase
        {
            get { return 720; }
        }

        /// <summary>
        /// Scales the base screen size to the back buffer.
        /// </summary>
        public Matrix ScreenScale
        {
            get
            {
                PresentationParameters pp = GraphicDevice.PresentationParameters;
                return Matrix.CreateScale((float)pp.BackBufferWidth / ScreenWidthBase, (float)pp.BackBufferHeight / ScreenHeightBase, 1f);
            }
        }

        /// <summary>
        /// Turns a render state preset on or off. It sets nothing on the device.
        /// </summary>
        public void SetRenderState(RenderStates state, bool enable)
        {
        }

        /// <summary>
        /// Clears the bound target, colour and depth.
        /// </summary>
        public void Clear()
        {
            GraphicDevice.Clear(Color.Black);
        }

        /// <summary>
        /// The camera the scene is seen through.
        /// </summary>
        public CameraEntity Camera { get; set; }

        /// <summary>
        /// The camera's view matrix.
        /// </summary>
        public Matrix View
        {
            get { return Camera.View; }
        }

        /// <summary>
        /// The camera's projection matrix.
        /// </summary>
        public Matrix Projection
        {
            get { return Camera.Projection; }
        }

        /// <summary>
        /// The sky of the scene being drawn.
        /// </summary>
        public Sky Sky { get; set; }

        /// <summary>
        /// The texture the scene reflects (the sky's).
        /// </summary>
        public Texture EnvironmentMap { get; set; }

        public Color AmbientColor { get; set; }

        public Color FogColor { get; set; }

        public float FogDensity { get; set; }

        /// <summary>
        /// Scales the lights' intensity.
        /// </summary>
        public float LightScale { get; set; } = 1f;

        /// <summary>
        /// The near and far view depth of the last depth pass.
        /// </summary>
        public Vector2 DepthClip { get; set; }

        /// <summary>
        /// The frame's back buffer; it exists between LoadContent and UnloadContent.
        /// </summary>
        public BBuffer BBuffer
        {
            get { return bbuffer; }
        }

        public void CreateRenderTarget2D(int width, int height, int numberLevels, MultiSampleType multiSampleType, int multiSampleQuality,
            RenderTargetUsage usage, SurfaceFormat format, out RenderTarget2D target)
        {
            target = new RenderTarget2D(GraphicDevice, width, height, numberLevels, format, multiSampleType, multiSampleQuality, usage);
        }

        public void CreateDepthStencilBuffer(int width, int height, MultiSampleType multiSampleType, int multiSampleQuality,
            DepthFormat format, out DepthStencilBuffer buffer)
        {
            buffer = new DepthStencilBuffer(GraphicDevice, width, height, format, multiSampleType, multiSampleQuality);
        }

        public CachedRenderTarget2D PopRenderTarget2D(int width, int height, SurfaceFormat format)
        {
            return PopRenderTarget2D(width, height, format, MultiSampleType.None, 0);
        }

        /// <summary>
        /// A pooled render target of that kind, locked for the caller, who hands it back by
        /// clearing Locked.
        /// </summary>
        public CachedRenderTarget2D PopRenderTarget2D(int width, int height, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
        {
            CachedRenderTarget2D cached = renderTargets.Find(x => !x.Locked && x.Instance.Width == width && x.Instance.Height == height
                && x.Instance.Format == format && x.Instance.MultiSampleType == multiSampleType && x.Instance.MultiSampleQuality == multiSampleQuality);
            if (cached == null)
            {
                RenderTarget2D target;
                CreateRenderTarget2D(width, height, 1, multiSampleType, multiSampleQuality, RenderTargetUsage.DiscardContents, format, out target);
                cached = new CachedRenderTarget2D(target);
                renderTargets.Add(cached);
            }
            cached.Locked = true;
            return cached;
        }

        /// <summary>
        /// A pooled depth-stencil buffer of that kind, locked like PopRenderTarget2D's targets.
        /// </summary>
        public CachedDepthStencilBuffer PopDepthStencilBuffer(int width, int height, DepthFormat format)
        {
            CachedDepthStencilBuffer cached = depthStencilBuffers.Find(x => !x.Locked && x.Instance.Width == width && x.Instance.Height == height && x.Instance.Format == format);
            if (cached == null)
            {
                DepthStencilBuffer buffer;
                CreateDepthStencilBuffer(width, height, MultiSampleType.None, 0, format, out buffer);
                cached = new CachedDepthStencilBuffer(buffer);
                depthStencilBuffers.Add(cached);
            }
            cached.Locked = true;
            return cached;
        }

        public void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicDevice);
            bbuffer = new BBuffer(GraphicDevice);
        }

        public void UnloadContent()
        {
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
            if (bbuffer != null)
            {
                bbuffer.Dispose();
                bbuffer = null;
            }
            foreach (CachedRenderTarget2D x in renderTargets)
                x.Instance.Dispose();
            renderTargets.Clear();
            foreach (CachedDepthStencilBuffer x in depthStencilBuffers)
                x.Instance.Dispose();
            depthStencilBuffers.Clear();
        }

        /// <summary>
        /// A render target of the pool.
        /// </summary>
        public class CachedRenderTarget2D
        {
            public CachedRenderTarget2D(RenderTarget2D instance)
            {
                Instance = instance;
            }

            public RenderTarget2D Instance { get; private set; }

            /// <summary>
            /// True while a caller uses it.
            /// </summary>
            public bool Locked { get; set; }
        }

        /// <summary>
        /// A depth-stencil buffer of the pool.
        /// </summary>
        public class CachedDepthStencilBuffer
        {
            public CachedDepthStencilBuffer(DepthStencilBuffer instance)
            {
                Instance = instance;
            }

            public DepthStencilBuffer Instance { get; private set; }

            public bool Locked { get; set; }
        }
    }
}
