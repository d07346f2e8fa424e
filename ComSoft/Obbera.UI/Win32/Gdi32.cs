using System;
using System.Runtime.InteropServices;

namespace Obbera.UI.Win32
{
    /// <summary>gdi32 calls used by callers.</summary>
    public static class Gdi32
    {
        public enum DisplayResolution
        {
            HORZRES = 8, VERTRES = 10, BITSPIXEL = 12, LOGPIXELSX = 88, LOGPIXELSY = 90,
        }

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int index);
    }
}
