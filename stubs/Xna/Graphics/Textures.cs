// Part of the XNA 3.1 stand-in (stubs/Xna): textures, render targets and depth buffers; they keep their size, format and data.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : GraphicsResource
    {
        internal Texture(GraphicsDevice graphicsDevice, SurfaceFormat format, int levelCount, TextureUsage usage) : base(graphicsDevice)
        {
            Format = format;
            LevelCount = levelCount;
            TextureUsage = usage;
        }

        public SurfaceFormat Format { get; }
        public int LevelCount { get; }
        public TextureUsage TextureUsage { get; }

        // Writes the top level's pixels as an image file (3.1 only).
        public void Save(string filename, ImageFileFormat format)
        {
            if (filename == null) throw new ArgumentNullException(nameof(filename));
            ThrowIfDisposed();
            // Only Texture2D and its subclasses can be saved in this stub; XNA's Texture.Save also
            // accepts other texture kinds.
            if (!(this is Texture2D t)) throw new InvalidOperationException("Only 2D textures can be saved.");
            ImageFiles.Save(filename, format, t.Width, t.Height, t.DecodeLevel0());
        }

        internal static void CheckDevice(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null) throw new ArgumentNullException(nameof(graphicsDevice));
        }

        internal static void CheckSize(int size, string name)
        {
            if (size <= 0) throw new ArgumentOutOfRangeException(name, "Texture dimensions must be positive.");
        }
    }

    public class Texture2D : Texture
    {
        private readonly byte[][] levels;
        private bool fillPending;
        private Vector4 fillValue;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : this(Checked(graphicsDevice), width, height, numberLevels, usage, format, true) { }

        // Lets the stand-in make textures without a device (blank placeholders, render-target contents).
        internal Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format, bool _)
            : base(graphicsDevice, format, SurfaceCodec.LevelCountFor(numberLevels, Positive(width, nameof(width)), Positive(height, nameof(height))), usage)
        {
            Width = width;
            Height = height;
            levels = new byte[LevelCount][];
        }

        private static GraphicsDevice Checked(GraphicsDevice d) { CheckDevice(d); return d; }
        private static int Positive(int v, string name) { CheckSize(v, name); return v; }

        public int Width { get; }
        public int Height { get; }

        public static Texture2D FromFile(GraphicsDevice graphicsDevice, string filename)
        {
            CheckDevice(graphicsDevice);
            if (filename == null) throw new ArgumentNullException(nameof(filename));
            byte[] bgra = ImageFiles.Load(filename, out int w, out int h);
            var t = new Texture2D(graphicsDevice, w, h, 1, TextureUsage.None, SurfaceFormat.Color);
            t.levels[0] = bgra; // SurfaceFormat.Color is stored as B, G, R, A bytes
            return t;
        }

        public void SetData<T>(T[] data) where T : struct
            => SetData(0, null, data, 0, data?.Length ?? 0, SetDataOptions.None);

        public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            ThrowIfDisposed();
            DataCopy.CheckRange(data, startIndex, elementCount);
            byte[] dst = Level(level);
            int bytes = elementCount * DataCopy.SizeOf<T>();
            if (rect == null)
            {
                if (bytes > dst.Length) throw new ArgumentException("The data is larger than the texture level.", nameof(data));
                DataCopy.ToBytes(data, startIndex, elementCount, dst, 0, 0);
                return;
            }
            Rectangle r = CheckRect(level, rect.Value, bytes, out int rowBytes, out int pitch, out int bpp);
            var tmp = new byte[bytes];
            DataCopy.ToBytes(data, startIndex, elementCount, tmp, 0, 0);
            for (int y = 0; y < r.Height; y++)
                Buffer.BlockCopy(tmp, y * rowBytes, dst, (r.Y + y) * pitch + r.X * bpp, rowBytes);
        }

        private int LevelWidth(int level) => Math.Max(1, Width >> level);
        private int LevelHeight(int level) => Math.Max(1, Height >> level);

        private Rectangle CheckRect(int level, Rectangle r, int bytes, out int rowBytes, out int pitch, out int bpp)
        {
            if (SurfaceCodec.IsBlockCompressed(Format)) throw new NotSupportedException("Rectangles are not supported on compressed formats.");
            int w = LevelWidth(level), h = LevelHeight(level);
            if (r.X < 0 || r.Y < 0 || r.Width <= 0 || r.Height <= 0 || r.X + r.Width > w || r.Y + r.Height > h)
                throw new ArgumentOutOfRangeException("rect", "The rectangle is outside the texture level.");
            bpp = SurfaceCodec.BytesPerPixel(Format);
            rowBytes = r.Width * bpp;
            pitch = w * bpp;
            if (bytes != rowBytes * r.Height) throw new ArgumentException("The data size does not match the rectangle.", "data");
            return r;
        }

        // The stored bytes of a level, created on first use; a pending clear is applied to level 0 then.
        internal byte[] Level(int level)
        {
            if (level < 0 || level >= LevelCount) throw new ArgumentOutOfRangeException(nameof(level));
            if (levels[level] == null)
            {
                var bytes = new byte[SurfaceCodec.LevelSizeInBytes(Format, LevelWidth(level), LevelHeight(level))];
                if (level == 0 && fillPending && !SurfaceCodec.IsBlockCompressed(Format))
                {
                    int bpp = SurfaceCodec.BytesPerPixel(Format);
                    SurfaceCodec.Encode(Format, fillValue, bytes, 0);
                    for (int done = bpp; done < bytes.Length; done *= 2)
                        Buffer.BlockCopy(bytes, 0, bytes, done, Math.Min(done, bytes.Length - done));
                }
                levels[level] = bytes;
            }
            if (level == 0) fillPending = false;
            return levels[level];
        }

        // Sets every pixel of level 0 to value (what Clear and ResolveBackBuffer leave); applied lazily.
        internal void Fill(Vector4 value)
        {
            fillPending = true;
            fillValue = value;
            levels[0] = null;
        }

        internal Vector4[] DecodeLevel0()
        {
            byte[] src = Level(0);
            var pixels = new Vector4[Width * Height];
            // Every pixel of a block-compressed level comes back as a zero vector here, so Save
            // writes a blank image for such formats, while XNA saves the stored contents.
            if (SurfaceCodec.IsBlockCompressed(Format)) return pixels;
            int bpp = SurfaceCodec.BytesPerPixel(Format);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = SurfaceCodec.Decode(Format, src, i * bpp);
            return pixels;
        }

        protected override void Dispose(bool disposing)
        {
            for (int i = 0; i < levels.Length; i++) levels[i] = null;
            base.Dispose(disposing);
        }
    }

    // 3.1 only: a texture that receives a copy of the back buffer (GraphicsDevice.ResolveBackBuffer).
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format) { }
    }

    public class Texture3D : Texture
    {

        internal Texture3D(GraphicsDevice graphicsDevice, int width, int height, int depth, int numberLevels, TextureUsage usage, SurfaceFormat format, bool _)
            : base(graphicsDevice, format, SurfaceCodec.LevelCountFor(numberLevels, width, height, depth), usage)
        {
            CheckSize(width, nameof(width)); CheckSize(height, nameof(height)); CheckSize(depth, nameof(depth));
            Width = width; Height = height; Depth = depth;
        }

        public int Width { get; }
        public int Height { get; }
        public int Depth { get; }
    }

    public class TextureCube : Texture
    {

        /// <summary>
        /// As with Texture3D, XNA's TextureCube has public constructors and face data. Here it is
        /// internal and stores only its size, format and level count.
        /// </summary>
        internal TextureCube(GraphicsDevice graphicsDevice, int size, int numberLevels, TextureUsage usage, SurfaceFormat format, bool _)
            : base(graphicsDevice, format, SurfaceCodec.LevelCountFor(numberLevels, size), usage)
        {
            CheckSize(size, nameof(size));
            Size = size;
        }

        public int Size { get; }
    }

    // 3.1 only: base of render targets (which are not textures in 3.1).
    public abstract class RenderTarget : GraphicsResource
    {
        internal RenderTarget(GraphicsDevice graphicsDevice, int width, int height, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage) : base(graphicsDevice)
        {
            Texture.CheckDevice(graphicsDevice);
            Texture.CheckSize(width, nameof(width));
            Texture.CheckSize(height, nameof(height));
            Width = width;
            Height = height;
            Format = format;
            MultiSampleType = multiSampleType;
            MultiSampleQuality = multiSampleQuality;
            RenderTargetUsage = usage;
        }

        public int Width { get; }
        public int Height { get; }
        public SurfaceFormat Format { get; }
        public MultiSampleType MultiSampleType { get; }
        public int MultiSampleQuality { get; }
        public RenderTargetUsage RenderTargetUsage { get; }

        internal abstract void Fill(Vector4 value);
    }

    public class RenderTarget2D : RenderTarget
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0, RenderTargetUsage.DiscardContents) { }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage)
            : base(graphicsDevice, width, height, format, multiSampleType, multiSampleQuality, usage)
        {
            texture = new Texture2D(graphicsDevice, width, height, numberLevels, TextureUsage.None, format, true);
        }

        // The target's contents as a texture (3.1 only); the same texture every time.
        public Texture2D GetTexture()
        {
            ThrowIfDisposed();
            return texture;
        }

        internal override void Fill(Vector4 value) => texture.Fill(value);

        protected override void Dispose(bool disposing)
        {
            if (disposing) texture.Dispose();
            base.Dispose(disposing);
        }
    }

    // 3.1 only: a depth/stencil surface, set through GraphicsDevice.DepthStencilBuffer.
    public class DepthStencilBuffer : IDisposable
    {

        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
        {
            Texture.CheckDevice(graphicsDevice);
            Texture.CheckSize(width, nameof(width));
            Texture.CheckSize(height, nameof(height));
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Format = format;
            MultiSampleType = multiSampleType;
            MultiSampleQuality = multiSampleQuality;
        }

        public GraphicsDevice GraphicsDevice { get; }
        public int Width { get; }
        public int Height { get; }
        public DepthFormat Format { get; }
        public MultiSampleType MultiSampleType { get; }
        public int MultiSampleQuality { get; }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
