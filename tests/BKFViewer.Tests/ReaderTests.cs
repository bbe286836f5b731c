/*
 * Drives the reader library end to end on samples that MtfWriter writes into a fresh temporary
 * folder for each test. Every callback is recorded in events and progress, so whole sequences can
 * be compared. The library keeps static flags and counters, so the constructor resets them and the
 * assembly attribute turns off parallel runs. The cases cover the normal tree, a deep scan, a
 * damaged folder, a partial range, extraction, a cut file, an end block and bytes that hold no
 * block at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PrinoVex.Product.BKFRepair;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BKFViewer.Tests
{
    /// <summary>The MTF reader library, driven as the viewer drives it.</summary>
    public class ReaderTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "bkftests-" + Guid.NewGuid().ToString("N"));
        readonly List<string> events = new List<string>();
        readonly List<int> progress = new List<int>();

        public ReaderTests()
        {
            Directory.CreateDirectory(dir);
            // ExtractTo_StopsWhenSavingIsStopped leaves StopSaving true, so every test starts by
            // clearing it.
            GlobalData.StopProcessing = false;
            GlobalData.LowDiskSpace = false;
            TapesSection.StopSaving = false;
        }

        public void Dispose()
        {
            // Runs pending finalizers so that any file handle released only by finalization is
            // closed before the folder is deleted. A failed delete is ignored and just leaves a
            // temp folder behind.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        string Sample() { return MtfWriter.Sample().Save(Path.Combine(dir, "sample.bkf")); }

        // the callbacks as BKFRepair.registerEvents and regScanUpdateEvent set them
        BKFFile Open(string path)
        {
            BKFFile bkf = new BKFFile(path);
            bkf.OnProgressChange += (p, done, total) => progress.Add(p);
            bkf.SetCountChange = (n, node) => events.Add("set " + node.Name + " " + node.MediaName);
            bkf.VolumeCountChange = (n, node) => events.Add("volume " + node.Name);
            bkf.FolderCountChange = (n, node) => events.Add("folder " + node.Name);
            bkf.FileCountChange = (n, node) => events.Add("file " + node.Name + " " + node.FileSize);
            return bkf;
        }

        /// <summary>
        /// Listed in file order. Sets are named by position, Set-0 and Set-1, not by their numbers
        /// 1 and 2, and the volume name keeps a trailing space. Sizes are original lengths, so the
        /// compressed c.txt reports 75, and the 7 is the UTF-8 length of the last file's data.
        /// </summary>
        static readonly string[] SampleEvents =
        {
            "set Set-0 Media created 12/10/2026 at 13:45", "volume C: ", "folder Docs", "file a.txt 9", "file b.bin 3000",
            "folder Docs\\Sub", "file c.txt 75",
            "set Set-1 Media created 12/10/2026 at 13:45", "volume D: ", "folder Pics", "file \u00fcn\u00ef.txt 7",
        };

        static void AssertSampleTree(TapesSection root)
        {
            Assert.Equal("Media created 12/10/2026 at 13:45", root.Name);
            Assert.Equal(new[] { "Set-0", "Set-1" }, root.Children.Select(s => s.Name));
            // Each set holds one volume whose first child is Docs; Docs\Sub is a sibling of Docs
            // under the volume, not its child.
            TapesSection docs = root.Children[0].Children.Single().Children[0];
            Assert.Equal(DataSetType.VOLUME_SNAPSHOT, root.Children[0].Children[0].Type);
            Assert.Equal(DataSetType.Folder, docs.Type);
            TapesSection a = docs.Children[0];
            Assert.Equal(DataSetType.File, a.Type);
            Assert.Equal(MtfWriter.Modified, a.LastModified);
            Assert.Equal(MtfWriter.Modified.AddDays(-1), a.CreationDate);
            Assert.Equal(MtfWriter.Modified.AddDays(-2), a.BackupDate);
            Assert.Equal(MtfWriter.Modified.AddDays(-3), a.LastAccessDate);
        }

        [Fact]
        public void ReadBKFFile_BuildsTheTreeOfBothSets()
        {
            BKFFile bkf = Open(Sample());
            TapesSection root = bkf.ReadBKFFile();
            Assert.Equal(SampleEvents, events);
            AssertSampleTree(root);
            Assert.Equal("bob", bkf.MediaCreatedBy);
            Assert.Equal(100, progress.Last());
            Assert.Equal(new DateTime(2026, 12, 10, 13, 45, 30), bkf.MediaCreatedOn);
        }

        [Fact]
        public void ReadBKFFileDeepScan_FindsEverySet()
        {
            BKFFile bkf = Open(Sample());
            AssertSampleTree(bkf.ReadBKFFileDeepScan());
            Assert.Equal(SampleEvents, events);
        }

        [Fact]
        public void ReadBKFFileDeepScan_OnABlockItCannotHandle_KeepsWhatCameBefore()
        {
            MtfWriter w = new MtfWriter();
            w.Tape("Media created 12/10/2026 at 13:45");
            w.Filemark();
            w.Set(1, "Daily", "alice");
            w.Volume("C:");
            // A null path in a stream gives an empty PNAM stream. The deep scan should keep the
            // set and its volume but add nothing under the volume.
            w.Folder(null, inStream: true);
            w.EndSet(1);
            TapesSection root = Open(w.Save(Path.Combine(dir, "damaged.bkf"))).ReadBKFFileDeepScan();
            Assert.Equal("C: ", root.Children.Single().Children.Single().Name);
        }

        [Fact]
        public void ReadPartialBKFFile_ReadsOnlyTheRange()
        {
            MtfWriter w = MtfWriter.Sample();
            int secondSet = FindBlock(w.ToArray(), "SSET", 1);
            string path = w.Save(Path.Combine(dir, "sample.bkf"));
            BKFFile bkf = Open(path);
            // Rounds the second set's start up to whole percent, so from - 1 lies strictly below
            // it. For example, a set starting at byte 20480 of 40960 gives from = 50 and a range
            // starting at 49.
            int from = (secondSet * 100 + w.ToArray().Length - 1) / w.ToArray().Length;
            TapesSection root = bkf.ReadPartialBKFFile(from - 1, 100);
            // Only the second set is read. It comes out as Set-0 with an empty media name, because
            // the tape block lies outside the range.
            Assert.Equal(new[] { "set Set-0 ", "volume D: ", "folder Pics", "file \u00fcn\u00ef.txt 7" }, events);
            Assert.Equal("\u00fcn\u00ef.txt", root.Children.Single().Children.Single().Children.Single().Children.Single().Name);
        }

        [Fact]
        public void BKFFileQuick_ReadsTheTreeAndReportsProgress()
        {
            BKFFileQuick bkf = new BKFFileQuick(Sample());
            bkf.FileCountChange = (n, node) => events.Add("file " + node.Name + " " + node.FileSize);
            bkf.OnProgressChange += (p, done, total) => progress.Add(p);
            TapesSection root = bkf.ReadBKFFile();
            AssertSampleTree(root);
            Assert.Equal(SampleEvents.Where(e => e.StartsWith("file")), events);
            Assert.Equal(100, progress.Last());
            Assert.True(progress.Count > 5);

            // a file named in its stream before any folder goes to a recovered folder
            MtfWriter w = new MtfWriter();
            w.Tape("Media created 12/10/2026 at 13:45");
            w.Filemark();
            w.Set(1, "Daily", "alice");
            w.Volume("C:");
            w.File("loose.txt", new byte[] { 1 }, nameInStream: true);
            w.EndSet(1);
            // A file named in an FNAM stream with no folder before it is expected under a folder
            // named Recovered Folder in the volume.
            TapesSection volume = new BKFFileQuick(w.Save(Path.Combine(dir, "loose.bkf"))).ReadBKFFile().Children[0].Children[0];
            Assert.Equal("Recovered Folder", volume.Children.Single().Name);
            Assert.Equal("loose.txt", volume.Children[0].Children.Single().Name);
        }

        [Fact]
        public void ExtractTo_WritesTheFilesBytes_AndTheLzsPayloadThatThePreviewDecodes()
        {
            BKFFile bkf = Open(Sample());
            TapesSection root = bkf.ReadBKFFile();
            TapesSection docs = root.Children[0].Children[0].Children[0];
            TapesSection b = docs.Children[1];
            List<string> saved = new List<string>();
            b.FileSave += saved.Add;
            b.UpdatedFileCount += n => events.Add("count " + n);
            b.PercentDone += (p, done, total) => progress.Add(p);
            // The file count is static and grows with each extraction, so it is reset here to
            // expect exactly count 1.
            GlobalData.FileCount = 0;
            b.ExtractTo(bkf, dir, b);
            string target = dir + "\\" + "b.bin";
            Assert.Equal(MtfWriter.Data(3000), File.ReadAllBytes(target));
            Assert.Equal(new[] { target }, saved);
            Assert.Equal("count 1", events.Last());
            Assert.True(b.Processed);

            TapesSection c = root.Children[0].Children[0].Children[1].Children[0];
            c.ExtractTo(bkf, dir, c);
            byte[] payload = File.ReadAllBytes(dir + "\\c.txt");
            // The extracted file holds the compressed bytes: its length must equal the compressed
            // size the reader records, and decoding it with the recorded original length gives
            // back the text.
            Assert.Equal(GlobalData.CompressedBytes, payload.Length);
            Assert.True(GlobalData.CompressedBytes < GlobalData.UnCompressedBytes);
            byte[] text = new StacLZS211.LZS().LZSDecompress(payload, (int)GlobalData.UnCompressedBytes);
            Assert.Equal(MtfWriter.Text, Encoding.ASCII.GetString(text));
        }

        [Fact]
        public void ExtractTo_StopsWhenSavingIsStopped()
        {
            BKFFile bkf = Open(Sample());
            TapesSection a = bkf.ReadBKFFile().Children[0].Children[0].Children[0].Children[0];
            TapesSection.StopSaving = true;
            a.ExtractTo(bkf, dir, a);
            Assert.False(File.Exists(dir + "\\a.txt"));
            Assert.False(a.Processed);
        }

        [Fact]
        public void LZSDecompress_RestoresLiteralsAndLongMatches()
        {
            // The 300 equal bytes exercise an overlapping offset-1 match with the long length
            // form. abcabcabcab gives a short-offset match of 8, and the second copy of the text
            // gives a long match within the window.
            byte[] data = Encoding.ASCII.GetBytes(new string('x', 300) + "abcabcabcab" + MtfWriter.Text + MtfWriter.Text);
            byte[] compressed = Lzs.Compress(data);
            Assert.True(compressed.Length < data.Length / 2);
            Assert.Equal(data, new StacLZS211.LZS().LZSDecompress(compressed, data.Length));
        }

        [Fact]
        public void ReadBKFFile_OnAFileCutShort_KeepsWhatCameBefore()
        {
            byte[] whole = MtfWriter.Sample().ToArray();
            string path = Path.Combine(dir, "cut.bkf");
            // Cuts the file 100 bytes into the second FILE block, the one for b.bin. Both files
            // are still expected in the tree, and progress still ends at 100.
            File.WriteAllBytes(path, whole.Take(FindBlock(whole, "FILE", 1) + 100).ToArray());
            TapesSection root = Open(path).ReadBKFFile();
            Assert.Equal(new[] { "a.txt", "b.bin" }, root.Children[0].Children[0].Children[0].Children.Select(f => f.Name).ToArray());
            Assert.Equal(100, progress.Last());

            // the end-of-data block ends the scan, keeping the tree
            MtfWriter w = MtfWriter.Sample();
            w.Bare("ETED");
            AssertSampleTree(Open(w.Save(Path.Combine(dir, "ended.bkf"))).ReadBKFFile());
        }

        [Fact]
        public void Readers_OnBytesThatAreNoDBLK_EndWithoutATree()
        {
            string path = Path.Combine(dir, "noise.bkf");
            File.WriteAllBytes(path, MtfWriter.Data(5000));
            NTBackupStream stream = new NTBackupStream(path);
            // Peeking gives a value outside DataSetBlockType and leaves the position at 0;
            // ReadDBLK then moves one 1024-byte block on.
            Assert.False(Enum.IsDefined(typeof(DataSetBlockType), stream.PeekNextBlockType()));
            Assert.Equal(0, stream.BaseStream.Position);
            stream.ReadDBLK();
            Assert.Equal(1024, stream.BaseStream.Position);
            stream.Close();
            Assert.Null(Open(path).ReadBKFFile());
            Assert.Empty(events);
        }

        static int FindBlock(byte[] file, string type, int index)
        {
            // Checks only 1024-aligned offsets. Thanks to &&, index counts down only on a type
            // match, so index 1 returns the second block of that type; too few matches end in the
            // throw.
            for (int at = 0; at < file.Length; at += 1024)
                if (Encoding.ASCII.GetString(file, at, 4) == type && index-- == 0)
                    return at;
            throw new ArgumentException(type);
        }
    }
}
