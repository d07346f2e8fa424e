using System.Windows.Forms;

namespace Obbera.UI.Forms
{
    /// <summary>Lets the user pick one of the values (preselected: the given one) with an info text above the list.</summary>
    public class SelectFromListDialog : DialogForm
    {
        /// <summary>
        /// DropDownList allows no free text, so the result is always one of the values.
        /// </summary>
        private readonly ComboBox m_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public SelectFromListDialog(string[] values, string selected, string info, string header) : base(header, 360, 130, true)
        {
            AddLabel(info, 10, 10, 340, 40);
            m_combo.Items.AddRange(values);
            m_combo.SelectedItem = selected;
            // If selected is null or not among the values, the first value is preselected. With no
            // values, SelectedValue is null.
            if (m_combo.SelectedIndex < 0 && values.Length > 0)
                m_combo.SelectedIndex = 0;
            m_combo.SetBounds(10, 54, 340, 22);
            Controls.Add(m_combo);
        }

        public string SelectedValue { get { return (string)m_combo.SelectedItem; } }
    }
}
