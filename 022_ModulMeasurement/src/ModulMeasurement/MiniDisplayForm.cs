/*
 * Small always-on-top tool window that lists up to 100 value/unit pairs, one pair per row. The
 * constructor creates all 100 label pairs once and parks the minimized, zero-height form off
 * screen. The MeasureValues setter fills the rows, hides the unused ones, resizes and shows or
 * hides the form, then calls SetPosition. Placement happens once and is redone only after the
 * height changes or a caller clears Positioned. It uses the preferred left and top when they fit
 * the working area, and the bottom-right corner otherwise.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Obbera.UI;
using System.Drawing;

namespace Obbera.Modul.Measurement
{
    class MiniDisplayForm : Form
    {
        const int m_uMaxValues = 100;
        const int m_uWidthForm = 145;

        Panel m_panel;
        Label[] m_labelValues;
        Label[] m_labelUnits;
        bool m_bPositioned;
        /// <summary>
        /// A value of -1, set in the constructor, means no preference, and SetPosition then falls
        /// back to the screen edge.
        /// </summary>
        int m_iPreferedTop;
        int m_iPreferedLeft;

        public MiniDisplayForm()
        {
            WindowState = FormWindowState.Minimized;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = ColorScheme.Instance.MenuBackColor;
            Width = m_uWidthForm;
            Height = 0;
            
            m_iPreferedLeft = -1;
            m_iPreferedTop = -1;
            m_bPositioned = false;

            m_panel = new Panel();
            m_panel.Dock = DockStyle.Fill;
            m_panel.AutoScroll = true;
            Controls.Add(m_panel);

            int iTop = 10;
            m_labelValues = new Label[m_uMaxValues];
            m_labelUnits = new Label[m_uMaxValues];
            for (int i = 0; i < m_uMaxValues; i++)
            {
                m_labelValues[i] = new Label();
                m_labelValues[i].Left = 5;
                m_labelValues[i].Top = iTop;
                m_labelValues[i].AutoSize = true;
                m_panel.Controls.Add(m_labelValues[i]);

                m_labelUnits[i] = new Label();
                m_labelUnits[i].Left = 65;
                m_labelUnits[i].Top = iTop;
                m_labelUnits[i].AutoSize = true;
                m_panel.Controls.Add(m_labelUnits[i]);

                // The value sits at x=5 and its unit at x=65 on the same row, and rows are spaced
                // by the label height plus 2 pixels.
                iTop += m_labelValues[i].Height + 2;
            }

            // position outside to avoid flickering
            Left = 10000;
            Top = 10000;
        }

        public bool Positioned {
            get { return m_bPositioned; }
            set { m_bPositioned = value; }
        }

        public void SetPreferedTop(int iTop)
        {
            m_iPreferedTop = iTop;
        }

        public void SetPreferedLeft(int iLeft)
        {
            m_iPreferedLeft = iLeft;
        }

        public IDictionary<string, string> MeasureValues
        {
            set
            {
                int i = 0;
                // Each entry's Value goes into the left label and its Key into the unit label;
                // entries beyond the 100th are skipped, though the loop still walks the whole
                // dictionary.
                foreach (KeyValuePair<string, string> keyValue in value)
                {
                    if (i < m_uMaxValues)
                    {
                        m_labelValues[i].Text = keyValue.Value;
                        m_labelValues[i].Show();
                        m_labelUnits[i].Text = keyValue.Key;
                        m_labelUnits[i].Show();
                        ++i;
                    }
                }
                // Here i is the count of filled rows. With 3 entries iLast is 3, so the height
                // reaches the bottom of the fourth, hidden row plus 20; with 100 or more entries
                // it is capped at 99, the last row.
                int iLast = (i < m_uMaxValues) ? i : m_uMaxValues - 1;
                if (Height != m_labelValues[iLast].Bottom + 20)
                {
                    Height = m_labelValues[iLast].Bottom + 20;
                    // A new height invalidates the earlier placement, so SetPosition below
                    // recomputes Left and Top.
                    m_bPositioned = false;
                }
                for (; i < m_uMaxValues; ++i)
                {
                    m_labelValues[i].Hide();
                    m_labelUnits[i].Hide();
                }
                // An empty dictionary hides the window, but SetPosition still runs for it.
                if (value.Count == 0)
                {
                    WindowState = FormWindowState.Minimized;
                    Hide();
                }
                else
                {
                    WindowState = FormWindowState.Normal;
                    Show();
                }
                SetPosition();
            }
        }

        private void SetPosition()
        {
            if (m_bPositioned)
                return;
            Width = m_uWidthForm;   // Set width always, otherwise changing of height may cause changing of width
            Rectangle rScreen = SystemInformation.WorkingArea;
            // Left falls back to the right edge of the working area when there is no preference or
            // the form would not fit. With a 1920-wide area and a width of 145, any preference
            // above 1775 is replaced.
            if (m_iPreferedLeft < 0 || m_iPreferedLeft > rScreen.Width - Width)
                Left = rScreen.Right - Width;
            else
                Left = m_iPreferedLeft;
            if (m_iPreferedTop < 0 || m_iPreferedTop > rScreen.Height - Height)
                Top = rScreen.Bottom - Height;
            else
                Top = m_iPreferedTop;
            // Later calls return early until Positioned is set to false or the height changes.
            m_bPositioned = true;
        }
    }
}
