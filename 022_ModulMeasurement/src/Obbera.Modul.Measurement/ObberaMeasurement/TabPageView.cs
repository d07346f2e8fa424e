using System;
using Obbera.UI.Controls;
using ElnoRex;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Base for the measurement tab pages. Every member has a no-op or permissive default, so a
    /// derived page overrides only what it needs.
    /// </summary>
    internal abstract class TabPageView : UltraTab
    {
        #region Events
        public virtual event Progress Progress;        // Process progress
        public virtual event EventHandler DataEntryChanged;
		#endregion

		#region Methods
        /// <summary>
        /// Initializes tab control.
        /// </summary>
		public virtual void Init()
		{  
        }
        
        /// <summary>
        /// Notifies parent page that a progress update is necessary
        /// </summary> 
        /// <param name="iValue">Current progress value</param> 
        /// <param name="iMaximum">Maximum progress value</param>
		/// <param name="bShowPercent">Show progres as percent</param>
        protected virtual void OnProgress(int iValue, int iMaximum, Boolean bShowPercent)
        {        
            // Raised only when a handler is attached; without one the progress update is dropped.
            if (Progress != null)
            {
                Progress(this, new ProgressEventArgs(iValue, iMaximum, bShowPercent));    // Process progress
            }
        }

        /// <summary>
        /// Notifies handlers that the input data have changed.
        /// </summary>
        protected virtual void OnDataEntryChanged()
        {
            // Same rule as for Progress: with no handler attached nothing is raised.
            if (DataEntryChanged != null)
            {
                DataEntryChanged(this, EventArgs.Empty); // Data changed   
            }
        }

		/// <summary>
		/// This method is called if data of the page has changed.
		/// It allows the tab page to react on changes of other tab pages.
		/// </summary>
		public virtual void DataChanged()
		{
		}

		/// <summary>
		/// Indicates if the page can displayed, when a new instrument was detected.
		/// </summary>
        public virtual Boolean Apply()
		{
			// The default lets the page be shown for any newly detected instrument. Pages that
			// depend on an instrument override this.
			return true;
		}
        #endregion
    }
}
