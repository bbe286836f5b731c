/*
 * A modal dialog that asks whether to extract a volume into a chosen folder or back to its
 * original place. It returns the answer through public fields. The caller reads IsCancled,
 * extractMode and savePath after the dialog closes. Only ok_Click writes them, so Cancel, Escape
 * or the close box leave IsCancled true and both strings null. Browse only fills the path box; the
 * check that the folder exists happens on OK.
 */
using System;
using System.Windows.Forms;
using SysFramework.Tools.SysTableLayout;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Asks where to extract a volume: SELECTED (a chosen folder) or ORIGINAL (its original place).
    /// </summary>
    public class ExportOption : Form
    {
        public bool IsCancled = true;
        public string extractMode = null;
        public string savePath = null;

        private RadioButton rbSelected = new RadioButton();
        private RadioButton rbOriginal = new RadioButton();
        private TextBox txtPath = new TextBox();

        public ExportOption(string volumeName)
        {
            Text = "Export Option";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(420, 150);

            rbSelected.Text = "Extract to the selected folder";
            rbSelected.Checked = true;
            // The volume name is only shown in this label; it is not stored or returned.
            rbOriginal.Text = "Extract to the original place (" + volumeName + ")";
            Button browse = new Button();
            browse.Text = "Browse...";
            browse.Click += new EventHandler(browse_Click);
            Button ok = new Button();
            ok.Text = "OK";
            ok.Click += new EventHandler(ok_Click);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;

            SysTableLayoutPanel table = new SysTableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 3;
            table.Controls.Add(rbSelected, 0, 0);
            table.Controls.Add(txtPath, 1, 0);
            table.Controls.Add(browse, 2, 0);
            table.Controls.Add(rbOriginal, 0, 1);
            // Spans all three columns, so the long label with the volume name is not squeezed into
            // the first column.
            table.SetColumnSpan(rbOriginal, 3);
            table.Controls.Add(ok, 1, 2);
            table.Controls.Add(cancel, 2, 2);
            txtPath.Dock = DockStyle.Fill;
            rbSelected.AutoSize = rbOriginal.AutoSize = true;
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void browse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
                txtPath.Text = dlg.SelectedPath;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // An empty or nonexistent path keeps the dialog open, because returning before
            // DialogResult is set leaves the form showing. No folder is checked when ORIGINAL is
            // chosen.
            if (rbSelected.Checked && !System.IO.Directory.Exists(txtPath.Text))
            {
                PrinoVex.Gadgets.Util.ShowAlert(Message.CAPTION, "Please select a folder.");
                return;
            }
            extractMode = rbOriginal.Checked ? "ORIGINAL" : "SELECTED";
            // ORIGINAL hands back a null savePath, so the destination cannot be taken from this
            // field in that mode.
            savePath = rbOriginal.Checked ? null : txtPath.Text;
            IsCancled = false;
            // Setting DialogResult on the modal form closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }
    }
}
