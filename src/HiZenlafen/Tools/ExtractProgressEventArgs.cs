namespace HiZenlafen.Tools
{
    /// <summary>
    ///   Encapsulates the information for ZipFile.ExtractProgress events.
    /// </summary>
    /// 
    public class ExtractProgressEventArgs : ZipProgressEventArgs
    {
        int _entriesExtracted;
        bool _overwrite;
        string _locationToExtractTo;

        /// <summary>
        /// Parameter order is total, overwrite, location, name. The name comes last here but second
        /// in the base constructor.
        /// </summary>
        internal ExtractProgressEventArgs(int entriesTotal, bool overwrite, string locationToExtract, string lastEntry)
            : base(entriesTotal, lastEntry)
        {
            // Overwrite and location are stored as given, with no check for null or empty
            // location.
            _overwrite = overwrite;
            _locationToExtractTo = locationToExtract;
        }

        /// <summary>
        /// Number of entries extracted so far.
        /// </summary>
        public int EntriesExtracted
        {
            get { return _entriesExtracted; }
        }

        /// <summary>
        /// The value of the Overwrite property on the ZipFile that is doing the extraction.
        /// </summary>
        public bool Overwrite
        {
            get { return _overwrite ; }
        }

        /// <summary>
        /// The ExtractLocation passed to Extract() or ExtractAll().
        /// </summary>
        public string ExtractLocation
        {
            get { return _locationToExtractTo; }
        }
    }
}
