namespace PrinoVex.Zip
{
    /// <summary>
    /// A file held in a zip archive: its headers and its (compressed) data.
    /// </summary>
    public class ZipFileEntry
    {
        public string FileName;
        public ZipLocalHeader Header;
        public ZipCentralHeader CentralHeader;
        /// <summary>
        /// Percent saved, from the header sizes: 300 of 1000 bytes gives 70.
        /// </summary>
        public float CompressRatio;
        /// <summary>
        /// Compressed bytes as stored; stays null when the size is zero or when FileTooLarge is
        /// set.
        /// </summary>
        public byte[] FileData;
        public bool FileTooLarge;
    }

    /// <summary>
    /// The local file header that stands before each file's data (signature 0x04034b50).
    /// </summary>
    public class ZipLocalHeader
    {
        public int Signature;
        public short Version;
        public short GenPurposeFlag;
        public short CompressionMethod;
        /// <summary>
        /// The four raw bytes of the modification time and date, kept before they are split.
        /// </summary>
        public byte[] array;
        public int Datetime;
        public short LastModFileTime;
        public short LastModFileDate;
        public int Crc;
        public int CompressedSize;
        public uint UncompressedSize;
        public short FileNameLength;
        public short ExtraFieldLength;
    }

    /// <summary>
    /// An entry of the central directory at the end of the archive (signature 0x02014b50).
    /// </summary>
    public class ZipCentralHeader
    {
        public int Signature;
        public short VersionMade;
        public short VersionExtract;
        public short GenPurposeBitFlag;
        public short CompressionMethod;
        public short LastModFileTime;
        public short LastModFileDate;
        public int Crc;
        public int CompressedSize;
        public uint UncompressedSize;
        public short FileNameLength;
        public short ExtraFieldLength;
        public short FileCommentLength;
        public short StartDiskNumber;
        public short InternalFileAttribute;
        public int ExternalFileAttribute;
        public int OffSetLocalHeader;
        public string FileName;
    }

    /// <summary>
    /// A file whose central directory entry disagrees with the data found at its offset.
    /// </summary>
    public class CorruptZip
    {
        public string FileName;
        /// <summary>
        /// Org* values come from the central directory, Real* from the scan of the data.
        /// </summary>
        public int OrgOffset;
        public int OrgSize;
        public int RealOffset;
        public int Crc;
        public int UnCompressedSize;
        public int RealSize;
    }
}
