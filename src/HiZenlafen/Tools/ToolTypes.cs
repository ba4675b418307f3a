/*
 * Zip tool options and callbacks. One callback takes the uncompressed and compressed sizes and the
 * file name, and the other takes a local path and its name in the archive. Both return bool.
 */
namespace HiZenlafen.Tools
{
    public enum EncryptionAlgorithm : int
    {
        None = 0,
        PkzipWeak = 1,
    }

    public delegate bool ReReadApprovalCallback(int uncompressedSize, int compressedSize, string filename);

    public enum SelfExtractorFlavor : int
    {
        ConsoleApplication = 0,
        WinFormsApplication = 1,
    }

    public delegate bool WantCompressionCallback(string localFilename, string filenameInArchive);
}
