// Part of the XNA 3.1 stand-in (stubs/Xna): the graphics enums.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    [Flags] public enum BufferUsage { None = 0, WriteOnly = 8 }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    public enum DepthFormat { Depth24 = 2, Depth24Stencil8 = 4 }
    public enum DeviceType { Hardware = 1 }
    public enum ImageFileFormat { Bmp, Jpg, Tga, Png, Dds, Ppm, Dib, Hdr, Pfm }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }
    public enum MultiSampleType
    {
        None, TwoSamples = 2, FourSamples = 4
    }
    public enum PrimitiveType { LineList = 2, TriangleList = 4, TriangleStrip }
    public enum RenderTargetUsage { DiscardContents }
    public enum SaveStateMode { None }
    public enum SetDataOptions { None }
    /// <summary>
    /// XNA's SpriteEffects also defines FlipHorizontally and FlipVertically; only None exists in
    /// this stub.
    /// </summary>
    [Flags] public enum SpriteEffects { None = 0 }
    /// <summary>
    /// XNA 3.1 also has Additive here; this stub offers only None and AlphaBlend.
    /// </summary>
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate }
    [Flags] public enum TextureUsage { None = 0 }
    public enum SurfaceFormat
    {
        Unknown = -1, Color = 1, Bgr32, Rgba32 = 4, Rgb32, Rg32 = 7, Rgba64, Bgr565, Bgra5551, Bgr555,
        Bgra4444, Bgr444, Bgra2338, Alpha8, Bgr233, Bgr24, NormalizedByte2,
        NormalizedShort4 = 21, Single, Vector2, Vector4, HalfSingle, HalfVector2, HalfVector4, Dxt1, Dxt5 = 32,
        Luminance8, Luminance16, LuminanceAlpha8, Palette8 = 37, PaletteAlpha16, NormalizedLuminance16,
        NormalizedByte2Computed = 42, VideoYuYv, VideoUyVy, VideoGrGb, VideoRgBg,
        Multi2Bgra32, Depth16 = 53, Depth15Stencil1
    }
    public enum VertexElementFormat
    {
        Vector2 = 1, Vector3, Vector4, Color, Short4 = 7, NormalizedShort4 = 10,
        Rgba64 = 12, HalfVector4 = 16, Unused
    }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage
    {
        Position, TextureCoordinate = 5, Color = 10
    }
}
