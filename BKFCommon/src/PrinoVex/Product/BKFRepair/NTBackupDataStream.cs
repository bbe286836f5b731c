using System;
using System.IO;
using System.Text;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// The 22-byte header of a stream that follows a DBLK.
    /// </summary>
    public class NTBackupStreamHeader
    {
        /// <summary>
        /// Bit tested in MediaFormatAttributes to choose between the frame walk and a plain copy.
        /// </summary>
        public const UInt16 STREAM_COMPRESSED = 0x0010;

        public string StreamID = "";
        public UInt16 MediaFormatAttributes;
        public UInt64 StreamLength;
    }

    /// <summary>
    /// A stream of a DBLK: its header and, for the name streams (PNAM, FNAM) that the readers use, its data.
    /// </summary>
    public class NTBackupDataStream
    {
        public NTBackupStreamHeader Header;
        public byte[] Data;

        #region Constructor
        protected NTBackupDataStream()
        {
        }

        public NTBackupDataStream(NTBackupStream Reader)
        {
            long length = ReadHeader(Reader);
            // Only the name streams are kept in memory. Other streams are seeked over, so large
            // file data is never loaded here.
            if (Header.StreamID == "PNAM" || Header.StreamID == "FNAM")
                Data = Reader.ReadBytes((int)length);
            else
                Reader.BaseStream.Seek(length, SeekOrigin.Current);
            SkipPadding(Reader);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Reads the stream header; returns the length of the data, cut to what the file holds.
        /// </summary>
        protected long ReadHeader(NTBackupStream Reader)
        {
            Header = new NTBackupStreamHeader();
            // A short read at end of file leaves StreamID as "". That empty ID ends every stream
            // loop, which tests for "".
            byte[] header = Reader.ReadBytes(22);
            if (header.Length < 22)
                return 0;
            Header.StreamID = Encoding.ASCII.GetString(header, 0, 4);
            Header.MediaFormatAttributes = BitConverter.ToUInt16(header, 6);
            Header.StreamLength = BitConverter.ToUInt64(header, 8);
            // The length is clamped to what the file still holds, so a damaged StreamLength can't
            // seek or read past the end. For example, a length of 10000 with 4000 bytes left
            // returns 4000.
            ulong remaining = (ulong)(Reader.BaseStream.Length - Reader.BaseStream.Position);
            return (long)Math.Min(Header.StreamLength, remaining);
        }

        // Streams start on 4-byte boundaries.
        protected void SkipPadding(NTBackupStream Reader)
        {
            // For example, position 1030 skips (4 - 2) % 4 = 2 bytes, and position 1032 skips 0.
            Reader.BaseStream.Seek((4 - Reader.BaseStream.Position % 4) % 4, SeekOrigin.Current);
        }
        #endregion
    }

    /// <summary>
    /// A stream of a FILE block read for extraction: STAN data is written to TargetPath\FileName.
    /// A compressed stream is written as its LZS payload, its sizes kept in GlobalData.
    /// </summary>
    public class NTBackupFileDataStream : NTBackupDataStream
    {
        public NTBackupFileDataStream(NTBackupStream Reader, string TargetPath, string FileName)
        {
            long length = ReadHeader(Reader);
            if (Header.StreamID == "STAN")
            {
                // The first STAN stream of a file truncates the target and later ones append, so
                // data split over several streams is written in order.
                FileMode mode = GlobalData.m_FileFirstEntry == 0 ? FileMode.Create : FileMode.Append;
                GlobalData.m_FileFirstEntry = 1;
                using (FileStream target = new FileStream(TargetPath + "\\" + FileName, mode, FileAccess.Write))
                {
                    if ((Header.MediaFormatAttributes & NTBackupStreamHeader.STREAM_COMPRESSED) != 0)
                        WriteCompressed(Reader, target, length);
                    else
                        Copy(Reader, target, length);
                }
            }
            else
                Reader.BaseStream.Seek(length, SeekOrigin.Current);
            SkipPadding(Reader);
        }

        // Frames of a compressed stream: a 24-byte header ("FH", sizes) then the LZS bytes.
        private void WriteCompressed(NTBackupStream Reader, FileStream target, long length)
        {
            long compressed = 0, uncompressed = 0;
            // A frame needs its whole 24-byte header. Any shorter remainder is skipped after the
            // loop.
            while (length >= 24)
            {
                UInt16 headerID = Reader.ReadUInt16();
                // Frame header layout: ID in 2 bytes, 10 skipped, uncompressed size at 12,
                // compressed size at 16, then 4 more skipped, for 24 bytes in all.
                Reader.BaseStream.Seek(10, SeekOrigin.Current);
                UInt32 uncompressedSize = Reader.ReadUInt32();
                UInt32 compressedSize = Reader.ReadUInt32();
                Reader.BaseStream.Seek(4, SeekOrigin.Current);
                length -= 24;
                // A frame without the marker ends the walk. The rest of the stream is seeked over
                // and not written.
                if (headerID != 0x4846)
                    break;
                // Clamped so a damaged frame size can't copy bytes past the end of the stream.
                long size = Math.Min(compressedSize, length);
                Copy(Reader, target, size);
                length -= size;
                compressed += size;
                uncompressed += uncompressedSize;
            }
            // Skips whatever is left after the frames, so SkipPadding starts from the stream's
            // end.
            Reader.BaseStream.Seek(length, SeekOrigin.Current);
            // Each compressed stream overwrites these totals, so only the last one's totals
            // remain.
            GlobalData.CompressedBytes = compressed;
            GlobalData.UnCompressedBytes = uncompressed;
        }

        private static void Copy(NTBackupStream Reader, FileStream target, long length)
        {
            while (length > 0)
            {
                // Reads at most 1 MiB per pass. An empty read at end of file stops the loop
                // instead of spinning.
                byte[] data = Reader.ReadBytes((int)Math.Min(length, 1048576));
                if (data.Length == 0)
                    break;
                target.Write(data, 0, data.Length);
                length -= data.Length;
            }
        }
    }

    /// <summary>
    /// A stream of a VOLB block.
    /// </summary>
    public class NTBackupVolumeDataStream : NTBackupDataStream
    {
        public NTBackupVolumeDataStream(NTBackupStream Reader)
            : base(Reader)
        {
        }
    }
}
