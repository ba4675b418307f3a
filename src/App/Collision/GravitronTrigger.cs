/*
 * A box-shaped physics trigger that changes gravity for an entity passed to ApplyTrigger. It
 * pushes the entity's rigid body against the stored direction, moves the trigger's controller
 * along that direction and sets the owner's gravity to it, then plays a 2D sound. The same vector
 * goes to the base constructor and into a field for that call. As a sound source it reports its
 * world transform and no motion.
 */
using System;

using Microsoft.Xna.Framework;

using Elder.Core;
using Elder.Core.Audio;

using App.Security;
using HiZenlafen.Physic;
using Screens2;

namespace App.Collision
{
    class GravitronTrigger : PhysicsTrigger, IAudioEmitter
    {
        #region Field

        private object _entity;

        private Vector3 _pointTowards;

        #endregion

        #region Constructor

        /// <summary>
        /// min and max are opposite corners of the volume, pointTowards the way gravity turns to (a
        /// unit vector gives 9.81).
        /// </summary>
        public GravitronTrigger(Vector3 min, Vector3 max, Vector3 pointTowards, Matrix world)
            : base(min, max, pointTowards, world)
        {
            _pointTowards = pointTowards;
        }

        #endregion

        #region Overrides

        public override void ApplyTrigger(PhysicsEntity entity)
        {
            // The base handling runs before the casts below, and each cast throws
            // InvalidCastException if the body, controller or owner has another type. Gravity
            // scales linearly: pointTowards (0,-1,0) gives (0,-9.81,0), and a vector of length 2
            // gives twice that.
            base.ApplyTrigger(entity);

            ((RigidBody)entity.GetBody()).ApplyForce(-_pointTowards);
            ((Mover)GetController()).MoveBy(_pointTowards);
            ((Mover)Owner).ApplyGravity(_pointTowards * 9.81f);

            // The sound's name is produced by StringDecryptor at call time.
            GameManager.Instance.AudioManager.Play2D(StringDecryptor.DecryptString2(976));
        }

        public override TriggerType Type { get { return TriggerType.Gravitron; } }

        #endregion

        #region IAudioEmitter Members

        /// <summary>
        /// The trigger counts as a stationary emitter, placed and oriented by its world transform's
        /// translation, forward and up axes.
        /// </summary>
        Vector3 IAudioEmitter.SoundPosition { get { return WorldTransform.Translation; } }

        Vector3 IAudioEmitter.SoundForward { get { return WorldTransform.Forward; } }

        Vector3 IAudioEmitter.SoundUp { get { return WorldTransform.Up; } }

        Vector3 IAudioEmitter.SoundVelocity { get { return Vector3.Zero; } }

        #endregion
    }
}
