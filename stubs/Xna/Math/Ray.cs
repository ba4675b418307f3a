// Part of the XNA 3.1 stand-in (stubs/Xna): Ray. Intersects returns the distance along Direction (in units of its length), or null.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Ray, this stub has no constructor taking a position and a direction, so callers
    /// set both fields, and Intersects accepts only a BoundingBox.
    /// </summary>
    [Serializable]
    public struct Ray : IEquatable<Ray>
    {
        public Vector3 Position;
        public Vector3 Direction;

        public float? Intersects(BoundingBox box)
        {
            float tNear = 0f, tFar = float.MaxValue; // a ray starting inside the box hits at 0
            if (!Slab(Position.X, Direction.X, box.Min.X, box.Max.X, ref tNear, ref tFar)) return null;
            if (!Slab(Position.Y, Direction.Y, box.Min.Y, box.Max.Y, ref tNear, ref tFar)) return null;
            if (!Slab(Position.Z, Direction.Z, box.Min.Z, box.Max.Z, ref tNear, ref tFar)) return null;
            return tNear;
        }
        private static bool Slab(float p, float d, float min, float max, ref float tNear, ref float tFar)
        {
            if (Math.Abs(d) < 1e-6f) return p >= min && p <= max;
            float t1 = (min - p) / d, t2 = (max - p) / d;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            if (t1 > tNear) tNear = t1;
            if (t2 < tFar) tFar = t2;
            return tNear <= tFar;
        }

        public static bool operator ==(Ray a, Ray b) => a.Position == b.Position && a.Direction == b.Direction;
        public static bool operator !=(Ray a, Ray b) => !(a == b);
        public bool Equals(Ray other) => this == other;
        public override bool Equals(object obj) => obj is Ray r && this == r;
        public override int GetHashCode() => Position.GetHashCode() ^ (Direction.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{Position:{0} Direction:{1}}}", Position, Direction);
    }
}
