/*
 * Base form for the compliance edit dialogs, with a two-column table of label and input rows that
 * sizes the form. Subclasses add rows in their constructor, call AddButtons last and implement
 * Accept. Clicking OK runs Accept, and if it returns false the dialog result is reset so the form
 * stays open. Numbers are shown and parsed in the current culture.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.Modul.HeatingSystem.ComplianceDialogs
{
    /// <summary>
    /// Base of the compliance edit dialogs: a column of labelled inputs above OK and Cancel.
    /// </summary>
    abstract class ComplianceDialog : Form
    {
        protected ResourceManager m_rm;
        private TableLayoutPanel m_table;

        protected ComplianceDialog(ResourceManager rm, string strCaptionKey)
        {
            m_rm = rm;
            Text = Localize.GetText(rm, strCaptionKey);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // AddRow adds a label and then a control, so with two columns each pair fills one row;
            // OK and Cancel share the last row.
            m_table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
            Controls.Add(m_table);
        }

        protected T AddRow<T>(string strLabel, T control) where T : Control
        {
            m_table.Controls.Add(new Label { Text = strLabel, AutoSize = true, Anchor = AnchorStyles.Left });
            // Every input gets the same width of 180, so the right column lines up.
            control.Width = 180;
            m_table.Controls.Add(control);
            return control;
        }

        protected TextBox AddNumber(string strLabelKey, float fValue)
        {
            return AddRow(Localize.GetText(m_rm, strLabelKey), new TextBox { Text = fValue.ToString(CultureInfo.CurrentCulture) });
        }

        protected void AddButtons()
        {
            Button ok = new Button { Text = Localize.GetText(m_rm, "Button.OK.Text"), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = Localize.GetText(m_rm, "Button.Cancel.Text"), DialogResult = DialogResult.Cancel };
            // OK's own DialogResult would close the form; setting the form's DialogResult back to
            // None here cancels that close.
            ok.Click += delegate { if (!Accept()) DialogResult = DialogResult.None; };
            m_table.Controls.Add(ok);
            m_table.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Takes the inputs over; false keeps the dialog open.</summary>
        protected abstract bool Accept();

        protected static bool TryRead(TextBox box, out float fValue)
        {
            // Parses with NumberStyles.Float in the current culture: under a German culture "1,5"
            // reads as 1.5, and thousands separators make the parse fail.
            return float.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out fValue);
        }
    }
}
