// Part of the XNA 3.1 stand-in (stubs/Xna): GraphicsResource and the byte-level helpers behind SetData/GetData.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        /// <summary>
        /// The device is stored but never exposed in this stub, while XNA's GraphicsResource has a
        /// public GraphicsDevice property along with Name and Tag.
        /// </summary>
        private GraphicsDevice graphicsDevice;

        internal GraphicsResource(GraphicsDevice graphicsDevice) { this.graphicsDevice = graphicsDevice; }
        public bool IsDisposed { get; private set; }
        public event EventHandler Disposing;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Disposing?.Invoke(this, EventArgs.Empty);
        }

        internal void ThrowIfDisposed()
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().Name);
        }
    }

    // Copies arrays of blittable structs to and from bytes (the stored form of every resource's data).
    internal static class DataCopy
    {
        private static class Size<T> where T : struct
        {
            internal static readonly int Value = Measure();
            private static int Measure()
            {
                var pair = new T[2];
                var h = GCHandle.Alloc(pair, GCHandleType.Pinned);
                try { return (int)(Marshal.UnsafeAddrOfPinnedArrayElement(pair, 1).ToInt64() - Marshal.UnsafeAddrOfPinnedArrayElement(pair, 0).ToInt64()); }
                finally { h.Free(); }
            }
        }

        internal static int SizeOf<T>() where T : struct => Size<T>.Value;

        internal static void CheckRange<T>(T[] data, int startIndex, int elementCount)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (startIndex < 0 || elementCount < 0 || startIndex + elementCount > data.Length)
                throw new ArgumentOutOfRangeException(nameof(elementCount), "The range does not fit in the array.");
        }

        // Writes elementCount elements to dst at dstOffset, one every strideBytes bytes (0: packed).
        internal static unsafe void ToBytes<T>(T[] src, int startIndex, int elementCount, byte[] dst, int dstOffset, int strideBytes) where T : struct
        {
            int size = SizeOf<T>();
            if (strideBytes == 0) strideBytes = size;
            if (elementCount == 0) return;
            if (strideBytes < size) throw new ArgumentOutOfRangeException("vertexStride", "The stride is smaller than the element.");
            if (dstOffset < 0 || dstOffset + (long)(elementCount - 1) * strideBytes + size > dst.Length)
                throw new ArgumentOutOfRangeException("offsetInBytes", "The data does not fit in the resource.");
            var h = GCHandle.Alloc(src, GCHandleType.Pinned);
            try
            {
                byte* s = (byte*)Marshal.UnsafeAddrOfPinnedArrayElement(src, startIndex);
                fixed (byte* d0 = dst)
                    for (int i = 0; i < elementCount; i++)
                        Buffer.MemoryCopy(s + (long)i * size, d0 + dstOffset + (long)i * strideBytes, size, size);
            }
            finally { h.Free(); }
        }

        // Reads elementCount elements from src at srcOffset, one every strideBytes bytes (0: packed).
        internal static unsafe void FromBytes<T>(byte[] src, int srcOffset, T[] dst, int startIndex, int elementCount, int strideBytes) where T : struct
        {
            int size = SizeOf<T>();
            if (strideBytes == 0) strideBytes = size;
            if (elementCount == 0) return;
            if (strideBytes < size) throw new ArgumentOutOfRangeException("vertexStride", "The stride is smaller than the element.");
            if (srcOffset < 0 || srcOffset + (long)(elementCount - 1) * strideBytes + size > src.Length)
                throw new ArgumentOutOfRangeException("offsetInBytes", "The range reads past the end of the resource.");
            var h = GCHandle.Alloc(dst, GCHandleType.Pinned);
            try
            {
                byte* d = (byte*)Marshal.UnsafeAddrOfPinnedArrayElement(dst, startIndex);
                fixed (byte* s0 = src)
                    for (int i = 0; i < elementCount; i++)
                        Buffer.MemoryCopy(s0 + srcOffset + (long)i * strideBytes, d + (long)i * size, size, size);
            }
            finally { h.Free(); }
        }
    }

    // Sizes of surface formats and conversion of one pixel to and from RGBA floats.
    internal static class SurfaceCodec
    {
        internal static bool IsBlockCompressed(SurfaceFormat f) => f >= SurfaceFormat.Dxt1 && f <= SurfaceFormat.Dxt5;

        internal static int BytesPerPixel(SurfaceFormat f)
        {
            switch (f)
            {
                case SurfaceFormat.Alpha8: case SurfaceFormat.Bgr233: case SurfaceFormat.Luminance8: case SurfaceFormat.Palette8: return 1;
                case SurfaceFormat.Bgr565: case SurfaceFormat.Bgra5551: case SurfaceFormat.Bgr555: case SurfaceFormat.Bgra4444:
                case SurfaceFormat.Bgr444: case SurfaceFormat.Bgra2338: case SurfaceFormat.NormalizedByte2: case SurfaceFormat.HalfSingle:
                case SurfaceFormat.Luminance16: case SurfaceFormat.LuminanceAlpha8: case SurfaceFormat.PaletteAlpha16:
                case SurfaceFormat.NormalizedLuminance16: case SurfaceFormat.NormalizedByte2Computed: case SurfaceFormat.Depth16:
                case SurfaceFormat.Depth15Stencil1: case SurfaceFormat.VideoYuYv: case SurfaceFormat.VideoUyVy:
                case SurfaceFormat.VideoGrGb: case SurfaceFormat.VideoRgBg: return 2;
                case SurfaceFormat.Bgr24: return 3;
                case SurfaceFormat.Rgba64: case SurfaceFormat.NormalizedShort4: case SurfaceFormat.Vector2:
                case SurfaceFormat.HalfVector4: case SurfaceFormat.Multi2Bgra32: return 8;
                case SurfaceFormat.Vector4: return 16;
                default: return 4;
            }
        }

        internal static int LevelSizeInBytes(SurfaceFormat f, int width, int height)
        {
            if (IsBlockCompressed(f))
                return Math.Max(1, (width + 3) / 4) * Math.Max(1, (height + 3) / 4) * (f == SurfaceFormat.Dxt1 ? 8 : 16);
            return width * height * BytesPerPixel(f);
        }

        internal static int LevelCountFor(int numberLevels, params int[] sizes)
        {
            int max = 0;
            foreach (int s in sizes) max = Math.Max(max, s);
            int full = 1;
            while ((max >>= 1) > 0) full++;
            return numberLevels <= 0 || numberLevels > full ? full : numberLevels;
        }

        private static byte B(float v) => (byte)Math.Round(Clamp01(v) * 255f);
        private static ushort U16(float v) => (ushort)Math.Round(Clamp01(v) * 65535f);
        private static float Clamp01(float v) => float.IsNaN(v) ? 0f : v < 0f ? 0f : v > 1f ? 1f : v;

        // Writes one pixel of value (r,g,b,a); formats it cannot express are left zero.
        internal static void Encode(SurfaceFormat f, Vector4 v, byte[] dst, int o)
        {
            switch (f)
            {
                case SurfaceFormat.Color: case SurfaceFormat.Bgr32: // packed A8R8G8B8: bytes B, G, R, A
                    dst[o] = B(v.Z); dst[o + 1] = B(v.Y); dst[o + 2] = B(v.X); dst[o + 3] = f == SurfaceFormat.Color ? B(v.W) : (byte)255; break;
                case SurfaceFormat.Rgba32: case SurfaceFormat.Rgb32:
                    dst[o] = B(v.X); dst[o + 1] = B(v.Y); dst[o + 2] = B(v.Z); dst[o + 3] = f == SurfaceFormat.Rgba32 ? B(v.W) : (byte)255; break;
                case SurfaceFormat.Bgr24: dst[o] = B(v.Z); dst[o + 1] = B(v.Y); dst[o + 2] = B(v.X); break;
                case SurfaceFormat.Alpha8: dst[o] = B(v.W); break;
                case SurfaceFormat.Luminance8: dst[o] = B(v.X); break;
                case SurfaceFormat.Rg32: WriteU16(dst, o, U16(v.X)); WriteU16(dst, o + 2, U16(v.Y)); break;
                case SurfaceFormat.Rgba64:
                    WriteU16(dst, o, U16(v.X)); WriteU16(dst, o + 2, U16(v.Y)); WriteU16(dst, o + 4, U16(v.Z)); WriteU16(dst, o + 6, U16(v.W)); break;
                case SurfaceFormat.Single: WriteF(dst, o, v.X); break;
                case SurfaceFormat.Vector2: WriteF(dst, o, v.X); WriteF(dst, o + 4, v.Y); break;
                case SurfaceFormat.Vector4: WriteF(dst, o, v.X); WriteF(dst, o + 4, v.Y); WriteF(dst, o + 8, v.Z); WriteF(dst, o + 12, v.W); break;
                case SurfaceFormat.HalfSingle: WriteU16(dst, o, ToHalf(v.X)); break;
                case SurfaceFormat.HalfVector2: WriteU16(dst, o, ToHalf(v.X)); WriteU16(dst, o + 2, ToHalf(v.Y)); break;
                case SurfaceFormat.HalfVector4:
                    WriteU16(dst, o, ToHalf(v.X)); WriteU16(dst, o + 2, ToHalf(v.Y)); WriteU16(dst, o + 4, ToHalf(v.Z)); WriteU16(dst, o + 6, ToHalf(v.W)); break;
            }
        }

        // Reads one pixel as (r,g,b,a); formats it cannot read come back as transparent black.
        internal static Vector4 Decode(SurfaceFormat f, byte[] src, int o)
        {
            switch (f)
            {
                case SurfaceFormat.Color: return new Vector4(src[o + 2] / 255f, src[o + 1] / 255f, src[o] / 255f, src[o + 3] / 255f);
                case SurfaceFormat.Bgr32: case SurfaceFormat.Bgr24: return new Vector4(src[o + 2] / 255f, src[o + 1] / 255f, src[o] / 255f, 1f);
                case SurfaceFormat.Rgba32: return new Vector4(src[o] / 255f, src[o + 1] / 255f, src[o + 2] / 255f, src[o + 3] / 255f);
                case SurfaceFormat.Rgb32: return new Vector4(src[o] / 255f, src[o + 1] / 255f, src[o + 2] / 255f, 1f);
                case SurfaceFormat.Alpha8: return new Vector4(0f, 0f, 0f, src[o] / 255f);
                case SurfaceFormat.Luminance8: return new Vector4(src[o] / 255f, src[o] / 255f, src[o] / 255f, 1f);
                case SurfaceFormat.Rg32: return new Vector4(ReadU16(src, o) / 65535f, ReadU16(src, o + 2) / 65535f, 0f, 1f);
                case SurfaceFormat.Rgba64: return new Vector4(ReadU16(src, o) / 65535f, ReadU16(src, o + 2) / 65535f, ReadU16(src, o + 4) / 65535f, ReadU16(src, o + 6) / 65535f);
                case SurfaceFormat.Single: { float r = BitConverter.ToSingle(src, o); return new Vector4(r, r, r, 1f); }
                case SurfaceFormat.Vector2: return new Vector4(BitConverter.ToSingle(src, o), BitConverter.ToSingle(src, o + 4), 0f, 1f);
                case SurfaceFormat.Vector4: return new Vector4(BitConverter.ToSingle(src, o), BitConverter.ToSingle(src, o + 4), BitConverter.ToSingle(src, o + 8), BitConverter.ToSingle(src, o + 12));
                case SurfaceFormat.HalfSingle: { float r = FromHalf(ReadU16(src, o)); return new Vector4(r, r, r, 1f); }
                case SurfaceFormat.HalfVector2: return new Vector4(FromHalf(ReadU16(src, o)), FromHalf(ReadU16(src, o + 2)), 0f, 1f);
                case SurfaceFormat.HalfVector4: return new Vector4(FromHalf(ReadU16(src, o)), FromHalf(ReadU16(src, o + 2)), FromHalf(ReadU16(src, o + 4)), FromHalf(ReadU16(src, o + 6)));
                default: return new Vector4(0f, 0f, 0f, 0f);
            }
        }

        private static void WriteU16(byte[] d, int o, ushort v) { d[o] = (byte)v; d[o + 1] = (byte)(v >> 8); }
        private static ushort ReadU16(byte[] s, int o) => (ushort)(s[o] | (s[o + 1] << 8));
        private static void WriteF(byte[] d, int o, float v) => Buffer.BlockCopy(BitConverter.GetBytes(v), 0, d, o, 4);

        internal static ushort ToHalf(float value)
        {
            uint bits = (uint)BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
            uint sign = (bits >> 16) & 0x8000;
            int exp = (int)((bits >> 23) & 0xFF);
            uint mant = bits & 0x7FFFFF;
            if (exp == 0xFF) return (ushort)(sign | 0x7C00 | (mant != 0 ? 0x200u : 0u));
            exp = exp - 127 + 15;
            if (exp >= 0x1F) return (ushort)(sign | 0x7C00);
            if (exp <= 0)
            {
                if (exp < -10) return (ushort)sign;
                mant |= 0x800000;
                int shift = 14 - exp;
                uint half = mant >> shift;
                if (((mant >> (shift - 1)) & 1) != 0) half++;
                return (ushort)(sign | half);
            }
            uint result = sign | ((uint)exp << 10) | (mant >> 13);
            if ((mant & 0x1000) != 0) result++; // round half up on the dropped bits
            return (ushort)result;
        }

        internal static float FromHalf(ushort h)
        {
            int sign = (h >> 15) & 1, exp = (h >> 10) & 0x1F, mant = h & 0x3FF;
            float v;
            if (exp == 0) v = mant * (1f / 16777216f); // subnormal: mant * 2^-24
            else if (exp == 0x1F) v = mant == 0 ? float.PositiveInfinity : float.NaN;
            else v = (1f + mant / 1024f) * (float)Math.Pow(2, exp - 15);
            return sign == 1 ? -v : v;
        }
    }
}
