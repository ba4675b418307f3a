// Part of the XNA 3.1 stand-in (stubs/Xna): Point.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Point : IEquatable<Point>
    {
        public int X;
        public int Y;

        public Point(int x, int y) { X = x; Y = y; }

        public static Point Zero => new Point(0, 0);

        public static bool operator ==(Point a, Point b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point a, Point b) => !(a == b);
        public bool Equals(Point other) => this == other;
        public override bool Equals(object obj) => obj is Point p && this == p;
        public override int GetHashCode() => X ^ (Y * 397);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1}}}", X, Y);
    }
}
