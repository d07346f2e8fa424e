// Stands in for Infragistics.Documents.Reports: a page model (sections, pages, texts, images, canvases) published as a real PDF through PdfSharpCore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Section;
using Infragistics.Documents.Reports.Report.Text;

namespace Infragistics.Documents.Reports.Graphics
{
    [Flags] public enum FontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }
    public enum DashStyle { Solid, Dash, Dot, DashDot, DashDotDot }
    public enum ImageConverters { RGB, Gray, CMYK }
    public enum ImageCompressors { Flate, JPEG, None }

    public class Color
    {
        public Color(System.Drawing.Color color) { Value = color; }
        public Color(int r, int g, int b) { Value = System.Drawing.Color.FromArgb(r, g, b); }
        internal System.Drawing.Color Value { get; }
        internal XColor X => XColor.FromArgb(Value.A, Value.R, Value.G, Value.B);
    }

    public static class Colors
    {
        public static readonly Color Black = new Color(System.Drawing.Color.Black);
        public static readonly Color White = new Color(System.Drawing.Color.White);
        public static readonly Color Gray = new Color(System.Drawing.Color.Gray);
        public static readonly Color LightGray = new Color(System.Drawing.Color.LightGray);
        public static readonly Color Red = new Color(System.Drawing.Color.Red);
    }

    public class Font
    {
        public Font(string name, float size) : this(name, size, FontStyle.Regular) { }
        public Font(string name, float size, FontStyle style) { Name = name; Size = size; Style = style; }
        public string Name { get; }
        public float Size { get; }
        public FontStyle Style { get; }
        internal XFont X
        {
            get
            {
                var s = ((Style & FontStyle.Bold) != 0 ? XFontStyle.Bold : 0) | ((Style & FontStyle.Italic) != 0 ? XFontStyle.Italic : 0)
                    | ((Style & FontStyle.Underline) != 0 ? XFontStyle.Underline : 0) | ((Style & FontStyle.Strikeout) != 0 ? XFontStyle.Strikeout : 0);
                try { return new XFont(Name, Size, s); } catch (Exception) { return new XFont("DejaVu Sans", Size, s); }
            }
        }
    }

    public class Pen
    {
        public Pen(Color color) : this(color, 1f) { }
        public Pen(Color color, float width) : this(color, width, DashStyle.Solid) { }
        public Pen(Color color, float width, DashStyle style) { Color = color; Width = width; DashStyle = style; }
        public Color Color { get; set; }
        public float Width { get; set; }
        public DashStyle DashStyle { get; set; }
        internal XPen X => new XPen(Color.X, Width) { DashStyle = (XDashStyle)(int)DashStyle };
    }

    public abstract class Brush { internal abstract XBrush X { get; } }
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; }
        internal override XBrush X => new XSolidBrush(Color.X);
    }
    public static class Brushes
    {
        public static readonly Brush Black = new SolidColorBrush(Colors.Black);
        public static readonly Brush White = new SolidColorBrush(Colors.White);
        public static readonly Brush Gray = new SolidColorBrush(Colors.Gray);
    }

    /// <summary>
    /// Converter, Compressor and Embed are stored but never read. Every image goes into the PDF
    /// from its PNG bytes as it is, whereas Infragistics converts, compresses and embeds images
    /// according to these settings.
    /// </summary>
    public class ImagePreferences
    {
        public ImageConverters Converter { get; set; }
        public ImageCompressors Compressor { get; set; }
        public bool Embed { get; set; } = true;
    }

    /// <summary>An image for a report, kept as PNG bytes.</summary>
    public class Image
    {
        public Image(System.Drawing.Image image)
        {
            using (var ms = new MemoryStream()) { image.Save(ms, System.Drawing.Imaging.ImageFormat.Png); Png = ms.ToArray(); }
            PixelWidth = image.Width; PixelHeight = image.Height;
        }
        public Image(string fileName) : this(LoadCopy(fileName)) { }
        static System.Drawing.Image LoadCopy(string f) { using (var i = System.Drawing.Image.FromFile(f)) return new System.Drawing.Bitmap(i); }
        internal byte[] Png { get; }
        internal int PixelWidth { get; }
        internal int PixelHeight { get; }
        public ImagePreferences Preferences { get; } = new ImagePreferences();
        internal XImage X()
        {
            if (MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl == null)
                MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
            var bytes = Png;
            return XImage.FromStream(() => new MemoryStream(bytes));
        }
    }

    /// <summary>Draws on a System.Drawing surface (the projection pages of a report).</summary>
    public class Graphics
    {
        readonly System.Drawing.Graphics g;
        public Graphics(System.Drawing.Graphics graphics) { g = graphics; }
        public void Scale(float x, float y) => g.ScaleTransform(x, y);
        public void Flush() => g.Flush();
    }
}

namespace Infragistics.Documents.Reports.Utils
{
    public static class Converter
    {
        public static float PointsToPixels(float points) => points * 96f / 72f;
    }
}

namespace Infragistics.Documents.Reports.Report.Projection
{
    public interface IProjectionPage
    {
        float Width { get; }
        float Height { get; }
        void Draw(Infragistics.Documents.Reports.Graphics.Graphics graphics);
    }
}

namespace Infragistics.Documents.Reports.Report
{
    public enum FileFormat { PDF, XPS }
    public enum PageOrientation { Portrait, Landscape }

    public class PageSize
    {
        public PageSize(float width, float height) { Width = width; Height = height; }
        public float Width { get; }
        public float Height { get; }
    }
    public static class PageSizes
    {
        public static readonly PageSize A4 = new PageSize(595.28f, 841.89f);
        public static readonly PageSize A5 = new PageSize(419.53f, 595.28f);
        public static readonly PageSize Letter = new PageSize(612f, 792f);
    }

    public class Margins
    {
        public Margins() { }
        public Margins(float all) { All = all; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        public float All { set { Left = Top = Right = Bottom = value; } }
    }
    public class Paddings : Margins { }

    public abstract class Width { }
    public class FixedWidth : Width { public FixedWidth(float value) { Value = value; } public float Value { get; } }
    public abstract class Height { }
    public class FixedHeight : Height { public FixedHeight(float value) { Value = value; } public float Value { get; } }

    public class Background
    {
        public Background(Color color) : this(new SolidColorBrush(color)) { }
        public Background(Brush brush) { Brush = brush; }
        public Brush Brush { get; }
    }

    public class Border
    {
        public Border(Pen pen) { Pen = pen; }
        public Pen Pen { get; }
    }
    public class Borders
    {
        public Borders() { }
        public Borders(Pen pen) : this(pen, 0) { }
        public Borders(Pen pen, float cornerRadius) { Pen = pen; CornerRadius = cornerRadius; }
        internal Pen Pen { get; }
        internal float CornerRadius { get; }
        public Border Top { get; set; }
        public Border Right { get; set; }
        public Border Bottom { get; set; }
        public Border Left { get; set; }

        internal void Draw(XGraphics g, XRect r)
        {
            if (Pen != null)
            {
                if (CornerRadius > 0) g.DrawRoundedRectangle(Pen.X, r, new XSize(CornerRadius * 2, CornerRadius * 2));
                else g.DrawRectangle(Pen.X, r);
            }
            if (Top != null) g.DrawLine(Top.Pen.X, r.Left, r.Top, r.Right, r.Top);
            if (Right != null) g.DrawLine(Right.Pen.X, r.Right, r.Top, r.Right, r.Bottom);
            if (Bottom != null) g.DrawLine(Bottom.Pen.X, r.Left, r.Bottom, r.Right, r.Bottom);
            if (Left != null) g.DrawLine(Left.Pen.X, r.Left, r.Top, r.Left, r.Bottom);
        }
    }

    public sealed class Alignment
    {
        readonly string name;
        Alignment(string name) { this.name = name; }
        public static readonly Alignment Left = new Alignment("Left"), Center = new Alignment("Center"), Right = new Alignment("Right"), Justify = new Alignment("Justify"),
            Top = new Alignment("Top"), Middle = new Alignment("Middle"), Bottom = new Alignment("Bottom");
        public override string ToString() => name;
    }
    public class TextAlignment
    {
        public Alignment Horizontal { get; set; } = Alignment.Left;
        public Alignment Vertical { get; set; } = Alignment.Top;
    }

    public class ReportInfo
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Keywords { get; set; }
        public string Copyright { get; set; }
        public string Creator { get; set; }
    }

    /// <summary>Something placed on a page at a position (points from the top left of the printable area).</summary>
    public abstract class Element
    {
        internal float X, Y;
        internal bool Flow;
        public Width Width { get; set; }
        public Height Height { get; set; }
        public Margins Margins { get; set; } = new Margins();
        public Paddings Paddings { get; set; } = new Paddings();
        public Background Background { get; set; }
        public Borders Borders { get; set; } = new Borders();
        internal abstract void Render(XGraphics g, XRect area);

        protected XRect Box(XRect area, double naturalWidth, double naturalHeight)
        {
            // laid out within the page's content width
            double w = Math.Min(Width is FixedWidth fw ? fw.Value : naturalWidth, area.Width - X);
            double h = Height is FixedHeight fh ? fh.Value : naturalHeight;
            return new XRect(area.X + X + Margins.Left, area.Y + Y + Margins.Top, w, h);
        }
        protected void Frame(XGraphics g, XRect r)
        {
            if (Background != null) g.DrawRectangle(Background.Brush.X, r);
            Borders?.Draw(g, r);
        }
    }

    public interface IImage
    {
        Width Width { get; set; }
        Height Height { get; set; }
        Margins Margins { get; set; }
        bool KeepRatio { get; set; }
    }

    public class ReportImage : Element, IImage
    {
        readonly Image image;
        internal ReportImage(Image image) { this.image = image; }
        public bool KeepRatio { get; set; }
        internal override void Render(XGraphics g, XRect area)
        {
            double nw = image.PixelWidth * 72.0 / 96.0, nh = image.PixelHeight * 72.0 / 96.0;
            var r = Box(area, Width is FixedWidth ? nw : nw, nh);
            if (Width is FixedWidth && !(Height is FixedHeight) || KeepRatio && Width is FixedWidth) r.Height = r.Width * image.PixelHeight / image.PixelWidth;
            else if (Height is FixedHeight && !(Width is FixedWidth)) r.Width = r.Height * image.PixelWidth / image.PixelHeight;
            r.Width -= Margins.Left + Margins.Right;
            if (KeepRatio) r.Height = r.Width * image.PixelHeight / image.PixelWidth;
            Frame(g, r);
            using (var x = image.X()) g.DrawImage(x, r);
        }
    }

    public interface ICanvas
    {
        Width Width { get; set; }
        Height Height { get; set; }
        Background Background { get; set; }
        Borders Borders { get; set; }
        Pen Pen { get; set; }
        Brush Brush { get; set; }
        Font Font { get; set; }
        void DrawLine(float x1, float y1, float x2, float y2);
        void DrawRectangle(float x, float y, float width, float height);
        void FillRectangle(float x, float y, float width, float height);
        void DrawString(float x, float y, string text);
    }

    /// <summary>A drawing area: drawing calls are kept and replayed, with the pen and brush current at each call.</summary>
    public class Canvas : Element, ICanvas
    {
        readonly List<Action<XGraphics, XRect>> ops = new List<Action<XGraphics, XRect>>();
        public Pen Pen { get; set; } = new Pen(Colors.Black);
        public Brush Brush { get; set; } = Brushes.Black;
        public Font Font { get; set; } = new Font("Arial", 10);
        public void DrawLine(float x1, float y1, float x2, float y2) { var p = Pen; ops.Add((g, r) => g.DrawLine(p.X, r.X + x1, r.Y + y1, r.X + x2, r.Y + y2)); }
        public void DrawRectangle(float x, float y, float w, float h) { var p = Pen; ops.Add((g, r) => g.DrawRectangle(p.X, r.X + x, r.Y + y, w, h)); }
        public void FillRectangle(float x, float y, float w, float h) { var b = Brush; ops.Add((g, r) => g.DrawRectangle(b.X, r.X + x, r.Y + y, w, h)); }
        public void DrawString(float x, float y, string text) { var b = Brush; var f = Font; ops.Add((g, r) => g.DrawString(text, f.X, b.X, r.X + x, r.Y + y, XStringFormats.TopLeft)); }
        internal override void Render(XGraphics g, XRect area)
        {
            var r = Box(area, area.Width - X, 0);
            Frame(g, r);
            foreach (var op in ops) op(g, r);
        }
    }

    /// <summary>A report of sections; Publish lays every page out into a PDF file.</summary>
    public class Report
    {
        readonly List<Section.Section> sections = new List<Section.Section>();
        public ReportInfo Info { get; } = new ReportInfo();

        public ISection AddSection()
        {
            var s = new Section.Section();
            sections.Add(s);
            return s;
        }

        public void Publish(string fileName, FileFormat format)
        {
            // XPS throws here, whereas Infragistics also publishes reports as XPS.
            if (format != FileFormat.PDF) throw new NotSupportedException("Only PDF can be published: " + format);
            var doc = new PdfDocument();
            doc.Info.Title = Info.Title ?? string.Empty;
            doc.Info.Author = Info.Author ?? string.Empty;
            doc.Info.Subject = Info.Subject ?? string.Empty;
            doc.Info.Keywords = Info.Keywords ?? string.Empty;
            doc.Info.Creator = Info.Creator ?? Info.Copyright ?? string.Empty;
            foreach (var s in sections)
                foreach (var p in s.Pages)
                {
                    var pdfPage = doc.AddPage();
                    pdfPage.Width = XUnit.FromPoint(p.PageSize.Width);
                    pdfPage.Height = XUnit.FromPoint(p.PageSize.Height);
                    using (var g = XGraphics.FromPdfPage(pdfPage))
                    {
                        var m = p.PageMargins;
                        var area = new XRect(m.Left, m.Top, p.PageSize.Width - m.Left - m.Right, p.PageSize.Height - m.Top - m.Bottom);
                        float flowY = 0;
                        foreach (var e in p.Elements)
                        {
                            // A flow text advances the flow by its fixed height, or else by 16
                            // points, however many lines it wraps to. A wrapped text can therefore
                            // overrun the one below it, whereas Infragistics lays flow content out
                            // by its measured height.
                            if (e.Flow) { e.Y = flowY; flowY += e.Height is FixedHeight fh ? fh.Value : 16; }
                            e.Render(g, area);
                        }
                    }
                }
            if (doc.PageCount == 0) doc.AddPage();
            doc.Save(fileName);
        }

        /// <summary>Prints the report on the named printer: its PDF goes to the system's print spooler (CUPS lp); with wait, until the spooler took it.</summary>
        public void Print(string printerName, bool wait)
        {
            string file = Path.Combine(Path.GetTempPath(), "Report" + Guid.NewGuid().ToString("N") + ".pdf");
            Publish(file, FileFormat.PDF);
            // Printing goes only through the lp command, unlike Infragistics, which prints through
            // the Windows print system.
            var lp = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("lp", "-d \"" + printerName + "\" \"" + file + "\"") { UseShellExecute = false });
            if (wait) lp.WaitForExit();
        }
    }
}

namespace Infragistics.Documents.Reports.Report.Text
{
    public class Style
    {
        public Style(Font font, Brush brush) { Font = font; Brush = brush; }
        public Font Font { get; set; }
        public Brush Brush { get; set; }
    }

    public interface IText
    {
        Width Width { get; set; }
        Height Height { get; set; }
        Style Style { get; set; }
        TextAlignment Alignment { get; }
        Margins Margins { get; set; }
        Paddings Paddings { get; set; }
        Background Background { get; set; }
        Borders Borders { get; set; }
        void AddContent(string text);
    }

    /// <summary>Text wrapped into its width, aligned horizontally and vertically in its box.</summary>
    public class ReportText : Element, IText
    {
        readonly System.Text.StringBuilder content = new System.Text.StringBuilder();
        public Style Style { get; set; } = new Style(new Font("Arial", 10), Brushes.Black);
        public TextAlignment Alignment { get; } = new TextAlignment();
        public void AddContent(string text) => content.Append(text);

        internal override void Render(XGraphics g, XRect area)
        {
            var font = Style.Font.X;
            var brush = Style.Brush.X;
            double maxW = (Width is FixedWidth fw ? Math.Min(fw.Value, area.Width - X) : area.Width - X) - (Width is FixedWidth ? Paddings.Left + Paddings.Right : 0);
            var lines = new List<string>();
            var paragraphEnds = new HashSet<int>();
            foreach (var para in content.ToString().Replace("\r\n", "\n").Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in para.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && g.MeasureString(candidate, font).Width > maxW) { lines.Add(line); line = word; }
                    else line = candidate;
                }
                lines.Add(line);
                paragraphEnds.Add(lines.Count - 1);
            }
            double lh = font.GetHeight();
            double textH = lh * lines.Count;
            double natW = lines.Count == 0 ? 0 : lines.Max(l => g.MeasureString(l, font).Width);
            var r = Box(area, natW + Paddings.Left + Paddings.Right, textH + Paddings.Top + Paddings.Bottom);
            Frame(g, r);
            double y = r.Y + Paddings.Top;
            if (Alignment.Vertical == Infragistics.Documents.Reports.Report.Alignment.Middle) y += (r.Height - Paddings.Top - Paddings.Bottom - textH) / 2;
            else if (Alignment.Vertical == Infragistics.Documents.Reports.Report.Alignment.Bottom) y += r.Height - Paddings.Top - Paddings.Bottom - textH;
            for (int i = 0; i < lines.Count; i++)
            {
                string l = lines[i];
                double w = g.MeasureString(l, font).Width, x = r.X + Paddings.Left;
                if (Alignment.Horizontal == Infragistics.Documents.Reports.Report.Alignment.Center) x += (maxW - w) / 2;
                else if (Alignment.Horizontal == Infragistics.Documents.Reports.Report.Alignment.Right) x += maxW - w;
                // justified: a paragraph's lines but its last spread their words over the width
                string[] words = l.Split(' ');
                if (Alignment.Horizontal == Infragistics.Documents.Reports.Report.Alignment.Justify && !paragraphEnds.Contains(i) && words.Length > 1)
                {
                    double gap = (maxW - words.Sum(word => g.MeasureString(word, font).Width)) / (words.Length - 1);
                    foreach (var word in words) { g.DrawString(word, font, brush, x, y, XStringFormats.TopLeft); x += g.MeasureString(word, font).Width + gap; }
                }
                else g.DrawString(l, font, brush, x, y, XStringFormats.TopLeft);
                y += lh;
            }
        }
    }
}

namespace Infragistics.Documents.Reports.Report.Section
{
    public interface ISectionPage
    {
        float Width { get; }
        float Height { get; }
        PageSize PageSize { get; set; }
        PageOrientation PageOrientation { get; set; }
        Margins PageMargins { get; }
        IText AddText();
        IText AddText(float x, float y);
        IImage AddImage(Image image, float x, float y);
        ICanvas AddCanvas(float x, float y);
    }

    public interface ISection
    {
        PageSize PageSize { get; set; }
        PageOrientation PageOrientation { get; set; }
        Margins PageMargins { get; }
        ISectionPage AddPage();
        ISectionPage AddPage(PageSize size);
        IText AddText();
    }

    public class SectionPage : ISectionPage
    {
        internal readonly List<Element> Elements = new List<Element>();
        float flowY;
        PageSize size;
        internal SectionPage(PageSize size, Margins margins, PageOrientation orientation) { this.size = size; PageMargins = margins; PageOrientation = orientation; }
        public PageSize PageSize { get => PageOrientation == PageOrientation.Landscape ? new PageSize(size.Height, size.Width) : size; set => size = value; }
        public PageOrientation PageOrientation { get; set; }
        public Margins PageMargins { get; }
        public float Width => PageSize.Width - PageMargins.Left - PageMargins.Right;
        public float Height => PageSize.Height - PageMargins.Top - PageMargins.Bottom;
        T Add<T>(T e, float x, float y) where T : Element { e.X = x; e.Y = y; Elements.Add(e); return e; }
        /// <summary>Text in the page's flow: placed below the flow texts before it.</summary>
        public IText AddText() { var t = Add(new ReportText { Flow = true }, 0, flowY); flowY += 16; return t; }
        internal bool FlowFull => flowY + 16 > Height;
        public IText AddText(float x, float y) => Add(new ReportText(), x, y);
        public IImage AddImage(Image image, float x, float y) => Add(new ReportImage(image), x, y);
        public ICanvas AddCanvas(float x, float y) => Add(new Canvas(), x, y);
    }

    public class Section : ISection
    {
        internal readonly List<SectionPage> Pages = new List<SectionPage>();
        public PageSize PageSize { get; set; } = PageSizes.A4;
        public PageOrientation PageOrientation { get; set; }
        public Margins PageMargins { get; } = new Margins(36);
        public ISectionPage AddPage() => AddPage(PageSize);
        /// <summary>Text in the section's flow: below the previous one, on a new page when the page is full.</summary>
        public IText AddText()
        {
            var page = Pages.Count == 0 || Pages[Pages.Count - 1].FlowFull ? (SectionPage)AddPage() : Pages[Pages.Count - 1];
            return page.AddText();
        }
        public ISectionPage AddPage(PageSize size)
        {
            var m = new Margins { Left = PageMargins.Left, Top = PageMargins.Top, Right = PageMargins.Right, Bottom = PageMargins.Bottom };
            var p = new SectionPage(size, m, PageOrientation);
            Pages.Add(p);
            return p;
        }
    }
}
