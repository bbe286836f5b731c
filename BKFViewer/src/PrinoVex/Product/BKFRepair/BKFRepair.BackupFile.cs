/*
 * Loads a backup file into the form's tree and grid, and extracts chosen entries from it to disk.
 * openBackUpFile builds a BKFFile and shows a ScanProgressForm. It then reads either a percentage
 * range or the whole file, quick or deep, using partialScan, rangeFrom/rangeTo and QuickLoad;
 * openToolStripMenuItem_Click fills these from the ScanOption dialog. The count-change handlers
 * add set, volume and folder tree nodes and FileTable rows, and call Application.DoEvents so the
 * window repaints during long work. Extraction runs through saveSelectedNode and
 * saveRootNodeDataEx for checked tree nodes, or through gridPopupSave_Click for grid selections.
 * Each TapesSection has progress and OnFileSave handlers attached before ExtractTo, and the static
 * TapesSection.StopSaving and msBkUpFile.StopLoading flags carry stop requests between items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using log4net;
using PrinoVex.Gadgets;
using PrinoVex.Product.BKFRepair.Properties;
using PrinoVex.Zip;
using PrinoVex.Product.BKFRepair;

namespace PrinoVex.Product.BKFRepair
{
    public partial class BKFRepair : Form
    {
        /// <summary>
        /// Opens fileName and reads it in one of three ways. If partialScan &gt; 0, it becomes
        /// PartialScanValue and a full read follows. Otherwise, if 0 &lt;= rangeFrom &lt;= 100, 0
        /// &lt; rangeTo &lt;= 100 and rangeFrom &lt; rangeTo, only that span is read by
        /// ReadPartialBKFFile and the method returns early. For example, 20 and 60 read the 20%–60%
        /// span, while 60 and 20 fall through to a full read with PartialScanValue left untouched.
        /// Out-of-range values set PartialScanValue to -1. LoadScan only chooses between "loaded"
        /// and "scan" wording.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void openBackUpFile(string fileName, TreeNode fileNode, bool LoadScan)
        {
            disableButtons();

            string fileNameHierarchy = null;
            txtSearch.ReadOnly = false;
            OperationMode = "LOAD";
            MenuItem_Load.Enabled = false;
            MenuStrip_load.Enabled = false;
            menu_detailedLoad.Enabled = false;
            MenuStrip_load.Enabled = false;
            currentStartNode = fileNode;
            // Any file still open from an earlier load is closed before msBkUpFile is replaced.
            if (msBkUpFile != null)
                msBkUpFile.Close();
            // Strips the extension and then the directory, for example "D:\\Backups\\daily.bkf"
            // becomes "D:\\Backups\\daily" and then "daily". fileName must contain a '.', or
            // Substring gets a length of -1 and throws.
            fileNameHierarchy = fileName.Substring(0, fileName.LastIndexOf('.'));
            fileNameHierarchy = fileNameHierarchy.Substring(fileNameHierarchy.LastIndexOf('\\') + 1, fileNameHierarchy.Length - fileNameHierarchy.LastIndexOf('\\') - 1);
            ScanProgressForm progress = new ScanProgressForm();
            progress.SelectedPath.Text = "Source File :";
            progress.SourceFile.Visible = false;
            progress.SourceValue.Visible = false;
            progress.ExtractCnt.Visible = false;
            progress.ExtractValue.Visible = false;
            progress.sysLabelPath.Text = fileName;
            progress.sysLabelScanStatus.Text = "";

            msBkUpFile = new BKFFile(fileName);
            // The progress form is hooked up before the main form is disabled and the progress
            // form shown, so updates from the read reach it from the start.
            regScanUpdateEvent(progress);
            this.Enabled = false;
            progress.Show();
            registerEvents();
            if (partialScan > 0)
                msBkUpFile.PartialScanValue = partialScan;
            else
            {
                if ((rangeFrom >= 0 && rangeFrom <= 100) && (rangeTo > 0 && rangeTo <= 100))
                {
                    if (rangeFrom < rangeTo)
                    {
                        msBkUpFile.ScanRangeFrom = rangeFrom;
                        msBkUpFile.ScanRangeTo = rangeTo;
                        // Clearing partialScan here, and again after the range block, keeps one
                        // open's setting from carrying into the next open.
                        partialScan = -1;
                        msBkUpFile.ReadPartialBKFFile(rangeFrom, rangeTo);
                        // GlobalData.StopProcessing is the flag this method reads to tell a
                        // stopped read from a finished one; a stopped read gets a red "aborted"
                        // status instead of 100%.
                        if (!GlobalData.StopProcessing)
                        {
                            if (LoadScan)
                            {
                                progress.sysLabelScanStatus.Text = "File Loaded Successfully.";

                                // The dialog result has no branch body; the alert only blocks
                                // until the user dismisses it.
                                if (Util.ShowAlert(Message.CAPTION, "File Loaded Successfully.", Choice.Ok) == System.Windows.Forms.DialogResult.OK)
                                {
                                }
                            }
                            else
                            {
                                if (Util.ShowAlert(Message.CAPTION, "Scanning Completed.", Choice.Ok) == System.Windows.Forms.DialogResult.OK)
                                {
                                }
                                progress.sysLabelScanStatus.Text = "Scan Completed";

                            }
                            progress.ScanProgress.Value = 100;
                            progress.sysLabelPercent.Text = "100%";
                        }
                        else
                        {
                            progress.sysLabelScanStatus.ForeColor = Color.Red;
                            progress.sysLabelScanStatus.Text = "Scan Aborted by User";
                        }
                        progress.sysButtonStop.Text = "Close";
                        CollapseChildNode();
                        // The range path returns here, so the status panel hiding and the
                        // Extract/Close menu enabling at the end of the method are not run for a
                        // range read.
                        return;
                    }
                }
                else
                    msBkUpFile.PartialScanValue = -1;
            }


            partialScan = -1;
            try
            {
                // QuickLoad false pushes false into the BKFFile; when QuickLoad is true, the
                // BKFFile's own QuickLoad value is left as it is. Whichever reader runs, its
                // result becomes msBkUpNode.
                if (!QuickLoad)
                    msBkUpFile.QuickLoad = false;

                if (QuickLoad)
                    msBkUpNode = msBkUpFile.ReadBKFFile();
                else
                    msBkUpNode = msBkUpFile.ReadBKFFileDeepScan();
            }
            catch (Exception ex)
            {
                // On a read failure the method logs, shows the message on the progress form and
                // returns without enabling the Extract and Close menus.
                m_objLogFile.Error("openBackUpFile()", ex);
                progress.sysLabelScanStatus.ForeColor = Color.Red;
                progress.sysLabelScanStatus.Text = "The file could not be read.";
                progress.sysButtonStop.Text = "Close";
                statusPanel.Visible = false;
                return;
            }
            if (!GlobalData.StopProcessing)
            {
                if (LoadScan)
                {
                    progress.sysLabelScanStatus.Text = "File Loaded Successfully.";
                }
                else
                {
                    progress.sysLabelScanStatus.Text = "Scan Completed";
                }

                progress.ScanProgress.Value = 100;
                progress.sysLabelPercent.Text = "100%";
                // TotalDone is forced to TotalSize so the bytes label reads as complete, and both
                // sides are divided by 1024*1024 to show megabytes.
                msBkUpFile.TotalDone = msBkUpFile.TotalSize;
                progress.sysLabelBytesRead.Text = (msBkUpFile.TotalDone / (1024 * 1024)).ToString() + "/" + (msBkUpFile.TotalSize / (1024 * 1024)).ToString();
            }
            else
            {
                progress.sysLabelScanStatus.ForeColor = Color.Black;
                progress.sysLabelScanStatus.Text = "Scan Aborted by User";
            }
            progress.sysButtonStop.Text = "Close";
            CollapseChildNode();
            statusPanel.Visible = false;
            // The Extract menu strip is enabled only outside viewer mode; the Extract and Close
            // menu items are enabled after both a finished and an aborted full read.
            if (!this.m_IsViewer)
                MenuStrip_extract.Enabled = true;
            MenuItem_Extract.Enabled = true;
            MenuItem_Close.Enabled = true;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnExchangeBackup()
        {
            // Shows a fixed notice that points the user to a separate tool for this kind of
            // backup.
            ShowMessage("The BKF file is an exchange backup file, Use PrinoVex BKF Viewer Tool.\nFor more information visit: http://help.tapeviewer.example");
        }

        /// <summary>
        /// Walks folderNode's children. Each checked child, while StopSaving is false, becomes a
        /// folder under TargetPath and is extracted there by saveRootNodeDataEx. Unchecked children
        /// that have nodes are searched recursively with the same TargetPath, so a checked
        /// grandchild gets its folder directly under TargetPath, not under its parent's name.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void saveSelectedNode(TreeNode folderNode, string TargetPath, ScanProgressForm progress)
        {
            statusPanel.Visible = true;
            showSaveWindow();
            try
            {
                String nodename;
                char[] invalidFileNameChars;
                String FilePath;
                foreach (TreeNode FolNode in folderNode.Nodes)
                {
                    if (FolNode.Checked && !TapesSection.StopSaving)
                    {
                        nodename = FolNode.Text;
                        // Trailing spaces are trimmed, and each character
                        // Path.GetInvalidFileNameChars reports is replaced with '_'. For example,
                        // "Data:Set " becomes "Data_Set" on Windows, so Directory.CreateDirectory
                        // gets a legal name.
                        nodename = nodename.TrimEnd(' ');
                        invalidFileNameChars = Path.GetInvalidFileNameChars();
                        foreach (char invalidFileNameChar in invalidFileNameChars)
                        {
                            if (nodename.Contains(invalidFileNameChar.ToString()))
                            {
                                nodename = nodename.Replace(invalidFileNameChar, '_');
                            }
                        }
                        FilePath = TargetPath + "\\" + nodename;
                        if (!Directory.Exists(FilePath))
                            Directory.CreateDirectory(FilePath);
                        saveRootNodeDataEx(FolNode, FilePath, progress);
                        progress.sysLabelPath.Text = FilePath;
                    }
                    else if (FolNode.Nodes.Count > 0)
                        saveSelectedNode(FolNode, TargetPath, progress);
                }
                statusPanel.Visible = true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, which ends the walk; siblings after the
                // failing node are not visited.
                m_objLogFile.Error("saveSelectedNode()", ex);

            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void CountTotalFiles(TreeNode selectedNode)
        {
            // A node qualifies only when its Tag is a TapesSection whose Type is neither DataSet
            // nor Root. saveRootNodeDataEx uses the same test to decide whose Children it
            // extracts.
            if (selectedNode.Tag != null && (((TapesSection)selectedNode.Tag).Type != DataSetType.DataSet && ((TapesSection)selectedNode.Tag).Type != DataSetType.Root))
            {
                foreach (TapesSection subNode in ((TapesSection)(selectedNode.Tag)).Children)
                {
                }
            }

        }

        /// <summary>
        /// Extracts a tree node in two passes. First, if the node's own tag passes the DataSet/Root
        /// test, each of its TapesSection Children is extracted straight into TargetPath. Then each
        /// checked child tree node gets a sanitized subfolder, its tagged Children are extracted
        /// there, and the method recurses into it when it has nodes of its own. A null node only
        /// shows an alert.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void saveRootNodeDataEx(TreeNode node, string TargetPath, ScanProgressForm progress)
        {
            try
            {
                if (node != null)
                {
                    // StopSaving is static and is tested at entry and before each item, so a stop
                    // request ends the walk between extractions.
                    if (TapesSection.StopSaving)
                        return;
                    showSaveWindow();
                    string FilePath = TargetPath;
                    TapesSection childNode;

                    if (node.Tag != null && (((TapesSection)node.Tag).Type != DataSetType.DataSet && ((TapesSection)node.Tag).Type != DataSetType.Root))
                    {
                        CountTotalFiles(node);
                        foreach (TapesSection subNode in ((TapesSection)(node.Tag)).Children)
                        {
                            childNode = subNode;
                            if (TapesSection.StopSaving)
                            {
                                progress.sysButtonStop.Text = "Close";
                                break;
                            }
                            // Compares free space on the drive holding TargetPath with the entry's
                            // FileSize. If space is short, it sets GlobalData.LowDiskSpace and
                            // returns from the whole method, skipping the remaining entries, the
                            // second pass and closeSaveWindow.
                            DriveInfo info = new DriveInfo(TargetPath);
                            long lFreeSpace = info.AvailableFreeSpace;
                            if (lFreeSpace < (long)childNode.FileSize)
                            {
                                GlobalData.LowDiskSpace = true;
                                return;
                            }
                            childNode.CreateFolder = false;
                            childNode.Processed = false;
                            // Handlers are attached just before ExtractTo and set to null right
                            // after it. Without the reset, a TapesSection extracted again would
                            // report to both the old and the new progress form.
                            childNode.PercentDone += new TapesSection.OnPercentCompleted(progress.OnProgressChange);
                            childNode.UpdatedFileCount += new TapesSection.OnUpdatedFileCount(progress.fileCountChange);
                            childNode.FileSave += new TapesSection.OnSave(OnFileSave);

                            childNode.ExtractTo(this.msBkUpFile, FilePath, childNode);
                            progress.sysLabelPath.Text = FilePath;
                            childNode.FileSave = null;
                            childNode.PercentDone = null;
                            childNode.UpdatedFileCount = null;
                        }

                    }
                    // The second pass skips unchecked child nodes together with all their
                    // descendants; only checked children get a folder and recursion.
                    foreach (TreeNode subNode in node.Nodes)
                    {
                        if (TapesSection.StopSaving)
                        {
                            progress.sysButtonStop.Text = "Close";
                            break;
                        }
                        if (!subNode.Checked)
                            continue;
                        string filename = subNode.Text;
                        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                        foreach (char invalidFileNameChar in invalidFileNameChars)
                        {
                            if (filename.Contains(invalidFileNameChar.ToString()))
                            {
                                filename = filename.Replace(invalidFileNameChar, '_');
                            }
                        }
                        // Each checked child gets its own subfolder, and that path is passed down
                        // in the recursive call, so folders on disk nest the same way as the tree.
                        FilePath = TargetPath + "\\" + filename;


                        if (!Directory.Exists(FilePath))
                            Directory.CreateDirectory(FilePath);
                        CountTotalFiles(subNode);
                        if (subNode.Tag != null && (((TapesSection)subNode.Tag).Type != DataSetType.DataSet && ((TapesSection)subNode.Tag).Type != DataSetType.Root))
                        {
                            foreach (TapesSection subTapendNode in ((TapesSection)(subNode.Tag)).Children)
                            {
                                childNode = subTapendNode;
                                if (TapesSection.StopSaving)
                                {
                                    progress.sysButtonStop.Text = "Close";
                                    break;
                                }
                                childNode.CreateFolder = false;
                                childNode.Processed = false;
                                childNode.PercentDone += new TapesSection.OnPercentCompleted(progress.OnProgressChange);
                                childNode.UpdatedFileCount += new TapesSection.OnUpdatedFileCount(progress.fileCountChange);
                                childNode.FileSave += new TapesSection.OnSave(OnFileSave);

                                childNode.ExtractTo(this.msBkUpFile, FilePath, childNode);
                                // Handlers are cleared for the same reason as in the first pass,
                                // keeping each section free of leftover subscriptions.
                                childNode.FileSave = null;
                                childNode.PercentDone = null;
                                childNode.UpdatedFileCount = null;
                            }
                        }
                        if (subNode.Nodes.Count > 0)
                            saveRootNodeDataEx(subNode, FilePath, progress);
                    }
                    closeSaveWindow();
                }
                else
                    PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please select a folder from the hierarchy.");
            }
            catch (Exception ex)
            {
                // An exception is logged and the save window is closed, so the form does not stay
                // in save mode.
                m_objLogFile.Error("saveRootNodeDataEx()", ex);
                closeSaveWindow();
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void EventRegisterForBKF(ScanProgressForm progress)
        {

        }
        /// <summary>
        /// Stores the set count and adds a "Set::n ..." node under the first root node. The label
        /// takes 20 characters starting 7 past "created" in MediaName, which skips that word; for
        /// example, "created" at index 6 gives characters 13–32. If too few characters remain,
        /// Substring throws and the whole MediaName is used instead.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnSetcountChange(int count, TapesSection node)
        {
            SetCount = count;
            TreeNode setNode = null;
            try
            {
                setNode = new TreeNode("Set::" + count + " " + node.MediaName.Substring(node.MediaName.IndexOf("created") + 7, 20));
            }
            catch (Exception)
            {
                setNode = new TreeNode("Set::" + count + " " + node.MediaName);
            }
            setNode.ContextMenuStrip = ContextMenu_TreeRootPopup;
            setNode.ImageIndex = 0;
            setNode.SelectedImageIndex = 0;
            tvBackupFolderHierarchy.Nodes[0].Nodes.Add(setNode);
            // DoEvents lets the tree repaint while a long read is still running.
            Application.DoEvents();
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnVolumeCountChange(int count, TapesSection node)
        {
            // The new volume node is kept in currentVolumneTreeNode, so folder nodes from later
            // OnFolderCountChange calls attach under the most recent volume.
            currentVolumneTreeNode = populateVolumeNode(node);
            Application.DoEvents();
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnFolderCountChange(int Count, TapesSection node)
        {
            populateDeepFolder(node.Name, VolumeCount, currentVolumneTreeNode, node);
            Application.DoEvents();
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnFileCountChange(int Count, TapesSection node)
        {
            // Only File-type sections become FileTable rows. Index takes the count passed in,
            // Check starts false, and FileData holds the TapesSection itself for later extraction.
            if (node.Type == DataSetType.File)
            {
                ulong size = node.FileSize / 1024;
                if (size == 0)
                    size = node.FileSize;
                DataRow row = FileTable.NewRow();
                row["FileName"] = node.Name;
                row["FileData"] = node;
                row["Check"] = false;
                row["Index"] = Count;
                FileTable.Rows.Add(row);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Subscriptions are stored in the m_MoveProgBar delegate field.
        /// </summary>
        public event MoveProgBar MoveProgbar
        {
            add { m_MoveProgBar += value; }
            remove { m_MoveProgBar -= value; }
        }

        /// <summary>
        /// Treats the left part of lblBytesread as a running byte total and adds 100 MiB
        /// (104,857,600) on each call. The percentage is that total × 100 / p_size; for example,
        /// from "0/…" with p_size 1,048,576,000, the first call shows 10%. The left part must parse
        /// as Int64, and p_size must not be zero.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnRefreshUI(long p_size)
        {
            string[] sizeArray = lblBytesread.Text.Split('/');
            int iProgressValue = 100 * 1024 * 1024;
            sizeArray[0] = Convert.ToString(Convert.ToInt64(sizeArray[0]) + iProgressValue);

            lblBytesread.Text = sizeArray[0] + '/' + p_size;
            int processedValue = Convert.ToInt32((Convert.ToInt64(sizeArray[0]) * 100) / p_size);

            lblProgress.Text = "Phase(1 of 2) " + processedValue + "%";
            loadProgress.Value = processedValue;

            Application.DoEvents();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnAnalysingSet(bool mode)
        {
            Application.DoEvents();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnProgressChange(int Progress,ulong TotalDone, ulong TotalSize)
        {
            // Only values up to 99 update the bar and labels, so reaching 100% is left to the
            // caller. Single digits are zero-padded, so 7 shows as "07%".
            if (Progress <= 99)
            {
                if (Progress < 10)
                    lblProgress.Text = "0" + Progress.ToString() + "%";
                else
                    lblProgress.Text = Progress.ToString() + "%";
                loadProgress.Value = Progress;
                lblBytesread.Text = TotalDone.ToString() + "/" + TotalSize.ToString();
            }
            Application.DoEvents();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void doSplash()
        {

        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void stopLoading()
        {
            // Sets the loader's stop flag. gridPopupSave_Click reads it after its loop to choose
            // between the aborted and completed messages; msBkUpFile must already exist.
            msBkUpFile.StopLoading = true;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnUpdatedFileCount(int fileCount)
        {
        }

        /// <summary>
        /// Records each extracted file. A name equal to the previous call's m_FileName is ignored,
        /// but only the immediately previous name is compared. savedFileTable is created lazily
        /// with Index, FileName and FilePath columns. A row is added only when the filter finds no
        /// match; if the try block throws before Select runs, dataRowArray stays null and no row is
        /// added.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnFileSave(string FileName)
        {
            DataRow row = null;
            DataRow[] dataRowArray = null;
            if (FileName.Equals(m_FileName))
                return;
            m_FileName = FileName;
            try
            {
                if (savedFileTable == null)
                {
                    savedFileTable = new DataTable();
                    savedFileTable.Columns.Add("Index", typeof(int));
                    savedFileTable.Columns.Add("FileName", typeof(string));
                    savedFileTable.Columns.Add("FilePath", typeof(string));
                }
                row = savedFileTable.NewRow();
                // Single quotes are doubled for the DataTable filter syntax, so "it's.txt" is
                // searched as 'it''s.txt' and does not end the string literal early.
                dataRowArray = savedFileTable.Select("[FileName] ='" + FileName.Replace("'", "''") + "'");
                if (lblSelectedPath.Visible.Equals(false))
                    lblSelectedPath.Visible = true;
                lblSelectedPath.Text = "Extracted Path:";
                lblPath.Text = Path.GetDirectoryName(FileName);
            }
            catch (Exception ex)
            {
                // Fallback when Path.GetDirectoryName throws: it takes the text before the last
                // backslash and shows it in lblSelectedPath.
                string m_FilePath = FileName;
                m_FilePath = m_FilePath.Substring(0, m_FilePath.LastIndexOf("\\"));
                lblSelectedPath.Text = m_FilePath;

            }
            if ((dataRowArray != null) && (dataRowArray.Length == 0))
            {
                savedFileCount++;
                row["Index"] = savedFileCount;
                row["FileName"] = Path.GetFileName(FileName);
                try
                {
                    row["FilePath"] = Path.GetDirectoryName(FileName);
                }
                catch (Exception ex)
                {
                    string m_FilePath = FileName;
                    m_FilePath = m_FilePath.Substring(0, m_FilePath.LastIndexOf("\\"));
                    row["FilePath"] = m_FilePath;
                }

                // Rows stop being added after 1000, but the count keeps going. The 1001st file
                // leaves the grid at 1000 rows and titles it "Displays first 1000/1001 saved
                // files".
                if (savedFileCount <= 1000)
                {
                    savedFileTable.Rows.Add(row);
                    FileGridView.DataSource = savedFileTable;
                    GroupBox_FileView.Text = "Displays first 1000 saved files";
                }
                else
                {
                    GroupBox_FileView.Text = "Displays first 1000/" + savedFileCount + " saved files";

                }
                lblProgress.Text = "File #: " + savedFileCount;
                lblBytesread.Text = Path.GetFileName(FileName);
            }
            Application.DoEvents();
        }
        /// <summary>
        /// Ctrl+S starts a detailed load only when both load menus are enabled, Ctrl+E extracts
        /// only when the Extract item is enabled, and Enter runs a search whatever control has
        /// focus. The base call always follows, so the key still gets its normal processing.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Control | Keys.S:
                    if (menu_detailedLoad.Enabled && MenuItem_Load.Enabled)
                    {
                        menu_detailedLoad_Click(this.menu_detailedLoad, new EventArgs());
                    }
                    break;
                case Keys.Control | Keys.E:
                    if (MenuItem_Extract.Enabled)
                    {
                        extractSelectedtoolStrip_Click(this.extractSelectedtoolStrip, new EventArgs());
                    }
                    break;
                case Keys.Enter:
                    btnSearch_Click(this.btnSearch, new EventArgs());
                    break;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Runs the ScanOption dialog; cancelling or returning no mode re-enables the context menus
        /// and stops there. "DEEP" and "QUICK" set QuickLoad and call readBKFFile, and "RANGE"
        /// calls readBKFFileForRangeBased. cmdDisableX_Click runs before and after the load, with
        /// m_bProcessFlag true during it and false afterwards.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                doEnableContextMenues(false);
                txtSearch.Text = "<Search>";

                ScanOption option = new ScanOption();
                option.ShowDialog();
                if (option.m_IsCanceled || option.scanMode == null)
                {
                    doEnableContextMenues(true);
                    return;
                }
                OperationMode = "LOAD";
                // The range and file path are copied before the load starts, because the load
                // reads the form's fields rather than the dialog.
                rangeFrom = option.rangeFrom;
                rangeTo = option.rangeTo;
                m_BkfFileName = option.filePath;
                cmdDisableX_Click(sender, e);
                m_bProcessFlag = true;
                if (option.scanMode.CompareTo("DEEP") == 0)
                {
                    QuickLoad = false;
                    readBKFFile();
                }
                else if (option.scanMode.CompareTo("QUICK") == 0)
                {
                    QuickLoad = true;
                    readBKFFile();
                }
                else if (option.scanMode.CompareTo("RANGE") == 0)
                {
                    readBKFFileForRangeBased();
                }
                m_bProcessFlag = false;
                cmdDisableX_Click(sender, e);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("menu_detailedLoad_Click -> " + ex);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void menuExit_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                // An exception from Close is logged, and Close is then called again.
                m_objLogFile.Error("menuExit_Click()", ex);
            }
            Close();
        }
        /// <summary>
        /// Only a Yes answer does anything. It resets the GlobalData search, extract and count
        /// state, removes the grid's checkbox header and data source, clears the file lists and
        /// selections, and re-enables the load menus, leaving the form ready to open another file.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void menuClose_Click(object sender, EventArgs e)
        {
            if (Util.ShowAlert(Message.CAPTION, "Do you want to close the file?", Choice.YesNo) == DialogResult.Yes)
            {
                try
                {
                    GlobalData.SearchFlag = false;
                    GlobalData.TotalFileCount = 0;
                    GlobalData.FileCount = 0;
                    GlobalData.m_FileFirstEntry = 0;
                    GlobalData.ExtractFlag = false;
                    checkCnt = 0;
                    FileGridView.Controls.Remove(m_CheckboxHeader);
                    closeRootPopup_Click(sender, e);
                    FileGridView.DataSource = null;
                    VolumeCount = -1;
                    disableButtons();
                    menu_detailedLoad.Enabled = true;
                    MenuItem_Load.Enabled = true;
                    m_DataGridFlag = false;
                    if (dtFiles != null)
                        dtFiles.Rows.Clear();
                    m_namesofFile.Clear();
                    SelectedItem.Clear();
                    selectedFiles.Clear();
                    lblSelectedPath.Visible = true;
                    lblSelectedPath.Text = "Selected Path:";
                    lblPath.Text = "";
                    // The embedded browser is navigated to a blank page so it no longer shows the
                    // closed file's content.
                    FileBrowser.Navigate("about:blank");
                    Application.DoEvents();
                }
                catch (Exception ex)
                {
                    m_objLogFile.Error("menuClose_Click()", ex);

                }
            }
        }

        /// <summary>
        /// Shows message in an alert under the application caption.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowMessage(string message)
        {
            PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, message);
        }

        /// <summary>
        /// In the demo version, shows a notice and extracts nothing. Otherwise it requires at least
        /// one selected grid row and a non-empty selectedFiles or SelectedItem. With m_DataGridFlag
        /// set, the work goes to Fileextractor. Without it, the user picks a folder and each entry
        /// in selectedFiles is extracted there, with a progress form that can stop the run.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void gridPopupSave_Click(object sender, EventArgs e)
        {
            checkCnt = 0;
            GlobalData.ExtractFlag = true;

            if (m_IsDemoVersion)
            {
                this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "This feature is available in Registered Version.");
            }
            else
            {
                doEnableUICtrls(false);
                if(FileGridView.SelectedRows.Count == 0)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please select the file to extract.");
                    doEnableUICtrls(true);
                }
                else
                {
                    this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                    // StopSaving is static, so a stop left over from an earlier extraction would
                    // otherwise stay in force for this one.
                    TapesSection.StopSaving = false;
                    // savedFileCount and savedFileTable are reset so OnFileSave numbers and lists
                    // only this run's files.
                    savedFileCount = 0;
                    if (savedFileTable != null)
                        if (savedFileTable.Rows.Count > 0)
                            savedFileTable.Rows.Clear();
                    if (selectedFiles.Count == 0 && SelectedItem.Count == 0)
                    {
                        PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please Select the File's to extract.");
                        doEnableUICtrls(true);
                        ContextMenu_GridPopup.Enabled = true;
                        m_bProcessFlag = false;
                    }
                    else {
                        if (m_DataGridFlag)
                        {
                            Fileextractor();
                        }
                        else
                        {
                            try
                            {
                            
                                OperationMode = "SAVE";
                                loadProgress.Visible = false;
                                lblBytesread.Visible = false;
                                btnStop.Visible = false;
                                lblProgress.Visible = false;
                               
                                // StopLoading is reset here and read after the loop to decide
                                // whether the run ended by user abort.
                                msBkUpFile.StopLoading = false;

                                FolderBrowserDialog dlg = null;
                                String FilePath = null;
                                int count = 0;

                                dlg = new FolderBrowserDialog();
                                // Cancelling the folder dialog restores the controls and returns;
                                // the saved-file table has already been cleared by then.
                                if (dlg.ShowDialog() != DialogResult.OK)
                                {
                                    statusPanel.Visible = false;
                                    doEnableUICtrls(true);
                                    return;
                                }
                                ScanProgressForm progress = new ScanProgressForm();
                                progress.onStop += new ScanProgressForm.stopScan(stopProcess);
                                progress.onClose += new ScanProgressForm.closeScanForm(enableMainWindow);

                                progress.sysLabelScanStatus.Text = "Extracting...";
                                progress.Text = "Extracting";

                                progress.SourceValue.Visible = true;
                                progress.SourceValue.Text = tvBackupFolderHierarchy.Nodes[0].FullPath.ToString();

                                progress.SourceFile.Visible = true;
                                progress.FileScannned.Visible = false;
                                progress.BackupFound.Visible = false;
                                progress.FilesFound.Visible = false;

                                progress.sysLabelFilesFound.Visible = false;
                                progress.DirectoriesFound.Visible = false;
                                progress.sysLabelbackupFound.Visible = false;
                                progress.sysLabelDirecoriesFound.Visible = false;

                                statusPanel.Visible = true;

                                FilePath = dlg.SelectedPath;
                                showSaveWindow();

                                FileGridView.ContextMenuStrip = null;

                                TapesSection childNode = null;

                                GlobalData.FileCount = 0;
                                // After a search, the grid's source and columns are cleared so
                                // OnFileSave can bind savedFileTable with its own columns.
                                if (GlobalData.SearchFlag)
                                {
                                    FileGridView.DataSource = null;
                                    FileGridView.Columns.Clear();
                                }

                                foreach (KeyValuePair<int, TapesSection> item in selectedFiles)
                                {
                                    progress.Show();
                                    count++;
                                    childNode = item.Value;
                                    DriveInfo info = new DriveInfo(FilePath);
                                    long lFreeSpace = info.AvailableFreeSpace;
                                    // An entry larger than the free space is skipped while the
                                    // loop goes on, and LowDiskSpace is reported once after the
                                    // loop. saveRootNodeDataEx returns at the first such entry
                                    // instead.
                                    if (lFreeSpace < (long)childNode.FileSize)
                                    {
                                        GlobalData.LowDiskSpace = true;
                                    }
                                    else
                                    {
                                        childNode.FileSave += new TapesSection.OnSave(OnFileSave);
                                        childNode.PercentDone += new TapesSection.OnPercentCompleted(progress.OnProgressChange);
                                        childNode.UpdatedFileCount += new TapesSection.OnUpdatedFileCount(progress.fileCountChange);
                                        childNode.ExtractTo(this.msBkUpFile, FilePath, childNode);
                                        progress.sysLabelPath.Text = FilePath;
                                        FileGridView.Controls.Remove(m_CheckboxHeader);
                                        checkCnt = 0;
                                    }
                                }

                                closeSaveWindow();

                                statusPanel.Visible = false;
                                progress.sysButtonStop.Text = "Close";
                                FileGridView.Controls.Remove(m_CheckboxHeader);
                                checkCnt = 0;

                                // count is set to the list size, so fFileCount is 100 whenever the
                                // list is non-empty, for example 4 / 4 × 100 = 100. The calls
                                // below then push the progress form to 100% through the last
                                // entry's attached handlers.
                                count = selectedFiles.Count;

                                float fFileCount = (float)count / (float)selectedFiles.Count * 100;
                                if (childNode != null)
                                {
                                    childNode.PercentDone((int)fFileCount, (ulong)count, (ulong)selectedFiles.Count);
                                    childNode.UpdatedFileCount(count);
                                }

                                GlobalData.FileCount = 0;

                                if (GlobalData.LowDiskSpace)
                                {
                                    ShowMessage("Not Enough Space Avilable.");
                                    GlobalData.LowDiskSpace = false;
                                }
                                else
                                {
                                    if (msBkUpFile.StopLoading)
                                    {
                                        progress.sysButtonStop.Text = "Close";
                                        statusPanel.Visible = false;
                                        progress.sysLabelScanStatus.Text = "Extraction Aborted By User.";
                                        ShowMessage("Extraction aborted by user.");

                                        GroupBox_FileView.Text = "Extracted files (" + selectedFiles.Count + ")";
                                    }
                                    else
                                    {
                                        progress.sysButtonStop.Text = "Close";
                                        statusPanel.Visible = false;
                                        progress.sysLabelScanStatus.Text = "Extraction completed successfully.";
                                        ShowMessage("Extraction completed successfully. The files are extracted at " + FilePath);
                                        GroupBox_FileView.Text = "Extracted files (" + selectedFiles.Count + ")";
                                    }
                                }

                                // Clearing selectedFiles means running the extraction again needs
                                // a new selection.
                                selectedFiles.Clear();
                            }
                            catch (Exception ex)
                            {
                                // Failures are logged, shown to the user, and the controls and
                                // save window are restored.
                                m_objLogFile.Error("gridPopupSave_Click()", ex);
                                ShowMessage("Extraction failed: " + ex.Message);
                                doEnableUICtrls(true);
                                closeSaveWindow();
                                statusPanel.Visible = false;
                            }
                        }
                        // Controls are re-enabled on the non-empty-selection path whether
                        // extraction went through Fileextractor or the folder path.
                        doEnableUICtrls(true);
                    }
                }
            }
        }
    }
}
