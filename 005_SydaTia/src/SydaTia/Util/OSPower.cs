using System;
using System.Runtime.InteropServices;

namespace SydaTia
{
    /// <summary>Power state of the computer during long runs.</summary>
    public static class OSPower
    {
        /// <summary>
        /// Win32 EXECUTION_STATE values. Without ES_CONTINUOUS, each call resets the idle timers
        /// only once, so it must be repeated during a run.
        /// </summary>
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>Resets Windows' idle timers so that neither the system nor the display goes to sleep (other systems have none to reset).</summary>
        public static void KeepWindowsAlive()
        {
            // Other platforms have no kernel32, and the call would throw DllNotFoundException.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                SetThreadExecutionState(ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
        }
    }
}
