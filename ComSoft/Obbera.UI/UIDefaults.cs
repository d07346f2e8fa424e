/*
 * Shared defaults set once, when the class is first used. ScaleFactor is read from the screen DPI
 * at that moment, and Scale multiplies pixel sizes by it and truncates the result, e.g. 26 at 120
 * DPI gives 32.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI
{
    /// <summary>Colours, fonts and the scale factor (screen DPI / 96) shared by all screens.</summary>
    public static class UIDefaults
    {
        public static readonly Color BackColor = SystemColors.Control;
        public static readonly Color InfoBackColor = SystemColors.Info;
        public static readonly Font DialogFont = new Font("Microsoft Sans Serif", 8.25f);
        public static readonly Font MenuFont = SystemFonts.MenuFont ?? DialogFont;
        public static readonly float ScaleFactor = GetScaleFactor();
        public static int ButtonWidth { get { return Scale(100); } }
        public static int ButtonHeight { get { return Scale(26); } }

        public static int Scale(int value)
        {
            return (int)(value * ScaleFactor);
        }

        private static float GetScaleFactor()
        {
            // A Graphics for window handle zero reports the screen's DPI, so 96 DPI gives a factor
            // of 1.
            using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero))
                return g.DpiX / 96f;
        }
    }
}
