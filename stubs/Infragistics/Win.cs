// Stands in for Infragistics.Win and Infragistics.Shared (appearances, style enums, tooltip) on top of Windows Forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Shared
{
    /// <summary>Base of Infragistics sub-objects (tabs, columns, tools): callers override OnDispose.</summary>
    public abstract class SubObjectBase : IDisposable
    {
        public object Tag { get; set; }
        public bool Disposed { get; private set; }
        public void Dispose()
        {
            if (Disposed) return;
            Disposed = true;
            OnDispose();
        }
        protected virtual void OnDispose() { }
    }

    public abstract class KeyedSubObjectBase : SubObjectBase
    {
        public string Key { get; set; }
    }
}

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }
    public enum HAlign { Default, Left, Center, Right }
    public enum Alpha { Default, Opaque, Transparent, UseAlphaLevel }
    public enum GradientAlignment { Default, Element, Client, Container, Form }
    public enum GradientStyle { Default, None, Vertical, Horizontal, BackwardDiagonal, ForwardDiagonal, Elliptical, Rectangular, Circular, VerticalBump, HorizontalBump, GlassTop37, GlassTop50, GlassTop20, GlassBottom, GlassReflection, GlassTop30Percent, HorizontalLeftDarkMiddleLightRight, HorizontalWithGlassLeft50, VerticalWithGlassTop50 }
    public enum TextTrimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum UIElementBorderStyle { Default, None, Solid, Dotted, Dashed, Inset, Raised, InsetSoft, RaisedSoft, Etched, Rounded1, Rounded1Etched, Rounded4, RoundedSolid, IntellisenseDropdown, TwoColor, WindowsVista }
    public enum ToolTipDisplayStyle { Standard, BalloonTip, Office2007, WindowsVista }
    public enum HeaderStyle { Default, Standard, XPThemed, WindowsXPCommand, Office2007, WindowsVista }

    public class Appearance : AppearanceBase
    {
        public Appearance() { }
        public Appearance(string key) { Key = key; }
    }

    /// <summary>Look of an element; the stand-in controls apply BackColor, ForeColor, Image and the bold font.</summary>
    public abstract class AppearanceBase
    {
        public string Key { get; set; }
        Color back = Color.Empty, fore = Color.Empty;
        public Color BackColor { get => back; set { back = value; Changed?.Invoke(this); } }
        public Color BackColor2 { get; set; } = Color.Empty;
        public Color ForeColor { get => fore; set { fore = value; Changed?.Invoke(this); } }
        internal Action<AppearanceBase> Changed;
        public Color BorderColor { get; set; } = Color.Empty;
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public Alpha ThemedElementAlpha { get; set; }
        public HAlign TextHAlign { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public object Image { get; set; }
        public FontData FontData { get; } = new FontData();

        internal Font FontOf(Font baseFont)
        {
            if (baseFont == null || FontData.Bold != DefaultableBoolean.True) return baseFont;
            return new Font(baseFont, baseFont.Style | FontStyle.Bold);
        }

        internal ContentAlignment Alignment => TextHAlign == HAlign.Center ? ContentAlignment.MiddleCenter
            : TextHAlign == HAlign.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;

        internal void ApplyTo(Control c)
        {
            if (!BackColor.IsEmpty && BackColor.A == 255) c.BackColor = BackColor;
            if (!ForeColor.IsEmpty) c.ForeColor = ForeColor;
            c.Font = FontOf(c.Font);
        }

        internal void ApplyTo(DataGridViewCellStyle s)
        {
            if (!BackColor.IsEmpty && BackColor.A == 255) s.BackColor = BackColor;
            if (!ForeColor.IsEmpty) s.ForeColor = ForeColor;
            if (TextHAlign != HAlign.Default) s.Alignment = TextHAlign == HAlign.Center ? DataGridViewContentAlignment.MiddleCenter
                : TextHAlign == HAlign.Right ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
            if (FontData.Bold == DefaultableBoolean.True && s.Font != null) s.Font = new Font(s.Font, s.Font.Style | FontStyle.Bold);
        }
    }

    public class FontData
    {
        public DefaultableBoolean Bold { get; set; }
        public DefaultableBoolean Italic { get; set; }
        public DefaultableBoolean Underline { get; set; }
        public string Name { get; set; }
        public float SizeInPoints { get; set; }
    }

    public static class Office2007ColorTable
    {
        public static class Colors
        {
            /// <summary>
            /// Fixed tab-area gradient colors in this stub; in Infragistics these colors follow the
            /// Office 2007 color scheme in use.
            /// </summary>
            public static Color RibbonTabAreaBackColorGradientLight => Color.FromArgb(227, 239, 255);
            public static Color RibbonTabAreaBackColorGradientDark => Color.FromArgb(175, 210, 255);
        }
    }

    /// <summary>Tooltip of the Infragistics controls: a Windows Forms ToolTip shown at a point.</summary>
    public class ToolTip : IDisposable
    {
        readonly System.Windows.Forms.ToolTip tip = new System.Windows.Forms.ToolTip();
        readonly Control owner;
        public ToolTip(Control owner) { this.owner = owner; }
        public string ToolTipText { get; set; }
        /// <summary>
        /// Only the balloon choice is kept here, so Office2007 or WindowsVista read back as
        /// Standard, while the Infragistics property returns the value that was set.
        /// </summary>
        public ToolTipDisplayStyle DisplayStyle { get => tip.IsBalloon ? ToolTipDisplayStyle.BalloonTip : ToolTipDisplayStyle.Standard; set => tip.IsBalloon = value == ToolTipDisplayStyle.BalloonTip; }
        public int AutoPopDelay { get => tip.AutoPopDelay; set => tip.AutoPopDelay = value; }
        public int InitialDelay { get => tip.InitialDelay; set => tip.InitialDelay = value; }
        public Appearance Appearance { get; } = new Appearance();
        public bool IsOpen { get; private set; }
        public void Show() => Show(Cursor.Position);
        public void Show(Point screenPoint)
        {
            if (owner == null) return;
            tip.Show(ToolTipText ?? string.Empty, owner, owner.PointToClient(screenPoint) + new Size(0, 20));
            IsOpen = true;
        }
        /// <summary>Shows the tip at the point; with autoPop it hides after AutoPopDelay (delay, fades and exclusion are not drawn by the stand-in).</summary>
        public void Show(Point screenPoint, int initialDelay, bool autoPop, bool fadeIn, bool fadeOut, Rectangle exclusionRect, bool onTop, bool onlyIfVisible)
        {
            if (owner == null) return;
            Point point = owner.PointToClient(screenPoint) + new Size(0, 20);
            if (autoPop) tip.Show(ToolTipText ?? string.Empty, owner, point, AutoPopDelay);
            else tip.Show(ToolTipText ?? string.Empty, owner, point);
            IsOpen = true;
        }
        public void Hide()
        {
            if (owner != null) tip.Hide(owner);
            IsOpen = false;
        }
        public void Dispose() => tip.Dispose();
    }
}
