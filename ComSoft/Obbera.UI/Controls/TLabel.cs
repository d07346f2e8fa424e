using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Label in the dialog font that sizes itself to its text.</summary>
    public class TLabel : Label
    {
        public TLabel()
        {
            Font = UIDefaults.DialogFont;
            // The size follows the text, so the (text, x, y) constructor sets only the location.
            AutoSize = true;
            // Transparent so that the parent's background shows behind the text.
            BackColor = Color.Transparent;
        }

        public TLabel(string text, int x, int y) : this()
        {
            Text = text;
            Location = new Point(x, y);
        }
    }
}
