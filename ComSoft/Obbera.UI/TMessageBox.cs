/*
 * Thin wrappers over MessageBox.Show: the short form uses Application.ProductName as the caption,
 * and the long form passes caption, buttons and icon straight through.
 */
using System.Windows.Forms;

namespace Obbera.UI
{
    /// <summary>Message box with the program's name as default caption.</summary>
    public static class TMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text, Application.ProductName);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
