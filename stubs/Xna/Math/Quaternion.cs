// Part of the XNA 3.1 stand-in (stubs/Xna): Quaternion, computed through System.Numerics.Quaternion.
using System;
using System.Globalization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        internal N.Quaternion ToNumerics() => new N.Quaternion(X, Y, Z, W);
        internal static Quaternion From(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

        public static Quaternion Identity => new Quaternion(0f, 0f, 0f, 1f);
        public static Quaternion Inverse(Quaternion quaternion) => From(N.Quaternion.Inverse(quaternion.ToNumerics()));
        public static Quaternion Multiply(Quaternion quaternion1, Quaternion quaternion2) => quaternion1 * quaternion2;
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) => From(N.Quaternion.CreateFromAxisAngle(axis.ToNumerics(), angle));
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll) => From(N.Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll));
        public static Quaternion CreateFromRotationMatrix(Matrix matrix) => From(N.Quaternion.CreateFromRotationMatrix(matrix.ToNumerics()));

        public static Quaternion operator *(Quaternion quaternion1, Quaternion quaternion2) => From(N.Quaternion.Multiply(quaternion1.ToNumerics(), quaternion2.ToNumerics()));
        public static bool operator ==(Quaternion quaternion1, Quaternion quaternion2) => quaternion1.X == quaternion2.X && quaternion1.Y == quaternion2.Y && quaternion1.Z == quaternion2.Z && quaternion1.W == quaternion2.W;
        public static bool operator !=(Quaternion quaternion1, Quaternion quaternion2) => !(quaternion1 == quaternion2);

        public bool Equals(Quaternion other) => this == other;
        public override bool Equals(object obj) => obj is Quaternion q && this == q;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 104729);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Z:{2} W:{3}}}", X, Y, Z, W);
    }
}
