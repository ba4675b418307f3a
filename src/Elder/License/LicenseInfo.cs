namespace Elder.License
{
    /// <summary>
    /// The stored licence (Config.License). No licence is stored yet: every key is refused and the
    /// game runs unlicensed (the licence issue gives the checks).
    /// </summary>
    public class LicenseInfo
    {
        public bool IsLicensed
        {
            get { return false; }
        }

        public string LocalId
        {
            get { return string.Empty; }
        }

        public bool Validate(string key)
        {
            return false;
        }

        public void Invalidate()
        {
        }

        public void WriteToFile(string path)
        {
        }
    }
}
