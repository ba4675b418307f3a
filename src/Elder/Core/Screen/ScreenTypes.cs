/*
 * Lists the states a screen can be in, and the transition effects as bits that can be ORed
 * together.
 */
using System;

namespace Elder.Core.Screen
{
    public enum ScreenState : int
    {
        Entering = 0,
        Active = 1,
        Exiting = 2,
        Hidden = 3,
    }

    [Flags]
    public enum TransitionFlags : int
    {
        None = 0,
        AlphaFade = 1,
        SlideLeft = 2,
        SlideRight = 4,
        SlideTop = 8,
        SlideBottom = 16,
        ZoomIn = 32,
        ZoomOut = 64,
    }
}
