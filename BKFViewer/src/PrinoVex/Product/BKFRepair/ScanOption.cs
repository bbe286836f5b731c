/*
 * A modal dialog that collects the backup file to open and the way to scan it. It returns the
 * choice through public fields. Only ok_Click fills filePath, scanMode and the range and clears
 * m_IsCanceled, and only once the file exists. Any other way out leaves the defaults: cancelled,
 * null strings and -1. The three radio buttons sit in one container, so exactly one mode is
 * checked, with Quick checked at the start.
 */
using System;
using System.Windows.Forms;
using SysFramework.Tools.SysTableLayout;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Asks for the .bkf file and the scan mode: QUICK, DEEP or RANGE (from/to percent).
    /// </summary>
    public class ScanOption : Form
    {
        public bool m_IsCanceled = true;
        public string scanMode = null;
        public string filePath = null;
        /// <summary>
        /// -1 means no range: both values stay -1 unless the RANGE mode is confirmed with OK.
        /// </summary>
        public int rangeFrom = -1;
        public int rangeTo = -1;

        private TextBox txtFile = new TextBox();
        private RadioButton rbQuick = new RadioButton();
        private RadioButton rbDeep = new RadioButton();
        private RadioButton rbRange = new RadioButton();
        private NumericUpDown numFrom = new NumericUpDown();
        private NumericUpDown numTo = new NumericUpDown();

        public ScanOption()
        {
            Text = "Scan Option";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(420, 200);

            Button browse = new Button();
            browse.Text = "Browse...";
            browse.Click += new EventHandler(browse_Click);
            rbQuick.Text = "Quick scan";
            rbQuick.Checked = true;
            rbDeep.Text = "Deep scan";
            rbRange.Text = "Range scan (%)";
            numTo.Value = 100;
            Button ok = new Button();
            ok.Text = "OK";
            ok.Click += new EventHandler(ok_Click);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;

            SysTableLayoutPanel table = new SysTableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 3;
            table.Controls.Add(new Label { Text = "BKF file :" }, 0, 0);
            table.Controls.Add(txtFile, 1, 0);
            table.Controls.Add(browse, 2, 0);
            table.Controls.Add(rbQuick, 0, 1);
            table.Controls.Add(rbDeep, 0, 2);
            table.Controls.Add(rbRange, 0, 3);
            table.Controls.Add(numFrom, 1, 3);
            table.Controls.Add(numTo, 2, 3);
            table.Controls.Add(ok, 1, 4);
            table.Controls.Add(cancel, 2, 4);
            txtFile.Dock = DockStyle.Fill;
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void browse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Two filter entries: .bkf files come first, so they are the ones listed by default,
            // then all files.
            dlg.Filter = "Backup files (*.bkf)|*.bkf|All files (*.*)|*.*";
            if (dlg.ShowDialog() == DialogResult.OK)
                txtFile.Text = dlg.FileName;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // An empty or missing path shows the alert and returns before DialogResult is set, so
            // the dialog stays open.
            if (!System.IO.File.Exists(txtFile.Text))
            {
                PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please select a BKF file.");
                return;
            }
            filePath = txtFile.Text;
            // Deep is tested before Range, and QUICK is the fallback when neither is checked.
            // Because the buttons are exclusive, the order only decides that fallback.
            scanMode = rbDeep.Checked ? "DEEP" : rbRange.Checked ? "RANGE" : "QUICK";
            if (rbRange.Checked)
            {
                // The percent boxes are read only in RANGE mode, converting their decimal values
                // to int; for example, 25 and 75 give rangeFrom 25 and rangeTo 75.
                rangeFrom = (int)numFrom.Value;
                rangeTo = (int)numTo.Value;
            }
            m_IsCanceled = false;
            DialogResult = DialogResult.OK;
        }
    }
}
