using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Combo box in the dialog font, with an error text shown as tool tip.</summary>
    public class TComboBox : ComboBox
    {
        /// <summary>
        /// One ToolTip serves all combo boxes.
        /// </summary>
        private static readonly ToolTip s_toolTip = new ToolTip();
        private string m_errorString = string.Empty;

        public TComboBox()
        {
            Font = UIDefaults.DialogFont;
        }

        /// <summary>Text shown as tool tip and marked in colour while the entry is wrong; empty when it is right.</summary>
        public string ErrorString
        {
            get { return m_errorString; }
            set
            {
                // Null counts as no error.
                m_errorString = value ?? string.Empty;
                s_toolTip.SetToolTip(this, m_errorString);
                BackColor = m_errorString.Length > 0 ? Color.MistyRose : SystemColors.Window;
            }
        }

        /// <summary>As .NET's combo box: an object not in the list leaves the selection as it is (Mono's clears it).</summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            // Null always clears the selection.
            set { if (value == null || Items.Contains(value)) base.SelectedItem = value; }
        }

        /// <summary>Widens the box to its longest item.</summary>
        public void SetOptimalWidth()
        {
            int width = 0;
            foreach (object item in Items)
                width = System.Math.Max(width, TextRenderer.MeasureText(GetItemText(item), Font).Width);
            // Leaves room for the drop-down arrow and a small margin.
            Width = width + SystemInformation.VerticalScrollBarWidth + UIDefaults.Scale(8);
        }
    }
}
