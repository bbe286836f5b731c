/*
 * Reads a tape-format backup file through an NTBackupStream and builds a TapesSection tree of
 * sets, volumes, folders and files, raising count and progress callbacks as each node is added.
 * Open, or the constructor that takes a file name, must run first because it creates mStream and
 * sets TotalSize, which every read method uses. ReadBKFFile walks blocks in order from one start
 * point. ReadBKFFileDeepScan first gathers candidate set offsets with f_AnalysingSet and then
 * walks the span between each pair of offsets, while ReadPartialBKFFile walks a percentage window
 * of the file. Before walking, both full readers scan raw chunks for the ASCII tags DIRB, VOLB,
 * FILE and SSET, parse each tag as a block, and start from the earliest one that parses. The count
 * fields, SSETList, the static RepeatOffset and the GlobalData flags carry state across calls.
 */
using System;
using PrinoVex.Product.BKFRepair;
using System.Collections;
using System.Text;
using System.IO;
using System.Reflection;
using log4net;
using System.Threading;

namespace PrinoVex.Product.BKFRepair
{
	/// <summary>
	/// Holds the open stream, the tree-building readers and the counters and callbacks they drive.
	/// One instance is used per opened file.
	/// </summary>
	public class BKFFile
	{

		/// <summary>
		/// A value of -1 here and in m_ScanRangeTo means no range has been set. They are reached
		/// only through the ScanRangeFrom and ScanRangeTo properties.
		/// </summary>
		private int m_ScanRangeFrom = -1;
		private int m_ScanRangeTo = -1;

		#region Variables

		/// <summary>
		/// RefreshUI is raised from f_AnalysingSet once every 50 chunks and receives the stream
		/// length.
		/// </summary>
		public delegate void OnRefreshUI(long size);
		public event OnRefreshUI RefreshUI;
		public delegate void OnExchangeBackup();
		public event OnExchangeBackup ExchangeBackup;
        /// <summary>
        /// OnProgressChange receives a percentage, the bytes done and the total. updateStatus, the
        /// SSET case of ReadPartialBKFFile and the default branches of the full readers invoke it
        /// without a null check, so a handler must be attached before reading.
        /// </summary>
        public delegate void ProgressChange(int Progress, ulong TotalDone, ulong TotalSize);
		public event ProgressChange OnProgressChange;

        /// <summary>
        /// The filename constructor subscribes BKFFile_ssetArray to this event. Raising it replaces
        /// SSETList with the list it is given.
        /// </summary>
        public delegate void OnThreadOver(ArrayList ssetArray);
		public event OnThreadOver ssetArray;
        public delegate void setFound(int count);
		public event setFound onSetFound;
        public delegate void folderFound(int count);
        public event folderFound onFolderFound;
        public delegate void fileFound(int count);
        public event fileFound onFileFound;
	   
        /// <summary>
        /// These counters only grow, and nothing in this class resets them. They keep accumulating
        /// across repeated reads on the same instance, which shows in generated names such as
        /// "Set-3" or "Recovered Volume 2".
        /// </summary>
        public int FileCount = 0;
        public int VolumeCount = 0;
        public int FolderCount = 0;
        public int setCount = 0;
		/// <summary>
		/// A value of -1 turns partial scanning off. A positive value is used two ways: as a
		/// progress percentage at which the full readers stop, and as a count limit on set offsets
		/// in f_AnalysingSet and on segments in ReadBKFFileDeepScan.
		/// </summary>
		public int m_PartialScanValue=-1;
		/// <summary>
		/// CancelRead sets this flag. Open and each full read clear it.
		/// </summary>
		public bool mCancel;
		public bool QuickLoad = true;
		/// <summary>
		/// mLastPos is the stream position after the most recent block and feeds the percentage
		/// sent to OnProgressChange.
		/// </summary>
		public long mLastPos;
		/// <summary>
		/// Set in Open to one hundredth of the stream length, using integer division.
		/// </summary>
		public long mIncrement;
		/// <summary>
		/// Static, so every instance shares it. After a file block is read without an in-stream
		/// name, the stream position is compared with this value. If it equals the previous one,
		/// the position is pushed 4 bytes forward so the walk does not keep landing on the same
		/// spot.
		/// </summary>
		public static long RepeatOffset = 0;
		/// <summary>
		/// The read loops check this flag after each block and stop when it is true. The default
		/// branch of each switch also sets it when it meets an unrecognised block type.
		/// </summary>
		public bool m_StopLoading = false;
		/// <summary>
		/// TotalSize is the file length captured in Open. TotalDone is the position the full
		/// readers have reached, and their loops end when it reaches TotalSize.
		/// </summary>
		public ulong TotalSize;
		public ulong TotalDone;
		public ManualResetEvent objReset;
        
		/// <summary>
		/// Created by Open. It is null after the parameterless constructor until Open is called.
		/// </summary>
		public NTBackupStream mStream;

		public DateTime MediaCreatedOn;
        /// <summary>
        /// Holds start offsets as boxed long values plus the file length as a boxed ulong, added as
        /// a final bound. The mixed types are why ReadBKFFileDeepScan checks each entry's runtime
        /// type before comparing it with TotalSize.
        /// </summary>
        public ArrayList SSETList = new ArrayList();

        public string MediaName;
		public string MediaDescription;
		public string NTBackupVersion;
		public string MediaCreatedBy;
		public string DisplayMediaName;

		public static ArrayList BackTrackedOffset = new ArrayList();
		public static ArrayList FileArray = new ArrayList();
        /// <summary>
        /// These callbacks are public delegate fields, not events, so callers assign them directly.
        /// Each invocation is guarded by a null check. Most receive the running count and the
        /// TapesSection node that was just added.
        /// </summary>
        public delegate void OnFileCountChange(int fileCount, TapesSection node);
		public OnFileCountChange FileCountChange;
        public delegate void OnFolderCountChange(int folderCount, TapesSection node);
		public OnFolderCountChange FolderCountChange;
        public delegate void OnVolumeCountChange(int volumeCount, TapesSection node);
		public OnVolumeCountChange VolumeCountChange;
        /// <summary>
        /// SetCountChange receives the zero-based set index from before the increment, whereas
        /// onSetFound receives that index plus one.
        /// </summary>
        public delegate void OnSetCountChange(int volumeCount, TapesSection node);
		public OnSetCountChange SetCountChange;
        /// <summary>
        /// AnalysingSet is invoked with true before ReadBKFFileDeepScan runs f_AnalysingSet and
        /// with false after it returns.
        /// </summary>
        public delegate void OnAnalysisingSet(bool mode);
		public OnAnalysisingSet AnalysingSet;

		/// <summary>
		/// A single static logger is shared by all instances.
		/// </summary>
		public static ILog m_objLogFile = LogManager.GetLogger("BKF Reader Manager");

		#endregion


		#region Constructors

		/// <summary>
		/// Leaves mStream null, so Open must be called before any read method or the Stream
		/// property is useful.
		/// </summary>
		public BKFFile()
		{
		}
		/// <summary>
		/// Subscribes the list-replacing handler before opening, so the instance is ready to read
		/// as soon as construction ends.
		/// </summary>
		public BKFFile( string Filename )
		{
			ssetArray += new OnThreadOver( BKFFile_ssetArray );
			Open( Filename );
		}

		/// <summary>
		/// Close checks mStream for null, so finalizing an instance that was never opened does
		/// nothing.
		/// </summary>
		~BKFFile()
		{
			Close();
		}

		#endregion
        #region Public member functions
        
        public NTBackupStream Stream
        {
            get { return mStream; }
        }

		public bool StopLoading
		{
			get { return m_StopLoading; }
			set { m_StopLoading = value; }
		}

		public int PartialScanValue
		{
			get { return m_PartialScanValue; }
			set { m_PartialScanValue = value; }
		}

		public int ScanRangeFrom
		{
			get { return m_ScanRangeFrom; }
			set { m_ScanRangeFrom = value; }
		}

		public int ScanRangeTo
		{
			get { return m_ScanRangeTo; }
			set { m_ScanRangeTo = value; }
		}

		#endregion
        #region function for multi thread
        /// <summary>
        /// Scans the whole stream in chunks of 6,291,456 bytes for the ASCII tag "SSET" and records
        /// the offset of each hit that parses as a set block into td.SSETList. Each chunk is
        /// decoded as ASCII so that string positions match byte positions. Within a chunk, the
        /// first hit found is overwritten with "xxxx" so the next IndexOf finds the following one.
        /// The last stretch of the file is handled in a separate branch, after which the method
        /// returns.
        /// </summary>
        public void f_AnalysingSet( object p_object )
        {
            ThreadData td;
            td = (ThreadData)p_object;
            ulong tempTotalDone = 0;
            int percent_counter = 1;
            // The scan always starts from offset 0, whatever position the stream had before.
            td.mStream.BaseStream.Position=0;
            while (tempTotalDone<td.TotalSize && !GlobalData.StopProcessing)
            {
                try
                {
                    // The counter starts at 1 and wraps modulo 50. It reaches 0 after 49 more
                    // chunks, and on the following chunk RefreshUI fires and the counter restarts
                    // at 1, so the UI refreshes once per 50 chunks.
                    if (percent_counter == 0)
                    {
                        if (RefreshUI != null)
                            RefreshUI(td.mStream.BaseStream.Length);
                        percent_counter++;  
                    }
                    else
                    {
                        percent_counter++; percent_counter = percent_counter % 50;
                    }
                    byte[] arr = new byte[6291456];
                    // Chooses the tail branch when a full chunk would not fit before TotalSize
                    // minus 32. Example: with TotalSize 10,000,000, the first pass has 0 +
                    // 6,291,456 < 9,999,968, so a full chunk is read. If the next pass starts near
                    // 6,291,456, then 12,582,912 is not below 9,999,968, so the remaining
                    // 3,708,544 bytes are read instead.
                    if (!(tempTotalDone + 6291456 < TotalSize - 32))
                    {
                        arr = new byte[TotalSize - tempTotalDone];
                        arr = td.mStream.ReadBytes((int)(TotalSize - tempTotalDone));
                        long earlierPosition_if1 = td.mStream.BaseStream.Position;
                        // Starts one past the tail length, which falls outside the range tested
                        // below. A tail with no tag therefore skips the seek entirely.
                        long ssetPoint_if1 = (int)(TotalSize - tempTotalDone) + 1;
                        string temp_if1 = System.Text.Encoding.ASCII.GetString(arr);
                        long newPoint_if1 = 0;
                        long length_if1 = 0;
                        do
                        {
                            try
                            {
                                // Finds the next unconsumed tag, then masks it with "xxxx" so it
                                // is not found again. The position is reset to the end of the read
                                // so the relative seek below measures back from the tail's end.
                                if (temp_if1.Contains("SSET"))
                                {
                                    ssetPoint_if1 = (temp_if1.IndexOf("SSET"));
                                    length_if1 = ssetPoint_if1 + 4;
                                    string remaining_if1 = temp_if1.Substring((int)(length_if1));
                                    temp_if1 = temp_if1.Substring(0, (int)(length_if1) - 4) + "xxxx" + remaining_if1;
                                    td.mStream.BaseStream.Position = earlierPosition_if1;
                                }
                                // Seeks back from the end of the read to the tag. Example: with a
                                // 100-byte tail and the tag at index 40, the seek is -(100 - 40) =
                                // -60, which lands on the tag's first byte.
                                if (ssetPoint_if1 >= 0 && ssetPoint_if1 < (int)(TotalSize - tempTotalDone + 1))
                                {
                                    td.mStream.BaseStream.Seek(-((int)(TotalSize - tempTotalDone) - ssetPoint_if1), SeekOrigin.Current);
                                    newPoint_if1 = td.mStream.BaseStream.Position;
                                    DataSetBlockType tempBlock = (DataSetBlockType)td.mStream.ReadUInt32();
                                    if (tempBlock == DataSetBlockType.MTF_SSET)
                                    {
                                        // After the 4-byte type read, seeking back 8 reads the
                                        // dword just before the tag. Seeking forward 4 then reads
                                        // the dword just after it. The hit is accepted only when
                                        // either neighbour is zero or equals the SPAD stream type
                                        // value.
                                        td.mStream.BaseStream.Seek(-8, SeekOrigin.Current);
                                        uint leng = td.mStream.ReadUInt32();
                                        td.mStream.BaseStream.Seek(4, SeekOrigin.Current);
                                        uint ww = td.mStream.ReadUInt32();
                                        if (leng == 0 || leng == (uint)StreamType.SPAD || ww == 0 || ww == (uint)StreamType.SPAD)
                                        {
                                            // Re-parses the full block from the tag. Only hits
                                            // that parse without throwing are recorded, and in
                                            // this branch a duplicate offset is not added twice.
                                            td.mStream.BaseStream.Position = newPoint_if1;
                                            try
                                            {
                                                BODataSetBlock ssetTemp = (BODataSetBlock)td.mStream.ReadDBLKWithoutProgress();
                                                if (!td.SSETList.Contains(newPoint_if1))
                                                    td.SSETList.Add(newPoint_if1);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                    // The next pass resumes from wherever the last parse left the
                                    // stream, not from the end of the tail.
                                    tempTotalDone = (ulong)td.mStream.BaseStream.Position;
                                }
                            }
                            catch (Exception Ex)
                            {
                                m_objLogFile.Error("Exception BKFFile ->  f_AnalysingSet()  -> " + Ex.StackTrace);
                            }
                        } while (temp_if1.Contains("SSET") && newPoint_if1 != 0);
                        // The tail is the final part of the file, so the scan stops once it has
                        // been processed.
                        return;
                    }
                    arr = td.mStream.ReadBytes((6291456));
                    long earlierPosition = td.mStream.BaseStream.Position;
                    // 6,291,457 is one past the last valid index in a full chunk, so no seek
                    // happens until a tag is actually found.
                    long ssetPoint = 6291457;
                    string temp = System.Text.Encoding.ASCII.GetString(arr);
                    long length = 0;
                    long newPoint = 0;
                    do
                    {
                        try
                        {
                            if (temp.Contains("SSET"))
                            {
                                ssetPoint = (temp.IndexOf("SSET"));
                                length = ssetPoint + 4;

                                string remaining = temp.Substring((int)(length));
                                temp = temp.Substring(0, (int)(length) - 4) + "xxxx" + remaining;
                                //this is done to ensure this SSET is not found again.
                                td.mStream.BaseStream.Position = earlierPosition;
                            }
                            // The same back-seek and neighbour check as the tail branch, measured
                            // from the end of a full chunk.
                            if (ssetPoint >= 0 && ssetPoint < 6291457)
                            {
                                td.mStream.BaseStream.Seek(-((6291456) - ssetPoint), SeekOrigin.Current);
                                newPoint = td.mStream.BaseStream.Position;
                                DataSetBlockType tempBlock = (DataSetBlockType)td.mStream.ReadUInt32();
                                if (tempBlock == DataSetBlockType.MTF_SSET)
                                {
                                    td.mStream.BaseStream.Seek(-8, SeekOrigin.Current);
                                    uint leng = td.mStream.ReadUInt32();
                                    td.mStream.BaseStream.Seek(4, SeekOrigin.Current);
                                    uint ww = td.mStream.ReadUInt32();
                                    if (leng == 0 || leng == (uint)StreamType.SPAD || ww == 0 || ww == (uint)StreamType.SPAD)
                                    {
                                        td.mStream.BaseStream.Position = newPoint;
                                        try
                                        {
                                            BODataSetBlock ssetTemp = (BODataSetBlock)td.mStream.ReadDBLKWithoutProgress();
                                            td.SSETList.Add(newPoint);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                }
                                // Setting -1 keeps a previous hit from being processed again on a
                                // later pass of this do-while when no new tag has been found.
                                ssetPoint = -1;
                            }
                            // With PartialScanValue 5, scanning of the chunk stops once the list
                            // holds 4 entries.
                            if (this.PartialScanValue > 0)
                            {
                                if (SSETList.Count == this.PartialScanValue - 1)
                                {
                                    break;
                                }
                            }    
                        }
                        catch (Exception)
                        {
                        }
                    } while (temp.Contains("SSET") && newPoint != 0);
                    // The next chunk starts from the current position. After a parse this is
                    // inside the chunk just read, so chunks can overlap.
                    tempTotalDone = (ulong)td.mStream.BaseStream.Position;
                }
                catch (Exception Ex)
                {
                    m_objLogFile.Error("Exception BKFFile ->  f_AnalysingSet()  -> " + Ex.StackTrace);
                }
            } // while (tempTotalDone<td.TotalSize)

        }
        #endregion

		#region Partial value analysis
		/// <summary>
		/// Builds a tree only for the part of the file between two percentages of TotalSize. It
		/// returns null unless 0 &lt;= from &lt; to. Example: with TotalSize 1,000,000, from 20 and
		/// to 50, the walk starts at offset 200,000 and stops at 500,000. The end bound is stored
		/// in GlobalData.total_Length, which is shared global state. Read errors are logged and the
		/// tree built so far is returned.
		/// </summary>
		public TapesSection ReadPartialBKFFile(int p_RangeFrom, int p_RangeTo)
		{
			int ProgressAmt = 0;
			ulong tempTotalDone = 0;
			if(p_RangeFrom>=0 && p_RangeTo > 0 && p_RangeFrom < p_RangeTo)
			{
				TapesSection pRootSection = null, pSetSection = null,
						pVolumeSection = null, pFolderSection = null,
						trSet = null;
				TapeBlockData bdata = null;
				try
				{
					pRootSection = new TapesSection("Recovered Folder",DataSetType.Root,0);
					// Removing the handler before adding it keeps exactly one subscription across
					// repeated calls. Delegate equality compares target and method, so the freshly
					// created delegate matches the existing one.
					mStream.PercentDone-=new NTBackupStream.OnPercentDone(mStream_PercentDone);
					mStream.PercentDone+=new NTBackupStream.OnPercentDone(mStream_PercentDone);
					tempTotalDone = (ulong)((long)TotalSize * p_RangeFrom)/100;
					GlobalData.total_Length = (ulong)((long)TotalSize * p_RangeTo)/100 ;
					if(tempTotalDone>=0)
					{
						mStream.BaseStream.Seek(Convert.ToInt64(tempTotalDone),SeekOrigin.Begin) ;
						mStream.PeekNextBlockType();
						while (tempTotalDone< (ulong)GlobalData.total_Length)
						{
							// Each loop pass reads one block and branches on the type it reports.
							// The running set, volume and folder nodes are the parents for the
							// blocks that follow.
							bdata = mStream.ReadDBLK();

							if (bdata.BlockType == DataSetBlockType.MTF_SSET)
							{
								BODataSetBlock ssetBlock = (BODataSetBlock)bdata;

								// MediaCreatedBy is overwritten by each set block, so after the
								// walk it holds the user name of the last set seen.
								MediaCreatedBy = ssetBlock.UserName;
								trSet = pRootSection.AddSet("Set: "+ssetBlock.DataSetNumber+" - "+ssetBlock.DataSetName, bdata.StartPosition);
								pSetSection = trSet;
								trSet.Name = "Set-" + setCount;	
								trSet.MediaName = MediaName;
								if(onSetFound!=null)
									this.onSetFound(this.setCount + 1);
								if(this.SetCountChange!=null)
									this.SetCountChange(this.setCount,trSet);
								setCount++;
							}
							else if (bdata.BlockType == DataSetBlockType.MTF_VOLB)
							{
								VolumeBlock vBlock = (VolumeBlock)bdata;
								// A volume met before any set block gets a placeholder "Recovered
								// Set" parent with start offset 0. The DIRB and FILE branches
								// create placeholders the same way.
								if (pSetSection == null)
								{
									trSet = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
									pSetSection = trSet;
									trSet.Name = "Set-" + setCount;	
									trSet.MediaName = MediaName;
									if(onSetFound!=null)
										this.onSetFound(this.setCount + 1);
									if(this.SetCountChange!=null)
										this.SetCountChange(this.setCount,trSet);
									setCount++;
								}
								trSet = pSetSection.AddVolume(vBlock.DeviceName + " ", bdata.StartPosition);
								pVolumeSection = trSet;
								trSet.MediaName = MediaName;
								this.VolumeCount++;
								if(this.VolumeCountChange!=null)
									this.VolumeCountChange(this.VolumeCount,trSet);
							}
							else if (bdata.BlockType == DataSetBlockType.MTF_DIRB)
							{
								FolderBlock fBlock=null ;
								// The block's runtime type name guards the cast. A non-folder
								// block skips the rest of this pass, including the progress
								// update, and the next pass reads from the current position.
								if(bdata.GetType().ToString().Contains("FolderBlock"))
									fBlock = (FolderBlock)bdata ;
								else
									continue;
								if (pSetSection == null)
								{
									trSet = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
									pSetSection = trSet;
									trSet.Name = "Set-" + setCount;	
									trSet.MediaName = MediaName;
									if(onSetFound!=null)
										onSetFound(setCount + 1);
									if(this.SetCountChange!=null)
										this.SetCountChange(this.setCount,trSet);
									setCount++;
								}
								if (pVolumeSection == null)
								{
									trSet = pSetSection.AddVolume("Recovered Volume "+ this.VolumeCount+" ", 0);
									pVolumeSection = trSet;
									trSet.MediaName = MediaName;
									this.VolumeCount++;
									if(this.VolumeCountChange!=null)
										this.VolumeCountChange(this.VolumeCount,trSet);
								}
								// When the path is kept in a stream, each PNAM stream is decoded
								// using the block's string type, and its last character is
								// dropped, which is the same trim applied to DirectoryName below.
								// FolderCount rises for every PNAM stream, even a Unicode one
								// whose Data is null and adds no folder.
								if ((fBlock.DIRBAttributes & EDIRBAttributes.DIRB_PATH_IN_STREAM_BIT) != 0)
								{
									foreach(NTBackupDataStream ofBlock in fBlock.Streams)
									{
										if(ofBlock.Header.StreamID == "PNAM")
										{
											if (fBlock.StringType == StringCodeType.ANSI)
											{
												ASCIIEncoding ascii = new ASCIIEncoding();
												string name = ascii.GetString(ofBlock.Data);
												name = name.Substring(0, name.Length - 1);
												trSet = pVolumeSection.AddFolder(name, bdata.StartPosition);
												trSet.MediaName = MediaName;
											}
											else if (fBlock.StringType == StringCodeType.Unicode)
											{
												if (ofBlock.Data != null)
												{
													UnicodeEncoding unicode = new UnicodeEncoding();
													string name = unicode.GetString(ofBlock.Data);
													name = name.Substring(0, name.Length - 1);
													trSet = pVolumeSection.AddFolder(name, bdata.StartPosition);
													trSet.MediaName = MediaName;
												}
											}
											this.FolderCount++;
											if(this.onFolderFound!=null)
												this.onFolderFound(this.FolderCount);
											if(this.FolderCountChange!=null && trSet!=null)
												this.FolderCountChange(this.FolderCount,trSet);
										}
									}
								}
								else
								{
									// An empty DirectoryName gets a generated name built from the
									// current folder count, such as "Recovered Folder 7".
									if(fBlock.DirectoryName.Length>0)
										trSet = pVolumeSection.AddFolder(fBlock.DirectoryName.Substring(0,fBlock.DirectoryName.Length-1),bdata.StartPosition);
									else
										trSet = pVolumeSection.AddFolder("Recovered Folder " + this.FolderCount,bdata.StartPosition);
									trSet.MediaName = MediaName;
									this.FolderCount++;
									if(this.onFolderFound!=null)
										this.onFolderFound(this.FolderCount);
									if(this.FolderCountChange!=null)
										this.FolderCountChange(this.FolderCount,trSet);
								}
								// Later file blocks attach to the most recently added folder.
								if(trSet!=null)
									pFolderSection = trSet;
							}
							else if (bdata.BlockType == DataSetBlockType.MTF_FILE)
							{
								// A file block makes sure a set, volume and folder exist before
								// adding itself, creating placeholders for any that are missing.
								FileBlock fBlock = (FileBlock)bdata;
								trSet = null;
								if (pSetSection == null)
								{
									trSet = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
									pSetSection = trSet;
									trSet.Name = "Set-" + setCount;	
									trSet.MediaName = MediaName;
									if(onSetFound!=null)
										onSetFound(setCount + 1);
									if(this.SetCountChange!=null)
										this.SetCountChange(this.setCount,trSet);
									setCount++;
								}
								if (pVolumeSection == null)
								{
									trSet = pSetSection.AddVolume("Recovered Volume ", bdata.StartPosition);
									pVolumeSection = trSet;
									trSet.MediaName = MediaName;
									this.VolumeCount++;
									if(this.VolumeCountChange!=null)
										this.VolumeCountChange(this.VolumeCount,trSet);
								}
								if(pFolderSection == null)
								{
									pFolderSection = pVolumeSection.AddFolder("Recovered Folder",bdata.StartPosition);
									this.FolderCount++;
									if(this.onFolderFound!=null)
										onFolderFound(this.FolderCount);
									if(this.FolderCountChange!=null && pFolderSection!=null)
										this.FolderCountChange(this.FolderCount,pFolderSection);
								}
								// File names read from FNAM streams are decoded without the
								// last-character trim used for folder names.
								if ((fBlock.FileAttributes & EFileAttributes.FILE_NAME_IN_STREAM_BIT) != 0)
								{
									foreach(NTBackupDataStream ofBlock in fBlock.Streams)
									{
										if(ofBlock.Header.StreamID == "FNAM")
										{
											if (fBlock.StringType == StringCodeType.ANSI)
											{
												ASCIIEncoding ascii = new ASCIIEncoding();
												string name = ascii.GetString(ofBlock.Data);
												trSet = pFolderSection.AddFile(name,
													bdata.StartPosition,
													fBlock.DisplayableSize,
													fBlock.LastModificationDate
													);
												trSet.MediaName = MediaName;
												trSet.BackupDate = fBlock.BackupDate;
												trSet.CreationDate = fBlock.CreationDate;
												trSet.FileAttributes = fBlock.FileAttributes;
												trSet.LastAccessDate = fBlock.LastAccessDate;
									
												this.FileCount++;
												if(this.onFileFound!=null)
													this.onFileFound(this.FileCount);
												if(this.FileCountChange!=null)
													this.FileCountChange(this.FileCount,trSet);
											}
											else if (fBlock.StringType == StringCodeType.Unicode)
											{
												UnicodeEncoding unicode = new UnicodeEncoding();
												string name = unicode.GetString(ofBlock.Data);
												trSet = pFolderSection.AddFile(name,
													bdata.StartPosition,
													fBlock.DisplayableSize,
													fBlock.LastModificationDate
													);
												trSet.BackupDate = fBlock.BackupDate;
												trSet.CreationDate = fBlock.CreationDate;
												trSet.FileAttributes = fBlock.FileAttributes;
												trSet.LastAccessDate = fBlock.LastAccessDate;
												trSet.MediaName = MediaName;

												this.FileCount++;
												if(this.onFileFound!=null)
													this.onFileFound(this.FileCount);
												if(this.FileCountChange!=null && trSet!=null)
													this.FileCountChange(this.FileCount,trSet);
											}
										}
									}
								}
								else
								{
									trSet = pFolderSection.AddFile(fBlock.FileName,
										bdata.StartPosition,
										fBlock.DisplayableSize,
										fBlock.LastModificationDate
										);
									trSet.BackupDate = fBlock.BackupDate;
									trSet.CreationDate = fBlock.CreationDate;
									trSet.FileAttributes = fBlock.FileAttributes;
									trSet.LastAccessDate = fBlock.LastAccessDate;
									trSet.MediaName = MediaName ;
									this.FileCount++;
									// If this file block left the stream at the same position as
									// the previous one, the position is moved 4 bytes ahead so the
									// next read starts somewhere new.
									if (RepeatOffset == mStream.BaseStream.Position) 
									{
        								mStream.BaseStream.Position += 4;
									} 
									RepeatOffset = mStream.BaseStream.Position;
									if(this.onFileFound!=null)
										this.onFileFound(this.FileCount);
									if(this.FileCountChange!=null)
										this.FileCountChange(this.FileCount,trSet);
								}
							}
							mStream.PeekNextBlockType();
							if(GlobalData.IndexFlag)
							{
								mStream.BaseStream.Position = mStream.BaseStream.Length ;
								tempTotalDone = (ulong)mStream.BaseStream.Length ;
							}
							tempTotalDone = (ulong)mStream.BaseStream.Position;
							// The percentage is measured against the window end, not the window
							// size. Example: with end 500,000 and position 350,000, the result is
							// 70.
							ProgressAmt = (int)((float)tempTotalDone / (float)GlobalData.total_Length * 100f);
							if (ProgressAmt >=0 && ProgressAmt<=100)
								OnProgressChange(ProgressAmt,tempTotalDone,GlobalData.total_Length);
							if (StopLoading)
							{
								break;
							}
						}
						// After the loop the progress is forced to the window end, so a completed
						// or stopped walk reports 100.
						tempTotalDone = GlobalData.total_Length;
						ProgressAmt = (int)((float)tempTotalDone / (float)GlobalData.total_Length * 100f);
						if (ProgressAmt >=0 && ProgressAmt<=100)
							OnProgressChange(ProgressAmt,tempTotalDone,GlobalData.total_Length);
					}
				}
				catch (Exception Ex)
				{
					m_objLogFile.Error("ReadPartialBKFFile()",Ex);
				}
				return pRootSection;
			}
			return null;
		}
		#endregion

		#region "Public Functions"

		/// <summary>
		/// Walks the file block by block from one detected start point and returns the root of the
		/// tree it builds. The header blocks are read first to pick up the media name and date. A
		/// chunked tag scan then finds the first parseable DIRB, VOLB, FILE or SSET block, and its
		/// type decides how the first block is handled. After that, each block is handled by the
		/// type peeked after the previous one. The method returns early on an ETED block and
		/// returns null if an unexpected exception escapes the loop body.
		/// </summary>
		public virtual TapesSection ReadBKFFile()
		{
			GlobalData.Corrupted = false;
			int ProgressAmt = 0;
			FilemarkBlock MFMB = null;
			HeaderDescriptorBlock TapeHeaderBlock = null;
			mCancel = false;
			registerUpdateEvent();
			// A header descriptor block supplies the media name and date. A filemark first means
			// there is no header, so no second read is made.
			object tmp = mStream.ReadDBLK();
			bool probablySSET = false;
			string [] backupName;

			if (tmp.GetType().ToString().Contains("HeaderDescriptorBlock"))
			{
				TapeHeaderBlock = (HeaderDescriptorBlock)tmp;
				backupName = TapeHeaderBlock.MediaName.Split(' ');
				this.DisplayMediaName = TapeHeaderBlock.MediaName;
				MediaName=TapeHeaderBlock.MediaName;
				MediaCreatedOn = TapeHeaderBlock.MediaDate ;
			}
			else if(tmp.GetType().ToString().Contains("FilemarkBlock"))
			{
				MFMB = (FilemarkBlock)tmp;
				probablySSET = true;
			}
			// When the first block was not a filemark, one more block is read and kept if it is
			// one.
			if(probablySSET == false)
			{
				tmp = mStream.ReadDBLK();
				if(tmp.GetType().ToString().Contains("FilemarkBlock"))
					MFMB = (FilemarkBlock)tmp;

			}

			TapesSection pRootSection, pSetSection = null,
				pVolumeSection = null, pFolderSection = null;
			if(TapeHeaderBlock!=null)
				pRootSection = new TapesSection(TapeHeaderBlock.MediaName,DataSetType.Root,0);
			else 
				pRootSection = new TapesSection("Recovered Tape",DataSetType.Root,0);

			long afterHeaderPosition = mStream.BaseStream.Position ;
			mStream.BaseStream.Position = afterHeaderPosition;
			// TotalDone starts just past the header blocks, and the main loop ends when it reaches
			// TotalSize.
			TotalDone = (ulong)afterHeaderPosition;

			DataSetBlockType firstBlock = DataSetBlockType.MTF_SSET , lastVolumeType = DataSetBlockType.MTF_SSET;

			//check if it is a tape backup file. else search file names in it. 
			TapeBlockData bdata = new TapeBlockData();
			mStream.PercentDone-=new NTBackupStream.OnPercentDone(mStream_PercentDone);
			mStream.PercentDone+=new NTBackupStream.OnPercentDone(mStream_PercentDone);

			//original list of first entries of SSET.
			SSETList.Add(TotalSize);
			lastVolumeType = DataSetBlockType.MTF_SSET;
			bool initialVolumeTypeFound = false;
			// The tag scan restarts from offset 0, not from after the header. TotalDone is not
			// advanced inside this loop, so the loop ends only on a successful find or at the end
			// of the stream.
			mStream.BaseStream.Seek(0,SeekOrigin.Begin);
			while(TotalDone< TotalSize && mStream.BaseStream.Position < mStream.BaseStream.Length)
			{
				byte[] arr=null;
				// Reads 1,048,576 bytes per chunk. Near the end it requests the whole stream
				// length instead, and the actual number of bytes returned replaces subtractLength
				// so index arithmetic uses the real size.
				long subtractLength=1048576;
				if (TotalDone < (ulong)(mStream.BaseStream.Length - subtractLength))
				{
					arr = new byte[subtractLength];
				}
				else
				{
					arr = new byte[mStream.BaseStream.Length ];
					subtractLength = mStream.BaseStream.Length ;
				}
				// Starts one past the chunk size, so the first tag that parses always becomes the
				// candidate start.
				int ssetPointEtc = Convert.ToInt32((subtractLength + 1));
				arr = mStream.ReadBytes (Convert.ToInt32(subtractLength));
				subtractLength = arr.Length ;

				string temp = System.Text.Encoding.ASCII.GetString(arr);
				long earlierPosition = mStream.BaseStream.Position ;
				// Only the first occurrence of each tag in the chunk is tried. Each later tag type
				// takes over only if it sits earlier in the chunk. Example: DIRB parses at 500,
				// VOLB at 200 and FILE at 800. The start becomes 200 with type VOLB, because 800
				// is not below 200.
				if(temp.Contains("DIRB"))
				{
					int blockPoint = temp.IndexOf("DIRB");
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - blockPoint),SeekOrigin.Current);
					try
					{
						FolderBlock dirbTemp = (FolderBlock)mStream.ReadDBLKWithoutProgress();
						ssetPointEtc = blockPoint;
						lastVolumeType = DataSetBlockType.MTF_DIRB;
						initialVolumeTypeFound = true;
					}
   					catch(Exception)
					{
					}
				}
				if(temp.Contains("VOLB"))
				{
					int blockPoint = temp.IndexOf("VOLB");
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - blockPoint),SeekOrigin.Current);
					try
					{
						VolumeBlock volbTemp = (VolumeBlock)mStream.ReadDBLKWithoutProgress();
						if(blockPoint<ssetPointEtc)
							lastVolumeType = DataSetBlockType.MTF_VOLB;
						ssetPointEtc = Math.Min(ssetPointEtc,blockPoint);
						initialVolumeTypeFound = true;
					}
					catch(Exception)
					{
					}
				}
				if(temp.Contains("FILE"))
				{
					int blockPoint = temp.IndexOf("FILE");
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - blockPoint),SeekOrigin.Current);
					try
					{
						FileBlock fileTemp = (FileBlock)mStream.ReadDBLKWithoutProgress();
						if(blockPoint<ssetPointEtc)
							lastVolumeType = DataSetBlockType.MTF_FILE;
						ssetPointEtc = Math.Min(ssetPointEtc,blockPoint);
						initialVolumeTypeFound = true;
					}
					catch(Exception)
					{
					}
				}
				if(temp.Contains("SSET"))
				{
					int blockPoint = temp.IndexOf("SSET");
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - blockPoint),SeekOrigin.Current);
					try
					{
						BODataSetBlock ssetTemp = (BODataSetBlock)mStream.ReadDBLKWithoutProgress();
						if(blockPoint<ssetPointEtc)
							lastVolumeType = DataSetBlockType.MTF_SSET;
						ssetPointEtc = Math.Min(ssetPointEtc,blockPoint);
						initialVolumeTypeFound = true;
					}
					catch(Exception Ex)
					{
						m_objLogFile.Error("ReadBKFFile(),temp.Contains SSET",Ex);
					}
				}
				// Converts the chunk index to an absolute offset and puts it at the front of
				// SSETList. If that offset is already listed, the detected type is dropped and the
				// walk treats the first block as a set.
				if(initialVolumeTypeFound)
				{
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - ssetPointEtc),SeekOrigin.Current);
					if(!SSETList.Contains(mStream.BaseStream.Position))
						SSETList.Insert(0,mStream.BaseStream.Position);
					else
						initialVolumeTypeFound = false;
					break;
				}
			}

			while (TotalDone < TotalSize && !GlobalData.StopProcessing)
			{
				// The detected type applies only to the first block. After that, each block's type
				// comes from PeekNextBlockType.
				if(initialVolumeTypeFound)
				{
					firstBlock = lastVolumeType;
					initialVolumeTypeFound = false;
				}
				try
				{
					try
					{
						GlobalData.Corrupted = false;
                        // A block that fails to read ends the walk, and the tree built so far is
                        // returned.
                        bdata = mStream.ReadDBLK();
					}
					catch (Exception Ex)
					{
						m_objLogFile.Error("ReadBKFFile()",Ex);
						break;
					}

					TapesSection tst;
					tst = null;

					// The switch uses the peeked type, not the type of the object ReadDBLK
					// returned. The SSET, VOLB and FILE cases cast without checking, so a mismatch
					// there reaches the outer catch, and the whole read returns null.
					switch (firstBlock)
					{
						case DataSetBlockType.MTF_SSET:
							
							BODataSetBlock ssetBlock = (BODataSetBlock)bdata;

							MediaCreatedBy = ssetBlock.UserName;
							tst = pRootSection.AddSet("Set: "+ssetBlock.DataSetNumber+" - "+ssetBlock.DataSetName,bdata.StartPosition);
							pSetSection = tst;
							tst.Name = "Set-" + setCount;	
							tst.MediaName = MediaName;
							if(onSetFound!=null)
								this.onSetFound(this.setCount + 1);
							if(this.SetCountChange!=null)
								this.SetCountChange(this.setCount,tst);
							setCount++;

											break;
						case DataSetBlockType.MTF_VOLB:
							VolumeBlock vBlock = (VolumeBlock)bdata;
							try
							{
								if (pSetSection == null)
								{

									tst = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
									pSetSection = tst;
									tst.Name = "Set-" + setCount;	
									tst.MediaName = MediaName;
									if(onSetFound!=null)
										this.onSetFound(this.setCount + 1);
									if(this.SetCountChange!=null)
										this.SetCountChange(this.setCount,tst);
									setCount++;
								}

								tst = pSetSection.AddVolume(vBlock.DeviceName + " ", bdata.StartPosition);
								pVolumeSection = tst;
								tst.MediaName = MediaName;
								this.VolumeCount++;
								if(this.VolumeCountChange!=null)
									this.VolumeCountChange(this.VolumeCount,tst);

							}
							catch (Exception Ex)
							{
								m_objLogFile.Error("ReadBKFFile(),MTF_VOLB",Ex);
							}
											break;
						case DataSetBlockType.MTF_DIRB:


							FolderBlock fBlock = null;

							try
							{
								// Unlike the partial reader, a non-folder block only leaves the
								// switch here, so the peek and progress steps below still run.
								if(bdata.GetType().ToString().Contains("FolderBlock"))
									fBlock = (FolderBlock)bdata ;
								else
									break;
								// Folders named by PNAM streams are counted once per stream.
								// Folders named by DirectoryName are counted once per block.
								if ((fBlock.DIRBAttributes & EDIRBAttributes.DIRB_PATH_IN_STREAM_BIT) != 0)
								{
									if (pSetSection == null)
									{
										tst = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
										pSetSection = tst;
										tst.Name = "Set-" + setCount;	
										tst.MediaName = MediaName;
										if(onSetFound!=null)
											this.onSetFound(this.setCount + 1);
										if(this.SetCountChange!=null)
											this.SetCountChange(this.setCount,tst);
										setCount++;
									}

									if (pVolumeSection == null)
									{
										tst = pSetSection.AddVolume("Recovered Volume "+ this.VolumeCount+" ", 0);
										pVolumeSection = tst;
										tst.MediaName = MediaName;
										this.VolumeCount++;
										if(this.VolumeCountChange!=null)
											this.VolumeCountChange(this.VolumeCount,tst);
									}
									foreach(NTBackupDataStream ofBlock in fBlock.Streams)
									{
										if(ofBlock.Header.StreamID == "PNAM")
										{
											if (fBlock.StringType == StringCodeType.ANSI)
											{
												ASCIIEncoding ascii = new ASCIIEncoding();
												string name = ascii.GetString(ofBlock.Data);
												name = name.Substring(0, name.Length - 1);
												tst = pVolumeSection.AddFolder(name, bdata.StartPosition);
												tst.MediaName = MediaName;
											}
											else if (fBlock.StringType == StringCodeType.Unicode && ofBlock.Data != null)
											{
												UnicodeEncoding unicode = new UnicodeEncoding();
												string name = unicode.GetString(ofBlock.Data);
												name = name.Substring(0, name.Length - 1);
												tst = pVolumeSection.AddFolder(name, bdata.StartPosition);
												tst.MediaName = MediaName;
											}
											this.FolderCount++;
											if(this.onFolderFound!=null)
												this.onFolderFound(this.FolderCount);
											if(this.FolderCountChange!=null && tst!=null)
												this.FolderCountChange(this.FolderCount,tst);
										}
									}
								}
								else
								{
									if (pSetSection == null)
									{
										tst = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
										pSetSection = tst;
										tst.Name = "Set-" + setCount;	
										tst.MediaName = MediaName;
										if(onSetFound!=null)
											this.onSetFound(this.setCount + 1);
										if(this.SetCountChange!=null)
											this.SetCountChange(this.setCount,tst);
										setCount++;
									}

									if (pVolumeSection == null)
									{
										tst = pSetSection.AddVolume("Recovered Volume "+ this.VolumeCount+" ", 0);
										pVolumeSection = tst;
										tst.MediaName = MediaName;
										this.VolumeCount++;
										if(this.VolumeCountChange!=null)
											this.VolumeCountChange(this.VolumeCount,tst);
									}
									if(fBlock.DirectoryName.Length>0)
										tst = pVolumeSection.AddFolder(fBlock.DirectoryName.Substring(0,fBlock.DirectoryName.Length-1),bdata.StartPosition);
									else
										tst = pVolumeSection.AddFolder("Recovered Folder " + this.FolderCount,bdata.StartPosition);
									tst.MediaName = MediaName;
									this.FolderCount++;
									if(this.onFolderFound!=null)
										this.onFolderFound(this.FolderCount);
									if(this.FolderCountChange!=null)
										this.FolderCountChange(this.FolderCount,tst);
								}
								if(tst!=null)
									pFolderSection = tst;
							}
							catch (Exception Ex)
							{
								m_objLogFile.Error("ReadBKFFile(),MFT_DIRB",Ex);
							}
											break;
						case DataSetBlockType.MTF_FILE:

							FileBlock fBlock1 = (FileBlock)bdata;
							tst = null ;
							try
							{

								if ((fBlock1.FileAttributes & EFileAttributes.FILE_NAME_IN_STREAM_BIT) != 0)
								{
									if (pSetSection == null)
									{
										tst = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
										pSetSection = tst;
										tst.Name = "Set-" + setCount;	
										tst.MediaName = MediaName;
										if(onSetFound!=null)
											onSetFound(setCount + 1);
										if(this.SetCountChange!=null)
											this.SetCountChange(this.setCount,tst);
										setCount++;
									}

									if (pVolumeSection == null)
									{
										tst = pSetSection.AddVolume("Recovered Volume ", bdata.StartPosition);
										pVolumeSection = tst;
										tst.MediaName = MediaName;
										this.VolumeCount++;
										if(this.VolumeCountChange!=null)
											this.VolumeCountChange(this.VolumeCount,tst);
									}
									if(pFolderSection == null)
									{
										pFolderSection = pVolumeSection.AddFolder("Recovered Folder",bdata.StartPosition);
										this.FolderCount++;
										if(this.onFolderFound!=null)
											onFolderFound(this.FolderCount);
										if(this.FolderCountChange!=null && pFolderSection!=null)
											this.FolderCountChange(this.FolderCount,pFolderSection);
									}
									foreach(NTBackupDataStream ofBlock in fBlock1.Streams)
									{
										if(ofBlock.Header.StreamID == "FNAM")
										{
											if (fBlock1.StringType == StringCodeType.ANSI)
											{
												ASCIIEncoding ascii = new ASCIIEncoding();
												string name = ascii.GetString(ofBlock.Data);
												tst = pFolderSection.AddFile(name,
													bdata.StartPosition,
													fBlock1.DisplayableSize,
													fBlock1.LastModificationDate
													);
												tst.MediaName = MediaName;
												tst.BackupDate = fBlock1.BackupDate;
												tst.CreationDate = fBlock1.CreationDate;
												tst.FileAttributes = fBlock1.FileAttributes;
												tst.LastAccessDate = fBlock1.LastAccessDate;
												this.FileCount++;
												if(this.onFileFound!=null)
													this.onFileFound(this.FileCount);
												if(this.FileCountChange!=null)
													this.FileCountChange(this.FileCount,tst);
											}
											else if (fBlock1.StringType == StringCodeType.Unicode)
											{
												UnicodeEncoding unicode = new UnicodeEncoding();
												string name = unicode.GetString(ofBlock.Data);
												tst = pFolderSection.AddFile(name,
													bdata.StartPosition,
													fBlock1.DisplayableSize,
													fBlock1.LastModificationDate
													);
												tst.BackupDate = fBlock1.BackupDate;
												tst.CreationDate = fBlock1.CreationDate;
												tst.FileAttributes = fBlock1.FileAttributes;
												tst.LastAccessDate = fBlock1.LastAccessDate;
												tst.MediaName = MediaName;

												this.FileCount++;
												if(this.onFileFound!=null)
													this.onFileFound(this.FileCount);
												if(this.FileCountChange!=null && tst!=null)
													this.FileCountChange(this.FileCount,tst);
											}
										}
									}
								}
								else
								{
									if (pSetSection == null)
									{
										tst = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
										pSetSection = tst;
										tst.Name = "Set-" + setCount;	
										tst.MediaName = MediaName;
										if(onSetFound!=null)
											onSetFound(setCount + 1);
										if(this.SetCountChange!=null)
											this.SetCountChange(this.setCount,tst);
										setCount++;
									}

									if (pVolumeSection == null)
									{
										tst = pSetSection.AddVolume("Recovered Volume ", bdata.StartPosition);
										pVolumeSection = tst;
										tst.MediaName = MediaName;
										this.VolumeCount++;
										if(this.VolumeCountChange!=null)
											this.VolumeCountChange(this.VolumeCount,tst);
									}
									if(pFolderSection == null)
									{
										pFolderSection = pVolumeSection.AddFolder("Recovered Folder",bdata.StartPosition);
										this.FolderCount++;
										if(this.onFolderFound!=null)
											onFolderFound(this.FolderCount);
										if(this.FolderCountChange!=null && pFolderSection!=null)
											this.FolderCountChange(this.FolderCount,pFolderSection);
									}
									tst = pFolderSection.AddFile(fBlock1.FileName,
										bdata.StartPosition,
										fBlock1.DisplayableSize,
										fBlock1.LastModificationDate
										);
									tst.BackupDate = fBlock1.BackupDate;
									tst.CreationDate = fBlock1.CreationDate;
									tst.FileAttributes = fBlock1.FileAttributes;
									tst.LastAccessDate = fBlock1.LastAccessDate;
									tst.MediaName = MediaName ;
									this.FileCount++;
									if(this.onFileFound!=null)
										this.onFileFound(this.FileCount);
									if(this.FileCountChange!=null)
									{
										mLastPos = mStream.BaseStream.Position;
										TotalDone = (ulong)mStream.BaseStream.Position;
										if(mLastPos == (long)TotalDone)
										{
											TotalDone ++ ;
										}
										ProgressAmt = (int)((float)mLastPos / (float)mStream.BaseStream.Length * 100f);
										if (ProgressAmt >=0 && ProgressAmt<=100)
											OnProgressChange(ProgressAmt,TotalDone,TotalSize);
										if (StopLoading)
										{
											// This break leaves only the switch, so
											// FileCountChange is skipped for this file. The
											// StopLoading check after the peek then ends the loop.
											break;
										}
										if(this.FileCountChange!=null)
											this.FileCountChange(this.FileCount,tst);
									}
								}
							}
							catch (Exception Ex)
							{
								m_objLogFile.Error("ReadBKFFile(),MFT_FILE",Ex);
							}
				
											break;
						// An ETED block ends the walk immediately and returns the tree as it
						// stands.
						case DataSetBlockType.MTF_ETED:
							return pRootSection;
						// These recognised block types add nothing to the tree, and the walk moves
						// on to the next block.
						case DataSetBlockType.MTF_SFMB:
							break;
						case DataSetBlockType.MTF_ESPB:
							break;
						case DataSetBlockType.MTF_2CCC:
							break;
						case DataSetBlockType.MTF_2CWC:
							break;
						case DataSetBlockType.MTF_TAPE:
							break;
						case DataSetBlockType.MTF_CFIL:
							break;
						case DataSetBlockType.MTF_EOTM:
							break;
						case DataSetBlockType.MTF_ESET:
							break;
						// An unrecognised type reports 100 percent and sets StopLoading, which
						// ends the loop after the progress step below.
						default:
							//reach end of backup file
							OnProgressChange(100,TotalDone,TotalSize);
							StopLoading = true;
							break;
					}

					firstBlock = mStream.PeekNextBlockType();

					mLastPos = mStream.BaseStream.Position;
					TotalDone = (ulong)mStream.BaseStream.Position;

					// The percentage is taken from the real position before IndexFlag moves the
					// tracked values to the end of the stream.
					ProgressAmt = (int)((float)mLastPos / (float)mStream.BaseStream.Length * 100f);
					if(GlobalData.IndexFlag)
					{
						mLastPos = mStream.BaseStream.Length ;
						TotalDone = (ulong)mStream.BaseStream.Length ;
					}
					if (ProgressAmt >=0 && ProgressAmt<=100)
						OnProgressChange(ProgressAmt,TotalDone,TotalSize);
					// With PartialScanValue 30, the walk stops after the first block that ends at
					// or beyond 30 percent of the stream length.
					if(this.PartialScanValue > 0 && ProgressAmt >= this.PartialScanValue )
					{
						break;
					}
					if (StopLoading)
					{
						break;
					}
				}
				catch (Exception Ex)
				{
					m_objLogFile.Error("ReadBKFFile()",Ex);
					return null;
				}
				finally
				{
					//reset IndexFlag
					GlobalData.IndexFlag = false ;
				}
			}
			return pRootSection;
		}


		/// <summary>
		/// Reads the header like ReadBKFFile, then runs f_AnalysingSet synchronously to collect set
		/// offsets and runs the same tag scan for a first start point. It then walks the file
		/// segment by segment, from each listed offset up to the next one. A read error or
		/// exception ends only the current segment, so one damaged span does not stop later ones.
		/// The tree keeps growing across segments because the running set, volume and folder nodes
		/// are not reset between them.
		/// </summary>
		public virtual TapesSection ReadBKFFileDeepScan()
		{
			GlobalData.Corrupted = false;
			int ProgressAmt = 0;
			FilemarkBlock MFMB = null;
			HeaderDescriptorBlock TapeHeaderBlock = null;
			mCancel = false;
			registerUpdateEvent();
			object tmp = mStream.ReadDBLK();
			bool probablySSET = false;
			string [] backupName;

			if (tmp.GetType().ToString().Contains("HeaderDescriptorBlock"))
			{
				TapeHeaderBlock = (HeaderDescriptorBlock)tmp;
				backupName = TapeHeaderBlock.MediaName.Split(' ');
				this.DisplayMediaName = TapeHeaderBlock.MediaName;
				MediaName=TapeHeaderBlock.MediaName;
				MediaCreatedOn = TapeHeaderBlock.MediaDate ;
			}
			else if(tmp.GetType().ToString().Contains("FilemarkBlock"))
			{
				MFMB = (FilemarkBlock)tmp;
				probablySSET = true;
			}
			if(probablySSET == false)
			{
				tmp = mStream.ReadDBLK();
				if(tmp.GetType().ToString().Contains("FilemarkBlock"))
					MFMB = (FilemarkBlock)tmp;

			}
			TapesSection pRootSection, pSetSection = null,
				pVolumeSection = null, pFolderSection = null;
			if(TapeHeaderBlock!=null)
				pRootSection = new TapesSection(TapeHeaderBlock.MediaName,DataSetType.Root,0);
			else 
				pRootSection = new TapesSection("Recovered Tape",DataSetType.Root,0);

			long afterHeaderPosition = mStream.BaseStream.Position ;
			// AnalysingSet(true) is raised before the offset scan and AnalysingSet(false) after
			// it, even if the scan throws.
			if(AnalysingSet!=null)
			{
				this.AnalysingSet(true);
			}
			// f_AnalysingSet adds the offsets it accepts to the list held by td.
			ThreadData td = new ThreadData(TotalSize,mStream,SSETList);
			try
			{
				this.f_AnalysingSet(td);
			}
			catch (Exception Ex)
			{
                m_objLogFile.Error("Exception BKFFile ->  f_AnalysingSet()  -> " + Ex.StackTrace);

			}
			if(AnalysingSet!=null)
				this.AnalysingSet(false);
			
			// The offset scan moved the stream, so the position and TotalDone go back to just
			// after the header.
			mStream.BaseStream.Position = afterHeaderPosition;
			TotalDone = (ulong)afterHeaderPosition;

			DataSetBlockType firstBlock = DataSetBlockType.MTF_SSET , lastVolumeType = DataSetBlockType.MTF_SSET;

			//check if it is a tape backup file. else search file names in it. 
			TapesSection tst = null;
			TapeBlockData bdata = new TapeBlockData();
			mStream.PercentDone-=new NTBackupStream.OnPercentDone(mStream_PercentDone);
			mStream.PercentDone+=new NTBackupStream.OnPercentDone(mStream_PercentDone);

			//original list of first entries of SSET.

			SSETList.Add(TotalSize);
			lastVolumeType = DataSetBlockType.MTF_SSET;
			bool initialVolumeTypeFound = false;
			// list_iterator indexes the current segment's start. The entry after it is the
			// segment's end.
			int list_iterator = 0;
			mStream.BaseStream.Seek(0,SeekOrigin.Begin);
			while(TotalDone< TotalSize && mStream.BaseStream.Position < mStream.BaseStream.Length)
			{
				byte[] arr=null;
				long subtractLength=1048576;
				if (TotalDone < (ulong)(mStream.BaseStream.Length - subtractLength))
				{
					arr = new byte[subtractLength];
				}
				else
				{
					arr = new byte[mStream.BaseStream.Length ];
					subtractLength = mStream.BaseStream.Length ;
				}
				int ssetPointEtc = Convert.ToInt32((subtractLength + 1));
				arr = mStream.ReadBytes (Convert.ToInt32(subtractLength));
				subtractLength = arr.Length ;

				string temp = System.Text.Encoding.ASCII.GetString(arr);
				long earlierPosition = mStream.BaseStream.Position ;
				if(temp.Contains("DIRB"))
				{
					int blockPoint = temp.IndexOf("DIRB");
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - blockPoint),SeekOrigin.Current);
					try
					{
						FolderBlock dirbTemp = (FolderBlock)mStream.ReadDBLKWithoutProgress();
						ssetPointEtc = blockPoint;
						lastVolumeType = DataSetBlockType.MTF_DIRB;
						initialVolumeTypeFound = true;
					}
					catch(Exception)
					{
					}
				}
				if(temp.Contains("VOLB"))
				{
					int blockPoint = temp.IndexOf("VOLB");
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - blockPoint),SeekOrigin.Current);
					try
					{
						VolumeBlock volbTemp = (VolumeBlock)mStream.ReadDBLKWithoutProgress();
						if(blockPoint<ssetPointEtc)
							lastVolumeType = DataSetBlockType.MTF_VOLB;
						ssetPointEtc = Math.Min(ssetPointEtc,blockPoint);
						initialVolumeTypeFound = true;
					}
					catch(Exception)
					{
					}
				}
				if(temp.Contains("FILE"))
				{
					int blockPoint = temp.IndexOf("FILE");
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - blockPoint),SeekOrigin.Current);
					try
					{
						FileBlock fileTemp = (FileBlock)mStream.ReadDBLKWithoutProgress();
						if(blockPoint<ssetPointEtc)
							lastVolumeType = DataSetBlockType.MTF_FILE;
						ssetPointEtc = Math.Min(ssetPointEtc,blockPoint);
						initialVolumeTypeFound = true;
					}
					catch(Exception)
					{
					}
				}
				if(temp.Contains("SSET"))
				{
					int blockPoint = temp.IndexOf("SSET");
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - blockPoint),SeekOrigin.Current);
					try
					{
						BODataSetBlock ssetTemp = (BODataSetBlock)mStream.ReadDBLKWithoutProgress();
						if(blockPoint<ssetPointEtc)
							lastVolumeType = DataSetBlockType.MTF_SSET;
						ssetPointEtc = Math.Min(ssetPointEtc,blockPoint);
						initialVolumeTypeFound = true;
					}
					catch(Exception)
					{
					}
				}
				if(initialVolumeTypeFound)
				{
					mStream.BaseStream.Position = earlierPosition ;
					mStream.BaseStream.Seek(-(subtractLength - ssetPointEtc),SeekOrigin.Current);
					if(!SSETList.Contains(mStream.BaseStream.Position))
						SSETList.Insert(0,mStream.BaseStream.Position);
					else
						initialVolumeTypeFound = false;
					break;
				}
			}
			// Stops when no entry follows the current one, so the trailing file length is only
			// ever used as an end bound. Example: for the list [detected start, a, b, TotalSize],
			// three segments are walked: start to a, a to b, and b to TotalSize.
			bool validOffset = false ;
			while(TotalDone< TotalSize && !GlobalData.StopProcessing)
			{
				if(!(list_iterator < SSETList.Count))
				{
					break;
				}
				mStream.BaseStream.Position = Convert.ToInt64(SSETList[list_iterator]);
				// Each segment begins by treating its first block as a set. Only the first segment
				// may use the type found by the tag scan.
				firstBlock = DataSetBlockType.MTF_SSET;
				if(initialVolumeTypeFound)
				{
					firstBlock = lastVolumeType;
					initialVolumeTypeFound = false;
				}
				mStream.BaseStream.Position = Convert.ToInt64(SSETList[list_iterator]);
				validOffset = false;
				if(!(list_iterator < SSETList.Count - 1))
				{
					break;
				}
				// Offsets gathered from stream positions are Int64, while the appended bound is
				// UInt64. An entry beyond TotalSize is skipped, but the iterator still advances
				// past it.
				if(SSETList[list_iterator].GetType().ToString().Equals("System.Int64"))
				{
					if(!((long)SSETList[list_iterator] > (long)TotalSize))
						validOffset = true;
				}
				else
				{
					if(!((ulong)SSETList[list_iterator] > TotalSize))
						validOffset = true;
				}
				if(validOffset)
				{
					// The segment ends once the position reaches the next listed offset. If the
					// next offset is not greater than the current one, the inner loop does not
					// run.
					while(TotalDone< TotalSize && !GlobalData.StopProcessing && (ulong)mStream.BaseStream.Position < Convert.ToUInt64(SSETList[list_iterator + 1]))
					{
						try
						{
							try
							{
								GlobalData.Corrupted = false;
								bdata = mStream.ReadDBLK();
							}
							catch (Exception Ex)
							{
								// A block that fails to read abandons the current segment, and the
								// walk continues with the next offset.
								m_objLogFile.Error("ReadBKFFileDeepScan()",Ex);
								break;
							}

							tst = null;

							switch (firstBlock)
							{

								case DataSetBlockType.MTF_SSET:
									BODataSetBlock ssetBlock = (BODataSetBlock)bdata;

									MediaCreatedBy = ssetBlock.UserName;
									tst = pRootSection.AddSet("Set: "+ssetBlock.DataSetNumber+" - "+ssetBlock.DataSetName,bdata.StartPosition);
									pSetSection = tst;
									tst.Name = "Set-" + setCount;	
									tst.MediaName = MediaName;
									if(onSetFound!=null)
										this.onSetFound(this.setCount + 1);
									if(this.SetCountChange!=null)
										this.SetCountChange(this.setCount,tst);
									setCount++;

									break;
								case DataSetBlockType.MTF_VOLB:
									VolumeBlock vBlock = (VolumeBlock)bdata;
									if (pSetSection == null)
									{

										tst = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
										pSetSection = tst;
										tst.Name = "Set-" + setCount;	
										tst.MediaName = MediaName;
										if(onSetFound!=null)
											this.onSetFound(this.setCount + 1);
										if(this.SetCountChange!=null)
											this.SetCountChange(this.setCount,tst);
										setCount++;
									}

									tst = pSetSection.AddVolume(vBlock.DeviceName + " ", bdata.StartPosition);
									pVolumeSection = tst;
									tst.MediaName = MediaName;
									this.VolumeCount++;
									if(this.VolumeCountChange!=null)
										this.VolumeCountChange(this.VolumeCount,tst);
									break;
								case DataSetBlockType.MTF_DIRB:


									FolderBlock fBlock = null;

									if(bdata.GetType().ToString().Contains("FolderBlock"))
										fBlock = (FolderBlock)bdata ;
									else
										break;
									if (pSetSection == null)
									{
										tst = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
										pSetSection = tst;
										tst.Name = "Set-" + setCount;	
										tst.MediaName = MediaName;
										if(onSetFound!=null)
											this.onSetFound(this.setCount + 1);
										if(this.SetCountChange!=null)
											this.SetCountChange(this.setCount,tst);
										setCount++;
									}

									if (pVolumeSection == null)
									{
										tst = pSetSection.AddVolume("Recovered Volume "+ this.VolumeCount+" ", 0);
										pVolumeSection = tst;
										tst.MediaName = MediaName;
										this.VolumeCount++;
										if(this.VolumeCountChange!=null)
											this.VolumeCountChange(this.VolumeCount,tst);
									}
									// Here a DIRB with in-stream paths raises FolderCount once per
									// block, whereas ReadBKFFile raises it once per PNAM stream.
									if ((fBlock.DIRBAttributes & EDIRBAttributes.DIRB_PATH_IN_STREAM_BIT) != 0)
									{
										foreach(NTBackupDataStream ofBlock in fBlock.Streams)
										{
											if(ofBlock.Header.StreamID == "PNAM")
											{
												if (fBlock.StringType == StringCodeType.ANSI)
												{
													ASCIIEncoding ascii = new ASCIIEncoding();
													string name = ascii.GetString(ofBlock.Data);
													name = name.Substring(0, name.Length - 1);
													tst = pVolumeSection.AddFolder(name, bdata.StartPosition);
													tst.MediaName = MediaName;
												}
												else if (fBlock.StringType == StringCodeType.Unicode && ofBlock.Data != null)
												{
													UnicodeEncoding unicode = new UnicodeEncoding();
													string name = unicode.GetString(ofBlock.Data);
													name = name.Substring(0, name.Length - 1);
													tst = pVolumeSection.AddFolder(name, bdata.StartPosition);
													tst.MediaName = MediaName;
												}
											}
										}
										this.FolderCount++;
										if(this.onFolderFound!=null)
											this.onFolderFound(this.FolderCount);
										if(this.FolderCountChange!=null && tst!=null)
											this.FolderCountChange(this.FolderCount,tst);
									}
									else
									{
										if(fBlock.DirectoryName.Length>0)
											tst = pVolumeSection.AddFolder(fBlock.DirectoryName.Substring(0,fBlock.DirectoryName.Length-1),bdata.StartPosition);
										else
											tst = pVolumeSection.AddFolder("Recovered Folder " + this.FolderCount,bdata.StartPosition);
										tst.MediaName = MediaName;
										this.FolderCount++;
										if(this.onFolderFound!=null)
											this.onFolderFound(this.FolderCount);
										if(this.FolderCountChange!=null)
											this.FolderCountChange(this.FolderCount,tst);
									}
									if(tst!=null)
										pFolderSection = tst;
									break;
								case DataSetBlockType.MTF_FILE:

									FileBlock fBlock1 = (FileBlock)bdata;
									tst = null ;
									if (pSetSection == null)
									{
										tst = pRootSection.AddSet("Recovered Set"+setCount+" -  ", 0);
										pSetSection = tst;
										tst.Name = "Set-" + setCount;	
										tst.MediaName = MediaName;
										if(onSetFound!=null)
											onSetFound(setCount + 1);
										if(this.SetCountChange!=null)
											this.SetCountChange(this.setCount,tst);
										setCount++;
									}

									if (pVolumeSection == null)
									{
										tst = pSetSection.AddVolume("Recovered Volume "+ this.VolumeCount+" ", 0);
										pVolumeSection = tst;
										tst.MediaName = MediaName;
										this.VolumeCount++;
										if(this.VolumeCountChange!=null)
											this.VolumeCountChange(this.VolumeCount,tst);
									}
									// A file with no folder yet gets a placeholder named from the
									// folder count, for example "Recovered Dir 3 ".
									if(pFolderSection == null)
									{
										tst = pVolumeSection.AddFolder("Recovered Dir " + this.FolderCount + " ",bdata.StartPosition);
										pFolderSection = tst;
										tst.MediaName = MediaName;
										this.FolderCount++;
										if(this.onFolderFound!=null)
											onFolderFound(this.FolderCount);
										if(this.FolderCountChange!=null)
											this.FolderCountChange(this.FolderCount,tst);
									}
									if ((fBlock1.FileAttributes & EFileAttributes.FILE_NAME_IN_STREAM_BIT) != 0)
									{
										foreach(NTBackupDataStream ofBlock in fBlock1.Streams)
										{
											if(ofBlock.Header.StreamID == "FNAM")
											{
												if (fBlock1.StringType == StringCodeType.ANSI)
												{
													ASCIIEncoding ascii = new ASCIIEncoding();
													string name = ascii.GetString(ofBlock.Data);
													tst = pFolderSection.AddFile(name,
														bdata.StartPosition,
														fBlock1.DisplayableSize,
														fBlock1.LastModificationDate
														);
													tst.MediaName = MediaName;
													tst.BackupDate = fBlock1.BackupDate;
													tst.CreationDate = fBlock1.CreationDate;
													tst.FileAttributes = fBlock1.FileAttributes;
													tst.LastAccessDate = fBlock1.LastAccessDate;
													this.FileCount++;
													if(this.onFileFound!=null)
														this.onFileFound(this.FileCount);
													if(this.FileCountChange!=null)
														this.FileCountChange(this.FileCount,tst);
												}
												else if (fBlock1.StringType == StringCodeType.Unicode)
												{
													UnicodeEncoding unicode = new UnicodeEncoding();
													string name = unicode.GetString(ofBlock.Data);
													tst = pFolderSection.AddFile(name,
														bdata.StartPosition,
														fBlock1.DisplayableSize,
														fBlock1.LastModificationDate
														);
													tst.BackupDate = fBlock1.BackupDate;
													tst.CreationDate = fBlock1.CreationDate;
													tst.FileAttributes = fBlock1.FileAttributes;
													tst.LastAccessDate = fBlock1.LastAccessDate;
													tst.MediaName = MediaName;

													this.FileCount++;
													if(this.onFileFound!=null)
														this.onFileFound(this.FileCount);
													if(this.FileCountChange!=null && tst!=null)
														this.FileCountChange(this.FileCount,tst);
												}
											}
										}
									}
									else
									{
										tst = pFolderSection.AddFile(fBlock1.FileName,
											bdata.StartPosition,
											fBlock1.DisplayableSize,
											fBlock1.LastModificationDate
											);
										tst.BackupDate = fBlock1.BackupDate;
										tst.CreationDate = fBlock1.CreationDate;
										tst.FileAttributes = fBlock1.FileAttributes;
										tst.LastAccessDate = fBlock1.LastAccessDate;
										tst.MediaName = MediaName ;
										this.FileCount++;
										// The same 4-byte nudge as the partial reader, shared
										// through the static RepeatOffset.
										if (RepeatOffset == mStream.BaseStream.Position) 
										{
											mStream.BaseStream.Position += 4;
										} 
										RepeatOffset = mStream.BaseStream.Position;
										if(this.onFileFound!=null)
											this.onFileFound(this.FileCount);
										if(this.FileCountChange!=null)
										{
											mLastPos = mStream.BaseStream.Position;
											TotalDone = (ulong)mStream.BaseStream.Position;
											ProgressAmt = (int)((float)mLastPos / (float)mStream.BaseStream.Length * 100f);
											if (ProgressAmt >=0 && ProgressAmt<=100)
												OnProgressChange(ProgressAmt,TotalDone,TotalSize);
											if (StopLoading)
											{
												// This break leaves only the switch. FileCountChange
												// is skipped for this file, and the StopLoading
												// check below ends the segment.
												break;
											}
											this.FileCountChange(this.FileCount,tst);
										}
									}
									break;
								case DataSetBlockType.MTF_SFMB:
									break;
								case DataSetBlockType.MTF_ESPB:
									break;
								case DataSetBlockType.MTF_2CCC:
									break;
								case DataSetBlockType.MTF_2CWC:
									break;
								// Unlike ReadBKFFile, an ETED block does not end the walk here.
								// The segment continues until it reaches its bound.
								case DataSetBlockType.MTF_ETED:
									break;
								case DataSetBlockType.MTF_TAPE:
									break;
								case DataSetBlockType.MTF_CFIL:
									break;
								case DataSetBlockType.MTF_EOTM:
									break;
								case DataSetBlockType.MTF_ESET:
									break;
								default:
									//reach end of backup file
									OnProgressChange(100,TotalDone,TotalSize);
									StopLoading = true;
									break;
							}

							firstBlock = mStream.PeekNextBlockType();

							mLastPos = mStream.BaseStream.Position;
							TotalDone = (ulong)mStream.BaseStream.Position;
							ProgressAmt = (int)((float)mLastPos / (float)mStream.BaseStream.Length * 100f);
							if (ProgressAmt >=0 && ProgressAmt<=100)
								OnProgressChange(ProgressAmt,TotalDone,TotalSize);
							// The percentage limit and StopLoading end only the current segment.
							// The outer loop still moves to the next offset unless another
							// condition stops it.
							if(this.PartialScanValue > 0 && ProgressAmt >= this.PartialScanValue )
							{
								break;
							}
							if (StopLoading)
							{
								break;
							}
						}
						catch (Exception Ex)
						{
							m_objLogFile.Error("ReadBKFFileDeepScan()",Ex);
							break;
						}
					}
					// With PartialScanValue 5, the walk stops once list_iterator reaches 4, which
					// is after four segments.
					list_iterator ++ ;
					if(m_PartialScanValue>0 && list_iterator==m_PartialScanValue-1)
					{
						break;
					}
				}
			}

			return pRootSection;
		}

		#endregion


		#region "Private Functions"

		/// <summary>
		/// Removing the handler before adding it keeps a single scan-status subscription however
		/// many reads are run.
		/// </summary>
		private void registerUpdateEvent()
		{
			mStream.onUpdateScanStatus-=new NTBackupStream.updateScanStatus(updateStatus);
			mStream.onUpdateScanStatus+=new NTBackupStream.updateScanStatus(updateStatus);
		}
		/// <summary>
		/// Forwards the stream's scan status straight to OnProgressChange, with no null check.
		/// </summary>
		public void updateStatus(int perDone, ulong totalDone, ulong totalSize)
		{
			OnProgressChange(perDone,totalDone,totalSize);
		}

		#endregion

		public void CancelRead()
		{
			mCancel = true;
		}

		/// <summary>
		/// Creates the stream and records its length both in TotalSize and in the global
		/// GlobalData.total_Length. ReadPartialBKFFile later overwrites that global value with its
		/// own window end.
		/// </summary>
		public void Open(string Filename)
		{
			mStream= new NTBackupStream(Filename);
			mIncrement =  mStream.BaseStream.Length/ 100;
			mLastPos = 0;
			mCancel = false;
			TotalSize = (ulong)mStream.BaseStream.Length;
			GlobalData.total_Length = (ulong)mStream.BaseStream.Length;
		}

		public void Close()
		{
			if (mStream != null)
				mStream.Close();
		}

		/// <summary>
		/// Appends one line to ErrorWarnings.log in the directory of the executing assembly. The
		/// file is opened and closed on each call.
		/// </summary>
		public void WriteLog(string Message)
		{
			string filename = Path.GetDirectoryName(
				Assembly.GetExecutingAssembly().Location) + "\\" +
				"ErrorWarnings.log";
			StreamWriter sw = new StreamWriter(filename,true);
			sw.WriteLine(Message);
			sw.Close();
		}

		/// <summary>
		/// Replaces the list reference rather than merging, so offsets gathered earlier are
		/// dropped.
		/// </summary>
		public void  BKFFile_ssetArray(ArrayList ssetArray)
		{
			SSETList = ssetArray ;
		}

		/// <summary>
		/// Reports the raw stream position against the stream length, not TotalDone, and does
		/// nothing when no handler is attached.
		/// </summary>
		public void mStream_PercentDone(ref int percentDone)
		{
			if (this.OnProgressChange != null)
				this.OnProgressChange(percentDone,(ulong)mStream.BaseStream.Position,(ulong)mStream.BaseStream.Length);
		}

	}//class BKFFile
}//end namespace
