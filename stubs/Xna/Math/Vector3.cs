// Part of the XNA 3.1 stand-in (stubs/Xna): Vector3.
using System;
using System.Globalization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = value; Y = value; Z = value; }

        internal N.Vector3 ToNumerics() => new N.Vector3(X, Y, Z);
        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public static Vector3 Zero => new Vector3(0f);
        public static Vector3 One => new Vector3(1f);
        public static Vector3 UnitX => new Vector3(1f, 0f, 0f);
        public static Vector3 UnitY => new Vector3(0f, 1f, 0f);
        public static Vector3 UnitZ => new Vector3(0f, 0f, 1f);
        public static Vector3 Forward => new Vector3(0f, 0f, -1f);
        public static Vector3 Up => new Vector3(0f, 1f, 0f);
        public static Vector3 Right => new Vector3(1f, 0f, 0f);

        public float Length() => (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        public float LengthSquared() => X * X + Y * Y + Z * Z;
        public static Vector3 Multiply(Vector3 value1, Vector3 value2) => value1 * value2;
        public static Vector3 Divide(Vector3 value1, Vector3 value2) => value1 / value2;
        public static float Dot(Vector3 vector1, Vector3 vector2) => vector1.X * vector2.X + vector1.Y * vector2.Y + vector1.Z * vector2.Z;
        public static Vector3 Cross(Vector3 vector1, Vector3 vector2) => new Vector3(
            vector1.Y * vector2.Z - vector1.Z * vector2.Y,
            vector1.Z * vector2.X - vector1.X * vector2.Z,
            vector1.X * vector2.Y - vector1.Y * vector2.X);
        public static float Distance(Vector3 value1, Vector3 value2) => (value1 - value2).Length();
        public static float DistanceSquared(Vector3 value1, Vector3 value2) => (value1 - value2).LengthSquared();
        /// <summary>
        /// A zero vector comes back unchanged in this stub, whereas XNA's Normalize divides by the
        /// zero length and gives NaN components.
        /// </summary>
        public static Vector3 Normalize(Vector3 value) { float l = value.Length(); return l > 0f ? value / l : value; }
        public static void Normalize(ref Vector3 value, out Vector3 result) { result = Normalize(value); }
        public static Vector3 Min(Vector3 value1, Vector3 value2) => new Vector3(Math.Min(value1.X, value2.X), Math.Min(value1.Y, value2.Y), Math.Min(value1.Z, value2.Z));
        public static Vector3 Max(Vector3 value1, Vector3 value2) => new Vector3(Math.Max(value1.X, value2.X), Math.Max(value1.Y, value2.Y), Math.Max(value1.Z, value2.Z));
        /// <summary>
        /// Where a component of min is greater than the same component of max, this stub returns
        /// max's component, while XNA's Clamp applies min last and returns min's.
        /// </summary>
        public static Vector3 Clamp(Vector3 value1, Vector3 min, Vector3 max) => Min(Max(value1, min), max);

        public static Vector3 Transform(Vector3 position, Matrix matrix) => From(N.Vector3.Transform(position.ToNumerics(), matrix.ToNumerics()));
        public static void Transform(ref Vector3 position, ref Matrix matrix, out Vector3 result) { result = Transform(position, matrix); }
        public static Vector3 Transform(Vector3 value, Quaternion rotation) => From(N.Vector3.Transform(value.ToNumerics(), rotation.ToNumerics()));
        public static void Transform(ref Vector3 value, ref Quaternion rotation, out Vector3 result) { result = Transform(value, rotation); }
        public static void Transform(Vector3[] sourceArray, ref Matrix matrix, Vector3[] destinationArray)
        {
            if (sourceArray == null) throw new ArgumentNullException(nameof(sourceArray));
            Transform(sourceArray, 0, ref matrix, destinationArray, 0, sourceArray.Length);
        }
        public static void Transform(Vector3[] sourceArray, int sourceIndex, ref Matrix matrix, Vector3[] destinationArray, int destinationIndex, int length)
        {
            if (sourceArray == null) throw new ArgumentNullException(nameof(sourceArray));
            if (destinationArray == null) throw new ArgumentNullException(nameof(destinationArray));
            if (sourceIndex < 0 || length < 0 || sourceIndex + length > sourceArray.Length) throw new ArgumentOutOfRangeException(nameof(sourceIndex));
            if (destinationIndex < 0 || destinationIndex + length > destinationArray.Length) throw new ArgumentOutOfRangeException(nameof(destinationIndex));
            var m = matrix.ToNumerics();
            var tmp = new N.Vector3[length]; // source and destination may overlap
            for (int i = 0; i < length; i++) tmp[i] = N.Vector3.Transform(sourceArray[sourceIndex + i].ToNumerics(), m);
            for (int i = 0; i < length; i++) destinationArray[destinationIndex + i] = From(tmp[i]);
        }
        public static Vector3 TransformNormal(Vector3 normal, Matrix matrix) => From(N.Vector3.TransformNormal(normal.ToNumerics(), matrix.ToNumerics()));

        public static Vector3 operator +(Vector3 value1, Vector3 value2) => new Vector3(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
        public static Vector3 operator -(Vector3 value1, Vector3 value2) => new Vector3(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
        public static Vector3 operator -(Vector3 value) => new Vector3(-value.X, -value.Y, -value.Z);
        public static Vector3 operator *(Vector3 value1, Vector3 value2) => new Vector3(value1.X * value2.X, value1.Y * value2.Y, value1.Z * value2.Z);
        public static Vector3 operator *(Vector3 value, float scaleFactor) => new Vector3(value.X * scaleFactor, value.Y * scaleFactor, value.Z * scaleFactor);
        public static Vector3 operator *(float scaleFactor, Vector3 value) => value * scaleFactor;
        public static Vector3 operator /(Vector3 value1, Vector3 value2) => new Vector3(value1.X / value2.X, value1.Y / value2.Y, value1.Z / value2.Z);
        public static Vector3 operator /(Vector3 value, float divider) { float f = 1f / divider; return value * f; }
        public static bool operator ==(Vector3 value1, Vector3 value2) => value1.X == value2.X && value1.Y == value2.Y && value1.Z == value2.Z;
        public static bool operator !=(Vector3 value1, Vector3 value2) => !(value1 == value2);

        public bool Equals(Vector3 other) => this == other;
        public override bool Equals(object obj) => obj is Vector3 v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Z:{2}}}", X, Y, Z);
    }
}
