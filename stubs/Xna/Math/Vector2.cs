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

        public static Vector2 Zero => new Vector2(0f, 0f);
        public static Vector2 One => new Vector2(1f, 1f);

        /// <summary>
        /// Unlike XNA's Vector2, this stub has no subtraction, negation, scalar division, Length or
        /// Normalize.
        /// </summary>
        public static Vector2 operator +(Vector2 value1, Vector2 value2) => new Vector2(value1.X + value2.X, value1.Y + value2.Y);
        public static Vector2 operator *(Vector2 value1, Vector2 value2) => new Vector2(value1.X * value2.X, value1.Y * value2.Y);
        public static Vector2 operator *(Vector2 value, float scaleFactor) => new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
        public static Vector2 operator *(float scaleFactor, Vector2 value) => new Vector2(value.X * scaleFactor, value.Y * scaleFactor);
        public static Vector2 operator /(Vector2 value1, Vector2 value2) => new Vector2(value1.X / value2.X, value1.Y / value2.Y);
        public static bool operator ==(Vector2 value1, Vector2 value2) => value1.X == value2.X && value1.Y == value2.Y;
        public static bool operator !=(Vector2 value1, Vector2 value2) => !(value1 == value2);

        public bool Equals(Vector2 other) => this == other;
        public override bool Equals(object obj) => obj is Vector2 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1}}}", X, Y);
    }
}
