using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Elder.Core.Controllers
{
    /// <summary>
    /// Provides an interface for adding controllers that can update an object automatically.
    /// </summary>
    public class Controllable
    {
        private List<ControllerBase> controllers;

        public Controllable()
        {
            controllers = new List<ControllerBase>();
        }

        #region Properties
        /// <summary>
        /// Indicates the number of controllers assigned.
        /// </summary>
        public int ControllerCount { get { return controllers.Count; } }
        /// <summary>
        /// Indicates whether any controllers are assigned.
        /// </summary>
        public bool HasControllers { get { return (ControllerCount != 0); } }
        #endregion
        #region Controller Methods

        /// <summary>
        /// Adds the specified controller to the object.
        /// </summary>
        /// <returns>Whether the operation was successful.</returns>
        public bool AddController(ControllerBase controller)
        {
            // A controller is held at most once, so adding it again returns false and it is never
            // updated twice per frame.
            if (controllers.Contains(controller))
                return false;
            controllers.Add(controller);
            return true;
        }
        /// <summary>
        /// Removes the specified controller from the object.
        /// </summary>
        /// <returns>Whether the operation was successful..</returns>
        public bool RemoveController(ControllerBase controller)
        {
            // Returns false when the controller was never added, so callers can tell a missing
            // controller from a removed one.
            if (!controllers.Contains(controller))
                return false;
            controllers.Remove(controller);
            return true;
        }
        /// <summary>
        /// Gets the controller at the specified index.
        /// </summary>
        public ControllerBase GetController(int index)
        {
            // Valid indices run from 0 to ControllerCount - 1. With no controllers, every index
            // throws.
            if ((index < 0) || (index >= ControllerCount))
                throw new ArgumentOutOfRangeException();
            return controllers[index];
        }
        /// <summary>
        /// Removes all controllers from the object.
        /// </summary>
        public void RemoveControllers()
        {
            controllers.Clear();
        }

        /// <summary>
        /// Updates all the object's controllers.
        /// </summary>
        protected internal void UpdateControllers(object owner, GameTime gameTime)
        {
            // Count is read on every pass, so a controller added during an update is also run in
            // the same pass. A removal during an update shifts later controllers down and can skip
            // one.
            for (int i = 0; i < controllers.Count; i++)
            {
                // Disabled controllers stay in the list but are skipped until they are enabled
                // again.
                if (controllers[i].IsEnabled)
                {
                    controllers[i].Update(owner, gameTime);
                }
            }
        }
        #endregion
    }
}
