/*
 * Shows an image docked to the left of a text label that fills the rest of the box. The PictureBox
 * starts disabled, and Start enables it; an animated image only advances its frames in an enabled
 * PictureBox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Box with an animated image (e.g. a GIF) beside a text, shown while the program waits; Start runs the animation.</summary>
    public class TAnimateBox : UserControl
    {
        private readonly PictureBox m_picture = new PictureBox();
        private readonly Label m_label = new Label();

        public TAnimateBox()
        {
            Font = UIDefaults.DialogFont;
            m_picture.Dock = DockStyle.Left;
            m_picture.SizeMode = PictureBoxSizeMode.CenterImage;
            m_picture.Enabled = false;
            m_label.Dock = DockStyle.Fill;
            m_label.TextAlign = ContentAlignment.MiddleLeft;
            // The fill label is added before the left-docked picture; docking lays out the control
            // added last first, so the picture takes its strip and the label gets the rest.
            Controls.Add(m_label);
            Controls.Add(m_picture);
        }

        public override string Text
        {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }

        public Image Image
        {
            get { return m_picture.Image; }
            set
            {
                m_picture.Image = value;
                // The picture is widened to the image width plus 8 scaled pixels; null clears the
                // image but keeps the old width.
                if (value != null) m_picture.Width = value.Width + UIDefaults.Scale(8);
            }
        }

        public void Start()
        {
            m_picture.Enabled = true;
        }
    }
}
