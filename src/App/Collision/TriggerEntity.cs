using System;

using Microsoft.Xna.Framework;

using HiZenlafen.Physic;

namespace App.Collision
{
    /// <summary>
    /// Base of the level triggers: a box volume between its first two values, in the frame of its
    /// world matrix. The values are kept as given, so a level file can write them back.
    /// </summary>
    abstract class TriggerEntity
    {
        #region Field

        private Vector3[] _values;

        private Matrix _world;

        private BoundingBox _volume;

        #endregion

        #region Constructor

        /// <summary>
        /// values[0] and values[1] are two opposite corners of the volume; the others belong to
        /// the trigger type.
        /// </summary>
        protected TriggerEntity(Matrix world, params Vector3[] values)
        {
            _values = values;
            _world = world;
            _volume = new BoundingBox(Vector3.Min(values[0], values[1]), Vector3.Max(values[0], values[1]));
        }

        #endregion

        #region Properties

        public abstract TriggerType Type { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The values the constructor took, in its order.
        /// </summary>
        public Vector3[] GetValues()
        {
            return _values;
        }

        /// <summary>
        /// The centre of the volume in world space.
        /// </summary>
        public Vector3 GetPosition()
        {
            return Vector3.Transform((_volume.Min + _volume.Max) * 0.5f, _world);
        }

        public Matrix GetMatrix()
        {
            return _world;
        }

        /// <summary>
        /// True when the sphere (world space) touches the volume; a radius of 0 tests a point.
        /// </summary>
        public bool Intersects(BoundingSphere sphere)
        {
            // The world matrix is scale, rotation and translation, so its rows are orthogonal axes:
            // the local coordinates are the projections onto them.
            Vector3 offset = sphere.Center - _world.Translation;
            Vector3 right = new Vector3(_world.M11, _world.M12, _world.M13);
            Vector3 up = _world.Up;
            Vector3 backward = _world.Backward;
            Vector3 local = new Vector3(Vector3.Dot(offset, right) / right.LengthSquared(), Vector3.Dot(offset, up) / up.LengthSquared(),
                Vector3.Dot(offset, backward) / backward.LengthSquared());
            Vector3 closest = Vector3.Clamp(local, _volume.Min, _volume.Max);
            return Vector3.Distance(Vector3.Transform(closest, _world), sphere.Center) <= sphere.Radius;
        }

        #endregion
    }
}
