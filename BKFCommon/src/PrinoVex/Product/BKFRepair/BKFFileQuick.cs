/*
 * Builds a tree of backup sets, volumes, folders and files by reading the backup stream one block
 * at a time. ReadBKFFile first consumes a header block and a filemark block, then loops until the
 * stream position reaches TotalSize, the scan is cancelled or a stop condition is hit. Each pass
 * reads a block and interprets it by the type peeked on the previous pass. CurSet, CurVol and
 * CurDir hold the current parents, so a VOLB, DIRB or FILE block is attached under the most recent
 * set, volume or folder. Counts and new nodes go out through the base-class callbacks, and
 * percentages go out through OnProgressChange.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Holds a total size, a stream and a list of set entries together, each assigned unchanged by
    /// the constructor.
    /// </summary>
    public class ThreadData
    {
        public ulong TotalSize;
        public ArrayList SSETList;
        public NTBackupStream mStream;

        public ThreadData(ulong p_TotalSize, NTBackupStream p_mStream, ArrayList p_SSETList)
        {
            TotalSize = p_TotalSize;
            mStream = p_mStream;
            SSETList = p_SSETList;
        }
    }

    public class BKFFileQuick : BKFFile
    {
        public delegate void ProgressChange(int Progress, ulong TotalDone, ulong TotalSize);
        /// <summary>
        /// Backing delegate for OnProgressChange. It is invoked with a truncated percentage, the
        /// bytes consumed so far and TotalSize.
        /// </summary>
        private ProgressChange m_ProgressChange;
        public BKFFileQuick()
            : base()
        {
        }

        public BKFFileQuick(String fileName)
            : base(fileName)
        {
        }

        /// <summary>
        /// Explicit accessors combine handlers into m_ProgressChange, so raising it reaches every
        /// subscriber.
        /// </summary>
        public event ProgressChange OnProgressChange
        {
            add { m_ProgressChange += value; }
            remove { m_ProgressChange -= value; }
        }



        /// <summary>
        /// Returns Root even when the loop ends early through a read failure, an exception,
        /// cancellation, a partial-scan limit or StopLoading, so the caller gets whatever tree was
        /// built up to that point.
        /// </summary>
        public override TapesSection ReadBKFFile()
        {
            GlobalData.Corrupted = false;
            int iProgress = 0;
            WriteLog("ReadBKFFile started");
            // Clears any earlier cancel request so that it does not end this scan before the first
            // block.
            mCancel = false;
            // The first block is cast to a header with no check. A different block type throws,
            // and the exception leaves the method because this read is outside the loop's try.
            HeaderDescriptorBlock header = (HeaderDescriptorBlock)mStream.ReadDBLK();
            string[] MediaNameArray = header.MediaName.Split(' ');
            DisplayMediaName = header.MediaName;
            MediaName = header.MediaName;
            MediaCreatedOn = header.MediaDate;
            // Reading the filemark advances the stream past it before the data blocks are read.
            FilemarkBlock filemark = (FilemarkBlock)mStream.ReadDBLK();
            TapesSection Root = new TapesSection(header.MediaName, DataSetType.Root, 0);
            TapesSection CurSet = null;
            TapesSection CurVol = null;
            TapesSection CurDir = null;
            // The type is peeked before the block is read, so the switch below always interprets
            // the block read at the top of the loop by the type peeked one step earlier.
            DataSetBlockType nextSetType = mStream.PeekNextBlockType();
            TapesSection tp = null;
            TapeBlockData blk = new TapeBlockData();
            WriteLog("TotalSize::" + TotalSize.ToString());
            mStream.PercentDone += new NTBackupStream.OnPercentDone(mStream_PercentDone);
            // TotalDone is refreshed from the stream position at the end of every pass, so this
            // condition ends the loop once the position reaches TotalSize.
            while (TotalDone < TotalSize && !mCancel)
            {
                try
                {

                    try
                    {
                        // A block that cannot be read ends the scan, and the tree built so far is
                        // returned.
                        blk = mStream.ReadDBLK();
                        
                    }
                    catch (Exception ex)
                    {
                        BKFFile.m_objLogFile.Error("ReadBKFFile()", ex);
                        break;
                    }
                    // Reset so that the null checks below reflect only the node created for this
                    // block.
                    tp = null;
                    switch (nextSetType)
                    {
                        case DataSetBlockType.MTF_SSET: //'SSET': startofdataset
                            BODataSetBlock SSET = (BODataSetBlock)blk;
                            MediaCreatedBy = SSET.UserName;
                            // The displayed label combines the set number and name, for example
                            // "Set: 2 - Weekly", while Name is then overwritten with "Set-" plus
                            // the running set counter.
                            tp = Root.AddSet("Set: " + SSET.DataSetNumber + " - " + SSET.DataSetName, blk.StartPosition); // BODataSetBlock(DataSet Block)
                            CurSet = tp;
                            WriteLog("MTF_SSET::" + SSET.DataSetName);
                            tp.Name = "Set-" + setCount.ToString();
                            tp.MediaName = MediaName;
                            if (SetCountChange != null)
                                SetCountChange(setCount, tp);
                            setCount++;
                            break;
                        case DataSetBlockType.MTF_VOLB: //'VOLB': VolumeBlock 
                            VolumeBlock vb = (VolumeBlock)blk;
                            // CurSet must already exist. A VOLB before any SSET throws a null
                            // reference, which the outer catch turns into the end of the scan.
                            tp = CurSet.AddVolume(vb.DeviceName, blk.StartPosition);
                            CurVol = tp;
                            tp.MediaName = MediaName;
                            WriteLog("Volume::" + vb.DeviceName);
                            VolumeCount++;
                            if (VolumeCountChange != null)
                                VolumeCountChange(VolumeCount, tp);
                            break;
                        case DataSetBlockType.MTF_DIRB: //'DIRB': DirectoryBlock
                            FolderBlock fb = (FolderBlock)blk;
                            // When the path is stored in a stream, the folder name comes from the
                            // PNAM stream, decoded as ANSI or UTF-16 according to the block's
                            // string type, with its final character removed.
                            if ((fb.DIRBAttributes & EDIRBAttributes.DIRB_PATH_IN_STREAM_BIT) != 0)
                            {
                                foreach (NTBackupDataStream ss in fb.Streams)
                                {
                                    if (ss.Header.StreamID == "PNAM")
                                    {
                                        if (fb.StringType == StringCodeType.ANSI)
                                        {
                                            ASCIIEncoding enc = new ASCIIEncoding();
                                            string data = enc.GetString(ss.Data);
                                            // An empty decoded string makes Substring(0, -1)
                                            // throw, which ends the scan through the outer catch.
                                            data = data.Substring(0, data.Length - 1);
                                            tp = CurVol.AddFolder(data, blk.StartPosition);
                                            tp.MediaName = MediaName;
                                        }
                                        else if (fb.StringType == StringCodeType.Unicode)
                                        {
                                            // A Unicode PNAM stream with no data adds no folder.
                                            // FolderCount is still incremented below, but the
                                            // callback is skipped because tp stays null.
                                            if(ss.Data != null)
                                            {
                                                UnicodeEncoding enc = new UnicodeEncoding();
                                                string data = enc.GetString(ss.Data);
                                                data = data.Substring(0, data.Length - 1);
                                                tp = CurVol.AddFolder(data, blk.StartPosition);
                                                tp.MediaName = MediaName;
                                            }
                                            
                                        }
                                        FolderCount++;
                                        if (FolderCountChange != null)
                                            if (tp != null) FolderCountChange(FolderCount, tp);
                                    }
                                }
                            }
                            else
                            {
                                // The name comes from the block itself, again with its final
                                // character removed, for example "Docs\" becomes "Docs".
                                tp = CurVol.AddFolder(fb.DirectoryName.Substring(0, fb.DirectoryName.Length - 1), blk.StartPosition
                                   ); // DirectoryBlock.DirectoryName         
                                tp.MediaName = MediaName;
                                WriteLog("Folder::" + fb.DirectoryName);
                                FolderCount++;
                                if (FolderCountChange != null)
                                    FolderCountChange(FolderCount, tp);
                            }
                            // CurDir moves only when a folder node was created, so files after an
                            // undecodable DIRB go into the previous folder.
                            if (tp != null)
                                CurDir = tp;
                            break;
                        case DataSetBlockType.MTF_FILE: //'FILE': FileBlock
                            FileBlock fileblock1 = (FileBlock)blk;
                            tp = null;
                            // A file that arrives before any folder in the stream gets a
                            // "Recovered Folder" under the current volume. Later files reuse that
                            // folder until the next DIRB replaces CurDir.
                            if (CurDir == null)
                            {
                                CurDir = CurVol.AddFolder("Recovered Folder", blk.StartPosition);
                                FolderCount++;
                                if (FolderCountChange != null)
                                    if (CurDir != null) FolderCountChange(FolderCount, CurDir);
                            }
                            // File names read from an FNAM stream are used as decoded, without the
                            // final-character trim applied to folder names.
                            if ((fileblock1.FileAttributes & EFileAttributes.FILE_NAME_IN_STREAM_BIT) != 0)
                            {
                                foreach (NTBackupDataStream ss in fileblock1.Streams)
                                {
                                    WriteLog(ss.Header.StreamID);
                                    if (ss.Header.StreamID == "FNAM")
                                    {
                                        if (fileblock1.StringType == StringCodeType.ANSI)
                                        {
                                            ASCIIEncoding enc = new ASCIIEncoding();
                                            string data = enc.GetString(ss.Data);
                                            tp = CurDir.AddFile(data, blk.StartPosition, fileblock1.DisplayableSize, fileblock1.LastModificationDate
                                          );// FileBlock.FileName
                                            tp.MediaName = MediaName;
                                            tp.BackupDate = fileblock1.BackupDate;
                                            tp.CreationDate = fileblock1.CreationDate;
                                            tp.FileAttributes = fileblock1.FileAttributes;
                                            tp.LastAccessDate = fileblock1.LastAccessDate;
                                            FileCount++;
                                            if (FileCountChange != null)
                                                FileCountChange(FileCount, tp);
                                        }
                                        else if (fileblock1.StringType == StringCodeType.Unicode)
                                        {
                                            UnicodeEncoding enc = new UnicodeEncoding();
                                            string data = enc.GetString(ss.Data);
                                            tp = CurDir.AddFile(data, blk.StartPosition, fileblock1.DisplayableSize, fileblock1.LastModificationDate
                                          );
                                            tp.BackupDate = fileblock1.BackupDate;
                                            tp.CreationDate = fileblock1.CreationDate;
                                            tp.FileAttributes = fileblock1.FileAttributes;
                                            tp.LastAccessDate = fileblock1.LastAccessDate;
                                            tp.MediaName = MediaName;
                                            FileCount++;
                                            if (FileCountChange != null)
                                                if (tp != null) FileCountChange(FileCount, tp);

                                        }
                                    }
                                }
                            }
                            else
                            {
                                WriteLog("File::" + fileblock1.FileName);
                                tp = CurDir.AddFile(fileblock1.FileName, blk.StartPosition, fileblock1.DisplayableSize, fileblock1.LastModificationDate
                                   );// FileBlock.FileName
                                tp.BackupDate = fileblock1.BackupDate;
                                tp.CreationDate = fileblock1.CreationDate;
                                tp.FileAttributes = fileblock1.FileAttributes;
                                tp.LastAccessDate = fileblock1.LastAccessDate;
                                tp.MediaName = MediaName;
                                FileCount++;
                                // On this path only, when FileCountChange has a subscriber,
                                // progress is also reported per file and StopLoading is checked
                                // before the file is announced.
                                if (FileCountChange != null)
                                {
                                    mLastPos = mStream.BaseStream.Position;
                                    TotalDone = (ulong)mStream.BaseStream.Position;
                                    // The percentage is position divided by length in floating
                                    // point, times 100, then truncated. For example, position 512
                                    // of 2048 gives 25.
                                    iProgress = (int)(((float)mLastPos / ((float)mStream.BaseStream.Length)) * 100);
                                    if (iProgress >= 0 && iProgress <= 100 && m_ProgressChange != null)
                                        m_ProgressChange(iProgress, TotalDone, TotalSize);
                                    if (StopLoading)
                                    {
                                        // This break leaves only the switch, skipping
                                        // FileCountChange for this file. The StopLoading check
                                        // after the switch then ends the loop.
                                        break;
                                    }
                                    FileCountChange(FileCount, tp);
                                }

                            }
                            break;
                        // These block types add nothing to the tree. The loop simply moves on to
                        // the next block.
                        case DataSetBlockType.MTF_SFMB: //'SFMB': off
                        case DataSetBlockType.MTF_ESPB: //'ESPB': outofdataset
                        case DataSetBlockType.MTF_TAPE: //'TAPE': starttape                
                        case DataSetBlockType.MTF_CFIL: //'CFIL'
                        case DataSetBlockType.MTF_EOTM: //'EOTM':outofmedia:   
                        case DataSetBlockType.MTF_ESET: //'ESET': outof mediaset
                            break;

                        // Any other type reports 100 percent and sets StopLoading, so the check
                        // after the switch ends the scan after this pass.
                        default:
                            if (m_ProgressChange != null)
                                m_ProgressChange(100, TotalDone, TotalSize);
                            StopLoading = true;
                            break;
                    }
                    // The type peeked here selects the case for the block read on the next pass.
                    nextSetType = mStream.PeekNextBlockType();
                    mLastPos = mStream.BaseStream.Position;

                    // Updating TotalDone here is what lets the while condition end the loop at
                    // TotalSize.
                    TotalDone = (ulong)mStream.BaseStream.Position;
                    iProgress = (int) (((float) mLastPos/((float) mStream.BaseStream.Length))*100);
                    WriteLog(mStream.BaseStream.Position.ToString() +","+ nextSetType +"=="+ iProgress);
                    // Values outside 0..100 are not reported. Such values can occur if the
                    // position ever exceeds the stream length.
                    if (iProgress >= 0 && iProgress <= 100 && m_ProgressChange != null)
                        m_ProgressChange(iProgress, TotalDone, TotalSize);


                    // A positive PartialScanValue limits the scan to the first part of the stream.
                    // For example, 30 stops after the first block that ends at or beyond 30
                    // percent.
                    if (PartialScanValue > 0 && iProgress >= PartialScanValue)
                    {
                        break;
                    }
                    if (StopLoading)
                    {
                        break;
                    }

                }
                catch(Exception ex)
                {
                    // Any failure while interpreting a block, such as a failed cast or a missing
                    // parent, is logged and ends the scan with the tree built so far.
                    WriteLog(ex.Message);
                    break;
                }
                finally
                {
                }
            }
            return Root;
        }
    }
}
