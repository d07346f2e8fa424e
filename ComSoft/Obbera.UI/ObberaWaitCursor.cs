using System;
using System.Windows.Forms;

namespace Obbera.UI
{
    /// <summary>Shows the wait cursor (with the arrow when appStarting) until disposed, then the previous cursor.</summary>
    public sealed class ObberaWaitCursor : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the cursor before
        /// the wait cursor replaces it.
        /// </summary>
        private readonly Cursor m_previous = Cursor.Current;

        public ObberaWaitCursor(bool appStarting)
        {
            Cursor.Current = appStarting ? Cursors.AppStarting : Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = m_previous;
        }
    }
}
