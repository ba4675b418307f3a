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
        public static Plane Normalize(Plane value)
        {
            float l = value.Normal.Length();
            return l > 0f ? new Plane(value.Normal / l, value.D / l) : value;
        }

        public static bool operator ==(Plane lhs, Plane rhs) => lhs.Normal == rhs.Normal && lhs.D == rhs.D;
        public static bool operator !=(Plane lhs, Plane rhs) => !(lhs == rhs);
        public bool Equals(Plane other) => this == other;
        public override bool Equals(object obj) => obj is Plane p && this == p;
        public override int GetHashCode() => Normal.GetHashCode() ^ D.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{Normal:{0} D:{1}}}", Normal, D);
    }
}
