/*
 * Abstract base of the maritime module's tab pages. SetDevice and SetConnection only store the
 * device and connection state in protected fields for subclasses; StartMeasurement,
 * StopMeasurement, SetNewActualValue and AddNewLog do nothing unless overridden. Subclasses report
 * back through the On... helpers, each raising its event only when a handler is attached.
 */
using System;
using Infragistics.Win.UltraWinTabControl;
using Obbera.Modul.Obbera350.TabPages350Parallel;

namespace Obbera.Modul.Obbera350.TabPages350Maritime
{
    /// <summary>Base of the maritime module's pages: the module hands them the device, the connection state,
    /// start/stop and new values; the pages report status texts, values, log entries, progress and a stop.</summary>
    internal abstract class TabPageObbera350Maritime : UltraTab
    {
        /// <summary>
        /// Null until SetDevice is called, so subclasses must not use it earlier.
        /// </summary>
        protected ElnoRex.Obbera350.Obbera350 m_device;
        /// <summary>
        /// False until SetConnection(true) is called.
        /// </summary>
        protected bool m_bConnected;

        /// <summary>
        /// These three events are virtual and can be overridden; Progress and Stopped are not.
        /// </summary>
        public virtual event StatusText StatusText;
        public virtual event NewActualValueEventHandler NewActualValue;
        public virtual event ProtocolEventHandler Log;
        public event ElnoRex.ProgressEventHandler Progress;
        public event EventHandler Stopped;

        /// <summary>
        /// Each page receives the module's maritime configuration here.
        /// </summary>
        public abstract void Init(ConfigObbera350Maritime configObbera350Maritime);

        public virtual void SetDevice(ElnoRex.Obbera350.Obbera350 device)
        {
            m_device = device;
        }

        public virtual void SetConnection(bool bConnected)
        {
            m_bConnected = bConnected;
        }

        public virtual void StartMeasurement()
        {
        }

        public virtual void StopMeasurement()
        {
        }

        public virtual void SetNewActualValue(ActualValues actualValues)
        {
        }

        public virtual void AddNewLog(Log log)
        {
        }

        protected virtual void OnStatusText(string strText)
        {
            if (StatusText != null)
                StatusText(this, new StatusTextEventArgs(strText, false));
        }

        protected virtual void OnNewActualValue(ActualValues actualValues)
        {
            if (NewActualValue != null)
                NewActualValue(this, new NewActualValueEventArgs(actualValues));
        }

        protected virtual void OnLog(Log log)
        {
            if (Log != null)
                Log(this, new ProtocolEventArgs(log));
        }

        /// <summary>Progress in percent; -1 ends the progress display.</summary>
        protected void OnProgress(int iPercent)
        {
            if (Progress != null)
                Progress(this, new ElnoRex.ProgressEventArgs(iPercent));
        }

        protected void OnStopped()
        {
            if (Stopped != null)
                Stopped(this, EventArgs.Empty);
        }
    }
}
