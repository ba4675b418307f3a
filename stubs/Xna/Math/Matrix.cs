// Part of the XNA 3.1 stand-in (stubs/Xna): Matrix (row vectors, right-handed), computed through System.Numerics.Matrix4x4.
using System;
using System.Globalization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        internal N.Matrix4x4 ToNumerics() => new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        internal static Matrix From(N.Matrix4x4 m) => new Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                                                              m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);

        public static Matrix Identity => new Matrix(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f);

        public Vector3 Translation { get => new Vector3(M41, M42, M43); set { M41 = value.X; M42 = value.Y; M43 = value.Z; } }
        public Vector3 Up { get => new Vector3(M21, M22, M23); set { M21 = value.X; M22 = value.Y; M23 = value.Z; } }
        public Vector3 Backward { get => new Vector3(M31, M32, M33); set { M31 = value.X; M32 = value.Y; M33 = value.Z; } }
        public Vector3 Forward { get => -Backward; set => Backward = -value; }

        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            bool ok = N.Matrix4x4.Decompose(ToNumerics(), out var s, out var r, out var t);
            scale = Vector3.From(s); rotation = Quaternion.From(r); translation = Vector3.From(t);
            return ok;
        }

        public static Matrix CreateTranslation(Vector3 position) => From(N.Matrix4x4.CreateTranslation(position.ToNumerics()));
        public static void CreateTranslation(ref Vector3 position, out Matrix result) { result = CreateTranslation(position); }
        public static Matrix CreateScale(float xScale, float yScale, float zScale) => From(N.Matrix4x4.CreateScale(xScale, yScale, zScale));
        public static Matrix CreateScale(Vector3 scales) => From(N.Matrix4x4.CreateScale(scales.ToNumerics()));
        public static void CreateScale(ref Vector3 scales, out Matrix result) { result = CreateScale(scales); }
        public static Matrix CreateFromQuaternion(Quaternion quaternion) => From(N.Matrix4x4.CreateFromQuaternion(quaternion.ToNumerics()));
        public static void CreateFromQuaternion(ref Quaternion quaternion, out Matrix result) { result = CreateFromQuaternion(quaternion); }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
            => From(N.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUpVector.ToNumerics()));
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
            => From(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));

        public static Matrix operator *(Matrix matrix1, Matrix matrix2) => From(matrix1.ToNumerics() * matrix2.ToNumerics());
        public static bool operator ==(Matrix matrix1, Matrix matrix2) => matrix1.ToNumerics() == matrix2.ToNumerics();
        public static bool operator !=(Matrix matrix1, Matrix matrix2) => !(matrix1 == matrix2);

        public bool Equals(Matrix other) => this == other;
        public override bool Equals(object obj) => obj is Matrix m && this == m;
        public override int GetHashCode() => ToNumerics().GetHashCode();
        public override string ToString() => string.Format(CultureInfo.CurrentCulture,
            "{{ {{M11:{0} M12:{1} M13:{2} M14:{3}}} {{M21:{4} M22:{5} M23:{6} M24:{7}}} {{M31:{8} M32:{9} M33:{10} M34:{11}}} {{M41:{12} M42:{13} M43:{14} M44:{15}}} }}",
            M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
    }
}
