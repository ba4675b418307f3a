using System;
using System.Collections.Generic;
using Elder.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.PostProcessor
{
    /// <summary>
    /// Runs a chain of <see cref="ProcessorBase"/>s over what is drawn between Begin and End.
    /// </summary>
    public class PostProcessorManager : IDisposable
    {
        private List<ProcessorBase> processors = new List<ProcessorBase>();
        private ResourceContentManager contentManager;
        private RenderTarget2D[] targets = new RenderTarget2D[2];

        /// <summary>
        /// The processors, applied in order.
        /// </summary>
        public List<ProcessorBase> Processors
        {
            get { return processors; }
        }

        /// <summary>
        /// Makes the render targets and loads the processors; without processors there is
        /// nothing to capture, so nothing is made.
        /// </summary>
        public void LoadContent()
        {
            if (processors.Count == 0)
                return;

            GraphicsDevice device = GameManager.Instance.RenderContext.GraphicDevice;
            int width = device.PresentationParameters.BackBufferWidth;
            int height = device.PresentationParameters.BackBufferHeight;

            contentManager = new ResourceContentManager(GameManager.Instance.Game.Services, EmbeddedResources.ResourceManagerInstance);
            for (int i = 0; i < targets.Length; i++)
                targets[i] = new RenderTarget2D(device, width, height, 1, device.PresentationParameters.BackBufferFormat);
            for (int i = 0; i < processors.Count; i++)
                processors[i].LoadContent(width, height, contentManager);
        }

        public void UnloadContent()
        {
            for (int i = 0; i < processors.Count; i++)
                processors[i].UnloadContent();
            for (int i = 0; i < targets.Length; i++)
            {
                if (targets[i] != null)
                    targets[i].Dispose();
                targets[i] = null;
            }
            if (contentManager != null)
            {
                contentManager.Unload();
                contentManager.Dispose();
                contentManager = null;
            }
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < processors.Count; i++)
                processors[i].Update(gameTime);
        }

        /// <summary>
        /// Starts capturing the drawing, when there are processors.
        /// </summary>
        public void Begin()
        {
            if (processors.Count > 0)
                GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, targets[0]);
        }

        /// <summary>
        /// Applies the processors one after another; the last one draws to the screen.
        /// </summary>
        public void End()
        {
            if (processors.Count == 0)
                return;

            GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, null);
            Texture2D texture = targets[0].GetTexture();
            for (int i = 0; i < processors.Count; i++)
            {
                RenderTarget2D target = i == processors.Count - 1 ? null : targets[(i + 1) % 2];
                processors[i].Draw(texture, target);
                if (target != null)
                    texture = target.GetTexture();
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < processors.Count; i++)
                processors[i].Dispose();
            processors.Clear();
        }
    }
}
