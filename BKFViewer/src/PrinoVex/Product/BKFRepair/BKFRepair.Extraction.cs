/*
 * Extracts backup contents to disk from the tree or from grid-selected entries, and previews
 * single files. The extract handler checks for a registered build, asks which mode to use through
 * ExportOption, and then takes one of two paths. In grid mode, entries are gathered on a
 * background thread and each one is written through GetFileContents under the chosen folder. In
 * tree mode, checked folders go through saveSelectedNode, or through
 * toolStripRestoreAsOriginal_Click to restore them to their stored paths. Stop requests reach the
 * running work through shared flags chosen by m_DataGridFlag and OperationMode. IsNodesChecked
 * reports through the m_CheckedFlag field, so callers must reset that field before each check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

namespace PrinoVex.Product.BKFRepair
{
    public partial class BKFRepair : System.Windows.Forms.Form
    {
        #region Saving all Contents

        #region [ saveBackup_Click Click]
        /// <summary>
        /// Sets OperationMode to "SAVE" so a stop request targets TapesSection.StopSaving. In
        /// registered builds it resets the saved-file count and table and hands off to
        /// saveNodeTreePopup_Click. The main controls stay disabled only while that call runs.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void saveBackup_Click(object sender, EventArgs e)
        {
            OperationMode = "SAVE";
            doEnableUICtrls(false);
            if (m_IsDemoVersion)
            {
                this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "This feature is available in Registered Version.");
            }
            else
            {
                ContextMenu_GridPopup.Enabled = false;
                this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                savedFileCount = 0;
                // Rows are cleared only when the table exists and has rows; a null table is left
                // null.
                if (savedFileTable != null)
                    if (savedFileTable.Rows.Count > 0)
                        savedFileTable.Rows.Clear();

                saveNodeTreePopup_Click(sender, e);
            }
            doEnableUICtrls(true);
        }
        #endregion saveBackup_Click Click

        /// <summary>
        /// Routes the menu item through extractSelectedtoolStrip_Click, so both entry points share
        /// one extraction flow, including its early return in viewer mode.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void menuSave_Click(object sender, EventArgs e)
        {
            extractSelectedtoolStrip_Click(sender, e);
        }

        #endregion

        #region cmdDisableX_Click [Call]
        /// <summary>
        /// GetSystemMenu with false returns a modifiable copy of the window's system menu. The
        /// handle is kept in s_SystemMenuHandle and the entry at position 6 is deleted using flags
        /// 1024.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void cmdDisableX_Click(object sender, EventArgs e)
        {
            s_SystemMenuHandle = GetSystemMenu(this.Handle, false);
            DeleteMenu(s_SystemMenuHandle, 6, 1024);
        }

        #endregion

        #region cmdEnableX_Click [Call]
        /// <summary>
        /// Passing true to GetSystemMenu restores the window's system menu to its default state,
        /// which undoes the deletion made by cmdDisableX_Click. btnStop_Click calls this after a
        /// stop is confirmed.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void cmdEnableX_Click(object sender, EventArgs e)
        {
            s_SystemMenuHandle = GetSystemMenu(this.Handle, true);
            DeleteMenu(s_SystemMenuHandle, 6, 1024);
        }

        #endregion

        #region enableMainWindow [Call]
        /// <summary>
        /// Wired to ScanProgressForm.onClose in the tree SELECTED extraction, so closing that
        /// progress window re-enables this form.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void enableMainWindow()
        {
            this.Enabled = true;
        }

        #endregion

        #region stopProcess [Call]
        /// <summary>
        /// Wired to ScanProgressForm.onStop. It does nothing while GlobalData.CloseFlag is set;
        /// otherwise it asks for confirmation before raising any stop flag.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void stopProcess()
        {
            if (GlobalData.CloseFlag)
            {

            }
            else
            {
                DialogResult stopMsg = PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Are you sure you want to stop current process?", PrinoVex.Gadgets.Choice.YN);
                if (stopMsg == System.Windows.Forms.DialogResult.Yes)
                {
                    // In grid mode the stop goes to the grid file reader. Otherwise OperationMode
                    // chooses between the load flag and the static save flag; any other mode sets
                    // neither.
                    if (m_DataGridFlag)
                    {
                        file.StopLoading = true;
                    }
                    else
                    {
                        if (OperationMode == "LOAD")
                            msBkUpFile.StopLoading = true;
                        else if (OperationMode == "SAVE")
                            TapesSection.StopSaving = true;
                    }
                    // Set on every confirmed stop. The grid extraction loop checks it before each
                    // entry.
                    GlobalData.StopProcessing = true;
                }
            }
        }

        #endregion

        #region btnStop_Click [Call]
        /// <summary>
        /// Same confirmation and flag routing as stopProcess, with three differences: it skips the
        /// CloseFlag check, it also sets the form-level StopSaving in SAVE mode, and it restores
        /// the system menu afterwards.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void btnStop_Click(object sender, EventArgs e)
        {
            DialogResult stopMsg = PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Are you sure you want to stop current process?", PrinoVex.Gadgets.Choice.YN);
            if (stopMsg == System.Windows.Forms.DialogResult.Yes)
            {
                if (m_DataGridFlag)
                {
                    file.StopLoading = true;
                }
                else
                {
                    if( OperationMode == "LOAD" )
                        msBkUpFile.StopLoading = true;
                    else if( OperationMode == "SAVE" )
                        StopSaving = TapesSection.StopSaving = true;
                }
                GlobalData.StopProcessing = true;
                cmdEnableX_Click( sender, e );
            }
        }

        #endregion

        #region AddFileTypes [Call]
        /// <summary>
        /// Builds the set of extensions that can be previewed. Keys equal values and are upper-case
        /// with a leading dot, to match Path.GetExtension(...).ToUpper() in
        /// viewFileToolStripMenuItem_Click. ListDictionary.Add throws on a duplicate key, so each
        /// extension may appear only once.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void AddFileTypes(out ListDictionary extension)
        {
            extension = new ListDictionary();
            extension.Add(".TXT", ".TXT");
            extension.Add(".XML", ".XML");
            extension.Add(".CONFIG", ".CONFIG");
            extension.Add(".H", ".H");
            extension.Add(".C", ".C");
            extension.Add(".PHP", ".PHP");
            extension.Add(".CPP", ".CPP");
            extension.Add(".JSP", ".JSP");
            extension.Add(".ASPX", ".ASPX");
            extension.Add(".ASP", ".ASP");
            extension.Add(".CS", ".CS");
            extension.Add(".VB", ".VB");
            extension.Add(".IDL", ".IDL");
            extension.Add(".JAVA", ".JAVA");
            extension.Add(".CSS", ".CSS");
            extension.Add(".HTML", ".HTML");
            extension.Add(".HTM", ".HTM");
            extension.Add(".HTA", ".HTA");
            extension.Add(".LOG", ".LOG");
            extension.Add(".JS", ".JS");
            extension.Add(".PNG", ".PNG");
            extension.Add(".ICO", ".ICO");
            extension.Add(".INF", ".INF");
            extension.Add(".GIF", ".GIF");
            extension.Add(".JPG", ".JPG");
            extension.Add(".BMP", ".BMP");
            // The document formats are added only in registered builds. Elsewhere, previewing one
            // of them falls to the registered-version alert in viewFileToolStripMenuItem_Click.
            if (!m_IsDemoVersion)
            {
                extension.Add(".RTF", ".RTF");
                extension.Add(".ODT", ".ODT");
                extension.Add(".DOC", ".DOC");
                extension.Add(".XLS", ".XLS");
                extension.Add(".PPT", ".PPT");
                extension.Add(".PDF", ".PDF");
                extension.Add(".DOCX", ".DOCX");
                extension.Add(".PPTX", ".PPTX");
                extension.Add(".XLSX", ".XLSX");
            }
        }

        #endregion

        #region doEnableUICtrls
        /// <summary>
        /// Switches the close and extract menu items, the extract toolstrip button and the folder
        /// tree together, so no second operation can start while one is running.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void doEnableUICtrls(bool p_Value)
        {
            MenuItem_Close.Enabled = p_Value;
            MenuStrip_close.Enabled = p_Value;
            MenuItem_Extract.Enabled = p_Value;
            tvBackupFolderHierarchy.Enabled = p_Value;
            MenuStrip_extract.Enabled = p_Value;
            extractSelectedtoolStrip.Enabled = p_Value;
        }

        #endregion

        #region viewFileToolStripMenuItem_Click [Call]
        /// <summary>
        /// Previews only the first selected grid row. The entry is extracted into the user's
        /// ApplicationData folder and the embedded browser navigates to the copy there.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void viewFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (FileGridView.SelectedRows.Count == 0)
                {
                    PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please select the file for preview.");
                    return;
                }
                ListDictionary extension;
                AddFileTypes(out extension);
                string fileName = FileGridView.SelectedRows[0].Cells["FileName"].Value as string;
                // Example: "Notes.txt" gives ".TXT", which is in the set, so it is previewed. A
                // file with no extension gives "", which is not in the set and goes to the else
                // branch.
                if (extension.Contains(Path.GetExtension(fileName).ToUpper()))
                {
                    TapesSection folder = FileGridView.SelectedRows[0].Cells["FileData"].Value as TapesSection;
                    string TempPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // Processed is cleared and FileSave nulled before ExtractTo, and Processed is
                    // cleared again afterwards, so the preview does not leave the entry marked as
                    // processed.
                    folder.Processed = false;
                    folder.FileSave = null;
                    folder.ExtractTo( msBkUpFile, TempPath, folder );
                    folder.Processed = false;
                    // The browser target is the AppData folder plus the entry name, e.g.
                    // "...\AppData\Roaming" + "\" + "Notes.txt".
                    TempPath = TempPath + "\\" + folder.Name;
                    FileBrowser.Navigate(TempPath);
                }
                else
                {
                    // The match uses Contains on the whole upper-cased name, not the extension. So
                    // "a.DOCX" also matches ".DOC". Names that match none of these get no message
                    // at all.
                    if (fileName.ToUpper().Contains(".DOC") || fileName.ToUpper().Contains(".XLS") || fileName.ToUpper().Contains(".PPT") || fileName.ToUpper().Contains(".PDF") || fileName.ToUpper().Contains(".DOCX") ||
                        fileName.ToUpper().Contains(".PPTX") || fileName.ToUpper().Contains(".XLSX") || fileName.ToUpper().Contains(".ODT"))
                        PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "This feature is available in Registered Version.");
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no alert.
                m_objLogFile.Error("viewFileToolStripMenuItem_Click()", ex);
            }
        }

        #endregion

        #region toolStripRestoreAsOriginal_Click [Call]
        /// <summary>
        /// Restores each folder under the first root back to the path stored in its
        /// TapesSection.Name. The whole run needs a general confirmation first and then one
        /// confirmation per folder. m_bProcessFlag stays true until the method ends.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void toolStripRestoreAsOriginal_Click(object sender, EventArgs e)
        {
            m_bProcessFlag = true;
            OperationMode = "SAVE";
            doEnableUICtrls(false);
            if (m_IsDemoVersion)
            {
                this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "This feature is available in Registered Version.");
            }
            else
            {
                try
                {
                    if (PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "It is highly recommended to take backup of files before proceeding, Do you still want to continue? ", PrinoVex.Gadgets.Choice.YN) == System.Windows.Forms.DialogResult.Yes)
                    {

                        this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                        // Clears a stop left over from an earlier run, so the abort check at the
                        // end reflects only this run.
                        TapesSection.StopSaving = false;
                        savedFileCount = 0;
                        BKFFile.FileArray.Clear();
                        if (savedFileTable != null)
                        {
                            try
                            {
                                savedFileTable.Rows.Clear();
                            }
                            catch (Exception)
                            {
                            }
                            // Unlike saveBackup_Click, the table reference is dropped after
                            // clearing, and any error from Clear is ignored.
                            savedFileTable = null;
                        }
                        // There is nothing to restore when the tree is empty or the first root has
                        // no volume nodes. The UI is re-enabled before returning.
                        if (tvBackupFolderHierarchy == null || tvBackupFolderHierarchy.Nodes == null
                            || tvBackupFolderHierarchy.Nodes.Count <= 0 || tvBackupFolderHierarchy.Nodes[0].Nodes.Count == 0)
                        {
                            doEnableUICtrls(true);
                            m_bProcessFlag = false;
                            return;
                        }

                        ScanProgressForm progress = new ScanProgressForm();
                        progress.sysLabelScanStatus.Text = "Extracting...";
                        progress.Text = "Extracting";
                        progress.Show();
                        // Holds the text of the folder most recently processed, for the
                        // low-disk-space message.
                        string diskSpaceMsg = null;
                        progress.SourceValue.Text = tvBackupFolderHierarchy.Nodes[0].FullPath.ToString();
                        if (tvBackupFolderHierarchy != null && tvBackupFolderHierarchy.Nodes[0].Nodes.Count > 0)
                        {

                            // Runs for i = 0 through VolumeCount inclusive over the first root's
                            // children. An exception inside one volume is logged by the catch
                            // below, and the loop goes on with the next index.
                            for (int i = 0; i <= VolumeCount; i++)
                            {
                                try
                                {
                                    foreach (TreeNode node in tvBackupFolderHierarchy.Nodes[0].Nodes[i].Nodes)
                                    {
                                        TapesSection folder = node.Tag as TapesSection;
                                        // The stored name must be an existing directory. If any
                                        // folder's path is missing, the whole restore is abandoned
                                        // and the progress window closed.
                                        if (System.IO.Directory.Exists(folder.Name))
                                        {
                                            // A low-space condition raised while saving the
                                            // previous folder is reported, and the flag cleared,
                                            // before the next folder is offered.
                                            if (GlobalData.LowDiskSpace)
                                            {
                                                ShowMessage("Not enough space available on" + diskSpaceMsg + "Drive");
                                                GlobalData.LowDiskSpace = false;
                                            }
                                            // Answering No here ends the entire restore, including
                                            // folders not yet reached, not just this one.
                                            if (PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "The Original will be stored at (" + folder.Name + "). Are you sure you want to continue?", PrinoVex.Gadgets.Choice.YN) == System.Windows.Forms.DialogResult.Yes)
                                            {
                                                // Only Folder-type entries are written. Other types
                                                // are confirmed but then skipped.
                                                if (((TapesSection)(node.Tag)).Type == DataSetType.Folder)
                                                {
                                                    progress.FilesFound.Visible = false;
                                                    progress.sysLabelFilesFound.Visible = false;
                                                    progress.sysLabelPath.Text = node.Text;
                                                    progress.SourceValue.Visible = true;
                                                    progress.SourceFile.Visible = true;
                                                    progress.FileScannned.Visible = false;
                                                    progress.BackupFound.Visible = false;
                                                    progress.DirectoriesFound.Visible = false;
                                                    progress.sysLabelbackupFound.Visible = false;
                                                    progress.sysLabelDirecoriesFound.Visible = false;
                                                    diskSpaceMsg = node.Text;
                                                    OperationMode = "SAVE";
                                                    statusPanel.Visible = true;
                                                    showSaveWindow();
                                                    FileGridView.ContextMenuStrip = null;
                                                    // The second argument is null. The target comes from
                                                    // the node itself, and progress goes to the shared
                                                    // progress window.
                                                    saveFolderData(node, null, progress);
                                                }
                                            }
                                            else
                                            {
                                                statusPanel.Visible = false;
                                                closeSaveWindow();
                                                doEnableUICtrls(true);
                                                m_bProcessFlag = false;
                                                this.Enabled = true;
                                                progress.sysButtonStop.Text = "Close";
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Path does not exist.");
                                            statusPanel.Visible = false;
                                            closeSaveWindow();
                                            doEnableUICtrls(true);
                                            m_bProcessFlag = false;
                                            enableButtons();
                                            this.Enabled = true;
                                            progress.Close();
                                            return;
                                        }
                                    }
                                }
                                catch (Exception te)
                                {
                                    m_objLogFile.Error("toolStripRestoreAsOriginal_Click", te);
                                }
                            }
                        }
                        // TapesSection.StopSaving is raised by the stop handlers while
                        // OperationMode is "SAVE", so a user stop shows the aborted state instead
                        // of the success alert.
                        if (TapesSection.StopSaving)
                        {
                            progress.sysButtonStop.Text = "Close";
                            statusPanel.Visible = false;
                            progress.sysLabelScanStatus.Text = "Extraction aborted by user.";
                            ShowMessage("Extraction aborted by user.");
                            GroupBox_FileView.Text = "Extracted files (" + savedFileCount + ")";
                        }
                        else
                        {
                            progress.sysButtonStop.Text = "Close";
                            statusPanel.Visible = false;
                            closeSaveWindow();
                            GroupBox_FileView.Text = "Extracted files (" + savedFileCount + ")";
                            PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Files have been restored at original location.");
                            progress.sysLabelScanStatus.Text = "Extracting Completed.";
                        }
                    }
                }
                catch (Exception es)
                {
                    // Any failure outside the per-volume catch is logged with a prefix naming the
                    // handler, and the cleanup below still runs.
                    string m_err = "MSBackupManager -> toolStripRestoreAsOriginal_Click()->" + es;
                    m_objLogFile.Error(m_err);
                }
            }
            // Reached after completion, after a No at the first prompt, in demo builds and after a
            // caught exception. Early returns above do their own cleanup.
            doEnableUICtrls(true);
            m_bProcessFlag = false;
            this.Enabled = true;
        }

        #endregion

        #region IsNodesChecked
        /// <summary>
        /// Depth-first search for any checked descendant of p_Node. The result is carried in the
        /// m_CheckedFlag field rather than in return values, so recursive returns are ignored. The
        /// field is never reset here, so callers must set it to false first, and once it is true it
        /// stays true. Example: root → A (unchecked) → B (checked). Recursing into A finds B, sets
        /// the flag and breaks A's loop, and root then returns true.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private bool IsNodesChecked(TreeNode p_Node)
        {
            foreach (TreeNode childNode in p_Node.Nodes)
            {
                if (childNode.Checked)
                {
                    m_CheckedFlag = true;
                    break;
                }
                else
                {
                    IsNodesChecked(childNode);
                }
            }
            return m_CheckedFlag;
        }

        #endregion    

        #region extractSelectedtoolStrip_Click [Call]
        /// <summary>
        /// Main extraction handler. m_DataGridFlag chooses between extracting grid-selected entries
        /// through the file reader and extracting checked tree folders. Each branch asks for
        /// ORIGINAL or SELECTED mode through ExportOption.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private void extractSelectedtoolStrip_Click(object sender, EventArgs e)
        {
            // In viewer mode it returns before any state or UI is touched.
            if (m_IsViewer) return;

            m_bProcessFlag = true;
            m_CheckedFlag = false;
            string path = null;
            OperationMode = "SAVE";
            int fileCnt = 0;
            doEnableUICtrls(false);

            // Clears a stop from a previous run; the grid loop below polls this flag.
            GlobalData.StopProcessing = false;
            GlobalData.ExtractFlag = true;
            txtSearch.Text = "<Search>";
            loadProgress.Visible = false;
            lblBytesread.Visible = false;
            btnStop.Visible = false;
            lblProgress.Visible = false;
            try
            {
                if (m_IsDemoVersion)
                {
                    this.Text = Message.CAPTION;
                    PrinoVex.Gadgets.Util.ShowAlert(this.Text, "This feature is available in Registered Version.");
                    doEnableUICtrls(true);
                    m_bProcessFlag = false;
                    this.Enabled = true;
                    GlobalData.ExtractFlag = false;
                    enableButtons();
                    return;
                }
                byte[] buffer = null;
                // The form stays disabled while work runs. The early-exit paths below re-enable it
                // explicitly.
                this.Enabled = false;
                if (m_DataGridFlag)
                {
                    // CollectSelectedEntries starts at once on a worker thread, with the status
                    // form as its argument, while this thread sets up the form. The th.Join call
                    // further down waits for it before ItemList is read.
                    ScanProgressForm statusForm = new ScanProgressForm();
                    Thread th = new Thread(new ParameterizedThreadStart(CollectSelectedEntries));
                    th.Start(statusForm);
                    float progress = 0;
                    statusForm.SourceValue.Text = m_BkfFileName;
                    statusForm.FilesFound.Visible = false;
                    statusForm.sysLabelFilesFound.Visible = false;
                    statusForm.SourceValue.Visible = true;
                    statusForm.SourceFile.Visible = true;
                    statusForm.FileScannned.Visible = false;
                    statusForm.BackupFound.Visible = false;
                    statusForm.DirectoriesFound.Visible = false;
                    statusForm.sysLabelbackupFound.Visible = false;
                    statusForm.sysLabelDirecoriesFound.Visible = false;
                    TreeNode selectedNode = tvBackupFolderHierarchy.SelectedNode;
                    TreeNode volumeName = tvBackupFolderHierarchy.Nodes[0];
                    m_CheckedFlag = false;
                    // Checking Conditions
                    for (int j = 0; j < tvBackupFolderHierarchy.Nodes.Count; j++)
                    {
                        volumeName = tvBackupFolderHierarchy.Nodes[j];
                        if (IsNodesChecked(tvBackupFolderHierarchy.Nodes[j]))
                        {
                            m_CheckedFlag = true;
                        }
                        else if ((selectedNode != null && selectedNode.Checked) || volumeName.Checked)
                        {
                            m_CheckedFlag = true;
                        }
                    }
                    if (!m_CheckedFlag)
                    {
                        PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please check the folder to extract.");
                        doEnableUICtrls(true);
                        ContextMenu_GridPopup.Enabled = true;
                        m_bProcessFlag = false;
                        this.Enabled = true;
                        GlobalData.ExtractFlag = false;
                        return;
                    }
                    // All trailing ')' and leading '(' characters are stripped, e.g. "(Volume 1)"
                    // becomes "Volume 1", and the result is passed to ExportOption.
                    string volcount = volumeName.Text;
                    volcount = volcount.TrimEnd(')');
                    volcount = volcount.TrimStart('(');
                    ExportOption exportOption = new ExportOption(volcount);
                    exportOption.ShowDialog();
                    // Both a cancelled dialog and a missing mode leave with the UI restored and
                    // ExtractFlag cleared.
                    if (exportOption.IsCancled || exportOption.extractMode == null)
                    {
                        doEnableUICtrls(true);
                        ContextMenu_GridPopup.Enabled = true;
                        m_bProcessFlag = false;
                        this.Enabled = true;
                        GlobalData.ExtractFlag = false;
                        return;
                    }
                    // ORIGINAL mode hands over to the restore handler, which does its own
                    // confirmation and UI reset.
                    if (exportOption.extractMode.Equals("ORIGINAL"))
                    {
                        toolStripRestoreAsOriginal_Click(sender, e);
                    }

                    else if (exportOption.extractMode.Equals("SELECTED"))
                    {
                        statusForm.Text = "Extracting";
                        statusForm.sysLabelScanStatus.Text = " ";
                        EventRegisterForZip(statusForm);
                        // An empty SelectedItem collection ends the operation with the same reset
                        // as the nothing-checked case.
                        if (SelectedItem.Count == 0)
                        {
                            PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please check the folder to extract.");
                            doEnableUICtrls(true);
                            ContextMenu_GridPopup.Enabled = true;
                            m_bProcessFlag = false;
                            this.Enabled = true;
                            GlobalData.ExtractFlag = false;
                            return;
                        }
                        // Waits for the collector thread so ItemList is complete before it is
                        // walked.
                        th.Join();
                        foreach (string str in ItemList)
                        {
                            try
                            {
                                // The stop flag is checked before each entry. The break ends the
                                // loop, but the totals and outcome messages below still run.
                                if (GlobalData.StopProcessing)
                                {
                                    statusForm.sysButtonStop.Text = "Close";
                                    statusForm.sysLabelPath.Text = path;
                                    statusForm.sysLabelScanStatus.Text = "Extraction Aborted By User";
                                    ItemList.Clear();
                                    enableButtons();
                                    doEnableContextMenues(true);
                                    statusPanel.Visible = false;
                                    m_bProcessFlag = false;
                                    GlobalData.ExtractFlag = false;
                                    break;
                                }
                                // Forward slashes are normalized to backslashes before splitting.
                                // Example: "docs/sub/a.txt" gives ["docs", "sub", "a.txt"]; the
                                // last part is the file name and the rest are directories.
                                string itemWithSlashes = null;
                                if (str.Contains("/"))
                                {
                                    itemWithSlashes = str.Replace("/", "\\");

                                }
                                string[] nameComponents = null;
                                if (itemWithSlashes != null)
                                {
                                    nameComponents = itemWithSlashes.Split('\\');
                                }
                                else
                                {
                                    nameComponents = str.Split('\\');
                                }
                                string name = nameComponents[nameComponents.Length - 1];
                                int count = 0;
                                path = exportOption.savePath;
                                // Rebuilds the entry's directories under savePath, skipping "."
                                // and ".." parts. Example: savePath "D:\Out" and entry
                                // "..\x\a.txt" give "D:\Out\x\a.txt". Missing directories are
                                // created as the path grows.
                                for (int j = 0; j <= nameComponents.Length - 2; j++)
                                {
                                    if (nameComponents[j] == ".." || nameComponents[j] == ".")
                                    {
                                        continue;
                                    }
                                    path = path + @"\" + nameComponents[j];
                                    // Once the directory path passes 248 characters, it restarts
                                    // at savePath\CDTPL, and the remaining components are appended
                                    // there.
                                    if (path.Length > 248)
                                    {
                                        path = exportOption.savePath + @"\CDTPL";
                                    }
                                    if (Directory.Exists(path) == false)
                                    {
                                        Directory.CreateDirectory(path);
                                    }
                                }
                                path = path + "\\" + name;
                                // A full file path over 260 characters puts the file directly in
                                // savePath\CDTPL.
                                if (path.Length > 260)
                                {
                                    string NewpathforLongPath = exportOption.savePath + @"\CDTPL";
                                    if (Directory.Exists(NewpathforLongPath) == false)
                                    {
                                        Directory.CreateDirectory(NewpathforLongPath);
                                    }
                                    NewpathforLongPath = NewpathforLongPath + "\\" + name;
                                    path = NewpathforLongPath;
                                }


                                // Appends a counter until the name is free. The base name comes
                                // from the current path, so the suffixes stack. Example: if
                                // "a.txt" exists, try "a(0).txt"; if that exists too, try
                                // "a(0)(1).txt". The extension is always taken from the entry
                                // name.
                                while (File.Exists(path))
                                {
                                    string extn = Path.GetExtension(str);
                                    path = Path.GetDirectoryName(path) + @"\" + Path.GetFileNameWithoutExtension(path) + "(" + count + ")" + extn;
                                    count++;
                                }

                                // The final path is checked against savePath after full
                                // normalization. Entries that resolve outside it are logged and
                                // skipped without counting toward progress.
                                if (!IsUnderFolder(exportOption.savePath, path))
                                {
                                    m_objLogFile.Error("extractSelectedtoolStripClick_Click() -> skipped entry " + str);
                                    continue;
                                }

                                // Reads the entry's bytes. The result is written below only if the
                                // read did not raise GlobalData.LowDiskSpace.
                                buffer = this.@file.GetFileContents(str, path);
                                if (!GlobalData.LowDiskSpace)
                                {
                                    statusForm.Show();
                                    GlobalData.LowDiskSpace = false;
                                    // FileMode.Create creates the file or truncates an existing
                                    // one. A null buffer leaves an empty file.
                                    using (FileStream outputStream = new FileStream(path, FileMode.Create))
                                        if (buffer != null)
                                            outputStream.Write(buffer, 0, buffer.Length);
                                    fileCnt++;
                                    // Percentage of entries processed so far, e.g. 3 of 12 entries
                                    // gives 25.
                                    progress = ((float)fileCnt / (float)ItemList.Count) * 100;
                                    if (@file.PercentDone != null && progress <= 100)
                                        @file.PercentDone((int)progress, (ulong)fileCnt, (ulong)ItemList.Count);
                                    @file.FileCount(fileCnt);
                                    @file.FileSave(path);
                                    statusForm.sysLabelPath.Text = path;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exact message text is compared. Only this failure is counted
                                // toward progress; every other exception is only logged.
                                if (ex.Message == "Could not find a part of the path")
                                {
                                    fileCnt++;
                                    @file.PercentDone((int)progress, (ulong)fileCnt, (ulong)ItemList.Count);
                                    @file.FileCount(fileCnt);
                                }
                                m_objLogFile.Error("extractSelectedtoolStripClick_Click()", ex);

                            }
                        }
                        // The count is forced to the full total for the final report. If ItemList
                        // is empty, 0/0 gives NaN, which fails the progress <= 100 test, so
                        // PercentDone is skipped.
                        fileCnt = ItemList.Count;
                        progress = ((float)fileCnt / (float)ItemList.Count) * 100;
                        if (@file.PercentDone != null && progress <= 100)
                            @file.PercentDone((int)progress, (ulong)fileCnt, (ulong)ItemList.Count);
                        @file.FileCount(fileCnt);
                        ItemList.Clear();
                        // Removes the grid's header checkbox and resets the checked-row count, so
                        // the next selection starts fresh.
                        FileGridView.Controls.Remove(m_CheckboxHeader);
                        checkCnt = 0;
                        // Outcome priority: low disk space first, then a stop recorded on the file
                        // reader, otherwise success. Only the success case clears ExtractFlag
                        // here.
                        if (GlobalData.LowDiskSpace)
                        {
                            ShowMessage("Not Enough Space Available.");
                            GlobalData.LowDiskSpace = false;
                        }
                        else if (@file.StopLoading == true)
                        {
                            statusForm.sysButtonStop.Text = "Close";
                            statusForm.sysLabelPath.Text = path;
                            statusForm.sysLabelScanStatus.Text = "Extraction Aborted By User";
                            ShowMessage("Extraction aborted by user.");
                        }
                        else
                        {
                            statusForm.sysButtonStop.Text = "Close";
                            statusForm.sysLabelPath.Text = path;
                            statusForm.sysLabelScanStatus.Text = "Extraction Completed";
                            ShowMessage("Extraction completed successfully.");
                            GlobalData.ExtractFlag = false;
                        }
                    }
                }
                else
                {
                    // Tree mode resets the global counters and the shared FileArray before
                    // checking that something under the first root is checked.
                    GlobalData.FileCount = 0;
                    ContextMenu_GridPopup.Enabled = false;
                    GlobalData.StopProcessing = false;
                    this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                    savedFileCount = 0;
                    BKFFile.FileArray.Clear();
                    m_CheckedFlag = false;
                    if (!IsNodesChecked(tvBackupFolderHierarchy.Nodes[0]))
                    {
                        PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please check the folder to extract.");
                        doEnableUICtrls(true);
                        ContextMenu_GridPopup.Enabled = true;
                        m_bProcessFlag = false;
                        this.Enabled = true;
                        return;
                    }
                    TreeNode selectedNode = tvBackupFolderHierarchy.Nodes[0];
                    if (selectedNode.FirstNode == null)
                    {
                        PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "The Folder does not have any Content.");
                        doEnableUICtrls(true);
                        m_bProcessFlag = false;
                        enableButtons();
                        this.Enabled = true;
                        return;
                    }
                    // Takes the first volume node's first child as the label for ExportOption and
                    // strips its parentheses, as in the grid branch.
                    string str = selectedNode.FirstNode.FirstNode.Text;
                    str = str.TrimEnd(')');
                    str = str.TrimStart('(');
                    ExportOption exportOption = new ExportOption(str);
                    exportOption.ShowDialog();
                    if (exportOption.IsCancled || exportOption.extractMode == null)
                    {
                        doEnableUICtrls(true);
                        ContextMenu_GridPopup.Enabled = true;
                        m_bProcessFlag = false;
                        this.Enabled = true;
                        return;
                    }

                    // ORIGINAL mode sets GlobalData.ExtractOriginal and runs the restore handler
                    // synchronously. It then sends a final FileCount = TotalFileCount report to
                    // objForm through the events of a new TapesSection.
                    if (exportOption.extractMode.Equals("ORIGINAL"))
                    {
                        ScanProgressForm objForm = new ScanProgressForm();
                        objForm.SourceValue.Visible = true;
                        objForm.SourceFile.Visible = true;
                        objForm.FileScannned.Visible = false;
                        objForm.BackupFound.Visible = false;
                        objForm.DirectoriesFound.Visible = false;
                        objForm.sysLabelbackupFound.Visible = false;
                        objForm.sysLabelDirecoriesFound.Visible = false;
                        GlobalData.ExtractOriginal = true;
                        toolStripRestoreAsOriginal_Click(sender, e);
                        TapesSection objProgress = new TapesSection();
                        objForm.SourceValue.Visible = true;
                        objForm.SourceFile.Visible = true;
                        objForm.FileScannned.Visible = false;
                        objForm.BackupFound.Visible = false;
                        objForm.DirectoriesFound.Visible = false;
                        objForm.sysLabelbackupFound.Visible = false;
                        objForm.sysLabelDirecoriesFound.Visible = false;
                        objProgress.PercentDone += new TapesSection.OnPercentCompleted(objForm.OnProgressChange);
                        objProgress.UpdatedFileCount += new TapesSection.OnUpdatedFileCount(objForm.fileCountChange);
                        objForm.sysButtonStop.Text = "Close";
                        FileGridView.Controls.Remove(m_CheckboxHeader);
                        checkCnt = 0;
                        GlobalData.FileCount = GlobalData.TotalFileCount;
                        float progress = ((float)GlobalData.FileCount / (float)GlobalData.TotalFileCount) * 100;
                        objProgress.PercentDone((int)progress, (ulong)GlobalData.FileCount, (ulong)GlobalData.TotalFileCount);
                        objProgress.UpdatedFileCount(GlobalData.FileCount);
                    }

                    else if (exportOption.extractMode.Equals("SELECTED"))
                    {
                        if (savedFileTable != null)
                        {
                            try
                            {
                                savedFileTable.Rows.Clear();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // Clears stop flags from earlier runs, so the outcome check below reflects
                        // only this extraction.
                        TapesSection.StopSaving = false;
                        FolderBrowserDialog dialog = new FolderBrowserDialog();

                        msBkUpFile.StopLoading = false;
                        FileGridView.DataSource = null;
                        FileGridView.Columns.Clear();
                        FileGridView.ContextMenuStrip = null;
                        // Output goes into a new subfolder named from DateTime.Now.ToString() with
                        // '/' and ':' replaced by '_'. Its format follows the current culture.
                        string saveFolder = System.DateTime.Now.ToString().Replace('/', '_');
                        saveFolder = saveFolder.Replace(':', '_');
                        GlobalData.LongPath = exportOption.savePath;
                        string fullPath = exportOption.savePath + "\\" + saveFolder;
                        ScanProgressForm objForm = new ScanProgressForm();
                        TapesSection objProgress = new TapesSection();
                        objForm.SourceValue.Visible = true;
                        objForm.SourceValue.Text = tvBackupFolderHierarchy.Nodes[0].FullPath.ToString();
                        objForm.SourceFile.Visible = true;
                        objForm.FileScannned.Visible = false;
                        objForm.BackupFound.Visible = false;
                        objForm.FilesFound.Visible = false;
                        objForm.sysLabelFilesFound.Visible = false;
                        objForm.DirectoriesFound.Visible = false;
                        objForm.sysLabelbackupFound.Visible = false;
                        objForm.sysLabelDirecoriesFound.Visible = false;
                        objProgress.PercentDone += new TapesSection.OnPercentCompleted(objForm.OnProgressChange);
                        objProgress.UpdatedFileCount += new TapesSection.OnUpdatedFileCount(objForm.fileCountChange);
                        // The progress window's Stop button goes to stopProcess, and its close
                        // re-enables this form through enableMainWindow.
                        objForm.onStop += new ScanProgressForm.stopScan(stopProcess);
                        objForm.onClose += new ScanProgressForm.closeScanForm(enableMainWindow);
                        objForm.sysLabelScanStatus.Text = "Extracting...";
                        objForm.Text = "Extracting";
                        objForm.Show();
                        // Sends the starting counters to the progress window. Any exception from
                        // the handlers is ignored.
                        float progress = ((float)GlobalData.FileCount / (float)GlobalData.TotalFileCount) * 100;
                        if (objProgress.PercentDone != null || objProgress.UpdatedFileCount != null)
                        {
                            try
                            {
                                objProgress.PercentDone((int)progress, (ulong)GlobalData.FileCount, (ulong)GlobalData.TotalFileCount);
                                objProgress.UpdatedFileCount(GlobalData.FileCount);
                            }
                            catch (Exception) { }

                        }
                        // Walks the first root's checked nodes, writing under fullPath and
                        // reporting progress to objForm.
                        saveSelectedNode(tvBackupFolderHierarchy.Nodes[0], fullPath, objForm);
                        objForm.sysButtonStop.Text = "Close";
                        FileGridView.Controls.Remove(m_CheckboxHeader);
                        checkCnt = 0;
                        objProgress.UpdatedFileCount(GlobalData.FileCount);
                        GlobalData.FileCount = GlobalData.TotalFileCount;
                        progress = ((float)GlobalData.FileCount / (float)GlobalData.TotalFileCount) * 100;
                        // When there were no files at all, 0/0 would give NaN, so progress is set
                        // to 100 instead. FileCount is then reset to 0 for the next run.
                        if (GlobalData.FileCount == 0 && GlobalData.TotalFileCount == 0)
                            progress = 100;
                        objProgress.PercentDone((int)progress, (ulong)GlobalData.FileCount, (ulong)GlobalData.TotalFileCount);
                        GlobalData.FileCount = 0;
                        // Outcome priority: low disk space first, then a user stop through
                        // msBkUpFile.StopLoading, otherwise success with the output folder shown.
                        if (GlobalData.LowDiskSpace)
                        {
                            ShowMessage("Not Enough Space Available.");
                            GlobalData.LowDiskSpace = false;
                        }
                        else if (msBkUpFile.StopLoading == true)
                        {
                            objForm.sysButtonStop.Text = "Close";
                            statusPanel.Visible = false;
                            objForm.sysLabelScanStatus.Text = "Extraction Aborted By User.";
                            ShowMessage("Extraction aborted by user.");
                            GroupBox_FileView.Text = "Extracted files (" + savedFileCount + ")";
                        }
                        else
                        {
                            objForm.sysButtonStop.Text = "Close";
                            statusPanel.Visible = false;
                            objForm.sysLabelScanStatus.Text = "Extraction completed successfully.";
                            ShowMessage("Extraction completed successfully. The files are extracted at " + fullPath);
                            GroupBox_FileView.Text = "Extracted files (" + savedFileCount + ")";
                        }
                    }
                }
                // Normal end of either branch. The catch below does the same reset and also shows
                // the error.
                doEnableUICtrls(true);
                m_bProcessFlag = false;
                enableButtons();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("extractSelectedtoolStripClick_Click()", ex);
                ShowMessage("Extraction failed: " + ex.Message);
                doEnableUICtrls(true);
                m_bProcessFlag = false;
                this.Enabled = true;
            }
        }

        #endregion

        #region IsUnderFolder
        /// <summary>
        /// Both paths are normalized with Path.GetFullPath, which resolves "." and "..". The base
        /// then gets exactly one trailing backslash. So "D:\Out" accepts "D:\Out\x\a.txt" but
        /// rejects "D:\Output\a.txt". The comparison ignores case, and the base folder itself
        /// returns false.
        /// </summary>
        private static bool IsUnderFolder(string basePath, string targetPath)
        {
            string root = Path.GetFullPath(basePath).TrimEnd('\\') + "\\";
            return Path.GetFullPath(targetPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region IsLongPath
        /// <summary>
        /// Returns targetPath unchanged.
        /// </summary>
        [ MethodImpl( MethodImplOptions.NoInlining )]
        private string IsLongPath(string targetPath)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
            return targetPath;
        }
        #endregion

    };
};
