/*
 * Serves bits from byte arrays one at a time, most significant bit first, or packs several into a
 * number. init expands each byte into eight queued 0 or 1 values. When the queue is empty, getBit
 * raises eventNextWindow and refills the queue through init. It throws if no handler is attached
 * or if the handler supplies no bytes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace StacLZS211
{
    class BitReader
    {
        /// <summary>
        /// handle this to supply more bits
        /// </summary>
        /// <param name="windowData">the byte data read</param>
        internal delegate void GetNextWindow(out byte[] windowData);
        /// <summary>
        /// Raised only from getBit, and only when the queue is empty. The handler must return
        /// non-empty data, or getBit throws.
        /// </summary>
        internal event GetNextWindow eventNextWindow;
        Queue<byte> bits = null;
        //for reading/manipulating compressed data
        int byteCounter;
        int bitCounter;
        byte[] compressedBytes;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void init(byte[] data)
        {
            if (bits != null)
            {
                bits.Clear();
                bits = null;
            }
            // Each bit is stored as its own byte, so the capacity is eight per input byte.
            bits = new Queue<byte>(data.Length * 8);

            foreach (Byte b in data)
                for (int i = 0; i < 8; i++)
                    bits.Enqueue((byte)((b >> (7 - i)) & 1));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte getBit()
        {
            byte b = 0xFF;
            if (bits.Count > 0)
                b = bits.Dequeue();
            else if (eventNextWindow != null)
            {
                byte[] data = null;
                eventNextWindow(out data);
                if (data != null && data.Length > 0)
                {
                    // The old queue is already empty here, so replacing it loses no bits.
                    init(data);
                    b = bits.Dequeue();
                }
                else
                    throw new Exception("Cannot read further. Sliding Window bytes over and Data fetched is empty");
            }
            else
                throw new Exception("Cannot read further. Sliding Window bytes over");
            return b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal short GetBits(int num)
        {
            short res = 0;
            for (int i = 0; i < num; i++)
            {
                // The first bit read lands highest, so num=3 reading 1,0,1 gives 5. With num=0
                // nothing is read and the result is 0.
                short b = (short)(getBit() << (num - 1 - i));
                res |= b;
            }
            return res;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte GetByte()
        {
            byte res = (byte)GetBits(8);
            return res;
        }


        #region new
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BitReader()
        {
            bits = null;

            byteCounter = 0;
            bitCounter = 7;//start with the most significant bit//by default
            compressedBytes = null;
        }
        #endregion
    }
}
