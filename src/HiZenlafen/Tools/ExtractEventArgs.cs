using System;

namespace HiZenlafen.Tools
{
    /// <summary>
    /// Encapsulates the information for Extract and ExtractAll operations on ZipFile.
    /// </summary>
    public class ExtractEventArgs : EventArgs 
    {

        /// <summary>
        /// Private so that an instance always carries archive, location and overwrite values.
        /// </summary>
        private ExtractEventArgs() { }


        /// <summary>
        /// Parameter order is archive, location, overwrite, which differs from
        /// ExtractProgressEventArgs where overwrite comes before location.
        /// </summary>
        internal ExtractEventArgs(string archiveName, string extractLocation, bool wantOverwrite)
        {
            _archiveName = archiveName;
            _extractLocation = extractLocation;
            // Stored as passed, so handlers see the overwrite setting in effect for this
            // extraction.
            _wantOverwrite = wantOverwrite;
        }


        string _archiveName;
        string _extractLocation;
        bool _wantOverwrite;

        /// <summary>
        /// The ArchiveName passed to Extract() or ExtractAll().
        /// </summary>
        public string ArchiveName
        {
            get { return _archiveName; }
        }

        /// <summary>
        /// The ExtractLocation passed to Extract() or ExtractAll().
        /// </summary>
        public string ExtractLocation
        {
            get { return _extractLocation; }
        }

        /// <summary>
        /// The value of the Overwrite property on the ZipFile that is doing the extraction.
        /// </summary>
        public bool Overwrite
        {
            get { return _wantOverwrite; }
        }
    }
}
