namespace Archive
{
    /// <summary>
    /// These consts are inlined at every use. EndOfCentralDirSignature is uint while the other
    /// signatures are int, so comparisons need matching operand types.
    /// </summary>
    internal static class ArchiveSignatures
    {
        public const uint EndOfCentralDirSignature = 101010256u;
        public const int LocalFileHeaderSignature = 67324752;
        public const int DataDescriptorSignature = 134695760;
        public const int CentralDirectoryHeaderSignature = 33639248;
        /// <summary>
        /// 192 = 128 + 64, so EncryptedFlag includes the ArchiveFlag bit, and a test against
        /// EncryptedFlag also matches a value that has only ArchiveFlag set.
        /// </summary>
        public const int EncryptedFlag = 192;
        public const int ArchiveFlag = 128;
        public const ushort CompressorCodeA = 26126;
        public const ushort CompressorCodeB = 26127;
        public const ushort CompressorCodeC = 26128;
    }
}
