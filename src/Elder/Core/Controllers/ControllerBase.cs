using System;

using Microsoft.Xna.Framework;

using Elder.Core.Audio;
using Elder.Core.Input;

namespace Elder.Core.Controllers
{
    /// <summary>
    /// Provides a base class for all controllers
    /// that takes care of setting up a few convenience properties and
    /// implements a basic Enabled/Disable interface.
    /// </summary>
    public abstract class ControllerBase
        : IDisposable
    {
        /// <summary>
        /// Controllers start enabled unless the constructor that takes a flag says otherwise.
        /// </summary>
        bool enabled = true;

        /// <summary>
        /// Marked so the disposed state is not carried into a serialized copy.
        /// </summary>
        [NonSerialized]
        bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerBase" /> class.
        /// </summary>
        public ControllerBase()
        {
            // Nothing to do...
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerBase" /> class.
        /// </summary>
        public ControllerBase( Boolean enabled )
        {
            this.enabled = enabled;
        }

        /// <summary>
        /// Gets or sets whether this instance is enabled for updating or not.
        /// </summary>
        public virtual Boolean IsEnabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Gets the <see cref="AudioManager">audio manager</see> associated with
        /// the current <see cref="GameManager">game manager instance</see>,
        /// if any.
        /// </summary>
        public AudioManager AudioManager
        {
            // Reads through the game manager singleton on every access, so it follows whichever
            // instance is current.
            get { return GameManager.Instance.AudioManager; }
        }

        /// <summary>
        /// Gets the <see cref="InputManager">input manager</see> associated with
        /// the current <see cref="GameManager">game manager instance</see>,
        /// if any.
        /// </summary>
        public InputManager InputManager
        {
            get { return GameManager.Instance.InputManager; }
        }

        /// <summary>
        /// Gets the <see cref="RumbleManager">rumble manager</see> associated with
        /// the current <see cref="GameManager">game manager instance</see>,
        /// if any.
        /// </summary>
        public RumbleManager RumbleManager
        {
            get { return GameManager.Instance.RumbleManager; }
        }

        /// <summary>
        /// Gets whether this instance is disposed or not.
        /// </summary>
        public Boolean IsDisposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Implementation of the <see cref="IDisposable"/> interface.
        /// </summary>
        public void Dispose()
        {
            // Disposing runs again on a later call only if it returned false, which lets a failed
            // cleanup be retried.
            if ( !disposed )
                disposed = Disposing();

            // Called even when nothing was disposed, so the finalizer is always suppressed once
            // Dispose is called.
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Disposes this <see cref="ControllerBase"/> instance.
        /// </summary>
        /// <returns>True if the disposing was successful, false otherwise.</returns>
        protected virtual Boolean Disposing()
        {
            // Subclasses override this to free their resources and return false if cleanup did not
            // finish.
            return true;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="gameTime">The game time.</param>
        public abstract void Update( Object owner, GameTime gameTime );
    }
}
