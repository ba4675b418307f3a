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
        /// Turns a render state preset on or off. The stand-in's device has no render states, so
        /// there is nothing to set.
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

        public void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicDevice);
        }

        public void UnloadContent()
        {
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
        }
    }
}
