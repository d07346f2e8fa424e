using Infragistics.Win.UltraWinTabControl;
using ElnoRex.Obbera350;
using DalmeRex;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
  using Obbera350 = ElnoRex.Obbera350.Obbera350;
    /// <summary>
    /// Basisklasse, die die Funktionalität der 350XL TabPage definiert. Davon leiten sich 
    /// alle Tabpages ab.
    /// </summary>
    internal abstract class TabPageObbera350Parallel : UltraTab
    {
        /// <summary>
        /// Null until the module calls SetDevice.
        /// </summary>
        protected Obbera350 m_device;
        protected bool m_bConnected;
        #region - Events -
        /// <summary>
        /// Virtual, so derived pages may override how handlers are stored.
        /// </summary>
        public virtual event StatusText StatusText;
        public virtual event NewActualValueEventHandler NewActualValue;
        public virtual event ProtocolEventHandler Log;
        #endregion


        /// <summary>
        /// Diese Methode wird vom Modul aufgerfufen und solle alle Dinge setzten, die die einzelnen Tab-Pages später bei der Anzeige benötigen.
        /// 
        /// </summary>
        /// <param name="configObbera350Parallel"></param>
        public abstract void Init(ConfigObbera350Parallel configObbera350Parallel);

        /// <summary>
        /// Wird vom Modul aufgerufen, wenn ein neues Gerät angelegt wurde.
        /// </summary>
        /// <param name="device"></param>
        public virtual void SetDevice(Obbera350 device)
        {
            // Overrides should call the base so m_device stays current for the page.
            m_device = device;
        }
        /// <summary>
        /// Wird vom Modul aufgerufen, wenn der Verbindungszustand sich ändert.
        /// </summary>
        /// <param name="bConnected"></param>
        public virtual void SetConnection(bool bConnected)
        {
            // Overrides should call the base so m_bConnected reflects the module's connection
            // state.
            m_bConnected = bConnected;
        }
        /// <summary>
        /// Wird vom Modul aufgerufen, wenn die Messung gestartet wurde.
        /// </summary>
        public virtual void StartMeasurement()
        {
        }
        /// <summary>
        /// Wird vom Modul aufgerufen, wenn die Messung gestoppt wurde.
        /// </summary>
        public virtual void StopMeasurement()
        {
        }
        /// <summary>
        /// Wird bei jedem neuen Messwert aufgerufen.
        /// </summary>
        /// <param name="actualValues"></param>
        public virtual void SetNewActualValue(ActualValues actualValues)
        {
        }


        /// <summary>
        /// Empty hook, and derived pages override only what they need.
        /// </summary>
        public virtual void AddNewLog(Log log)
        {
        }


        #region - Protected Methods -

        /// <summary>
        /// Abgeleitete Klassen können über den StatusText-Event das Modul veranlassen einen Text auszugeben.
        /// </summary>
        /// <param name="strText"></param>
        protected virtual void OnStatusText(string strText)
        {
            // Nothing is raised when no handler is attached.
            if (StatusText != null)
            {
                StatusText(this, new StatusTextEventArgs(strText, false));
            }
        }
        /// <summary>
        /// Abgeleitete Klassen können über den StatusText-Event das Modul veranlassen einen Text auszugeben.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnStatusText(object sender, StatusTextEventArgs e)
        {
            if (StatusText != null)
            {
                // Forwards the original sender and arguments unchanged, so status text from nested
                // controls reaches the module as it was sent.
                StatusText(sender, e);
            }
        }
        protected virtual void OnNewActualValue(ActualValues actualValues)
        {
            if (NewActualValue != null)
            {
                // The tab page itself becomes the sender.
                NewActualValue(this, new NewActualValueEventArgs(actualValues));
            }
        }

        protected virtual void OnLog(Log log)
        {
            if (Log != null)
            {
                // Wraps the log entry so the module receives it through the Log event.
                Log(this, new ProtocolEventArgs(log));
            }
        }
        #endregion
    }
}
