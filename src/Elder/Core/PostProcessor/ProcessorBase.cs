using Elder.Core.Exceptions;
using Elder.Core.Graphic;
using Elder.Core.PostProcessor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Elder.Core.PostProcessor
{
    /// <summary>
    /// Base for all PostProcessor's <see cref="ProcessorBase"/>s
    /// Inherits IDisposable
    /// </summary>
    public abstract class ProcessorBase : IDisposable
    {
        /// <summary>
        /// Null until a subclass loads it in LoadContent and again after UnloadContent; the indexer
        /// and Draw dereference it without a check.
        /// </summary>
        protected Effect effect;
        protected Dictionary<string, object> defaultParameters;
        protected static Rectangle _fullscreenRect;

        public ProcessorBase()
        {
            // Empty here, so a subclass whose ResetToDefault reads entries must add them before
            // calling it, or the lookup throws KeyNotFoundException.
            defaultParameters = new Dictionary<string, object>();
        }

        #region Properties
        /// <summary>
        /// Parameter lookup on the loaded effect; a name the effect lacks yields null rather than
        /// throwing.
        /// </summary>
        protected EffectParameter this[string name]
        {
            get { return effect.Parameters[name]; }
        }

        /// <summary>
        /// The loaded effect's parameters.
        /// </summary>
        protected EffectParameterCollection Parameters
        {
            get { return effect.Parameters; }
        }
        #endregion

        #region Protected Static Methods
        /// <summary>
        /// Draws a texture by applying the given pass of an effect's current technique
        /// </summary>
        protected static void Draw(Texture2D texture, Effect effect, int pass)
        {
            // Update image dimensions
            effect.Parameters["TexDim"].SetValue(new Vector2(GameManager.Instance.RenderContext.Viewport.Width, GameManager.Instance.RenderContext.Viewport.Height));

            // SpriteBatch.Begin comes before effect.Begin so the pass set up below is applied to
            // the sprite drawn in between.
            GameManager.Instance.RenderContext.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            effect.Begin(SaveStateMode.None);
            effect.CurrentTechnique.Passes[pass].Begin();

            // Stretches the texture over the whole viewport, so input of any size fills the
            // current target.
            GameManager.Instance.RenderContext.SpriteBatch.Draw(texture, new Rectangle(0, 0, GameManager.Instance.RenderContext.Viewport.Width, GameManager.Instance.RenderContext.Viewport.Height), Color.White);

            // SpriteBatch.End flushes the deferred sprite while the pass is still active; ending
            // the pass first would draw it without the effect.
            GameManager.Instance.RenderContext.SpriteBatch.End();
            effect.CurrentTechnique.Passes[pass].End();
            effect.End();
        }
    
        #endregion

        #region Public Methods
        /// <summary>
        /// Applies effect to given texture and stores the result in given render target.
        /// </summary>
        /// <param name="texture">Input texture</param>
        /// <param name="target">A RenderTarget2D that the processor should store its result in</param>
        public virtual void Draw(Texture2D texture, RenderTarget2D target)
        {
            // A null target binds the back buffer, so the result goes straight to the screen.
            GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, target);
            // Clears whatever target was just bound, the back buffer included.
            GameManager.Instance.RenderContext.Clear();

            Draw(texture, effect, 0);

            // Only a real render target needs unbinding so its contents can be read afterwards;
            // the back buffer stays bound.
            if (target == null)
                return;

            GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, null);

            return;
        }

        /// <summary>
        /// Unloads effect object
        /// </summary>
        public virtual void UnloadContent()
        {
            if (effect == null)
                return;

            // Setting the field to null makes a second call, from Dispose or elsewhere, a no-op.
            effect.Dispose();
            effect = null;
        }
        #endregion

        #region Other inherited methods

        public virtual void Update(GameTime gameTime)
        {
        }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Creating subclasses of PostProcess, this is the method where you load your effect file and get references to its parameters
        /// </summary>
        /// <param name="width">Width to set the initial size of the render targets.
        /// <para>It might be wise to always use viewport size to keep it at the same size as your scene.</para></param>
        /// <param name="height">Height to set the initial size of the render targets.
        /// <para>It might be wise to always use viewport size to keep it at the same size as your scene.</para></param>
        /// <param name="contentManager">A ContentManager object to load effect object from</param>
        public abstract void LoadContent(int width, int height, ResourceContentManager contentManager);

        /// <summary>
        /// Resets this instance's properties to their default values. Your images won't be looking as intended if these default values aren't set properly.
        /// </summary>
        public abstract void ResetToDefault();
        #endregion
      
        #region IDisposable Methods
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                // The flag is set only when Disposing reports success, so a false return lets a
                // later Dispose try again.
                IsDisposed = Disposing();
            }
            GC.SuppressFinalize(this);
        }

        protected virtual bool Disposing()
        {
            this.UnloadContent();

            return true;
        }
        #endregion
    }
}
