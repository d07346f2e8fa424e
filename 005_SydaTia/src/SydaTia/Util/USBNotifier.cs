using System;
using System.Windows.Forms;

namespace SydaTia
{
    /// <summary>Raises Arrived and Removed when the system reports a device added or removed (WM_DEVICECHANGE to a hidden window).</summary>
    public class USBNotifier : IDisposable
    {
        /// <summary>
        /// Win32 values of the message and of its two wParam codes handled below.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public event EventHandler Arrived;
        public event EventHandler Removed;

        private readonly Window m_window;

        public USBNotifier()
        {
            // The window is created here, so its messages are handled on the thread that creates
            // the notifier, which needs a message loop. Events are raised on that thread.
            m_window = new Window(this);
        }

        // a window of its own (a control's window, which Mono can also destroy)
        private class Window : Control
        {
            private readonly USBNotifier m_notifier;

            public Window(USBNotifier notifier)
            {
                m_notifier = notifier;
                // Forces the handle now. A control without a handle receives no messages.
                CreateHandle();
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_DEVICECHANGE)
                {
                    // Only these two wParam codes raise events. Other device-change codes pass on
                    // without one.
                    if ((int)m.WParam == DBT_DEVICEARRIVAL && m_notifier.Arrived != null)
                        m_notifier.Arrived(m_notifier, EventArgs.Empty);
                    else if ((int)m.WParam == DBT_DEVICEREMOVECOMPLETE && m_notifier.Removed != null)
                        m_notifier.Removed(m_notifier, EventArgs.Empty);
                }
                // Every message, handled or not, goes on to the default processing.
                base.WndProc(ref m);
            }
        }

        public void Dispose()
        {
            // Destroys the window. After this, no events are raised.
            m_window.Dispose();
        }
    }
}
