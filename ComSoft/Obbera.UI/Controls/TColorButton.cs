using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Button that shows a colour and lets the user choose it (ColorDialog); ColorChanged follows a change.</summary>
    public class TColorButton : Button
    {
        private Color m_color = Color.Black;

        public event EventHandler ColorChanged;

        public TColorButton()
        {
            Size = new Size(UIDefaults.Scale(40), UIDefaults.ButtonHeight);
            BackColor = m_color;
        }

        /// <summary>Asked for by callers; the colour dialog is modal, so ColorChanged follows its OK either way.</summary>
        public bool LivePreview { get; set; }

        public Color ColorButton
        {
            get { return m_color; }
            set
            {
                // Setting ColorButton in code raises no ColorChanged; only OK in the dialog does.
                m_color = value;
                BackColor = value;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = m_color;
                dialog.FullOpen = true;
                // Cancel changes nothing. OK raises ColorChanged even when the same colour was
                // picked.
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK) return;
                ColorButton = dialog.Color;
                if (ColorChanged != null) ColorChanged(this, EventArgs.Empty);
            }
        }
    }
}
