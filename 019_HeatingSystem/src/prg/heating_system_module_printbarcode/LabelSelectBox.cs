using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.Modul.HeatingSystem
{
    /// <summary>
    /// Shows the label sheet (paper size in 1/10 mm, Columns x Lines labels below OffsetTop); a click on a label makes it the
    /// first label to print (FirstLabel, counted line by line from 0).
    /// </summary>
    class LabelSelectBox : Control
    {
        private int m_iFirstLabel;
        private int m_iColumns = 1;
        private int m_iLines = 1;
        private int m_iPaperWidth = 2100;
        private int m_iPaperHeight = 2970;
        private int m_iOffsetTop;

        public LabelSelectBox()
        {
            DoubleBuffered = true;
            BackColor = SystemColors.Control;
        }

        public int FirstLabel { get { return m_iFirstLabel; } set { m_iFirstLabel = value; Invalidate(); } }
        public int Columns { get { return m_iColumns; } set { m_iColumns = Math.Max(1, value); Invalidate(); } }
        public int Lines { get { return m_iLines; } set { m_iLines = Math.Max(1, value); Invalidate(); } }
        public int PaperWidth { get { return m_iPaperWidth; } set { m_iPaperWidth = value; Invalidate(); } }
        public int PaperHeight { get { return m_iPaperHeight; } set { m_iPaperHeight = value; Invalidate(); } }
        public int OffsetTop { get { return m_iOffsetTop; } set { m_iOffsetTop = value; Invalidate(); } }

        private RectangleF GetPaper()
        {
            float fScale = Math.Min((Width - 10) / (float)m_iPaperWidth, (Height - 10) / (float)m_iPaperHeight);
            float w = m_iPaperWidth * fScale, h = m_iPaperHeight * fScale;
            return new RectangleF((Width - w) / 2, (Height - h) / 2, w, h);
        }

        private RectangleF GetLabel(RectangleF paper, int iLabel)
        {
            float fTop = paper.Top + paper.Height * m_iOffsetTop / m_iPaperHeight;
            float w = paper.Width / m_iColumns, h = (paper.Bottom - fTop) / m_iLines;
            return new RectangleF(paper.Left + (iLabel % m_iColumns) * w, fTop + (iLabel / m_iColumns) * h, w, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Width < 20 || Height < 20)
                return;
            RectangleF paper = GetPaper();
            e.Graphics.FillRectangle(Brushes.White, paper);
            for (int i = 0; i < m_iColumns * m_iLines; i++)
            {
                RectangleF label = GetLabel(paper, i);
                label.Inflate(-2, -2);
                e.Graphics.FillRectangle(i < m_iFirstLabel ? Brushes.LightGray : (i == m_iFirstLabel ? Brushes.LightGreen : Brushes.White), label);
                e.Graphics.DrawRectangle(Pens.Gray, label.X, label.Y, label.Width, label.Height);
            }
            e.Graphics.DrawRectangle(Pens.Black, paper.X, paper.Y, paper.Width, paper.Height);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            RectangleF paper = GetPaper();
            for (int i = 0; i < m_iColumns * m_iLines; i++)
            {
                if (GetLabel(paper, i).Contains(e.Location))
                    FirstLabel = i;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }
    }
}
