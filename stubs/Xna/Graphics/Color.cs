// Part of the XNA 3.1 stand-in (stubs/Xna): Color (in Microsoft.Xna.Framework.Graphics as in 3.1; packed as A8R8G8B8).
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        private uint packedValue;
        /// <summary>
        /// Only the byte constructors and the two alpha-replacing ones exist in this stub, with a
        /// handful of named colours. XNA's Color also has float, Vector3 and Vector4 constructors
        /// and many more named colours.
        /// </summary>
        public Color(byte r, byte g, byte b, byte a) { packedValue = Pack(r, g, b, a); }
        // 3.1 only: the colour's RGB with a new alpha (byte 0..255 or float 0..1, clamped).
        public Color(Color rgb, byte a) : this(rgb.R, rgb.G, rgb.B, a) { }
        public Color(Color rgb, float a) : this(rgb.R, rgb.G, rgb.B, ToByte(a)) { }

        private static uint Pack(byte r, byte g, byte b, byte a) => ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
        private static byte ToByte(float value)
        {
            if (float.IsNaN(value)) return 0;
            value = value < 0f ? 0f : (value > 1f ? 1f : value);
            return (byte)Math.Round(value * 255f);
        }
        public byte A { get => (byte)(packedValue >> 24); set => packedValue = Pack(R, G, B, value); }
        public byte R { get => (byte)(packedValue >> 16); set => packedValue = Pack(value, G, B, A); }
        public byte G { get => (byte)(packedValue >> 8); set => packedValue = Pack(R, value, B, A); }
        public byte B { get => (byte)packedValue; set => packedValue = Pack(R, G, value, A); }

        public Vector3 ToVector3() => new Vector3(R / 255f, G / 255f, B / 255f);
        public Vector4 ToVector4() => new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        public bool Equals(Color other) => packedValue == other.packedValue;
        public override bool Equals(object obj) => obj is Color c && c.packedValue == packedValue;
        public override int GetHashCode() => packedValue.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.CurrentCulture, "{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);

        private static Color Argb(uint argb) => new Color { packedValue = argb };
        public static Color Black => Argb(0xFF000000);
        public static Color White => Argb(0xFFFFFFFF);
        public static Color Red => Argb(0xFFFF0000);
        public static Color Lime => Argb(0xFF00FF00);
        public static Color Green => Argb(0xFF008000);
        public static Color Gray => Argb(0xFF808080);
        public static Color DarkGray => Argb(0xFFA9A9A9);
        public static Color LightGray => Argb(0xFFD3D3D3);
    }
}
