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

        public static bool operator ==(BoundingSphere a, BoundingSphere b) => a.Center == b.Center && a.Radius == b.Radius;
        public static bool operator !=(BoundingSphere a, BoundingSphere b) => !(a == b);
        public bool Equals(BoundingSphere other) => this == other;
        public override bool Equals(object obj) => obj is BoundingSphere s && this == s;
        public override int GetHashCode() => Center.GetHashCode() ^ Radius.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{Center:{0} Radius:{1}}}", Center, Radius);
    }
}
