namespace HiZenlafen.Tools
{
    /// <summary>
    ///   Encapsulates the information for ZipFile.SaveProgress events.
    /// </summary>
    /// 
    public class SaveProgressEventArgs : ZipProgressEventArgs
    {
        int _entriesSaved;

        /// <summary>
        /// Only the total and the last entry name go to the base; the saved count is not a
        /// parameter.
        /// </summary>
        internal SaveProgressEventArgs(int entriesTotal, string lastEntry)
            : base(entriesTotal, lastEntry)
        {
        }

        /// <summary>
        /// Number of entries saved so far.
        /// </summary>
        public int EntriesSaved
        {
            get { return _entriesSaved; }
        }
    }
}
