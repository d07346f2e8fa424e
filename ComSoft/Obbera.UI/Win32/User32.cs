using System;
using System.Runtime.InteropServices;

namespace Obbera.UI.Win32
{
    /// <summary>user32 calls used by callers.</summary>
    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
    }
}
