
/*
 * Holds a float distance for each of the four sides. It is built by constructors or by matching
 * Create factories that fill the fields directly, and the static constructor caches Zero and One
 * once.
 */
namespace Elder.Core.Geometry
{
    /// <summary>
    /// This represents the distance between the margin and the actual content
    /// </summary>
    public struct Margin
    {
        public float Top;
        public float Bottom;
        public float Left;
        public float Right;

        public Margin(float distance)
        {
            this.Bottom = this.Left = this.Right = this.Top = distance;
        }

        /// <summary>
        /// Vertical sets Top and Bottom and horizontal sets Left and Right, so Margin(2, 5) gives
        /// Top = Bottom = 2 and Left = Right = 5.
        /// </summary>
        public Margin(float vertical, float horizontal)
        {
            Top = vertical;
            Bottom = vertical;
            Right = horizontal;
            Left = horizontal;
        }

        /// <summary>
        /// Arguments go left, right, top, bottom rather than clockwise, and the four-argument
        /// Create uses the same order.
        /// </summary>
        public Margin(float left, float right, float top, float bottom)
        {
            this.Bottom = bottom;
            this.Right = right;
            this.Top = top;
            this.Left = left;
        }
        static Margin zero;
        static Margin one;

        static Margin()
        {
            zero = new Margin(0);
            one = new Margin(1);
        }

        /// <summary>
        /// Because Margin is a struct, callers get a copy, and changing it leaves the cached value
        /// untouched.
        /// </summary>
        public static Margin Zero { get { return zero; } }
        public static Margin One { get { return one; } }

        public static Margin Create(float distance)
        {
            Margin result;
            result.Bottom = result.Left = result.Right = result.Top = distance;
            return result;
        }

        public static Margin Create(float vertical, float horizontal)
        {
            Margin result;
            result.Bottom = result.Top = vertical;
            result.Left = result.Right = horizontal;
            return result;
        }

        public static Margin Create(float left, float right, float top, float bottom)
        {
            var result = new Margin();
            result.Left = left;
            result.Bottom = bottom;
            result.Right = right;
            result.Top = top;
            return result;
        }
    }
}
