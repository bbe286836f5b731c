using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using PrinoVex.Product.BKFRepair;

namespace PrinoVex.Zip
{
    /// <summary>
    /// Reads zip archives, also damaged ones, by walking local headers, the central directory, or a
    /// byte-by-byte scan, and copies archives entry by entry.
    /// </summary>
    public class ZipFile
    {
        public delegate void OnPercentCompleted(int percentage, ulong position, ulong totalSize);
        public delegate void OnFileRead(ZipFileEntry fileEntry);
        public delegate void OnCompletion();
        public delegate void OnStop(object sender, EventArgs e);
        public delegate void OnPercentExtracted(long count);
        public delegate void OnPercentCompletedforZip(int count);
        public delegate void OnFileCorrupt();
        public delegate void FileSaved(string Filename);

        #region Public Variables
        /// <summary>
        /// All the files contained in the zip file are held in this dictionary.
        /// </summary>
        public ListDictionary FileEntries;
        /// <summary>
        /// flags indicate if the data in the zip archive file is corrupted or not.
        /// If data is corruped means the central directory for those file headers is missing,
        /// in this case, this library will read the archive data using the file headers in the
        /// zip archive file instead of relying on the central directories.
        /// </summary>
        public bool IsCorrupted;
        /// <summary>
        /// Name of the zip file as specified when creating ZipFile object.
        /// This can be full path name of file
        /// </summary>
        public string FileName;
        /// <summary>
        /// This is used to stop the loading of zip file when reading zip content.
        /// </summary>
        public bool StopLoading = false;

        /// <summary>
        /// Byte position reached by the range scan; it is also the start offset and the progress
        /// numerator.
        /// </summary>
        public ulong f_TotalDone = 0;

        /// <summary>
        /// Entries added so far, sent through FileCount; reset to 0 when the sequential read stops.
        /// </summary>
        public int FileCnt = 0;

        public OnFileRead FileRead = null;
        public FileSaved FileSave = null;
        public OnStop Stop = null;
        public OnPercentCompletedforZip FileCount = null;
        public OnPercentExtracted FileCountExtracted = null;
        /// <summary>
        /// this event is triggered when the percent completed task has changed.  This can be connected to a 'Status Bar'
        /// item or any other UI/control.
        /// </summary>
        public OnPercentCompleted PercentDone = null;

        /// <summary>
        /// This event happens when self-repair address a file that has been corrupted.
        /// </summary>
        public OnFileCorrupt FileCorrupt = null;
        /// <summary>
        /// this event is triggered as soon as the file has been read completely.  Call is made
        /// to 'Read' method of the ZipFile class.
        /// </summary>
        public OnCompletion Completed = null;


        /// <summary>
        /// log property
        /// </summary>
        /// 
        private log4net.ILog m_objLogFile;

        #endregion

        #region UnCompress functionality
        /// <summary>
        /// 解压函数。解压后的数据输出到dest中。
        /// </summary>
        [DllImport("PrinoVexZipLib.dll")]
        public static extern int uncompress(
            byte[] dest,   // 存储解压后的数据
            ref int destLen, // 解压后的长度
            byte[] source, // 存储解压前的数据
            int sourceLen // 解压前的长度
            );
        #endregion UnCompress functionality

        #region Private variables

        /// <summary>
        /// The leading 0x08074b50 marker is honored only before any entry has been read.
        /// </summary>
        private bool FirstTime;

        #endregion

        /// <summary>
        /// Constructor for ZipFile object.
        /// </summary>
        /// <param name="fileName">full or relative path to file.</param>
        public ZipFile(
            string fileName)
        {
            m_objLogFile = log4net.LogManager.GetLogger("");
            FirstTime = true;
            FileName = fileName;
            FileEntries = new ListDictionary();
        }


        #region File operations
        /// <summary>
        /// 获取压缩包中指定文件解压后的内容
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public byte[] GetFileContents(string fileName, string TargetPath)
        {
            try
            {
                // The key is the name after the "Temp\" and backslash rewriting done while
                // reading.
                ZipFileEntry zipEntry = FileEntries[fileName] as ZipFileEntry;

                long FreeBytesAvailable = 0;



                if (TargetPath != null)
                {
                    DriveInfo driveInfo = new DriveInfo(TargetPath);

                    FreeBytesAvailable = driveInfo.AvailableFreeSpace;


                    // Both sizes are checked; once set, LowDiskSpace blocks every later extraction
                    // here.
                    if (FreeBytesAvailable < zipEntry.Header.CompressedSize || FreeBytesAvailable < zipEntry.Header.UncompressedSize)
                    {
                        GlobalData.LowDiskSpace = true;
                    }
                }
                if (!GlobalData.LowDiskSpace)
                {
                    if (zipEntry != null && zipEntry.Header != null)
                    {
                        // Equal sizes are taken as stored data, so the bytes are returned without
                        // decompressing.
                        if (zipEntry.Header.CompressedSize == zipEntry.Header.UncompressedSize)
                            return zipEntry.FileData;

                        byte[] arrUnComp = null;
                        int compSize = 0;
                        uint unCompSize = 0;

                        if (zipEntry.Header != null)
                        {
                            arrUnComp = new byte[zipEntry.Header.UncompressedSize];
                            compSize = zipEntry.Header.CompressedSize;
                            unCompSize = zipEntry.Header.UncompressedSize;
                        }
                        else
                        {
                            arrUnComp = new byte[zipEntry.CentralHeader.UncompressedSize];
                            unCompSize = zipEntry.CentralHeader.UncompressedSize;
                            compSize = zipEntry.CentralHeader.CompressedSize;
                        }
                        // Convert.ToInt32 throws for sizes above int.MaxValue; the catch then
                        // turns it into a null result.
                        int unCompDestLength = Convert.ToInt32(unCompSize);
                        // The size goes in as the buffer length; any nonzero result counts as
                        // failure.
                        if (uncompress(arrUnComp, ref unCompDestLength, zipEntry.FileData, compSize) != 0)
                            throw new IOException("The data of " + fileName + " could not be decompressed.");

                        return arrUnComp;
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error("GetFileContents()", e);
            }
            // Null means a missing entry, low disk space or a failed decompression.
            return null;
        }


        /// <summary>
        /// Read from zip file at defined range
        /// </summary>
        /// <param name="rangeFrom">From range value</param>
        /// <param name="rangeTo">To range value</param>
        public void ReadPartialZipFile(int rangeFrom, int rangeTo)
        {
            FileStream zipFile = null;
            BinaryReader zipFileReader = null;

            try
            {
                zipFile = new FileStream(FileName, FileMode.Open);
                // The null reader is only a placeholder; each read method builds its own
                // BinaryReader over zipFile.
                ReadRangeZipFile(zipFile, zipFileReader, rangeFrom, rangeTo);

                zipFile.Close();
            }
            catch (Exception e)
            {

                m_objLogFile.Error("ReadPartialZipFile()", e);
                PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Access Denied" + e);
            }
        }

        /// <summary>
        /// private method that will read the content of the zip file in the specified range
        /// </summary>
        /// <param name="zipFile">filestream object for the zip file</param>
        /// <param name="zipFileReader">binary reader for the zip file</param>
        private void ReadRangeZipFile(FileStream zipFile, BinaryReader zipFileReader, int rangeFrom, int rangeTo)
        {
            try
            {
                ZipFileEntry zipEntry = null;
                // Both bounds are percents of the file: for 1,000,000 bytes and 25..50 the scan
                // seeks to 250,000 and stops at 500,000. The product is a long, so it does not
                // overflow int.
                f_TotalDone = (ulong)(zipFile.Length * rangeFrom / 100);
                GlobalData.total_Length = (ulong)(zipFile.Length * rangeTo / 100);
                zipFile.Seek((long)f_TotalDone, SeekOrigin.Begin);
                while (f_TotalDone < GlobalData.total_Length)
                {
                    if (StopLoading)
                    {
                        break;
                    }

                    zipEntry = readZipFileEntryInRang(zipFile, zipFileReader);

                    // DataFlag true means the byte scan has already consumed the range, so nothing
                    // is left to read sequentially.
                    if (zipEntry != null && GlobalData.DataFlag != true)
                    {
                        // "a/b.txt" becomes "Temp\a/b.txt" and then "Temp\a\b.txt".
                        if (!zipEntry.FileName.Contains(@"\"))
                        {
                            zipEntry.FileName = @"Temp\" + zipEntry.FileName;
                        }
                        if (zipEntry.FileName.Contains("/"))
                        {
                            zipEntry.FileName = zipEntry.FileName.Replace(@"/", @"\");
                        }

                        // A duplicate name makes Add throw; the catch below then ends the whole
                        // range scan.
                        FileEntries.Add(zipEntry.FileName, zipEntry);
                        FileCnt++;
                    }
                    else
                    {
                        break;
                    }
                    f_TotalDone = (ulong)zipFile.Position;
                    // Measured against the end of the range, not its length: a 25..50 range starts
                    // near 50%.
                    float ratio = (float)zipFile.Position / (float)GlobalData.total_Length;
                    float percentDone = ratio * 100;

                    if (PercentDone != null && percentDone <= 100)
                        PercentDone((int)percentDone, f_TotalDone, GlobalData.total_Length);

                    if (FileCount != null)
                        FileCount(FileCnt);

                }
                // The final 100% is reported even after Stop or a break.
                f_TotalDone = GlobalData.total_Length;
                if (PercentDone != null)
                    PercentDone(100, f_TotalDone, GlobalData.total_Length);
            }
            catch (Exception e)
            {
                m_objLogFile.Error("ReadRangeZipFile()", e);
            }
        }

        /// <summary>
        /// private method that will read the content of the zip file in the specified range
        /// </summary>
        /// <param name="zipFile">filestream object for the zip file</param>
        /// <param name="zipFileReader">binary reader for the zip file</param>
        private ZipFileEntry readZipFileEntryInRang(FileStream zipFile, BinaryReader zipFileReader)
        {
            ZipFileEntry zipEntry = null;

            try
            {

                zipFileReader = new BinaryReader(zipFile);

                // A range rarely starts on a header, so a first read that misses falls into the
                // byte scan below.
                UInt32 firstByte = zipFileReader.ReadUInt32();


                // An archive may open with the 0x08074b50 zip marker in front of the first local
                // header.
                if (FirstTime && firstByte == 0x8074B50)
                {
                    GlobalData.DataFlag = false;
                    FirstTime = false;
                    Int32 secondByte = zipFileReader.ReadInt32();
                    // 67324752 is 0x04034B50, the local header signature, in decimal.
                    if (secondByte == 67324752)
                    {
                        zipEntry = new ZipFileEntry();
                        initZipLocalHeader(zipEntry, zipFileReader);
                        initZipFileName(zipEntry, zipEntry.Header.FileNameLength, zipFileReader);
                        // Float division, so an uncompressed size of 0 gives NaN or -Infinity
                        // rather than an exception.
                        zipEntry.CompressRatio = (1F - (float)zipEntry.Header.CompressedSize / zipEntry.Header.UncompressedSize) * 100;
                        // With a size of zero no data is read and FileData stays null.
                        if (zipEntry.Header.CompressedSize > 0)
                            initZipData(zipEntry, zipFileReader);

                        return zipEntry;
                    }
                }

                if (firstByte == 0x4034B50)
                {
                    GlobalData.DataFlag = false;
                    FirstTime = false;
                    zipEntry = new ZipFileEntry();

                    initZipLocalHeader(zipEntry, zipFileReader);

                    //store the filename of the current file into zipentry.filename property
                    initZipFileName(zipEntry, zipEntry.Header.FileNameLength, zipFileReader);
                    zipEntry.CompressRatio = (1F - (float)zipEntry.Header.CompressedSize / zipEntry.Header.UncompressedSize) * 100;

                    //skip the extra fields content.  as we won't use it here
                    if (zipEntry.Header.CompressedSize > 0)
                        initZipData(zipEntry, zipFileReader);

                    return zipEntry;
                }
                else
                {
                    // The scan moves the stream to the range end; the null result then makes the
                    // caller stop.
                    corruptedFileInRange(zipFile, zipFileReader);
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error("readZipFileEntryInRang()", e);
            }
            return null;
        }


        /// <summary>
        /// private method that will read the content of the zip file in the specified range
        /// </summary>
        /// <param name="zipFile">FileStream object to the zip file.</param>
        /// <param name="zipFileReader">zip file binary reader</param>
        private void corruptedFileInRange(FileStream zipFile, BinaryReader zipFileReader)
        {
            ZipFileEntry zipEntry = null;
            BinaryReader zipReader = null;

            GlobalData.DataFlag = true;

            zipEntry = new ZipFileEntry();
            zipReader = new BinaryReader(zipFile);
            try
            {
                UInt32 firstByte = zipReader.ReadUInt32();
                // Bounded by the range end, not the file end.
                while (f_TotalDone < GlobalData.total_Length)
                {
                    if (StopLoading)
                    {
                        break;
                    }

                    if (firstByte == 0x4034B50)
                    {
                        zipEntry = new ZipFileEntry();
                        initZipLocalHeader(zipEntry, zipFileReader);
                        //store the filename of the current file into zipentry.filename property
                        initZipFileName(zipEntry, zipEntry.Header.FileNameLength, zipFileReader);
                        zipEntry.CompressRatio = (1F - (float)zipEntry.Header.CompressedSize / zipEntry.Header.UncompressedSize) * 100;

                        //skip the extra fields content.  as we won't use it here
                        if (zipEntry.Header.CompressedSize > 0)
                            initZipData(zipEntry, zipFileReader);

                        // Names already present are dropped, so each name keeps its first copy.
                        if (!FileEntries.Contains(zipEntry.FileName))
                        {
                            FileEntries.Add(zipEntry.FileName, zipEntry);
                            FileCnt++;
                            zipEntry = null; //Free Memory
                        }
                    }
                    else
                    {
                        // The read above consumed 4 bytes, so going back 3 advances the search one
                        // byte at a time.
                        zipFile.Position = zipFile.Position - 3;
                    }
                    firstByte = zipReader.ReadUInt32();
                    f_TotalDone = (ulong)zipFile.Position;
                    float ratio = (float)zipFile.Position / (float)GlobalData.total_Length;
                    float percentDone = ratio * 100;
                    if (PercentDone != null && percentDone <= 100)
                        PercentDone((int)percentDone, f_TotalDone, GlobalData.total_Length);
                    if (FileCount != null)
                        FileCount(FileCnt);
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error("corruptedFileInRange()", e);
            }
        }



        /// <summary>
        /// Method to open a zip file and load the content from that archive file.
        /// </summary>
        public void Read()
        {
            FileStream zipFile = null;
            BinaryReader zipFileReader = null;
            long filePosition = 0;
            ArrayList centralHeader = null;
            ZipFileEntry zipfileEntry = null;

            try
            {
                zipFile = new FileStream(FileName, FileMode.Open);

                // Phase one: local headers in order until one is missing or the byte scan takes
                // over.
                readLocalHeaderFiles(zipFile, zipFileReader);
                if (StopLoading)
                {
                    return;
                }
                // A byte scan that ran to the end of the file leaves nothing here, so the central
                // directory is skipped.
                if (zipFile.Position < zipFile.Length)
                {
                    zipFileReader = new BinaryReader(zipFile);

                    Int32 firstByte = zipFileReader.ReadInt32();

                    // A central directory signature is rewound by 4 bytes so that
                    // readCentralHeader reads it again. Any other value means damage, and the scan
                    // goes on to the next signature.
                    if (firstByte != 0x2014B50 && !GlobalData.DataFlag)
                    {
                        //If it is corrupted, we have to scan the zip archive file
                        //from one file code to another file code to see if the data
                        //is intact. Then the central directory will be generated
                        //from the file information from one file code to the next file code.

                        if (FileCorrupt != null)
                            FileCorrupt();

                        skipCorruptPortion(zipFile, zipFileReader, ref filePosition, ref firstByte);
                    }
                    else
                        zipFile.Seek(-4, SeekOrigin.Current);


                    centralHeader = new ArrayList();
                    // Entries found only in the central directory are added here, so the listing
                    // also covers files the local scan missed.
                    zipfileEntry = readFromCentralDirectory(zipFile, zipFileReader, centralHeader);
                    // After damage, each entry is read again at the offset the central directory
                    // gives.
                    if (IsCorrupted)
                    {
                        readCorruptFiles(zipFile, filePosition, centralHeader, zipFileReader);

                    }
                    if (Completed != null)
                    {
                        Completed();
                    }

                }
                zipFile.Close();
            }
            catch (Exception e)
            {
                m_objLogFile.Error("Read()", e);
                PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, e.Message);

                // Marks the failure for code that reads GlobalData after Read returns.
                GlobalData.IndexFlag = true;
            }
            finally
            {
                // Closing the reader also closes zipFile; closing a FileStream a second time does
                // nothing.
                if (zipFileReader != null)
                    zipFileReader.Close();
                if (zipFile != null)
                    zipFile.Close();
            }
        }


        /// <summary>
        /// Read the zip central header info for the files in the archived.  Typical information
        /// include name of the file, the CRC, modified date for the files, filename, etc...
        /// </summary>
        /// <param name="zipFile">zip archive file that we are reading from</param>
        /// <param name="zipFileReader">binary reader for the zip archive</param>
        /// <param name="centralHeader">local storage variable for cashing central header, for performance reasons.</param>
        /// <returns>Entry content for the last file read from the central directory</returns>
        private ZipFileEntry readFromCentralDirectory(FileStream zipFile, BinaryReader zipFileReader, ArrayList centralHeader)
        {
            ZipCentralHeader cHeader = null;
            ZipFileEntry zipEntry = null;

            // Needs at least 5 bytes left; ends at the first record that is not a central header,
            // normally the end-of-central-directory record.
            while (zipFile.Position + 4 < zipFile.Length)
            {
                cHeader = readCentralHeader(zipFile, zipFileReader);
                if (cHeader != null)
                {
                    if (cHeader.FileName != null)
                    {
                        zipEntry = FileEntries[cHeader.FileName] as ZipFileEntry;
                        if (zipEntry != null)
                            zipEntry.CentralHeader = cHeader;
                    }


                    if (cHeader.FileName == null || zipEntry == null)
                    {
                        zipEntry = new ZipFileEntry();
                        zipEntry.CentralHeader = cHeader;
                        //store the filename of the current file into zipentry.filename property
                        initZipFileName(zipEntry, zipEntry.CentralHeader.FileNameLength, zipFileReader);
                        // Skips extra field and comment so that the next read starts on the next
                        // central header.
                        zipFile.Seek(cHeader.ExtraFieldLength + cHeader.FileCommentLength, SeekOrigin.Current);
                        cHeader.FileName = zipEntry.FileName;
                        zipEntry.CentralHeader.FileName = zipEntry.FileName;
                        zipEntry.CompressRatio = (1F - (float)zipEntry.CentralHeader.CompressedSize / zipEntry.CentralHeader.UncompressedSize) * 100;
                        // The ListDictionary indexer returns null for a missing key, so no
                        // exception is raised here.
                        if (FileEntries[zipEntry.FileName] == null)
                            FileEntries.Add(zipEntry.FileName, zipEntry);
                        else
                        {
                            zipEntry = FileEntries[cHeader.FileName] as ZipFileEntry;
                            zipEntry.CentralHeader = cHeader;
                        }

                    }

                    // Kept in directory order for readCorruptFiles.
                    centralHeader.Add(cHeader);
                }
                else
                {
                    break;
                }

                // Equals Position / Length: 250 of 1000 bytes gives 25.
                float ratio = 1F - (float)(zipFile.Length - zipFile.Position) / zipFile.Length;
                long percentDone = (long)(ratio * 100);

                if (PercentDone != null && percentDone <= 100)
                    PercentDone((int)percentDone, (ulong)zipFile.Position, (ulong)zipFile.Length);
            }

            return zipEntry;
        }


        /// <summary>
        /// If a file is corrupted, we need to bypass the corrupt area to start to
        /// point back to the correct header.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="zipFileReader"></param>
        /// <param name="filePosition"></param>
        /// <param name="firstByte"></param>
        private void skipCorruptPortion(FileStream zipFile, BinaryReader zipFileReader, ref long filePosition, ref Int32 firstByte)
        {
            IsCorrupted = true;

            // Each pass goes back 3 and reads 4, so the search advances one byte at a time.
            while (zipFile.Position + 4 < zipFile.Length && !(firstByte == 0x2014B50))
            {
                zipFile.Seek(-3, SeekOrigin.Current);
                firstByte = zipFileReader.ReadInt32();

                float ratio = 1F - (float)(zipFile.Length - zipFile.Position) / zipFile.Length;
                long percentDone = (long)(ratio * 100);

                if (PercentDone != null && percentDone <= 100)
                    PercentDone((int)percentDone, (ulong)zipFile.Position, (ulong)zipFile.Length);
            }

            filePosition = zipFile.Position;
            // The start of the found signature, 4 bytes before the current position.
            filePosition -= 4;
            // Rewinds onto the signature so that the central directory reader reads it; at the end
            // of the file the position is left as it is.
            if (zipFile.Position + 4 < zipFile.Length && firstByte == 0x2014B50)
            {
                zipFile.Seek(-4, SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Reads the local file headers of the archive one after another.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="zipFileReader"></param>
        private void readLocalHeaderFiles(FileStream zipFile, BinaryReader zipFileReader)
        {
            try
            {
                ZipFileEntry zipEntry = null;
                GlobalData.ExtractFlag = false;
                while (zipFile.Position < zipFile.Length)
                {
                    if (StopLoading)
                    {
                        break;
                    }

                    zipEntry = readZipFileEntry(zipFile, zipFileReader);

                    // A null entry or the byte scan having run ends the sequential phase.
                    if (zipEntry != null && GlobalData.DataFlag != true)
                    {

                        // Names with a backslash are kept as they are; others get "/" turned into
                        // "\" and the "Temp\" prefix.
                        if (!zipEntry.FileName.Contains(@"\"))
                        {
                            if (zipEntry.FileName.Contains("/"))
                            {
                                zipEntry.FileName = zipEntry.FileName.Replace(@"/", @"\");
                            }
                            zipEntry.FileName = @"Temp\" + zipEntry.FileName;
                        }

                        // A duplicate name makes Add throw and the catch ends the loop.
                        FileEntries.Add(zipEntry.FileName, zipEntry);
                        FileCnt++;
                    }
                    else
                    {
                        FileCnt = 0;
                        break;
                    }

                    //After a file has been read, we update the progress bar
                    float ratio = 1F - (float)(zipFile.Length - zipFile.Position) / zipFile.Length;
                    float percentDone = (float)(ratio * 100);

                    if (PercentDone != null && percentDone <= 100)
                        PercentDone((int)percentDone, (ulong)zipFile.Position, (ulong)zipFile.Length);
                    if (FileCount != null)
                        FileCount(FileCnt);

                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error("readLocalHeaderFiles()", e);
            }
        }


        /// <summary>
        /// If the zip archive data is corrupted, we need to read in the data using the
        /// file information that we built when scanning the source archive zip file and then
        /// scan again for the files again.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="filePosition"></param>
        /// <param name="centralHeaderArr"></param>
        /// <param name="zipFileReader"></param>
        private void readCorruptFiles(FileStream zipFile, long filePosition, ArrayList centralHeaderArr, BinaryReader zipFileReader)
        {
            int bypass = 0;
            int index = 0;
            ZipFileEntry zipEntry = null;

            for (index = 0; index < centralHeaderArr.Count; index++)
            {

                ZipCentralHeader cHeader = centralHeaderArr[index] as ZipCentralHeader;
                // Local header offsets come from the central directory, so the entries are found
                // again without the sequential walk.
                zipFile.Seek(cHeader.OffSetLocalHeader, SeekOrigin.Begin);
                // CRC and sizes from the central directory replace those in the local header.
                zipEntry = readZipFileEntry(zipFile, cHeader.Crc, cHeader.CompressedSize, (int)cHeader.UncompressedSize);

                // Replaces by name; an offset with no local signature leaves the earlier entry in
                // place.
                if (zipEntry == null) bypass++; else FileEntries[cHeader.FileName] = zipEntry;
            }
            bypass = 0;

            ArrayList correctionFile = new ArrayList();
            //fix those files which have incorrect data size
            if (bypass > 0)
            {
                zipFile.Seek(0, SeekOrigin.Begin);
                FileEntries.Clear();
                int index1 = 0;   //for counting central header
                int fileStart = 0;
                zipEntry = null;
                try
                {
                    int firstByte = zipFileReader.ReadInt32();
                    zipFile.Seek(-4, SeekOrigin.Current);
                    while (firstByte != 0x2014B50 && zipFile.Position + 4 < zipFile.Length)
                    {
                        firstByte = zipFileReader.ReadInt32();
                        if (firstByte == 0x4034B50)
                        {
                            if (fileStart != 0)
                            {
                                ZipCentralHeader cHeader = (ZipCentralHeader)centralHeaderArr[index1];
                                int fileLength = cHeader.FileNameLength + cHeader.ExtraFieldLength + 30;
                                CorruptZip corrZip = new CorruptZip();
                                corrZip.FileName = cHeader.FileName;
                                corrZip.OrgOffset = cHeader.OffSetLocalHeader;
                                corrZip.OrgSize = cHeader.CompressedSize;
                                corrZip.RealOffset = fileStart - 4;
                                corrZip.Crc = cHeader.Crc;
                                corrZip.UnCompressedSize = (int)cHeader.UncompressedSize;
                                if (cHeader.GenPurposeBitFlag == 8)
                                    corrZip.RealSize = (int)(zipFile.Position - 20) - ((fileStart - 4) + fileLength);
                                else
                                    corrZip.RealSize = (int)(zipFile.Position - 4) - ((fileStart - 4) + fileLength);

                                correctionFile.Add(corrZip);
                                index1++;
                            }
                            fileStart = (int)zipFile.Position;
                        }
                        else
                        {
                            zipFile.Seek(zipFile.Position - 3, SeekOrigin.Begin);
                        }
                    }
                    if (firstByte == 0x2014B50 && fileStart != 0)
                    {
                        ZipCentralHeader cHeader = (ZipCentralHeader)centralHeaderArr[index1];
                        int fileLength = cHeader.FileNameLength + cHeader.ExtraFieldLength + 30;
                        CorruptZip corrZip = new CorruptZip();
                        corrZip.FileName = cHeader.FileName;
                        corrZip.OrgOffset = cHeader.OffSetLocalHeader;
                        corrZip.OrgSize = cHeader.CompressedSize;
                        corrZip.RealOffset = fileStart - 4;
                        corrZip.Crc = cHeader.Crc;
                        corrZip.UnCompressedSize = Convert.ToInt32(cHeader.UncompressedSize);
                        if (cHeader.GenPurposeBitFlag == 8)
                            corrZip.RealSize = (int)(zipFile.Position - 20) - ((fileStart - 4) + fileLength);
                        else
                            corrZip.RealSize = (int)(zipFile.Position - 4) - ((fileStart - 4) + fileLength);
                        correctionFile.Add(corrZip);
                    }
                }
                catch
                {

                }
                FileEntries.Clear();
                zipFile.Seek(0, SeekOrigin.Begin);
                foreach (CorruptZip cz in correctionFile)
                {
                    if (cz.OrgSize == cz.RealSize)
                    {
                        zipFile.Seek(cz.RealOffset, SeekOrigin.Begin);
                        zipEntry = readZipFileEntry(zipFile, cz.Crc, cz.OrgSize, cz.UnCompressedSize);
                        if (zipEntry != null)
                        {
                            FileEntries[cz.FileName] = zipEntry;
                        }
                    }
                }
            }
        }


        /// <summary>
        ///  when a call to Read file has been triggered, the library will read the central header first to find
        ///  what local headers should go with which central header. As the central header is sequential, so the
        ///  header is 'discarded' after data is read.
        /// </summary>
        /// <param name="zipFile">source zip archive</param>
        /// <param name="zipFileReader">binary reader to read bytes from archive</param>
        /// <returns></returns>
        private ZipCentralHeader readCentralHeader(FileStream zipFile, BinaryReader zipFileReader)
        {
            ZipCentralHeader cHeader = null;
            int firstByte = 0;

            // Reads only the 46-byte fixed part; the caller reads the name and skips extra field
            // and comment.
            firstByte = zipFileReader.ReadInt32();
            if (firstByte == 0x2014B50)
            {
                cHeader = new ZipCentralHeader();

                cHeader.Signature = firstByte;
                cHeader.VersionMade = zipFileReader.ReadInt16();
                cHeader.VersionExtract = zipFileReader.ReadInt16();
                cHeader.GenPurposeBitFlag = zipFileReader.ReadInt16();
                cHeader.CompressionMethod = zipFileReader.ReadInt16();
                cHeader.LastModFileTime = zipFileReader.ReadInt16();
                cHeader.LastModFileDate = zipFileReader.ReadInt16();
                cHeader.Crc = zipFileReader.ReadInt32();
                cHeader.CompressedSize = zipFileReader.ReadInt32();
                cHeader.UncompressedSize = zipFileReader.ReadUInt32();
                cHeader.FileNameLength = zipFileReader.ReadInt16();
                cHeader.ExtraFieldLength = zipFileReader.ReadInt16();
                cHeader.FileCommentLength = zipFileReader.ReadInt16();
                cHeader.StartDiskNumber = zipFileReader.ReadInt16();
                cHeader.InternalFileAttribute = zipFileReader.ReadInt16();
                cHeader.ExternalFileAttribute = zipFileReader.ReadInt32();
                cHeader.OffSetLocalHeader = zipFileReader.ReadInt32();

                return cHeader;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// This method will do the actual reading of the zip archive entry.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="zipFileReader"></param>
        /// <returns></returns>
        private ZipFileEntry readZipFileEntry(FileStream zipFile, BinaryReader zipFileReader)
        {
            try
            {
                ZipFileEntry zipEntry = null;

                // Left undisposed, since disposing a BinaryReader closes zipFile, which the caller
                // keeps reading. Numeric reads keep the stream position in step, so several
                // readers can share one stream.
                zipFileReader = new BinaryReader(zipFile);

                UInt32 firstByte = zipFileReader.ReadUInt32();
                // Same 0x08074b50 marker handling as in the range scan.
                if (FirstTime && firstByte == 0x8074B50)
                {
                    GlobalData.DataFlag = false;
                    FirstTime = false;
                    Int32 secondByte = zipFileReader.ReadInt32();
                    if (secondByte == 67324752)
                    {
                        zipEntry = new ZipFileEntry();
                        initZipLocalHeader(zipEntry, zipFileReader);
                        initZipFileName(zipEntry, zipEntry.Header.FileNameLength, zipFileReader);
                        zipEntry.CompressRatio = (1F - (float)zipEntry.Header.CompressedSize / zipEntry.Header.UncompressedSize) * 100;
                        if (zipEntry.Header.CompressedSize > 0)
                            initZipData(zipEntry, zipFileReader);

                        return zipEntry;
                    }
                }

                if (firstByte == 0x4034B50)
                {
                    GlobalData.DataFlag = false;
                    FirstTime = false;
                    zipEntry = new ZipFileEntry();

                    initZipLocalHeader(zipEntry, zipFileReader);

                    //store the filename of the current file into zipentry.filename property
                    initZipFileName(zipEntry, zipEntry.Header.FileNameLength, zipFileReader);
                    zipEntry.CompressRatio = (1F - (float)zipEntry.Header.CompressedSize / zipEntry.Header.UncompressedSize) * 100;

                    //skip the extra fields content.  as we won't use it here
                    if (zipEntry.Header.CompressedSize > 0)
                        initZipData(zipEntry, zipFileReader);

                    return zipEntry;
                }
                else
                {
                    // Byte-scans the rest of the file; the null result below then ends the
                    // sequential phase.
                    corruptedFile(zipFile, zipFileReader);
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error("readZipFileEntry()", e);
            }
            return null;
        }


        /// <summary>
        /// Scans a damaged archive for local file headers and reads the entries found.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="zipFileReader"></param>
        private void corruptedFile(FileStream zipFile, BinaryReader zipFileReader)
        {
            try
            {
                ZipFileEntry zipEntry = null;
                BinaryReader zipReader = null;

                GlobalData.DataFlag = true;

                zipEntry = new ZipFileEntry();
                zipReader = new BinaryReader(zipFile);
                UInt32 firstByte = zipReader.ReadUInt32();
                // Runs to the end of the file; the read near the end throws and the catch stops
                // the loop.
                while (zipFile.Position < zipFile.Length)
                {
                    if (StopLoading)
                    {
                        break;
                    }

                    if (firstByte == 0x4034B50)
                    {
                        zipEntry = new ZipFileEntry();
                        initZipLocalHeader(zipEntry, zipFileReader);
                        //store the filename of the current file into zipentry.filename property
                        initZipFileName(zipEntry, zipEntry.Header.FileNameLength, zipFileReader);
                        zipEntry.CompressRatio = (1F - (float)zipEntry.Header.CompressedSize / zipEntry.Header.UncompressedSize) * 100;

                        //skip the extra fields content.  as we won't use it here
                        if (zipEntry.Header.CompressedSize > 0)
                            initZipData(zipEntry, zipFileReader);

                        if (!FileEntries.Contains(zipEntry.FileName))
                        {
                            if (!zipEntry.FileName.Contains(@"\"))
                            {
                                zipEntry.FileName = @"Temp\" + zipEntry.FileName;
                            }
                            FileEntries.Add(zipEntry.FileName, zipEntry);
                            FileCnt++;
                            zipEntry = null; //Free Memory
                        }
                    }
                    else
                    {
                        // Backs up 3 of the 4 bytes just read, a one-byte step.
                        zipFile.Position = zipFile.Position - 3;
                    }
                    firstByte = zipReader.ReadUInt32();
                    float ratio = 1F - (float)(zipFile.Length - zipFile.Position) / zipFile.Length;
                    float percentDone = ratio * 100;

                    if (PercentDone != null && percentDone <= 100)
                        PercentDone((int)percentDone, (ulong)zipFile.Position, (ulong)zipFile.Length);
                    if (FileCount != null)
                        FileCount(FileCnt);
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error("corruptedFile()", e);
            }
        }



        /// <summary>
        /// Specific method to read the data using the CRC, compressed and uncompressed size as found and build from
        /// the pre-scan of the file to build the central header.
        /// This method is used when file is corrupted.
        /// </summary>
        /// <param name="zipFile">source zip file</param>
        /// <param name="Crc"></param>
        /// <param name="CompressedSize"></param>
        /// <param name="UncompressedSize"></param>
        /// <returns></returns>
        private ZipFileEntry readZipFileEntry(FileStream zipFile, int Crc, int CompressedSize, int UncompressedSize)
        {
            ZipFileEntry zipEntry = null;
            BinaryReader zipFileReader = null;
            zipFileReader = new BinaryReader(zipFile);
            int firstByte = zipFileReader.ReadInt32();
            if (firstByte == 0x4034B50)
            {
                zipEntry = new ZipFileEntry();

                initZipLocalHeader(zipEntry, zipFileReader);
                initZipFileName(zipEntry, zipEntry.Header.FileNameLength, zipFileReader);
                // Used when the local header may carry zero sizes; the central directory values
                // take their place.
                zipEntry.Header.Crc = Crc;
                zipEntry.Header.CompressedSize = CompressedSize;
                zipEntry.Header.UncompressedSize = (UInt32)UncompressedSize;
                zipEntry.CompressRatio = (1F - (float)zipEntry.Header.CompressedSize / zipEntry.Header.UncompressedSize) * 100;

                //skip the extra fields content.  as we won't use it here
                if (zipEntry.Header.CompressedSize > 0)
                    initZipData(zipEntry, zipFileReader);

                return zipEntry;
            }
            else
                return null;
        }

        /// <summary>
        /// This method will load the content of the file that is contained in the archive (data only not header information)
        /// </summary>
        /// <param name="zipEntry">ref to the entry</param>
        /// <param name="zipFileReader">a binaryreader object, the caller owns the object and needs to close it.</param>
        private void initZipData(ZipFileEntry zipEntry, BinaryReader zipFileReader)
        {
            // The extra field lies between the name and the data, so it is read past first.
            if (zipEntry.Header.ExtraFieldLength > 0)
            {
                byte[] extraBuffer = new byte[zipEntry.Header.ExtraFieldLength];
                extraBuffer = zipFileReader.ReadBytes(zipEntry.Header.ExtraFieldLength);
            }
            try
            {
                zipEntry.FileData = new byte[zipEntry.Header.CompressedSize];

                // ReadBytes returns fewer bytes when the file ends early.
                zipEntry.FileData = zipFileReader.ReadBytes(zipEntry.Header.CompressedSize);
            }
            catch (System.OutOfMemoryException)
            {
                zipEntry.FileTooLarge = true;
                zipFileReader.BaseStream.Position += zipEntry.Header.CompressedSize;
            }
        }


        /// <summary>
        /// Upon calling the read() method, filenames will be loaded into the ZipFileEntry object.
        /// This method will do the actual reading of the filename that is stored in the archive.
        /// </summary>
        /// <param name="zipEntry">ref to the entry</param>
        /// <param name="fileLength">length of the file in the archive</param>
        /// <param name="zipFileReader">binaryReader object, caller needs to close binary reader.</param>
        private void initZipFileName(ZipFileEntry zipEntry, int fileLength, BinaryReader zipFileReader)
        {
            // A length above 32767 reads as a negative short and the allocation throws. Names are
            // always decoded as UTF-8.
            byte[] fileName = new byte[fileLength];
            fileName = zipFileReader.ReadBytes(fileLength);
            zipEntry.FileName = Encoding.UTF8.GetString(fileName);
        }


        /// <summary>
        /// This method will do the actual reading of the local header in the zip archive.  The local
        /// header is the file information wrapped around the compressed file.
        /// </summary>
        /// <param name="zipEntry">ref to the entry</param>
        /// <param name="zipFileReader">binaryReader object, caller needs to close binary reader.</param>
        private void initZipLocalHeader(ZipFileEntry zipEntry, BinaryReader zipFileReader)
        {
            //store all the data that we just read into our 'localheader' structure.
            ZipLocalHeader info = new ZipLocalHeader();

            // The signature was already consumed by the caller, so it is set rather than read.
            info.Signature = 0x04034b50;

            info.Version = zipFileReader.ReadInt16();
            info.GenPurposeFlag = zipFileReader.ReadInt16();
            info.CompressionMethod = zipFileReader.ReadInt16();
            // Time and date are read once as four raw bytes, then the stream is rewound 4 bytes to
            // read them again as two shorts.
            info.array = new byte[4];
            info.array[0] = zipFileReader.ReadByte();
            info.array[1] = zipFileReader.ReadByte();
            info.array[2] = zipFileReader.ReadByte();
            info.array[3] = zipFileReader.ReadByte();
            info.Datetime = BitConverter.ToInt32(info.array, 0);
            zipFileReader.BaseStream.Position = zipFileReader.BaseStream.Position - 4;
            info.LastModFileTime = zipFileReader.ReadInt16();
            info.LastModFileDate = zipFileReader.ReadInt16();
            info.Crc = zipFileReader.ReadInt32();
            info.CompressedSize = zipFileReader.ReadInt32();
            info.UncompressedSize = zipFileReader.ReadUInt32();
            info.FileNameLength = zipFileReader.ReadInt16();
            // 26 bytes after the 4-byte signature, 30 in all; the name and extra field follow.
            info.ExtraFieldLength = zipFileReader.ReadInt16();

            zipEntry.Header = info;
        }
        #endregion

        #region Add and Remove methods
        internal void WriteToZipFile(string fileName)
        {
            ReadAndWrite(fileName);
        }

        /// <summary>
        /// Writes the 46-byte fixed part and the name. The version goes out both as made-by and as
        /// needed-to-extract, and the extra field, comment and attributes are zero.
        /// </summary>
        private void readAndWriteCentralHeader(BinaryWriter zipWriter, ZipFileEntry fileEntry)
        {
            zipWriter.Write(0x2014B50);
            zipWriter.Write(fileEntry.Header.Version);
            zipWriter.Write(fileEntry.Header.Version);
            zipWriter.Write(fileEntry.Header.GenPurposeFlag);
            zipWriter.Write(fileEntry.Header.CompressionMethod);
            zipWriter.Write(fileEntry.Header.LastModFileTime);
            zipWriter.Write(fileEntry.Header.LastModFileDate);
            zipWriter.Write(fileEntry.Header.Crc);
            zipWriter.Write(fileEntry.Header.CompressedSize);
            zipWriter.Write(fileEntry.Header.UncompressedSize);
            zipWriter.Write(fileEntry.Header.FileNameLength);
            zipWriter.Write((Int16)0); // no extra field in the central header
            zipWriter.Write((Int16)0); // file comment length
            zipWriter.Write((Int16)0); // disk number start
            zipWriter.Write((Int16)0); // internal file attributes
            zipWriter.Write((Int32)0); // external file attributes
            zipWriter.Write(fileEntry.CentralHeader.OffSetLocalHeader);
            // The name bytes come from FileName, which was decoded from the same FileNameLength
            // bytes.
            zipWriter.Write(Encoding.UTF8.GetBytes(fileEntry.FileName));
        }

        private ZipFileEntry readLocalHeaderFilesAndWrite(FileStream zipFile, BinaryReader zipFileReader, BinaryWriter zipWriter)
        {
            ZipFileEntry zipEntry = null;

            zipEntry = readZipFileEntryAndWrite(zipFile, zipFileReader, zipWriter);

            return zipEntry;
        }

        /// <summary>
        /// This method will do the actual reading of the zip archive entry.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="zipFileReader"></param>
        /// <returns></returns>
        private ZipFileEntry readZipFileEntryAndWrite(FileStream zipFile, BinaryReader zipFileReader, BinaryWriter zipWriter)
        {
            ZipFileEntry zipEntry = null;
            int compressSize = 0;

            zipFileReader = new BinaryReader(zipFile);

            // ReadInt32 throws when fewer than 4 bytes remain.
            Int32 firstByte = zipFileReader.ReadInt32();
            if (firstByte == 0x04034B50)
            {
                Int32 fileFilenameLength = 0;

                zipEntry = new ZipFileEntry();
                initZipLocalHeaderAndWrite(zipEntry, zipFileReader, zipWriter, out compressSize, out fileFilenameLength);
                //store the filename of the current file into zipentry.filename property
                initZipFileNameAndWrite(zipEntry, fileFilenameLength, zipFileReader, zipWriter);
                // The extra field is copied as it is, so the written local header keeps the source
                // layout.
                zipWriter.Write(zipFileReader.ReadBytes(zipEntry.Header.ExtraFieldLength));

                initZipDataAndWrite(zipEntry, zipFileReader, zipWriter, compressSize);

                return zipEntry;
            }
            else
                return null;
        }


        /// <summary>
        /// Specific method to read the data using the CRC, compressed and uncompressed size as found and build from
        /// the pre-scan of the file to build the central header.
        /// This method is used when file is corrupted.
        /// </summary>
        /// <param name="zipFile">source zip file</param>
        /// <param name="Crc"></param>
        /// <param name="CompressedSize"></param>
        /// <param name="UncompressedSize"></param>
        /// <returns></returns>
        private ZipFileEntry readZipFileEntryAndWrite(FileStream zipFile, int Crc, int CompressedSize, int UncompressedSize)
        {
            ZipFileEntry zipEntry = null;
            BinaryReader zipFileReader = null;
            zipFileReader = new BinaryReader(zipFile);
            int firstByte = zipFileReader.ReadInt32();
            if (firstByte == 0x4034B50)
            {
                zipEntry = new ZipFileEntry();
                initZipLocalHeader(zipEntry, zipFileReader);
                initZipFileName(zipEntry, zipEntry.Header.FileNameLength, zipFileReader);
                zipEntry.Header.Crc = Crc;
                zipEntry.Header.CompressedSize = CompressedSize;
                UInt32 newSize = Convert.ToUInt32(UncompressedSize);
                zipEntry.Header.UncompressedSize = (UInt32)newSize;
                zipEntry.CompressRatio = (1F - (float)zipEntry.Header.CompressedSize / zipEntry.Header.UncompressedSize) * 100;

                //skip the extra fields content.  as we won't use it here
                if (zipEntry.Header.CompressedSize > 0)
                    initZipData(zipEntry, zipFileReader);

                return zipEntry;
            }
            else
                return null;
        }

        /// <summary>
        /// This method will copy the content of the file that is contained in the archive (data only not header information)
        /// </summary>
        /// <param name="zipEntry">ref to the entry</param>
        /// <param name="zipFileReader">a binaryreader object, the caller owns the object and needs to close it.</param>
        private void initZipDataAndWrite(ZipFileEntry zipEntry, BinaryReader zipFileReader, BinaryWriter zipWriter, int compressSize)
        {
            try
            {
                int iReadSize = 0;
                // Copies in 1 MiB pieces: 2,500,000 bytes go as 1,048,576 + 1,048,576 + 402,848. A
                // size of 0 writes nothing.
                int iFragmentSize = 1048576; //1024*1024=1M
                if (iFragmentSize > compressSize)
                    iFragmentSize = compressSize;
                while (iReadSize < compressSize)
                {
                    byte[] arrFragment = new byte[iFragmentSize];
                    arrFragment = zipFileReader.ReadBytes(iFragmentSize);
                    zipWriter.Write(arrFragment);
                    iReadSize = iReadSize + iFragmentSize;
                    if (iReadSize + iFragmentSize > compressSize)
                        iFragmentSize = compressSize - iReadSize;
                }
            }
            catch (System.OutOfMemoryException)
            {
                zipEntry.FileTooLarge = true;
                zipFileReader.BaseStream.Position += zipEntry.Header.CompressedSize;
            }
        }


        /// <summary>
        /// Upon calling the read() method, filenames will be loaded into the ZipFileEntry object.
        /// This method will do the actual reading of the filename that is stored in the archive.
        /// </summary>
        /// <param name="zipEntry">ref to the entry</param>
        /// <param name="fileLength">length of the file in the archive</param>
        /// <param name="zipFileReader">binaryReader object, caller needs to close binary reader.</param>
        private void initZipFileNameAndWrite(ZipFileEntry zipEntry, int fileLength, BinaryReader zipFileReader, BinaryWriter zipWriter)
        {
            // The raw bytes are written rather than re-encoded, so the written length always
            // equals FileNameLength.
            byte[] fileName = new byte[zipEntry.Header.FileNameLength];
            fileName = zipFileReader.ReadBytes(zipEntry.Header.FileNameLength);
            zipEntry.FileName = Encoding.UTF8.GetString(fileName);
            zipWriter.Write(fileName);
        }


        /// <summary>
        /// This method will do the actual reading of the local header in the zip archive.  The local
        /// header is the file information wrapped around the compressed file.
        /// </summary>
        /// <param name="zipEntry">ref to the entry</param>
        /// <param name="zipFileReader">binaryReader object, caller needs to close binary reader.</param>
        private void initZipLocalHeaderAndWrite(ZipFileEntry zipEntry, BinaryReader zipFileReader, BinaryWriter zipWriter, out int compressSize, out int filenamelength)
        {
            //store all the data that we just read into our 'localheader' structure.
            ZipLocalHeader info = new ZipLocalHeader();

            info.Signature = 0x04034b50;

            info.Version = zipFileReader.ReadInt16();
            info.GenPurposeFlag = zipFileReader.ReadInt16();
            info.CompressionMethod = zipFileReader.ReadInt16();
            info.LastModFileTime = zipFileReader.ReadInt16();
            info.LastModFileDate = zipFileReader.ReadInt16();
            info.Crc = zipFileReader.ReadInt32();
            info.CompressedSize = zipFileReader.ReadInt32();
            info.UncompressedSize = zipFileReader.ReadUInt32();
            info.FileNameLength = zipFileReader.ReadInt16();
            info.ExtraFieldLength = zipFileReader.ReadInt16();

            zipEntry.Header = info;
            //out
            compressSize = info.CompressedSize;
            filenamelength = info.FileNameLength;


            // Writes the same 30-byte header that was read, the signature included.
            zipWriter.Write(info.Signature);
            zipWriter.Write(info.Version);
            zipWriter.Write(info.GenPurposeFlag);
            zipWriter.Write(info.CompressionMethod);
            zipWriter.Write(info.LastModFileTime);
            zipWriter.Write(info.LastModFileDate);
            zipWriter.Write(info.Crc);
            zipWriter.Write(info.CompressedSize);
            zipWriter.Write(info.UncompressedSize);
            zipWriter.Write(info.FileNameLength);
            zipWriter.Write(info.ExtraFieldLength);
        }




        #endregion

        /// <summary>
        /// 读取压缩包并重写入文件
        /// </summary>
        /// <param name="destFileName"></param>
        public void ReadAndWrite(string destFileName)
        {
            FileStream zipFile = null;
            BinaryWriter zipWriter = null;
            BinaryReader zipFileReader = null;
            long filePosition = 0;
            ArrayList centralHeader = null;
            ZipFileEntry zipEntry = null;
            try
            {

                //首读
                zipFile = new FileStream(FileName, FileMode.Open);
                // FileMode.Create overwrites an existing destination.
                zipWriter = new BinaryWriter(new FileStream(destFileName, FileMode.Create));
                centralHeader = new ArrayList();
                // Copying stops at the first non-local signature, normally the source's central
                // directory.
                while ((zipEntry = readLocalHeaderFilesAndWrite(zipFile, zipFileReader, zipWriter)) != null)
                {
                    zipEntry.CentralHeader = new ZipCentralHeader();
                    // Offset of this entry's local header in the output: 0 for the first; after a
                    // 30 + 8 + 1000 byte entry, 1038 for the second.
                    zipEntry.CentralHeader.OffSetLocalHeader = (int)filePosition;
                    centralHeader.Add(zipEntry);
                    // After the loop this is where the central directory starts.
                    filePosition = zipWriter.BaseStream.Position;
                }
                //重写
                foreach (ZipFileEntry entry in centralHeader)
                    readAndWriteCentralHeader(zipWriter, entry);
                // end of central directory: entries, its size and offset
                int centralSize = (int)(zipWriter.BaseStream.Position - filePosition);
                // 22-byte end-of-central-directory record. The Int32 zero covers both disk
                // numbers, the last Int16 is the comment length, and counts above 65535 lose their
                // high bits in the 16-bit fields.
                zipWriter.Write(0x06054B50);
                zipWriter.Write((Int32)0);
                zipWriter.Write((Int16)centralHeader.Count);
                zipWriter.Write((Int16)centralHeader.Count);
                zipWriter.Write(centralSize);
                zipWriter.Write((Int32)filePosition);
                zipWriter.Write((Int16)0);
            }
            catch (Exception e)
            {
                m_objLogFile.Error("ReadAndWrite()", e);
                // Logged and rethrown; the finally still closes both files, and the output may be
                // left incomplete.
                throw;
            }
            finally
            {
                if (zipWriter != null)
                    zipWriter.Close();
                if (zipFile != null)
                    zipFile.Close();
            }

        }
    }
}
