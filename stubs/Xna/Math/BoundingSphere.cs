// Part of the XNA 3.1 stand-in (stubs/Xna): BoundingSphere.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct BoundingSphere : IEquatable<BoundingSphere>
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            if (radius < 0f) throw new ArgumentException("The radius must not be negative.", nameof(radius));
            Center = center; Radius = radius;
        }

        public static BoundingSphere CreateFromBoundingBox(BoundingBox box)
        {
            Vector3 center = (box.Min + box.Max) * 0.5f;
            return new BoundingSphere(center, Vector3.Distance(center, box.Max));
        }
        public static void CreateFromBoundingBox(ref BoundingBox box, out BoundingSphere result) { result = CreateFromBoundingBox(box); }

        // Ritter's method: a start from the two farthest-apart extreme points, then grown to take every point.
        public static BoundingSphere CreateFromPoints(IEnumerable<Vector3> points)
        {
            if (points == null) throw new ArgumentNullException(nameof(points));
            var list = new List<Vector3>(points);
            if (list.Count == 0) throw new ArgumentException("The collection of points is empty.", nameof(points));
            Vector3 minX = list[0], maxX = list[0], minY = list[0], maxY = list[0], minZ = list[0], maxZ = list[0];
            foreach (var p in list)
            {
                if (p.X < minX.X) minX = p; if (p.X > maxX.X) maxX = p;
                if (p.Y < minY.Y) minY = p; if (p.Y > maxY.Y) maxY = p;
                if (p.Z < minZ.Z) minZ = p; if (p.Z > maxZ.Z) maxZ = p;
            }
            Vector3 a = minX, b = maxX; float d = Vector3.DistanceSquared(minX, maxX);
            if (Vector3.DistanceSquared(minY, maxY) > d) { a = minY; b = maxY; d = Vector3.DistanceSquared(minY, maxY); }
            if (Vector3.DistanceSquared(minZ, maxZ) > d) { a = minZ; b = maxZ; }
            Vector3 center = (a + b) * 0.5f;
            float radius = Vector3.Distance(a, b) * 0.5f;
            foreach (var p in list)
            {
                float dist = Vector3.Distance(p, center);
                if (dist > radius)
                {
                    float newRadius = (radius + dist) * 0.5f;
                    center += (p - center) * ((newRadius - radius) / dist);
                    radius = newRadius;
                }
            }
            return new BoundingSphere(center, radius);
        }

        public static BoundingSphere CreateFromFrustum(BoundingFrustum frustum)
        {
            if (frustum == null) throw new ArgumentNullException(nameof(frustum));
            return CreateFromPoints(frustum.GetCorners());
        }

        public static BoundingSphere CreateMerged(BoundingSphere original, BoundingSphere additional)
        {
            Vector3 offset = additional.Center - original.Center;
            float dist = offset.Length();
            if (dist + additional.Radius <= original.Radius) return original;
            if (dist + original.Radius <= additional.Radius) return additional;
            float radius = (dist + original.Radius + additional.Radius) * 0.5f;
            Vector3 center = original.Center + offset * ((radius - original.Radius) / dist);
            return new BoundingSphere(center, radius);
        }
        public static void CreateMerged(ref BoundingSphere original, ref BoundingSphere additional, out BoundingSphere result) { result = CreateMerged(original, additional); }

        // Center moved by the matrix; radius scaled by the largest axis scale.
        public BoundingSphere Transform(Matrix matrix)
        {
            float sx = matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12 + matrix.M13 * matrix.M13;
            float sy = matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22 + matrix.M23 * matrix.M23;
            float sz = matrix.M31 * matrix.M31 + matrix.M32 * matrix.M32 + matrix.M33 * matrix.M33;
            float s = (float)Math.Sqrt(Math.Max(sx, Math.Max(sy, sz)));
            return new BoundingSphere(Vector3.Transform(Center, matrix), Radius * s);
        }
        public void Transform(ref Matrix matrix, out BoundingSphere result) { result = Transform(matrix); }

        public ContainmentType Contains(Vector3 point) =>
            Vector3.DistanceSquared(point, Center) <= Radius * Radius ? ContainmentType.Contains : ContainmentType.Disjoint;
        public void Contains(ref Vector3 point, out ContainmentType result) { result = Contains(point); }
        public ContainmentType Contains(BoundingBox box)
        {
            if (!box.Intersects(this)) return ContainmentType.Disjoint;
            foreach (var c in box.GetCorners())
                if (Contains(c) == ContainmentType.Disjoint) return ContainmentType.Intersects;
            return ContainmentType.Contains;
        }
        public void Contains(ref BoundingBox box, out ContainmentType result) { result = Contains(box); }
        public ContainmentType Contains(BoundingSphere sphere)
        {
            float dist = Vector3.Distance(Center, sphere.Center);
            if (dist > Radius + sphere.Radius) return ContainmentType.Disjoint;
            return dist + sphere.Radius <= Radius ? ContainmentType.Contains : ContainmentType.Intersects;
        }
        public void Contains(ref BoundingSphere sphere, out ContainmentType result) { result = Contains(sphere); }
        public ContainmentType Contains(BoundingFrustum frustum)
        {
            if (frustum == null) throw new ArgumentNullException(nameof(frustum));
            if (!frustum.Intersects(this)) return ContainmentType.Disjoint;
            foreach (var c in frustum.GetCorners())
                if (Contains(c) == ContainmentType.Disjoint) return ContainmentType.Intersects;
            return ContainmentType.Contains;
        }

        public bool Intersects(BoundingBox box) => box.Intersects(this);
        public void Intersects(ref BoundingBox box, out bool result) { result = box.Intersects(this); }
        public bool Intersects(BoundingSphere sphere)
        {
            float r = Radius + sphere.Radius;
            return Vector3.DistanceSquared(Center, sphere.Center) <= r * r;
        }
        public void Intersects(ref BoundingSphere sphere, out bool result) { result = Intersects(sphere); }
        public bool Intersects(BoundingFrustum frustum)
        {
            if (frustum == null) throw new ArgumentNullException(nameof(frustum));
            return frustum.Intersects(this);
        }
        public PlaneIntersectionType Intersects(Plane plane)
        {
            float dist = Vector3.Dot(plane.Normal, Center) + plane.D;
            if (dist > Radius) return PlaneIntersectionType.Front;
            if (dist < -Radius) return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }
        public void Intersects(ref Plane plane, out PlaneIntersectionType result) { result = Intersects(plane); }
        public float? Intersects(Ray ray) => ray.Intersects(this);
        public void Intersects(ref Ray ray, out float? result) { result = ray.Intersects(this); }

        public static bool operator ==(BoundingSphere a, BoundingSphere b) => a.Center == b.Center && a.Radius == b.Radius;
        public static bool operator !=(BoundingSphere a, BoundingSphere b) => !(a == b);
        public bool Equals(BoundingSphere other) => this == other;
        public override bool Equals(object obj) => obj is BoundingSphere s && this == s;
        public override int GetHashCode() => Center.GetHashCode() ^ Radius.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{Center:{0} Radius:{1}}}", Center, Radius);
    }
}
