/*
 * Lists physics surface materials and the kinds of trigger volumes and course triggers.
 */
namespace HiZenlafen.Physic
{
    public enum MaterialType : int
    {
        Styrox = 0,
        Fur = 1,
        Metal = 2,
        Stone = 3,
        Wood = 4,
        /// <summary>
        /// Default is 2, the same value as Metal, so the two compare equal and ToString may give
        /// either name.
        /// </summary>
        Default = 2,
    }

    public enum TriggerType : int
    {
        Sphere = 0,
        Box = 1,
        Plane = 2,
        TimeGate = 3,
        Start = 4,
        Finish = 5,
        Speed = 6,
        Jump = 7,
        Gravitron = 8,
        Gravity = 9,
    }
}
