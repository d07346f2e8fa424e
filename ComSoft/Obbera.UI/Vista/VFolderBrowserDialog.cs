/*
 * Wraps a FolderBrowserDialog in a Component and passes SelectedPath, Description and both
 * ShowDialog calls straight through to the held dialog.
 */
using System.Windows.Forms;

namespace Obbera.UI.Vista
{
    /// <summary>Folder browser dialog (the Windows Forms one; FolderBrowserDialog is sealed, so this holds one).</summary>
    public class VFolderBrowserDialog : System.ComponentModel.Component
    {
        private readonly FolderBrowserDialog m_dialog = new FolderBrowserDialog();

        public string SelectedPath { get { return m_dialog.SelectedPath; } set { m_dialog.SelectedPath = value; } }
        public string Description { get { return m_dialog.Description; } set { m_dialog.Description = value; } }

        public DialogResult ShowDialog()
        {
            return m_dialog.ShowDialog();
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            return m_dialog.ShowDialog(owner);
        }

        protected override void Dispose(bool disposing)
        {
            // The held dialog is disposed only on an explicit Dispose and never from a finalizer,
            // because it is a managed object.
            if (disposing) m_dialog.Dispose();
            base.Dispose(disposing);
        }
    }
}
