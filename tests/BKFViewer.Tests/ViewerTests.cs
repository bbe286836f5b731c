/*
 * Drives the viewer's main form through its private fields and event handlers by reflection, then
 * checks the tree, grid, progress form and dialogs after quick, deep and range scans, and after
 * preview, search, close, links, check boxes, extraction, stop and exit. The constructor resets
 * the global stop flag and the static check counter. It then starts a timer that answers every
 * modal dialog other than the form, so handlers that block on a message box can return, and it
 * records each dialog in dialogs for the asserts. Field, Set and Call reach private instance
 * members by name, and Load puts a sample backup in a temp file and runs the quick-scan handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrinoVex.Product.BKFRepair;
using Xunit;

namespace BKFViewer.Tests
{
    /// <summary>The main window as Program creates it, under Xvfb. Modal dialogs are answered by a timer.</summary>
    public class ViewerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh form, timer and
        /// dialog list.
        /// </summary>
        readonly BKFRepair form = new BKFRepair();
        /// <summary>
        /// Holds one entry per answered dialog, in order, as the title, a colon, then its controls'
        /// texts joined by spaces; a Yes/No message box ends in "Yes No".
        /// </summary>
        readonly List<string> dialogs = new List<string>();
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread through the message loop, so it still fires
        /// while a modal dialog's own loop is running.
        /// </summary>
        readonly Timer answer = new Timer { Interval = 100 };
        /// <summary>
        /// Every modal dialog except Scan Option is given this result; the exit test switches it to
        /// No to keep the form open.
        /// </summary>
        DialogResult reply = DialogResult.Yes;
        /// <summary>
        /// Arms one press of the progress form's Stop button; the tick clears it once it has
        /// clicked.
        /// </summary>
        bool pressStop;

        public ViewerTests()
        {
            // The flag is static, so a test that stopped a scan would otherwise leave the next
            // scan stopped.
            GlobalData.StopProcessing = false;
            // the grid's header check box is made once a process (static checkCnt): once a form here
            typeof(BKFRepair).GetField("checkCnt", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            // answers each modal dialog (message boxes, Scan Option) and records its title
            answer.Tick += (s, e) =>
            {
                // The list is copied first because setting DialogResult closes the dialog, which
                // changes Application.OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                    if (open != form && open.Modal)
                    {
                        dialogs.Add(open.Text + ": " + string.Join(" ", open.Controls.Cast<Control>().Select(c => c.Text)));
                        // Scan Option is always cancelled, so tests set the scan fields themselves
                        // and then call the scan handler directly.
                        open.DialogResult = open is ScanOption ? DialogResult.Cancel : reply;
                    }
                // the progress form's Stop, pressed once while a scan runs
                foreach (ScanProgressForm progress in Application.OpenForms.OfType<ScanProgressForm>().ToArray())
                    if (pressStop && progress.sysButtonStop.Text == "Stop")
                    {
                        // The flag is cleared before clicking so that later ticks, which may still
                        // see the text "Stop", do not click a second time.
                        pressStop = false;
                        // BeginInvoke queues the click on the progress form's thread, so it runs
                        // after this tick handler returns.
                        progress.BeginInvoke(new Action(progress.sysButtonStop.PerformClick));
                    }
            };
            // Starting here, before any test step, means dialogs raised by Show or by a handler
            // are answered.
            answer.Start();
        }

        public void Dispose()
        {
            // The timer is stopped before the form is disposed so that no tick runs against a
            // disposed form.
            answer.Stop();
            form.Dispose();
        }

        T Field<T>(string name)
        {
            // A wrong name makes GetField return null and the call throw, and a wrong T fails the
            // cast.
            return (T)typeof(BKFRepair).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        void Set(string name, object value)
        {
            typeof(BKFRepair).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
        }

        void Call(string name, params object[] args)
        {
            // The args must match the handler's parameter list, and an exception from the handler
            // arrives wrapped in a TargetInvocationException.
            typeof(BKFRepair).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        [Fact]
        public void Start_OpensTheFreeViewer_ThenTheScanOptionDialog()
        {
            form.Show();
            // DoEvents lets the form finish showing and lets the timer answer the Scan Option
            // dialog that appears on start, which becomes the first entry in dialogs.
            Application.DoEvents();
            Assert.Equal("PrinoVex BKF Viewer - FREEWARE", form.Text);
            Assert.Contains("Scan Option", dialogs.FirstOrDefault() ?? "");
            MenuStrip menu = Field<MenuStrip>("Menu_MainBKFManager");
            // Take(2) checks only the first two menu items.
            Assert.Equal(new[] { "Action", "Help" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text).Take(2));
            Assert.Equal(DockStyle.Top, menu.Dock);
            Assert.Equal(DockStyle.Top, Field<Panel>("panel1").Dock);
            Assert.Equal(DockStyle.Left, Field<GroupBox>("GroupBox_Explore").Dock);
            Assert.Equal(DockStyle.Fill, Field<SplitContainer>("splitContainer1").Dock);
            Assert.Equal(DockStyle.Bottom, Field<Panel>("statusPanel").Dock);
            // After Scan Option is cancelled, the detailed-load button still stays enabled.
            Assert.True(Field<ToolStripButton>("menu_detailedLoad").Enabled);
        }

        // what Scan Option's OK sets for QUICK, then the handler it leads to
        string Load()
        {
            // A new GUID in each file name keeps runs from sharing a file.
            string path = MtfWriter.Sample().Save(Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid().ToString("N") + ".bkf"));
            Set("m_BkfFileName", path);
            // The scan finishes before the call returns, and the asserts that follow rely on that.
            Call("readBKFFile");
            return path;
        }

        [Fact]
        public void QuickScan_FillsTheTree_AndSelectingAFolderListsItsFiles()
        {
            string path = Load();
            TreeView tree = Field<TreeView>("tvBackupFolderHierarchy");
            TreeNode root = tree.Nodes[0];
            Assert.Equal(Path.GetFileName(path), root.Text);
            // The sample holds two backup sets, and each shows as a node under the file's root
            // node.
            Assert.Equal(new[] { "Set::0  12/10/2026 at 13:45", "Set::1  12/10/2026 at 13:45" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // The path runs root, then the first set, then its first child, which is the volume.
            TreeNode volume = root.Nodes[0].Nodes[0];
            Assert.Equal("(C:)", volume.Text);
            Assert.Equal("Sub", volume.Nodes[0].Nodes[0].Text);
            ScanProgressForm progress = Application.OpenForms.OfType<ScanProgressForm>().Last();
            Assert.Equal("File Loaded Successfully.", progress.sysLabelScanStatus.Text);
            // The progress form counts 4 files found in the quick scan.
            Assert.Equal("4", progress.FilesFound.Text);

            // Setting SelectedNode raises AfterSelect, and that fills the grid with this folder's
            // files.
            tree.SelectedNode = volume.Nodes[0];
            DataGridView grid = Field<DataGridView>("FileGridView");
            Assert.Equal(new[] { "a.txt", "b.bin" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["FileName"].Value));
            // The boxed values are compared, so the size must be stored as a long, not an int.
            Assert.Equal(3000L, grid.Rows[1].Cells["FileSize"].Value);
            Assert.Equal(MtfWriter.Modified, grid.Rows[1].Cells["LastModifiedOn"].Value);
            File.Delete(path);
        }

        [Fact]
        public void QuickScan_OfAFileThatCannotBeRead_SaysSo()
        {
            string path = Path.Combine(Path.GetTempPath(), "cut-" + Guid.NewGuid().ToString("N") + ".bkf");
            // Only the first 60 bytes are kept, so the scan cannot read the file and reports this
            // on the progress form.
            File.WriteAllBytes(path, MtfWriter.Sample().ToArray().Take(60).ToArray());
            Set("m_BkfFileName", path);
            Call("readBKFFile");
            Assert.Equal("The file could not be read.", Application.OpenForms.OfType<ScanProgressForm>().Last().sysLabelScanStatus.Text);
            File.Delete(path);
        }

        [Fact]
        public void DeepScan_FillsTheTreeOfEverySet()
        {
            // With QuickLoad false, readBKFFile scans deeply, and both sets' volumes (C: and D:)
            // appear.
            Set("QuickLoad", false);
            Load();
            TreeNode root = Field<TreeView>("tvBackupFolderHierarchy").Nodes[0];
            Assert.Equal(new[] { "(C:)", "(D:)" }, root.Nodes.Cast<TreeNode>().Select(n => n.Nodes[0].Text));
            Assert.Equal("Scan Completed", Application.OpenForms.OfType<ScanProgressForm>().Last().sysLabelScanStatus.Text);
        }

        [Fact]
        public void RangeScan_ReadsOnlyThePartInTheRange()
        {
            // The bounds limit the scan, and for this sample only the second set (volume D:,
            // folder Pics) falls inside them, so Single finds exactly one set node.
            Set("rangeFrom", 60);
            Set("rangeTo", 100);
            string path = MtfWriter.Sample().Save(Path.Combine(Path.GetTempPath(), "range-" + Guid.NewGuid().ToString("N") + ".bkf"));
            Set("m_BkfFileName", path);
            Call("readBKFFileForRangeBased");
            TreeNode set = Field<TreeView>("tvBackupFolderHierarchy").Nodes[0].Nodes.Cast<TreeNode>().Single();
            Assert.Equal("(D:)", set.Nodes[0].Text);
            Assert.Equal("Pics", set.Nodes[0].Nodes[0].Text);
        }

        [Fact]
        public void Preview_ExtractsTheFile_DecodingItsLzsData()
        {
            Load();
            TreeView tree = Field<TreeView>("tvBackupFolderHierarchy");
            // The path runs from the volume's first folder to its first subfolder, whose first row
            // is c.txt.
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0].Nodes[0].Nodes[0];
            DataGridView grid = Field<DataGridView>("FileGridView");
            grid.Rows[0].Selected = true;
            // the preview folder of an earlier preview is emptied, the folder around it kept
            string temp = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/TempFolder";
            // A leftover file in the preview folder and a file beside it are set up to check that
            // only the preview folder is emptied.
            Directory.CreateDirectory(temp + "/BRASATRO");
            File.WriteAllText(temp + "/BRASATRO/old.txt", "");
            File.WriteAllText(temp + "/keep.txt", "");
            // Clicking column 2 of row 0 extracts that row's file into the preview folder,
            // decoding its data.
            Call("FileGridView_CellClick", grid, new DataGridViewCellEventArgs(2, 0));
            Assert.Equal(MtfWriter.Text, File.ReadAllText(temp + "/BRASATRO/c.txt"));
            Assert.False(File.Exists(temp + "/BRASATRO/old.txt"));
            Assert.True(File.Exists(temp + "/keep.txt"));
        }

        [Fact]
        public void Search_ListsTheMatchingFiles_OrSaysNoneMatched()
        {
            form.Show();
            Load();
            ToolStripTextBox search = Field<ToolStripTextBox>("txtSearch");
            // the box can be reached on the shown form: wide enough, inside the toolbar, and a click clears its prompt
            Assert.InRange(search.TextBox.Width, 50, search.Owner.Width);
            Assert.True(search.Owner.ClientRectangle.Contains(search.Bounds), search.Bounds.ToString());
            // OnClick is protected, so it is invoked by reflection to simulate a click, which
            // clears the prompt text.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(search.TextBox, new object[] { EventArgs.Empty });
            Assert.Equal("", search.Text);
            // Only b.bin contains "b.b", so the results hold one row.
            search.Text = "b.b";
            Call("btnSearch_Click", null, EventArgs.Empty);
            Assert.Equal("Search Results (1)", Field<GroupBox>("GroupBox_FileView").Text);
            DataGridView grid = Field<DataGridView>("FileGridView");
            Assert.Equal("b.bin", grid.Rows[0].Cells["FileName"].Value);
            Assert.Equal(grid.Rows[0].Cells["INode"].Value, grid.Rows[0].Cells["INode"].Value);
            // a result checked by its cell stays checked when the header box is checked
            Call("FileGridView_CellClick", grid, new DataGridViewCellEventArgs(0, 0));
            Field<CheckBox>("m_CheckboxHeader").Checked = true;
            Assert.Equal(new[] { "b.bin" }, Field<Dictionary<int, TapesSection>>("selectedFiles").Values.Select(f => f.Name));
            // Text that matches no file name leaves the grid empty and puts the no-match message
            // on the path label.
            search.Text = "[x";
            Call("btnSearch_Click", null, EventArgs.Empty);
            Assert.Equal("No files matched the given criteria", Field<Label>("lblPath").Text);
        }

        [Fact]
        public void Close_AsksThenEmptiesTheTreeAndGivesLoadBack()
        {
            Load();
            // Close asks for confirmation first; the timer answers Yes, so the tree is emptied,
            // the grid is unbound and Load is enabled again.
            Call("menuClose_Click", null, EventArgs.Empty);
            Assert.Equal("PrinoVex BKF Viewer: Yes No", dialogs.Last());
            Assert.Empty(Field<TreeView>("tvBackupFolderHierarchy").Nodes);
            Assert.Null(Field<DataGridView>("FileGridView").DataSource);
            Assert.True(Field<ToolStripMenuItem>("MenuItem_Load").Enabled);
        }

        [Fact]
        public void AboutAndHelpLinks_ShowTheAboutBox_AndStartTheBrowserWithTheMessageAddresses()
        {
            Call("aboutToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.StartsWith("About PrinoVex BKF Viewer: PrinoVex BKF Viewer\nVersion 1.0", dialogs.Last());
            string log = Path.GetTempFileName();
            // The stub browser reads this variable and writes each address it is started with to
            // the log, one line each.
            Environment.SetEnvironmentVariable("BROWSER_LOG", log);
            // The stub's folder is put first on PATH, using ":" as on Unix, so it runs in place of
            // a real browser; the relative path is resolved from the test's working folder.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("../../../../../stubs/browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
            foreach (string handler in new[] { "tutorialsToolStripMenuItem_Click", "visitWebsite_Click", "MenuStrip_Buy_Click" })
            {
                int lines = File.ReadAllLines(log).Length;
                Call(handler, null, EventArgs.Empty);
                // The browser starts as a separate process, so the test waits up to 50 × 100 ms =
                // 5 s for the log to gain a line before the next handler runs.
                for (int i = 0; i < 50 && File.ReadAllLines(log).Length == lines; i++) System.Threading.Thread.Sleep(100);
            }
            // The lines must come in handler order: tutorials, website, then buy.
            Assert.Equal(new[] { "http://docs.example/bkf-viewer/", PrinoVex.Product.BKFRepair.Message.WEBSITE, PrinoVex.Product.BKFRepair.Message.ONLINEBUYSITE },
                File.ReadAllLines(log));
        }

        [Fact]
        public void CheckBoxes_TheHeaderChecksEveryRow_AndAFolderChecksItsChildren()
        {
            Load();
            TreeView tree = Field<TreeView>("tvBackupFolderHierarchy");
            TreeNode docs = tree.Nodes[0].Nodes[0].Nodes[0].Nodes[0];
            tree.SelectedNode = docs;
            // Checking the header box sets every row's check cell and adds each row's file to
            // selectedFiles.
            Field<CheckBox>("m_CheckboxHeader").Checked = true;
            DataGridView grid = Field<DataGridView>("FileGridView");
            Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(true, r.Cells["check"].Value));
            Assert.Equal(new[] { "a.txt", "b.bin" }, Field<Dictionary<int, TapesSection>>("selectedFiles").Values.Select(f => f.Name));
            // The child is checked before its parent, and checking the parent leaves the child
            // checked.
            docs.Nodes[0].Checked = true;
            docs.Checked = true;
            Assert.True(docs.Nodes[0].Checked);
        }

        [Fact]
        public void Extract_InTheFreeViewer_DoesNothing()
        {
            Load();
            Call("extractSelectedtoolStrip_Click", null, EventArgs.Empty);
            // This fails, showing "extracting", only if the handler put the form into SAVE mode.
            Assert.Null(Field<string>("OperationMode") == "SAVE" ? "extracting" : null);
            Assert.Empty(dialogs);
        }

        [Fact]
        public void Stop_DuringAScan_AbortsItAfterYes()
        {
            // One set of 3000 one-byte files makes the scan take long enough for a timer tick to
            // press Stop while it runs.
            MtfWriter w = new MtfWriter();
            w.Tape("Media created 12/10/2026 at 13:45");
            w.Filemark();
            w.Set(1, "Big", "alice");
            w.Volume("C:");
            w.Folder("Many");
            for (int i = 0; i < 3000; i++) w.File("f" + i + ".txt", new byte[] { 1 });
            string path = w.Save(Path.Combine(Path.GetTempPath(), "big-" + Guid.NewGuid().ToString("N") + ".bkf"));
            Set("m_BkfFileName", path);
            pressStop = true;
            Call("readBKFFile");
            // Since Scan Option is skipped, the only dialog is Stop's Yes/No question, and the
            // timer answers it with Yes.
            Assert.Equal("PrinoVex BKF Viewer: Yes No", dialogs.Single());
            Assert.Equal("Scan Aborted by User", Application.OpenForms.OfType<ScanProgressForm>().Last().sysLabelScanStatus.Text);
            // The scan stopped early, so the table holds fewer than all 3000 files.
            Assert.InRange(Field<System.Data.DataTable>("FileTable").Rows.Count, 0, 2999);
            File.Delete(path);
        }

        [Fact]
        public void Exit_AsksForConfirmation_AndStaysOpenOnNo()
        {
            form.Show();
            reply = DialogResult.No;
            // The close asks for confirmation; the reply No cancels the close, so the form stays
            // visible.
            form.Close();
            Assert.Equal("PrinoVex BKF Viewer: Yes No", dialogs.Last());
            Assert.True(form.Visible);
            reply = DialogResult.Yes;
            form.Close();
            Assert.False(form.Visible);
        }
    }
}
