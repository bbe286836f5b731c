/*
 * A progress window shared by scanning and extraction. The caller fills its public labels and
 * calls the four update methods, and it listens to onStop and onClose. OnProgressChange pumps
 * window messages, which is how a Stop click is handled while the work runs on the UI thread. The
 * button raises onStop until the caller relabels it "Close"; after that it raises onClose and
 * closes the form.
 */
using System;
using System.Windows.Forms;
using SysFramework.Tools.SysTableLayout;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Progress of a scan or an extraction: the file, the counts found, the percent, Stop/Close.
    /// </summary>
    public class ScanProgressForm : Form
    {
        public delegate void stopScan();
        public event stopScan onStop;
        public delegate void closeScanForm();
        public event closeScanForm onClose;

        public Label SelectedPath = new Label();
        public Label sysLabelPath = new Label();
        public Label SourceFile = new Label();
        public Label SourceValue = new Label();
        public Label ExtractCnt = new Label();
        public Label ExtractValue = new Label();
        public Label FileScannned = new Label();
        public Label sysLabelbackupFound = new Label();
        public Label BackupFound = new Label();
        public Label sysLabelDirecoriesFound = new Label();
        public Label DirectoriesFound = new Label();
        public Label sysLabelFilesFound = new Label();
        public Label FilesFound = new Label();
        public Label sysLabelPercent = new Label();
        public Label sysLabelBytesRead = new Label();
        public Label sysLabelScanStatus = new Label();
        public ProgressBar ScanProgress = new ProgressBar();
        public Button sysButtonStop = new Button();

        public ScanProgressForm()
        {
            Text = "Scanning";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // With ControlBox off there is no close button in the title bar, so the Stop/Close
            // button is the only built-in way to close this window.
            MinimizeBox = MaximizeBox = ControlBox = false;
            ClientSize = new System.Drawing.Size(460, 260);

            SysTableLayoutPanel table = new SysTableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            SelectedPath.Text = "Source File :";
            SourceFile.Text = "Source :";
            ExtractCnt.Text = "Files Extracted :";
            FileScannned.Text = "Found";
            sysLabelbackupFound.Text = "Backup Sets :";
            sysLabelDirecoriesFound.Text = "Folders :";
            sysLabelFilesFound.Text = "Files :";
            BackupFound.Text = DirectoriesFound.Text = FilesFound.Text = ExtractValue.Text = "0";
            sysLabelPercent.Text = "0%";
            sysButtonStop.Text = "Stop";
            sysButtonStop.Click += new EventHandler(sysButtonStop_Click);
            // Laid out as label/value pairs: entry i goes to column 0 and entry i+1 to column 1 of
            // row i/2. The 20 entries therefore give 10 rows; for example, the percent label and
            // the progress bar at indexes 14 and 15 land in row 7. A null left entry leaves column
            // 0 empty. Right entries cannot be null, because the loop sets their Dock
            // unconditionally.
            Control[] rows =
            {
                SelectedPath, sysLabelPath, SourceFile, SourceValue, ExtractCnt, ExtractValue,
                null, FileScannned, sysLabelbackupFound, BackupFound, sysLabelDirecoriesFound, DirectoriesFound,
                sysLabelFilesFound, FilesFound, sysLabelPercent, ScanProgress, sysLabelBytesRead, sysLabelScanStatus,
                null, sysButtonStop,
            };
            for (int i = 0; i < rows.Length; i += 2)
            {
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                if (rows[i] != null)
                    table.Controls.Add(rows[i], 0, i / 2);
                rows[i + 1].Dock = DockStyle.Fill;
                table.Controls.Add(rows[i + 1], 1, i / 2);
            }
            // Undoes the Fill that the loop gave the button, so this must come after the loop.
            // Without it the button would stretch across the whole value column.
            sysButtonStop.Dock = DockStyle.None;
            sysButtonStop.Anchor = AnchorStyles.Right;
            Controls.Add(table);
        }

        #region Counts and progress
        public void OnProgressChange(int percent, ulong done, ulong total)
        {
            // ProgressBar.Value throws outside its default 0–100 range, so the percent is clamped
            // first: 105 shows as 100 and -3 as 0.
            ScanProgress.Value = Math.Max(0, Math.Min(100, percent));
            sysLabelPercent.Text = ScanProgress.Value + "%";
            // Whole megabytes by integer division: 5,500,000 done of 10,485,760 total shows as
            // 5/10 MB.
            sysLabelBytesRead.Text = (done / (1024 * 1024)) + "/" + (total / (1024 * 1024)) + " MB";
            // Processes queued window messages so the labels repaint and a Stop click is handled
            // before the caller's loop continues. The onStop handler therefore runs inside this
            // call.
            Application.DoEvents();
        }

        public void setCountChange(int count)
        {
            BackupFound.Text = count.ToString();
        }

        public void folderCountChange(int count)
        {
            DirectoriesFound.Text = count.ToString();
        }

        public void fileCountChange(int count)
        {
            // One count sets both the files-found value and the files-extracted value, so the same
            // method serves scanning and extraction.
            FilesFound.Text = ExtractValue.Text = count.ToString();
        }
        #endregion

        // Stop while the work runs; Close once the button says so.
        private void sysButtonStop_Click(object sender, EventArgs e)
        {
            // Compares the exact caption, so the button acts as Close only after the caller has
            // set its text to "Close".
            if (sysButtonStop.Text == "Close")
            {
                // onClose fires before the form closes.
                if (onClose != null)
                    onClose();
                Close();
            }
            else if (onStop != null)
                onStop();
        }
    }
}
