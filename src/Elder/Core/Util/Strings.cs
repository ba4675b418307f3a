namespace Elder.Core.Util
{
    /// <summary>
    /// The engine's message texts; each is its own key.
    /// </summary>
    public static class Strings
    {
        public const string ERROR_PLANAR_SHADOW = "ERROR_PLANAR_SHADOW";
        public const string ERROR_PLANAR_LIT = "ERROR_PLANAR_LIT";
    }
}
