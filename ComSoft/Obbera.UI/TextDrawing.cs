/*
 * Draws text into a rectangle in one of two ways. Ordinary alignments go through a StringFormat
 * and DrawString, which wraps inside the rectangle, while TopRight (full justify) lays out the
 * words itself line by line. The Rectangle overload converts its argument and forwards to the
 * RectangleF one.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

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
                if (align == TextDrawAlign.TopRight) // Full justify: a paragraph's wrapped lines but its last spread their words over the width
                {
                    // Saves the graphics state so that Restore undoes the clip narrowed to rect;
                    // lines falling below the rectangle are still drawn but are clipped away.
                    GraphicsState state = g.Save();
                    g.IntersectClip(rect);
                    float y = rect.Y, lineHeight = g.MeasureString(" ", font).Height;
                    foreach (string para in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
                    {
                        string[] words = para.Split(' ');
                        for (int first = 0, next; first < words.Length; first = next, y += lineHeight)
                        {
                            // the line holds the words first .. next - 1 that fit the width
                            for (next = first + 1; next < words.Length && g.MeasureString(string.Join(" ", words, first, next + 1 - first), font).Width <= rect.Width; next++) { }
                            // The last line of a paragraph, and a line holding a single word (even
                            // one wider than rect), are drawn left-aligned without spreading.
                            if (next == words.Length || next - first == 1)
                            {
                                g.DrawString(string.Join(" ", words, first, next - first), font, brush, rect.X, y);
                                continue;
                            }
                            // The spare width is shared among the gaps. For example, width 200
                            // with three words measuring 150 in total leaves 50, so each of the
                            // two gaps is 25.
                            float x = rect.X, gap = (rect.Width - words.Skip(first).Take(next - first).Sum(w => g.MeasureString(w, font).Width)) / (next - first - 1);
                            for (int i = first; i < next; i++)
                            {
                                g.DrawString(words[i], font, brush, x, y);
                                x += g.MeasureString(words[i], font).Width + gap;
                            }
                        }
                    }
                    g.Restore(state);
                    return;
                }
                format.Alignment = align == TextDrawAlign.Right ? StringAlignment.Far
                    : align == TextDrawAlign.Center ? StringAlignment.Center : StringAlignment.Near;
                // Only VerticalCenter centres vertically; it stays left horizontally, and every
                // other value is top-aligned.
                format.LineAlignment = align == TextDrawAlign.VerticalCenter ? StringAlignment.Center : StringAlignment.Near;
                g.DrawString(text ?? string.Empty, font, brush, rect, format);
            }
        }
    }
}
