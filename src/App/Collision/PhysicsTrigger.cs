using System;

using Microsoft.Xna.Framework;

using HiZenlafen.Physic;

namespace App.Collision
{
    /// <summary>
    /// A trigger that acts on the physics entity entering it, through the entity's body and the
    /// controller that moves it.
    /// </summary>
    abstract class PhysicsTrigger : TriggerEntity
    {
        #region Field

        private object _owner;

        #endregion

        #region Constructor

        /// <summary>
        /// min and max are opposite corners of the volume, value the vector the trigger applies.
        /// </summary>
        protected PhysicsTrigger(Vector3 min, Vector3 max, Vector3 value, Matrix world)
            : base(world, min, max, value)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The controller of the entity the trigger acts on, set by ApplyTrigger.
        /// </summary>
        public object Owner { get { return _owner; } }

        public Matrix WorldTransform { get { return GetMatrix(); } }

        #endregion

        #region Methods

        public object GetController()
        {
            return _owner;
        }

        /// <summary>
        /// Called when the entity enters the trigger; the overrides act on it after this.
        /// </summary>
        public virtual void ApplyTrigger(PhysicsEntity entity)
        {
            _owner = entity.Controller;
        }

        #endregion
    }
}
