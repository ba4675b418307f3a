/*
 * Keeps a fixed-size ring of recent 3D points and returns their mean each time a point is added.
 * The ring starts filled with Vector3.Zero, so until every slot has been written once, the empty
 * slots pull the mean toward the origin. Dispose drops the storage, and AddPoint must not be
 * called afterwards.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Geometry
{
    internal class PointBuffer : IDisposable
    {
        public const int DefaultCapacity = 10;
        private List<Vector3> points;
        private int nextIndex;
        [NonSerialized]
        private bool disposed;

        public PointBuffer () : this (DefaultCapacity) {
        }

        /// <summary>
        /// The capacity must be at least one. With zero, the first AddPoint indexes an empty list
        /// and throws.
        /// </summary>
        public PointBuffer (int capacity)
        {
            this.points = new List<Vector3> (capacity);
            for (int i = 0; i < capacity; i++) {
                this.points.Add (Vector3.Zero);
            }
        }

        public Vector3 AddPoint (Vector3 point)
        {
            int index = this.nextIndex;
            this.nextIndex = index + 1;
            this.points [index] = point;
            if (this.nextIndex == this.points.Count)
                this.nextIndex = 0;

            // With a capacity of 10, a first point of (10,0,0) gives a mean of (1,0,0), because
            // nine zero slots are still summed.
            Vector3 sum = Vector3.Zero;
            for (int i = 0; i < this.points.Count; ++i) {
                sum += this.points [i];
            }
            return sum / this.points.Count;
        }

        public bool IsDisposed ()
        {
            return this.disposed;
        }

        public void Dispose ()
        {
            if (!this.disposed)
                this.disposed = this.Disposing ();
            GC.SuppressFinalize (this);
        }

        protected virtual bool Disposing ()
        {
            this.points = null;
            return true;
        }
    }
}
