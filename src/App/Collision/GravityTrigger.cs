using System;

using Microsoft.Xna.Framework;

using Elder.Core;

using HiZenlafen.Physic;
using Screens2;

namespace App.Collision
{
    /// <summary>
    /// Same push, move and gravity sequence as the gravitron trigger, without a sound.
    /// </summary>
    class GravityTrigger : PhysicsTrigger
    {
        #region Field

        private Vector3 _direction;

        #endregion

        #region Constructor

        /// <summary>
        /// min and max are opposite corners of the volume, direction the way gravity turns to (a unit
        /// vector gives 9.81).
        /// </summary>
        public GravityTrigger(Vector3 min, Vector3 max, Vector3 direction, Matrix world)
            : base(min, max, direction, world)
        {
            _direction = direction;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The force opposes _direction while the move and gravity follow it. A unit _direction
        /// gives a gravity vector of length 9.81.
        /// </summary>
        public override void ApplyTrigger(PhysicsEntity entity)
        {
            base.ApplyTrigger(entity);

            ((RigidBody)entity.GetBody()).ApplyForce(-_direction);
            ((Mover)GetController()).MoveBy(_direction);
            ((Mover)Owner).ApplyGravity(_direction * 9.81f);
        }

        public override TriggerType Type
        {
            get { return TriggerType.Gravity; }
        }

        #endregion
    }
}
