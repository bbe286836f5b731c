/*
 * A bare modal dialog for a percent range of the file. The caller reads the two public
 * NumericUpDown controls directly after ShowDialog returns. Both buttons carry a DialogResult, so
 * the form closes on either one without any check.
 */
using System.Windows.Forms;
using SysFramework.Tools.SysTableLayout;

namespace PrinoVex.Product.BKFRepair
{
    /// <summary>
    /// Asks for the part of the file to scan, from and to percent.
    /// </summary>
    public class PartailScanRange : Form
    {
        public NumericUpDown RangeFrom = new NumericUpDown();
        public NumericUpDown RangeTo = new NumericUpDown();

        public PartailScanRange()
        {
            Text = "Partial Scan";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(300, 110);
            // With the control's default limits of 0 and 100, the range starts as the whole file,
            // from 0 to 100.
            RangeTo.Value = 100;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;

            SysTableLayoutPanel table = new SysTableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            table.Controls.Add(new Label { Text = "From (%) :" }, 0, 0);
            table.Controls.Add(RangeFrom, 1, 0);
            table.Controls.Add(new Label { Text = "To (%) :" }, 0, 1);
            table.Controls.Add(RangeTo, 1, 1);
            table.Controls.Add(ok, 0, 2);
            table.Controls.Add(cancel, 1, 2);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
