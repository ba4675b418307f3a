// Part of the XNA 3.1 stand-in (stubs/Xna): reading and writing image files for Texture2D.FromFile and Texture.Save.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    internal static class ImageFiles
    {
        private static byte B(float v) => (byte)Math.Round((float.IsNaN(v) ? 0f : Math.Max(0f, Math.Min(1f, v))) * 255f);

        // pixels: width * height RGBA values, rows top to bottom.
        internal static void Save(string filename, ImageFileFormat format, int width, int height, Vector4[] pixels)
        {
            switch (format)
            {
                case ImageFileFormat.Bmp: case ImageFileFormat.Dib: SaveGdi(filename, ImageFormat.Bmp, width, height, pixels); break;
                case ImageFileFormat.Jpg: SaveGdi(filename, ImageFormat.Jpeg, width, height, pixels); break;
                case ImageFileFormat.Png: SaveGdi(filename, ImageFormat.Png, width, height, pixels); break;
                case ImageFileFormat.Tga: Write(filename, w => SaveTga(w, width, height, pixels)); break;
                case ImageFileFormat.Dds: Write(filename, w => SaveDds(w, width, height, pixels)); break;
                case ImageFileFormat.Ppm: Write(filename, w => SavePpm(w, width, height, pixels)); break;
                case ImageFileFormat.Pfm: Write(filename, w => SavePfm(w, width, height, pixels)); break;
                case ImageFileFormat.Hdr: Write(filename, w => SaveHdr(w, width, height, pixels)); break;
                default: throw new ArgumentOutOfRangeException(nameof(format));
            }
        }

        private static byte[] ToBgra(int width, int height, Vector4[] pixels)
        {
            var bytes = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                bytes[i * 4] = B(pixels[i].Z); bytes[i * 4 + 1] = B(pixels[i].Y);
                bytes[i * 4 + 2] = B(pixels[i].X); bytes[i * 4 + 3] = B(pixels[i].W);
            }
            return bytes;
        }

        private static void SaveGdi(string filename, ImageFormat format, int width, int height, Vector4[] pixels)
        {
            using (var bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                byte[] bgra = ToBgra(width, height, pixels);
                var data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < height; y++)
                        Marshal.Copy(bgra, y * width * 4, data.Scan0 + y * data.Stride, width * 4);
                }
                finally { bmp.UnlockBits(data); }
                bmp.Save(filename, format);
            }
        }

        private static void Write(string filename, Action<BinaryWriter> body)
        {
            using (var w = new BinaryWriter(File.Create(filename))) body(w);
        }

        private static void SaveTga(BinaryWriter w, int width, int height, Vector4[] pixels)
        {
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)2);          // no id, no palette, uncompressed true colour
            w.Write(new byte[5]);                                              // palette spec
            w.Write((short)0); w.Write((short)0);                              // origin
            w.Write((short)width); w.Write((short)height);
            w.Write((byte)32); w.Write((byte)0x28);                            // 32 bpp, 8 alpha bits, top-left origin
            w.Write(ToBgra(width, height, pixels));
        }

        /// <summary>
        /// DDS here is always one uncompressed 32-bit level, whatever the texture holds, where
        /// XNA's Texture.Save goes through D3DX and keeps the texture's format and mip levels.
        /// </summary>
        private static void SaveDds(BinaryWriter w, int width, int height, Vector4[] pixels)
        {
            w.Write(Encoding.ASCII.GetBytes("DDS "));
            w.Write(124); w.Write(0x100F); w.Write(height); w.Write(width); w.Write(width * 4); w.Write(0); w.Write(0);
            for (int i = 0; i < 11; i++) w.Write(0);
            w.Write(32); w.Write(0x41); w.Write(0); w.Write(32);                 // pixel format: RGB + alpha, 32 bits
            w.Write(0x00FF0000); w.Write(0x0000FF00); w.Write(0x000000FF); w.Write(unchecked((int)0xFF000000));
            w.Write(0x1000); w.Write(0); w.Write(0); w.Write(0); w.Write(0);   // caps: texture
            w.Write(ToBgra(width, height, pixels));
        }

        private static void SavePpm(BinaryWriter w, int width, int height, Vector4[] pixels)
        {
            w.Write(Encoding.ASCII.GetBytes("P6\n" + width + " " + height + "\n255\n"));
            var rgb = new byte[width * height * 3];
            for (int i = 0; i < pixels.Length; i++) { rgb[i * 3] = B(pixels[i].X); rgb[i * 3 + 1] = B(pixels[i].Y); rgb[i * 3 + 2] = B(pixels[i].Z); }
            w.Write(rgb);
        }

        private static void SavePfm(BinaryWriter w, int width, int height, Vector4[] pixels)
        {
            w.Write(Encoding.ASCII.GetBytes("PF\n" + width + " " + height + "\n-1.0\n")); // little-endian floats, rows bottom to top
            for (int y = height - 1; y >= 0; y--)
                for (int x = 0; x < width; x++) { var p = pixels[y * width + x]; w.Write(p.X); w.Write(p.Y); w.Write(p.Z); }
        }

        private static void SaveHdr(BinaryWriter w, int width, int height, Vector4[] pixels)
        {
            w.Write(Encoding.ASCII.GetBytes("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y " + height + " +X " + width + "\n"));
            foreach (var p in pixels)
            {
                float r = Math.Max(0f, p.X), g = Math.Max(0f, p.Y), b = Math.Max(0f, p.Z), max = Math.Max(r, Math.Max(g, b));
                if (max < 1e-32f) { w.Write(0); continue; }
                int e = (int)Math.Floor(Math.Log(max, 2)) + 1;
                double scale = Math.Pow(2, -e) * 256.0;
                w.Write((byte)Math.Min(255, r * scale)); w.Write((byte)Math.Min(255, g * scale)); w.Write((byte)Math.Min(255, b * scale)); w.Write((byte)(e + 128));
            }
        }

        // Reads an image file (any format System.Drawing reads) as B, G, R, A bytes, rows top to bottom.
        internal static byte[] Load(string filename, out int width, out int height)
        {
            // Only files System.Drawing can open load here, and others throw
            // InvalidOperationException, whereas XNA's Texture2D.FromFile uses D3DX and also reads
            // DDS and TGA files.
            if (!File.Exists(filename)) throw new FileNotFoundException("The image file was not found.", filename);
            Bitmap bmp;
            try { bmp = new Bitmap(filename); }
            catch (ArgumentException e) { throw new InvalidOperationException("The file is not an image that can be read: " + filename, e); }
            using (bmp)
            {
                width = bmp.Width;
                height = bmp.Height;
                var bytes = new byte[width * height * 4];
                var data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < height; y++)
                        Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * width * 4, width * 4);
                }
                finally { bmp.UnlockBits(data); }
                return bytes;
            }
        }
    }
}
