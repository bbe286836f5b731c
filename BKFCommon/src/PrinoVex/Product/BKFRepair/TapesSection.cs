/*
 * Holds the tree of a scanned backup and extracts files from it. The Add methods create a child of
 * a given DataSetType, append it to Children and return it, so callers can build down from a set
 * to volumes, folders and files. ExtractTo walks a subtree, moves the reader to each file node's
 * Position and parses the FILE block there again. It then saves that file's data, reporting
 * through the delegate fields of the node it was called on. The static StopSaving and
 * GlobalData.LowDiskSpace flags end the walk.
 */
using System;
using System.Collections.Generic;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// A node of the tree that the readers build: the tape, its sets, volumes, folders and files.
    /// </summary>
    public class TapesSection
    {
        #region Custom Events
        public delegate void OnPercentCompleted(int percent, ulong done, ulong total);
        /// <summary>
        /// These are plain delegate fields, not events: assigning one replaces any earlier handler.
        /// They may be null, which ExtractTo checks before each call.
        /// </summary>
        public OnPercentCompleted PercentDone;
        public delegate void OnUpdatedFileCount(int count);
        public OnUpdatedFileCount UpdatedFileCount;
        public delegate void OnSave(string fileName);
        public OnSave FileSave;
        #endregion

        /// <summary>
        /// Static, so one stop request affects every tree. Nothing here sets it back to false.
        /// </summary>
        public static bool StopSaving = false;

        public string Name;
        public string MediaName;
        public DataSetType Type;
        // offset of the node's DBLK in the .bkf
        public long Position;
        public ulong FileSize;
        public DateTime LastModified;
        public DateTime BackupDate;
        public DateTime CreationDate;
        public DateTime LastAccessDate;
        public EFileAttributes FileAttributes;
        public bool CreateFolder;
        /// <summary>
        /// Set once a file's data has been saved. ExtractTo then skips the node, so extracting the
        /// same subtree again writes the file only once.
        /// </summary>
        public bool Processed;
        public List<TapesSection> Children = new List<TapesSection>();

        #region Constructors
        public TapesSection()
        {
        }

        public TapesSection(string name, DataSetType type, long position)
        {
            Name = name;
            Type = type;
            Position = position;
        }
        #endregion

        #region Public Methods
        public TapesSection AddSet(string name, long position)
        {
            return AddChild(new TapesSection(name, DataSetType.DataSet, position));
        }

        public TapesSection AddVolume(string name, long position)
        {
            return AddChild(new TapesSection(name, DataSetType.VOLUME_SNAPSHOT, position));
        }

        public TapesSection AddFolder(string name, long position)
        {
            return AddChild(new TapesSection(name, DataSetType.Folder, position));
        }

        public TapesSection AddFile(string name, long position, ulong size, DateTime lastModified)
        {
            TapesSection file = new TapesSection(name, DataSetType.File, position);
            file.FileSize = size;
            file.LastModified = lastModified;
            return AddChild(file);
        }

        /// <summary>
        /// Writes the file of section (or the files below it) into targetPath, raising this node's events.
        /// </summary>
        public void ExtractTo(BKFFile bkf, string targetPath, TapesSection section)
        {
            // Checked on every recursive call, so a stop takes effect before the next file, not
            // partway through one.
            if (StopSaving || GlobalData.LowDiskSpace)
                return;
            if (section.Type != DataSetType.File)
            {
                foreach (TapesSection child in section.Children)
                    ExtractTo(bkf, targetPath, child);
                return;
            }
            if (section.Processed)
                return;
            // Position must point at the FILE DBLK itself. Any other block there gives null, and
            // the node is left unprocessed and uncounted.
            bkf.Stream.BaseStream.Position = section.Position;
            FileBlock block = bkf.Stream.ReadDBLKWithoutProgress() as FileBlock;
            if (block == null)
                return;
            block.SaveData(bkf.Stream, targetPath, section.Name, FileSave);
            section.Processed = true;
            GlobalData.FileCount++;
            if (FileSave != null)
                FileSave(targetPath + "\\" + section.Name);
            // Reports a finished file as 100 percent, with its FileSize as both the done and the
            // total value.
            if (PercentDone != null)
                PercentDone(100, section.FileSize, section.FileSize);
            if (UpdatedFileCount != null)
                UpdatedFileCount(GlobalData.FileCount);
        }
        #endregion

        private TapesSection AddChild(TapesSection child)
        {
            Children.Add(child);
            return child;
        }
    }
}
