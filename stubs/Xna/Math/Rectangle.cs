// Part of the XNA 3.1 stand-in (stubs/Xna): Rectangle.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Rectangle : IEquatable<Rectangle>
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public static Rectangle Empty => new Rectangle();

        public int Left => X;
        public int Right => X + Width;
        public int Top => Y;
        public int Bottom => Y + Height;
        public Point Location { get => new Point(X, Y); set { X = value.X; Y = value.Y; } }
        public Point Center => new Point(X + Width / 2, Y + Height / 2);
        public bool IsEmpty => Width == 0 && Height == 0 && X == 0 && Y == 0;

        public void Offset(int offsetX, int offsetY) { X += offsetX; Y += offsetY; }
        public void Offset(Point amount) { X += amount.X; Y += amount.Y; }
        public void Inflate(int horizontalAmount, int verticalAmount) { X -= horizontalAmount; Y -= verticalAmount; Width += horizontalAmount * 2; Height += verticalAmount * 2; }

        public bool Contains(int x, int y) => X <= x && x < X + Width && Y <= y && y < Y + Height;
        public bool Contains(Point value) => Contains(value.X, value.Y);
        public bool Contains(Rectangle value) => X <= value.X && value.X + value.Width <= X + Width && Y <= value.Y && value.Y + value.Height <= Y + Height;
        public bool Intersects(Rectangle value) => value.X < X + Width && X < value.X + value.Width && value.Y < Y + Height && Y < value.Y + value.Height;

        public static Rectangle Intersect(Rectangle value1, Rectangle value2)
        {
            int l = Math.Max(value1.X, value2.X), t = Math.Max(value1.Y, value2.Y);
            int r = Math.Min(value1.Right, value2.Right), b = Math.Min(value1.Bottom, value2.Bottom);
            return r > l && b > t ? new Rectangle(l, t, r - l, b - t) : Empty;
        }
        public static Rectangle Union(Rectangle value1, Rectangle value2)
        {
            int l = Math.Min(value1.X, value2.X), t = Math.Min(value1.Y, value2.Y);
            return new Rectangle(l, t, Math.Max(value1.Right, value2.Right) - l, Math.Max(value1.Bottom, value2.Bottom) - t);
        }

        public static bool operator ==(Rectangle a, Rectangle b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(Rectangle a, Rectangle b) => !(a == b);
        public bool Equals(Rectangle other) => this == other;
        public override bool Equals(object obj) => obj is Rectangle r && this == r;
        public override int GetHashCode() => X ^ (Y * 397) ^ (Width * 7919) ^ (Height * 104729);
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height);
    }
}
