/*
 * Draws a line chart from TGraphItems. Each item with Curve > 0 is plotted in Curve order from its
 * Graph list of alternating x (minutes) and y values, scaled by ScaleMin and ScaleMax. The first
 * two such items label the left and right y axes. Zoom is kept as an x range in minutes and a y
 * range as fractions of each item's scale, so one drag zooms every curve alike. Settings saves and
 * restores per-channel XML keyed by 1-based number, and ApplySettings copies a stored entry onto
 * an item. OnPaint and GetBitmap share Draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Obbera.UI.Graph
{
    /// <summary>Line chart of values over time (x in minutes from the start); drag a rectangle to zoom, double click to unzoom.</summary>
    public class TGraph : Control
    {
        /// <summary>
        /// DefaultColor wraps around these ten colours: index 12 gives Green.
        /// </summary>
        private static readonly Color[] s_colors = { Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Magenta,
            Color.DarkCyan, Color.Brown, Color.Olive, Color.Purple, Color.Black };
        private readonly TGraphItems m_items;
        /// <summary>
        /// Keyed by 1-based channel number. Entries whose numbers have no matching item are kept
        /// and written back by the Settings getter.
        /// </summary>
        private readonly Dictionary<int, XmlElement> m_channelSettings = new Dictionary<int, XmlElement>();
        private DateTime m_timeStart = DateTime.Now;
        /// <summary>
        /// Length of the unzoomed x axis in minutes.
        /// </summary>
        private double m_xMax = 60.0;
        private bool m_zoomed;
        /// <summary>
        /// The x bounds are in minutes; the y bounds are fractions from 0 to 1 of each item's
        /// ScaleMin..ScaleMax span.
        /// </summary>
        private double m_zoomX0, m_zoomX1, m_zoomY0, m_zoomY1;
        private Point m_dragStart;
        private Rectangle m_dragRect = Rectangle.Empty;

        public bool ShowXMinutes;
        public bool ShowAbsoluteTime;
        public int TicksX = 10;
        public int TicksY = 5;

        public TGraph()
        {
            m_items = new TGraphItems(this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
            Size = new Size(400, 300);
        }

        public TGraphItems Items { get { return m_items; } }

        internal static Color DefaultColor(int index)
        {
            return s_colors[index % s_colors.Length];
        }

        /// <summary>Sets the x axis: start time and length in minutes.</summary>
        public void SetScaleX(DateTime start, double minutes)
        {
            m_timeStart = start;
            // A length that is zero or negative becomes 1 minute, so the unzoomed x span is never
            // zero in Draw.
            m_xMax = minutes > 0.0 ? minutes : 1.0;
        }

        public bool IsZoomed
        {
            get { return m_zoomed; }
            // Only repaints; setting true again reuses the last zoom bounds.
            set { m_zoomed = value; Invalidate(); }
        }

        /// <summary>The curves' settings (number, curve, legend, colour, scale) and the x axis as XML, kept in Config.</summary>
        public string Settings
        {
            get
            {
                // Refreshes the entries for the current items from their live state before
                // writing; stored entries for other numbers stay unchanged.
                for (int i = 0; i < m_items.Count; i++)
                    m_channelSettings[i + 1] = ToXml(new XmlDocument(), m_items[i], i + 1);
                StringWriter sw = new StringWriter();
                using (XmlWriter w = XmlWriter.Create(sw))
                {
                    w.WriteStartElement("TGraphSettings");
                    w.WriteElementString("XAxis", ShowAbsoluteTime ? "Clock" : "Minutes");
                    List<int> numbers = new List<int>(m_channelSettings.Keys);
                    // Channels are written in ascending number order, whatever order they were
                    // added in.
                    numbers.Sort();
                    foreach (int number in numbers)
                        m_channelSettings[number].WriteTo(w);
                    w.WriteEndElement();
                }
                return sw.ToString();
            }
            set
            {
                // Cleared first, so empty or invalid XML leaves no channel settings;
                // ShowAbsoluteTime keeps its value in that case.
                m_channelSettings.Clear();
                if (string.IsNullOrEmpty(value))
                    return;
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(value);
                }
                catch (XmlException)
                {
                    return;
                }
                // A missing or other XAxis value means minutes.
                ShowAbsoluteTime = ChildText(doc.DocumentElement, "XAxis") == "Clock";
                foreach (XmlElement channel in doc.DocumentElement.SelectNodes("Channel"))
                {
                    int number;
                    // Channels without a parsable Number are skipped; if a number appears twice,
                    // the later element wins.
                    if (int.TryParse(ChildText(channel, "Number"), out number))
                        m_channelSettings[number] = channel;
                }
                // Item i is matched with channel number i + 1.
                for (int i = 0; i < m_items.Count; i++)
                    ApplySettings(m_items[i], i + 1);
                Invalidate();
            }
        }

        /// <summary>
        /// Returns null when the child is missing, which callers use to tell "missing" apart from
        /// an empty text.
        /// </summary>
        private static string ChildText(XmlElement parent, string name)
        {
            XmlNode node = parent.SelectSingleNode(name);
            return node == null ? null : node.InnerText;
        }

        /// <summary>
        /// Elements are written in this order: Number, AutoScale ("1"/"0"), Curve, Legend, Color
        /// "A,R,G,B", Min and Max. The "R" format with invariant culture lets Min and Max parse
        /// back to the same double.
        /// </summary>
        private static XmlElement ToXml(XmlDocument doc, TGraphItem item, int number)
        {
            XmlElement channel = doc.CreateElement("Channel");
            string[,] values = { { "Number", number.ToString(CultureInfo.InvariantCulture) }, { "AutoScale", item.Autoscale ? "1" : "0" },
                { "Curve", item.Curve.ToString(CultureInfo.InvariantCulture) }, { "Legend", item.Legend },
                { "Color", item.Color.A + "," + item.Color.R + "," + item.Color.G + "," + item.Color.B },
                { "Min", item.MinValue.ToString("R", CultureInfo.InvariantCulture) }, { "Max", item.MaxValue.ToString("R", CultureInfo.InvariantCulture) } };
            // With Autoscale, the bound drops the last two rows, so 5 of the 7 elements are
            // written and Min and Max are left out.
            for (int i = 0; i < values.GetLength(0) - (item.Autoscale ? 2 : 0); i++)
                channel.AppendChild(doc.CreateElement(values[i, 0])).InnerText = values[i, 1];
            return channel;
        }

        /// <summary>
        /// Without a stored entry the item keeps its values. With an entry, missing elements leave
        /// those values unchanged, except AutoScale, which becomes true unless it reads exactly
        /// "0". ApplyScale runs in both cases.
        /// </summary>
        internal void ApplySettings(TGraphItem item, int number)
        {
            XmlElement channel;
            if (m_channelSettings.TryGetValue(number, out channel))
            {
                string s;
                int curve;
                if (int.TryParse(ChildText(channel, "Curve"), out curve))
                    item.Curve = curve;
                if ((s = ChildText(channel, "Legend")) != null)
                    item.Legend = s;
                if ((s = ChildText(channel, "Color")) != null)
                {
                    string[] argb = s.Split(',');
                    if (argb.Length == 4)
                        item.Color = Color.FromArgb(int.Parse(argb[0]), int.Parse(argb[1]), int.Parse(argb[2]), int.Parse(argb[3]));
                }
                item.Autoscale = ChildText(channel, "AutoScale") != "0";
                double d;
                // Min and Max are read only for a fixed scale, with the invariant culture they
                // were written in.
                if (!item.Autoscale && double.TryParse(ChildText(channel, "Min"), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    item.MinValue = d;
                if (!item.Autoscale && double.TryParse(ChildText(channel, "Max"), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    item.MaxValue = d;
            }
            item.ApplyScale();
        }

        /// <summary>The chart as a bitmap of the control's size; black on white unless color.</summary>
        public Bitmap GetBitmap(bool color)
        {
            // At least 200 by 150 pixels, so a small or zero-sized control still yields a drawable
            // image.
            Bitmap bmp = new Bitmap(Math.Max(Width, 200), Math.Max(Height, 150));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                // With color false, curves and axis labels are drawn in black.
                Draw(g, new Rectangle(Point.Empty, bmp.Size), color);
            }
            return bmp;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics, ClientRectangle, true);
            // While dragging, the dashed zoom rectangle is drawn over the chart.
            if (m_dragRect.Width > 0)
                using (Pen pen = new Pen(Color.Gray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                    e.Graphics.DrawRectangle(pen, m_dragRect);
        }

        private Rectangle PlotArea(Rectangle bounds)
        {
            // Leaves 60 pixels on each side for the two y label columns, 25 at the top for the
            // legend and 30 at the bottom for the x labels; a 400 by 300 control gives a plot of
            // 280 by 245 starting at (60, 25).
            return Rectangle.FromLTRB(bounds.Left + 60, bounds.Top + 25, bounds.Right - 60, bounds.Bottom - 30);
        }

        private void XRange(out double x0, out double x1)
        {
            x0 = m_zoomed ? m_zoomX0 : 0.0;
            x1 = m_zoomed ? m_zoomX1 : m_xMax;
        }

        private void YRange(TGraphItem item, out double y0, out double y1)
        {
            // Example: ScaleMin 0, ScaleMax 100 and a zoom of 0.2 to 0.5 give y from 20 to 50.
            double span = item.ScaleMax - item.ScaleMin;
            y0 = item.ScaleMin + (m_zoomed ? m_zoomY0 : 0.0) * span;
            y1 = item.ScaleMin + (m_zoomed ? m_zoomY1 : 1.0) * span;
        }

        private void Draw(Graphics g, Rectangle bounds, bool color)
        {
            Rectangle plot = PlotArea(bounds);
            // If the plot area is too small, nothing is drawn.
            if (plot.Width < 10 || plot.Height < 10)
                return;
            Font font = Font;
            double x0, x1;
            XRange(out x0, out x1);
            // Items with Curve 0 or less are hidden; Curve also sets the drawing order and which
            // items own the two y axes.
            List<TGraphItem> visible = m_items.FindAll(delegate(TGraphItem it) { return it.Curve > 0; });
            visible.Sort(delegate(TGraphItem a, TGraphItem b) { return a.Curve.CompareTo(b.Curve); });

            using (Pen grid = new Pen(Color.LightGray))
            {
                // At least one tick each, so the divisions below never divide by zero.
                int ticksX = Math.Max(1, TicksX), ticksY = Math.Max(1, TicksY);
                for (int i = 0; i <= ticksX; i++)
                {
                    // Example: plot.Left 60, width 280 and 10 ticks put a grid line every 28
                    // pixels.
                    int x = plot.Left + plot.Width * i / ticksX;
                    g.DrawLine(grid, x, plot.Top, x, plot.Bottom);
                    double minutes = x0 + (x1 - x0) * i / ticksX;
                    // Clock mode labels each tick with the start time plus its minutes in the
                    // culture's long time format. Otherwise the label shows minutes with up to two
                    // decimals, and the last tick gets " min" when ShowXMinutes is set.
                    string label = ShowAbsoluteTime ? m_timeStart.AddMinutes(minutes).ToString("T")
                        : minutes.ToString("0.##") + (ShowXMinutes && i == ticksX ? " min" : string.Empty);
                    SizeF size = g.MeasureString(label, font);
                    g.DrawString(label, font, Brushes.Black, x - size.Width / 2, plot.Bottom + 4);
                }
                for (int i = 0; i <= ticksY; i++)
                {
                    int y = plot.Bottom - plot.Height * i / ticksY;
                    g.DrawLine(grid, plot.Left, y, plot.Right, y);
                    // Only the first two visible items get y labels: the first on the left, the
                    // second on the right, each in its curve colour when color is set.
                    for (int axis = 0; axis < 2 && axis < visible.Count; axis++)
                    {
                        double y0, y1;
                        YRange(visible[axis], out y0, out y1);
                        // G5 keeps five significant digits.
                        string label = (y0 + (y1 - y0) * i / ticksY).ToString("G5");
                        SizeF size = g.MeasureString(label, font);
                        using (Brush brush = new SolidBrush(color ? visible[axis].Color : Color.Black))
                            g.DrawString(label, font, brush, axis == 0 ? plot.Left - size.Width - 2 : plot.Right + 2, y - size.Height / 2);
                    }
                }
            }
            g.DrawRectangle(Pens.Black, plot);

            float legendX = plot.Left;
            // Clipping keeps curve points that lie outside the zoomed range out of the margins. It
            // is lifted only to draw the legend above the plot, then set again.
            g.SetClip(plot);
            foreach (TGraphItem item in visible)
            {
                double y0, y1;
                YRange(item, out y0, out y1);
                List<PointF> points = new List<PointF>();
                // Graph is a flat list of x, y pairs; an odd trailing element is ignored.
                for (int i = 0; i + 1 < item.Graph.Count; i += 2)
                {
                    double x = Convert.ToDouble(item.Graph[i]), y = Convert.ToDouble(item.Graph[i + 1]);
                    // Example: with x from 0 to 60, plot.Left 60 and width 280, x = 30 maps to
                    // pixel 200; y is flipped because screen y grows downward.
                    points.Add(new PointF((float)(plot.Left + (x - x0) / (x1 - x0) * plot.Width),
                        (float)(plot.Bottom - (y - y0) / (y1 - y0) * plot.Height)));
                }
                using (Pen pen = new Pen(color ? item.Color : Color.Black, 1.5f))
                {
                    // DrawLines needs at least two points.
                    if (points.Count > 1)
                        g.DrawLines(pen, points.ToArray());
                    g.ResetClip();
                    // The unit is appended in brackets unless the legend already contains it.
                    string legend = item.Legend + (item.Unit.Length > 0 && item.Legend.IndexOf(item.Unit) < 0 ? " [" + item.Unit + "]" : string.Empty);
                    g.DrawLine(pen, legendX, bounds.Top + 12, legendX + 15, bounds.Top + 12);
                    g.DrawString(legend, font, Brushes.Black, legendX + 18, bounds.Top + 5);
                    // Legend entries run left to right, each 30 pixels plus its text width,
                    // without wrapping.
                    legendX += 30 + g.MeasureString(legend, font).Width;
                    g.SetClip(plot);
                }
            }
            g.ResetClip();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button starts a zoom drag.
            if (e.Button == MouseButtons.Left)
                m_dragStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
            {
                // The rectangle is normalised, so dragging in any direction gives positive width
                // and height.
                m_dragRect = Rectangle.FromLTRB(Math.Min(m_dragStart.X, e.X), Math.Min(m_dragStart.Y, e.Y), Math.Max(m_dragStart.X, e.X), Math.Max(m_dragStart.Y, e.Y));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Rectangle plot = PlotArea(ClientRectangle);
            // The drag is clipped to the plot; m_dragRect is cleared before the check, so the
            // dashed rectangle disappears on the repaint whether or not a zoom happens.
            Rectangle r = Rectangle.Intersect(m_dragRect, plot);
            m_dragRect = Rectangle.Empty;
            // Drags of 5 pixels or less, and plain clicks, don't zoom.
            if (r.Width > 5 && r.Height > 5)
            {
                double x0, x1;
                XRange(out x0, out x1);
                double fy0 = m_zoomed ? m_zoomY0 : 0.0, fy1 = m_zoomed ? m_zoomY1 : 1.0;
                // The new range is taken inside the current one, so zooms add up. Example:
                // unzoomed 0 to 60 minutes, plot from 60 to 340, and a drag from 130 to 200 gives
                // 15 to 30 minutes.
                m_zoomX0 = x0 + (x1 - x0) * (r.Left - plot.Left) / plot.Width;
                m_zoomX1 = x0 + (x1 - x0) * (r.Right - plot.Left) / plot.Width;
                // Measured up from plot.Bottom: with bottom 270, height 245, r.Bottom 221 and
                // r.Top 123, the fractions become 0.2 and 0.6 of the current y range.
                m_zoomY0 = fy0 + (fy1 - fy0) * (plot.Bottom - r.Bottom) / plot.Height;
                m_zoomY1 = fy0 + (fy1 - fy0) * (plot.Bottom - r.Top) / plot.Height;
                m_zoomed = true;
            }
            Invalidate();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // Returns to the full range; the old zoom bounds stay stored but are not used until
            // the next drag.
            IsZoomed = false;
        }
    }
}
