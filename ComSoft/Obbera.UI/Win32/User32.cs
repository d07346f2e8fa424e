using System;

namespace Obbera.UI.Win32
{
    /// <summary>user32 calls used by callers, answered in managed code (user32 is not there under Mono):
    /// a device context stands for the screen of the window.</summary>
    public static class User32
    {
        public static IntPtr GetDC(IntPtr hWnd)
        {
            // The desktop (zero) becomes -1, which Gdi32 reads as the primary screen; a window
            // handle is its own device context.
            return hWnd == IntPtr.Zero ? new IntPtr(-1) : hWnd;
        }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            // Nothing is held, so there is nothing to release; 1 reports success as the Windows
            // call does.
            return 1;
        }
    }
}
