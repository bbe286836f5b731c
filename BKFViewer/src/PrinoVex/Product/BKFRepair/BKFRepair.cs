/*
 * Main window of a backup-file viewer. It builds the form, applies the license mode to the title
 * bar and toolbar, and keeps the folder tree and the file grid in step with what the user has
 * checked. A constructor resets every field, builds the controls, creates the FileTable layout,
 * sets the title from the version flags, hooks the tree and grid events, applies resource
 * captions, and disables actions until something is loaded. Checking a tree node cascades to all
 * its descendants. The grid header checkbox walks every grid row and records checked entries in
 * SelectedItem or selectedFiles; in search mode it also mirrors the new state into the matching
 * FileTable rows. populateVolumeNode adds volume nodes under the current set node and gives each
 * new volume a folderData slot, while regScanUpdateEvent ties the scanner's events to a progress
 * form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using PrinoVex.Product.BKFRepair;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using PrinoVex.Zip;
using SysFramework.Tools;

namespace PrinoVex.Product.BKFRepair
{
    public partial class BKFRepair : System.Windows.Forms.Form
    {
        /// <summary>
        /// Win32 call that returns a handle to the window's system menu; with bRevert false the
        /// handle is to a copy the caller may change. The handle is declared as int so it can be
        /// passed straight to DeleteMenu's hMenu parameter.
        /// </summary>
        [DllImport("user32")]
        private static extern int GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// Win32 call that removes one item from a menu; uFlags says whether uPosition is a
        /// zero-based position or a command identifier. Returns false when the item cannot be
        /// removed.
        /// </summary>
        [DllImport("user32")]
        private static extern bool DeleteMenu(int hMenu, int uPosition, int uFlags);

        #region "Variable Declaration"

        /// <summary>
        /// Position of the backup set node under the tree's top node; populateVolumeNode reads it
        /// to choose which set receives new volume nodes.
        /// </summary>
        private int SetCount = 0;
        private int NodeCount = 0;
        /// <summary>
        /// Starts at -1 so that the first volume attached by populateVolumeNode increments it to 0
        /// and takes folderData slot 0.
        /// </summary>
        private int VolumeCount = -1;
        private int NumberOfFileSaved = 0;
        private int savedFileCount = 0;
        private int partialScan = -1;
        int rangeFrom = -1;
        int rangeTo = -1;
        bool QuickLoad = true;

        bool StopSaving = false;
        /// <summary>
        /// Re-entrancy guard for the tree's AfterCheck handler: while it is true, the check events
        /// raised by the cascade itself return at once.
        /// </summary>
        bool isProcessing = false;
        bool quickRecoveryMode = false;
        /// <summary>
        /// Selects which branch ckBox_CheckedChanged runs: true records grid cell text in
        /// SelectedItem, false records TapesSection entries in selectedFiles.
        /// </summary>
        bool m_DataGridFlag = false;
        bool fileLoaded = false;
        private DataTable dtFiles = null;
        //Stores the backup file name for setting the property in the prepared zip file.
        string prevFileName = null;
        string TempPath = null;	//Variable to hold configured temp path.
        private List<string> ItemList = new List<string>();
        /// <summary>
        /// Text values of checked grid rows, filled by ckBox_CheckedChanged; the column it reads
        /// depends on GlobalData.SearchFlag.
        /// </summary>
        private List<string> SelectedItem = new List<string>();
        //Lists for storing names of the loaded backup files.
        List<string> m_StoreNames = new List<string>();
        List<string> m_namesofFile = new List<string>();
        PrinoVex.Zip.ZipFile file;
        string HeaderText = null;	//Variable to hold text of the set.
        string destinationPath = null;	//Variable to hold destination path.
        string OperationMode = null;
        string m_FileName = null;
        private string m_BkfFileName = null;
        /// <summary>
        /// Per-volume folder maps, allocated with 255 slots by intializeFormData and indexed by
        /// VolumeCount.
        /// </summary>
        private ListDictionary[] folderData = null;
        private TreeNode currentVolumneTreeNode = null;
        /// <summary>
        /// Node whose child at position SetCount receives new volume nodes; it must be set before
        /// populateVolumeNode runs, or the add throws and is caught there.
        /// </summary>
        private TreeNode currentStartNode = null;
        private TreeNode machineNode = null;
        private DataTable savedFileTable = null; //This table stores the data of the found files.
        private DataTable fileData = null; //This table stores the data of the found Files.
        private TreeNode bkfRootNode = null;
        private TapesSection msBkUpNode = null;
        private BKFFile msBkUpFile = null;
        /// <summary>
        /// Grid data for the loaded files. In search mode the checkbox handler compares column 1 of
        /// its rows and reads a TapesSection from column 5, so the column order set in
        /// intializeFormData matters.
        /// </summary>
        private DataTable FileTable = null;
        private System.Threading.ManualResetEvent threadEvent;
        ArrayList m_treeNodesList = new ArrayList();

        #region Retry mode variables
        private bool m_CheckedFlag = false;
        #endregion

        private CheckBox m_CheckboxHeader;
        private bool m_bProcessFlag = false;
        private int s_SystemMenuHandle = 0;
        /// <summary>
        /// Checked files keyed by inode number; ckBox_CheckedChanged adds a section only when that
        /// same section is not already present as a value.
        /// </summary>
        private Dictionary<int, TapesSection> selectedFiles = new Dictionary<int, TapesSection>();
        log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("");

        //For storing the row of file selected for getting chunks.
        private DataRow fileRow = null;
        BKFRepair.MoveProgBar m_MoveProgBar = null;
        /// <summary>
        /// Static, so the count is shared by every instance of this form.
        /// </summary>
        static int checkCnt = 0;


        /// <summary>
        /// ckBox_CheckedChanged indexes this by grid row position, so in search mode it must hold
        /// one row per grid row, in grid order.
        /// </summary>
        DataRow[] fileRows = null;
        int m_FileInodeCnt = 0;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip ToolStrip_MainActionsTools;
        private System.Windows.Forms.ImageList ImageList_TreeView;
        private System.Windows.Forms.ContextMenuStrip ContextMenu_GridPopup;
        private System.Windows.Forms.ContextMenuStrip ContextMenu_TreePopup;
        private System.Windows.Forms.ToolStripMenuItem ContextMenu_ExtractFolderTreeNode;
        private System.Windows.Forms.ToolStripButton MenuStrip_Exit;
        private System.Windows.Forms.ToolStripMenuItem aboutMenu;
        private System.Windows.Forms.ToolStripMenuItem MenuItem_Contents;
        private System.Windows.Forms.ToolStripMenuItem MenuItem_About;
        private System.Windows.Forms.ToolStripMenuItem MenuItem_ViewWebsite;
        private System.Windows.Forms.MenuStrip Menu_MainBKFManager;
        private System.Windows.Forms.ToolStripButton MenuStrip_load;
        private System.Windows.Forms.ContextMenuStrip ContextMenu_TreeRootPopup;
        private System.Windows.Forms.ToolStripMenuItem ContextMenu_ExtractRootPopup;
        private System.Windows.Forms.ToolStripMenuItem ContextMenu_CloseRoot;
        private System.Windows.Forms.ImageList Icons_Tools;
        private System.Windows.Forms.ImageList Icons_Tree;
        private System.Windows.Forms.ImageList ImageList_Application;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator_Buy;
        private System.Windows.Forms.ToolStripMenuItem actionMenu;
        private System.Windows.Forms.ToolStripMenuItem MenuItem_Load;
        private System.Windows.Forms.ToolStripMenuItem MenuItem_Extract;
        private System.Windows.Forms.ToolStripMenuItem MenuItem_Close;
        private System.Windows.Forms.ToolStripMenuItem ContextMenu_ViewFileGridPopup;
        private System.Windows.Forms.ContextMenuStrip ContextMenu_BKFFile;
        private System.Windows.Forms.ToolStripMenuItem ContextMenu_OpenBKFFilePopup;
        private System.Windows.Forms.ToolStripMenuItem ContextMenu_RemoveBKFFilePopup;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton extractSelectedtoolStrip;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox GroupBox_ViewContent;
        private System.Windows.Forms.WebBrowser FileBrowser;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.DataGridView FileGridView;
        private System.Windows.Forms.Panel panelPath;
        private System.Windows.Forms.Label lblSelectedPath;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.Splitter PanelSplitter;
        private System.Windows.Forms.Panel statusPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.ProgressBar loadProgress;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Label lblBytesread;
        private System.Windows.Forms.Label lblTreeSelectErrorMessage;
        private System.Windows.Forms.Label lblApplicationName;
        private System.Windows.Forms.Label lblFilealreadyPresentError;
        private System.Windows.Forms.ToolStripMenuItem exchangeBKFRepairToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem activateToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton menu_detailedLoad;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.ComponentModel.BackgroundWorker workerThread;
        private System.Windows.Forms.TreeView tvBackupFolderHierarchy;
        private System.Windows.Forms.ToolStripButton MenuStrip_visitWebsite;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox GroupBox_Explore;
        private System.Windows.Forms.GroupBox GroupBox_FileView;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Buy;
        private System.Windows.Forms.ToolStripButton MenuStrip_extract;
        private System.Windows.Forms.ToolStripButton MenuStrip_Buy;
        private System.Windows.Forms.ToolStripTextBox txtSearch;
        private System.Windows.Forms.ToolStripButton btnSearch;
        public System.Windows.Forms.ToolStripButton MenuStrip_close;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton_upgrade;
        private System.Windows.Forms.ToolStripMenuItem upgradeToProToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem MenuItem_upgrade;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_upgrade;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8_upgrade;
        #endregion "Variable Declaration"

        #region "Initialization of Application"

        /// <summary>
        /// Adds two extended window style bits to the base parameters with a bitwise OR, so every
        /// style the base class already set is kept; the window handle is created with these flags.
        /// </summary>
        protected override CreateParams CreateParams
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= (0x02000000);
                cp.ExStyle |= (0x00080000);
                return cp;
            }
        }

        /// <summary>
        /// Both constructors first assign every field the value its declaration gives, then build
        /// the controls. The order matters: InitializeComponent must run before anything touches
        /// the controls, intializeFormData creates FileTable, and disableButtons runs last so no
        /// load-dependent action is usable at start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BKFRepair()
        {
            SetCount = 0;
            NodeCount = 0;
            VolumeCount = -1;
            NumberOfFileSaved = 0;
            savedFileCount = 0;
            partialScan = -1;
            rangeFrom = -1;
            rangeTo = -1;
            QuickLoad = true;
            StopSaving = false;
            isProcessing = false;
            quickRecoveryMode = false;
            m_DataGridFlag = false;
            fileLoaded = false;
            prevFileName = null;
            TempPath = null;
            ItemList = new List<string>();
            SelectedItem = new List<string>();
            m_StoreNames = new List<string>();
            m_namesofFile = new List<string>();
            HeaderText = null;
            destinationPath = null;
            OperationMode = null;
            m_FileName = null;
            m_BkfFileName = null;
            folderData = null;
            currentVolumneTreeNode = null;
            currentStartNode = null;
            machineNode = null;
            savedFileTable = null; //This table stores the data of the found files.
            fileData = null; //This table stores the data of the found Files.
            bkfRootNode = null;
            msBkUpNode = null;
            msBkUpFile = null;
            FileTable = null;
            threadEvent = null;
            m_treeNodesList = new System.Collections.ArrayList();

            #region "Retry mode variables"
            m_CheckedFlag = false;
            #endregion
            m_CheckboxHeader = null;
            m_bProcessFlag = false;
            s_SystemMenuHandle = 0;
            selectedFiles = new Dictionary<int, TapesSection>();
            m_objLogFile = log4net.LogManager.GetLogger("");

            //For storing the row of file selected for getting chunks.
            fileRow = null;

            fileRows = null;
            m_FileInodeCnt = 0;

            components = null;

            InitializeComponent("", "");

            // log4net reads its settings from the application configuration file before anything
            // is logged.
            log4net.Config.XmlConfigurator.Configure();
            // Creates FileTable and folderData; must come before any code that fills the grid or
            // adds volumes.
            intializeFormData();

            // With these two values the non-demo viewer arm runs: the title becomes CAPTION
            // followed by " - FREEWARE", and the Buy button and its separator are shown.
            m_IsDemoVersion = false;
            m_IsViewer = true;

            // Demo and non-demo differ only in which menu items are shown; m_IsViewer decides
            // between the FREEWARE title and one built from VERSIONNUMBER.
            if (m_IsDemoVersion)
            {
                if (!m_IsViewer)
                {
                    m_objLogFile.Error("In Demo version..");
                    Message.VERSIONTYPE = Message.VERSIONNUMBER + " Demo Version";
                    this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                }
                else
                {
                    m_objLogFile.Error("In Free Viewer..");
                    Message.VERSIONTYPE = "FREEWARE";
                    this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                }
                activateToolStripMenuItem.Visible = false;
            }
            else
            {
                if (!m_IsViewer)
                {
                    m_objLogFile.Error("In Full version..");
                    Message.VERSIONTYPE = Message.VERSIONNUMBER + "  Full version";
                    this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                }
                else
                {
                    m_objLogFile.Error("In Free Viewer..");
                    Message.VERSIONTYPE = "FREEWARE";
                    this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                }
                activateToolStripMenuItem.Visible = false;
                MenuStrip_Buy.Visible = true;
                toolStripSeparator_Buy.Visible = true;
                toolStripMenuItem_Buy.Visible = false;
            }

            // Captured after the version text is applied, so HeaderText holds the full caption
            // including VERSIONTYPE.
            HeaderText = this.Text;
            // Hooked after InitializeComponent so the tree exists; the handler copies a node's
            // check state down to all its descendants.
            tvBackupFolderHierarchy.AfterCheck += new TreeViewEventHandler(tvBackupFolderHierarchy_AfterCheck);

            initialiazeLocale();
            FileGridView.RowStateChanged += new DataGridViewRowStateChangedEventHandler(lvFiles_RowStateChanged);
            ContextMenu_TreePopup.Enabled = false;
            // Leaves extract, close and detailed-load actions off until a backup is loaded.
            disableButtons();
        }

        /// <summary>
        /// License-driven constructor: IsFullVersion sets m_IsDemoVersion from the licence type
        /// before the controls are built, and that flag then picks the title and which purchase
        /// menu items are visible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BKFRepair(string f_LicenseType, string f_UniqueCode)
        {
            SetCount = 0;
            NodeCount = 0;
            VolumeCount = -1;
            NumberOfFileSaved = 0;
            savedFileCount = 0;
            partialScan = -1;
            rangeFrom = -1;
            rangeTo = -1;
            QuickLoad = true;
            StopSaving = false;
            isProcessing = false;
            quickRecoveryMode = false;
            m_DataGridFlag = false;
            fileLoaded = false;
            prevFileName = null;
            TempPath = null;
            ItemList = new List<string>();
            SelectedItem = new List<string>();
            m_StoreNames = new List<string>();
            m_namesofFile = new List<string>();
            HeaderText = null;
            destinationPath = null;
            OperationMode = null;
            m_FileName = null;
            m_BkfFileName = null;
            folderData = null;
            currentVolumneTreeNode = null;
            currentStartNode = null;
            machineNode = null;
            savedFileTable = null; //This table stores the data of the found files.
            fileData = null; //This table stores the data of the found Files.
            bkfRootNode = null;
            msBkUpNode = null;
            msBkUpFile = null;
            FileTable = null;
            threadEvent = null;
            m_treeNodesList = new System.Collections.ArrayList();

            #region "Retry mode variables"
            m_CheckedFlag = false;
            #endregion
            m_CheckboxHeader = null;
            m_bProcessFlag = false;
            s_SystemMenuHandle = 0;
            selectedFiles = new Dictionary<int, TapesSection>();
            m_objLogFile = log4net.LogManager.GetLogger("");

            //For storing the row of file selected for getting chunks.
            fileRow = null;

            fileRows = null;
            m_FileInodeCnt = 0;

            components = null;

            IsFullVersion(f_LicenseType, f_UniqueCode);

            InitializeComponent(f_LicenseType, f_UniqueCode);

            log4net.Config.XmlConfigurator.Configure();
            intializeFormData();
            // Demo keeps the Buy items as the designer left them; full version hides Buy, its
            // separator and the Extract menu item.
            if (m_IsDemoVersion)
            {
                m_objLogFile.Error("In Demo version..");
                Message.VERSIONTYPE = Message.VERSIONNUMBER + " Demo Version";
                this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                activateToolStripMenuItem.Visible = false;
            }
            else
            {
                m_objLogFile.Error("In Full version..");
                Message.VERSIONTYPE = Message.VERSIONNUMBER + "  Full version";
                this.Text = Message.CAPTION + " - " + Message.VERSIONTYPE;
                activateToolStripMenuItem.Visible = false;
                MenuStrip_Buy.Visible = false;
                MenuItem_Extract.Visible = false;
                toolStripSeparator_Buy.Visible = false;
                toolStripMenuItem_Buy.Visible = false;
            }

            HeaderText = this.Text;
            tvBackupFolderHierarchy.AfterCheck += new TreeViewEventHandler(tvBackupFolderHierarchy_AfterCheck);

            initialiazeLocale();
            // Hidden here as well, so the Extract menu item is hidden in demo mode too.
            MenuItem_Extract.Visible = false;
            FileGridView.RowStateChanged += new DataGridViewRowStateChangedEventHandler(lvFiles_RowStateChanged);
            ContextMenu_TreePopup.Enabled = false;
            disableButtons();
        }

        /// <summary>
        /// Places a 15 by 15 checkbox over the grid's top-left header cell, at (6, 4) inside the
        /// grid, as a child control of FileGridView. Its CheckedChanged event drives
        /// ckBox_CheckedChanged, which applies the state to every row. Calling this again adds a
        /// second checkbox, and m_CheckboxHeader then refers only to the newest one. Failures are
        /// logged with the stack trace and not rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCheckBoxHeader()
        {
            string stTrace = "AddCheckBoxHeader";
            try
            {
                Rectangle rect = FileGridView.GetCellDisplayRectangle(-1, -1, true);
                rect.Y = 4;
                rect.X = 6;
                rect.Width = rect.Size.Width;
                rect.Height = rect.Size.Height;
                m_CheckboxHeader = new CheckBox();
                m_CheckboxHeader.Name = "checkboxHeader";
                m_CheckboxHeader.Size = new Size(15, 15);
                m_CheckboxHeader.Location = rect.Location;
                m_CheckboxHeader.CheckedChanged += new EventHandler(ckBox_CheckedChanged);
                FileGridView.Controls.Add(m_CheckboxHeader);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(stTrace + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Maps the licence type, compared after ToUpper, and the activation code to
        /// m_IsDemoVersion. DEMO is accepted with code "100" or "101". FULL is accepted with "100"
        /// silently, and with "101" it also shows an activation alert. Any other code closes the
        /// form; an unknown type first shows an error alert and then closes. A null type throws on
        /// ToUpper, which the catch only logs, so the form stays open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IsFullVersion(string p_LicType, string p_actCode)
        {
            try
            {
                if (p_LicType.ToUpper() == "DEMO")
                {
                    m_IsDemoVersion = true;

                    if (p_actCode == "100" || p_actCode == "101")
                    {
                        return;
                    }
                    else
                    {
                        Close();
                    }
                }
                else if (p_LicType.ToUpper() == "FULL")
                {
                    m_IsDemoVersion = false;

                    if (p_actCode == "101")
                    {
                        PrinoVex.Gadgets.Util.ShowAlert("PrinoVex BKF Viewer", "License activated successfully.");
                    }
                    else if (p_actCode == "100")
                    {
                    }
                    else
                    {
                        Close();
                    }
                }
                else
                {
                    PrinoVex.Gadgets.Util.ShowAlert("PrinoVex BKF Viewer", "Error occurs while license validation.");
                    Close();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("IsFullVersion()", ex);
            }
        }


        /// <summary>
        /// Builds a separate five-column table for zip entries. Its column positions differ from
        /// FileTable, where Index and FileData sit at 1 and 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setTopNode()
        {
            dtFiles = new DataTable("ZipFiles");
            dtFiles.Columns.Add("Check", typeof(bool));
            dtFiles.Columns.Add("Icon", typeof(Icon));
            dtFiles.Columns.Add("FileName", typeof(string));
            dtFiles.Columns.Add("Size(byte)", typeof(string));
            dtFiles.Columns.Add("Modified On", typeof(DateTime));
        }

        /// <summary>
        /// Applies the header checkbox state to every grid row and rebuilds the selection from
        /// those rows. With m_DataGridFlag set, it writes the Check cell, commits any pending edit,
        /// and adds or removes the text of the name column in SelectedItem, clearing selectedFiles
        /// on every row. Otherwise it clears SelectedItem and updates selectedFiles by inode for
        /// each row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ckBox_CheckedChanged(object sender, EventArgs e)
        {
            string stTrace = "ckBox_CheckedChanged";

            // blCheckRow starts false and is read from the row only when checking, so unchecking
            // always takes the removal branch.
            bool blCheck = false;
            bool blCheckRow = false;
            try
            {
                if (m_CheckboxHeader.Checked) blCheck = true;
                else blCheck = false;

                // Cleared before the loop so the list reflects only this pass.
                SelectedItem.Clear();
                foreach (DataGridViewRow row in FileGridView.Rows)
                {
                    if (m_DataGridFlag)
                    {
                        selectedFiles.Clear();
                        int index = 0;
                        // Searching changes which column holds the text to record: column 1 while
                        // searching, column 2 otherwise.
                        if (GlobalData.SearchFlag)
                        {
                            index = 1;
                        }
                        else index = 2;
                        row.Cells["Check"].Value = blCheck;

                        //Commit changes in the data cell to change the color of the currently edited cell.
                        if (FileGridView.IsCurrentCellInEditMode)
                        {
                            FileGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        }
                        // The decision uses the cell value just written and committed. Checking
                        // therefore adds every row's text and unchecking removes it; equal texts
                        // are added once per row, and Remove drops one occurrence at a time.
                        if (FileGridView["Check", row.Index].Value.Equals(true))
                        {
                            SelectedItem.Add(FileGridView[index, row.Index].Value.ToString());
                        }
                        else
                        {
                            SelectedItem.Remove(FileGridView[index, row.Index].Value.ToString());
                        }
                    }
                    else
                    {
                        SelectedItem.Clear();
                        row.Cells["check"].Value = blCheck;

                        //For search, iterate through all the rows and find all the matching files with the same name.
                        DataRow searchedFileRow = null;
                        if (GlobalData.SearchFlag)
                        {

                            // fileRows must line up with the grid rows. An index past its end
                            // throws, and the catch logs it, so the remaining rows are not
                            // processed.
                            searchedFileRow = fileRows[row.Index];
                            // Every FileTable row whose column 1 equals the searched row's column
                            // 1 is set to the new state, so other rows sharing that value follow
                            // the header checkbox.
                            foreach (DataRow fileRow in FileTable.Rows)
                            {
                                if (fileRow.ItemArray[1].Equals(searchedFileRow.ItemArray[1]))
                                {
                                    fileRow[0] = blCheck;
                                }
                            }
                        }
                        if (blCheck) blCheckRow = (bool)FileGridView["check", row.Index].Value;

                        #region "SearchedValue"

                        TapesSection volumeSnapShot = null;

                        if (!blCheckRow)
                        {
                            FileGridView[0, row.Index].Value = false;
                            String fileName = FileGridView["FileName", row.Index].Value as String;

                            if (GlobalData.SearchFlag)
                            {
                                // In search mode the section comes from column 5 of the searched
                                // row, and every key whose section has the same Name is removed,
                                // so unchecking one row can clear several inodes.
                                volumeSnapShot = (TapesSection)searchedFileRow[5];
                                if (selectedFiles.ContainsValue(volumeSnapShot))
                                {
                                    // Keys are copied first, because removing from a Dictionary
                                    // while enumerating its own Keys collection would throw.
                                    List<int> keys = new List<int>(selectedFiles.Keys);
                                    foreach (int key in keys)
                                    {
                                        if (volumeSnapShot.Name == selectedFiles[key].Name) selectedFiles.Remove(key);
                                    }
                                }
                            }
                            else
                            {
                                // Outside search mode, the INode cell value is the key; a row that
                                // is not in selectedFiles is left alone.
                                int inodeNo = (int)FileGridView["INode", row.Index].Value;
                                if (selectedFiles.ContainsKey(inodeNo))
                                {
                                    selectedFiles.Remove(inodeNo);
                                }
                            }
                        }
                        else
                        {
                            FileGridView[0, row.Index].Value = true;

                            String fileName = FileGridView["FileName", row.Index].Value as String;
                            volumeSnapShot = null;
                            if (GlobalData.SearchFlag)
                            {
                                volumeSnapShot = (TapesSection)searchedFileRow[5];
                            }
                            else volumeSnapShot = FileGridView["FileData", row.Index].Value as TapesSection;

                            // Example: two rows with inodes 7 and 9 pointing to different sections
                            // give two entries. If an inode is already a key but its section is
                            // not yet a value, Add throws; the catch logs it, and the rows after
                            // it are not processed.
                            int inodeNo = (int)FileGridView["INode", row.Index].Value;

                            if (!selectedFiles.ContainsValue(volumeSnapShot))
                                selectedFiles.Add(inodeNo, volumeSnapShot);
                        }
                        #endregion
                    }
                }
                // Ends any cell edit the loop left open so the grid shows the new values.
                FileGridView.EndEdit();
            }
            catch (Exception ex)
            {
                // An exception stops the walk part-way, and rows already visited keep their new
                // state.
                m_objLogFile.Error(stTrace + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }
        #endregion "Initialization of Application"

        #region "Backup Tree Handling"



        /// <summary>
        /// Setting childNode.Checked inside checkAllChildNode raises AfterCheck again for each
        /// child. The isProcessing flag makes those nested calls return at once, so only the outer
        /// call walks the subtree. Example: checking a set node with two volumes and their folders
        /// causes one recursive walk, not one per node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tvBackupFolderHierarchy_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (!isProcessing)
            {
                isProcessing = true;
                TreeNode selectedNode = e.Node;
                checkAllChildNode(selectedNode);
                isProcessing = false;
            }
        }

        /// <summary>
        /// Depth-first copy of the check state: each child takes its direct parent's new value,
        /// which is the same all the way down. Recursion depth equals the depth of the tree below
        /// the node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void checkAllChildNode(TreeNode selectedNode)
        {
            foreach (TreeNode childNode in selectedNode.Nodes)
            {
                childNode.Checked = selectedNode.Checked;
                if (childNode.Nodes.Count > 0) checkAllChildNode(childNode);
            }
        }

        #endregion "Backup Tree Handling"

        #region "Locale Initialization"
        /// <summary>
        /// Applies resource strings to the menus, context menus, search box and Stop button. It
        /// must run after InitializeComponent, since it writes to those controls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void initialiazeLocale()
        {
            //Menu Caption Initialization
            MenuStrip_Exit.Text = Properties.Resources.BACKUP_MENU_EXIT;
            MenuStrip_extract.Text = Properties.Resources.BACKUP_MENU_EXTRACT;
            MenuStrip_load.Text = Properties.Resources.BACKUP_MENU_LOAD;
            MenuStrip_visitWebsite.Text = Properties.Resources.BACKUP_MENU_VIEWWEBSITE;
            ContextMenu_CloseRoot.Text = Properties.Resources.BACKUP_ACTION_CONTEXTMENU_REMOVE;
            ContextMenu_ExtractFolderTreeNode.Text = Properties.Resources.BACKUP_ACTION_CONTEXTMENU_EXTRACTFOLDER;
            ContextMenu_ExtractRootPopup.Text = Properties.Resources.BACKUP_ACTION_CONTEXTMENU_EXTRACT;
            ContextMenu_OpenBKFFilePopup.Text = Properties.Resources.BACKUP_ACTION_CONTEXTMENU_OPEN;
            ContextMenu_RemoveBKFFilePopup.Text = Properties.Resources.BACKUP_ACTION_CONTEXTMENU_REMOVE;
            ContextMenu_ViewFileGridPopup.Text = Properties.Resources.BACKUP_ACTION_CONTEXTMENU_VIEWFILE;
            MenuItem_About.Text = Properties.Resources.BACKUP_MENU_ABOUT;
            MenuItem_Close.Text = Properties.Resources.BACKUP_MENU_CLOSE;
            MenuItem_Contents.Text = Properties.Resources.BACKUP_MENU_CONTENTS;
            MenuItem_Extract.Text = Properties.Resources.BACKUP_MENU_EXTRACT;

            MenuItem_ViewWebsite.Text = Properties.Resources.BACKUP_MENU_VISIT_WEBSITE;
            MenuItem_Load.Text = Properties.Resources.BACKUP_MENU_LOAD;
            // The prompt is stored as the box's actual text, so any code reading txtSearch.Text
            // sees the prompt until it is replaced.
            txtSearch.Text = Properties.Resources.BACKUP_MESSAGE_SEARCH;
            txtSearch.Size = new Size(160, 25); // set once the toolbar is laid out: under Mono an earlier size is lost
            txtSearch.TextBox.Click += new EventHandler(txtSearch_Click); // Mono's ToolStripTextBox does not pass its box's Click on
            actionMenu.Text = Properties.Resources.BACKUP_FILEMENU_ACTIONS;
            aboutMenu.Text = Properties.Resources.BACKUP_FILEMENU_ABOUT;
            //Button Initialization.
            btnStop.Text = Properties.Resources.BACKUP_ACTION_BUTTON_STOP;

        }
        #endregion "Locale Initialization"

        #region "Other Event Handling"


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lvFiles_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            DataGridViewRow row = e.Row;
            if (row.State == DataGridViewElementStates.Selected)
            {
                foreach (DataGridViewRow row1 in FileGridView.SelectedRows)
                {
                }
            }
        }



        /// <summary>
        /// Turns off actions that need a loaded backup and detaches the grid's context menu, so
        /// right-clicking the grid shows nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void disableButtons()
        {

            MenuItem_Extract.Enabled = false;
            MenuItem_Close.Enabled = false;
            MenuStrip_close.Enabled = false;
            FileGridView.ContextMenuStrip = null;
            menu_detailedLoad.Enabled = false;
            extractSelectedtoolStrip.Enabled = false;
            MenuItem_Close.Enabled = false;
        }

        /// <summary>
        /// Turns actions on once a backup is loaded. The toolbar extract button is enabled only
        /// outside viewer mode, and the grid context menu and detailed-load button are not changed
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void enableButtons()
        {

            MenuItem_Extract.Enabled = true;
            MenuItem_Close.Enabled = true;
            if (!m_IsViewer) MenuStrip_extract.Enabled = true;
            MenuStrip_close.Enabled = true;
            extractSelectedtoolStrip.Enabled = true;
        }

        #endregion "Other Event Handling"

        #region "Other Functions"
        /// <summary>
        /// Creates the folderData slots and the FileTable schema. Other code reads these columns by
        /// position (0 Check, 1 Index, 5 FileData, a TapesSection), so inserting a column would
        /// shift those reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void intializeFormData()
        {
            // Fixed at 255 slots. Once VolumeCount is incremented to 255, populateVolumeNode's
            // store throws, and its catch turns that into GlobalData.IndexFlag being set.
            folderData = new ListDictionary[255];
            FileTable = new DataTable("Files");
            FileTable.Columns.Add("Check", typeof(bool));
            FileTable.Columns.Add("Index", typeof(int));
            FileTable.Columns.Add("Icon", typeof(Icon));
            FileTable.Columns.Add("FileName", typeof(string));
            FileTable.Columns.Add("Size(byte)", typeof(string));
            FileTable.Columns.Add("FileData", typeof(TapesSection));
            FileTable.Columns.Add("Modified On", typeof(DateTime));
        }



        /// <summary>
        /// Returns the tree node for a volume section, creating it under set SetCount of
        /// currentStartNode when no existing node is found. The label drops the name's last
        /// character and wraps the rest in parentheses, so "Vol1X" gives "(Vol1)". Only
        /// VOLUME_SNAPSHOT sections are attached and counted; other types get a node that is
        /// returned but not added to the tree. An empty name makes Substring throw. That and any
        /// out-of-range SetCount are caught: GlobalData.IndexFlag is set, and the result is null or
        /// the unattached node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TreeNode populateVolumeNode(TapesSection volNode)
        {
            TreeNode tmpVolumeNode = null;
            try
            {
                // Looks for an existing volume node among the children of set SetCount under the
                // first root node; a match skips creation and leaves VolumeCount unchanged.
                foreach (TreeNode node in tvBackupFolderHierarchy.Nodes[0].Nodes[SetCount].Nodes)
                {
                    if (tvBackupFolderHierarchy.Nodes[0].Nodes[SetCount].Nodes[0].Text == volNode.Name.Substring(0, volNode.Name.Length - 1))
                    {
                        tmpVolumeNode = node;
                        break;
                    }
                }

                if (tmpVolumeNode == null)
                {
                    tmpVolumeNode = new TreeNode("(" + volNode.Name.Substring(0, volNode.Name.Length - 1) + ")");
                    if (volNode.Type == DataSetType.VOLUME_SNAPSHOT)
                    {
                        tmpVolumeNode.ImageIndex = 2;
                        tmpVolumeNode.SelectedImageIndex = 2;
                        tmpVolumeNode.Tag = volNode;
                        currentStartNode.Nodes[SetCount].Nodes.Add(tmpVolumeNode);
                        currentStartNode.Nodes[SetCount].ExpandAll();
                        // VolumeCount and folderData move together: each attached volume takes the
                        // next slot, starting at 0.
                        VolumeCount++;
                        folderData[VolumeCount] = new ListDictionary();
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("populateVolumeNode()", ex);
                // Failure is reported through a shared flag instead of an exception, so callers
                // must check GlobalData.IndexFlag as well as the returned node.
                GlobalData.IndexFlag = true;
            }
            return tmpVolumeNode;
        }

        /// <summary>
        /// Connects the scanner's set, folder, file and progress events to the progress form, and
        /// the form's stop and close events back to this window. msBkUpFile must be set first, or
        /// the first line throws. Nothing here unsubscribes, so calling this twice for the same
        /// scanner and form delivers every update twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void regScanUpdateEvent(ScanProgressForm progressForm)
        {
            msBkUpFile.onSetFound += new BKFFile.setFound(progressForm.setCountChange);
            msBkUpFile.onFolderFound += new BKFFile.folderFound(progressForm.folderCountChange);
            msBkUpFile.onFileFound += new BKFFile.fileFound(progressForm.fileCountChange);
            msBkUpFile.OnProgressChange += new BKFFile.ProgressChange(progressForm.OnProgressChange);
            // Stop on the progress form calls stopProcess, and closing the progress form calls
            // enableMainWindow.
            progressForm.onStop += new ScanProgressForm.stopScan(stopProcess);
            progressForm.onClose += new ScanProgressForm.closeScanForm(enableMainWindow);
        }
        #endregion "Other Functions"
    }
}
