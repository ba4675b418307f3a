using System;

using Microsoft.Xna.Framework;

using HiZenlafen.Physic;

namespace App.Collision
{
    /// <summary>
    /// The start of a level: a box volume the ball starts in; the clock runs once it leaves.
    /// </summary>
    class StartTrigger : TriggerEntity
    {
        #region Constructor

        /// <summary>
        /// min and max are opposite corners of the volume, direction the way it is passed in its
        /// own frame.
        /// </summary>
        public StartTrigger(Vector3 min, Vector3 max, Vector3 direction, Matrix world)
            : base(world, min, max, direction)
        {
        }

        #endregion

        #region Overrides

        public override TriggerType Type { get { return TriggerType.Start; } }

        #endregion
    }
}
