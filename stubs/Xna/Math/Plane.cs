// Part of the XNA 3.1 stand-in (stubs/Xna): Plane (Normal·p + D = 0; positive side is "Front").
using System;
using System.Globalization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Plane : IEquatable<Plane>
    {
        public Vector3 Normal;
        public float D;

        public Plane(float a, float b, float c, float d) { Normal = new Vector3(a, b, c); D = d; }
        public Plane(Vector3 normal, float d) { Normal = normal; D = d; }
        public Plane(Vector4 value) { Normal = new Vector3(value.X, value.Y, value.Z); D = value.W; }
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            var p = N.Plane.CreateFromVertices(point1.ToNumerics(), point2.ToNumerics(), point3.ToNumerics());
            Normal = Vector3.From(p.Normal); D = p.D;
        }

        public void Normalize() { this = Normalize(this); }
        public static Plane Normalize(Plane value)
        {
            float l = value.Normal.Length();
            return l > 0f ? new Plane(value.Normal / l, value.D / l) : value;
        }
        public static Plane Transform(Plane plane, Matrix matrix) // matrix moves points; the plane follows them
        {
            var p = N.Plane.Transform(new N.Plane(plane.Normal.ToNumerics(), plane.D), matrix.ToNumerics());
            return new Plane(Vector3.From(p.Normal), p.D);
        }

        public float Dot(Vector4 value) => Normal.X * value.X + Normal.Y * value.Y + Normal.Z * value.Z + D * value.W;
        public float DotCoordinate(Vector3 value) => Vector3.Dot(Normal, value) + D;
        public void DotCoordinate(ref Vector3 value, out float result) { result = DotCoordinate(value); }
        public float DotNormal(Vector3 value) => Vector3.Dot(Normal, value);

        public PlaneIntersectionType Intersects(BoundingBox box) => box.Intersects(this);
        public void Intersects(ref BoundingBox box, out PlaneIntersectionType result) { result = box.Intersects(this); }
        public PlaneIntersectionType Intersects(BoundingSphere sphere) => sphere.Intersects(this);
        public void Intersects(ref BoundingSphere sphere, out PlaneIntersectionType result) { result = sphere.Intersects(this); }
        public PlaneIntersectionType Intersects(BoundingFrustum frustum) => frustum.Intersects(this);

        public static bool operator ==(Plane lhs, Plane rhs) => lhs.Normal == rhs.Normal && lhs.D == rhs.D;
        public static bool operator !=(Plane lhs, Plane rhs) => !(lhs == rhs);
        public bool Equals(Plane other) => this == other;
        public override bool Equals(object obj) => obj is Plane p && this == p;
        public override int GetHashCode() => Normal.GetHashCode() ^ D.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{Normal:{0} D:{1}}}", Normal, D);
    }
}
