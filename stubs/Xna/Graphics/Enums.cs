// Part of the XNA 3.1 stand-in (stubs/Xna): the graphics enums.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    [Flags] public enum BufferUsage { None = 0, Points = 0x40, WriteOnly = 8 }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    public enum DepthFormat { Unknown = -1, Depth15Stencil1, Depth16, Depth24, Depth24Stencil4, Depth24Stencil8, Depth24Stencil8Single, Depth32 }
    public enum DeviceType { Hardware = 1, Reference = 2, NullReference = 4 }
    public enum ImageFileFormat { Bmp, Jpg, Tga, Png, Dds, Ppm, Dib, Hdr, Pfm }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }
    public enum MultiSampleType
    {
        None, NonMaskable, TwoSamples, ThreeSamples, FourSamples, FiveSamples, SixSamples, SevenSamples, EightSamples,
        NineSamples, TenSamples, ElevenSamples, TwelveSamples, ThirteenSamples, FourteenSamples, FifteenSamples, SixteenSamples
    }
    public enum PrimitiveType { PointList = 1, LineList, LineStrip, TriangleList, TriangleStrip, TriangleFan }
    public enum RenderTargetUsage { DiscardContents, PreserveContents, PlatformContents }
    public enum SaveStateMode { None, SaveState }
    public enum SetDataOptions { None, Discard, NoOverwrite }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    [Flags] public enum TextureUsage { None = 0, Linear = 0x40000000, Tiled = unchecked((int)0x80000000), AutoGenerateMipMap = 0x400 }
    public enum SurfaceFormat
    {
        Unknown = -1, Color = 1, Bgr32, Bgra1010102, Rgba32, Rgb32, Rgba1010102, Rg32, Rgba64, Bgr565, Bgra5551, Bgr555,
        Bgra4444, Bgr444, Bgra2338, Alpha8, Bgr233, Bgr24, NormalizedByte2, NormalizedByte4, NormalizedShort2,
        NormalizedShort4, Single, Vector2, Vector4, HalfSingle, HalfVector2, HalfVector4, Dxt1, Dxt2, Dxt3, Dxt4, Dxt5,
        Luminance8, Luminance16, LuminanceAlpha8, LuminanceAlpha16, Palette8, PaletteAlpha16, NormalizedLuminance16,
        NormalizedLuminance32, NormalizedAlpha1010102, NormalizedByte2Computed, VideoYuYv, VideoUyVy, VideoGrGb, VideoRgBg,
        Multi2Bgra32, Depth24Stencil8, Depth24Stencil8Single, Depth24Stencil4, Depth24, Depth32, Depth16, Depth15Stencil1
    }
    public enum VertexElementFormat
    {
        Single, Vector2, Vector3, Vector4, Color, Byte4, Short2, Short4, Rgba32, NormalizedShort2, NormalizedShort4,
        Rg32, Rgba64, UInt101010, Normalized101010, HalfVector2, HalfVector4, Unused
    }
    public enum VertexElementMethod { Default, UV = 4, LookUp, LookUpPresampled }
    public enum VertexElementUsage
    {
        Position, BlendWeight, BlendIndices, Normal, PointSize, TextureCoordinate, Tangent, Binormal, TessellateFactor,
        Color = 10, Fog, Depth, Sample
    }
}
