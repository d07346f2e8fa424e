using System;
using System.Windows.Forms;

namespace SydaTia
{
    /// <summary>Raises Arrived and Removed when the system reports a device added or removed (WM_DEVICECHANGE).</summary>
    public class USBNotifier : NativeWindow, IDisposable
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public event EventHandler Arrived;
        public event EventHandler Removed;

        public USBNotifier()
        {
            CreateHandle(new CreateParams { Caption = "USBNotifier" });
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
            {
                if ((int)m.WParam == DBT_DEVICEARRIVAL && Arrived != null)
                    Arrived(this, EventArgs.Empty);
                else if ((int)m.WParam == DBT_DEVICEREMOVECOMPLETE && Removed != null)
                    Removed(this, EventArgs.Empty);
            }
            base.WndProc(ref m);
        }

        public void Dispose()
        {
            DestroyHandle();
        }
    }
}
