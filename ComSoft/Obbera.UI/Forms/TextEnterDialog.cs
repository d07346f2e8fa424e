/*
 * A modal dialog for editing a multi-line text, preset with text; after OK the caller reads
 * TextEntered.
 */
using System.Windows.Forms;

namespace Obbera.UI.Forms
{
    /// <summary>Asks for a (multi-line) text under a header and a label.</summary>
    public class TextEnterDialog : DialogForm
    {
        /// <summary>
        /// AcceptsReturn makes Enter insert a line break instead of triggering the form's OK
        /// AcceptButton.
        /// </summary>
        private readonly TextBox m_text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };

        public TextEnterDialog(string header, string label, string text) : base(header, 400, 220, true)
        {
            AddLabel(label, 10, 10, 380, 20);
            m_text.Text = text;
            m_text.SetBounds(10, 34, 380, 136);
            Controls.Add(m_text);
        }

        public string TextEntered { get { return m_text.Text; } }
    }
}
