/*
 * Enumerates detail levels, which rise from Low (0) to Ultra (3), and eleven languages numbered 0
 * to 10.
 */
namespace Elder.Core.Properties
{
    public enum DetailType : int
    {
        Low = 0,
        Medium = 1,
        High = 2,
        Ultra = 3,
    }

    public enum Language : int
    {
        Dutch = 0,
        English = 1,
        French = 2,
        German = 3,
        Italian = 4,
        Spanish = 5,
        Japanese = 6,
        TraditionalChinese = 7,
        SimplifiedChinese = 8,
        Korean = 9,
        Portuguese = 10,
    }
}
