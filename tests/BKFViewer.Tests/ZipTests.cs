/*
 * Builds small ZIP archives byte by byte and checks how the ZipFile class reads them whole, reads
 * them by range, copies them, and recovers entries from a damaged one. MakeZip writes each entry's
 * local header and data, then the central directory and the end record, using the ZIP format's
 * record signatures. Open attaches the progress callbacks, and FileCount appends each reported
 * count to counts. The constructor gives each test its own temp folder and resets two static
 * flags, and Dispose deletes that folder. A normal read keys entries as "Temp\\" plus the name
 * with backslashes, while the damaged archive's entries are looked up by their plain stored names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using PrinoVex.Product.BKFRepair;
using Xunit;

namespace BKFViewer.Tests
{
    /// <summary>PrinoVex.Zip.ZipFile on archives made here, inflating through the PrinoVexZipLib stand-in.</summary>
    public class ZipTests : IDisposable
    {
        /// <summary>
        /// A GUID gives each test instance its own folder, and Dispose deletes the whole folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ziptests-" + Guid.NewGuid().ToString("N"));
        readonly List<int> counts = new List<int>();

        /// <summary>
        /// Text that repeats compresses well, so this entry's deflated data is much smaller than
        /// the original.
        /// </summary>
        static readonly byte[] Text = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("deflate me, ", 200)));
        static readonly byte[] Stored = Encoding.ASCII.GetBytes("kept as it is");

        public ZipTests()
        {
            Directory.CreateDirectory(dir);
            // These flags are static and shared, so they are reset before each test.
            GlobalData.DataFlag = false;
            GlobalData.LowDiskSpace = false;
        }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// An archive of a folder, two deflated files and a stored one; if damaged, the folder's local header and directory offset are broken;
        /// with extras, each local header has an extra field and each directory entry a comment.
        /// </summary>
        string MakeZip(bool damaged = false, bool extras = false)
        {
            MemoryStream zip = new MemoryStream();
            BinaryWriter w = new BinaryWriter(zip);
            List<byte[]> central = new List<byte[]>();
            foreach (Tuple<string, byte[], bool> e in new[]
            {
                Tuple.Create("docs/", new byte[0], false), Tuple.Create("readme.txt", Text, true),
                Tuple.Create("docs/data.bin", MtfWriter.Data(5000), true), Tuple.Create("docs/stored.txt", Stored, false),
            })
            {
                byte[] data = e.Item2;
                if (e.Item3)
                {
                    MemoryStream packed = new MemoryStream();
                    // leaveOpen keeps packed usable after the DeflateStream is disposed, and
                    // disposing it flushes the last compressed block; the output is raw deflate,
                    // the data ZIP method 8 expects.
                    using (DeflateStream d = new DeflateStream(packed, CompressionMode.Compress, true)) d.Write(data, 0, data.Length);
                    data = packed.ToArray();
                }
                byte[] name = Encoding.UTF8.GetBytes(e.Item1);
                bool broken = damaged && e.Item1 == "docs/";
                byte[] extra = extras ? new byte[] { 0xFE, 0xCA, 0, 0 } : new byte[0], comment = Encoding.ASCII.GetBytes(extras ? "note" : "");
                // Builds the fields that local and central headers share: version needed 20, flags
                // 0, method 8 or 0, the time/date field, a CRC field written as 0, compressed
                // size, original size, name length and extra length.
                Func<int, int, byte[]> fields = (nameLength, extraLength) =>
                {
                    MemoryStream m = new MemoryStream();
                    BinaryWriter f = new BinaryWriter(m);
                    f.Write((short)20); f.Write((short)0); f.Write((short)(e.Item3 ? 8 : 0)); f.Write(0x5D8A6000);
                    f.Write(0); f.Write(data.Length); f.Write(e.Item2.Length); f.Write((short)nameLength); f.Write((short)extraLength);
                    return m.ToArray();
                };
                MemoryStream c = new MemoryStream();
                BinaryWriter cw = new BinaryWriter(c);
                // The central entry adds the version made by, the comment length, four zero bytes
                // for the disk start and internal attributes, and zero external attributes.
                cw.Write(0x02014B50); cw.Write((short)20); cw.Write(fields(name.Length, 0)); cw.Write((short)comment.Length); cw.Write(new byte[4]); cw.Write(0);
                // The local header offset is the current stream position, except for the broken
                // folder entry, which points at offset 2.
                cw.Write(broken ? 2 : (int)zip.Position); cw.Write(name); cw.Write(comment);
                central.Add(c.ToArray());
                // For the broken entry, a name length of -1 is written as 0xFFFF, so that local
                // header cannot be parsed as written.
                w.Write(0x04034B50); w.Write(fields(broken ? -1 : name.Length, extra.Length)); w.Write(name); w.Write(extra); w.Write(data);
            }
            long start = zip.Position;
            foreach (byte[] c in central) w.Write(c);
            w.Write(0x06054B50); w.Write(0); w.Write((short)central.Count); w.Write((short)central.Count);
            // The position already includes the 12 bytes of the end record written so far
            // (signature, the int of disk numbers, two counts), so subtracting 12 leaves the
            // central directory's size; its start offset and a zero comment length follow.
            w.Write((int)(zip.Position - start - 12)); w.Write((int)start); w.Write((short)0);
            string path = Path.Combine(dir, damaged ? "damaged.zip" : "sample.zip");
            File.WriteAllBytes(path, zip.ToArray());
            return path;
        }

        // the callbacks as BKFRepair.EventRegisterForZip sets them
        PrinoVex.Zip.ZipFile Open(string path)
        {
            PrinoVex.Zip.ZipFile zip = new PrinoVex.Zip.ZipFile(path);
            zip.PercentDone = (p, done, total) => { };
            // Each count the reader reports is added to counts, so Last() is the final count.
            zip.FileCount = counts.Add;
            return zip;
        }

        [Fact]
        public void Read_ListsEveryEntry_AndGetFileContentsGivesEachOnesBytes()
        {
            PrinoVex.Zip.ZipFile zip = Open(MakeZip());
            zip.Read();
            // Keys keep archive order and include the folder entry.
            Assert.Equal(new[] { "Temp\\docs\\", "Temp\\readme.txt", "Temp\\docs\\data.bin", "Temp\\docs\\stored.txt" }, zip.FileEntries.Keys.Cast<string>());
            Assert.Equal(Text, zip.GetFileContents("Temp\\readme.txt", null));
            Assert.Equal(MtfWriter.Data(5000), zip.GetFileContents("Temp\\docs\\data.bin", dir));
            Assert.Equal(Stored, zip.GetFileContents("Temp\\docs\\stored.txt", null));
            Assert.False(zip.IsCorrupted);
            // The last count reported is 4, which includes the folder entry.
            Assert.Equal(4, counts.Last());

            // with no progress handlers attached, and with data that does not inflate
            PrinoVex.Zip.ZipFile bare = new PrinoVex.Zip.ZipFile(MakeZip());
            bare.Read();
            Assert.Equal(zip.FileEntries.Keys.Cast<string>(), bare.FileEntries.Keys.Cast<string>());
            ((PrinoVex.Zip.ZipFileEntry)bare.FileEntries["Temp\\readme.txt"]).FileData = new byte[] { 0xFF, 0xFF };
            // Replacing the stored data with bytes that do not inflate makes GetFileContents
            // return null instead of throwing.
            Assert.Null(bare.GetFileContents("Temp\\readme.txt", null));
        }

        [Fact]
        public void ReadPartialZipFile_ReadsTheEntriesInTheRange()
        {
            string path = MakeZip();
            PrinoVex.Zip.ZipFile zip = Open(path);
            // With bounds 0 and 10, only the first two entries are read.
            zip.ReadPartialZipFile(0, 10);
            Assert.Equal(new[] { "Temp\\docs\\", "Temp\\readme.txt" }, zip.FileEntries.Keys.Cast<string>());
            Assert.Equal(Text, zip.GetFileContents("Temp\\readme.txt", null));
        }

        [Fact]
        public void ReadAndWrite_WritesAnArchiveOfEveryEntry()
        {
            string copy = Path.Combine(dir, "copy.zip");
            // The copy is read back with System.IO.Compression, which gives the entry names with
            // forward slashes in their original order.
            Open(MakeZip(extras: true)).ReadAndWrite(copy);
            using (ZipArchive written = new ZipArchive(File.OpenRead(copy)))
            {
                Assert.Equal(new[] { "docs/", "readme.txt", "docs/data.bin", "docs/stored.txt" }, written.Entries.Select(e => e.FullName));
                MemoryStream data = new MemoryStream();
                using (Stream s = written.GetEntry("docs/data.bin").Open()) s.CopyTo(data);
                Assert.Equal(MtfWriter.Data(5000), data.ToArray());
            }
        }

        [Fact]
        public void Read_OnADamagedArchive_RecoversTheEntriesThroughTheCentralDirectory()
        {
            // The damaged archive carries extras too, so the reader must skip the extra fields and
            // comments while it recovers the entries.
            PrinoVex.Zip.ZipFile zip = Open(MakeZip(damaged: true, extras: true));
            zip.Read();
            // The broken folder header marks the archive as corrupted, yet every file's contents
            // are still recovered.
            Assert.True(zip.IsCorrupted);
            Assert.Equal(Text, zip.GetFileContents("readme.txt", null));
            Assert.Equal(MtfWriter.Data(5000), zip.GetFileContents("docs/data.bin", null));
            Assert.Equal(Stored, zip.GetFileContents("docs/stored.txt", null));
        }
    }
}
