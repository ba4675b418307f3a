using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Helper
{
    public static class MathUtils
    {
        private static readonly Random randomizer = new Random();

        /// <summary>
        /// Shared random number generator.
        /// </summary>
        public static Random Randomizer
        {
            get { return randomizer; }
        }

        /// <summary>
        /// Linear interpolation from a (t = 0) to b (t = 1).
        /// </summary>
        public static float Interpolate(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// Linear interpolation of every channel from a (t = 0) to b (t = 1).
        /// </summary>
        public static Color Interpolate(Color a, Color b, float t)
        {
            return new Color(
                (byte)Interpolate(a.R, b.R, t),
                (byte)Interpolate(a.G, b.G, t),
                (byte)Interpolate(a.B, b.B, t),
                (byte)Interpolate(a.A, b.A, t));
        }

        /// <summary>
        /// The axis-aligned box that encloses the box's eight corners moved by the matrix.
        /// </summary>
        public static BoundingBox Transform(ref BoundingBox box, ref Matrix matrix)
        {
            Vector3[] corners = box.GetCorners();
            Vector3.Transform(corners, ref matrix, corners);
            return BoundingBox.CreateFromPoints(corners);
        }

        /// <summary>
        /// The nearest and farthest view depth (distance along the view direction) of the box seen
        /// through the view matrix, as (near, far).
        /// </summary>
        public static Vector2 GetDepthExtrusion(ref BoundingBox box, Matrix view)
        {
            BoundingBox inView = Transform(ref box, ref view);
            // The view looks down -Z, so depth is -Z.
            return new Vector2(-inView.Max.Z, -inView.Min.Z);
        }

        /// <summary>
        /// The signed angle in radians between two directions in the horizontal plane (-pi..pi);
        /// its sign is that of the Y component of a x b.
        /// </summary>
        public static float AngleBetweenNormals(Vector3 a, Vector3 b)
        {
            return (float)Math.Atan2(Vector3.Cross(a, b).Y, Vector3.Dot(a, b));
        }
    }
}
