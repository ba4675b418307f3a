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
        /// The AES key and block sizes in bits, then the ids of AES-128, AES-192 and AES-256 in a
        /// zip file's encryption header.
        /// </summary>
        public const int AesKeySize = 192;
        public const int AesBlockSize = 128;
        public const ushort AesAlgId128 = 26126;
        public const ushort AesAlgId192 = 26127;
        public const ushort AesAlgId256 = 26128;
    }
}
