/*
 * Keeps one bit per achievement so that a single int records which of the twenty are earned.
 */
using System;

namespace HiZenlafen
{
    [Flags]
    public enum AchievementFlags : int
    {
        None = 0,
        /// <summary>
        /// AchievementN is 1 &lt;&lt; N, for example Achievement10 = 1 &lt;&lt; 10 = 1024. Bit 0 is
        /// unused by any name, and Achievement20 is bit 20.
        /// </summary>
        Achievement01 = 2,
        Achievement02 = 4,
        Achievement03 = 8,
        Achievement04 = 16,
        Achievement05 = 32,
        Achievement06 = 64,
        Achievement07 = 128,
        Achievement08 = 256,
        Achievement09 = 512,
        Achievement10 = 1024,
        Achievement11 = 2048,
        Achievement12 = 4096,
        Achievement13 = 8192,
        Achievement14 = 16384,
        Achievement15 = 32768,
        Achievement16 = 65536,
        Achievement17 = 131072,
        Achievement18 = 262144,
        Achievement19 = 524288,
        Achievement20 = 1048576,
    }
}
