using System.Windows.Forms;
using Elder.Core.Storage;
using HiZenlafen.Tools;

namespace App.Launcher
{
    /// <summary>
    /// Holds the entry point
    /// </summary>
    internal static class Program
    {
        [System.STAThread]
        static void Main(string[] args)
        {
            CommandRunner.ProcessArguments(args);
        }
    }

    /// <summary>
    /// Startup
    /// </summary>
    internal static class CommandRunner
    {
        /// <summary>
        /// Game Entry Point
        /// </summary>
        public static void ProcessArguments(string[] args)
        {
            bool showLocalId = false;

            if (args.Length >= 1)
            {
                // Only the first argument is read as a switch, compared case-insensitively; any
                // other first argument falls through to a normal start.
                if (args[0].ToLower() == "/cid")
                {
                    // Only this flag differs between a "/cid" start and a plain start.
                    showLocalId = true;
                }
                else if (args[0].ToLower() == "/extractzip")
                {
                    // A missing path becomes an empty string, so opening the archive goes through
                    // the catch and shows the failure message.
                    string zipPath = args.Length > 1 ? args[1] : string.Empty;

                    try
                    {
                        // Any exception from opening, creating storage or extracting is caught
                        // alike, so the message cannot tell which step failed.
                        using (ZipFile zip = new ZipFile(zipPath))
                        {
                            using (StorageManager storage = new StorageManager("GameStorage"))
                            {
                                // The storage folders are ensured before extraction so the data
                                // path exists to extract into.
                                StoragePathExtensions.EnsureStorageDirectories(storage);
                                zip.ExtractAll(StoragePathExtensions.GetDataPath(storage));
                                MessageBox.Show(zipPath + " successfully extracted.", "Success!", MessageBoxButtons.OK);
                            }
                        }
                    }
                    catch // Something went wrong trying to extract files from the zip...
                    {
                        MessageBox.Show("Failed to extract files from '" + zipPath + "'. Make sure the file exists, and that it is not corrupted.",
                            "Something went wrong...", MessageBoxButtons.OK);
                    }

                    /* Prevents the normal init from happening after attempting to extract
                     * the files in the zip. */
                    return;
                }
            }

            /* Run the game like normal... */
            using (Config game = new Config(showLocalId)) game.Run();
        }

        internal static bool ReturnsTrue() { return true; }

        internal static bool ReturnsFalse() { return false; }
    }
}
