/*
 * Parses one data-set block from an NTBackupStream. TapeBlockData reads the fixed header fields in
 * order, and the derived classes read their own fields after the header and then walk the event
 * streams that follow. Each stream walk begins at StartPosition plus OffsetToFirstEvent, rounded
 * up to a 4-byte boundary, and appends each parsed stream to Streams until it reaches an ID listed
 * in CheckStreamtype, SPAD or an empty ID. ReadData must run before any walk because it sets
 * StartPosition, OffsetToFirstEvent and a new Streams list. The walks share state through
 * GlobalData (Corrupted, LowDiskSpace, m_FileFirstEntry) and BKFFile.BackTrackedOffset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Header fields are declared in the order ReadData reads them from the stream, so a new field
    /// must be placed and read at its exact position.
    /// </summary>
    public class TapeBlockData
    {
        // DataSetBlock Header
        public DataSetBlockType BlockType;
        public BlockAttributes Attributes;
        /// <summary>
        /// Byte distance from StartPosition to the first event; every stream walk adds the two to
        /// find where to start.
        /// </summary>
        public UInt16 OffsetToFirstEvent;
        public OSData OSID;
        public byte OSVersion;
        /// <summary>
        /// ReadData resets this to 0 when the stored value is above 4 TiB.
        /// </summary>
        public UInt64 DisplayableSize;
        public UInt64 FormatLogicalAddress;
        public UInt16 ReservedMBC;
        public UInt16 Reserved1;
        public UInt16 Reserved2;
        public UInt16 Reserved3;
        public UInt32 ControlBlock;
        public UInt32 Reserved4;
        /// <summary>
        /// Read by the reader between Reserved4 and StringType, using OSID, OSVersion and the block
        /// type, so those three must already be read.
        /// </summary>
        public OSBaseData OsSpecificData;
        public StringCodeType StringType;
        public byte Reserved5;
        public UInt16 HeaderChecksum;

        // Data blocks Processing
        public long StartPosition;
        /// <summary>
        /// Replaced with an empty list on each ReadData call, so streams from an earlier read are
        /// dropped.
        /// </summary>
        public List<NTBackupDataStream> Streams;
        /// <summary>
        /// Only ever set to 0 here; GlobalData.m_FileFirstEntry, which ReadFileStream resets, is a
        /// separate value.
        /// </summary>
        public int m_FileFirstEntry;

        // Log Commons
        public ILog m_objLogFile;

        #region Custom Events
        public delegate void OnPercentDone(NTBackupStream Reader);
        public event OnPercentDone PercentDone;
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Reads nothing; the derived classes call ReadData and their own reads themselves.
        /// </summary>
        public TapeBlockData()
        {
            m_FileFirstEntry = 0;
            m_objLogFile = LogManager.GetLogger("");

        }
        /// <summary>
        /// Reads only the header, so Streams stays empty until a stream walk runs.
        /// </summary>
        public TapeBlockData(NTBackupStream Reader)
        {
            m_FileFirstEntry = 0;
            m_objLogFile = LogManager.GetLogger("");
            this.ReadData(Reader);
        }
        #endregion

        #region Protected Methods
        protected void ReadData(NTBackupStream Reader)
        {
            try
            {
                // Recorded before the first read, because it is the base that OffsetToFirstEvent
                // and the OS-specific read are measured from.
                StartPosition = Reader.BaseStream.Position;
                Streams = new List<NTBackupDataStream>();
                this.BlockType = (DataSetBlockType)Reader.ReadUInt32();
                this.Attributes = (BlockAttributes)Reader.ReadUInt32();
                this.OffsetToFirstEvent = Reader.ReadUInt16();
                this.OSID = (OSData)Reader.ReadByte();
                this.OSVersion = Reader.ReadByte();
                this.DisplayableSize = Reader.ReadUInt64();
                this.FormatLogicalAddress = Reader.ReadUInt64();
                this.ReservedMBC = Reader.ReadUInt16();
                this.Reserved1 = Reader.ReadUInt16();
                this.Reserved2 = Reader.ReadUInt16();
                this.Reserved3 = Reader.ReadUInt16();
                this.ControlBlock = Reader.ReadUInt32();
                this.Reserved4 = Reader.ReadUInt32();

                this.OsSpecificData = Reader.ReadOsSpecificData(StartPosition, this.OSID, this.OSVersion, BlockType);

                this.StringType = (StringCodeType)Reader.ReadByte();
                this.Reserved5 = Reader.ReadByte();
                this.HeaderChecksum = Reader.ReadUInt16();
                // 4 * 1024 * 1024 MB times 1024 * 1024 gives 4398046511104 bytes (4 TiB); a stored
                // 5 TiB value therefore becomes 0.
                UInt64 MaxDisplayableSize = (UInt64)(4L * 1024 * 1024); //Mb
                if ((DisplayableSize > long.MaxValue)
                    || (DisplayableSize > (MaxDisplayableSize * 1024 * 1024)))
                    DisplayableSize = 0; // check valid displayble size
            }
            catch (Exception ex)
            { }

        }
        /// <summary>
        /// Reads the same header as ReadData, but rejects sizes instead of clearing them: a size
        /// above 3 TiB throws a plain Exception, which the EndOfStreamException handler does not
        /// catch, so the caller receives it, while an early end of stream is swallowed.
        /// </summary>
        internal void ReadData1(NTBackupStream Reader)
        {
            try
            {
                StartPosition = Reader.BaseStream.Position;
                Streams = new List<NTBackupDataStream>();
                this.BlockType = (DataSetBlockType)Reader.ReadUInt32();
                this.Attributes = (BlockAttributes)Reader.ReadUInt32();
                this.OffsetToFirstEvent = Reader.ReadUInt16();
                this.OSID = (OSData)Reader.ReadByte();
                this.OSVersion = Reader.ReadByte();
                this.DisplayableSize = Reader.ReadUInt64();
                this.FormatLogicalAddress = Reader.ReadUInt64();
                this.ReservedMBC = Reader.ReadUInt16();
                this.Reserved1 = Reader.ReadUInt16();
                this.Reserved2 = Reader.ReadUInt16();
                this.Reserved3 = Reader.ReadUInt16();
                this.ControlBlock = Reader.ReadUInt32();
                this.Reserved4 = Reader.ReadUInt32();

                this.OsSpecificData = Reader.ReadOsSpecificData(StartPosition, this.OSID, this.OSVersion, BlockType);

                this.StringType = (StringCodeType)Reader.ReadByte();
                this.Reserved5 = Reader.ReadByte();
                this.HeaderChecksum = Reader.ReadUInt16();

                // 3298534883328 is 3 * 2^40 bytes.
                if (DisplayableSize > 3298534883328UL) // 3 TB
                {
                    throw new Exception();
                }
            }
            catch (EndOfStreamException ex)
            { }
        }
        /// <summary>
        /// Sets GlobalData.Corrupted to true when one of the listed stream IDs starts exactly at
        /// p_offset, and to false otherwise; the walks then start there without adding alignment
        /// padding.
        /// </summary>
        private void validStreamMarker(NTBackupStream Reader,long p_offset)
        {
            Reader.BaseStream.Seek(p_offset, SeekOrigin.Begin);
            StreamType MarkerType = (StreamType)Reader.ReadUInt32();
            // Steps back over the four marker bytes, so the reader is left at p_offset.
            Reader.BaseStream.Seek(-4, SeekOrigin.Current);
            if (MarkerType == StreamType.ADAT ||
                MarkerType == StreamType.NACL ||
                MarkerType == StreamType.NTEA ||
                MarkerType == StreamType.NTED ||
                MarkerType == StreamType.NTOI ||
                MarkerType == StreamType.NTPR ||
                MarkerType == StreamType.NTQU ||
                MarkerType == StreamType.NTRP ||
                MarkerType == StreamType.SPAD ||
                MarkerType == StreamType.SPAR ||
                MarkerType == StreamType.PNAM ||
                MarkerType == StreamType.FNAM ||
                MarkerType == StreamType.CSUM ||
                MarkerType == StreamType.CRPT ||
                MarkerType == StreamType.TSMP ||
                MarkerType == StreamType.TFDD ||
                MarkerType == StreamType.MAP2 ||
                MarkerType == StreamType.FDD2 ||
                MarkerType == StreamType.CPAD ||
                MarkerType == StreamType.STAN)
                GlobalData.Corrupted = true;
            else
                GlobalData.Corrupted = false;
        }
        /// <summary>
        /// Parses generic streams after the header and stops at the first ID that CheckStreamtype
        /// accepts. The stream holding that ID is still added to Streams. Exceptions are logged,
        /// not rethrown.
        /// </summary>
        protected void ReadStreams(NTBackupStream Reader)
        {
            try
            {
                
                 // Also sets GlobalData.Corrupted, which the seek below depends on.
                 long offsetPosition= OffsetToFirstEvent + StartPosition;
                 validStreamMarker(Reader,offsetPosition);
               
                
                /* For more detail, refer to SDK.
                   n%4, padding for 2^n bits.
                 * Events, such as File events, are always aligned with the starting address of the
                   DataSetBlock event. If the events in the DataSetBlock do not naturally
                   end on an address aligned with the size of the events, padding bytes may
                   be added.
                   */

                 long padding = (4 - offsetPosition % 4) % 4;
                // Padding rounds the offset up to a multiple of 4: an offset of 58 gives (4 - 2) %
                // 4 = 2 and a start at 60, while an offset of 60 gives (4 - 0) % 4 = 0.
                if (GlobalData.Corrupted)
                {
                   

                    // A marker was found at the unpadded offset, so the walk starts there.
                    Reader.BaseStream.Seek(offsetPosition, SeekOrigin.Begin);

                }
                else
                    Reader.BaseStream.Seek(offsetPosition + padding, SeekOrigin.Begin);
               
                
                
                string StreamsID = "";
                    do
                    {
                        NTBackupDataStream DataStream = new NTBackupDataStream(Reader);
                        StreamsID = DataStream.Header.StreamID;
                        bool ValidStreamID = CheckStreamtype(StreamsID);
                        // An ID containing two NUL characters ends the walk without adding the
                        // stream, and the reader is put back at the first-event offset.
                        if (StreamsID.Contains("\0\0"))
                        {
                            Reader.BaseStream.Position = offsetPosition; ;
                            break;
                        }
                        Streams.Add(DataStream);
                        if (ValidStreamID == true)
                        {
                            if (DataStream.Header != null)
                                if (StreamsID == "FILE" || StreamsID == "SSET" ||
                                    StreamsID == "VOLB" || StreamsID == "DIRB")
                                {

                                    // A FILE, SSET, VOLB or DIRB ID seen here means the reader has
                                    // moved into the next block's header. Rewinding 500 bytes lets
                                    // reading resume before it, and because each rewound-to
                                    // position is recorded, a second arrival at the same position
                                    // does not rewind again.
                                    if (!BKFFile.BackTrackedOffset.Contains(Reader.BaseStream.Position - 500))
                                    {
                                        Reader.BaseStream.Seek(-500, SeekOrigin.Current);
                                        BKFFile.BackTrackedOffset.Add(Reader.BaseStream.Position);
                                    }
                                }
                            // Any accepted ID ends the walk, whether or not a rewind happened.
                            break;
                        }
                    }
                    while ((StreamsID != "SPAD") && ( StreamsID != ""));
                
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("ReadStreams()", ex);
            }
        }
        /// <summary>
        /// Returns true only for the nine IDs listed; each stream walk treats such an ID as the end
        /// of the current block's streams.
        /// </summary>
        private bool CheckStreamtype(string StreamType)
        {
            switch (StreamType)
            {
                case "SSET":
                case "VOLB":
                case "DIRB":
                case "FILE":
                case "CFIL":
                case "ESPB":
                case "EOTM":
                case "SFMB":
                case "SPAD":
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Moves to the end of the underlying stream, whatever block is current.
        /// </summary>
        public void MoveToNextBlock(NTBackupStream Reader)
        {
            Reader.BaseStream.Seek(0, SeekOrigin.End);
        }
        /// <summary>
        /// Parses file-data streams, each built with TargetPath and FileName. The walk ends on an
        /// accepted ID, on low disk space, or on the first exception, which is logged.
        /// </summary>
        protected void ReadFileStream(NTBackupStream Reader, string TargetPath, string FileName, TapesSection.OnSave FileSave)
        {
            long offsetPosition = OffsetToFirstEvent + StartPosition;

            /* For more detail, refer to SDK.
                n%4, padding for 2^n bits.
              * Events, such as File events, are always aligned with the starting address of the
                DataSetBlock event. If the events in the DataSetBlock do not naturally
                end on an address aligned with the size of the events, padding bytes may
                be added.
                */
            long padding = (4 - offsetPosition % 4) % 4;
            // Uses the same alignment rule as ReadStreams, relying on the GlobalData.Corrupted
            // value left there by an earlier validStreamMarker call.
            if (GlobalData.Corrupted)
            {
                Reader.BaseStream.Seek(offsetPosition, SeekOrigin.Begin);
            }
            else
            {
                Reader.BaseStream.Seek(offsetPosition + padding, SeekOrigin.Begin);
            }
            
            string StreamsID = "";
            do
            {
                try
                {
                    NTBackupFileDataStream DataStream = new NTBackupFileDataStream(Reader, TargetPath, FileName);

                    stream_PercentDone(Reader);
                    StreamsID = DataStream.Header.StreamID;
                    // The stream is added before its ID is checked, so the stream that ends the
                    // walk is kept too.
                    Streams.Add(DataStream);                    
                    bool ValidStreamID = CheckStreamtype(StreamsID);
                    if (ValidStreamID == true)
                    {
                        // Clears the shared first-entry value once the file's streams reach a
                        // block boundary.
                        GlobalData.m_FileFirstEntry = 0;
                        break;
                    }
                    // Checked after the stream has been added, so the stream read in this pass is
                    // kept when the walk stops.
                    if (GlobalData.LowDiskSpace)
                    {
                        break;
                    }
                }
                catch (Exception exp)
                {
                    // An exception ends the walk with whatever streams were already added.
                    m_objLogFile.Error("ReadFileStream", exp);
                    break;
                }
            }
            while ((StreamsID != "SPAD") && StreamsID != "");
        }
        private void stream_PercentDone(NTBackupStream Reader)
        {
            if (this.PercentDone != null)
            {
            }
        }
        /// <summary>
        /// Always adds the padding, whatever GlobalData.Corrupted holds, and has no exception
        /// handler, so read errors reach the caller.
        /// </summary>
        protected void ReadVolumeStream(NTBackupStream Reader)
        {
            long offsetPosition = OffsetToFirstEvent + StartPosition;

            /* For more detail, refer to SDK.
                n%4, padding for 2^n bits.
              * Events, such as File events, are always aligned with the starting address of the
                DataSetBlock event. If the events in the DataSetBlock do not naturally
                end on an address aligned with the size of the events, padding bytes may
                be added.
                */
            long padding = (4 - offsetPosition % 4) % 4;
            Reader.BaseStream.Seek(offsetPosition + padding, SeekOrigin.Begin);

            string StreamsID = "";
            do
            {
                NTBackupVolumeDataStream DataStream = new NTBackupVolumeDataStream(Reader);
                StreamsID = DataStream.Header.StreamID;
                Streams.Add(DataStream);
                bool ValidStreamID = CheckStreamtype(StreamsID);
                if (ValidStreamID == true)
                {
                    break;
                }
            }
            while ((StreamsID != "SPAD") && StreamsID != "");
        }

        #endregion

        
    }

    /// <summary>
    /// Reads the header, then the 8-byte LastESETPBA that follows it, then the streams; this order
    /// matches the layout in the stream.
    /// </summary>
    public class EOFTapeMarkerBlock : TapeBlockData
    {
        public UInt64 LastESETPBA;

        public EOFTapeMarkerBlock(NTBackupStream Reader)
        {
            this.ReadData(Reader);
            this.LastESETPBA = Reader.ReadUInt64();
            this.ReadStreams(Reader);
        }
    }

    /// <summary>
    /// Holds only the common header and its streams, with no extra fields.
    /// </summary>
    internal class EOPadSetBlock : TapeBlockData
    {
        public EOPadSetBlock(NTBackupStream Reader)
        {
            this.ReadData(Reader);
            this.ReadStreams(Reader);
        }
    }

    /// <summary>
    /// Reads the header, the two counts, and then NumberOfFilemarkEntries 4-byte values, keeping at
    /// most as many as the data left can hold.
    /// </summary>
    internal class FilemarkBlock : TapeBlockData
    {
        public UInt32 NumberOfFilemarkEntries;
        public UInt32 FilemarkEntriesUsed;
        public UInt32[] PBAofPreviousFilemarksArray;

        public FilemarkBlock(NTBackupStream Reader)
        {
            try
            {
                this.ReadData(Reader);
                this.NumberOfFilemarkEntries = Reader.ReadUInt32();
                this.FilemarkEntriesUsed = Reader.ReadUInt32();
                // The number of whole 4-byte values left after the current position, which caps
                // the array size so a bad count cannot allocate more than the data holds.
                long entriesAvailable = (Reader.BaseStream.Length - Reader.BaseStream.Position) / 4;
                UInt32 entryCount = FilemarkEntriesUsed;
                // Example: with FilemarkEntriesUsed 40 and 20 bytes left, entriesAvailable is 5,
                // so the array holds 5 values.
                if (entriesAvailable < entryCount)
                    entryCount = (UInt32)Math.Max(0L, entriesAvailable);
                this.PBAofPreviousFilemarksArray = new UInt32[entryCount];
                // Consumes all NumberOfFilemarkEntries values, so the reader ends after the full
                // table, but it stores only the first entryCount. With 8 entries, 3 used and 100
                // bytes left, it reads 8 values and keeps 3.
                for (UInt32 i = 0; i < NumberOfFilemarkEntries; i++)
                {
                    UInt32 PBAValue = Reader.ReadUInt32();
                    if (i < entryCount)
                        this.PBAofPreviousFilemarksArray.SetValue(PBAValue, i);
                }
            }
            catch (Exception exp)
            {
                // An end of stream inside the loop lands here and leaves the array partly filled.
                m_objLogFile.Error("FilemarkBlock()", exp);
            }
        }
    }
}
