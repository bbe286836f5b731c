/*
 * Shows the product's message boxes, mapping each Choice onto WinForms buttons and icons.
 */
using System.Windows.Forms;

namespace PrinoVex.Gadgets
{
    /// <summary>
    /// Buttons of an alert.
    /// </summary>
    public enum Choice
    {
        Ok,
        YesNo,
        YN,
        AGREENO,
        Warning,
    }

    /// <summary>
    /// Message boxes of the product.
    /// </summary>
    public static class Util
    {
        public static DialogResult ShowAlert(string caption, string message)
        {
            // This overload gives a single OK button with an information icon.
            return ShowAlert(caption, message, Choice.Ok);
        }

        public static DialogResult ShowAlert(string caption, string message, Choice choice)
        {
            // YesNo, YN and AGREENO all show the same Yes/No question box. Warning shows OK with a
            // warning icon. Ok and any undefined value fall through to OK with an information
            // icon.
            switch (choice)
            {
                case Choice.YesNo:
                case Choice.YN:
                case Choice.AGREENO:
                    return MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                case Choice.Warning:
                    return MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                default:
                    return MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Licence activation: not available in this build, so nothing is activated.
        /// </summary>
        public static bool ActivateProduct(string productName)
        {
            // The caller gets false once the alert is closed, whatever productName is.
            ShowAlert(productName, "Product activation is not available.");
            return false;
        }
    }
}
