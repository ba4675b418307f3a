// Part of the XNA 3.1 stand-in (stubs/Xna): GameTime.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        /// <summary>
        /// This stub has only this parameterless constructor, unlike XNA 3.1, which also takes the
        /// four times.
        /// </summary>
        public GameTime() { }

        public TimeSpan TotalRealTime { get; internal set; }
        public TimeSpan ElapsedRealTime { get; internal set; }
        public TimeSpan TotalGameTime { get; internal set; }
        public TimeSpan ElapsedGameTime { get; internal set; }
        public bool IsRunningSlowly { get; internal set; }
    }
}
