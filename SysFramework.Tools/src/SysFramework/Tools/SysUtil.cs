using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysFramework.Tools
{
	public static class SysUtil
	{
		/// <summary>
		/// Shows the about box of a product: its name, version, website and year.
		/// </summary>
		public static void ShowAboutUs(string productName, string versionNumber, string website, int year)
		{
			// The using block disposes the form once ShowDialog returns, because a form shown
			// modally is only hidden when it closes, not disposed.
			using (Form about = new Form())
			{
				about.Text = "About " + productName;
				about.FormBorderStyle = FormBorderStyle.FixedDialog;
				about.StartPosition = FormStartPosition.CenterParent;
				about.MinimizeBox = about.MaximizeBox = false;
				about.ClientSize = new Size(320, 130);
				Label text = new Label();
				text.Text = productName + "\nVersion " + versionNumber + "\n" + website + "\n\u00a9 " + year;
				text.SetBounds(12, 12, 296, 70);
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(233, 92, 75, 26);
				about.Controls.Add(text);
				about.Controls.Add(ok);
				about.AcceptButton = ok;
				about.ShowDialog();
			}
		}
	}
}
