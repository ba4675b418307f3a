/*
 * Enumerates camera modes, entity render and lighting flags, light kinds and world up directions,
 * all backed by int.
 */
using System;

namespace Elder.Core.Entities
{
    public enum CameraType : int
    {
        Chase = 0,
        Free = 1,
        Orbit = 2,
        Obsessed = 3,
    }

    /// <summary>
    /// Each flag is one bit starting at 2, so values combine with bitwise OR, and bit 1 has no
    /// name.
    /// </summary>
    [Flags]
    public enum EntityFlags : int
    {
        None = 0,
        IsRenderable = 2,
        IsShadowCaster = 4,
        IsShadowReceiver = 8,
        IsLightCaster = 16,
        IsLightReceiver = 32,
        IsReflectable = 64,
        IsRefractable = 128,
        IsVisible = 256,
        /// <summary>
        /// Renderable is 302 = 256 + 32 + 8 + 4 + 2, so IsVisible, IsLightReceiver,
        /// IsShadowReceiver, IsShadowCaster and IsRenderable.
        /// </summary>
        Renderable = 302,
    }

    public enum LightType : int
    {
        Directional = 0,
        Planar = 1,
        Point = 2,
        Spot = 3,
        Projector = 4,
        ProjectorCubic = 5,
    }

    public enum WorldUp : int
    {
        Up = 0,
        Right = 1,
        Down = 2,
        Left = 3,
        Forward = 4,
        Backward = 5,
    }
}
