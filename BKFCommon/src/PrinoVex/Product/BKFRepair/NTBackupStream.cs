using System;
using System.IO;
using System.Text;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Reader over a .bkf file (Microsoft Tape Format): reads its descriptor blocks (DBLKs).
    /// </summary>
    public class NTBackupStream : BinaryReader
    {
        #region Custom Events
        public delegate void OnPercentDone(ref int percentDone);
        public event OnPercentDone PercentDone;
        public delegate void updateScanStatus(int perDone, ulong totalDone, ulong totalSize);
        public event updateScanStatus onUpdateScanStatus;
        #endregion

        // Format Logical Block size, taken from the TAPE block; every DBLK starts on such a boundary.
        public int FormatLogicalBlockSize = 1024;
        private int m_LastPercent = -1;

        #region Constructor
        public NTBackupStream(string fileName)
            : base(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the DBLK at the current position with its streams, and reports the progress.
        /// </summary>
        public TapeBlockData ReadDBLK()
        {
            TapeBlockData block = ReadDBLKWithoutProgress();
            // Max(1, Length) avoids dividing by zero on an empty file. For example, position 512
            // of 2048 gives 25.
            int percent = (int)(BaseStream.Position * 100 / Math.Max(1L, BaseStream.Length));
            // The events fire only when the whole percentage changes, not for every block.
            if (percent != m_LastPercent && percent >= 0 && percent <= 100)
            {
                m_LastPercent = percent;
                if (PercentDone != null)
                    PercentDone(ref percent);
                if (onUpdateScanStatus != null)
                    onUpdateScanStatus(percent, (ulong)BaseStream.Position, (ulong)BaseStream.Length);
            }
            return block;
        }

        /// <summary>
        /// Reads the DBLK at the current position with its streams, leaving the position at the
        /// next DBLK. Data that is no DBLK is skipped up to the next Format Logical Block.
        /// </summary>
        public TapeBlockData ReadDBLKWithoutProgress()
        {
            long start = BaseStream.Position;
            switch (PeekNextBlockType())
            {
                case DataSetBlockType.MTF_TAPE:
                    HeaderDescriptorBlock header = new HeaderDescriptorBlock(this);
                    // A 0 from a damaged header keeps the previous size, so the division in the
                    // default branch never divides by zero.
                    if (header.FormatLogicalBlockSize > 0)
                        FormatLogicalBlockSize = header.FormatLogicalBlockSize;
                    return header;
                case DataSetBlockType.MTF_SFMB:
                    return new FilemarkBlock(this);
                case DataSetBlockType.MTF_SSET:
                    return new BODataSetBlock(this);
                case DataSetBlockType.MTF_VOLB:
                    return new VolumeBlock(this);
                case DataSetBlockType.MTF_DIRB:
                    return new FolderBlock(this);
                case DataSetBlockType.MTF_FILE:
                    return new FileBlock(this);
                case DataSetBlockType.MTF_ESET:
                    return new EndOfDataSetBlock(this);
                case DataSetBlockType.MTF_EOTM:
                    return new EOFTapeMarkerBlock(this);
                case DataSetBlockType.MTF_ESPB:
                case DataSetBlockType.MTF_CFIL:
                    return new EOPadSetBlock(this);
                default:
                    TapeBlockData unknown = new TapeBlockData(this);
                    // Jumps to the next Format Logical Block boundary after start, capped at the
                    // file length. For example, start 2500 with size 1024 gives (2 + 1) * 1024 =
                    // 3072. The +1 moves forward even when start is already on a boundary.
                    BaseStream.Position = Math.Min(BaseStream.Length, (start / FormatLogicalBlockSize + 1) * FormatLogicalBlockSize);
                    return unknown;
            }
        }

        /// <summary>
        /// Type of the DBLK at the current position, without moving; 0 (no member) at the end of the file.
        /// </summary>
        public DataSetBlockType PeekNextBlockType()
        {
            // With fewer than 4 bytes left it returns 0, which matches no member and so takes the
            // default branch.
            if (BaseStream.Length - BaseStream.Position < 4)
                return 0;
            DataSetBlockType type = (DataSetBlockType)ReadUInt32();
            // Steps back so the block constructor reads the ID again as part of the common header.
            BaseStream.Seek(-4, SeekOrigin.Current);
            return type;
        }

        /// <summary>
        /// Reads the TAPE_ADDRESS of the OS specific data (offset 44 of a DBLK) and the data it points to.
        /// </summary>
        public OSBaseData ReadOsSpecificData(long startPosition, OSData osId, byte osVersion, DataSetBlockType blockType)
        {
            OSBaseData osData = new OSBaseData();
            osData.Data = ReadTapeAddress(startPosition);
            return osData;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Reads a TAPE_ADDRESS (size, offset from the DBLK start) and the bytes it points to.
        /// </summary>
        internal byte[] ReadTapeAddress(long startPosition)
        {
            // TAPE_ADDRESS is a UInt16 size, then a UInt16 offset from startPosition. The position
            // is restored to just after these 4 bytes so that fixed fields keep being read in
            // order.
            ushort size = ReadUInt16();
            ushort offset = ReadUInt16();
            long next = BaseStream.Position;
            BaseStream.Position = startPosition + offset;
            // At end of file, ReadBytes returns fewer than size bytes rather than throwing.
            byte[] data = ReadBytes(size);
            BaseStream.Position = next;
            return data;
        }

        /// <summary>
        /// Reads a string kept after the fixed fields of a block, in the block's string type.
        /// </summary>
        internal string ReadTapeString(TapeBlockData block)
        {
            byte[] data = ReadTapeAddress(block.StartPosition);
            // Unicode here is UTF-16 little-endian. Every other string type is decoded as ASCII.
            if (block.StringType == StringCodeType.Unicode)
                return Encoding.Unicode.GetString(data);
            return Encoding.ASCII.GetString(data);
        }

        /// <summary>
        /// Reads an MTF DATE_TIME: 5 bytes packing year 14 bits, month 4, day 5, hour 5, minute 6, second 6.
        /// </summary>
        internal DateTime ReadDateTime()
        {
            byte[] b = ReadBytes(5);
            if (b.Length < 5)
                throw new EndOfStreamException();
            // The 5 bytes are read big-endian into 40 bits, with the year in the top 14 (v >> 26)
            // and the second in the low 6.
            ulong v = ((ulong)b[0] << 32) | ((ulong)b[1] << 24) | ((ulong)b[2] << 16) | ((ulong)b[3] << 8) | b[4];
            try
            {
                // A field out of range, such as month 0 or hour 24, makes the constructor throw,
                // and MinValue is returned instead.
                return new DateTime((int)(v >> 26), (int)(v >> 22) & 0xF, (int)(v >> 17) & 0x1F,
                    (int)(v >> 12) & 0x1F, (int)(v >> 6) & 0x3F, (int)v & 0x3F);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }
        #endregion
    }
}
