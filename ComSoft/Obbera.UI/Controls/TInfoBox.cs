/*
 * A framed information box made of a picture, a label and a button, laid out inside padding. The
 * picture and the button start hidden. Setting Image, ImageTop, ShowButton or ButtonText forces a
 * layout pass. The Layout handler then calls Arrange, which places the picture first, puts the
 * button in the bottom-right corner and gives the label whatever room is left. Text is stored in
 * the label, and a button click is raised as the box's own Click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Framed box with an icon, an information text (word wrap) and an optional button; the button raises Click.</summary>
    public class TInfoBox : UserControl
    {
        private readonly PictureBox m_picture = new PictureBox();
        private readonly Label m_label = new Label();
        private readonly Button m_button = new Button();
        private Icon m_icon;
        private bool m_imageTop;

        public TInfoBox()
        {
            Font = UIDefaults.DialogFont;
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = UIDefaults.InfoBackColor;
            m_picture.SizeMode = PictureBoxSizeMode.CenterImage;
            m_picture.Visible = false;
            m_button.Visible = false;
            m_button.AutoSize = true;
            m_button.UseVisualStyleBackColor = true;
            // Forwards the button's click as the control's Click, so anyone subscribed to Click on
            // the box is told when the button is pressed.
            m_button.Click += delegate { OnClick(EventArgs.Empty); };
            Controls.AddRange(new Control[] { m_picture, m_label, m_button });
            Layout += delegate { Arrange(); };
        }

        public TInfoBox(string text, int x, int y, int width, int height) : this()
        {
            Text = text;
            Bounds = new Rectangle(x, y, width, height);
        }

        public override string Text
        {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }

        public Icon Icon
        {
            get { return m_icon; }
            set
            {
                m_icon = value;
                // The icon is converted to a bitmap and passed through Image, so picture
                // visibility and layout follow it; null clears the picture.
                Image = value == null ? null : value.ToBitmap();
            }
        }

        public Image Image
        {
            get { return m_picture.Image; }
            set
            {
                m_picture.Image = value;
                m_picture.Visible = value != null;
                PerformLayout();
            }
        }

        /// <summary>Image above the text instead of left of it.</summary>
        public bool ImageTop
        {
            get { return m_imageTop; }
            set { m_imageTop = value; PerformLayout(); }
        }

        public bool ShowButton
        {
            get { return m_button.Visible; }
            set { m_button.Visible = value; PerformLayout(); }
        }

        public string ButtonText
        {
            get { return m_button.Text; }
            set { m_button.Text = value; PerformLayout(); }
        }

        private void Arrange()
        {
            int pad = UIDefaults.Scale(6);
            // Inner area inset by pad on every side, with width and height clamped at zero; with
            // pad 6 and a 200x80 client it is 6,6 and 188x68.
            Rectangle area = new Rectangle(pad, pad, Math.Max(0, ClientSize.Width - 2 * pad), Math.Max(0, ClientSize.Height - 2 * pad));
            if (m_picture.Visible)
            {
                // The picture keeps its image's own size at the top-left, and the label area moves
                // down or right by that size plus pad; Image is non-null here because the Image
                // setter hides the picture when given null.
                Size size = m_picture.Image.Size;
                m_picture.Bounds = new Rectangle(area.Location, size);
                if (m_imageTop) { area.Y += size.Height + pad; area.Height -= size.Height + pad; }
                else { area.X += size.Width + pad; area.Width -= size.Width + pad; }
            }
            if (m_button.Visible)
            {
                // The button sits at the bottom-right of the remaining area, and the label loses
                // the button height plus pad below; the label's width is not narrowed.
                m_button.Location = new Point(area.Right - m_button.Width, area.Bottom - m_button.Height);
                area.Height -= m_button.Height + pad;
            }
            // The height is clamped again because a tall picture or button can use up the whole
            // area.
            m_label.Bounds = new Rectangle(area.X, area.Y, area.Width, Math.Max(0, area.Height));
        }
    }
}
