/*
 * Parses the MTF descriptor blocks that NTBackupStream.ReadDBLKWithoutProgress creates after
 * peeking the block type. Each constructor calls ReadData first. It then seeks to fixed offsets
 * from StartPosition to read its own fields, and calls ReadStreams last. Strings are read through
 * TAPE_ADDRESS pairs by ReadTapeString, which jumps to the string and comes back to just after the
 * pair. If a field read throws, the error is logged and that field and any later ones keep their
 * defaults.
 */
using System;
using System.IO;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// TAPE: the media header that starts a .bkf.
    /// </summary>
    public class HeaderDescriptorBlock : TapeBlockData
    {
        public string MediaName;
        public DateTime MediaDate;
        /// <summary>
        /// NTBackupStream copies this value into its own FormatLogicalBlockSize only when it is
        /// above zero. If reading it throws, it stays 0 and the reader keeps 1024 as the boundary
        /// for skipping unknown data.
        /// </summary>
        public UInt16 FormatLogicalBlockSize;

        public HeaderDescriptorBlock(NTBackupStream Reader)
        {
            this.ReadData(Reader);
            try
            {
                // Every seek is relative to StartPosition, so the fields can be read in any order.
                // MediaName's TAPE_ADDRESS is at offset 68.
                Reader.BaseStream.Position = StartPosition + 68;
                this.MediaName = Reader.ReadTapeString(this);
                Reader.BaseStream.Position = StartPosition + 84;
                this.FormatLogicalBlockSize = Reader.ReadUInt16();
                Reader.BaseStream.Position = StartPosition + 88;
                this.MediaDate = Reader.ReadDateTime();
            }
            catch (Exception exp)
            {
                // Catching here lets ReadStreams still run for a block whose fields are damaged,
                // for example a DATE_TIME cut short by the end of the file, which throws
                // EndOfStreamException.
                m_objLogFile.Error("HeaderDescriptorBlock()", exp);
            }
            this.ReadStreams(Reader);
        }
    }

    /// <summary>
    /// SSET: start of a backup set.
    /// </summary>
    public class BODataSetBlock : TapeBlockData
    {
        public UInt16 DataSetNumber;
        public string DataSetName;
        public string UserName;

        public BODataSetBlock(NTBackupStream Reader)
        {
            this.ReadData(Reader);
            try
            {
                Reader.BaseStream.Position = StartPosition + 62;
                // The set number takes the two bytes at 62. That leaves the reader at 64, where
                // the name's TAPE_ADDRESS is read without another seek.
                this.DataSetNumber = Reader.ReadUInt16();
                this.DataSetName = Reader.ReadTapeString(this);
                Reader.BaseStream.Position = StartPosition + 76;
                this.UserName = Reader.ReadTapeString(this);
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("BODataSetBlock()", exp);
            }
            this.ReadStreams(Reader);
        }
    }

    /// <summary>
    /// VOLB: a volume of a backup set.
    /// </summary>
    public class VolumeBlock : TapeBlockData
    {
        public string DeviceName;

        public VolumeBlock(NTBackupStream Reader)
        {
            this.ReadData(Reader);
            try
            {
                Reader.BaseStream.Position = StartPosition + 56;
                this.DeviceName = Reader.ReadTapeString(this);
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("VolumeBlock()", exp);
            }
            this.ReadStreams(Reader);
        }
    }

    /// <summary>
    /// DIRB: a folder; its name is the path below the volume, each component followed by '\'.
    /// </summary>
    public class FolderBlock : TapeBlockData
    {
        public EDIRBAttributes DIRBAttributes;
        public string DirectoryName = "";

        public FolderBlock(NTBackupStream Reader)
        {
            this.ReadData(Reader);
            try
            {
                // Unlike the name below, this is read wherever ReadData left the reader, not at a
                // fixed offset.
                this.DIRBAttributes = (EDIRBAttributes)Reader.ReadUInt32();
                Reader.BaseStream.Position = StartPosition + 80;
                // Turns NUL separators into backslashes. For example, stored "Docs\0Work\0"
                // becomes "Docs\Work\".
                this.DirectoryName = Reader.ReadTapeString(this).Replace('\0', '\\');
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("FolderBlock()", exp);
            }
            this.ReadStreams(Reader);
        }
    }

    /// <summary>
    /// FILE: a file, its data in the STAN stream that follows.
    /// </summary>
    public class FileBlock : TapeBlockData
    {
        public EFileAttributes FileAttributes;
        public DateTime LastModificationDate;
        public DateTime CreationDate;
        public DateTime BackupDate;
        public DateTime LastAccessDate;
        public string FileName;

        public FileBlock(NTBackupStream Reader)
        {
            this.ReadData(Reader);
            try
            {
                // The attributes take 4 bytes and the four DATE_TIMEs 5 bytes each, 20 in all,
                // read back to back. The name's address is then taken from the fixed offset 84.
                this.FileAttributes = (EFileAttributes)Reader.ReadUInt32();
                this.LastModificationDate = Reader.ReadDateTime();
                this.CreationDate = Reader.ReadDateTime();
                this.BackupDate = Reader.ReadDateTime();
                this.LastAccessDate = Reader.ReadDateTime();
                Reader.BaseStream.Position = StartPosition + 84;
                this.FileName = Reader.ReadTapeString(this);
            }
            catch (Exception exp)
            {
                m_objLogFile.Error("FileBlock()", exp);
            }
            this.ReadStreams(Reader);
        }

        /// <summary>
        /// Writes the file's data streams to TargetPath\FileName.
        /// </summary>
        public void SaveData(NTBackupStream Reader, string TargetPath, string FileName, TapesSection.OnSave FileSave)
        {
            // The FileName parameter, not the field, names the output file. FileSave is passed on
            // to ReadFileStream.
            this.ReadFileStream(Reader, TargetPath, FileName, FileSave);
        }
    }

    /// <summary>
    /// ESET: end of a backup set.
    /// </summary>
    public class EndOfDataSetBlock : TapeBlockData
    {
        public EndOfDataSetBlock(NTBackupStream Reader)
        {
            // ESET has no fields of its own here, so only the common header and the streams are
            // read.
            this.ReadData(Reader);
            this.ReadStreams(Reader);
        }
    }
}
