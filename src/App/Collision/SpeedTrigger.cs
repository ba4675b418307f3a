/*
 * A box-shaped physics trigger that adds a fixed velocity to each entity passed to ApplyTrigger
 * and plays the "Accel1" sound through the 2D audio manager. The constructor's acceleration vector
 * goes to the base and into a field for that call.
 */
using System;

using Microsoft.Xna.Framework;

using Elder.Core;
using Elder.Core.Audio;

using HiZenlafen.Physic;

namespace App.Collision
{
    class SpeedTrigger : PhysicsTrigger, IAudioEmitter
    {
        #region Field

        private object _entity;

        private Vector3 _acceleration;

        #endregion

        #region Constructor

        /// <summary>
        /// min and max are opposite corners of the volume, acceleration the velocity added on entry.
        /// </summary>
        public SpeedTrigger(Vector3 min, Vector3 max, Vector3 acceleration, Matrix world)
            : base(min, max, acceleration, world)
        {
            _acceleration = acceleration;
        }

        #endregion

        #region Overrides

        public override void ApplyTrigger(PhysicsEntity entity)
        {
            base.ApplyTrigger(entity);

            // The boost adds to the current velocity and does not replace it, so repeated calls
            // stack: velocity (5,0,0) with acceleration (0,0,3) becomes (5,0,3).
            entity.SetVelocity(entity.GetVelocity() + _acceleration);

            GameManager.Instance.AudioManager.Play2D("Accel1");
        }

        public override TriggerType Type { get { return TriggerType.Speed; } }

        #endregion

        #region IAudioEmitter Members

        /// <summary>
        /// For audio, the trigger is placed and oriented by its world transform and reports zero
        /// velocity.
        /// </summary>
        Vector3 IAudioEmitter.SoundPosition { get { return WorldTransform.Translation; } }

        Vector3 IAudioEmitter.SoundForward { get { return WorldTransform.Forward; } }

        Vector3 IAudioEmitter.SoundUp { get { return WorldTransform.Up; } }

        Vector3 IAudioEmitter.SoundVelocity { get { return Vector3.Zero; } }

        #endregion
    }
}
