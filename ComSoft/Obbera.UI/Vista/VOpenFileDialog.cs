/*
 * Wraps an OpenFileDialog in a Component and forwards the filter, file name, existence check and
 * multiselect settings and both ShowDialog calls to it. FileNames has no setter and only reads the
 * dialog's selection.
 */
using System.Windows.Forms;

namespace Obbera.UI.Vista
{
    /// <summary>Open-file dialog (the Windows Forms one; OpenFileDialog is sealed, so this holds one).</summary>
    public class VOpenFileDialog : System.ComponentModel.Component
    {
        private readonly OpenFileDialog m_dialog = new OpenFileDialog();

        public string Filter { get { return m_dialog.Filter; } set { m_dialog.Filter = value; } }
        public string FileName { get { return m_dialog.FileName; } set { m_dialog.FileName = value; } }
        public string[] FileNames { get { return m_dialog.FileNames; } }
        public bool CheckFileExists { get { return m_dialog.CheckFileExists; } set { m_dialog.CheckFileExists = value; } }
        public bool Multiselect { get { return m_dialog.Multiselect; } set { m_dialog.Multiselect = value; } }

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
            // Disposes the held dialog along with the component only when disposing is true, since
            // managed objects must not be touched from a finalizer.
            if (disposing) m_dialog.Dispose();
            base.Dispose(disposing);
        }
    }
}
