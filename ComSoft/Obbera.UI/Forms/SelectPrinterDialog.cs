/*
 * A modal dialog listing the installed printers, preselecting the default printer; after OK the
 * caller reads SelectedPrinter.
 */
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Obbera.UI.Forms
{
    /// <summary>Lets the user choose one of the installed printers (preselected: the default printer).</summary>
    public class SelectPrinterDialog : DialogForm
    {
        private readonly ComboBox m_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public SelectPrinterDialog() : base("Printer", 360, 90, true)
        {
            AddLabel("Printer", 10, 14, 80, 20);
            foreach (string printer in PrinterSettings.InstalledPrinters)
                m_combo.Items.Add(printer);
            // A new PrinterSettings carries the default printer's name; if that name is not in the
            // list, SelectedIndex stays -1 and the first printer is chosen instead.
            m_combo.SelectedItem = new PrinterSettings().PrinterName;
            if (m_combo.SelectedIndex < 0 && m_combo.Items.Count > 0)
                m_combo.SelectedIndex = 0;
            m_combo.SetBounds(90, 10, 260, 22);
            Controls.Add(m_combo);
            // With no printers installed, OK is disabled, so only Cancel can close the dialog and
            // SelectedPrinter is null.
            m_buttonOK.Enabled = m_combo.Items.Count > 0;
        }

        public string SelectedPrinter { get { return (string)m_combo.SelectedItem; } }
    }
}
