using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Config;
namespace PrinoVex.Product.BKFRepair
{
    public partial class BKFRepair : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent(string f_LicenseType, string f_UniqueCode)
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BKFRepair));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.ToolStrip_MainActionsTools = new System.Windows.Forms.ToolStrip();
            this.menu_detailedLoad = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuStrip_load = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuStrip_extract = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.extractSelectedtoolStrip = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuStrip_close = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuStrip_Buy = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator_Buy = new System.Windows.Forms.ToolStripSeparator();
            this.MenuStrip_visitWebsite = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuStrip_Exit = new System.Windows.Forms.ToolStripButton();
            this.txtSearch = new System.Windows.Forms.ToolStripTextBox();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.ImageList_TreeView = new System.Windows.Forms.ImageList(this.components);
            this.ContextMenu_GridPopup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenu_ViewFileGridPopup = new System.Windows.Forms.ToolStripMenuItem();
            this.ImageList_Application = new System.Windows.Forms.ImageList(this.components);
            this.Icons_Tree = new System.Windows.Forms.ImageList(this.components);
            this.ContextMenu_TreePopup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenu_ExtractFolderTreeNode = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItem_About = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItem_Contents = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Buy = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItem_ViewWebsite = new System.Windows.Forms.ToolStripMenuItem();
            this.exchangeBKFRepairToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.activateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_MainBKFManager = new System.Windows.Forms.MenuStrip();
            this.actionMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItem_Load = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItem_Extract = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItem_Close = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenu_TreeRootPopup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenu_CloseRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenu_ExtractRootPopup = new System.Windows.Forms.ToolStripMenuItem();
            this.Icons_Tools = new System.Windows.Forms.ImageList(this.components);
            this.ContextMenu_BKFFile = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ContextMenu_OpenBKFFilePopup = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenu_RemoveBKFFilePopup = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.GroupBox_FileView = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.FileGridView = new System.Windows.Forms.DataGridView();
            this.panelPath = new System.Windows.Forms.Panel();
            this.lblSelectedPath = new System.Windows.Forms.Label();
            this.lblPath = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.FileBrowser = new System.Windows.Forms.WebBrowser();
            this.PanelSplitter = new System.Windows.Forms.Splitter();
            this.GroupBox_Explore = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.GroupBox_ViewContent = new System.Windows.Forms.GroupBox();
            this.tvBackupFolderHierarchy = new System.Windows.Forms.TreeView();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblProgress = new System.Windows.Forms.Label();
            this.loadProgress = new System.Windows.Forms.ProgressBar();
            this.btnStop = new System.Windows.Forms.Button();
            this.lblBytesread = new System.Windows.Forms.Label();
            this.lblTreeSelectErrorMessage = new System.Windows.Forms.Label();
            this.lblApplicationName = new System.Windows.Forms.Label();
            this.lblFilealreadyPresentError = new System.Windows.Forms.Label();
            this.workerThread = new System.ComponentModel.BackgroundWorker();
            this.toolStripMenuItem8_upgrade = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStrip_MainActionsTools.SuspendLayout();
            this.ContextMenu_GridPopup.SuspendLayout();
            this.Menu_MainBKFManager.SuspendLayout();
            this.ContextMenu_TreeRootPopup.SuspendLayout();
            this.ContextMenu_BKFFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.GroupBox_FileView.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FileGridView)).BeginInit();
            this.panelPath.SuspendLayout();
            this.GroupBox_Explore.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.statusPanel.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ToolStrip_MainActionsTools
            // 
            this.ToolStrip_MainActionsTools.AllowMerge = false;
            this.ToolStrip_MainActionsTools.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.ToolStrip_MainActionsTools, "ToolStrip_MainActionsTools");
            this.ToolStrip_MainActionsTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_detailedLoad,
            this.toolStripSeparator1,
            this.MenuStrip_load,
            this.toolStripSeparator5,
            this.MenuStrip_extract,
            this.toolStripSeparator3,
            this.extractSelectedtoolStrip,
            this.toolStripSeparator8,
            this.MenuStrip_close,
            this.toolStripSeparator6,
            this.MenuStrip_Buy,
            this.toolStripSeparator_Buy,
            this.MenuStrip_visitWebsite,
            this.toolStripSeparator2,
            this.MenuStrip_Exit,
            this.txtSearch,
            this.btnSearch,
            this.toolStripSeparator4});
            this.ToolStrip_MainActionsTools.Name = "ToolStrip_MainActionsTools";
            this.ToolStrip_MainActionsTools.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStrip_MainActionsTools_ItemClicked);
            // 
            // menu_detailedLoad
            // 
            resources.ApplyResources(this.menu_detailedLoad, "menu_detailedLoad");
            this.menu_detailedLoad.ForeColor = System.Drawing.SystemColors.ControlText;
            this.menu_detailedLoad.Name = "menu_detailedLoad";
            this.menu_detailedLoad.Click += new System.EventHandler(this.menu_detailedLoad_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // MenuStrip_load
            // 
            resources.ApplyResources(this.MenuStrip_load, "MenuStrip_load");
            this.MenuStrip_load.ForeColor = System.Drawing.SystemColors.ControlText;
            this.MenuStrip_load.Name = "MenuStrip_load";
            this.MenuStrip_load.Click += new System.EventHandler(this.tbOpenBackupFile_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // MenuStrip_extract
            // 
            resources.ApplyResources(this.MenuStrip_extract, "MenuStrip_extract");
            this.MenuStrip_extract.ForeColor = System.Drawing.SystemColors.ControlText;
            this.MenuStrip_extract.Margin = new System.Windows.Forms.Padding(10, 1, 10, 2);
            this.MenuStrip_extract.Name = "MenuStrip_extract";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // extractSelectedtoolStrip
            // 
            resources.ApplyResources(this.extractSelectedtoolStrip, "extractSelectedtoolStrip");
            this.extractSelectedtoolStrip.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.save;
            this.extractSelectedtoolStrip.Margin = new System.Windows.Forms.Padding(10, 1, 10, 2);
            this.extractSelectedtoolStrip.Name = "extractSelectedtoolStrip";
            this.extractSelectedtoolStrip.Click += new System.EventHandler(this.extractSelectedtoolStrip_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // MenuStrip_close
            // 
            this.MenuStrip_close.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.closefile;
            resources.ApplyResources(this.MenuStrip_close, "MenuStrip_close");
            this.MenuStrip_close.Name = "MenuStrip_close";
            this.MenuStrip_close.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // MenuStrip_Buy
            // 
            this.MenuStrip_Buy.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.upgrade;
            resources.ApplyResources(this.MenuStrip_Buy, "MenuStrip_Buy");
            this.MenuStrip_Buy.Name = "MenuStrip_Buy";
            this.MenuStrip_Buy.Click += new System.EventHandler(this.MenuStrip_Buy_Click);
            // 
            // toolStripSeparator_Buy
            // 
            this.toolStripSeparator_Buy.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.toolStripSeparator_Buy.Name = "toolStripSeparator_Buy";
            resources.ApplyResources(this.toolStripSeparator_Buy, "toolStripSeparator_Buy");
            // 
            // MenuStrip_visitWebsite
            // 
            resources.ApplyResources(this.MenuStrip_visitWebsite, "MenuStrip_visitWebsite");
            this.MenuStrip_visitWebsite.ForeColor = System.Drawing.SystemColors.ControlText;
            this.MenuStrip_visitWebsite.Margin = new System.Windows.Forms.Padding(10, 1, 10, 2);
            this.MenuStrip_visitWebsite.Name = "MenuStrip_visitWebsite";
            this.MenuStrip_visitWebsite.Click += new System.EventHandler(this.visitWebsite_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // MenuStrip_Exit
            // 
            resources.ApplyResources(this.MenuStrip_Exit, "MenuStrip_Exit");
            this.MenuStrip_Exit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.MenuStrip_Exit.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.Exit;
            this.MenuStrip_Exit.Margin = new System.Windows.Forms.Padding(10, 1, 10, 2);
            this.MenuStrip_Exit.Name = "MenuStrip_Exit";
            this.MenuStrip_Exit.Click += new System.EventHandler(this.exit_Click);
            // 
            // txtSearch
            // 
            this.txtSearch.AcceptsReturn = true;
            this.txtSearch.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.txtSearch.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtSearch.BackColor = System.Drawing.Color.White;
            this.txtSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtSearch, "txtSearch");
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Click += new System.EventHandler(this.txtSearch_Click);
            // 
            // btnSearch
            // 
            this.btnSearch.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnSearch, "btnSearch");
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // ImageList_TreeView
            // 
            this.ImageList_TreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList_TreeView.ImageStream")));
            this.ImageList_TreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageList_TreeView.Images.SetKeyName(0, "OpenFile.ico");
            this.ImageList_TreeView.Images.SetKeyName(1, "lock.ico");
            this.ImageList_TreeView.Images.SetKeyName(2, "FOLDER.ICO");
            this.ImageList_TreeView.Images.SetKeyName(3, "Visit-Website.ico");
            this.ImageList_TreeView.Images.SetKeyName(4, "About.ico");
            this.ImageList_TreeView.Images.SetKeyName(5, "Add-Cart.ico");
            this.ImageList_TreeView.Images.SetKeyName(6, "Email-Attach.ico");
            this.ImageList_TreeView.Images.SetKeyName(7, "Exit.ico");
            this.ImageList_TreeView.Images.SetKeyName(8, "Files.ico");
            this.ImageList_TreeView.Images.SetKeyName(9, "Folder.ico");
            this.ImageList_TreeView.Images.SetKeyName(10, "help.ico");
            this.ImageList_TreeView.Images.SetKeyName(11, "Open-BKF.ico");
            this.ImageList_TreeView.Images.SetKeyName(12, "Open-Catalog.ico");
            this.ImageList_TreeView.Images.SetKeyName(13, "Remove-Cart.ico");
            this.ImageList_TreeView.Images.SetKeyName(14, "Save.ico");
            this.ImageList_TreeView.Images.SetKeyName(15, "Save-Compressed.ico");
            this.ImageList_TreeView.Images.SetKeyName(16, "Settings.ico");
            this.ImageList_TreeView.Images.SetKeyName(17, "Stop.ico");
            this.ImageList_TreeView.Images.SetKeyName(18, "Tutorial.ico");
            // 
            // ContextMenu_GridPopup
            // 
            this.ContextMenu_GridPopup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenu_ViewFileGridPopup});
            this.ContextMenu_GridPopup.Name = "gridPopup";
            resources.ApplyResources(this.ContextMenu_GridPopup, "ContextMenu_GridPopup");
            // 
            // ContextMenu_ViewFileGridPopup
            // 
            this.ContextMenu_ViewFileGridPopup.BackColor = System.Drawing.SystemColors.Info;
            resources.ApplyResources(this.ContextMenu_ViewFileGridPopup, "ContextMenu_ViewFileGridPopup");
            this.ContextMenu_ViewFileGridPopup.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.Preview_File;
            this.ContextMenu_ViewFileGridPopup.Name = "ContextMenu_ViewFileGridPopup";
            this.ContextMenu_ViewFileGridPopup.Click += new System.EventHandler(this.viewFileToolStripMenuItem_Click);
            // 
            // ImageList_Application
            // 
            this.ImageList_Application.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList_Application.ImageStream")));
            this.ImageList_Application.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageList_Application.Images.SetKeyName(0, "Load.ico");
            this.ImageList_Application.Images.SetKeyName(1, "Close-2.ico");
            this.ImageList_Application.Images.SetKeyName(2, "Disk.ico");
            this.ImageList_Application.Images.SetKeyName(3, "Machine.ICO");
            this.ImageList_Application.Images.SetKeyName(4, "Open-2.ico");
            this.ImageList_Application.Images.SetKeyName(5, "tape.ico");
            // 
            // Icons_Tree
            // 
            this.Icons_Tree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Icons_Tree.ImageStream")));
            this.Icons_Tree.TransparentColor = System.Drawing.Color.Transparent;
            this.Icons_Tree.Images.SetKeyName(0, "");
            this.Icons_Tree.Images.SetKeyName(1, "New-OpenFolder.ico");
            this.Icons_Tree.Images.SetKeyName(2, "");
            this.Icons_Tree.Images.SetKeyName(3, "New-CloseFolder.ico");
            this.Icons_Tree.Images.SetKeyName(4, "");
            this.Icons_Tree.Images.SetKeyName(5, "Compressed.ico");
            // 
            // ContextMenu_TreePopup
            // 
            this.ContextMenu_TreePopup.Name = "ContextMenu_TreePopup";
            resources.ApplyResources(this.ContextMenu_TreePopup, "ContextMenu_TreePopup");
            // 
            // ContextMenu_ExtractFolderTreeNode
            // 
            this.ContextMenu_ExtractFolderTreeNode.Name = "ContextMenu_ExtractFolderTreeNode";
            resources.ApplyResources(this.ContextMenu_ExtractFolderTreeNode, "ContextMenu_ExtractFolderTreeNode");
            // 
            // aboutMenu
            // 
            this.aboutMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItem_About,
            this.MenuItem_Contents,
            this.toolStripMenuItem_Buy,
            this.MenuItem_ViewWebsite,
            this.exchangeBKFRepairToolStripMenuItem,
            this.activateToolStripMenuItem});
            resources.ApplyResources(this.aboutMenu, "aboutMenu");
            this.aboutMenu.Name = "aboutMenu";
            // 
            // MenuItem_About
            // 
            this.MenuItem_About.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.MenuItem_About, "MenuItem_About");
            this.MenuItem_About.Name = "MenuItem_About";
            this.MenuItem_About.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // MenuItem_Contents
            // 
            this.MenuItem_Contents.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.MenuItem_Contents, "MenuItem_Contents");
            this.MenuItem_Contents.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.help;
            this.MenuItem_Contents.Name = "MenuItem_Contents";
            this.MenuItem_Contents.Click += new System.EventHandler(this.tutorialsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem_Buy
            // 
            this.toolStripMenuItem_Buy.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.buy_cart;
            this.toolStripMenuItem_Buy.Name = "toolStripMenuItem_Buy";
            resources.ApplyResources(this.toolStripMenuItem_Buy, "toolStripMenuItem_Buy");
            this.toolStripMenuItem_Buy.Click += new System.EventHandler(this.MenuStrip_Buy_Click);
            // 
            // MenuItem_ViewWebsite
            // 
            this.MenuItem_ViewWebsite.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.MenuItem_ViewWebsite, "MenuItem_ViewWebsite");
            this.MenuItem_ViewWebsite.Name = "MenuItem_ViewWebsite";
            this.MenuItem_ViewWebsite.Click += new System.EventHandler(this.visitWebsiteToolStripMenuItem_Click);
            // 
            // exchangeBKFRepairToolStripMenuItem
            // 
            this.exchangeBKFRepairToolStripMenuItem.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.exchangeBKFRepairToolStripMenuItem, "exchangeBKFRepairToolStripMenuItem");
            this.exchangeBKFRepairToolStripMenuItem.Name = "exchangeBKFRepairToolStripMenuItem";
            this.exchangeBKFRepairToolStripMenuItem.Click += new System.EventHandler(this.exchangeBKFRepairToolStripMenuItem_Click);
            // 
            // activateToolStripMenuItem
            // 
            this.activateToolStripMenuItem.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.activateToolStripMenuItem, "activateToolStripMenuItem");
            this.activateToolStripMenuItem.Name = "activateToolStripMenuItem";
            this.activateToolStripMenuItem.Click += new System.EventHandler(this.activateToolStripMenuItem_Click);
            // 
            // Menu_MainBKFManager
            // 
            this.Menu_MainBKFManager.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this.Menu_MainBKFManager, "Menu_MainBKFManager");
            this.Menu_MainBKFManager.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.actionMenu,
            this.aboutMenu});
            this.Menu_MainBKFManager.Name = "Menu_MainBKFManager";
            // 
            // actionMenu
            // 
            this.actionMenu.Dock = System.Windows.Forms.DockStyle.Top;
            this.actionMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItem_Load,
            this.MenuItem_Extract,
            this.MenuItem_Close,
            this.exitToolStripMenuItem,
            this.toolStripMenuItem8_upgrade});
            this.actionMenu.Name = "actionMenu";
            resources.ApplyResources(this.actionMenu, "actionMenu");
            // 
            // MenuItem_Load
            // 
            this.MenuItem_Load.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            resources.ApplyResources(this.MenuItem_Load, "MenuItem_Load");
            this.MenuItem_Load.Name = "MenuItem_Load";
            this.MenuItem_Load.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // MenuItem_Extract
            // 
            this.MenuItem_Extract.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            resources.ApplyResources(this.MenuItem_Extract, "MenuItem_Extract");
            this.MenuItem_Extract.Name = "MenuItem_Extract";
            this.MenuItem_Extract.Click += new System.EventHandler(this.menuSave_Click);
            // 
            // MenuItem_Close
            // 
            this.MenuItem_Close.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            resources.ApplyResources(this.MenuItem_Close, "MenuItem_Close");
            this.MenuItem_Close.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.closefile;
            this.MenuItem_Close.Name = "MenuItem_Close";
            this.MenuItem_Close.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.exitToolStripMenuItem.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.Exit;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // ContextMenu_TreeRootPopup
            // 
            resources.ApplyResources(this.ContextMenu_TreeRootPopup, "ContextMenu_TreeRootPopup");
            this.ContextMenu_TreeRootPopup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenu_CloseRoot});
            this.ContextMenu_TreeRootPopup.Name = "treeRootLevelPopup";
            // 
            // ContextMenu_CloseRoot
            // 
            this.ContextMenu_CloseRoot.BackColor = System.Drawing.SystemColors.Info;
            this.ContextMenu_CloseRoot.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.closefile;
            this.ContextMenu_CloseRoot.Name = "ContextMenu_CloseRoot";
            resources.ApplyResources(this.ContextMenu_CloseRoot, "ContextMenu_CloseRoot");
            this.ContextMenu_CloseRoot.Click += new System.EventHandler(this.closeRootPopup_Click);
            // 
            // ContextMenu_ExtractRootPopup
            // 
            this.ContextMenu_ExtractRootPopup.BackColor = System.Drawing.SystemColors.Info;
            resources.ApplyResources(this.ContextMenu_ExtractRootPopup, "ContextMenu_ExtractRootPopup");
            this.ContextMenu_ExtractRootPopup.Name = "ContextMenu_ExtractRootPopup";
            this.ContextMenu_ExtractRootPopup.Click += new System.EventHandler(this.saveBackupRootPopup_Click);
            // 
            // Icons_Tools
            // 
            this.Icons_Tools.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Icons_Tools.ImageStream")));
            this.Icons_Tools.TransparentColor = System.Drawing.Color.Transparent;
            this.Icons_Tools.Images.SetKeyName(0, "Visit-Website.ico");
            this.Icons_Tools.Images.SetKeyName(1, "BKF.ico");
            this.Icons_Tools.Images.SetKeyName(2, "Closed-Folder.ico");
            this.Icons_Tools.Images.SetKeyName(3, "Compressed.ico");
            this.Icons_Tools.Images.SetKeyName(4, "Contents.ico");
            this.Icons_Tools.Images.SetKeyName(5, "Disk.ico");
            this.Icons_Tools.Images.SetKeyName(6, "Email.ico");
            this.Icons_Tools.Images.SetKeyName(7, "File.ico");
            this.Icons_Tools.Images.SetKeyName(8, "Folder.ico");
            this.Icons_Tools.Images.SetKeyName(9, "Open.ico");
            this.Icons_Tools.Images.SetKeyName(10, "Open-Catalog.ico");
            this.Icons_Tools.Images.SetKeyName(11, "Save.ico");
            this.Icons_Tools.Images.SetKeyName(12, "Save-All.ico");
            this.Icons_Tools.Images.SetKeyName(13, "Save-Catalog.ico");
            this.Icons_Tools.Images.SetKeyName(14, "Search.ico");
            this.Icons_Tools.Images.SetKeyName(15, "Settings.ico");
            this.Icons_Tools.Images.SetKeyName(16, "TapeVolume.ico");
            // 
            // ContextMenu_BKFFile
            // 
            resources.ApplyResources(this.ContextMenu_BKFFile, "ContextMenu_BKFFile");
            this.ContextMenu_BKFFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ContextMenu_OpenBKFFilePopup,
            this.ContextMenu_RemoveBKFFilePopup});
            this.ContextMenu_BKFFile.Name = "bkfFileMenu";
            this.ContextMenu_BKFFile.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenu_BKFFile_Opening);
            // 
            // ContextMenu_OpenBKFFilePopup
            // 
            this.ContextMenu_OpenBKFFilePopup.BackColor = System.Drawing.SystemColors.Info;
            this.ContextMenu_OpenBKFFilePopup.Name = "ContextMenu_OpenBKFFilePopup";
            resources.ApplyResources(this.ContextMenu_OpenBKFFilePopup, "ContextMenu_OpenBKFFilePopup");
            this.ContextMenu_OpenBKFFilePopup.Click += new System.EventHandler(this.bkfFileMenu_OpenBkfFile_Click);
            // 
            // ContextMenu_RemoveBKFFilePopup
            // 
            this.ContextMenu_RemoveBKFFilePopup.BackColor = System.Drawing.SystemColors.Info;
            this.ContextMenu_RemoveBKFFilePopup.Name = "ContextMenu_RemoveBKFFilePopup";
            resources.ApplyResources(this.ContextMenu_RemoveBKFFilePopup, "ContextMenu_RemoveBKFFilePopup");
            this.ContextMenu_RemoveBKFFilePopup.Click += new System.EventHandler(this.ContextMenu_RemoveBKFFilePopup_Click);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.BKF_Header;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.ToolStrip_MainActionsTools);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.splitContainer1);
            this.panel2.Controls.Add(this.PanelSplitter);
            this.panel2.Controls.Add(this.GroupBox_Explore);
            this.panel2.Controls.Add(this.statusPanel);
            this.panel2.Controls.Add(this.lblTreeSelectErrorMessage);
            this.panel2.Controls.Add(this.lblApplicationName);
            this.panel2.Controls.Add(this.lblFilealreadyPresentError);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.GroupBox_FileView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.FileBrowser);
            // 
            // GroupBox_FileView
            // 
            this.GroupBox_FileView.BackColor = System.Drawing.Color.White;
            this.GroupBox_FileView.Controls.Add(this.tableLayoutPanel3);
            this.GroupBox_FileView.Controls.Add(this.lblMessage);
            resources.ApplyResources(this.GroupBox_FileView, "GroupBox_FileView");
            this.GroupBox_FileView.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.GroupBox_FileView.Name = "GroupBox_FileView";
            this.GroupBox_FileView.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.FileGridView, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.panelPath, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // FileGridView
            // 
            this.FileGridView.AllowUserToAddRows = false;
            this.FileGridView.AllowUserToDeleteRows = false;
            this.FileGridView.AllowUserToOrderColumns = true;
            this.FileGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            this.FileGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.FileGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.FileGridView.BackgroundColor = System.Drawing.Color.White;
            this.FileGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.MenuHighlight;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Verdana", 8.25F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Info;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.FileGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.FileGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.FileGridView, "FileGridView");
            this.FileGridView.GridColor = System.Drawing.SystemColors.MenuHighlight;
            this.FileGridView.Name = "FileGridView";
            this.FileGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.FileGridView.RowHeadersVisible = false;
            this.FileGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.FileGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.FileGridView_CellClick);
            // 
            // panelPath
            // 
            this.panelPath.BackColor = System.Drawing.Color.White;
            this.panelPath.Controls.Add(this.lblSelectedPath);
            this.panelPath.Controls.Add(this.lblPath);
            resources.ApplyResources(this.panelPath, "panelPath");
            this.panelPath.Name = "panelPath";
            // 
            // lblSelectedPath
            // 
            resources.ApplyResources(this.lblSelectedPath, "lblSelectedPath");
            this.lblSelectedPath.Name = "lblSelectedPath";
            // 
            // lblPath
            // 
            resources.ApplyResources(this.lblPath, "lblPath");
            this.lblPath.Name = "lblPath";
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.BackColor = System.Drawing.SystemColors.ControlText;
            this.lblMessage.ForeColor = System.Drawing.Color.LightGoldenrodYellow;
            this.lblMessage.Name = "lblMessage";
            // 
            // FileBrowser
            // 
            resources.ApplyResources(this.FileBrowser, "FileBrowser");
            this.FileBrowser.IsWebBrowserContextMenuEnabled = false;
            this.FileBrowser.Name = "FileBrowser";
            this.FileBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // PanelSplitter
            // 
            resources.ApplyResources(this.PanelSplitter, "PanelSplitter");
            this.PanelSplitter.Name = "PanelSplitter";
            this.PanelSplitter.TabStop = false;
            // 
            // GroupBox_Explore
            // 
            this.GroupBox_Explore.BackColor = System.Drawing.Color.White;
            this.GroupBox_Explore.Controls.Add(this.tableLayoutPanel1);
            this.GroupBox_Explore.Controls.Add(this.tvBackupFolderHierarchy);
            resources.ApplyResources(this.GroupBox_Explore, "GroupBox_Explore");
            this.GroupBox_Explore.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.GroupBox_Explore.Name = "GroupBox_Explore";
            this.GroupBox_Explore.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.GroupBox_ViewContent, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // GroupBox_ViewContent
            // 
            this.GroupBox_ViewContent.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.GroupBox_ViewContent, "GroupBox_ViewContent");
            this.GroupBox_ViewContent.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.GroupBox_ViewContent.Name = "GroupBox_ViewContent";
            this.GroupBox_ViewContent.TabStop = false;
            // 
            // tvBackupFolderHierarchy
            // 
            this.tvBackupFolderHierarchy.BackColor = System.Drawing.Color.White;
            this.tvBackupFolderHierarchy.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvBackupFolderHierarchy.CheckBoxes = true;
            resources.ApplyResources(this.tvBackupFolderHierarchy, "tvBackupFolderHierarchy");
            this.tvBackupFolderHierarchy.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.tvBackupFolderHierarchy.ImageList = this.ImageList_Application;
            this.tvBackupFolderHierarchy.Name = "tvBackupFolderHierarchy";
            this.tvBackupFolderHierarchy.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvBackupFolderHierarchy_AfterCheck_1);
            this.tvBackupFolderHierarchy.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvBackupFolderHierarchy_AfterSelect);
            // 
            // statusPanel
            // 
            this.statusPanel.BackColor = System.Drawing.SystemColors.MenuHighlight;
            this.statusPanel.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.statusPanel, "statusPanel");
            this.statusPanel.Name = "statusPanel";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.lblProgress, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.loadProgress, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnStop, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblBytesread, 2, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lblProgress
            // 
            resources.ApplyResources(this.lblProgress, "lblProgress");
            this.lblProgress.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.lblProgress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblProgress.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblProgress.Name = "lblProgress";
            // 
            // loadProgress
            // 
            resources.ApplyResources(this.loadProgress, "loadProgress");
            this.loadProgress.Name = "loadProgress";
            // 
            // btnStop
            // 
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.Name = "btnStop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblBytesread
            // 
            resources.ApplyResources(this.lblBytesread, "lblBytesread");
            this.lblBytesread.BackColor = System.Drawing.Color.DimGray;
            this.lblBytesread.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblBytesread.ForeColor = System.Drawing.Color.White;
            this.lblBytesread.Name = "lblBytesread";
            // 
            // lblTreeSelectErrorMessage
            // 
            resources.ApplyResources(this.lblTreeSelectErrorMessage, "lblTreeSelectErrorMessage");
            this.lblTreeSelectErrorMessage.Name = "lblTreeSelectErrorMessage";
            // 
            // lblApplicationName
            // 
            resources.ApplyResources(this.lblApplicationName, "lblApplicationName");
            this.lblApplicationName.Name = "lblApplicationName";
            // 
            // lblFilealreadyPresentError
            // 
            resources.ApplyResources(this.lblFilealreadyPresentError, "lblFilealreadyPresentError");
            this.lblFilealreadyPresentError.Name = "lblFilealreadyPresentError";
            // 
            // workerThread
            // 
            this.workerThread.WorkerReportsProgress = true;
            this.workerThread.DoWork += new System.ComponentModel.DoWorkEventHandler(this.workerThread_DoWork);
            // 
            // toolStripMenuItem8_upgrade
            // 
            this.toolStripMenuItem8_upgrade.Image = global::PrinoVex.Product.BKFRepair.Properties.Resources.upgrade;
            this.toolStripMenuItem8_upgrade.Name = "toolStripMenuItem8_upgrade";
            resources.ApplyResources(this.toolStripMenuItem8_upgrade, "toolStripMenuItem8_upgrade");
            this.toolStripMenuItem8_upgrade.Click += new System.EventHandler(this.toolStripMenuItem8_upgrade_Click);
            // 
            // BKFRepair
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.Menu_MainBKFManager);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = this.Menu_MainBKFManager;
            this.Name = "BKFRepair";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BKFRepair_FormClosing);
            this.Load += new System.EventHandler(this.BackupManager_Load);
            this.Shown += new System.EventHandler(this.BKFRepair_Shown);
            this.ToolStrip_MainActionsTools.ResumeLayout(false);
            this.ToolStrip_MainActionsTools.PerformLayout();
            this.ContextMenu_GridPopup.ResumeLayout(false);
            this.Menu_MainBKFManager.ResumeLayout(false);
            this.Menu_MainBKFManager.PerformLayout();
            this.ContextMenu_TreeRootPopup.ResumeLayout(false);
            this.ContextMenu_BKFFile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.GroupBox_FileView.ResumeLayout(false);
            this.GroupBox_FileView.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.FileGridView)).EndInit();
            this.panelPath.ResumeLayout(false);
            this.panelPath.PerformLayout();
            this.GroupBox_Explore.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.statusPanel.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
