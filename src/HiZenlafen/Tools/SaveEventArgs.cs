using System;

namespace HiZenlafen.Tools
{
    /// <summary>
    /// Encapsulates the information for Save() operations on ZipFile.
    /// </summary>
    public class SaveEventArgs : EventArgs 
    {

        /// <summary>
        /// Private so that an instance always carries an archive name.
        /// </summary>
        private SaveEventArgs() {}

        internal SaveEventArgs(string archiveName)
        {
            // Stored as passed; null is kept as null.
            _archiveName = archiveName;
        }


        string _archiveName;

        /// <summary>
        /// The ArchiveName passed to Save().
        /// </summary>
        public string ArchiveName
        {
            get { return _archiveName; }
        }


    }
}
