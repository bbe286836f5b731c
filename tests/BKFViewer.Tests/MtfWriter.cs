/*
 * Builds small backup images in memory for the reader tests. Each public method appends descriptor
 * blocks (DBLKs) that start on 1024-byte boundaries. After each block come its streams and an SPAD
 * stream that pads to the next boundary. Block gathers a DBLK's fixed fields and variable-length
 * strings, and Write lays them out as header, fields, strings and streams. Unicode is read when a
 * block is created, so changing it between calls switches the string encoding of later blocks
 * only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BKFViewer.Tests
{
    /// <summary>
    /// Writes small .bkf samples after ../shared/MTF.md: DBLKs on 1024-byte boundaries, streams after them.
    /// </summary>
    public class MtfWriter
    {
        const int FLB = 1024;
        readonly MemoryStream file = new MemoryStream();
        public bool Unicode;

        public static readonly DateTime Modified = new DateTime(2026, 12, 10, 13, 45, 30);

        class Block
        {
            public readonly byte[] Fixed;
            public readonly List<byte> Strings = new List<byte>();
            public readonly bool Unicode;
            public Block(int size, bool unicode) { Fixed = new byte[size]; Unicode = unicode; }
            public void U16(int off, int v) { BitConverter.GetBytes((ushort)v).CopyTo(Fixed, off); }
            public void U32(int off, uint v) { BitConverter.GetBytes(v).CopyTo(Fixed, off); }
            public void Date(int off, DateTime d)
            {
                // Packs the time into 40 bits: 6 bits for seconds, 6 for minutes, 5 for hours, 5
                // for days, 4 for the month and the top 14 for the year. For example, minute 45
                // and second 30 fill the low 12 bits with 45<<6|30 = 2910. The five bytes go most
                // significant first, unlike the little-endian U16 and U32 fields.
                ulong v = ((ulong)d.Year << 26) | ((ulong)d.Month << 22) | ((ulong)d.Day << 17) | ((ulong)d.Hour << 12) | ((ulong)d.Minute << 6) | (ulong)d.Second;
                for (int i = 0; i < 5; i++) Fixed[off + i] = (byte)(v >> (8 * (4 - i)));
            }
            public void Str(int off, string s)
            {
                byte[] b = Unicode ? Encoding.Unicode.GetBytes(s) : Encoding.ASCII.GetBytes(s);
                U16(off, b.Length);
                // A string field is a length plus an offset from the start of the block. Strings
                // follow the fixed part in call order, so in a 98-byte set block a 5-byte name
                // gets offset 98 and the next string gets offset 103.
                U16(off + 2, Fixed.Length + Strings.Count);
                Strings.AddRange(b);
            }
        }

        public void Tape(string mediaName)
        {
            Block b = new Block(94, false);
            b.Str(68, mediaName);
            b.U16(84, FLB);
            b.Date(88, Modified);
            Write("TAPE", b, 0);
        }

        public void Filemark()
        {
            long start = file.Position;
            Header("SFMB", 0, 0, false);
            // A filemark fills exactly one block: 52 header bytes, a count of (1024 - 60) / 4 =
            // 241, and 968 zero bytes. That is 52 + 4 + 968 = 1024 bytes, so the next block stays
            // aligned.
            Put(BitConverter.GetBytes((uint)((FLB - 60) / 4)));
            Put(new byte[FLB - 56]);
        }

        public void Set(int number, string name, string user)
        {
            Block b = NewBlock(98);
            b.U16(62, number);
            b.Str(64, name);
            b.Str(76, user);
            Write("SSET", b, 0);
        }

        public void Volume(string device)
        {
            Block b = NewBlock(73);
            b.Str(56, device);
            Write("VOLB", b, 0);
        }

        /// <summary>A folder: path components separated by '\', kept in the name or in a PNAM stream (empty if path is null).</summary>
        public void Folder(string path, bool inStream = false)
        {
            Block b = NewBlock(84);
            // Separators become NUL and a final NUL ends the name, so Docs\Sub becomes Docs, NUL,
            // Sub, NUL; a null path gives an empty name.
            string name = path == null ? "" : path.Replace('\\', '\0') + "\0";
            if (inStream)
            {
                b.U32(52, 0x20000);
                Write("DIRB", b, 0, Stream("PNAM", Encode(name), 0));
            }
            else
            {
                b.Str(80, name);
                Write("DIRB", b, 0);
            }
        }

        /// <summary>A file: its name in the block or an FNAM stream, its data in STAN, optionally LZS-compressed.</summary>
        public void File(string name, byte[] data, bool nameInStream = false, bool compress = false)
        {
            Block b = NewBlock(88);
            // Writes four dates at offsets 56, 61, 66 and 71, each one day older than the one
            // before. The tests expect them back as last modified, creation, backup and last
            // access date.
            for (int i = 0; i < 4; i++) b.Date(56 + 5 * i, Modified.AddDays(-i));
            List<byte[]> streams = new List<byte[]>();
            if (nameInStream)
            {
                b.U32(52, 0x20000);
                streams.Add(Stream("FNAM", Encode(name), 0));
            }
            else
                b.Str(84, name);
            if (compress)
            {
                byte[] lzs = Lzs.Compress(data);
                MemoryStream frame = new MemoryStream();
                BinaryWriter w = new BinaryWriter(frame);
                // The compressed stream's data is a 24-byte frame holding the compressed length
                // twice and the original length once, followed by the LZS bytes.
                w.Write((ushort)0x4846); w.Write((ushort)0); w.Write((ulong)lzs.Length);
                w.Write((uint)data.Length); w.Write((uint)lzs.Length); w.Write((byte)0); w.Write((byte)0); w.Write((ushort)0);
                w.Write(lzs);
                streams.Add(Stream("STAN", frame.ToArray(), 0x10));
            }
            else
                streams.Add(Stream("STAN", data, 0));
            // The size field carries the original length even for compressed data, which is why
            // c.txt reports 75.
            Write("FILE", b, (ulong)data.Length, streams.ToArray());
        }

        public void EndSet(int number)
        {
            Write("ESPB", NewBlock(52), 0);
            Filemark();
            Block b = NewBlock(85);
            b.U16(78, number);
            Write("ESET", b, 0);
            Filemark();
        }

        /// <summary>A DBLK of the given type with no fields of its own.</summary>
        public void Bare(string type) { Write(type, NewBlock(52), 0); }

        public byte[] ToArray() { return file.ToArray(); }

        public string Save(string path) { System.IO.File.WriteAllBytes(path, ToArray()); return path; }

        Block NewBlock(int size) { return new Block(size, Unicode); }

        byte[] Encode(string s) { return Unicode ? Encoding.Unicode.GetBytes(s) : Encoding.ASCII.GetBytes(s); }

        void Put(byte[] b) { file.Write(b, 0, b.Length); }

        void Header(string type, int firstEvent, ulong size, bool unicode)
        {
            byte[] h = new byte[52];
            Encoding.ASCII.GetBytes(type).CopyTo(h, 0);
            BitConverter.GetBytes((ushort)firstEvent).CopyTo(h, 8);
            h[10] = 14;
            BitConverter.GetBytes(size).CopyTo(h, 12);
            BitConverter.GetBytes((ulong)(file.Position / FLB)).CopyTo(h, 20);
            h[48] = (byte)(unicode ? 2 : 1);
            ushort sum = 0;
            // The checksum is the XOR of the 25 little-endian 16-bit words before it, so XOR-ing
            // all 26 words of the header gives zero.
            for (int i = 0; i < 50; i += 2) sum ^= BitConverter.ToUInt16(h, i);
            BitConverter.GetBytes(sum).CopyTo(h, 50);
            Put(h);
        }

        static byte[] Stream(string id, byte[] data, ushort mediaAttributes)
        {
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            w.Write(Encoding.ASCII.GetBytes(id)); w.Write((ushort)0); w.Write(mediaAttributes);
            w.Write((ulong)data.Length); w.Write(0); w.Write((ushort)0);
            w.Write(data);
            // Pads the stream to a multiple of 4. For example, 9 data bytes give 22 + 9 = 31 and
            // need one pad byte, while an aligned length needs none thanks to the outer % 4.
            w.Write(new byte[(4 - (22 + data.Length) % 4) % 4]);
            return s.ToArray();
        }

        void Write(string type, Block b, ulong size, params byte[][] streams)
        {
            int fixedLength = b.Fixed.Length + b.Strings.Count;
            int firstEvent = (fixedLength + 3) / 4 * 4;
            Header(type, firstEvent, size, b.Unicode);
            Put(b.Fixed.Skip(52).ToArray());
            Put(b.Strings.ToArray());
            Put(new byte[firstEvent - fixedLength]);
            foreach (byte[] s in streams) Put(s);
            // Sizes the SPAD data so that its 22-byte header plus the data end on the next
            // 1024-byte boundary. For example, at position 1100 it takes 1024 - 1122 % 1024 = 926
            // bytes and ends at 2048. On an exact boundary it fills a whole block. Everything
            // before is 4-aligned, so Stream adds no further padding.
            int pad = (int)((FLB - (file.Position + 22) % FLB) % FLB);
            Put(Stream("SPAD", new byte[pad], 0));
        }

        /// <summary>
        /// The sample of the tests: two sets (ANSI, then Unicode), a volume each, nested folders,
        /// names in the blocks and in PNAM/FNAM streams, one LZS-compressed file.
        /// </summary>
        public static MtfWriter Sample()
        {
            MtfWriter w = new MtfWriter();
            w.Tape("Media created 12/10/2026 at 13:45");
            w.Filemark();
            w.Set(1, "Daily", "alice");
            w.Volume("C:");
            w.Folder("Docs");
            w.File("a.txt", Encoding.ASCII.GetBytes("hello bkf"));
            w.File("b.bin", Data(3000));
            w.Folder("Docs\\Sub");
            w.File("c.txt", Encoding.ASCII.GetBytes(Text), compress: true);
            w.EndSet(1);
            w.Unicode = true;
            w.Set(2, "Weekly", "bob");
            w.Volume("D:");
            w.Folder("Pics", inStream: true);
            w.File("\u00fcn\u00ef.txt", Encoding.UTF8.GetBytes("unicode"), nameInStream: true);
            w.EndSet(2);
            return w;
        }

        public const string Text = "to be or not to be, to be or not to be: that is the question, the question.";

        public static byte[] Data(int size)
        {
            byte[] data = new byte[size];
            for (int i = 0; i < size; i++) data[i] = (byte)(i * 7 + i / 256);
            return data;
        }
    }

    /// <summary>Stac LZS encoder for the samples: literals and greedy matches in a 2047-byte window.</summary>
    public static class Lzs
    {
        public static byte[] Compress(byte[] data)
        {
            List<byte> output = new List<byte>();
            int acc = 0, bits = 0;
            // Shifts the low count bits of value into acc, most significant bit first, and emits a
            // byte after every eighth bit.
            Action<int, int> put = (value, count) =>
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    acc = (acc << 1) | ((value >> i) & 1);
                    if (++bits == 8) { output.Add((byte)acc); acc = 0; bits = 0; }
                }
            };
            for (int i = 0; i < data.Length;)
            {
                int bestLength = 0, bestOffset = 0;
                // Tries every offset back to 2047, the most an 11-bit field holds. A match may run
                // past i and overlap itself, as a run of one repeated byte does at offset 1.
                for (int offset = 1; offset <= Math.Min(i, 2047); offset++)
                {
                    int length = 0;
                    while (i + length < data.Length && data[i + length] == data[i - offset + length]) length++;
                    // Only a strictly longer match replaces the best, so among equal lengths the
                    // nearest offset wins.
                    if (length > bestLength) { bestLength = length; bestOffset = offset; }
                }
                if (bestLength < 2) { put(0, 1); put(data[i++], 8); continue; }
                if (bestOffset < 128) { put(3, 2); put(bestOffset, 7); } else { put(2, 2); put(bestOffset, 11); }
                // Lengths 2–4 take two bits (00–10) and lengths 5–7 take four (1100–1110). Longer
                // lengths write 1111 and then 4-bit groups of the rest, with 1111 for each full
                // 15; length 23 gives 1111, 1111, 0000.
                if (bestLength <= 4) put(bestLength - 2, 2);
                else if (bestLength <= 7) put(12 + bestLength - 5, 4);
                else
                {
                    put(15, 4);
                    int rest = bestLength - 8;
                    for (; rest >= 15; rest -= 15) put(15, 4);
                    put(rest, 4);
                }
                i += bestLength;
            }
            // Writes the end marker: prefix 11 with a 7-bit offset of 0, which no match produces
            // because offsets start at 1. Zero bits then fill the last byte.
            put(0x180, 9);
            if (bits > 0) put(0, 8 - bits);
            return output.ToArray();
        }
    }
}
