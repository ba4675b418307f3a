using System;

using Microsoft.Xna.Framework;

using HiZenlafen.Physic;

namespace App.Collision
{
    /// <summary>
    /// A time gate: a box volume that counts when passed in its rank along the track.
    /// </summary>
    class Pickup : TriggerEntity
    {
        #region Field

        private int _rank;

        #endregion

        #region Constructor

        /// <summary>
        /// min and max are opposite corners of the volume, direction the way it is passed in its
        /// own frame; rank is its place in the order of the gates, from 0.
        /// </summary>
        public Pickup(Vector3 min, Vector3 max, Vector3 direction, Matrix world, int rank)
            : base(world, min, max, direction)
        {
            _rank = rank;
        }

        #endregion

        #region Methods

        public int GetRank()
        {
            return _rank;
        }

        #endregion

        #region Overrides

        public override TriggerType Type { get { return TriggerType.TimeGate; } }

        #endregion
    }
}
