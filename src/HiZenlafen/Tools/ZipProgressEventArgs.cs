using System;

namespace HiZenlafen.Tools
{
    /// <summary>
    ///   Encapsulates the information for EntrySave, Extract and ExtractAll operations.
    /// </summary>
    /// 
    public class ZipProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Private so that no instance can be made without a total and a last-entry name.
        /// </summary>
        private ZipProgressEventArgs() { }

        int _entriesTotal;
        bool _cancel;
        string _nameOfLastEntry;


        /// <summary>
        /// Internal, so only code in this assembly can raise progress with these values.
        /// </summary>
        internal ZipProgressEventArgs(int entriesTotal, string lastEntry)
        {
            _entriesTotal = entriesTotal;
            _nameOfLastEntry = lastEntry;
        }


        /// <summary>
        /// The total number of entries to be saved or extracted.
        /// </summary>
        public int EntriesTotal
        {
            get { return _entriesTotal; }
        }

        /// <summary>
        /// In an event handler, set this to cancel the save or extract 
        /// operation that is in progress. 
        /// </summary>
        public bool Cancel 
        {
            get { return _cancel; }
            // Cancel only latches on. Once any handler sets true, a later false leaves it true, so
            // one handler cannot undo another's cancel.
            set { _cancel = _cancel || value; }
        }


        /// <summary>
        /// The name of the last entry saved or extracted.
        /// </summary>
        public string NameOfLatestEntry
        {
            get { return _nameOfLastEntry; }
        }
    }
}
