/*
 * Holds the int-backed enums of the graphics layer. These cover material flags and surface kinds,
 * particle blending, render queues and render states, screen modes, shader semantic ids, sky
 * options and kinds, and text alignment. Three of them are [Flags] sets whose bits combine, and
 * each of these sets has a preset value that is an OR of its bits. The others are plain lists of
 * consecutive values. A value stored or compared elsewhere depends on these numbers, so reordering
 * members changes what saved data and switches mean.
 */
using System;

namespace Elder.Core.Graphic
{
    /// <summary>
    /// The bits start at 2, so 1 has no name and None alone is 0.
    /// </summary>
    [Flags]
    public enum MaterialFlags : int
    {
        None = 0,
        IsShadowCaster = 2,
        IsShadowReceiver = 4,
        NoCollision = 8,
        AppliesForce = 16,
    }

    /// <summary>
    /// Unknown comes last, at 8, and not at 0, so a zero-initialized MaterialType reads as Rubber.
    /// </summary>
    public enum MaterialType : int
    {
        Rubber = 0,
        Metal = 1,
        Asphalt = 2,
        Concrete = 3,
        Grass = 4,
        Gravel = 5,
        Dirt = 6,
        Air = 7,
        Unknown = 8,
    }

    public enum ParticleBlendType : int
    {
        Default = 0,
        Screen = 1,
        Add = 2,
        Subtract = 3,
        Compare = 4,
        Contrast = 5,
    }

    /// <summary>
    /// Only two queues exist: General at 0 and Shadow at 1.
    /// </summary>
    public enum RenderQueueUsage : int
    {
        General = 0,
        Shadow = 1,
    }

    /// <summary>
    /// This is not a [Flags] set, so a value names a single state and states cannot be ORed
    /// together.
    /// </summary>
    public enum RenderStates : int
    {
        Default = 0,
        Alpha = 1,
        Atmosphere = 2,
        Glass = 3,
        Fur = 4,
        LensFlare = 5,
        NoCull = 6,
        Particle = 7,
        ScissorTest = 8,
        SkyBox = 9,
        SpriteBatch = 10,
        DepthBuffer = 11,
        Scatter = 12,
        Translucent = 13,
        Depth = 14,
        GenerateShadow = 15,
        ApplyShadow = 16,
        HDR = 17,
    }

    /// <summary>
    /// The values are consecutive indices from 0 to 34. The number is a position in this list and
    /// not a width or height.
    /// </summary>
    public enum ScreenMode : int
    {
        QQVGA = 0,
        HQVGA = 1,
        QVGA = 2,
        HVGA = 3,
        VGA = 4,
        SVGA = 5,
        XGA = 6,
        XGAPlus = 7,
        SXGA = 8,
        SXGAPlus = 9,
        UXGA = 10,
        QXGA = 11,
        QSXGA = 12,
        QUXGA = 13,
        HXGA = 14,
        HSXGA = 15,
        HUXGA = 16,
        TV480i = 17,
        WQVGA = 18,
        WVGA1 = 19,
        WVGA2 = 20,
        WVGA3 = 21,
        WSVGA = 22,
        WXGA = 23,
        WSXGA = 24,
        WSXGAPlus = 25,
        WUXGA = 26,
        WQXGA = 27,
        WQSXGA = 28,
        WQUXGA = 29,
        WHXGA = 30,
        WHSXGA = 31,
        WHUXGA = 32,
        TV720p = 33,
        TV1080i = 34,
    }

    /// <summary>
    /// The ids run without gaps from 0 to 54. Unknown is 0, so a default SemanticId means no
    /// semantic was matched.
    /// </summary>
    public enum SemanticId : int
    {
        Unknown = 0,
        Time = 1,
        ElapsedTime = 2,
        ViewportSize = 3,
        ViewportHeight = 4,
        ViewportWidth = 5,
        ViewportClipping = 6,
        Environment = 7,
        EnvironmentNormal = 8,
        Reflect = 9,
        Reflection = 10,
        Refraction = 11,
        RenderColorTarget = 12,
        RenderDepthStencilTarget = 13,
        Projection = 14,
        ProjectionInverse = 15,
        ProjectionInverseTranspose = 16,
        ProjectionTranspose = 17,
        Texture = 18,
        TextureMatrix = 19,
        View = 20,
        ViewInverse = 21,
        ViewInverseTranspose = 22,
        ViewProjection = 23,
        ViewProjectionInverse = 24,
        ViewProjectionInverseTranspose = 25,
        ViewProjectionTranspose = 26,
        ViewTranspose = 27,
        World = 28,
        WorldInverse = 29,
        WorldInverseTranspose = 30,
        WorldTranspose = 31,
        WorldView = 32,
        WorldViewInverse = 33,
        WorldViewInverseTranspose = 34,
        WorldViewProjection = 35,
        WorldViewProjectionInverse = 36,
        WorldViewProjectionInverseTranspose = 37,
        WorldViewProjectionTranspose = 38,
        WorldViewTranspose = 39,
        CameraFar = 40,
        CameraNear = 41,
        CameraPosition = 42,
        LightCount = 43,
        LightScale = 44,
        LightArray = 45,
        SunDiffuse = 46,
        SunSpecular = 47,
        SunIntensity = 48,
        SunDirection = 49,
        SunPosition = 50,
        Ambient = 51,
        DepthClip = 52,
        FogDensity = 53,
        FogColor = 54,
    }

    /// <summary>
    /// UseRealTime is bit 1, UseFlares is bit 2 and UseFog is bit 4.
    /// </summary>
    [Flags]
    public enum SkyFlags : int
    {
        None = 0,
        UseRealTime = 1,
        UseFlares = 2,
        UseFog = 4,
        /// <summary>
        /// Default is 6 = 2 + 4, so flares and fog are on and UseRealTime is off.
        /// </summary>
        Default = 6,
    }

    public enum SkyType : int
    {
        Box = 0,
        Dome = 1,
        Sphere = 2,
        Scatter = 3,
    }

    /// <summary>
    /// The horizontal bits are 1, 2 and 4, and the vertical bits are 8, 16 and 32.
    /// </summary>
    [Flags]
    public enum TextAlignmentFlags : int
    {
        None = 0,
        Left = 1,
        Right = 2,
        CenterHorizontal = 4,
        Top = 8,
        Bottom = 16,
        CenterVertical = 32,
        /// <summary>
        /// BlockCenter is a separate bit at 64 and is not part of Center.
        /// </summary>
        BlockCenter = 64,
        /// <summary>
        /// Center is 36 = CenterHorizontal (4) + CenterVertical (32).
        /// </summary>
        Center = 36,
    }
}
