namespace Platform
{
    /// <summary>
    /// The obfuscator's start-up hook; it does nothing.
    /// </summary>
    internal static class Bootstrap
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
