/*
 * Draws a line chart of percentage values on a self-painted control. A caller hands over an array
 * through the write-only Factors property, and each paint draws gridlines for 100, 70, 50 and 0
 * percent, then plots the values left to right as red dots joined by red lines. Resizing repaints
 * the whole control; with no array set, only the grid is drawn.
 */
#region Using Directives

using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    internal class CalibrationGraph : UserControl
    {

        /// <summary>
        /// Values in percent, plotted in array order; null means no data.
        /// </summary>
        float[] m_fFactors;

        #region CTor
        public CalibrationGraph()
        {
            m_fFactors = null;
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.Font = Obbera.UI.UIDefaults.DialogFont;
            this.BackColor = Color.Transparent;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting this does not repaint, so new values show on the next paint.
        /// </summary>
        public float[] Factors
        {
            set
            {
                m_fFactors = value;
            }
        }
        #endregion


        #region Overrides
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            base.OnPaint(e);
            // The 50 pixel left margin holds the right-aligned axis labels, which get a box 45
            // pixels wide.
            int iLeft = 50;
            int iTop = 10;
            int iBottom = this.Height - 10;
            int iRight = this.Width - 5;
            
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            sf.LineAlignment = StringAlignment.Center;

            Rectangle rectBounds = new Rectangle();
            rectBounds.X = 0;
            rectBounds.Width = iLeft - 5;
            rectBounds.Height = 20;

            int y = iTop;
            rectBounds.Y = y - 10;
            g.DrawLine(Pens.DarkGray, iLeft, y, iRight, y);
            g.DrawString("100 %", this.Font, Brushes.Black, rectBounds, sf);

            // Top is 100 percent, so 70 percent sits 3/10 of the span below it; for height 110 the
            // span is 90 and y is 10 + 27 = 37.
            y = iTop + ((iBottom - iTop) * 3 / 10);
            rectBounds.Y = y -10;
            g.DrawLine(Pens.DarkGray, iLeft, y, iRight, y);
            g.DrawString("70 %", this.Font, Brushes.Black, rectBounds, sf);

            y = iTop + ((iBottom - iTop) / 2);
            rectBounds.Y = y - 10;
            g.DrawLine(Pens.DarkGray, iLeft, y, iRight, y);
            g.DrawString("50 %", this.Font, Brushes.Black, rectBounds, sf);

            rectBounds.Y = iBottom - 10;
            g.DrawLine(Pens.Black, iLeft, iBottom, iRight, iBottom);
            g.DrawString("0 %", this.Font, Brushes.Black, rectBounds, sf);
            g.DrawLine(Pens.Black, iLeft, iTop, iLeft, iBottom);





            int iLastX = 0;
            int iLastY = 0;
            if (m_fFactors != null)
            {
                
                for (int i = 0; i < m_fFactors.Length; i++)
                {
                    try
                    {
                        int x = iLeft;
                        if (m_fFactors.Length > 1)
                            x = iLeft + (i * (iRight - iLeft) / (m_fFactors.Length - 1));

                        // Maps 100 to iTop and 0 to iBottom; with span 90, a value of 75 gives 10
                        // + 22 = 32, truncated.
                        int iVal = iTop + (int)((100.0f - m_fFactors[i]) * (iBottom - iTop) / 100.0f);

                        g.FillEllipse(Brushes.Red, x - 5, iVal - 5, 10, 10);
                        if (i > 0)
                        {
                            g.DrawLine(Pens.Red, iLastX, iLastY, x, iVal);
                        }

                        iLastX = x;
                        iLastY = iVal;
                    }
                    catch { }
                }
            
            
            }






        }
        #endregion
    }
}
