// Part of the XNA 3.1 stand-in (stubs/Xna): BoundingBox (axis-aligned).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct BoundingBox : IEquatable<BoundingBox>
    {
        public const int CornerCount = 8;
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }

        // Near face (z = Max.Z) then far face (z = Min.Z), each top-left, top-right, bottom-right, bottom-left.
        public Vector3[] GetCorners() { var c = new Vector3[CornerCount]; GetCorners(c); return c; }
        public void GetCorners(Vector3[] corners)
        {
            if (corners == null) throw new ArgumentNullException(nameof(corners));
            if (corners.Length < CornerCount) throw new ArgumentOutOfRangeException(nameof(corners));
            corners[0] = new Vector3(Min.X, Max.Y, Max.Z); corners[1] = new Vector3(Max.X, Max.Y, Max.Z);
            corners[2] = new Vector3(Max.X, Min.Y, Max.Z); corners[3] = new Vector3(Min.X, Min.Y, Max.Z);
            corners[4] = new Vector3(Min.X, Max.Y, Min.Z); corners[5] = new Vector3(Max.X, Max.Y, Min.Z);
            corners[6] = new Vector3(Max.X, Min.Y, Min.Z); corners[7] = new Vector3(Min.X, Min.Y, Min.Z);
        }

        public static BoundingBox CreateFromPoints(IEnumerable<Vector3> points)
        {
            if (points == null) throw new ArgumentNullException(nameof(points));
            bool any = false;
            Vector3 min = new Vector3(float.MaxValue), max = new Vector3(float.MinValue);
            foreach (var p in points) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); any = true; }
            if (!any) throw new ArgumentException("The collection of points is empty.", nameof(points));
            return new BoundingBox(min, max);
        }
        public static BoundingBox CreateFromSphere(BoundingSphere sphere) =>
            new BoundingBox(sphere.Center - new Vector3(sphere.Radius), sphere.Center + new Vector3(sphere.Radius));
        public static BoundingBox CreateMerged(BoundingBox original, BoundingBox additional) =>
            new BoundingBox(Vector3.Min(original.Min, additional.Min), Vector3.Max(original.Max, additional.Max));
        public static void CreateMerged(ref BoundingBox original, ref BoundingBox additional, out BoundingBox result) { result = CreateMerged(original, additional); }

        // Closest point of the box to a point.
        internal Vector3 ClosestPoint(Vector3 p) => Vector3.Clamp(p, Min, Max);

        public ContainmentType Contains(Vector3 point) =>
            point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y && point.Z >= Min.Z && point.Z <= Max.Z
                ? ContainmentType.Contains : ContainmentType.Disjoint;
        public void Contains(ref Vector3 point, out ContainmentType result) { result = Contains(point); }

        public ContainmentType Contains(BoundingBox box)
        {
            if (!Intersects(box)) return ContainmentType.Disjoint;
            return box.Min.X >= Min.X && box.Max.X <= Max.X && box.Min.Y >= Min.Y && box.Max.Y <= Max.Y && box.Min.Z >= Min.Z && box.Max.Z <= Max.Z
                ? ContainmentType.Contains : ContainmentType.Intersects;
        }
        public void Contains(ref BoundingBox box, out ContainmentType result) { result = Contains(box); }

        public ContainmentType Contains(BoundingSphere sphere)
        {
            if (!Intersects(sphere)) return ContainmentType.Disjoint;
            Vector3 c = sphere.Center; float r = sphere.Radius;
            return c.X - r >= Min.X && c.X + r <= Max.X && c.Y - r >= Min.Y && c.Y + r <= Max.Y && c.Z - r >= Min.Z && c.Z + r <= Max.Z
                ? ContainmentType.Contains : ContainmentType.Intersects;
        }
        public void Contains(ref BoundingSphere sphere, out ContainmentType result) { result = Contains(sphere); }

        public ContainmentType Contains(BoundingFrustum frustum)
        {
            if (frustum == null) throw new ArgumentNullException(nameof(frustum));
            if (!frustum.Intersects(this)) return ContainmentType.Disjoint;
            foreach (var corner in frustum.GetCorners())
                if (Contains(corner) == ContainmentType.Disjoint) return ContainmentType.Intersects;
            return ContainmentType.Contains;
        }

        public bool Intersects(BoundingBox box) =>
            Max.X >= box.Min.X && Min.X <= box.Max.X && Max.Y >= box.Min.Y && Min.Y <= box.Max.Y && Max.Z >= box.Min.Z && Min.Z <= box.Max.Z;
        public void Intersects(ref BoundingBox box, out bool result) { result = Intersects(box); }
        public bool Intersects(BoundingSphere sphere) => Vector3.DistanceSquared(ClosestPoint(sphere.Center), sphere.Center) <= sphere.Radius * sphere.Radius;
        public void Intersects(ref BoundingSphere sphere, out bool result) { result = Intersects(sphere); }
        public bool Intersects(BoundingFrustum frustum)
        {
            if (frustum == null) throw new ArgumentNullException(nameof(frustum));
            return frustum.Intersects(this);
        }
        public PlaneIntersectionType Intersects(Plane plane)
        {
            // The corner farthest along the normal (p) and the one farthest against it (n).
            Vector3 n = plane.Normal;
            var p = new Vector3(n.X >= 0f ? Max.X : Min.X, n.Y >= 0f ? Max.Y : Min.Y, n.Z >= 0f ? Max.Z : Min.Z);
            var q = new Vector3(n.X >= 0f ? Min.X : Max.X, n.Y >= 0f ? Min.Y : Max.Y, n.Z >= 0f ? Min.Z : Max.Z);
            if (Vector3.Dot(n, q) + plane.D > 0f) return PlaneIntersectionType.Front;
            if (Vector3.Dot(n, p) + plane.D < 0f) return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }
        public void Intersects(ref Plane plane, out PlaneIntersectionType result) { result = Intersects(plane); }
        public float? Intersects(Ray ray) => ray.Intersects(this);
        public void Intersects(ref Ray ray, out float? result) { result = ray.Intersects(this); }

        public static bool operator ==(BoundingBox a, BoundingBox b) => a.Min == b.Min && a.Max == b.Max;
        public static bool operator !=(BoundingBox a, BoundingBox b) => !(a == b);
        public bool Equals(BoundingBox other) => this == other;
        public override bool Equals(object obj) => obj is BoundingBox b && this == b;
        public override int GetHashCode() => Min.GetHashCode() ^ (Max.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{Min:{0} Max:{1}}}", Min, Max);
    }
}
