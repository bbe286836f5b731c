/*
 * Decompresses LZS data into an array of a caller-given size. The input is wrapped in a
 * BinaryReader, and a BitReader is fed 2048-byte windows: the first directly, later ones through
 * the eventNextWindow callback. Each token is either a literal byte or a back-reference that
 * copies earlier output from a RingList holding the last 2048 bytes written. Every output byte,
 * literal or copied, is appended to that history, so later references see it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace StacLZS211
{
    /// <summary>
    /// LZS implementation in C#
    /// </summary>
    public class LZS
    {
        #region constructor
        /// <summary>
        /// Class constuctor.
        /// </summary>
        public LZS()
        {
            // The 2048 value is both the window read size and the history length. An 11-bit offset
            // reaches at most 2047, which fits within this history.
            SLIDING_WINDOW_SIZE = 2048;
            binReader = null;
        }
        #endregion constructor
        /// <summary>
        /// LZS Compression constants
        /// </summary>
        int SLIDING_WINDOW_SIZE;
        /// <summary>
        /// Shared between LZSDecompress and the window callback, and replaced on every call.
        /// </summary>
        BinaryReader binReader;

        // Callback function
        private void bitsReader_eventNextWindow(out byte[] windowData)
        {
            // Near the end of the input ReadBytes returns fewer bytes, and none at all at the end.
            windowData = binReader.ReadBytes(SLIDING_WINDOW_SIZE);
        }

        /// <summary>
        /// Decompresses a LZS compressed data.
        /// </summary>
        /// <param name="compressedBytes">Bytes to be decompressed.</param>
        /// <param name="decompressedSize">Size of the decompressed data.</param>
        /// <returns>Array of decompressed data.</returns>
        public byte[] LZSDecompress(byte[] compressedBytes, int decompressedSize)
        {
            byte[] arrDecompressed = null;
            byte nByte;
            short nOffset, nLen;
            int nRep;
            int nCurrentPosition = 0;   // Current position of decompressed data.
            try
            {
                // History ring buffer.
                RingList hist = new RingList(SLIDING_WINDOW_SIZE);
                binReader = new BinaryReader(new MemoryStream(compressedBytes));
                // Array for decompressed bytes.
                arrDecompressed = new byte[decompressedSize];
                // Bits reader object.
                BitReader bitsReader = new BitReader();
                bitsReader.eventNextWindow += new BitReader.GetNextWindow(bitsReader_eventNextWindow);
                bitsReader.init(binReader.ReadBytes(SLIDING_WINDOW_SIZE));

                while (nCurrentPosition < decompressedSize)
                {
                    // A 0 flag bit means a literal byte follows. A 1 means a back-reference
                    // follows.
                    nByte = bitsReader.getBit();
                    if (nByte == 0)
                    {
                        nByte = bitsReader.GetByte();
                        arrDecompressed[nCurrentPosition++] = nByte;
                        hist.Append(nByte);
                    }
                    else
                    {
                        nByte = bitsReader.getBit();

                        // Offset Decoding
                        if (nByte == 1)
                        {
                            nOffset = bitsReader.GetBits(7);
                            if (nOffset == 0) // End marker, hence stop.
                                break;
                        }
                        else
                            nOffset = bitsReader.GetBits(11);

                        // Length decoding, can be 2 bits, 4 bits or longer.
                        nLen = bitsReader.GetBits(2);
                        // Length codes 00, 01 and 10 give 2, 3 and 4. Code 11 followed by two more
                        // bits, giving 1100 to 1110, yields 5, 6 and 7.
                        if (nLen < 3)
                            nRep = nLen + 2;
                        else
                        {
                            // Length coded in 4 bits.
                            nLen <<= 2;
                            nLen += bitsReader.GetBits(2);
                            if (nLen < 15)
                                nRep = (nLen & 3) + 5;
                            else
                            {
                                // Length coded in further 4-bit groups.
                                int nCounter = 0;
                                // For 1111, 4-bit groups follow. Each group equal to 15 adds 15,
                                // and the last group adds its value plus 8. For example, groups 15
                                // then 3 give 15 + 8 + 3 = 26.
                                nLen = bitsReader.GetBits(4);
                                while (nLen == 15)
                                {
                                    nLen = bitsReader.GetBits(4);
                                    ++nCounter;
                                }
                                nRep = 15 * nCounter + 8 + nLen;
                            }
                        }
                        // Repeat the character.
                        for (int nCount = 0; nCount < nRep; nCount++)
                        {
                            // An offset counts back from the newest byte, with 1 being the last
                            // byte written. Each copied byte is appended, so an offset shorter
                            // than the length repeats a pattern: offset 1 with length 4 repeats
                            // the last byte four times.
                            nByte = hist.GetElementAt(nOffset);
                            arrDecompressed[nCurrentPosition++] = nByte;
                            hist.Append(nByte);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return arrDecompressed;
        }
    }

    /// <summary>
    /// A byte history capped at the length given to the constructor, with the oldest byte dropped
    /// once the cap is reached.
    /// </summary>
    class RingList
    {
        Queue<Byte> data = null;
        private bool isFull;
        int MAX = -1;
        internal RingList(int length)
        {
            data = new Queue<byte>();
            isFull = false;
            MAX = length;
        }
        internal void Append(byte b)
        {
            // Once full, the oldest byte is removed before each append, so Count stays at MAX.
            if (isFull)
                data.Dequeue();
            data.Enqueue(b);
            if (data.Count == MAX)
                isFull = true;
        }

        internal byte GetElementAt(int index)
        {
            byte item = 0;
            // Index 1 maps to the newest element at Count - 1. ElementAt on a Queue enumerates
            // from the oldest byte, so each lookup is linear in the history length.
            if (index <= data.Count)
                item = data.ElementAt(data.Count - index);
            else
                throw new Exception("Index out of Bound Ringlist");
            return item;
        }
    }
}
