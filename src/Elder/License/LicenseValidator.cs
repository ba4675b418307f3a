namespace Elder.License
{
    /// <summary>
    /// Asks the licence server about a key. Not connected yet: every request is refused.
    /// </summary>
    public static class LicenseValidator
    {
        public static bool SendLicenseRequest(string key, string localId)
        {
            return false;
        }
    }
}
