/*
 * A fixed-size modal form listing the given serial numbers, with the first one preselected. OK,
 * Enter or a double-click closes it with DialogResult.OK, and Cancel or Escape closes it with
 * DialogResult.Cancel. The caller reads the chosen position through SelectedSerialNumberIndex.
 */
using System.Windows.Forms;

namespace ElnoRex.Obbera350
{
    /// <summary>Lets the user choose one of several obbera USB adapters by serial number.</summary>
    public class SelectSerialNumberDialog : Form
    {
        private readonly ListBox m_list = new ListBox();

        public SelectSerialNumberDialog(string[] astrSerialNumbers)
        {
            Text = "USB";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            m_list.Dock = DockStyle.Fill;
            m_list.Items.AddRange(astrSerialNumbers);
            // With an empty array nothing is selected, so SelectedSerialNumberIndex returns -1.
            if (astrSerialNumbers.Length > 0)
                m_list.SelectedIndex = 0;
            m_list.DoubleClick += delegate { DialogResult = DialogResult.OK; };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // With the RightToLeft flow, Cancel, which is added first, sits at the right edge and
            // OK sits to its left.
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            // The list is added before the button strip. WinForms docks the last added control
            // first, so the bottom strip takes its place and the list fills what remains.
            Controls.Add(m_list);
            Controls.Add(buttons);
        }

        public int SelectedSerialNumberIndex
        {
            get { return m_list.SelectedIndex; }
        }
    }
}
