/*
 * Loading, extracting and zip-listing code of the BKFRepair form. readBKFFile chooses the .bkf
 * file and resets the tree, the file table and the volume counter. It then hands the path and a
 * new root node to openBackUpFile. populateDeepFolder hangs each folder under its volume node,
 * reusing nodes through that volume's folderData dictionary. saveFolderNodeData runs extraction
 * under a progress form whose Stop and Close buttons call back into this form. addRowToTable fills
 * the zip list from entry headers.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

namespace PrinoVex.Product.BKFRepair
{
    public partial class BKFRepair : System.Windows.Forms.Form
    {
        public delegate void MoveProgBar(int value);

        // backing fields of m_IsDemoVersion and m_IsViewer
        private bool q;
        private bool r;

        #region Loading
        /// <summary>
        /// Opens m_BkfFileName (asking for a file when none was chosen) under a new root node of the tree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readBKFFile()
        {
            try
            {
                // An empty name means no file was chosen beforehand. If the dialog is cancelled,
                // the load menus are re-enabled and the method returns before the
                // doEnableContextMenues and enableButtons calls at its end.
                if (string.IsNullOrEmpty(m_BkfFileName))
                {
                    using (OpenFileDialog dlg = new OpenFileDialog())
                    {
                        dlg.Filter = "Backup files (*.bkf)|*.bkf|All files (*.*)|*.*";
                        if (dlg.ShowDialog() != DialogResult.OK)
                        {
                            doEnableContextMenues(true);
                            menu_detailedLoad.Enabled = MenuItem_Load.Enabled = MenuStrip_load.Enabled = true;
                            return;
                        }
                        m_BkfFileName = dlg.FileName;
                    }
                }
                string fileName = m_BkfFileName;
                // Cleared once taken, so the next call asks for a file again unless a name is set
                // first.
                m_BkfFileName = null;
                // Cleared before reading starts, so a stop request left over from an earlier run
                // is not seen by this one.
                GlobalData.StopProcessing = false;

                // The root node's Tag holds the full path as the text of a detached BKFFile
                // element. The node's caption shows only the file name.
                XmlElement fileTag = new XmlDocument().CreateElement("BKFFile");
                fileTag.InnerText = fileName;
                bkfRootNode = new TreeNode(Path.GetFileName(fileName));
                bkfRootNode.Tag = fileTag;
                bkfRootNode.ContextMenuStrip = ContextMenu_BKFFile;
                bkfRootNode.ImageIndex = bkfRootNode.SelectedImageIndex = 5;
                tvBackupFolderHierarchy.Nodes.Clear();
                tvBackupFolderHierarchy.Nodes.Add(bkfRootNode);
                FileTable.Rows.Clear();
                // -1 means no volume has been counted yet. populateDeepFolder ignores folders
                // while the count is below zero.
                VolumeCount = -1;

                openBackUpFile(fileName, bkfRootNode, QuickLoad);
                bkfRootNode.Expand();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("readBKFFile()", ex);
            }
            doEnableContextMenues(true);
            enableButtons();
        }

        /// <summary>
        /// Opens the file reading only the part from rangeFrom to rangeTo percent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readBKFFileForRangeBased()
        {
            // QuickLoad is left true after the load. readBKFFile passes it on to openBackUpFile.
            QuickLoad = true;
            readBKFFile();
        }

        /// <summary>
        /// Hands the reader's set, volume, folder and file events to the form's handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void registerEvents()
        {
            // The first five handlers are assigned, replacing any earlier one. The last three are
            // added with +=, so each further call adds another handler and they then fire once
            // more per call.
            msBkUpFile.SetCountChange = new BKFFile.OnSetCountChange(OnSetcountChange);
            msBkUpFile.VolumeCountChange = new BKFFile.OnVolumeCountChange(OnVolumeCountChange);
            msBkUpFile.FolderCountChange = new BKFFile.OnFolderCountChange(OnFolderCountChange);
            msBkUpFile.FileCountChange = new BKFFile.OnFileCountChange(OnFileCountChange);
            msBkUpFile.AnalysingSet = new BKFFile.OnAnalysisingSet(OnAnalysingSet);
            msBkUpFile.RefreshUI += new BKFFile.OnRefreshUI(OnRefreshUI);
            msBkUpFile.ExchangeBackup += new BKFFile.OnExchangeBackup(OnExchangeBackup);
            msBkUpFile.OnProgressChange += new BKFFile.ProgressChange(OnProgressChange);
        }

        /// <summary>
        /// One tree node per component of the folder's path, under the volume node; the last one is tagged with the folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void populateDeepFolder(string name, int volumeCount, TreeNode volumeNode, TapesSection node)
        {
            if (volumeNode == null || volumeCount < 0)
                return;
            // Keys are paths built from the volume root, with one dictionary per volume, so the
            // same path in two volumes gets two separate nodes.
            ListDictionary folders = folderData[volumeCount];
            TreeNode parent = volumeNode;
            string path = "";
            // For example, "Docs\Work\" yields the keys "\Docs" and "\Docs\Work". A later
            // "Docs\Old\" finds "\Docs" and adds only Old under it. Empty parts from a trailing or
            // doubled separator are dropped.
            foreach (string part in name.Split(new char[] { '\\', '\0' }, StringSplitOptions.RemoveEmptyEntries))
            {
                path += "\\" + part;
                TreeNode folderNode = folders[path] as TreeNode;
                if (folderNode == null)
                {
                    folderNode = new TreeNode(part, 1, 1);
                    parent.Nodes.Add(folderNode);
                    folders[path] = folderNode;
                }
                parent = folderNode;
            }
            // If the name has no parts, parent is still the volume node, and the volume node's Tag
            // is replaced by the folder.
            parent.Tag = node;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollapseChildNode()
        {
            // Collapses only the nodes three levels below currentStartNode (set, volume, folder).
            // Deeper nodes keep their own expanded state.
            if (currentStartNode == null)
                return;
            foreach (TreeNode setNode in currentStartNode.Nodes)
                foreach (TreeNode volumeNode in setNode.Nodes)
                    foreach (TreeNode folderNode in volumeNode.Nodes)
                        folderNode.Collapse();
        }
        #endregion

        #region Saving
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showSaveWindow()
        {
            // Switches the file view panel to show the file being saved.
            statusPanel.Visible = true;
            this.GroupBox_FileView.Text = "File being saved";
        }

        /// <summary>
        /// Extracts the folder of node, and its checked sub-folders, into targetPath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveFolderNodeData(TreeNode node, string targetPath)
        {
            // The progress form is shown modelessly. Its Stop button calls stopProcess and closing
            // it calls enableMainWindow.
            ScanProgressForm progress = new ScanProgressForm();
            progress.Text = "Extracting";
            progress.sysLabelScanStatus.Text = "Extracting...";
            progress.onStop += new ScanProgressForm.stopScan(stopProcess);
            progress.onClose += new ScanProgressForm.closeScanForm(enableMainWindow);
            progress.Show();
            try
            {
                // CreateDirectory also creates any missing parent folders and does nothing if the
                // folder already exists.
                Directory.CreateDirectory(targetPath);
                saveRootNodeDataEx(node, targetPath, progress);
                // Whether the run was stopped is read from TapesSection.StopSaving after
                // saveRootNodeDataEx returns.
                progress.sysLabelScanStatus.Text = TapesSection.StopSaving ? "Extraction Aborted By User" : "Extraction Completed";
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("saveFolderNodeData()", ex);
                progress.sysLabelScanStatus.Text = "Extraction failed.";
                ShowMessage("Extraction failed: " + ex.Message);
            }
            // Reached on success and on failure alike, so the user closes the form with the same
            // button either way.
            progress.sysButtonStop.Text = "Close";
        }
        #endregion

        #region Zip
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EventRegisterForZip(ScanProgressForm progress)
        {
            // These three are assigned with =, replacing whatever handlers file had. The progress
            // form's events below are added with +=.
            file.PercentDone = new PrinoVex.Zip.ZipFile.OnPercentCompleted(progress.OnProgressChange);
            file.FileCount = new PrinoVex.Zip.ZipFile.OnPercentCompletedforZip(progress.fileCountChange);
            file.FileSave = new PrinoVex.Zip.ZipFile.FileSaved(OnFileSave);
            progress.onStop += new ScanProgressForm.stopScan(stopProcess);
            progress.onClose += new ScanProgressForm.closeScanForm(enableMainWindow);
        }

        /// <summary>
        /// A row of the zip file list: name, size and the modified date of its DOS date and time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addRowToTable(PrinoVex.Zip.ZipFileEntry entry)
        {
            Icon icon;
            getFileExtension(entry.FileName, out icon);
            DataRow row = dtFiles.NewRow();
            row["Check"] = false;
            row["Icon"] = icon;
            row["FileName"] = entry.FileName;
            row["Size(byte)"] = Convert.ToString(entry.Header.UncompressedSize);
            // Casting to ushort keeps the 16 DOS bits. In the date, bits 15-9 are years after
            // 1980, 8-5 the month and 4-0 the day. In the time, bits 15-11 are the hour, 10-5 the
            // minute and 4-0 the seconds divided by 2. For example, time 0x6B2F gives 13, 25 and
            // 15*2 = 30, that is 13:25:30.
            int date = (ushort)entry.Header.LastModFileDate, time = (ushort)entry.Header.LastModFileTime;
            try
            {
                row["Modified On"] = new DateTime(1980 + (date >> 9), (date >> 5) & 15, date & 31, time >> 11, (time >> 5) & 63, (time & 31) * 2);
            }
            catch (ArgumentOutOfRangeException)
            {
                // A zero or damaged date, such as month 0, makes the DateTime constructor throw,
                // so MinValue is shown instead.
                row["Modified On"] = DateTime.MinValue;
            }
            dtFiles.Rows.Add(row);
        }
        #endregion
    }
}
