using System.Drawing;

namespace Obbera.UI
{
    /// <summary>Draws a text into a rectangle with a TextDrawAlign (word wrap, clipped).</summary>
    public static class TextDrawing
    {
        public static void Write(Graphics g, string text, Color color, Font font, Rectangle rect, TextDrawAlign align)
        {
            Write(g, text, color, font, (RectangleF)rect, align);
        }

        public static void Write(Graphics g, string text, Color color, Font font, RectangleF rect, TextDrawAlign align)
        {
            using (StringFormat format = new StringFormat())
            using (SolidBrush brush = new SolidBrush(color))
            {
                format.Alignment = align == TextDrawAlign.Right ? StringAlignment.Far
                    : align == TextDrawAlign.Center ? StringAlignment.Center : StringAlignment.Near;
                format.LineAlignment = align == TextDrawAlign.VerticalCenter ? StringAlignment.Center : StringAlignment.Near;
                g.DrawString(text ?? string.Empty, font, brush, rect, format);
            }
        }
    }
}
