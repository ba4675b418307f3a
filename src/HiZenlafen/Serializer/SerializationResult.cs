/*
 * Serialization outcomes, where Ok is 0 and each other value names a reason for failure.
 */
namespace HiZenlafen.Serializer
{
    public enum SerializationResult : int
    {
        Ok = 0,
        NotFound = 1,
        InvalidSignature = 2,
        InvalidVersion = 3,
        InvalidAccess = 4,
    }
}
