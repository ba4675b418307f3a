/*
 * Declares a disposable simulation updated with a GameTime, and the scene graph's node, query and
 * scene bit sets.
 */
using System;
using Microsoft.Xna.Framework;

namespace Elder.Core.SceneGraph
{
    public interface ISimulation : IDisposable
    {
        void Update(GameTime time);
    }

    [Flags]
    public enum NodeFlags : int
    {
        /// <summary>
        /// None is the bit 1 here, not 0, so it is a flag in its own right and not an empty set.
        /// </summary>
        None = 1,
        InheritScale = 2,
        IsActive = 4,
        IsEnabled = 8,
        IsSelectable = 64,
        IsYawAxisFixed = 512,
        IsVisible = 1024,
        IsSelected = 4096,
        NeedsBoundingBoxUpdate = 8192,
        NeedsChildUpdate = 16384,
        NeedsLightUpdate = 32768,
        NeedsTransformUpdate = 65536,
        UseEntityBoundingBox = 131072,
        ForceWorldMatrix = 524288,
        /// <summary>
        /// Default is 254986 = 131072 + 65536 + 32768 + 16384 + 8192 + 1024 + 8 + 2. It sets
        /// UseEntityBoundingBox, the four Needs update bits, IsVisible, IsEnabled and InheritScale,
        /// and leaves IsActive, IsSelectable, IsSelected, IsYawAxisFixed and ForceWorldMatrix off.
        /// </summary>
        Default = 254986,
    }

    [Flags]
    public enum QueryFlags : int
    {
        None = 0,
        Nested = 2,
        Shadow = 4,
        Reflection = 8,
        Refraction = 16,
    }

    [Flags]
    public enum SceneFlags : int
    {
        None = 0,
        UseSky = 1,
        UseFog = 2,
        UseReflection = 4,
        UseRefraction = 8,
        UseCulling = 64,
        /// <summary>
        /// Default is 3 = UseSky (1) + UseFog (2).
        /// </summary>
        Default = 3,
    }
}
