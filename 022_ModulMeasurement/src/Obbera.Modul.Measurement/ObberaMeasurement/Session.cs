using System;
using System.Windows.Forms;
using Obbera.UI;
using Obbera.UI.DisplayOrder;
using Obbera.UI.Controls;
using Obbera.UI.Graph;
using Obbera.Module.Measurement.Formula;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Contains all informations for one session that are displayed in one tabcontrol.
    /// </summary>
    internal class Session
    {
        /// <summary>
        /// The type of measurement. One of the values of MeasureTypes.
        /// </summary>
        public int MeasTypeIndex;
        /// <summary>
        /// Indicates which instrument is required for this measurement.
        /// </summary>
        public string InstrumentGroup;
        /// <summary>
        /// Manual or online measurement?
        /// </summary>
        public bool Manual;
        /// <summary>
        /// Measurement running?
        /// </summary>
        public bool Started;
        /// <summary>
        /// Poll cycle time.
        /// </summary>
        public TimeSpan Cycle;
        /// <summary>
        /// Time of last update.
        /// </summary>
        public DateTime LastTime;
        /// <summary>
        /// Indicates if is connection to instrument required/should be checked?
        /// </summary>
        public bool Required;
		/// <summary>
		/// Time when current measurement was started.
		/// </summary>
		public DateTime TimeStart;

		/// <summary>
		/// Measurement formulas.
		/// </summary>
        public FormulaInterface[] Formulas;
		/// <summary>
		/// Stores index of corresponding instrument channel for each display channel.
		/// Callculate this only when the display order is changed.
		/// </summary>
		public int[] DisplayToInstrumentChannel;
		/// <summary>
		/// Indicates that the order of display variables has changed.
		/// </summary>
		public bool DisplayOrderChanged;
       	/// <summary>
        /// Number of measurement channels. 
        /// </summary>
        public int NumMeasChannels;
        /// <summary>
        /// Tab session has been created by user and not restored from action panel.
        /// </summary>
        public bool Used;
        /// <summary>
        /// Data has been saved into database?
        /// </summary>
        public bool DataSaved;

        /// <summary>
        /// Display values in a list.
        /// </summary>
        public TListView ListTable;
        /// <summary>
        /// Display values in a graph.
        /// </summary>
        public TGraph Graph;
        /// <summary>
        /// Limits for each variable to check. Float.MaxValue indicates no limit check.
        /// </summary>
        public float[] Limits;
        /// <summary>
        /// True for upper limit, false for lower limit.
        /// </summary>
        public bool[] UpperLimit;
        /// <summary>
        /// Original display fields. Needed to restore appearance after a limit check.
        /// </summary>
        public TDisplayField[] DisplayFields;

        /// <summary>
        /// Mean values.
        /// </summary>
        public string[] MeanValues;
        /// <summary>
        /// Minimum values.
        /// </summary>
        public string[] MinValues;
        /// <summary>
        /// Maximum values.
        /// </summary>
        public string[] MaxValues;

        /// <summary>
        /// Contains the list with variable display.
        /// </summary>
        public Panel PanelDisplay;
        /// <summary>
        /// Contains the display order controls.
        /// </summary>
        public Panel PanelDisplayOrder;
        public DisplayOrderPanel DisplayOrderPanel;
        public int ActualOnlinePhase;
        public OnlineLoggerPhase[] OnlinePhases;
        /// <summary>
        /// check if the online process loop
        /// </summary>
        public bool OnlineLoop;
		/// <summary>
        /// Input field for online and manual logger.
        /// </summary>
        public TEntryMask EntryInputFields;
        public bool Restored;
                
        // ===============================================      Ctor    =================================================
        #region ctor
        public Session()
        {
            //
            // Set some usefull default values for a new session
            //
            MeasTypeIndex = 0;
            // TimeSpan(hours, minutes, seconds), so the poll cycle defaults to one second.
            Cycle = new TimeSpan(0, 0, 1); // default 1 second
            Required = false;
            // A new session is a stopped manual measurement until configured otherwise.
            Manual = true;
            Started = false;
            Used = false;
            // True because a fresh session holds no data that could be lost.
            DataSaved = true;
            // DateTime.MinValue marks that no measurement has started yet.
            TimeStart = DateTime.MinValue;

            // These arrays stay null until the session is set up for a measurement type, so
            // readers must handle null.
            Formulas = null;
            DisplayOrderChanged = false;
            NumMeasChannels = 0;
            // DateTime.MinValue means no update has happened yet.
            LastTime = DateTime.MinValue;            
            MeanValues = null;
            MaxValues = null;
            MinValues = null;
            // Null here means there are no limit arrays at all. Per-variable "no check" is
            // expressed with float.MaxValue once the array exists.
            Limits = null;
            OnlinePhases = null;
            OnlineLoop = false;
            // Set only when the session is restored rather than newly created.
            Restored = false;

        }
        #endregion
       // ===========================================================================================================
    }
}
