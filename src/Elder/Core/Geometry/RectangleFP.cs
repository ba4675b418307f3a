/*
 * Models a float rectangle by its X, Y origin and its Width, Height size. It offers a containment
 * test, an overlap test, component-wise addition and cached Zero and One values.
 * PercentageBasedDimensions is a plain int that holds EPercentageBasedDetectionFlags bits.
 */
using Microsoft.Xna.Framework;
namespace Elder.Core.Geometry
{
    /// <summary>
    /// Floating point rectangle
    /// </summary>
    public struct RectangleFP
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;
        /// <summary>
        /// EPercentageBasedDetectionFlags of the fields given as percentages of the parent's size.
        /// </summary>
        public int PercentageBasedDimensions;

        /// <summary>
        /// The values are distinct bits so they combine with |; for example, X | Width is 5.
        /// </summary>
        [System.Flags]
        public enum EPercentageBasedDetectionFlags
        {
            None = 0,
            X = 1,
            Y = 2,
            Width = 4,
            Height = 8,
        }

        public RectangleFP(float x, float y, float width, float height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Sizes are added as well as positions, so (1, 2, 3, 4) + (10, 20, 30, 40) gives (11, 22,
        /// 33, 44).
        /// </summary>
        public static RectangleFP operator +(RectangleFP lhs, RectangleFP rhs)
        {
            return new RectangleFP(lhs.X + rhs.X, lhs.Y + rhs.Y, lhs.Width + rhs.Width, lhs.Height + rhs.Height);
        }

        static RectangleFP zero;
        static RectangleFP one;

        static RectangleFP()
        {
            zero = new RectangleFP(0, 0, 0, 0);
            one = new RectangleFP(0, 0, 1, 1);
        }

        public static RectangleFP Zero { get { return RectangleFP.zero; } }
        public static RectangleFP One { get { return RectangleFP.one; } }

        /// <summary>
        /// Edges are half-open: with X = 0 and Width = 10, x = 0 is inside and x = 10 is not, so
        /// two rectangles sharing an edge never both contain a point on it.
        /// </summary>
        public bool Contains(float x, float y)
        {
            if (x < X)
            {
                return false;
            }
            if (x >= X + Width)
            {
                return false;
            }
            if (y < Y)
            {
                return false;
            }
            if (y >= Y + Height)
            {
                return false;
            }
            return true;
        }

        public bool Contains(Vector2 point) { return Contains(point.X, point.Y); }

        /// <summary>
        /// Touching edges do not count: for (0, 0, 10, 10) and (10, 0, 5, 5) the check other.X
        /// &gt;= X + Width holds, so they do not intersect.
        /// </summary>
        public bool Intersects(RectangleFP other)
        {
            if (X >= other.X + other.Width)
            {
                return false;
            }
            if (other.X >= X + Width)
            {
                return false;
            }
            if (Y >= other.Y + other.Height)
            {
                return false;
            }
            if (other.Y >= Y + Height)
            {
                return false;
            }
            return true;
        }

        public static bool Intersects(RectangleFP lhs, RectangleFP rhs) { return lhs.Intersects(rhs); }


        public static RectangleFP Create(float x, float y, float width, float height)
        {
            // Starting from new RectangleFP() leaves PercentageBasedDimensions at 0, with no flags
            // set.
            var result = new RectangleFP();
            result.X = x;
            result.Y = y;
            result.Width = width;
            result.Height = height;
            return result;
        }

    }
}
