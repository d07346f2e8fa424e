using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.UI.Forms
{
    /// <summary>Base of the small Obbera.UI dialogs: fixed frame, dialog font, OK/Cancel buttons at the bottom right,
    /// texts from the caller's resources with an English fallback.</summary>
    public class DialogForm : Form
    {
        protected readonly Button m_buttonOK = new Button();
        protected readonly Button m_buttonCancel = new Button();

        protected DialogForm(string title, int width, int height, bool cancel)
        {
            Text = title;
            Font = UIDefaults.DialogFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(width, height);
            m_buttonOK.Text = "OK";
            m_buttonOK.DialogResult = DialogResult.OK;
            // Both buttons are 85 x 26, sit 10 pixels from the bottom and right, and are 10 apart.
            // Without Cancel, OK takes Cancel's slot: with width 280, OK is at x 90 with Cancel
            // and x 185 without.
            m_buttonOK.SetBounds(width - (cancel ? 190 : 95), height - 36, 85, 26);
            m_buttonCancel.Text = "Cancel";
            m_buttonCancel.DialogResult = DialogResult.Cancel;
            m_buttonCancel.SetBounds(width - 95, height - 36, 85, 26);
            m_buttonCancel.Visible = cancel;
            AcceptButton = m_buttonOK;
            // Without a visible Cancel button, Escape goes through OK, so every dialog can still
            // be left with Escape.
            CancelButton = cancel ? m_buttonCancel : m_buttonOK;
            Controls.Add(m_buttonOK);
            Controls.Add(m_buttonCancel);
        }

        /// <summary>The resource text of key, or english when rm is null or lacks the key.</summary>
        protected static string GetText(ResourceManager rm, string key, string english)
        {
            // A result equal to the key counts as "not found". Without rm the key itself is taken,
            // so english is returned.
            string text = rm == null ? key : Localize.GetText(rm, key);
            return text == key ? english : text;
        }

        protected Label AddLabel(string text, int x, int y, int width, int height)
        {
            Label label = new Label { Text = text };
            label.SetBounds(x, y, width, height);
            Controls.Add(label);
            return label;
        }
    }
}
