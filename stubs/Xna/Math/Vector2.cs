// Part of the XNA 3.1 stand-in (stubs/Xna): Vector2.
using System;
using System.Globalization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = value; Y = value; }

        internal N.Vector2 ToNumerics() => new N.Vector2(X, Y);
        internal static Vector2 From(N.Vector2 v) => new Vector2(v.X, v.Y);

        public static Vector2 Zero => new Vector2(0f, 0f);
        public static Vector2 One => new Vector2(1f, 1f);
        public static Vector2 UnitX => new Vector2(1f, 0f);
        public static Vector2 UnitY => new Vector2(0f, 1f);

        public float Length() => (float)Math.Sqrt(X * X + Y * Y);
        public float LengthSquared() => X * X + Y * Y;
        public void Normalize() { this = Normalize(this); }

        public static float Dot(Vector2 value1, Vector2 value2) => value1.X * value2.X + value1.Y * value2.Y;
        public static float Distance(Vector2 value1, Vector2 value2) => (value1 - value2).Length();
        public static float DistanceSquared(Vector2 value1, Vector2 value2) => (value1 - value2).LengthSquared();
        public static Vector2 Normalize(Vector2 value) { float l = value.Length(); return l > 0f ? value / l : value; }
        public static Vector2 Min(Vector2 value1, Vector2 value2) => new Vector2(Math.Min(value1.X, value2.X), Math.Min(value1.Y, value2.Y));
        public static Vector2 Max(Vector2 value1, Vector2 value2) => new Vector2(Math.Max(value1.X, value2.X), Math.Max(value1.Y, value2.Y));
        public static Vector2 Clamp(Vector2 value1, Vector2 min, Vector2 max) => Min(Max(value1, min), max);
        public static Vector2 Lerp(Vector2 value1, Vector2 value2, float amount) => value1 + (value2 - value1) * amount;
        public static Vector2 Transform(Vector2 position, Matrix matrix) => From(N.Vector2.Transform(position.ToNumerics(), matrix.ToNumerics()));
        public static Vector2 TransformNormal(Vector2 normal, Matrix matrix) => From(N.Vector2.TransformNormal(normal.ToNumerics(), matrix.ToNumerics()));
        public static Vector2 Transform(Vector2 value, Quaternion rotation) => From(N.Vector2.Transform(value.ToNumerics(), rotation.ToNumerics()));

        public static Vector2 operator +(Vector2 value1, Vector2 value2) => new Vector2(value1.X + value2.X, value1.Y + value2.Y);
        public static Vector2 operator -(Vector2 value1, Vector2 value2) => new Vector2(value1.X - value2.X, value1.Y - value2.Y);
        public static Vector2 operator -(Vector2 value) => new Vector2(-value.X, -value.Y);
        public static Vector2 operator *(Vector2 value1, Vector2 value2) => new Vector2(value1.X * value2.X, value1.Y * value2.Y);
        public static Vector2 operator *(Vector2 value, float scaleFactor) => new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
        public static Vector2 operator *(float scaleFactor, Vector2 value) => new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
        public static Vector2 operator /(Vector2 value1, Vector2 value2) => new Vector2(value1.X / value2.X, value1.Y / value2.Y);
        public static Vector2 operator /(Vector2 value, float divider) => new Vector2(value.X / divider, value.Y / divider);
        public static bool operator ==(Vector2 value1, Vector2 value2) => value1.X == value2.X && value1.Y == value2.Y;
        public static bool operator !=(Vector2 value1, Vector2 value2) => !(value1 == value2);

        public bool Equals(Vector2 other) => this == other;
        public override bool Equals(object obj) => obj is Vector2 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1}}}", X, Y);
    }
}
