using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Win32
{
    /// <summary>gdi32 calls used by callers, answered in managed code from the screen (gdi32 is not there under Mono).</summary>
    public static class Gdi32
    {
        public enum DisplayResolution
        {
            /// <summary>
            /// The index values of the Windows GetDeviceCaps constants, so callers' numbers keep
            /// their meaning.
            /// </summary>
            HORZRES = 8, VERTRES = 10, BITSPIXEL = 12, LOGPIXELSX = 88, LOGPIXELSY = 90,
        }

        /// <summary>The capability of the screen that a User32.GetDC device context stands for; 0 for others.</summary>
        public static int GetDeviceCaps(IntPtr hdc, int index)
        {
            // -1 is what User32.GetDC gives for the desktop; any other value is a window handle,
            // whose screen is taken.
            Screen screen = hdc == new IntPtr(-1) ? Screen.PrimaryScreen : Screen.FromHandle(hdc);
            switch ((DisplayResolution)index)
            {
                case DisplayResolution.HORZRES: return screen.Bounds.Width;
                case DisplayResolution.VERTRES: return screen.Bounds.Height;
                case DisplayResolution.BITSPIXEL: return screen.BitsPerPixel;
            }
            // DPI comes from the desktop graphics whatever hdc names, and is truncated to an int.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                switch ((DisplayResolution)index)
                {
                    case DisplayResolution.LOGPIXELSX: return (int)g.DpiX;
                    case DisplayResolution.LOGPIXELSY: return (int)g.DpiY;
                }
            }
            // Any other index gives 0.
            return 0;
        }
    }
}
