using System;
using System.IO;
using System.IO.Compression;

namespace HiZenlafen.Tools
{
    /// <summary>
    /// A zip archive read from disk. The unzipping is handed on to System.IO.Compression.
    /// </summary>
    public class ZipFile : IDisposable
    {
        private ZipArchive _archive;

        /// <summary>
        /// Opens the archive; a missing or damaged file throws.
        /// </summary>
        public ZipFile(string zipFileName)
        {
            FileStream stream = File.OpenRead(zipFileName);
            try
            {
                _archive = new ZipArchive(stream, ZipArchiveMode.Read);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Extracts every entry below the given directory, overwriting existing files.
        /// </summary>
        public void ExtractAll(string path)
        {
            foreach (ZipArchiveEntry entry in _archive.Entries)
            {
                string target = Path.Combine(path, entry.FullName);
                if (entry.Name.Length == 0)
                {
                    Directory.CreateDirectory(target);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                entry.ExtractToFile(target, true);
            }
        }

        public void Dispose()
        {
            if (_archive != null)
            {
                _archive.Dispose();
                _archive = null;
            }
        }
    }
}
