/*
 * Enumerates UI layout and widget states: alignment and stretch bit sets, button and list states,
 * orientation, scale modes and item flags.
 */
using System;

namespace Elder.Core.Interface
{
    /// <summary>
    /// Left, Right and CenterHorizontal are bits 1, 2 and 4, and Top, Bottom and CenterVertical are
    /// bits 8, 16 and 32.
    /// </summary>
    [Flags]
    public enum AlignmentFlags : int
    {
        None = 0,
        Left = 1,
        Right = 2,
        CenterHorizontal = 4,
        Top = 8,
        Bottom = 16,
        CenterVertical = 32,
        /// <summary>
        /// Center is 36 = 4 + 32, both center bits.
        /// </summary>
        Center = 36,
    }

    public enum ButtonState : int
    {
        None = 0,
        FadeIn = 1,
        FadeOut = 2,
        Active = 3,
        Inactive = 4,
    }

    /// <summary>
    /// Disabled is the only bit, so None means the item is enabled.
    /// </summary>
    [Flags]
    public enum ItemFlags : int
    {
        None = 0,
        Disabled = 1,
    }

    public enum ListState : int
    {
        None = 0,
        Decrement = 1,
        Increment = 2,
    }

    public enum OrientationType : int
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum ScaleMode : int
    {
        None = 0,
        Center = 1,
        LetterBox = 2,
        Stretch = 3,
    }

    [Flags]
    public enum StretchFlags : int
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        /// <summary>
        /// Fill is 3 = Horizontal (1) + Vertical (2).
        /// </summary>
        Fill = 3,
    }
}
