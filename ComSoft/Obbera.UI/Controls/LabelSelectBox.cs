/*
 * Draws a label sheet as a grid of Columns x Lines cells. The grid fills an area with an OffsetTop
 * margin at the top and the same margin at the bottom, scaled from paper height to client height.
 * Cells from FirstLabel onward, counted row by row, are filled; earlier cells are only outlined. A
 * click converts the point to a cell index and sets FirstLabel, which repaints. Columns and Lines
 * are kept at 1 or more, so the cell size never divides by zero.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Shows a sheet of labels (Columns x Lines on a paper of PaperWidth x PaperHeight, OffsetTop from the top);
    /// a click chooses FirstLabel, the first label to print on (0-based, counted line by line).</summary>
    public class LabelSelectBox : UserControl
    {
        private int m_columns = 1, m_lines = 1, m_firstLabel;

        public LabelSelectBox()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            BorderStyle = BorderStyle.FixedSingle;
        }

        public int Columns { get { return m_columns; } set { m_columns = Math.Max(1, value); Invalidate(); } }
        public int Lines { get { return m_lines; } set { m_lines = Math.Max(1, value); Invalidate(); } }
        public int FirstLabel { get { return m_firstLabel; } set { m_firstLabel = value; Invalidate(); } }
        public int PaperWidth { get; set; } = 210;
        public int PaperHeight { get; set; } = 297;
        public int OffsetTop { get; set; }

        private RectangleF LabelArea()
        {
            // A client height of 297 for paper 297 with offset 10 gives a 10-pixel margin, taken
            // again at the bottom; a PaperHeight of 0 or less gives no margin.
            float top = PaperHeight > 0 ? ClientSize.Height * OffsetTop / (float)PaperHeight : 0;
            return new RectangleF(0, top, ClientSize.Width, ClientSize.Height - 2 * top);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            RectangleF area = LabelArea();
            float w = area.Width / m_columns, h = area.Height / m_lines;
            for (int line = 0; line < m_lines; line++)
                for (int col = 0; col < m_columns; col++)
                {
                    RectangleF cell = new RectangleF(area.X + col * w + 2, area.Y + line * h + 2, w - 4, h - 4);
                    if (line * m_columns + col >= m_firstLabel) e.Graphics.FillRectangle(Brushes.LightSteelBlue, cell);
                    e.Graphics.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            RectangleF area = LabelArea();
            // The cell comes from the proportional position: x 150 in an area 300 wide with 3
            // columns gives column 1; the check below drops points that map outside the grid.
            int col = (int)((e.X - area.X) * m_columns / area.Width);
            int line = (int)((e.Y - area.Y) * m_lines / area.Height);
            if (col >= 0 && col < m_columns && line >= 0 && line < m_lines)
                FirstLabel = line * m_columns + col;
        }
    }
}
