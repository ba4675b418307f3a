using System.IO;
using Elder.Core.Storage;

namespace App.Launcher
{
    /// <summary>
    /// The folders inside the storage: data, levels and logs.
    /// </summary>
    public static class StoragePathExtensions
    {
        public static void EnsureStorageDirectories(this StorageManager storage)
        {
            Directory.CreateDirectory(GetDataPath(storage));
            Directory.CreateDirectory(GetLevelPath(storage));
            Directory.CreateDirectory(Path.Combine(storage.Path, "Logs"));
        }

        public static string GetDataPath(this StorageManager storage)
        {
            return Path.Combine(storage.Path, "Data");
        }

        public static string GetLevelPath(this StorageManager storage)
        {
            return Path.Combine(storage.Path, "Levels");
        }

        /// <summary>
        /// The full path of a file in the given folder.
        /// </summary>
        public static string GetFilePath(string directory, string fileName)
        {
            return Path.Combine(directory, fileName);
        }
    }
}
