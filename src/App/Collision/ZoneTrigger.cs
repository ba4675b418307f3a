using System;

using Microsoft.Xna.Framework;

using HiZenlafen.Physic;

namespace App.Collision
{
    /// <summary>
    /// The play area of a level: a box volume the ball must stay in.
    /// </summary>
    class ZoneTrigger : TriggerEntity
    {
        #region Constructor

        /// <summary>
        /// min and max are opposite corners of the volume.
        /// </summary>
        public ZoneTrigger(Vector3 min, Vector3 max, Matrix world)
            : base(world, min, max)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// TriggerType has no zone member; the zone is a box.
        /// </summary>
        public override TriggerType Type { get { return TriggerType.Box; } }

        #endregion
    }
}
