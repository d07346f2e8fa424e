using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Framed box that shows an information text with word wrap.</summary>
    public class TInfoBox : Label
    {
        public TInfoBox()
        {
            Font = UIDefaults.DialogFont;
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = UIDefaults.InfoBackColor;
            Padding = new Padding(4);
        }

        public TInfoBox(string text, int x, int y, int width, int height) : this()
        {
            Text = text;
            Bounds = new Rectangle(x, y, width, height);
        }
    }
}
