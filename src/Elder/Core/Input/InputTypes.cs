/*
 * Enumerates input device kinds, game pad and mouse signals, and whether a signal is analog or
 * digital. Each enum starts at 0.
 */
namespace Elder.Core.Input
{
    public enum DeviceType : int
    {
        Unknown = 0,
        Keyboard = 1,
        Mouse = 2,
        GamePad = 3,
    }

    /// <summary>
    /// None is 0, so a default value names no control. The thumbsticks have a whole-stick value and
    /// separate X and Y axes.
    /// </summary>
    public enum GamePadSignal : int
    {
        None = 0,
        ButtonStart = 1,
        ButtonBack = 2,
        ButtonA = 3,
        ButtonB = 4,
        ButtonX = 5,
        ButtonY = 6,
        DigitalPadUp = 7,
        DigitalPadDown = 8,
        DigitalPadLeft = 9,
        DigitalPadRight = 10,
        TriggerLeft = 11,
        TriggerRight = 12,
        ShoulderLeft = 13,
        ShoulderRight = 14,
        ThumbStickLeft = 15,
        ThumbStickLeftX = 16,
        ThumbStickLeftY = 17,
        ThumbStickRight = 18,
        ThumbStickRightX = 19,
        ThumbStickRightY = 20,
    }

    /// <summary>
    /// AxisZ is listed next to AxisX and AxisY, and the three buttons follow at 4 to 6.
    /// </summary>
    public enum MouseSignal : int
    {
        None = 0,
        AxisX = 1,
        AxisY = 2,
        AxisZ = 3,
        ButtonLeft = 4,
        ButtonMiddle = 5,
        ButtonRight = 6,
    }

    public enum SignalType : int
    {
        Analog = 0,
        Digital = 1,
    }
}
