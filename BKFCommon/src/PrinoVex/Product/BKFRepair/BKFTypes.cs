using System;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// DBLK types: each value is the 4-letter MTF ID read as a little-endian UInt32.
    /// </summary>
    public enum DataSetBlockType : uint
    {
        /// <summary>
        /// Each value must equal the four ID bytes as ReadUInt32 returns them, because
        /// PeekNextBlockType and ReadData cast the raw UInt32 straight to this type. An ID not
        /// listed becomes an unnamed value and takes the default branch of ReadDBLKWithoutProgress.
        /// </summary>
        MTF_TAPE = 0x45504154,
        MTF_SSET = 0x54455353,
        MTF_VOLB = 0x424C4F56,
        MTF_DIRB = 0x42524944,
        MTF_FILE = 0x454C4946,
        MTF_CFIL = 0x4C494643,
        MTF_ESPB = 0x42505345,
        MTF_ESET = 0x54455345,
        MTF_EOTM = 0x4D544F45,
        MTF_SFMB = 0x424D4653,
        MTF_ETED = 0x44455445,
        MTF_2CCC = 0x43434332,
        MTF_2CWC = 0x43574332,
    }

    /// <summary>
    /// Block attributes of the common DBLK header (MTF 1.00a).
    /// </summary>
    [Flags]
    public enum BlockAttributes : uint
    {
    }

    /// <summary>
    /// OS ID of the common DBLK header (14 = Windows NT).
    /// </summary>
    public enum OSData : byte
    {
    }

    /// <summary>
    /// The OS specific data that the TAPE_ADDRESS at offset 44 of a DBLK points to.
    /// </summary>
    public class OSBaseData
    {
        public byte[] Data;
    }

    [Flags]
    public enum EDIRBAttributes : uint
    {
        /// <summary>
        /// Read from the UInt32 at offset 52 of a DIRB, right after the common header.
        /// </summary>
        DIRB_PATH_IN_STREAM_BIT = 0x00020000,
    }

    [Flags]
    public enum EFileAttributes : uint
    {
        /// <summary>
        /// Read from the UInt32 at offset 52 of a FILE block. It has the same bit value as the DIRB
        /// flag, but comes from a different block.
        /// </summary>
        FILE_NAME_IN_STREAM_BIT = 0x00020000,
    }

    /// <summary>
    /// Kind of a node in the tree of a backup (TapesSection).
    /// </summary>
    public enum DataSetType
    {
        Root,
        DataSet,
        VOLUME_SNAPSHOT,
        Folder,
        File,
        StreamMapName,
        DataSetNamePath,
        StreamDataSet,
        ImageDataSet,
    }
}
