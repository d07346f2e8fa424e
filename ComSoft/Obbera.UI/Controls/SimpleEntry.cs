/*
 * Asks for one text in a form with a label, a text box and OK/Cancel buttons. The layout is
 * computed once in the constructor from a scaled padding, with the buttons right-aligned under the
 * text box and the client size wrapped around them. OK and Cancel close the dialog through their
 * DialogResult, and Enter and Escape map to them. UpdateOK runs on every text change and whenever
 * EmptyAllowed is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Dialog that asks for one text (or a password); OK stays disabled while the text is empty unless EmptyAllowed.</summary>
    public class SimpleEntry : Form
    {
        private readonly TLabel m_label = new TLabel();
        private readonly TTextBox m_text = new TTextBox();
        private readonly Button m_ok = new Button();
        private readonly Button m_cancel = new Button();
        /// <summary>
        /// Defaults to true, so OK stays enabled until EmptyAllowed is set to false.
        /// </summary>
        private bool m_emptyAllowed = true;

        public SimpleEntry()
        {
            Font = UIDefaults.DialogFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            Text = Application.ProductName;
            int pad = UIDefaults.Scale(12);
            m_label.Location = new Point(pad, pad);
            // Placed under the label's current bottom; these positions are not recomputed when
            // TextLabel changes later.
            m_text.Bounds = new Rectangle(pad, m_label.Bottom + UIDefaults.Scale(6), UIDefaults.Scale(300), m_text.Height);
            m_ok.Text = "OK";
            m_ok.DialogResult = DialogResult.OK;
            m_cancel.Text = "Cancel";
            m_cancel.DialogResult = DialogResult.Cancel;
            // Cancel is right-aligned with the text box, and OK sits 6 scaled pixels to its left
            // on the same row.
            m_cancel.Location = new Point(m_text.Right - m_cancel.Width, m_text.Bottom + pad);
            m_ok.Location = new Point(m_cancel.Left - m_ok.Width - UIDefaults.Scale(6), m_cancel.Top);
            AcceptButton = m_ok;
            CancelButton = m_cancel;
            Controls.AddRange(new Control[] { m_label, m_text, m_ok, m_cancel });
            // Client size is the text box's right edge and the buttons' bottom, each plus one
            // padding.
            ClientSize = new Size(m_text.Right + pad, m_ok.Bottom + pad);
            m_text.TextChanged += delegate { UpdateOK(); };
        }

        public string TextLabel
        {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }

        public string TextEntry
        {
            get { return m_text.Text; }
            set { m_text.Text = value; }
        }

        public int MaxLength
        {
            get { return m_text.MaxLength; }
            set { m_text.MaxLength = value; }
        }

        public bool IsPassword
        {
            get { return m_text.UseSystemPasswordChar; }
            set { m_text.UseSystemPasswordChar = value; }
        }

        public bool EmptyAllowed
        {
            get { return m_emptyAllowed; }
            // UpdateOK runs here because no text change may follow to apply the new rule.
            set { m_emptyAllowed = value; UpdateOK(); }
        }

        private void UpdateOK()
        {
            // Trim makes blanks count as empty: "  " disables OK when EmptyAllowed is false.
            m_ok.Enabled = m_emptyAllowed || m_text.Text.Trim().Length > 0;
        }
    }
}
