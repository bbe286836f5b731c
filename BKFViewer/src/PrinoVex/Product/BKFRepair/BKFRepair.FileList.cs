/*
 * Drives the backup viewer form's file listing and extraction in two modes, chosen by
 * m_DataGridFlag. In zip-entry mode, a tree selection lists the matching keys of file.FileEntries
 * into dtFiles, and grid edits are passed to ZipFileView. In tape mode, fillList expands the
 * selected node's TapesSection into the fileData table, and checking a row records its section in
 * selectedFiles, keyed by the row's INode. In zip mode, Fileextractor runs CollectSelectedEntries
 * on a thread to turn SelectedItem into full paths in ItemList, joins it, and then writes each
 * entry's bytes into a folder the user picks while a progress form is updated. The remaining
 * handlers close the backup, remove tree nodes, open help or the website, exit and load, with
 * m_bProcessFlag marking when work is running.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace PrinoVex.Product.BKFRepair
{
    public partial class BKFRepair : Form
    {
        /// <summary>
        /// Extracts the chosen zip-style entries to a folder the user picks and reports progress
        /// through a ScanProgressForm and the file object's callbacks. Everything after the thread
        /// start runs only when m_DataGridFlag is set; otherwise the collector thread is started
        /// and left to finish on its own. Any exception is logged and not rethrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Fileextractor()
        {
            try
            {
                
                ScanProgressForm progressForm = new ScanProgressForm();
                progressForm.Text = "Extracting";
                // CollectSelectedEntries fills ItemList on a worker thread while the progress form
                // is set up; it is handed the progress form but never reads it.
                Thread ExtractThread = new Thread(CollectSelectedEntries);
                ExtractThread.Start(progressForm);

                // This local byte buffer hides the fileData DataTable field that the grid code
                // binds, so nothing here touches the grid's table.
                byte[] fileData = null;
                int savedFileCount = 0;
                int totalCount = 0;
                // Both stop flags are cleared first, so an abort left over from an earlier run
                // does not end this one at its first item.
                GlobalData.StopProcessing = false;
                file.StopLoading = false;
                #region Load all the data grid.
                if (m_DataGridFlag)
                {
                    progressForm.sysLabelScanStatus.Text = " ";
                    EventRegisterForZip(progressForm);
                    progressForm.SourceValue.Visible = true;
                    // The source label shows the full path of the first top-level tree node.
                    progressForm.SourceValue.Text = tvBackupFolderHierarchy.Nodes[0].FullPath.ToString();

                    progressForm.SourceFile.Visible = true;
                    progressForm.FileScannned.Visible = false;
                    progressForm.BackupFound.Visible = false;
                    progressForm.FilesFound.Visible = false;
                    progressForm.sysLabelFilesFound.Visible = false;
                    progressForm.DirectoriesFound.Visible = false;
                    progressForm.sysLabelbackupFound.Visible = false;
                    progressForm.sysLabelDirecoriesFound.Visible = false;


                    // The folder dialog is modal on the UI thread while the collector keeps
                    // working in the background.
                    FolderBrowserDialog fb = new FolderBrowserDialog();
                    if (fb.ShowDialog() == DialogResult.OK)
                    {
                        string destinationPath = null;
                        // The join must come before the loop so that it sees ItemList only after
                        // every matching path has been added.
                        ExtractThread.Join();
                        foreach (string item in ItemList)
                        {
                            // The stop flag is checked once per item, so a stop request takes
                            // effect between files, never in the middle of one.
                            if (GlobalData.StopProcessing == true)
                            {
                                progressForm.sysButtonStop.Text = "Close";
                                progressForm.sysLabelPath.Text = item;
                                progressForm.sysLabelScanStatus.Text = "Extraction Aborted By User";
                                // On abort the list is emptied and the UI is put back: buttons and
                                // context menus enabled, status panel hidden and the process flag
                                // cleared; the break follows at once, so the loop never continues
                                // after the list changes.
                                ItemList.Clear();
                                enableButtons();
                                doEnableContextMenues(true);
                                statusPanel.Visible = false;
                                m_bProcessFlag = false;
                                break;
                            }
                            else
                            {
                                // Entry names use '/' separators, and the last segment is the bare
                                // name; for example, "docs/sub/a.txt" gives "a.txt".
                                string[] pathParts = item.Split(new char[] { '/' });
                                string entryName = pathParts[pathParts.Length - 1];
                                destinationPath = fb.SelectedPath + "\\" + Path.GetFileName(entryName);
                                int copyNumber = 0;
                                // Avoids overwriting by numbering copies: if "a.txt" exists,
                                // "a(0).txt" is tried, then "a(1).txt", and so on until a free
                                // name is found.
                                while (File.Exists(destinationPath))
                                {
                                    destinationPath = fb.SelectedPath + "\\" + Path.GetFileNameWithoutExtension(entryName) + "(" + copyNumber + ")" + Path.GetExtension(entryName);
                                    copyNumber++;
                                }

                                // ItemList can hold more paths than SelectedItem because
                                // collection matches by substring, so at most SelectedItem.Count
                                // items are written; with 3 selected, the fourth item breaks out
                                // before it is read.
                                totalCount++;
                                if (totalCount > SelectedItem.Count)
                                    break;
                                // GlobalData.LowDiskSpace is read right after this call; when it
                                // is set, the item is not written and the final message reports
                                // lack of space instead.
                                fileData = file.GetFileContents(item,destinationPath);
                                // Rebuilds the path from the chosen folder and the destination's
                                // file name; for paths built above, this yields the same path.
                                destinationPath = fb.SelectedPath + "\\" + Path.GetFileName(destinationPath);
                                if (!GlobalData.LowDiskSpace)
                                {
                                    // Show is called for each written item; once the form is
                                    // visible, further calls leave it as it is.
                                    progressForm.Show();
                                    try
                                    {
                                        GlobalData.LowDiskSpace = false;
                                        // FileMode.Create creates the file or truncates an
                                        // existing one; when fileData is null an empty file is
                                        // still created and counted as saved.
                                        using (FileStream file1 = new FileStream(destinationPath, FileMode.Create))
                                            if (fileData != null)
                                                file1.Write(fileData, 0, fileData.Length);
                                        savedFileCount++;
                                        // The percentage is files saved so far over the number
                                        // selected; for example, 3 saved of 4 selected gives 75.
                                        // The <= 100 test keeps any report above 100 from being
                                        // sent.
                                        float percent = ((float)savedFileCount / (float)SelectedItem.Count) * 100;
                                        if (file.PercentDone != null && percent <= 100)
                                            file.PercentDone((int)percent, (ulong)savedFileCount, (ulong)SelectedItem.Count);
                                        file.FileCount(savedFileCount);
                                        file.FileSave(destinationPath);
                                        progressForm.sysLabelPath.Text = destinationPath;


                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed write is logged and the loop goes on to the
                                        // next item; savedFileCount stays unchanged because its
                                        // increment follows the write.
                                        m_objLogFile.Error("Fileextractor()", ex);
                                    }
                                }
                            }
                        }
                        // The final report divides the selected count by itself, so with 4
                        // selected it sends 100 together with how many were really saved; with
                        // none selected the ratio is NaN, the <= test fails and nothing is sent.
                        float value = ((float)SelectedItem.Count / (float)SelectedItem.Count) * 100;
                        if (file.PercentDone != null && value <= 100)
                            file.PercentDone((int)value, (ulong)savedFileCount, (ulong)SelectedItem.Count);

                        ItemList.Clear();
                        FileGridView.Controls.Remove(m_CheckboxHeader);
                        if (GlobalData.LowDiskSpace)
                        {
                            ShowMessage("Not Enough Space Available.");
                            // The flag is cleared after the message so the next extraction starts
                            // without the low-space state.
                            GlobalData.LowDiskSpace = false;
                        }
                        else
                        {
                            // file.StopLoading tells a user abort apart from a normal finish;
                            // destinationPath holds the last path built, or null if no item was
                            // reached.
                            if (file.StopLoading == true)
                            {
                                progressForm.sysButtonStop.Text = "Close";
                                progressForm.sysLabelPath.Text = destinationPath;
                                progressForm.sysLabelScanStatus.Text = "Extraction Aborted By User";
                                ShowMessage("Extraction Aborted successfully.");
                            }
                            else
                            {

                                progressForm.sysButtonStop.Text = "Close";
                                progressForm.sysLabelPath.Text = destinationPath;
                                progressForm.sysLabelScanStatus.Text = "Extraction Completed";
                                ShowMessage("Extraction completed successfully.");
                            }

                        }
                    }
                    else
                    {
                        // The collector is joined even when the dialog is cancelled, so ItemList
                        // is complete before it is cleared and is not filled again afterwards.
                        ExtractThread.Join();
                        ItemList.Clear();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Fileextractor()", ex);
            }
        }

        /// <summary>
        /// Fills ItemList with every name in m_namesofFile that contains any non-empty string from
        /// SelectedItem. Matching is by substring, so "a.txt" also picks up "dir/data.txt". The
        /// Contains check adds each path only once, in the order it is first matched. It runs as a
        /// thread start routine, and threadData is not used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectSelectedEntries(object threadData)
        {
            string share = null;
            for (int i = 0; i < SelectedItem.Count; i++)
            {
                share = SelectedItem[i];
                if (share != "")
                {
                    for (int j = 0; j < m_namesofFile.Count; j++)
                    {
                        if (m_namesofFile[j].Contains(share))
                        {

                            string path1 = m_namesofFile[j];
                            if (!ItemList.Contains(path1))
                                ItemList.Add(path1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the group box title in prevFileName before replacing it with the saving notice,
        /// so the earlier title stays available.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void closeSaveWindow()
        {
            prevFileName = this.GroupBox_FileView.Text;
            this.GroupBox_FileView.Text = "File being saved";
        }

        /// <summary>
        /// The method works on when the tree node is selected.
        /// It contains the code to load all the corresponding files into 
        /// the files view list.
        /// </summary>
        /// <param name="sender">The sender object which has thrown the event</param>
        /// <param name="e">TreeViewEventArgs</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void tvBackupFolderHierarchy_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            try
            {
                // Any search-result state is cleared first: the search flag, virtual mode and its
                // CellValueNeeded handler are all turned off before the grid is bound to a data
                // source below.
                GlobalData.SearchFlag = false;
                if (FileGridView.VirtualMode)
                {
                    FileGridView.VirtualMode = false;
                    FileGridView.CellValueNeeded -= new DataGridViewCellValueEventHandler(FileGridView_CellValueNeeded);
                }
                // DoEvents lets pending paint and input messages run before the reload, which can
                // take a while.
                Application.DoEvents();

                // checkCnt records that the header checkbox was added; it is created on the first
                // selection only, and later selections just clear its check so a select-all does
                // not carry over to the new listing.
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
                ContextMenu_GridPopup.Enabled = true;
                FileGridView.ContextMenuStrip = ContextMenu_GridPopup;

                TreeView senderTreeView = null;
                TreeNode selectedNode = null;
                TapesSection selNodeData = null;
                GroupBox_FileView.Text = "";
                lblSelectedPath.Visible = true;
                lblSelectedPath.Text = "Selected Path:";
                senderTreeView = sender as TreeView;
                lblPath.Text = senderTreeView.SelectedNode.FullPath;
                // A Label treats "&" as a mnemonic marker by default, so each one is doubled to be
                // shown as text.
                if (lblPath.Text.Contains("&"))
                {
                    lblPath.Text = lblPath.Text.Replace("&", "&&");
                }

                // In zip-entry mode the node's full path is matched against entry directories, so
                // the tree's path text must equal those directory strings exactly.
                if(m_DataGridFlag)
                {
                    FileGridView.DataSource = null;
                    FileGridView.Refresh();
                    ReadFolderItem(e.Node.FullPath);
                }
                
                else
                {
                    if (senderTreeView != null)
                    {
                        FileGridView.DataSource = null;
                        FileGridView.Columns.Clear();
                        FileGridView.Refresh();
                        selectedNode = senderTreeView.SelectedNode;
                        // Only nodes tagged with a TapesSection have files to list; any other node
                        // takes the empty-table branch.
                        selNodeData = selectedNode.Tag as TapesSection;
                        if (selNodeData != null)
                        {
                            // fillList runs on a second thread, but Join blocks here until it
                            // returns, so fileData is complete before it is bound below; the
                            // node's caption and image are swapped for that time and then
                            // restored.
                            Thread tlistfills = new Thread(fillList);
                            tlistfills.Start(selNodeData);
                            string selectedNodeText = selectedNode.Text;
                            int iSelectedImageIndex = selectedNode.SelectedImageIndex;
                            selectedNode.Text = "Loading Files...";
                            selectedNode.SelectedImageIndex = 5;

                            tlistfills.Join();

                            selectedNode.Text = selectedNodeText;
                            selectedNode.SelectedImageIndex = iSelectedImageIndex;
                            Application.DoEvents();
                        }
                        else
                        {
                            if (FileGridView.Rows.Count > 0)
                            {
                                // This branch binds a new DataTable that has no columns.
                                FileGridView.DataSource = new DataTable();
                                FileGridView.Refresh();
                            }
                        }




                        // fileData here is the DataTable field filled by fillList, not the byte
                        // buffer in Fileextractor; an empty listing goes to the else branch.
                        if (selNodeData != null && fileData != null && fileData.Rows.Count > 0)
                        {
                            Application.DoEvents();
                            FileGridView.DataSource = null;
                            FileGridView.DataSource = fileData;
                            // These column names must match the ones fillList creates; a missing
                            // name throws, and the catch below logs it.
                            FileGridView.Columns["check"].Width = 14;
                            FileGridView.Columns["check"].HeaderText = "";
                            FileGridView.Columns["FileData"].Visible = false;
                            FileGridView.Columns["FileType"].Visible = false;
                            FileGridView.Columns["INode"].Visible = false;

                            FileGridView.Columns["FileName"].HeaderText = "File Name";
                            FileGridView.Columns["FileSize"].HeaderText = "Size (Byte)";
                            FileGridView.Columns["LastModifiedOn"].HeaderText = "Modified On";

                            FileGridView.Columns["Icon"].Width = 40;
                            FileGridView.Columns["Icon"].HeaderText = "";

                            FileGridView.Columns["FileSize"].Width = 100;
                            FileGridView.Columns["FileSize"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                        }
                        else
                        {
                            // With nothing to show, an empty table is bound so the grid still has
                            // its headers, and the grid context menu is removed so no command acts
                            // on an empty list.
                            fileData = new DataTable("FileData");
                            fileData.Columns.Add("check", typeof(CheckBox));
                            fileData.Columns.Add("Icon", typeof(Icon));
                            fileData.Columns.Add("FileName", typeof(string));
                            fileData.Columns.Add("FileSize", typeof(long));
                            fileData.Columns.Add("FileType", typeof(string));
                            fileData.Columns.Add("ModifiedOn", typeof(DateTime));
                            fileData.Columns.Add("FileData", typeof(TapesSection));
                            fileData.Columns.Add("INode", typeof(int));

                            FileGridView.DataSource = null;
                            FileGridView.Update();
                            FileGridView.DataSource = fileData;

                            FileGridView.ContextMenuStrip = null;
                            FileGridView.Columns["FileData"].Visible = false;
                            FileGridView.Columns["FileType"].Visible = false;
                            FileGridView.Columns["INode"].Visible = false;

                            FileGridView.Columns["check"].Width = 40;
                            FileGridView.Columns["check"].HeaderText = "";

                            FileGridView.Columns["Icon"].Width = 40;
                            FileGridView.Columns["Icon"].HeaderText = "";

                            FileGridView.Columns["FileSize"].Width = 100;
                            FileGridView.Columns["FileSize"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("tvBackupFolderHierarchy_AfterSelect()", ex);
            }
        }

        /// <summary>
        /// This method reads all the items present in 
        /// a particular folder.
        /// </summary>
        /// <param name="p_strpath">string p_strpath</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadFolderItem(string p_strpath)
        {
            // The table is filled first and bound second, because initDataGridView sets widths on
            // columns that exist only once dtFiles is bound.
            CreateDataTable(p_strpath);
            initDataGridView();
          
        }
        /// <summary>
        /// Rebuilds dtFiles from file.FileEntries, keeping at most 100 entries whose directory part
        /// equals p_strpath by plain string equality, which is case-sensitive. For example, the key
        /// "root\docs\a.txt" has the directory "root\docs" and is listed only when p_strpath is
        /// exactly "root\docs". Entries after the first 100 matches are not added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateDataTable(string p_strpath)
        {
            try
            {
                setTopNode();
                // Only the rows are dropped; the table and its columns are kept for reuse.
                if (dtFiles != null && dtFiles.Rows!=null)
                dtFiles.Rows.Clear();
                string pat;

                foreach (string str in file.FileEntries.Keys)
                {
                    // The as cast gives null for any value that is not a ZipFileEntry, and that
                    // null is passed to addRowToTable as it is.
                    PrinoVex.Zip.ZipFileEntry zfe = file.FileEntries[str] as PrinoVex.Zip.ZipFileEntry;
                    pat = Path.GetDirectoryName(str);
                    if (pat == p_strpath)
                    {
                        addRowToTable(zfe);

                        // Stops after 100 rows, so a folder holding more matches shows only the
                        // first 100 found.
                        if (dtFiles.Rows.Count >= 100)
                        {
                            return;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Error("CreateDataTable()", ex);
            }

        }

        /// <summary>
        /// Uses the same directory filter as CreateDataTable but has no row limit and does not
        /// clear dtFiles, so rows are appended to whatever the table already holds; threadData is
        /// not used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddtodataGridView(object threadData,string p_strpath)
        {
                
            foreach (string str in file.FileEntries.Keys)
            {
                PrinoVex.Zip.ZipFileEntry zfe = file.FileEntries[str] as PrinoVex.Zip.ZipFileEntry;
                string  pat = Path.GetDirectoryName(str);
                if (pat == p_strpath)
                {
                    addRowToTable(zfe);
                }
            }
        }
        /// <summary>
        /// Adds an unbound row made of an unchecked box, the file name and the uncompressed size
        /// divided by 1024 as text; for example, 5120 bytes shows as "5". The row is skipped when
        /// the grid has no columns, and any failure is ignored without logging.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddRowToGridView(PrinoVex.Zip.ZipFileEntry fileEntry)
        {
            try
            {
                if (FileGridView.Columns != null && FileGridView.ColumnCount > 0)
                {
                    FileGridView.Rows.Add(new object[] { false, fileEntry.FileName, Convert.ToString(fileEntry.Header.UncompressedSize / 1024) });
                }
                FileGridView.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Binds dtFiles and sizes its check and Icon columns. SuspendLayout is called twice and
        /// ResumeLayout twice, so layout is held until the second resume, after the widths are set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void initDataGridView()
        {
            try
            {
                FileGridView.SuspendLayout();
                FileGridView.Visible = true;
                FileGridView.SuspendLayout();
               
                // adding dtFiles content to the data grid control
                FileGridView.DataSource = dtFiles;

                FileGridView.ResumeLayout();

                // The check and Icon columns come from the bound table, so their widths can be set
                // only after the DataSource assignment above.
                FileGridView.Columns["check"].Width = 24;
                FileGridView.Columns["check"].HeaderText = "";
                FileGridView.Columns["Icon"].Width = 40;
                FileGridView.Columns["Icon"].HeaderText = "";

                FileGridView.ResumeLayout();

            }
            catch (Exception ex)
            {
                m_objLogFile.Error("initDataGridView()", ex);

            }

        }

        /// <summary>
        /// Builds the fileData table from the children of the TapesSection passed as threadData.
        /// Direct File children, and the File children of any StreamMapName child with a blank
        /// name, become rows. The 100-file limit is checked only before each direct child, so files
        /// taken from a blank stream-map entry can push the count past 100. Each row's INode is its
        /// running number (1, 2, 3, …) and is the key used in selectedFiles. selectedFiles is
        /// cleared here because those numbers start again with every listing, and
        /// GlobalData.FileCount rises by one for each listed file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void fillList(object threadData)
        {
            try
            {
                int maxFileCount = 0;
                // Removing the handler before adding it keeps exactly one CellClick subscription
                // however many times the list is filled.
                FileGridView.CellClick -= new DataGridViewCellEventHandler(FileGridView_CellClick);
                FileGridView.CellClick += new DataGridViewCellEventHandler(FileGridView_CellClick);

                if (FileGridView.Columns != null)
                {
                    FileGridView.Columns.Clear();
                }

                if (FileGridView.Rows != null)
                {
                    FileGridView.Rows.Clear();
                }
                // threadData must be a TapesSection; any other object makes this cast throw, and
                // the catch logs it.
                TapesSection selNodeData = (TapesSection)threadData;

                fileData = new DataTable("FileData");
                fileData.Columns.Add("check", typeof(bool));
                fileData.Columns.Add("Icon", typeof(Icon));
                fileData.Columns.Add("FileName", typeof(string));
                fileData.Columns.Add("FileSize", typeof(long));
                fileData.Columns.Add("FileType", typeof(string));
                fileData.Columns.Add("LastModifiedOn", typeof(DateTime));
                fileData.Columns.Add("FileData", typeof(TapesSection));
                fileData.Columns.Add("INode", typeof(int));

                if (selectedFiles.Count > 0)
                    selectedFiles.Clear();
                foreach (TapesSection details in selNodeData.Children)
                {
                    if (maxFileCount >= 100)
                        break;
                    Application.DoEvents();
                    if (details.Type == DataSetType.File)
                    {
                        maxFileCount++;
                        DataRow row = fileData.NewRow();
                        Icon icon;
                        GlobalData.FileCount = GlobalData.FileCount + 1;
                        
                        row["check"] = false;
                        row["FileName"] = details.Name;
                        row["FileSize"] = details.FileSize;
                        // getFileExtension returns the shell's text for this name, which is stored
                        // as the row's type, and hands back its icon through the out parameter.
                        row["FileType"] = getFileExtension(details.Name, out icon);
                        row["LastModifiedOn"] = details.LastModified;
                        row["FileData"] = details;
                        row["Icon"] = icon;
                        row["INode"] = maxFileCount;
                        fileData.Rows.Add(row);
                    }
                    else if (details.Type == DataSetType.StreamMapName && details.Name.Trim() == string.Empty)
                    {
                        foreach (TapesSection detailsChild in details.Children)
                        {
                            Application.DoEvents();
                            Icon icon = null;
                            DataRow row = null;
                            if (detailsChild.Type == DataSetType.File)
                            {
                                maxFileCount++;
                                GlobalData.FileCount = GlobalData.FileCount + 1;
                                row = fileData.NewRow();
                                row["check"] = false;
                                row["FileName"] = detailsChild.Name;
                                
                                row["FileSize"] = detailsChild.FileSize;
                                row["FileType"] = getFileExtension(detailsChild.Name, out icon);
                                row["LastModifiedOn"] = detailsChild.LastModified;
                                row["FileData"] = detailsChild;
                                row["Icon"] = icon;
                                row["INode"] = maxFileCount;
                                fileData.Rows.Add(row);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("fillList()", ex);
            }
        }

        /// <summary>
        /// The grid is disabled while a change is handled; it is enabled again at the end and in
        /// the catch, so an exception cannot leave it disabled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FileGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                FileGridView.Enabled = false;
                

                // Column 2 is FileName in the tape listing (check, Icon, FileName). A change there
                // previews the file: names whose extension is in the AddFileTypes list are
                // extracted and shown in the browser, while office and PDF names only raise a
                // notice in the demo build.
                if (e.ColumnIndex == 2 && e.RowIndex >= 0)
                {
                    ListDictionary fileTypes = null;
                    AddFileTypes(out fileTypes);

                    // The previewed file comes from the first selected row, not from e.RowIndex.
                    string strName = FileGridView.SelectedRows[0].Cells["FileName"].Value as string;
                    // The extension is upper-cased before lookup, so "a.Txt" is checked as ".TXT".
                    if (fileTypes.Contains(Path.GetExtension(strName).ToUpper()))
                    {
                        TapesSection selectedFile = FileGridView.SelectedRows[0].Cells["FileData"].Value as TapesSection;
                        string browserLoadFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                        // The file is extracted into the application data folder only when its
                        // name resolves to a path inside that folder; otherwise nothing is
                        // extracted or shown.
                        if (IsInsideFolder(browserLoadFile, selectedFile.Name))
                        {
                            // Processed is reset before and after ExtractTo, so the section is
                            // still marked unprocessed for later extractions, and FileSave is
                            // cleared for this preview.
                            selectedFile.Processed = false;
                            selectedFile.FileSave = null;
                            selectedFile.ExtractTo(msBkUpFile, browserLoadFile, selectedFile);
                            selectedFile.Processed = false;
                            // The browser opens the extracted copy at the application data folder
                            // joined with the section name.
                            browserLoadFile = browserLoadFile + "\\" + selectedFile.Name;
                            FileBrowser.Navigate(browserLoadFile);
                        }
                        
                    }
                    else
                        if ((strName.ToUpper().Contains(".DOC") || strName.ToUpper().Contains(".XLS") || strName.ToUpper().Contains(".PPT") || strName.ToUpper().Contains(".PDF")
                        || strName.ToUpper().Contains(".DOCX") || strName.ToUpper().Contains(".PPTX") || strName.ToUpper().Contains(".XLSX") || strName.ToUpper().Contains(".ODT")))
                        {
                            // This branch is reached for names containing one of these markers
                            // anywhere, not only as the extension; only the demo build reacts,
                            // with a notice.
                            if (m_IsDemoVersion)
                            {
                                PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "This feature is available in Registered Version.");
                                
                            }
                        }
                }
                else
                    if (e.ColumnIndex == 0 && e.RowIndex >= 0)
                    {
                        // Column 0 is the check box. In zip mode the name in column 1 is passed to
                        // ZipFileView; in tape mode the check is flipped by hand and selectedFiles
                        // is kept in step, keyed by the row's INode.
                        if (m_DataGridFlag)
                        {
                            string sOldName = FileGridView[1, e.RowIndex].Value.ToString();
                            ZipFileView(sOldName);
                        }
                        else
                        {
                            // The cast needs a bool in the cell; fillList always stores false, so
                            // tape rows qualify.
                            bool bVal = (bool)FileGridView[0, e.RowIndex].Value;
                            string filename;
                            int inode;
                            if (bVal)
                            {
                                FileGridView[0, e.RowIndex].Value = false;
                                filename = FileGridView["FileName", e.RowIndex].Value as string;
                                inode = (int)FileGridView["INode", e.RowIndex].Value;
                                // The removal is guarded, so unchecking a row that was never
                                // recorded does nothing.
                                if (selectedFiles.ContainsKey(inode))
                                    selectedFiles.Remove(inode);
                            }
                            else
                            {
                                FileGridView[0, e.RowIndex].Value = true;
                                filename = FileGridView["FileName", e.RowIndex].Value as string;
                                TapesSection selectedFile = FileGridView["FileData", e.RowIndex].Value as TapesSection;
                                inode = (int)FileGridView["INode", e.RowIndex].Value;
                                // INode values are unique within one listing because fillList
                                // numbers rows one after another, so each checked row gets its own
                                // key.
                                selectedFiles.Add(inode, selectedFile);
                            }

                        }
                    }
                    else
                        if (m_DataGridFlag)
                        {
                            // In zip mode, a change in any other column also opens the entry named
                            // in column 1.
                            string sOldName = FileGridView[1, e.RowIndex].Value.ToString();
                            ZipFileView(sOldName);
                        }
                FileGridView.Enabled = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("FileGridView_CellValueChanged()", ex);
                FileGridView.Enabled = true;
            }
        }

        /// <summary>
        /// Returns true only when name, joined to baseFolder and fully resolved, lies under
        /// baseFolder. The added trailing separator stops a sibling with the same prefix from
        /// matching: the base "C:\Data" becomes "C:\Data\", so "C:\DataX\f" fails. "..\f" resolves
        /// to the parent folder and fails. A rooted name replaces the base in Path.Combine and
        /// passes only if it points inside the base. Case is ignored, and null or empty names
        /// return false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, name));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the shell's text and icon for a file name by asking SHGetFileInfo about a real
        /// placeholder file with the same extension, kept in an Icons folder next to the assembly.
        /// For "report.pdf" it makes sure Icons\BKFManager.pdf exists, copying it from the empty
        /// seed file when needed, and then queries it. It returns szDisplayName and the icon when
        /// the handle converts; otherwise the icon is null and the plain extension is returned, or
        /// "" if even that fails. Errors while preparing the files are swallowed, leaving shinfo
        /// empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string getFileExtension(string fileName, out Icon icon)
        {
            IntPtr handle;
            SHFILEINFO shinfo = new SHFILEINFO();
            string extension = null;
            try
            {
                // The folder and its empty seed file are created once; later calls reuse them.
                if (!Directory.Exists(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Icons"))
                {
                    string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Icons";
                    Directory.CreateDirectory(path);
                    File.Create(path + "\\BKFManager.c").Close();
                }

                    // Path.GetExtension includes the dot, so the else branch runs only for names
                    // without an extension, giving "." and the placeholder "BKFManager.".
                    if (Path.GetExtension(fileName).Contains("."))
                        extension = Path.GetExtension(fileName);
                    else
                        extension = "." + Path.GetExtension(fileName);

                    // Each extension is copied once and the copy is kept, so later names with the
                    // same extension skip the copy.
                    if (!File.Exists(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Icons\\BKFManager" + extension))
                    {
                        File.Copy(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Icons\\BKFManager.c", System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Icons\\BKFManager" + extension);
                    }

                    handle = Win32.SHGetFileInfo(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Icons\\BKFManager" + extension, 0,
                                                  ref shinfo,
                                                  (uint)Marshal.SizeOf(shinfo),
                                                  257u);

            }
            catch
            {
            }
            try
            {
                icon = Icon.FromHandle(shinfo.hIcon);
            }
            catch
            {
                icon = null;
                try
                {
                    return Path.GetExtension(fileName);
                }
                catch { return ""; }
            }
            return shinfo.szDisplayName;
        }



        /// <summary>
        /// Does nothing when no node is selected; otherwise it removes the top-level node at the
        /// selected node's Index and decrements NodeCount.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void popupClose_Click(object sender, EventArgs e)
        {
            int tmpNode = 0;

            if (tvBackupFolderHierarchy.SelectedNode == null)
            {
                return;
            }
            tmpNode = this.tvBackupFolderHierarchy.SelectedNode.Index;
            tvBackupFolderHierarchy.Nodes.RemoveAt(tmpNode);
            this.NodeCount--;
        }

        /// <summary>
        /// Saving a tree node from its context menu uses the same handler as the toolbar's
        /// extract-selected command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void saveNodeTreePopup_Click(object sender, EventArgs e)
        {
            this.extractSelectedtoolStrip_Click(sender, e);
        }

        /// <summary>
        /// This method extracts all the nodes corresponding to a 
        /// particular folder from the current backup file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void invokeMethod()
        {
            // Limits the process-wide thread pool to five worker and five completion-port threads
            // before the folder save starts.
            System.Threading.ThreadPool.SetMaxThreads(5, 5);
            // destinationPath and savedFileCount here are form fields, not the locals of
            // Fileextractor.
            saveFolderNodeData(tvBackupFolderHierarchy.SelectedNode, destinationPath);
            // closeSaveWindow stores the current title and shows the saving notice; the title is
            // replaced again by the extracted-file count below.
            closeSaveWindow();
            statusPanel.Visible = false;
            ShowMessage("Extraction completed successfully. The files are extracted at " + destinationPath);
            GroupBox_FileView.Text = "Extracted files (" + savedFileCount + ")";
        }

        /// <summary>
        /// Shows the demo-build warning for features that the demo does not include.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void showDemoMessage()
        {
            PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "This feature is not available in the Demo Version. Please buy the Full Version of the Product.", PrinoVex.Gadgets.Choice.Warning);
        }

        /// <summary>
        /// Saving from the root node's menu also goes through the extract-selected handler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void saveBackupRootPopup_Click(object sender, EventArgs e)
        {
            this.extractSelectedtoolStrip_Click(sender, e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void saveThread(object threadData)
        {
        }

        /// <summary>
        /// Closes the loaded backup and brings the form back to its starting state: context menus
        /// off, labels and FileTable emptied, tree and grid cleared, Load enabled and Extract/Close
        /// disabled, the browser pointed at blank.htm, and the caption rebuilt from the version
        /// flags. The two try blocks are separate, so a failure while clearing nodes still lets the
        /// caption and menu reset run.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void closeRootPopup_Click(object sender, EventArgs e)
        {
            doEnableContextMenues(false);
            GroupBox_FileView.Text = "";
            lblSelectedPath.Text = "Selected Path:";
            lblProgress.Text = "";
            if(FileTable!=null)
            if(FileTable.Rows.Count>0)
           FileTable.Rows.Clear();
            int nIcount = 0;
            this.tvBackupFolderHierarchy.Nodes.Clear();
            try
            {
                if (machineNode == null)
                {
                    nIcount = 0;
                    // nIcount stays 0 and the remaining rows move up after each removal, so
                    // removing index 0 repeatedly empties the grid.
                    while (nIcount < FileGridView.Rows.Count)
                    {
                        FileGridView.Rows.RemoveAt(nIcount);
                    }
                    // Returning here skips the caption and menu reset that follows, when no
                    // machine node exists.
                    return;
                }
                else
                {
                    if (machineNode != null)
                    {
                        nIcount = machineNode.Index;
                        foreach (TreeNode tempNode in machineNode.Nodes)
                        {
                            machineNode.Nodes.RemoveAt(nIcount);
                        }
                        this.NodeCount = 0;

                        //Enable Load menu
                        MenuStrip_load.Enabled = true;
                        MenuItem_Load.Enabled = true;
                        // Disable Extract & Close menu
                        MenuStrip_extract.Enabled = false;
                        MenuItem_Extract.Enabled = false;
                        menu_detailedLoad.Enabled = true;
                        MenuItem_Close.Enabled = false;



                        tvBackupFolderHierarchy.Nodes.Remove(machineNode);

                        nIcount = 0;
                        while (0 < FileGridView.Rows.Count)
                        {
                            FileGridView.Rows.RemoveAt(nIcount);
                        }


                        // blank.htm is found in the folder of the executing assembly, taken by
                        // cutting its location at the last backslash.
                        string defaultpath = Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf('\\')) + "\\blank.htm";
                        FileBrowser.Navigate(defaultpath);
                        FileBrowser.Update();
                    }

                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Error("closeRootPopup_Click()", ex);
            }

            tvBackupFolderHierarchy.Nodes.Clear();
            try
            {
                lblPath.Text = "";

                // The demo flag takes precedence; otherwise viewer builds are captioned as
                // freeware and the others as the full version.
                if (m_IsDemoVersion)
                {
                    Message.VERSIONTYPE = " Demo Version";
                }
                else
                {
                    if(!m_IsViewer)
                    Message.VERSIONTYPE = "Full version";
                    else
                        Message.VERSIONTYPE = "FREEWARE";
                }
                this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;

                FileBrowser.Refresh();
                MenuStrip_extract.Enabled = false;
                MenuStrip_close.Enabled = false;
                extractSelectedtoolStrip.Enabled = false;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("closeRootPopup_Click()", ex);
            }
        }

        /// <summary>
        /// Shows message as a balloon at once and sets the control's hover text; the ToolTip is
        /// returned so the caller keeps a reference to it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ToolTip showToolTip(string message, Control cntrl)
        {
            ToolTip info = new ToolTip();
            info.IsBalloon = true;
            info.SetToolTip(cntrl, "PrinoVex BKF Viewer");
            info.Show(message, cntrl);
            return info;
        }

        /// <summary>
        /// Invoke AboutWIndow frm.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SysFramework.Tools.SysUtil.ShowAboutUs(Message.PRODUCTNAME, Message.VERSIONNUMBER, Message.WEBSITE,2017);
            Application.DoEvents();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void visitWebsiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LaunchWebsite();
        }

        /// <summary>
        /// Viewer builds open the online documentation in a browser, and other builds open
        /// Help.chm. Launch failures are swallowed; with ErrorDialog set, the shell shows its own
        /// error dialog owned by this form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void tutorialsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            System.Diagnostics.ProcessStartInfo oProcStart;
            try
            {
                if (m_IsViewer)
                {
                    oProcStart = new System.Diagnostics.ProcessStartInfo("iexplore.exe", "http://docs.example/bkf-viewer/");
                    oProcStart.UseShellExecute = true;
                    oProcStart.ErrorDialog = true;
                    oProcStart.ErrorDialogParentHandle = this.Handle;

                    try
                    {
                        System.Diagnostics.Process.Start(oProcStart);
                    }
                    catch (Exception ex)
                    {

                    }
                }

                else
                    System.Windows.Forms.Help.ShowHelp(this, "Help.chm");
                
            }
            catch (Exception ex)
            { 
            }

        }


        /// <summary>
        /// Opens Message.WEBSITE in a browser; because UseShellExecute and ErrorDialog are set, a
        /// failed start shows a system error dialog owned by this form, and the exception is then
        /// ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LaunchWebsite()
        {
            System.Diagnostics.ProcessStartInfo oProcStart = new System.Diagnostics.ProcessStartInfo("iexplore.exe", Message.WEBSITE);
            oProcStart.UseShellExecute = true;
            oProcStart.ErrorDialog = true;
            oProcStart.ErrorDialogParentHandle = this.Handle;

            try
            {
                System.Diagnostics.Process.Start(oProcStart);
            }

            catch (Exception ex)
            {

            }
        }




        /// <summary>
        /// The help button shares the tutorials menu handler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void help_Click(object sender, EventArgs e)
        {
            tutorialsToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// The website button shares the menu handler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void visitWebsite_Click(object sender, EventArgs e)
        {
            visitWebsiteToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// While m_bProcessFlag marks work in progress, Exit stops that work instead of closing;
        /// once the flag is clear, Exit closes the form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void exit_Click(object sender, EventArgs e)
        {
            if (m_bProcessFlag)
                btnStop_Click(sender, e);

            else
                Close();
        }

        /// <summary>
        /// The tree and its three context menus are switched together, so one call locks or unlocks
        /// every tree and grid action.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void doEnableContextMenues(bool p_Value)
        {
            //Enable the backup root node 
            tvBackupFolderHierarchy.Enabled = p_Value;
            ContextMenu_TreePopup.Enabled = p_Value;
            ContextMenu_GridPopup.Enabled = p_Value;
            ContextMenu_TreeRootPopup.Enabled = p_Value;
        }     


        /// <summary>
        /// Loads a backup synchronously in quick-load mode, with both range bounds set to -1. The
        /// menus and the X controls are disabled before readBKFFile runs, and m_bProcessFlag is
        /// true only while it runs, so pressing Exit during loading calls btnStop_Click instead of
        /// closing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void tbOpenBackupFile_Click(object sender, EventArgs e)
        {
            doEnableContextMenues(false);
            OperationMode = "LOAD";
            QuickLoad = true;
            rangeFrom = -1;
            rangeTo = -1;
            cmdDisableX_Click(sender, e);
            m_bProcessFlag = true;
            readBKFFile();
            m_bProcessFlag = false;
            cmdEnableX_Click(sender, e);
        }
    }

}
