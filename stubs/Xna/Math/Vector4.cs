// Part of the XNA 3.1 stand-in (stubs/Xna): Vector4.
using System;
using System.Globalization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector2 value, float z, float w) { X = value.X; Y = value.Y; Z = z; W = w; }
        public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }
        public Vector4(float value) { X = value; Y = value; Z = value; W = value; }

        internal N.Vector4 ToNumerics() => new N.Vector4(X, Y, Z, W);
        internal static Vector4 From(N.Vector4 v) => new Vector4(v.X, v.Y, v.Z, v.W);

        public static Vector4 Zero => new Vector4(0f);
        public static Vector4 One => new Vector4(1f);
        public static Vector4 UnitX => new Vector4(1f, 0f, 0f, 0f);
        public static Vector4 UnitY => new Vector4(0f, 1f, 0f, 0f);
        public static Vector4 UnitZ => new Vector4(0f, 0f, 1f, 0f);
        public static Vector4 UnitW => new Vector4(0f, 0f, 0f, 1f);

        public float Length() => (float)Math.Sqrt(LengthSquared());
        public float LengthSquared() => X * X + Y * Y + Z * Z + W * W;
        public void Normalize() { this = Normalize(this); }

        public static float Dot(Vector4 vector1, Vector4 vector2) => vector1.X * vector2.X + vector1.Y * vector2.Y + vector1.Z * vector2.Z + vector1.W * vector2.W;
        public static Vector4 Normalize(Vector4 vector) { float l = vector.Length(); return l > 0f ? vector / l : vector; }
        public static Vector4 Lerp(Vector4 value1, Vector4 value2, float amount) => value1 + (value2 - value1) * amount;
        public static Vector4 Min(Vector4 value1, Vector4 value2) => From(N.Vector4.Min(value1.ToNumerics(), value2.ToNumerics()));
        public static Vector4 Max(Vector4 value1, Vector4 value2) => From(N.Vector4.Max(value1.ToNumerics(), value2.ToNumerics()));
        public static Vector4 Transform(Vector4 vector, Matrix matrix) => From(N.Vector4.Transform(vector.ToNumerics(), matrix.ToNumerics()));
        public static Vector4 Transform(Vector3 position, Matrix matrix) => From(N.Vector4.Transform(position.ToNumerics(), matrix.ToNumerics()));

        public static Vector4 operator +(Vector4 value1, Vector4 value2) => new Vector4(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z, value1.W + value2.W);
        public static Vector4 operator -(Vector4 value1, Vector4 value2) => new Vector4(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z, value1.W - value2.W);
        public static Vector4 operator -(Vector4 value) => new Vector4(-value.X, -value.Y, -value.Z, -value.W);
        public static Vector4 operator *(Vector4 value1, Vector4 value2) => new Vector4(value1.X * value2.X, value1.Y * value2.Y, value1.Z * value2.Z, value1.W * value2.W);
        public static Vector4 operator *(Vector4 value, float scaleFactor) => new Vector4(value.X * scaleFactor, value.Y * scaleFactor, value.Z * scaleFactor, value.W * scaleFactor);
        public static Vector4 operator *(float scaleFactor, Vector4 value) => value * scaleFactor;
        public static Vector4 operator /(Vector4 value, float divider) => value * (1f / divider);
        public static bool operator ==(Vector4 value1, Vector4 value2) => value1.X == value2.X && value1.Y == value2.Y && value1.Z == value2.Z && value1.W == value2.W;
        public static bool operator !=(Vector4 value1, Vector4 value2) => !(value1 == value2);

        public bool Equals(Vector4 other) => this == other;
        public override bool Equals(object obj) => obj is Vector4 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 104729);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Z:{2} W:{3}}}", X, Y, Z, W);
    }
}
