namespace Platform
{
    /// <summary>
    /// A start-up hook; it does nothing.
    /// </summary>
    internal static class Bootstrap
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
