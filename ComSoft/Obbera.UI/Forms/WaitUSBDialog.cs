using System;
using System.Windows.Forms;

namespace Obbera.UI.Forms
{
    /// <summary>Tells the user to wait while the instrument is busy; closes itself after a second so the caller can check again.</summary>
    public class WaitUSBDialog : DialogForm
    {
        private readonly Timer m_timer = new Timer { Interval = 1000 };

        /// <summary>
        /// Without Cancel, with OK hidden and no control box, the user cannot close this dialog;
        /// only the timer does.
        /// </summary>
        public WaitUSBDialog() : base(Application.ProductName, 320, 100, false)
        {
            AddLabel("Please wait: the communication with the instrument is being finished.", 10, 10, 300, 40);
            m_buttonOK.Visible = false;
            ControlBox = false;
            // Stopping first makes Tick run once, so Close is called only once.
            m_timer.Tick += delegate { m_timer.Stop(); Close(); };
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Starting the timer on Shown counts the full second from when the dialog appears.
            m_timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
