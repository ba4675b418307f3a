using System;

using Microsoft.Xna.Framework;

using HiZenlafen.Physic;

namespace App.Collision
{
    /// <summary>
    /// The finish of a level: a box volume that ends the run once every gate is passed.
    /// </summary>
    class FinishTrigger : TriggerEntity
    {
        #region Constructor

        /// <summary>
        /// min and max are opposite corners of the volume, direction the way it is passed in its
        /// own frame.
        /// </summary>
        public FinishTrigger(Vector3 min, Vector3 max, Vector3 direction, Matrix world)
            : base(world, min, max, direction)
        {
        }

        #endregion

        #region Overrides

        public override TriggerType Type { get { return TriggerType.Finish; } }

        #endregion
    }
}
