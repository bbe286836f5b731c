using System;
using System.Windows.Forms;

namespace PrinoVex.Product.BKFRepair
{
    static class Program
    {
        /// <summary>
        /// The start: the free PrinoVex BKF Viewer.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before the first window is created, or WinForms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BKFRepair());
        }
    }
}
