/*
 * Handles the main form's load, search, save, close and result-grid events for a backup-file
 * viewer. A load starts from a range dialog or a scan-options dialog that sets rangeFrom, rangeTo
 * and the file name, then calls one of the readers with m_bProcessFlag raised for the length of
 * the read; a close request during that time is turned into a stop. A search filters FileTable
 * into fileRows, and the grid then shows those rows in virtual mode: FileGridView_CellValueNeeded
 * pulls each cell from the TapesSection held in a row's FileData field. Check boxes in the tree
 * and the grid keep the selection in m_treeNodesList, SelectedItem and selectedFiles.
 */
#region HEADER
#region Namespaces

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using log4net;
using PrinoVex.Gadgets;
using PrinoVex.Zip;
using System.Text.RegularExpressions;
#endregion
#endregion

namespace PrinoVex.Product.BKFRepair
{
    public partial class BKFRepair : Form
    {
        /// <summary>
        /// Runs a range-based load. It asks for a range, asks again until the range is valid, and
        /// then reads the file with the main controls disabled.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Context menus stay disabled while the dialog is open, and each cancel path turns
            // them back on before it returns.
            doEnableContextMenues(false);
           
                OperationMode = "LOAD";

                PartailScanRange range = new PartailScanRange();
                DialogResult result = range.ShowDialog();

                if (result == DialogResult.Cancel)
                {
                    doEnableContextMenues(true);
                    return;
                }

                rangeFrom = Convert.ToInt32(range.RangeFrom.Value);
                rangeTo = Convert.ToInt32(range.RangeTo.Value);

                // A range is accepted only when rangeFrom is 0 or more and strictly less than
                // rangeTo. For example, 0 to 10 passes, while 5 to 5 or -1 to 10 shows an alert
                // and opens the dialog again.
                while (!(rangeFrom < rangeTo && rangeTo >= 0) || (rangeFrom < 0))
                {
                    Util.ShowAlert(Message.CAPTION, "Invalid Range.");

                    // The same dialog instance is shown again, so its controls still hold the
                    // values the user entered last time.
                    result = range.ShowDialog();

                    if (result == DialogResult.Cancel)
                    {
                        doEnableContextMenues(true);
                        return;
                    }

                    rangeFrom = Convert.ToInt32(range.RangeFrom.Value);
                    rangeTo = Convert.ToInt32(range.RangeTo.Value);

                }


                // The handlers are called directly to lock and unlock the UI around the read.
                // m_bProcessFlag is true only during readBKFFileForRangeBased, and
                // BKFRepair_FormClosing checks it.
                cmdDisableX_Click(sender, e);
                m_bProcessFlag = true;
                readBKFFileForRangeBased();
                m_bProcessFlag = false;
                cmdEnableX_Click(sender, e);
        }
        /// <summary>
        /// Shows the scan-options dialog and acts on its scanMode. DEEP and QUICK both call
        /// readBKFFile with QuickLoad set to match, RANGE calls readBKFFileForRangeBased, and any
        /// other non-null mode reads nothing but still re-enables the UI. BKFRepair_Shown calls
        /// this method, so the dialog appears as soon as the window is first shown.
        /// </summary>
        private void menu_detailedLoad_Click(object sender, EventArgs e)
        {
            try
            {
                doEnableContextMenues(false);
                // Puts back the placeholder text, which txtSearch_Click clears on the next click.
                txtSearch.Text = "<Search>";
                ScanOption scan = new ScanOption();
                scan.ShowDialog();
                // A null scanMode is treated like a cancel, which also keeps the CompareTo calls
                // below from running on null.
                if (scan.m_IsCanceled || scan.scanMode == null)
                {
                    doEnableContextMenues(true);
                    menu_detailedLoad.Enabled = true;
                    return;
                }

                OperationMode = "LOAD";
                // The readers are called with no arguments, so the range and the file name reach
                // them through these form fields.
                rangeFrom = scan.rangeFrom;
                rangeTo = scan.rangeTo;
                m_BkfFileName = scan.filePath;
                m_bProcessFlag = true;
                // CompareTo returns 0 only for an exact match, so the mode must be given as these
                // upper-case names.
                if (scan.scanMode.CompareTo("DEEP") == 0)
                {
                    QuickLoad = false;
                    readBKFFile();
                }
                else if (scan.scanMode.CompareTo("QUICK") == 0)
                {
                    QuickLoad = true;
                    readBKFFile();
                }
                else if (scan.scanMode.CompareTo("RANGE") == 0)
                {
                    readBKFFileForRangeBased();
                }
                m_bProcessFlag = false;
                cmdEnableX_Click(sender, e);
            }
            catch (Exception ex)
            {
                // Any exception from the dialog or from the readers is logged under this method's
                // name.
                m_objLogFile.Error("menu_detailedLoad_Click()",ex);
            }
        }

        #region Context Menues

        #region Context Menu : bkfFileMenu
        /// <summary>
        /// Opens the backup image linked to the selected tree node. The node's Tag holds an
        /// XmlNode, and its InnerText is passed to openBackUpFile. Child nodes loaded earlier under
        /// currentStartNode are cleared first.
        /// </summary>
        private void bkfFileMenu_OpenBkfFile_Click(object sender, EventArgs e)
        {
            TreeNode treenode = tvBackupFolderHierarchy.SelectedNode;
            XmlNode imgRef = treenode.Tag as XmlNode;

            bool triggerInitialFolder = false;

            if (currentStartNode != null)
            {
                currentStartNode.Nodes.Clear();
               
            }            
            openBackUpFile(imgRef.InnerText, treenode, triggerInitialFolder);
        }

        #endregion
        #endregion

        #region events

        #region Form event for the main form BackupManager_Load()
        private void BackupManager_Load(object sender, EventArgs e)
        {            
            doSplash();
        }
        #endregion
        #region Methods for seaching the backup files from the TOC hierarchy
        /// <summary>
        /// Searches file names in one of two ways. FileTable is first queried with a DataTable LIKE
        /// filter. If rows come back, the grid is rebuilt with fixed columns and switched to
        /// virtual mode, so each cell is fetched from fileRows when it is needed. If no rows come
        /// back but m_namesofFile has entries, a regular expression is run over those names
        /// instead. The matches are then bound through a small Check/FileName/FileSize table, and
        /// their sizes come from this.file.FileEntries.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            m_FileInodeCnt = 0;
           
            btnSearch.Enabled = false;
            // Virtual mode is switched off before the grid is cleared and unbound. The FileTable
            // branch switches it back on after it rebuilds the columns.
            FileGridView.VirtualMode = false;
            GlobalData.SearchFlag = true;
            

            FileGridView.DataSource = null;
            FileGridView.Refresh();

            if (FileGridView.Rows.Count > 0)
                FileGridView.Rows.Clear();


            // This table is used only by the regex branch, and it stores sizes in whole kilobytes.
            DataTable dt = new DataTable();
            dt.Columns.Add("Check", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("FileName", typeof(string));
            dt.Columns.Add("FileSize", typeof(ulong));
           
           
            // The user's * wildcard becomes the % wildcard of DataTable LIKE. For example, *.doc
            // becomes %.doc, and the filter below becomes [FileName] like '%%.doc%', which matches
            // any name that contains .doc.
            string searchText = txtSearch.Text.Replace('*', '%');
            
            try
            {
                // Square brackets are wrapped as [[] and []] so the filter expression reads them
                // as literal characters. Single quotes are doubled so the text stays inside the
                // string literal. The % added on both sides lets the text match anywhere in the
                // name.
                fileRows = FileTable.Select("[FileName] like '%" + Regex.Replace(searchText, @"[\[\]]", "[$0]").Replace("'", "''") + "%'");
                
                if (fileRows.Length == 0)
                {
                    // When LIKE finds nothing and there are no archive entry names, only the
                    // message and the result count are updated.
                    if (m_namesofFile.Count == 0)
                    {
                        lblPath.Text = "No files matched the given criteria";
                        GroupBox_FileView.Text = "Search Results (" + fileRows.Length + ")";
                    }
                    else
                    {
                        // checkCnt makes AddCheckBoxHeader run only on the first search. Later
                        // searches just untick the existing header box.
                        if (checkCnt == 0)
                        {
                            AddCheckBoxHeader();
                            checkCnt++;
                        }
                        else
                        {
                            if (m_CheckboxHeader.Checked)
                                m_CheckboxHeader.Checked = false;
                        }

                        // This pattern is escaped and only * is widened to .*, with no anchors. So
                        // rep*2 matches any name that contains rep followed later by 2, and case
                        // is ignored.
                        Regex r1 = new Regex(Regex.Escape(txtSearch.Text).Replace(@"\*", ".*"), RegexOptions.IgnoreCase);
                        for (int index = 0; index < m_namesofFile.Count; index++)
                        {
                            // Only the file-name part is matched, while the full name is kept as
                            // the key into FileEntries.
                            Match m1 = r1.Match(Path.GetFileName(m_namesofFile[index]));
                            try
                            {
                                if (m1.Success)
                                {
                                    DataRow r = dt.NewRow();
                                    r["Check"] = false;
                                    ZipFileEntry item = this.file.FileEntries[m_namesofFile[index]] as ZipFileEntry;
                                    r["FileName"] = Path.GetFileName(m_namesofFile[index]);
                                    // An entry smaller than 1024 bytes is raised to 1024 in its
                                    // own header, so it shows as at least 1 KB. For example, a
                                    // 300-byte entry is shown as 1.
                                    if (item.Header.UncompressedSize < 1024)
                                    {
                                        item.Header.UncompressedSize = 1024;
                                    }
                                    r["FileSize"] = Convert.ToUInt64(item.Header.UncompressedSize / 1024);

                                    dt.Rows.Add(r);

                                }
                            }
                            catch (Exception ex)
                            {               
                                m_objLogFile.Error("btnSearch_Click()", ex);
                            } 
                        }

                        if (dt.Rows.Count == 0)
                        {
                            lblPath.Text = "No files matched the given criteria";
                        }

                        GroupBox_FileView.Text = "Search Results (" + dt.Rows.Count + ")";
                        // Binding the DataTable makes the grid create its columns from the table.
                        // Check is made narrow and given no header text so it sits under the
                        // check-box header.
                        FileGridView.DataSource = dt;
                        FileGridView.Columns["Check"].Width = 24;
                        FileGridView.Columns["Check"].HeaderText = "";
                    }

                   
                }
                else
                {
                    if (checkCnt == 0)
                    {
                        AddCheckBoxHeader();
                        checkCnt++;
                    }

                    if (fileRows == null || fileRows.Length == 0)
                    {
                        GroupBox_FileView.Text = "Search Results (" + 0 + ")";
                    }
                    else
                    {
                        // Every check flag in FileTable is cleared before the new result is shown,
                        // because in virtual mode the check column reads column 0 of each fileRows
                        // row.
                        foreach (DataRow r in FileTable.Rows)
                        {
                            if ((bool)r[0])
                                r[0] = false;
                        }

                        lblPath.Text = "";

                        if (fileRows != null)
                            GroupBox_FileView.Text = "Search Results (" + fileRows.Length + ")";
                        else
                            GroupBox_FileView.Text = "Search Results (0)";


                        // The grid is rebuilt with eight columns in a fixed order.
                        // FileGridView_CellContentClick depends on column 0 being the check box
                        // and column 2 being FileName.
                        FileGridView.Rows.Clear();
                        FileGridView.Columns.Clear();
                        DataGridViewCheckBoxColumn checkColumn = new DataGridViewCheckBoxColumn();
                        checkColumn.Name = "check";
                        DataGridViewImageColumn iconColumn = new DataGridViewImageColumn();
                        iconColumn.Name = "Icon";
                        FileGridView.Columns.Add(checkColumn);
                        FileGridView.Columns.Add(iconColumn);
                        FileGridView.Columns.Add("FileName", "FileName");
                        FileGridView.Columns.Add("Size", "Size");
                        FileGridView.Columns.Add("FileType", "FileType");
                        FileGridView.Columns.Add("FileData", "FileData");
                        FileGridView.Columns.Add("Modified On", "Modified On");
                        FileGridView.Columns.Add("INode", "INode");

                        // The handler is removed before it is added, so repeated searches never
                        // subscribe it twice.
                        if (FileGridView.VirtualMode == false)
                        {
                            FileGridView.VirtualMode = true;
                            FileGridView.CellValueNeeded -= new DataGridViewCellValueEventHandler(FileGridView_CellValueNeeded);
                            FileGridView.CellValueNeeded += new DataGridViewCellValueEventHandler(FileGridView_CellValueNeeded);
                        }

                        FileGridView.Columns["FileData"].Visible = false;
                        FileGridView.Columns["FileType"].Visible = false;

                        FileGridView.ContextMenuStrip = ContextMenu_GridPopup;

                        FileGridView.Columns["FileName"].HeaderText = "File Name";
                        FileGridView.Columns["FileData"].HeaderText = "File Data";
                        FileGridView.Columns["Size"].HeaderText = "Size (Bytes)";
                        FileGridView.Columns["Modified On"].HeaderText = "Modified On";
                        FileGridView.Columns["Icon"].Width = 40;
                        FileGridView.Columns["Icon"].HeaderText = "";
                        FileGridView.Columns["check"].Width = 14;
                        FileGridView.Columns["check"].HeaderText = "";
                        FileGridView.Columns["Size"].Width = 100;
                        FileGridView.Columns["Size"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                        // Setting RowCount makes virtual mode ask for cell values, one row for
                        // each fileRows entry.
                        FileGridView.RowCount = fileRows.Length;
                        FileGridView.Columns["INode"].Visible = false;
                        FileGridView.Refresh();

                    } 
                }
            }
            catch (Exception ex)
            {               
                m_objLogFile.Error("btnSearch_Click()", ex);
            } 

            // Runs after a success and after a logged failure alike. It re-enables the search
            // button, puts back the placeholder and re-enables the grid.
            btnSearch.Enabled = true;
            txtSearch.Text = "<Search>";
            FileGridView.Enabled = true;
        }

        /// <summary>
        /// A new row gets false in its first cell when that cell holds Boolean values, so the check
        /// box starts unticked. Cells of other types are left alone, and any exception is ignored.
        /// </summary>
        private void FileGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            try
            {
                if (FileGridView[0, e.RowIndex].ValueType.Name.ToString() == "Boolean")
                {
                    FileGridView[0, e.RowIndex].Value = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Supplies cell values in virtual mode, chosen by column name, from fileRows[e.RowIndex].
        /// The FileData field of that row holds a TapesSection. btnSearch_Click sets RowCount to
        /// fileRows.Length, which keeps the requested row index inside fileRows.
        /// </summary>
        private void FileGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            try
            {
                 if ( FileGridView.Columns[e.ColumnIndex].Name == "Icon" )
                {
                    var data = fileRows[e.RowIndex]["FileData"] as TapesSection;
                    Icon iconForFile;
                    // getFileExtension returns an icon for the section name through its out
                    // parameter. A null icon leaves the cell empty.
                    getFileExtension(data.Name, out iconForFile);
                    if (iconForFile != null)
                        e.Value = iconForFile;
                }
                 else if ( FileGridView.Columns[e.ColumnIndex].Name == "Size" )
                 {
                     var data = fileRows[e.RowIndex]["FileData"] as TapesSection;
                     // As in the search table, a size under 1024 is raised to 1024 on the
                     // TapesSection itself, so the change stays for later reads of the same
                     // section.
                     if (data.FileSize < 1024)
                     {
                         data.FileSize = 1024;
                     }
                     e.Value = data.FileSize;
                 }
                 else if (FileGridView.Columns[e.ColumnIndex].Name == "Modified On")
                 {
                     var data = fileRows[e.RowIndex]["FileData"] as TapesSection;
                     e.Value = data.CreationDate;
                 }
                 else if (FileGridView.Columns[ e.ColumnIndex ].Name == "check" )
                 {
                     DataRow dr = fileRows[e.RowIndex];
                     // The check value comes from column 0 of the underlying row, which
                     // btnSearch_Click resets to false before each search.
                     e.Value = dr.ItemArray[0];
                 }
                 else if (FileGridView.Columns[e.ColumnIndex].Name == "INode")
                 {
                     // INode is the row position counted from one, so row 0 reports 1. It is not
                     // read from the data.
                     e.Value = e.RowIndex + 1;
                 }
                 else if (FileGridView.Columns[e.ColumnIndex].Name == "FileName")
                     e.Value = fileRows[e.RowIndex][FileGridView.Columns[e.ColumnIndex].Name];

                
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("FileGridView_CellValueNeeded()",ex);
            }
        }

        #endregion
        #region Method for the text changed behavior

        /// <summary>
        /// Clicking the box clears it. This removes the placeholder, and also any text already
        /// typed.
        /// </summary>
        private void txtSearch_Click(object sender, EventArgs e)
        {
            txtSearch.Text = "";
        }

        #endregion
        #region Method for the close menu 
        /// <summary>
        /// Close raises FormClosing, and BKFRepair_FormClosing can cancel it.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion
        #region method for the context menues Opening (context.BKFFile_opening)

        private void ContextMenu_BKFFile_Opening(object sender, CancelEventArgs e)
        {
            
        }

        #endregion
        #region Method for the event of context.BKFFile_remove_bkf_files (context.RemoveBKF.popup)

        private void ContextMenu_RemoveBKFFilePopup_Click(object sender, EventArgs e)
        {
            
        }
        #endregion
        #region Methods for save files (for context.File_save_file)



        /// <summary>
        /// Walks a tree node and its tagged descendants, depth first. A DataSetNamePath section
        /// replaces pathToSave with its own name, trailing spaces removed, plus a backslash, and
        /// its children receive that path. A stream or image section is extracted from msBkUpFile
        /// into the current path, with its save, percent and file-count events wired to OnFileSave
        /// and to the progress form.
        /// </summary>
        private void saveFolderData(TreeNode treeNode, string pathToSave, ScanProgressForm progress)
        {
            try
            {
                TapesSection sec = null;
                sec = treeNode.Tag as TapesSection;
                // Every TapesSection visited gets CreateFolder set, whatever its type.
                if (sec != null)
                    sec.CreateFolder = true;

                if (sec != null && sec.Type == DataSetType.DataSetNamePath)
                {
                    string folderName = sec.Name;

                    string actualFolderName = folderName.TrimEnd(new char[] { ' ' });

                    // The incoming path is replaced, not extended. For example, a section named
                    // "Docs  " gives Docs\ as the path for this node's children.
                    pathToSave = actualFolderName + "\\";

                }


                if (sec != null && (sec.Type == DataSetType.StreamDataSet || sec.Type == DataSetType.ImageDataSet) )
                {
                    sec.FileSave += new TapesSection.OnSave(OnFileSave);
                    sec.PercentDone += new TapesSection.OnPercentCompleted(progress.OnProgressChange);
                    sec.UpdatedFileCount += new TapesSection.OnUpdatedFileCount(progress.fileCountChange);
                    // The progress-form handlers are removed before they are added, so visiting
                    // many sections never subscribes them more than once to the same form.
                    progress.onStop -= new ScanProgressForm.stopScan(stopProcess);
                    progress.onStop += new ScanProgressForm.stopScan(stopProcess);
                    progress.onClose -= new ScanProgressForm.closeScanForm(enableMainWindow);
                    progress.onClose += new ScanProgressForm.closeScanForm(enableMainWindow);
                    sec.ExtractTo(msBkUpFile, pathToSave, sec);
                    // Setting these delegates to null drops every handler attached to the section
                    // once its extraction returns.
                    sec.FileSave = null;
                    sec.PercentDone = null;
                    sec.UpdatedFileCount = null;
               
                }

                

                // A child with no Tag is skipped, and so is its whole subtree.
                foreach (TreeNode node in treeNode.Nodes)
                {
                    if (node.Tag != null)
                        saveFolderData(node, pathToSave, progress);
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged. An exception stops the walk of this node's
                // remaining children, but control returns normally to the parent's loop, which
                // goes on with the next sibling.
                m_objLogFile.Error("MSBackupManager -> saveFolderData() ->"	
				                + ex.StackTrace);
            }
        }
       

        /// <summary>
        /// Shows a save dialog filtered to .bkf files. A cancel returns, and any exception raised
        /// while setting up or showing the dialog is ignored.
        /// </summary>
        private void SaveAsBKF_Click(object sender, EventArgs e)
        {
            SaveFileDialog savedialog = null;

            try
            {   
                savedialog = new SaveFileDialog();
                savedialog.AddExtension = true;
                savedialog.CheckFileExists = false;
                savedialog.CheckPathExists = true;
                savedialog.DefaultExt = "*.bkf";
                savedialog.Filter = "Windows Backup Files (*.bkf)|*.bkf|Veritas Backup Files (*.bkf)|*.bkf|All files(*.*)|*.*";
                
                DialogResult result = savedialog.ShowDialog();
                if (result == DialogResult.Cancel)
                {
                    return;
                }
                
            }
            catch
            {
            }


        }
       
        #endregion

        #region "Help Menu Methods"

        /// <summary>
        /// Starts the product website through the shell. Any failure to start it is ignored.
        /// </summary>
        private void exchangeBKFRepairToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(Message.EXCHANGEBKFWEBSITE);
            }
            catch (Exception)
            {
            }
        }
        private void activateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Util.ActivateProduct(Message.PRODUCTNAME);
        }


        #endregion
        #endregion

        #region Background Threading

        /// <summary>
        /// Background-worker body for saving. It clears savedFileTable and resets
        /// TapesSection.StopSaving. It then asks for a start node and a destination folder, and
        /// calls saveFolderNodeData with a subfolder path named after the current time.
        /// </summary>
        private void workerThread_DoWork(object sender,   DoWorkEventArgs e)
        {
            if (savedFileTable != null)
                if (savedFileTable.Rows.Count > 0)
                    savedFileTable.Rows.Clear();

            try
            {
               
                // StopSaving is set through the type name, so clearing it here resets the flag for
                // all sections before the save begins.
                TapesSection.StopSaving = false;
                OperationMode = "SAVE";
                TreeNode start = tvBackupFolderHierarchy.SelectedNode;
                if (start == null)
                {
                    Util.ShowAlert(Message.CAPTION, "Please select a folder from the hierarchy.");
                    return;
                }
                FolderBrowserDialog folderSelector = new   FolderBrowserDialog();

                if (folderSelector.ShowDialog() != DialogResult.OK)
                    return;
                // The current time, in the local culture's format, with / and : replaced by _,
                // names the output folder. Any other separator the culture uses is kept as it is.
                String   dt =   DateTime.Now.ToString();
                dt = dt.Replace('/', '_');
                dt = dt.Replace(':', '_');
                String pathToSave = folderSelector.SelectedPath + "\\" + dt;
                statusPanel.Visible = true;
                showSaveWindow();
                saveFolderNodeData(start, pathToSave);
                

            }
            catch (Exception ex)
            {
                // On any exception the save window is closed, and the exception itself is not
                // logged.
                closeSaveWindow();
            }
        }
        #endregion

        #region "When Closing "
       

        /// <summary>
        /// While m_bProcessFlag is set, a close is cancelled and btnStop_Click is called instead,
        /// so the user has to close again after the work stops. Otherwise the user is asked to
        /// confirm, and a confirmed close disposes the browser control and deletes the directory
        /// that contains TempPath.
        /// </summary>
        private void BKFRepair_FormClosing( object sender, FormClosingEventArgs e )
        {


            try
            {
                if (m_bProcessFlag)
                {
                    e.Cancel = true;

                    btnStop_Click(sender, e);

                    return;
                }

                if (Util.ShowAlert(Message.CAPTION, "Are you sure you would like to close the PrinoVex BKF Viewer? Click Yes to close or No to continue. ", Choice.AGREENO) == DialogResult.No)
                    e.Cancel = true;



                if (!e.Cancel)
                {


                    if (TempPath != null)
                    {
                        this.FileBrowser.Dispose();
                        // TempPath is treated as a file path, so its parent directory is what gets
                        // removed. For example, C:\tmp\x\page.htm deletes C:\tmp\x and everything
                        // inside it, recursively. FileBrowser is disposed before the delete.
                        TempPath = Path.GetDirectoryName(TempPath);
                        Directory.Delete(TempPath, true);
                    }

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("BKFRepair_FormClosing()",ex);
            }

            
        }
        #endregion


        #region Right Clicking on the Datagrid
        /// <summary>
        /// A right-click while the grid is bound to savedFileTable disables the grid's popup menu,
        /// and this handler never enables it again.
        /// </summary>
        private void FileGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (FileGridView.DataSource != null)
            {
                if (FileGridView.DataSource.Equals(savedFileTable))
                {
                    if (e.Button == MouseButtons.Right)
                        this.ContextMenu_GridPopup.Enabled = false;
                }
            }
        } 
        #endregion

        #region TreeView

        /// <summary>
        /// Keeps the tree selection lists in step with the check boxes. Checking a node that is
        /// already in m_treeNodesList removes it instead of adding it a second time. Otherwise the
        /// node's full path goes to SelectedItem when m_DataGridFlag is set, or the node itself
        /// goes to m_treeNodesList. Only direct children are removed from m_treeNodesList below;
        /// deeper descendants are left untouched.
        /// </summary>
        private void tvBackupFolderHierarchy_AfterCheck_1(object sender, TreeViewEventArgs e)
        {
            // Any tree check ends search mode.
            GlobalData.SearchFlag = false;
            if (e.Node.Checked)
            {
                
                if (m_treeNodesList.Contains(e.Node))//..DO NOT Duplicate
                    m_treeNodesList.Remove(e.Node);
                else
                {
                    if (m_DataGridFlag)
                    {
                        if (!SelectedItem.Contains(e.Node.FullPath))
                            SelectedItem.Add(e.Node.FullPath);
                    }
                    else
                        m_treeNodesList.Add(e.Node);
                }

                //..When Parent Folder is Saved,Delete all Sub Folders
                foreach (TreeNode subNode in e.Node.Nodes )
                {
                    if (m_treeNodesList.Contains(subNode))
                        m_treeNodesList.Remove(subNode);
                }         
                
                
            }
            else
            {
                
                // Unchecking removes the node from both lists and drops its direct children from
                // m_treeNodesList.
                if (m_treeNodesList.Contains(e.Node))
                    m_treeNodesList.Remove(e.Node);
                if (SelectedItem.Contains(e.Node.FullPath))
                {
                    SelectedItem.Remove(e.Node.FullPath);
                }
                foreach (TreeNode subNode in e.Node.Nodes)
                {
                    if (m_treeNodesList.Contains(subNode))
                        m_treeNodesList.Remove(subNode);
                }
            }
        }


        #endregion

        #region Write Log
        /// <summary>
        /// Appends one line to ErrorWarnings.log in the executing assembly's folder. The file is
        /// created if it does not exist, because the writer opens it in append mode.
        /// </summary>
        public   void WriteLog( string   Message )
{
    string   Log = Path.GetDirectoryName( System.Reflection.Assembly.GetExecutingAssembly()
            .Location ) + "\\ErrorWarnings.log";

    StreamWriter   SW = new   StreamWriter( Log,true );
    SW.WriteLine( Message );
    SW.Close();
                  
    }
        #endregion

        /// <summary>
        /// Window messages with code 164 are swallowed here and never reach the base form. All
        /// other messages get the default handling.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 164)
            {

            }
            else
                base.WndProc(ref m);
        } 

        /// <summary>
        /// Opens the load dialog as soon as the form is first shown.
        /// </summary>
        private void BKFRepair_Shown(object sender, EventArgs e)
        {
            menu_detailedLoad_Click(sender, e);
        }

        /// <summary>
        /// Opens the online purchase page in the named browser process through shell execute.
        /// ErrorDialog, with this form as parent, lets the system show its own error box if the
        /// process cannot start, and the exception is then ignored.
        /// </summary>
        private void MenuStrip_Buy_Click(object sender, EventArgs e)
        {
            ProcessStartInfo pStartInfo = new ProcessStartInfo("iexplore.exe",
              Message.ONLINEBUYSITE);
            pStartInfo.UseShellExecute = true;
            pStartInfo.ErrorDialog = true;
            pStartInfo.ErrorDialogParentHandle = this.Handle;
            try
            {
                System.Diagnostics.Process.Start(pStartInfo);
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Handles clicks in the result grid. For the check column, it commits the pending edit and
        /// then adds or removes the FileName cell value in SelectedItem. It also updates
        /// selectedFiles, keyed by the INode value. For the FileName column, it previews a file
        /// whose extension is in the AddFileTypes list by extracting its TapesSection into the
        /// application-data folder and pointing FileBrowser at it. The grid is disabled during the
        /// work and re-enabled after a success or a failure.
        /// </summary>
        private void FileGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                
                if (e.ColumnIndex == 0)
                {

                    // Committing first makes the cell's Value hold the new check state instead of
                    // the state before the click.
                    if (FileGridView.IsCurrentCellDirty)
                    {
                        FileGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    } 
                    // Column 2 is FileName in the layout that btnSearch_Click builds.
                    if (  FileGridView[e.ColumnIndex, e.RowIndex].Value.ToString() == "True")
                    {
                        SelectedItem.Add(FileGridView[2, e.RowIndex].Value.ToString());
                    }
                    else
                    {
                        SelectedItem.Remove(FileGridView[2, e.RowIndex].Value.ToString());
                    }
                    

                }

                FileGridView.Enabled = false;
                // The clicked cell is made read-only, whatever column it is in.
                FileGridView[e.ColumnIndex, e.RowIndex].ReadOnly = true;

                if (e.ColumnIndex == 2 && e.RowIndex >= 0)
                {
                    ListDictionary fileTypes = null;
                    AddFileTypes(out fileTypes);

                    string fileName = FileGridView.SelectedRows[0].Cells["FileName"].Value as string;

                    // The extension is upper-cased before the lookup, so only upper-case keys in
                    // fileTypes can match.
                    if (fileTypes.Contains(Path.GetExtension(fileName).ToUpper()))
                    {
                        var data = FileGridView.SelectedRows[0].Cells["FileData"].Value as TapesSection;
                        string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        // Processed is cleared on both sides of ExtractTo and FileSave is set to
                        // null, so this extraction calls no save handler.
                        data.Processed = false;
                        data.FileSave = null;

                        data.ExtractTo(msBkUpFile, appDataPath, data);
                        data.Processed = false;

                        // The browser is pointed at the application-data folder joined with the
                        // section name.
                        appDataPath = appDataPath + "\\" + data.Name;

                        FileBrowser.Navigate(appDataPath);
                    }
                    else
                    {
                        if (fileName.ToUpper().Contains(".DOC") ||
                            fileName.ToUpper().Contains(".XLS") ||
                            fileName.ToUpper().Contains(".PPT") ||
                            fileName.ToUpper().Contains(".PDF") ||
                            fileName.ToUpper().Contains(".DOCX") ||
                            fileName.ToUpper().Contains(".PPTX") ||
                            fileName.ToUpper().Contains(".XLSX") ||
                            fileName.ToUpper().Contains(".ODT"))
                            
                            if (m_IsDemoVersion)
                            {
                                Util.ShowAlert(Message.CAPTION, "This feature is available in Registered Version.");
                            }
                    }
                }
                else if (e.ColumnIndex == 0)
                {
                    // selectedFiles is keyed by the INode cell, which in virtual mode is the row
                    // position counted from one. Unticking removes the key only if it is present.
                    bool selected = (bool)FileGridView[0, e.RowIndex].Value;
                    if (!selected)
                    {
                        FileGridView[0, e.RowIndex].Value = false;
                        string fileName = FileGridView["FileName", e.RowIndex].Value as string;
                        int iNode = (int)FileGridView["INode", e.RowIndex].Value;

                        if (selectedFiles.ContainsKey(iNode))
                        {
                            selectedFiles.Remove(iNode);
                        }
                    }
                    else
                    {
                        FileGridView[0, e.RowIndex].Value = true;
                        string fileName = FileGridView["FileName", e.RowIndex].Value as string;
                        TapesSection data = FileGridView["FileData", e.RowIndex].Value as TapesSection;
                        int iNode = (int)FileGridView["INode", e.RowIndex].Value;
                        selectedFiles.Add(iNode, data);
                    }
                }
                FileGridView.Enabled = true;
            }
            catch (Exception ex)
            {
                // The grid is re-enabled in the catch as well, so it stays usable after any
                // failure.
                m_objLogFile.Error("FileGridView_CellContentClick()", ex);
                FileGridView.Enabled = true;
            }
        }

        private void CellClick(int p1, int p2)
        {
            
        }
    }
}
