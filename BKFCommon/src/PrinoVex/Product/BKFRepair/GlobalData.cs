namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Flags and counters shared by the reader, the zip reader and the main window.
    /// </summary>
    public static class GlobalData
    {
        #region Reader
        /// <summary>
        /// Set for each block by TapeBlockData.validStreamMarker. When true, the first stream is
        /// read at OffsetToFirstEvent without alignment padding.
        /// </summary>
        public static bool Corrupted;
        public static bool IndexFlag;
        public static bool StopProcessing;
        public static ulong total_Length;
        public static bool DataFlag;
        #endregion

        #region Extraction
        /// <summary>
        /// 0 makes the next STAN stream create or truncate the target file, and 1 makes it append.
        /// It goes back to 0 when a file's stream walk ends.
        /// </summary>
        public static int m_FileFirstEntry;
        public static bool LowDiskSpace;
        public static bool ExtractFlag;
        public static bool ExtractOriginal;
        public static string LongPath;
        public static int FileCount;
        public static int TotalFileCount;
        // sizes of the LZS frame of the last compressed STAN stream written
        public static long CompressedBytes;
        public static long UnCompressedBytes;
        #endregion

        #region Main window
        public static bool SearchFlag;
        public static bool CloseFlag;
        #endregion
    }
}
