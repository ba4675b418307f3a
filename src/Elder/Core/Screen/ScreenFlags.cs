/*
 * Each value is a separate bit, so several flags combine with | and are tested with &, and None
 * clears them all.
 */
using System;

namespace Elder.Core.Screen
{
    /// <summary>
    /// The bits behind ScreenBase's boolean properties.
    /// </summary>
    [Flags]
    public enum ScreenFlags : int
    {
        None = 0,
        ForceUpdate = 1,
        IsEntered = 2,
        IsExiting = 4,
        IsFocused = 8,
        IsHidden = 16,
        IsPopup = 32,
        NeverCovered = 64,
        OtherScreenHasFocus = 128,
        UseSharedContentManager = 256,
    }
}
