/*
 * Lists the measurement protocols stored on a connected measuring instrument and lets the user
 * save chosen protocols into the database, assign them to a location, combine them or delete them
 * from the instrument. Activate builds the controls and starts a timer, which USB arrival and
 * removal also fire; the timer connects and hands the protocol listing to a thread-pool thread,
 * which fills a DataTable and returns to the UI thread through Invoke. Reading runs one
 * BackgroundWorker pass per checked protocol, and each pass finds or creates the customer,
 * location and measurement records. When all passes end, a merge pass may join protocols into one
 * measurement. The flag m_bInTimer is shared by the timer, the read chain, delete and Deactivate
 * so that these do not overlap, and derived classes choose the device and its behaviour through
 * the virtual members.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;

using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.UnitConversion;
using ElnoRex.Obbera350;
using ElnoRex.Obbera312;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Forms;
using MO = Infragistics.Win.Misc;

namespace Obbera.Modul.Instrument
{
	using Obbera350 = ElnoRex.Obbera350.Obbera350;
	using Obbera312 = ElnoRex.Obbera312.Obbera312;
	using HeatingSystem = DalmeRex.HeatingSystem;
    using Log = SydaTia.Log;
	public abstract class ReadDevice : Obbera.Modul.Interface
	{
		#region Konstanten
		/// <summary>
		/// Subitem indices into the protocol list. Subitem 0 is the "Selected" check column, so
		/// DeviceID sits at 1, and the order matches both the AddColumn calls and the DataTable
		/// columns built in Activate. Some handlers use the raw numbers 6 to 11 for these same
		/// positions, so adding or moving a column means updating those as well.
		/// </summary>
		private const int ColumnDeviceID				= 1;
		private const int ColumnOrderID				= 2;
		private const int ColumnMeasurementID		= 3;
		private const int ColumnCanID				    = 4;
		private const int ColumnFolder				= 5;
		private const int ColumnSystemID				= 6;
		private const int ColumnFolderSave			= 7;
		private const int ColumnFolderSaveShown		= 8;
		private const int ColumnSystemIDSave			= 9;
		private const int ColumnSystemIDSaveShown	= 10;
		private const int ColumnPlantSave			= 11;
		private const int ColumnMeasureTime			= 12;
		private const int ColumnType                 = 13;
		private const int ColumnStateRead			= 14;
		#endregion
		#region Variablen
		private System.Resources.ResourceManager	m_rm;						//!< Resource manager for text localization
 		private Database							m_database = null;			//!< Database
		/// <summary>
		/// Chooses the column layout in Activate and the rules for finding or creating customers
		/// and locations when saving. It must be set through the ProgramType property before
		/// Activate runs.
		/// </summary>
		private ProgramType							m_programType;
		private System.Windows.Forms.Panel			m_modulPanel = null;		//!< Panel for modul operations
		/// <summary>
		/// Selects the header, the device class built by OpenDevice and the list layout. It is
		/// compared with InstrumentID values and with the literals 350, 3502010 and 338, and must
		/// be set through the Device property before Activate.
		/// </summary>
		private int									m_iDevice = 0;				//!< Device number
        private TButtonX                            m_buttonReadSelected;
        /// <summary>
        /// Queue for the current read, built by ReadSelectedThread from the checked items. Each
        /// entry is flagged Read when it is handed to m_workerSave, and StartReadNextProtocol walks
        /// the queue until no unflagged entry is left.
        /// </summary>
        private List<ProtocolToRead>                m_ProtocolsToRead;
		private TDataList							m_dataListProts;			//!< List for measure locations or customer
		private DataSet								m_dataSet;					//!< DataSet for TDataList
		/// <summary>
		/// Holds one ProtocolsCombine per protocol whose worker run completed without error in the
		/// current read. StartReadNextProtocol reads it in the merge pass, and ReadSelectedThread
		/// clears it at the start of each read.
		/// </summary>
		private ArrayList							m_arrayCombine;
		private TButtonX							m_buttonSaveAsLocation;
		private TButtonX							m_buttonView = null;
		private TButtonX							m_buttonDelete;
		private TButtonX							m_buttonSelectAll;
		private TButtonX							m_buttonDeselectAll;
		private TButtonX							m_buttonEnableMSD;
        private MO.UltraGroupBox                    m_groupDevice;
        private TInfoBox                            m_infoBox;
        private Label                               m_labelMeasType;
        private ComboBox                            m_comboMeasType;
        private Device                              m_device;
        /// <summary>
        /// Interval is 100 ms at activation, 1000 ms after a listing has been queued, and 5000 ms
        /// after a failed or refused connection or a lost device.
        /// </summary>
        private Timer                               m_timer;
        /// <summary>
        /// Signature of ReadInfoReadyMethod, so that m_ReadInfo can be passed to Control.Invoke
        /// from the thread-pool listing thread.
        /// </summary>
        private delegate void                       ReadInfoReady(string strInfoText);
        SydaTia.USBNotifier						m_usbNotifier = null;
		/// <summary>
		/// Busy flag. OnTimer, OnItemCheck and OnView return early while it is set, and Deactivate
		/// waits on it. The listing thread, ReadSelectedThread, the end of the read chain and the
		/// delete handler set or clear it.
		/// </summary>
		private bool								m_bInTimer = false;
		/// <summary>
		/// Set from the user's answer in OnButtonReadSelectedClicked. When true and at least two
		/// protocols completed, StartReadNextProtocol merges those whose start times
		/// IsCombiningAllowed accepts.
		/// </summary>
		private bool								m_bConnectProtocols = false;
		/// <summary>
		/// Measurement type number taken from the combo selection, or -1 when none was resolved.
		/// WorkerSaveDoWork falls back to the protocol's own type when it is -1, and a merged
		/// measurement is inserted with this value.
		/// </summary>
		private int									m_iMeasureType = -1;
        private BackgroundWorker                    m_workerSave;
        /// <summary>
        /// Queue index of the protocol the worker is reading, or -1 when StartReadNextProtocol
        /// found nothing left. Progress scaling and RunWorkerCompleted use it.
        /// </summary>
        private int                                 m_iActualProtocol;
        /// <summary>
        /// False until a listing has completed. It makes OnTimer connect and list when false, and
        /// only poll IsAlive when true.
        /// </summary>
        private bool m_bMeasurementsRead = false;
        /// <summary>
        /// Captured in Activate and reapplied to Localize.Language at the start of each worker run,
        /// so texts written from the worker use the module's language.
        /// </summary>
        private System.Globalization.CultureInfo m_cultureInfo;
        private ReadInfoReady m_ReadInfo;
		#endregion
		#region Init
		/// <summary>
		/// Constructor
		/// </summary>
		public ReadDevice() : base() 
		{
			// Every text key and numeric message id used below is resolved through this resource
			// set.
			m_rm				 = new System.Resources.ResourceManager("Obbera.Modul.Instrument.ModulInstrument", System.Reflection.Assembly.GetExecutingAssembly());
            // Created once so that both the success and the failure path of ReadInfoThread marshal
            // the same delegate.
            m_ReadInfo           = new ReadInfoReady(this.ReadInfoReadyMethod);
			m_ProtocolsToRead    = new List<ProtocolToRead>();
            m_workerSave         = new BackgroundWorker();
            // Progress reporting is on because device Progress events are forwarded through
            // ReportProgress. Cancellation is off, so a protocol read that has started ends only
            // by completing or by throwing.
            m_workerSave.WorkerReportsProgress = true;
            m_workerSave.WorkerSupportsCancellation = false;
            // DoWork runs on a pool thread. ProgressChanged and RunWorkerCompleted are raised on
            // the thread that called RunWorkerAsync, which here is the UI thread, so the
            // completion handler can show dialogs and touch list items.
            m_workerSave.DoWork                 += new DoWorkEventHandler(this.WorkerSaveDoWork);
            m_workerSave.RunWorkerCompleted     += new RunWorkerCompletedEventHandler(this.WorkerSaveRunWorkerCompleted);
            m_workerSave.ProgressChanged        += new ProgressChangedEventHandler(this.WorkerSaveProgressChanged);

			m_arrayCombine       = new ArrayList();
		}
		protected int Device
		{
			get
			{
				return m_iDevice;
			}
			set
			{
				m_iDevice = value;
			}
		}
        protected ProgramType ProgramType
		{
			get
			{
				return m_programType;
			}
			set
			{
				m_programType = value;
			}
		}
		/// <summary>
		/// Returns false for every program type, right and configuration; visibility is left to
		/// derived classes.
		/// </summary>
		public override bool ShowModul(ProgramType programType, UserRights userRights, DalmeRex.Config config)
		{
			return false;
		}
		/// <summary>
		/// Activates modul. Draws buttons and text to panel.
		/// </summary>
		/// <param name="panel">Form</param>
		/// <param name="database">Database</param>
		/// <returns>0 = OK</returns>
		public override int Activate(System.Windows.Forms.Panel panel, DalmeRex.Database database)
		{
            // The culture captured here is the one WorkerSaveDoWork reapplies on its worker
            // thread.
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            m_cultureInfo = Localize.Language;
            // store database for later use
			m_database = database;

            // create string for header
            Config config = new Config(m_database);
            // Layout stays suspended while the controls are added and is resumed after the first
            // OnResize, so all controls are placed once.
            panel.SuspendLayout();

			string strHeader = GetHeader();

			// store panel information
			m_modulPanel = panel;
			OnModulHeader(strHeader);

            // create group box for device
            m_groupDevice = new Infragistics.Win.Misc.UltraGroupBox();
            m_groupDevice.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            m_groupDevice.Text = Localize.GetText(m_rm, "Tab.MeasurementsDevice.Text");
            // The group stays hidden until all its children exist and have been laid out, and is
            // shown after ResumeLayout.
            m_groupDevice.Hide();
            m_modulPanel.Controls.Add(m_groupDevice);

			// create button for save as location
			m_buttonSaveAsLocation = new TButtonX(m_rm, "SaveAsLocation");
			// Save-as, Read, View and Delete start disabled. OnItemCheck enables Read, Save-as and
			// Delete once any item is checked, and OnDataSelectionChanged enables View when a row
			// with a MeasurementID is selected.
			m_buttonSaveAsLocation.Enabled = false;
			m_buttonSaveAsLocation.Click += new EventHandler(this.OnButtonSaveAsLocationClicked);
			m_groupDevice.Controls.Add(m_buttonSaveAsLocation);
            
            // create button for read
			m_buttonReadSelected = new TButtonX(m_rm, "ReadSelected");
			m_buttonReadSelected.Enabled = false;
			m_buttonReadSelected.Click += new EventHandler(this.OnButtonReadSelectedClicked);
			m_groupDevice.Controls.Add(m_buttonReadSelected);

            // Translated measure type names, passed to the Type column as its value list.
            FieldList names = MeasureTypes.TranslateNames(m_database, m_programType);

            // button for view
			m_buttonView = new TButtonX(m_rm, "ViewMeasurement");
			m_buttonView.Enabled = false;
			m_buttonView.Click += new EventHandler(this.OnView);
            m_groupDevice.Controls.Add(m_buttonView);

			// button for delete
			m_buttonDelete = new TButtonX(m_rm, "Delete");
			m_buttonDelete.Enabled = false;
			m_buttonDelete.Click += new EventHandler(this.OnButtonDeleteClicked);
			m_groupDevice.Controls.Add(m_buttonDelete);

			// button for select all
			m_buttonSelectAll = new TButtonX(m_rm, "SelectAll");
			m_buttonSelectAll.Enabled = true;
			m_buttonSelectAll.Click += new EventHandler(this.OnButtonSelectAllClicked);
			m_groupDevice.Controls.Add(m_buttonSelectAll);

			// button for deselect all
			m_buttonDeselectAll = new TButtonX(m_rm, "DeselectAll");
			m_buttonDeselectAll.Enabled = true;
			m_buttonDeselectAll.Click += new EventHandler(this.OnButtonDeselectAllClicked);
			m_groupDevice.Controls.Add(m_buttonDeselectAll);

			// button for MSD
			m_buttonEnableMSD = new TButtonX(m_rm, "EnableMSD");
			m_buttonEnableMSD.Enabled = false;
			// The MSD button is always created and wired, but it joins the group only when the
			// configuration allows it. OnResize and OnTimer position and enable it either way.
			m_buttonEnableMSD.Click += new EventHandler(OnButtonEnableMSD);

            if (config.IsEnablingMSDAllowed) 
            {
                m_groupDevice.Controls.Add(m_buttonEnableMSD);
            }

            // list for measuring protocols
            m_dataListProts = new TDataList();
            m_dataListProts.Hide();
			m_dataListProts.CheckBoxes  = true;
			m_dataListProts.Location	= new Point(5, 130);
			m_dataListProts.Size		= new Size(m_modulPanel.Width - 16, m_modulPanel.Height - 190);
            // Column preferences are stored per device number, for example under
            // "TDataList.ReadDevice350", and Deactivate writes them back under the same key.
            m_dataListProts.Preferences = config.getValueLong(String.Format("TDataList.ReadDevice{0}", m_iDevice), "");


            // Default widths for other program types: -18 for the visible columns, 0 for CanID,
            // device folder and the save columns, and -18 for SystemIDSaveShown. The two blocks
            // below replace some of these per program type.
            int columnWidthSmall        = -18;
            int columnWidthHiden        = 0;
            int columnWidthDevice       = 0;
            int columnWidthSaveHiden    =0;
            int columnWidthSaveShown    = 0;
            int columnWidthPlantSave    = columnWidthSmall;
            string strFolder            = "SystemIDDevice";
            string strFolderSaveShown   = "FolderSaveShown";

            // Example for ProtocolLine with device 350: the small width becomes -12, the CanID
            // column gets -12 and the device folder column gets 0. Any other device number
            // reverses those two. The save folder columns get -12, the plant width goes to 0, and
            // the SystemID header key changes to "SystemIDDeviceSS".
            if (m_programType == ProgramType.ProtocolLine)
            {
                columnWidthSmall        = -12;
                columnWidthDevice       = m_iDevice == 350 || m_iDevice == 3502010 ? 0 : columnWidthSmall;
                columnWidthHiden        = m_iDevice == 350 || m_iDevice == 3502010 ? columnWidthSmall : 0;
                columnWidthSaveHiden    = columnWidthSmall;
                columnWidthSaveShown    = columnWidthSmall;
                columnWidthPlantSave    = 0;
                strFolder               = "SystemIDDeviceSS";
            }

            // Same as ProtocolLine except that columnWidthSaveShown stays 0, the plant width is
            // -12, and the shown save folder column uses the header key "CustomerIDShownPC".
            if (m_programType == ProgramType.CoolSoft)
            {
                columnWidthSmall        = -12;
                columnWidthDevice       = m_iDevice == 350 || m_iDevice == 3502010 ? 0 : columnWidthSmall;
                columnWidthHiden        = m_iDevice == 350 || m_iDevice == 3502010 ? columnWidthSmall : 0;
                columnWidthSaveHiden    = columnWidthSmall;
                columnWidthSaveShown    = 0;
                columnWidthPlantSave    = -12;
                strFolder               = "SystemIDDeviceSS";
                strFolderSaveShown      = "CustomerIDShownPC";
            }

            // Column order here must match the DataTable columns below and the Column constants,
            // because handlers address cells by position and rows by column name.
            m_dataListProts.AddColumn(m_rm, "Selected",		-10,					"Selected",			    TColumnOrder.Custom);

            m_dataListProts.AddColumn(m_rm, "DeviceID",		0,								"DeviceID",			TColumnOrder.Ascending);
            m_dataListProts.AddColumn(m_rm, "OrderID",		0,								"OrderID",			TColumnOrder.Ascending);
            m_dataListProts.AddColumn(m_rm, "MeasurementID",0,								"MeasurementID",	TColumnOrder.Ascending);
            m_dataListProts.AddColumn(m_rm, "CanID",		columnWidthHiden,               "CanID",			TColumnOrder.Ascending);

            m_dataListProts.AddColumn(m_rm, "FolderDevice",	columnWidthDevice,				"Folder",			TColumnOrder.Custom);
            // Only the header key changes with the program type; the bound data column stays
            // "SystemID".
            m_dataListProts.AddColumn(m_rm, strFolder,		columnWidthSmall,		 "SystemID",			TColumnOrder.Custom);

            m_dataListProts.AddColumn(m_rm, "FolderSave",	0,								"FolderSave",		TColumnOrder.Custom);
            m_dataListProts.AddColumn(m_rm, strFolderSaveShown,columnWidthSaveHiden,			"FolderSaveShown",	TColumnOrder.Custom);

            m_dataListProts.AddColumn(m_rm, "SystemIDSave",  0,						"SystemIDSave",		TColumnOrder.Custom);
            m_dataListProts.AddColumn(m_rm, "SystemIDSaveShown", columnWidthPlantSave,		"SystemIDSaveShown",TColumnOrder.Custom);

            m_dataListProts.AddColumn(m_rm, "PlantSave",	columnWidthSaveShown,				"PlantSave",		TColumnOrder.Custom);
            m_dataListProts.AddColumn(m_rm, "MeasureTime",	columnWidthSmall,				"MeasureTime",		TColumnOrder.Descending);
            m_dataListProts.AddColumn(m_rm, "Type",			columnWidthSmall,				"Type",				TColumnOrder.Custom, names);
            m_dataListProts.AddColumn(m_rm, "StateRead",	columnWidthSmall,                "State",			TColumnOrder.Custom);      

			// create DataSet
			m_dataSet                    = new DataSet("DataSetRead");
			DataTable dataTableProtocols = new DataTable("Read");
			dataTableProtocols.Columns.Add("Selected",		    typeof(string));

			dataTableProtocols.Columns.Add("DeviceID",			typeof(string));
			dataTableProtocols.Columns.Add("OrderID",			typeof(string));
			dataTableProtocols.Columns.Add("MeasurementID",		typeof(string));
			dataTableProtocols.Columns.Add("CanID",				typeof(string));

			dataTableProtocols.Columns.Add("Folder",			typeof(string));
			dataTableProtocols.Columns.Add("SystemID",			typeof(string));

			dataTableProtocols.Columns.Add("FolderSave",		typeof(string));
			dataTableProtocols.Columns.Add("FolderSaveShown",	typeof(string));
			dataTableProtocols.Columns.Add("SystemIDSave",		typeof(string));
			dataTableProtocols.Columns.Add("SystemIDSaveShown",	typeof(string));

			dataTableProtocols.Columns.Add("PlantSave",			typeof(string));
			dataTableProtocols.Columns.Add("MeasureTime",		typeof(string));
			dataTableProtocols.Columns.Add("Type",				typeof(string));
			dataTableProtocols.Columns.Add("State",				typeof(string));

			m_dataSet.Tables.Add(dataTableProtocols);
			m_dataListProts.DataSet		     = m_dataSet;
			// Selection drives the context (customer, system, measurement), the list's view event
			// opens the measurement, and ItemCheck keeps the action buttons in step with the
			// checks.
			m_dataListProts.selectionEvent  += new TDataListSelectionEventHandler(this.OnDataSelectionChanged);
			m_dataListProts.viewEvent	    += new EventHandler(this.OnView);
			m_dataListProts.ItemCheck	    += new ItemCheckEventHandler(this.OnItemCheck);

            m_groupDevice.Controls.Add(m_dataListProts);

            // info box
            m_infoBox = new TInfoBox();
            // The info box takes the same bounds as the list and is shown in its place until a
            // listing succeeds. Its button opens the instrument configuration for this device.
            m_infoBox.Text = Localize.GetText(m_rm, "Infobox.ConnectDevice.Text");
            m_infoBox.ButtonText = Localize.GetText(m_rm, "Button.ConfigureInstrument.Text");
            m_infoBox.Click += new EventHandler(this.OnButtonConfigureInstrumentClicked);
            m_groupDevice.Controls.Add(m_infoBox);

			// combobox for measure type
			m_labelMeasType = new TLabel(Localize.GetText(m_rm, "Label.MeasureType.Text"), ColumnSystemIDSaveShown, 32);
            m_groupDevice.Controls.Add(m_labelMeasType);
            
            m_comboMeasType = new TComboBox();
			m_comboMeasType.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboMeasType.Left          = m_labelMeasType.Right + 5;
			m_comboMeasType.Top           = 30;
			m_comboMeasType.Width         = 150;
            m_groupDevice.Controls.Add(m_comboMeasType);

			// Only InstrumentID.Obbera350_3xx uses the measure type combo. For other devices it
			// stays hidden and empty, and Deactivate and
			// AreThereMeasurementsWithSimiliarStartingTimeToBeCombined check Items.Count before
			// reading a selection.
			if (m_iDevice != (int)InstrumentID.Obbera350_3xx) 
			{
				m_labelMeasType.Hide();
				m_comboMeasType.Hide();
			}
			else
			{
                DalmeRex.Report reports  = new Report(m_database);

				// get all measure types
                FieldList fieldListMeasureTypes = MeasureTypes.TranslateNames(m_database, m_programType);
				// The default comes from the configuration; if none is stored, the text of field
				// "0" is used. The loop keeps the last index whose text matches, and 0 when
				// nothing matches. For example, stored text equal to entry 2 selects index 2.
				string strDefaultMeasType       = config.getValue("ReadDevice.350.DefaultMeasType", fieldListMeasureTypes.GetField("0"));
                int iIndex = 0;

                for (int i = 0; i < fieldListMeasureTypes.Count; i++)
                {
					m_comboMeasType.Items.Add(fieldListMeasureTypes.GetField(i));
                    if( fieldListMeasureTypes.GetField(i) == strDefaultMeasType ) iIndex = i;
				}

				if (m_comboMeasType.Items.Count > iIndex) 
				{
					m_comboMeasType.SelectedIndex = iIndex;
				}
			}
            // The first layout runs before Resize is subscribed, so the controls have positions
            // when the group is shown.
            OnResize(this, null);

            m_modulPanel.Resize += new EventHandler(this.OnResize);

            panel.ResumeLayout();

            m_groupDevice.Show();

            // OpenDevice may return null. OnTimer then tries again on each tick and subscribes the
            // device's events when it gets one.
            m_device = OpenDevice();
            if (m_device != null) 
            {
                m_device.LogMessage += new SydaTia.Log.LogEvent(this.OnLogMessage);
                m_device.Progress   += new ElnoRex.ProgressEventHandler(this.OnProgressProtocoll);
            }

            m_bInTimer = false;
			// USB arrival and removal call the same OnTimer as the timer tick. Its m_bInTimer
			// check stops an event from starting a second connect while one is running.
			m_usbNotifier = new SydaTia.USBNotifier();
			m_usbNotifier.Arrived += new EventHandler(this.OnTimer);
			m_usbNotifier.Removed  += new EventHandler(this.OnTimer);

            m_bInTimer = false;
            m_bMeasurementsRead = false;
            // The first interval is 100 ms, so the first connection attempt follows activation
            // almost at once.
            m_timer = new Timer();
            m_timer.Interval = 100;
            m_timer.Enabled  = true;
            m_timer.Tick    += new EventHandler(this.OnTimer);

            System.Windows.Forms.Cursor.Current = Cursors.Default;
			return (0);
		}
        void OnButtonEnableMSD(object sender, EventArgs e)
        {
            // The button is enabled only by OnTimer after a connect that IsConnectionAllowed
            // accepted and where IsActivatingMSDSupportedByDevice is true. After the device call,
            // message 17045 is shown and the view links to the MSD parameter module.
            m_device.EnableMSD();
            Error.showInfo(m_rm, 17045);
            this.OnLinkModul(ModulIndex.InstrumentObbera350GeneralParameterMSD);
        }
        /// <summary>
        /// Returns the header text for the device type.
        /// </summary>
        /// <returns>Header text</returns>
        protected virtual string GetHeader()
        {
            string strHeader = "unknown device";
            // Under ProtocolLine the 330 series uses a separate header key. Both 350 variants
            // share "ReadDevice350", and any other device shows the literal "unknown device".
            switch (m_iDevice)
            {
                case (int)InstrumentID.Obbera312_3xx:
                    strHeader = Localize.GetText(m_rm, "ReadDevice312");
                    break;
                case (int)InstrumentID.Obbera314_3xx:
                    strHeader = Localize.GetText(m_rm, "ReadDevice314");
                    break;
                case (int)InstrumentID.Obbera330Series:
                    if (m_programType == ProgramType.ProtocolLine)
                    {
                        strHeader = Localize.GetText(m_rm, "ReadDevice335");
                    }
                    else 
                    {
                        strHeader = Localize.GetText(m_rm, "ReadDevice330");
                    }
                    break;
                case (int)InstrumentID.Obbera350_3xx:
                    strHeader = Localize.GetText(m_rm, "ReadDevice350");
                    break;
                case (int)InstrumentID.Obbera350_3502xxx:
                    strHeader = Localize.GetText(m_rm, "ReadDevice350");
                    break;
                case (int)InstrumentID.Obbera560_120:
                    strHeader = Localize.GetText(m_rm, "ReadDevice560");
                    break;
            }
            return strHeader;
        }
        /// <summary>
		/// Free all manual allocated objects and remove all handlers. Free all Windows forms and controls.
		/// </summary>
		/// <returns>true = OK</returns>
		public override bool Deactivate()
		{
            // Waits while a connect, read or delete holds m_bInTimer, showing a modal wait dialog
            // each round. After the 31st dialog it returns false and leaves the module active with
            // everything still subscribed.
            int i = 0;
            while (m_bInTimer)
            {
                Obbera.UI.Forms.WaitUSBDialog wait = new WaitUSBDialog();
                wait.ShowDialog();
                i++;
                if (i > 30) return false;
            }

            // Empties the queue and merge records so that a later activation starts with no
            // leftovers from this one.
            m_ProtocolsToRead.Clear();
            m_arrayCombine.Clear();

            // Removing a newly created delegate works because delegates compare equal by target
            // and method; this detaches the handlers subscribed in Activate.
            m_modulPanel.Resize -= new EventHandler(this.OnResize);
            m_timer.Enabled = false;
			m_usbNotifier.Arrived -= new EventHandler(this.OnTimer);
			m_usbNotifier.Removed -= new EventHandler(this.OnTimer);
            m_timer.Tick          -= new EventHandler(this.OnTimer);

            if (m_device != null)
            {
                // Releases the device connection. m_device is then null, so a later Activate opens
                // a fresh device.
                m_device.Dispose();
            }
            m_device = null;

            Config config             = new Config(m_database);
            // Writes the list preferences under the same per-device key that Activate read.
            config.setValueLong(String.Format("TDataList.ReadDevice{0}", m_iDevice), m_dataListProts.Preferences);

            // store selected measure type for save
			if (m_comboMeasType.Items.Count > 0)
			{
				// Stores the combo selection as the default that Activate restores next time for
				// the 350 device.
				string strSelected = (string) m_comboMeasType.Items[m_comboMeasType.SelectedIndex];
				config.setValue("ReadDevice.350.DefaultMeasType", strSelected);
			}

			// Clearing the panel removes the group from it. Disposing the group then also disposes
			// the controls it still contains, including those without an explicit Dispose call
			// here.
			m_modulPanel.Controls.Clear();
            m_groupDevice.Dispose();
            m_dataListProts.Dispose();
			m_buttonSaveAsLocation.Dispose();
			m_buttonView.Dispose();
			m_buttonDelete.Dispose();
			m_buttonSelectAll.Dispose();
			m_buttonDeselectAll.Dispose();

			m_buttonSaveAsLocation	= null;
			m_buttonView				= null;
			m_buttonDelete			= null;
			m_buttonSelectAll			= null;
			m_buttonDeselectAll			= null;
            m_groupDevice = null;
            
            m_dataSet                   = null;
			m_dataListProts				= null;
			m_usbNotifier				= null;
            m_timer = null;

			return (true);
		}
        #endregion
        #region Events
        #region Dialog
        private void OnResize(object sender, EventArgs e) 
        {
            // The group is inset 5 pixels from the left and 10 from the top and bottom, so its
            // height is the panel height minus 20.
            m_groupDevice.Left      = 5;
            m_groupDevice.Top       = ColumnSystemIDSaveShown;
            m_groupDevice.Width     = m_modulPanel.Width - 16;
            m_groupDevice.Height    = m_modulPanel.Height - m_groupDevice.Top - ColumnSystemIDSaveShown;
            
            // The wide layout puts all seven buttons in one row, 40 pixels above the group's
            // bottom, once the panel is wider than six button widths plus gaps. For example, a
            // 90-pixel button gives 6 × 105 + 20 = 650, so a 700-pixel panel gets one row.
            if (m_modulPanel.Width > 6 * (m_buttonReadSelected.Width + 15) + 20) 
            {

                m_buttonSelectAll.Left      = ColumnSystemIDSaveShown;
                m_buttonSelectAll.Top       = m_groupDevice.Height - 40;
                m_buttonDeselectAll.Left    = m_buttonSelectAll.Right + 15;
                m_buttonDeselectAll.Top     = m_buttonSelectAll.Top;
                m_buttonReadSelected.Left   = m_buttonDeselectAll.Right + 15;
                m_buttonReadSelected.Top    = m_buttonSelectAll.Top;
                m_buttonSaveAsLocation.Left = m_buttonReadSelected.Right + 15;
                m_buttonSaveAsLocation.Top  = m_buttonSelectAll.Top;
                m_buttonView.Left           = m_buttonSaveAsLocation.Right + 15;
                m_buttonView.Top            = m_buttonSelectAll.Top;
                m_buttonDelete.Left         = m_buttonView.Right + 15;
                m_buttonDelete.Top          = m_buttonSelectAll.Top;
                m_buttonEnableMSD.Left      = m_buttonDelete.Right + 15;
                m_buttonEnableMSD.Top       = m_buttonSelectAll.Top;
            }
            else 
            {
                // Narrow layout: View and Delete share the bottom row, and the other four buttons
                // sit one button height plus 15 pixels above them. The MSD button is not moved in
                // this branch.
                m_buttonView.Left           = ColumnSystemIDSaveShown;
                m_buttonView.Top            = m_groupDevice.Height - 40;

                m_buttonDelete.Left         = m_buttonView.Right + 15;
                m_buttonDelete.Top          = m_buttonView.Top;

                m_buttonSelectAll.Left      = ColumnSystemIDSaveShown;
                m_buttonSelectAll.Top       = m_buttonView.Top - m_buttonSelectAll.Height - 15;
                m_buttonDeselectAll.Left    = m_buttonSelectAll.Right + 15;
                m_buttonDeselectAll.Top     = m_buttonSelectAll.Top;
                m_buttonReadSelected.Left   = m_buttonDeselectAll.Right + 15;
                m_buttonReadSelected.Top    = m_buttonSelectAll.Top;
                m_buttonSaveAsLocation.Left = m_buttonReadSelected.Right + 15;
                m_buttonSaveAsLocation.Top  = m_buttonSelectAll.Top;
            }

            m_dataListProts.Left = ColumnSystemIDSaveShown;
            // For both 350 variants the list starts 15 pixels below the measure type combo; for
            // any other device it starts at y = 30.
            if (m_iDevice == (int)InstrumentID.Obbera350_3xx || m_iDevice == (int)InstrumentID.Obbera350_3502xxx) 
            {
                m_dataListProts.Top = m_comboMeasType.Bottom + 15;
            }
            else 
            {
                m_dataListProts.Top = 30;
            }
            m_dataListProts.Width = m_groupDevice.Width - 26;
            // The list ends 15 pixels above the Select all row. For example, with the group 500
            // high, the narrow layout and 25-pixel buttons, Select all sits at 420, so a list at
            // 30 is 375 high.
            m_dataListProts.Height = m_buttonSelectAll.Top - 15 - m_dataListProts.Top;

            // The info box covers exactly the list area, so either one can be shown in place of
            // the other.
            m_infoBox.Bounds = m_dataListProts.Bounds;
        }

        private void OnTimer(object sender, System.EventArgs e)
        {
            // Skips the tick while a connect, listing, read or delete is running. The USB events
            // and timer ticks that arrive meanwhile are dropped, not queued.
            if (m_bInTimer) return;
            if (m_bMeasurementsRead == false) 
            {
                m_bInTimer = true;

                try 
                {
                    // Reopens the device when activation or a previous failure left m_device null.
                    // A null result becomes an exception whose message is shown in the info box by
                    // the catch below.
                    if (m_device == null)
                    {
                        m_device = OpenDevice();
                        if (m_device == null)
                        {
                            throw new Exception(Localize.GetText(m_rm, "Infobox.NoConnection.Text"));
                        }
                        else
                        {
                            m_device.LogMessage += new SydaTia.Log.LogEvent(this.OnLogMessage);
                            m_device.Progress += new ElnoRex.ProgressEventHandler(this.OnProgressProtocoll);
                        }
                    }

                    // If IsConnectionAllowed refuses the device, the info box says the device is
                    // not supported and shows the configure button, the connection is closed, and
                    // the timer retries every 5 s.
                    m_device.Connect();
                    if (!IsConnectionAllowed())
                    {
                        m_infoBox.ShowButton = true;
                        m_infoBox.Text = Localize.GetText(m_rm, "Info.DeviceNotSupported.Text");
                        m_device.Disconnect();
                        m_bInTimer = false;
                        m_timer.Interval = 5000;
                        return;
                    }
                    m_infoBox.ShowButton = false;

                    // The device clock is synchronized before the listing starts.
                    m_device.SynchronizeTime();
                    m_infoBox.Text  = Localize.GetText(m_rm, "Infobox.ReadMeasurements.Text");
                    System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                    // The listing runs on a pool thread and gets the UI language as its argument.
                    // m_bInTimer stays set until ReadInfoThread clears it, so ticks in between
                    // return at once.
                    System.Threading.ThreadPool.QueueUserWorkItem( new System.Threading.WaitCallback(this.ReadInfoThread), Localize.Language );
                    // After the listing completes, m_bMeasurementsRead is true and the next 1 s
                    // tick polls IsAlive in the other branch.
                    m_timer.Interval = 1000;
                    m_buttonEnableMSD.Enabled = IsActivatingMSDSupportedByDevice;
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                    // The info box shows the exception message. Its configure button is shown for
                    // every device number except 338.
                    m_infoBox.ShowButton = !(m_iDevice == 338);
                    m_infoBox.Text       = ex.Message;
                    if (m_device != null)
                    {
                        m_device.Disconnect();
                        // Derived classes can have the device object dropped after a failure,
                        // which makes the next attempt build a new one through OpenDevice.
                        if (SetDeviceToNullAfterExceptionOccured) m_device = null;
                    }
                    m_bInTimer = false;
                    m_timer.Interval = 5000;
                    return;
                }
            }
            else 
            {
                m_bInTimer = true;
                try
                {
				    // Once the protocols are listed, each tick only checks that the device still
				    // answers. Any exception counts as a lost device.
				    m_device.IsAlive();

                }
                catch
                {
                    // Lost device: the listing and list items are emptied, the info box returns
                    // with the disconnected text, and the action buttons are disabled. Resetting
                    // m_bMeasurementsRead makes the next tick, 5 s later, reconnect and list
                    // again.
                    m_device.Disconnect();
                    m_dataSet.Clear();

                    m_infoBox.ShowButton = true;
                    m_infoBox.Text = Localize.GetText(m_rm, "Infobox.Disconnected.Text");
                    m_dataListProts.Items.Clear();
                    m_dataListProts.Hide();
                    m_infoBox.Show();

                    m_bMeasurementsRead  = false;
                    m_buttonReadSelected.Enabled = false;
                    m_buttonSaveAsLocation.Enabled = false;
                    m_buttonDelete.Enabled = false;
                    m_buttonEnableMSD.Enabled = false;

                    m_timer.Interval = 5000;
                }
                m_bInTimer = false;
            }
        }
        /// <summary>
        /// Checked after every successful Connect. The base accepts every device; returning false
        /// keeps the module showing the unsupported message and retrying every 5 s.
        /// </summary>
        public virtual bool IsConnectionAllowed()
        {
            return true;
        }
        #endregion
		private void OnItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ignore if in timer
			if (m_bInTimer) return;

			// if a deleted item is checked, uncheck it
			if (e.NewValue == CheckState.Checked && m_dataListProts.Items[e.Index].SubItems[6].Text == "* " + Localize.GetText(m_rm, "Deleted.Text") + " *")
			{
				m_dataListProts.Items[e.Index].Checked = false;
				e.NewValue                             = CheckState.Unchecked;
				return;
			}

			// set buttons "Read selected" and "Save as" accordingly
			int iCount = m_dataListProts.Items.Count;
			// Returns as soon as any item counts as checked. For example, with only item 2 checked
			// and the user unchecking item 2, no other item is checked, so the loop runs out and
			// Read, Save-as and Delete are disabled.
			for (int i = 0; i < iCount; i++)
			{
				if (i == e.Index)
				{
					if (e.NewValue == CheckState.Checked)
					{
						m_buttonReadSelected.Enabled   = true;
						m_buttonSaveAsLocation.Enabled = true;
						m_buttonDelete.Enabled         = true;
						return;
					}
				}
				else if (m_dataListProts.Items[i].Checked) 
				{
					m_buttonReadSelected.Enabled   = true;
					m_buttonSaveAsLocation.Enabled = true;
					m_buttonDelete.Enabled         = true;
					return;
				}
			}
			m_buttonReadSelected.Enabled   = false;
			m_buttonSaveAsLocation.Enabled = false;
			m_buttonDelete.Enabled         = false;
		}
        protected virtual ElnoRex.Device OpenDevice()
        {
            // Device factory. Only the 312, 314, 350_3xx and 560 ids are handled; any other id
            // returns null unless a derived class overrides this method.
            switch (m_iDevice) 
            {
                case (int)InstrumentID.Obbera312_3xx: 
                {
                    DalmeRex.Config config   = new Config(m_database);
                    int iConnection          = 1;
                    try 
                    {
                        // The connection number comes from the configuration with "64" as default.
                        // Text that does not parse keeps 1, and values below 1 become 1; for
                        // example, a stored "0" gives connection 1.
                        iConnection = Convert.ToInt32(config.getValue("Obbera312.Connection", "64"));
                    }
                    catch 
                    {
                    }
                    if (iConnection < 1) iConnection = 1;
                    return new Obbera312(iConnection);
                }
                case (int)InstrumentID.Obbera314_3xx:
                {
                    DalmeRex.Config config   = new Config(m_database);
				    // The 314 and 350_3xx devices are built with the same class from the same
				    // configuration; only the second argument differs, true for 314 and false for
				    // 350_3xx.
				    return new Obbera350(config.Connection350, true, (Country350)config.Country350, config.LogCommunication);
                }
                case (int)InstrumentID.Obbera350_3xx:
                {
                    DalmeRex.Config config   = new Config(m_database);
				    return new Obbera350(config.Connection350, false, (Country350)config.Country350, config.LogCommunication);
                }
                case (int)InstrumentID.Obbera560_120:
                {
                    DalmeRex.Config config   = new Config(m_database);
                    // There is no catch here. A non-numeric connection setting throws, and OnTimer
                    // shows the message in the info box.
                    return new ElnoRex.Obbera560.Obbera560(Convert.ToInt32(config.getValue("Obbera560.Connection", "0")), config.Baudrate560);
                }
            }
            return null;
        }
        #region supporter
        private void ReadInfoThread(object obj)
        {
            // Runs on a thread-pool thread. The UI language arrives as the argument so localized
            // texts in the rows match the UI.
            SydaTia.Localize.Language = (CultureInfo)obj;
            
            try
            {
            
			    DalmeRex.Config config = new DalmeRex.Config(m_database);

			    // read types defined in Instrument Info
			    string strNextFreeNumber = config.getValueMachine("UserMeasType.NextNumber", "10000");
			    // User measure types are stored under numbered machine keys starting at 10000. For
			    // example, NextNumber "10003" reads keys 10000 to 10002, and each non-empty text
			    // becomes a field whose name is that text and whose value is the number.
			    int iNextFreeNumber      = Convert.ToInt32(strNextFreeNumber);
			    FieldList fieldsUserNames = new FieldList();
                int i;
                for (i = 10000; i < iNextFreeNumber; i++)
                {
				    string strUserMeasType = config.getValueMachine("UserMeasType." + i.ToString(), string.Empty);
				    if (strUserMeasType.Length > 0)
				    {
                        fieldsUserNames.AddField(strUserMeasType, i.ToString());
                    }
                }

			    // read data sets from device and display in list
                m_dataSet.Clear();
                DataTable dataTable                 = m_dataSet.Tables["Read"];

                int iRow = 0;
                foreach (ElnoRex.Protocol protocol in m_device.Protocols)
                {
                    DataRow dataRow                     = dataTable.NewRow();
                    // DeviceID is the protocol's position on the device; delete changes it to -1
                    // or renumbers it. OrderID is the row's position in the DataTable and never
                    // changes, so handlers use it to find the DataRow behind a list item.
                    dataRow["DeviceID"]                 = iRow.ToString();
                    dataRow["OrderID"]                  = iRow.ToString();
                    dataRow["MeasurementID"]            = String.Empty;
                    dataRow["Folder"]                   = protocol.Location.strFolder;
                    dataRow["SystemID"]                 = protocol.Location.strLocation;
                    // "-" marks the save columns as not yet resolved. ReadSelectedThread looks up
                    // SystemIDSave only when it still holds "-", and RunWorkerCompleted fills the
                    // rest after saving.
                    dataRow["FolderSave"]               = "-";
                    dataRow["FolderSaveShown"]          = "-";
                    dataRow["SystemIDSave"]             = "-";
                    dataRow["SystemIDSaveShown"]        = "-";
                    dataRow["PlantSave"]                = "-";
                    dataRow["MeasureTime"]              = protocol.StartTime.ToString("G");
                    dataRow["CanID"]                    = protocol.CanID.ToString();

				    // When the protocol's LoggerPgm matches a user type text, the Type column gets
				    // that user type's number; otherwise it gets the protocol's own type number.
				    if (fieldsUserNames.GetField(protocol.LoggerPgm).Length > 0) 
				    {
					    dataRow["Type"]                 = fieldsUserNames.GetField(protocol.LoggerPgm);
				    }
				    else
				    {
					    dataRow["Type"]                 = protocol.Type.ToString();
				    }

                    dataRow["State"]                    = Localize.GetText( m_rm, "ReadState.Unknown" );
				    dataTable.Rows.Add(dataRow);
                    iRow++;
                }
                // Set before m_bInTimer is cleared, so the next tick already takes the IsAlive
                // branch.
                m_bMeasurementsRead = true;
            }
            catch (Exception e)
            {
				// On failure the device is disconnected and the message goes to the UI thread
				// through the same delegate. m_bMeasurementsRead stays false, so the timer lists
				// again on a later tick.
				m_bInTimer = false;
                m_device.Disconnect();
                // Control.Invoke runs the delegate on the panel's UI thread and waits for it. The
                // null check skips the call once Deactivate has released the list.
                if (m_dataListProts != null) m_modulPanel.Invoke(m_ReadInfo, new object[] { e.Message });
                return;
            }
			m_bInTimer = false;
            if (m_dataListProts != null) m_modulPanel.Invoke(m_ReadInfo, new object[] { string.Empty });
        }
        private void ReadInfoReadyMethod(string strInfoText)
        {
            // Rebinding the DataSet makes the list show the rows filled on the listing thread.
            System.Windows.Forms.Cursor.Current = Cursors.Default;

            m_dataListProts.DataSet = m_dataSet;

		    // show error message or list of protocols
		    if (strInfoText.Length > 0) 
            {
                m_infoBox.Text = strInfoText;
			    m_infoBox.Show();
			    m_dataListProts.Hide();
		    }
		    else 
            {
				m_infoBox.Hide();
			    m_dataListProts.Show();
				SetObbera330_2010Columns();
				m_dataListProts.Focus();
            }
		    // No item is checked after a fresh bind, so the buttons that need checks start
		    // disabled.
		    m_buttonReadSelected.Enabled   = false;
		    m_buttonSaveAsLocation.Enabled = false;
		    m_buttonDelete.Enabled         = false;
        }
        private void StartReadNextProtocol()
        {
            // Dispatches the first queue entry not yet flagged Read and returns.
            // RunWorkerCompleted calls back here, so the queue is processed one protocol at a time
            // until this loop finds nothing left.
            m_iActualProtocol = -1;
            for (int i = 0; i < m_ProtocolsToRead.Count; i++)
            {
                ProtocolToRead protocolToRead = m_ProtocolsToRead[i];
                if (!protocolToRead.Read)
                {
                    protocolToRead.Read = true;
                    m_iActualProtocol   = i;
                    System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                    m_workerSave.RunWorkerAsync(protocolToRead);
                    return;
                }
            }

            // All queued protocols are done: progress is hidden and the cursor reset before the
            // optional merge pass.
            OnProgress(-1, 100, false);
            System.Windows.Forms.Cursor.Current = Cursors.Default;

            // connect measurements
            bool bDatabaseError = false;
            // Merging needs the user's consent from the read click and at least two completed
            // protocols. With the base IsCombiningAllowed, no pair qualifies and nothing is
            // merged.
            if( m_bConnectProtocols && m_arrayCombine.Count > 1)
            {
                DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
                // Each unmerged record joins every later unmerged record whose start time
                // IsCombiningAllowed accepts. Example: A, B and C all combinable with A give one
                // new measurement N; A and B are connected into N, then N and C. All three records
                // then carry N.
                for (int i = 0; i < m_arrayCombine.Count - 1 && !bDatabaseError; i++)
                {
                    ProtocolsCombine combine1 = (ProtocolsCombine)m_arrayCombine[i];
                    if( combine1.Connected == false ) 
                    {
                        bool bNewID = true;
                        string strNewID = String.Empty;
                        for (int j = i + 1; j < m_arrayCombine.Count; j++) 
                        {
                            ProtocolsCombine combine2 = (ProtocolsCombine)m_arrayCombine[j];
                            if( ( combine2.Connected == false ) && 
                                IsCombiningAllowed( combine1.StartTime, combine2.StartTime ) ) 
                            {
                                // create new measurement if needed
                                if( bNewID ) 
                                {
                                    strNewID = measurement.GetNextMeasurementID();
                                    FieldList fieldsRead = new FieldList();

                                    fieldsRead.AddField("MeasurementID", strNewID);
								    fieldsRead.AddField("SystemID", combine1.SystemID);
								    fieldsRead.AddField("MeasureTime", combine1.StartTime.ToString("G"));
								    fieldsRead.AddField("Type", m_iMeasureType.ToString());

								    // A failed insert of the merged measurement shows message
								    // 17027 and stops both the pairing and the ID rewrite below.
								    DatabaseError iResult = measurement.Insert(fieldsRead, string.Empty);
								    if (iResult != DatabaseError.OK)
								    {
                                        m_bInTimer = false;
                                        Error.showError(m_modulPanel, m_rm, 17027);
                                        bDatabaseError = true;
                                        break;
								    }

                                    CombineProtocol combineProtocol1 = new CombineProtocol();
                                    // The first pair connects the two original measurements,
                                    // labelled with their CanIDs in parentheses, into the new ID,
                                    // using the first protocol's start and end times.
                                    combineProtocol1.Connect(m_database, combine1.ID, "(" + combine1.CanID + ")", combine2.ID, "(" + combine2.CanID + ")", strNewID, combine1.StartTime, combine1.EndTime);
                                    UpdateMeasurementType(measurement, combine1, strNewID, combine2);
                                    bNewID = false;
                                }
                                else 
                                {
                                    CombineProtocol combineProtocol = new CombineProtocol();
                                    // Later pairs connect the already merged measurement with the
                                    // next record's measurement.
                                    combineProtocol.Connect(m_database, strNewID, string.Empty, combine2.ID, "(" + combine2.CanID + ")", strNewID, combine1.StartTime, combine1.EndTime);
                                    UpdateMeasurementType(measurement, combine1, strNewID, combine2);
                                }
                                combine1.Connected = true;
                                combine2.Connected = true;
                                combine1.NewID     = strNewID;
                                combine2.NewID     = strNewID;
                            }
                        }
                    }
                }

                // Rows whose measurement was merged are pointed at the new ID, and the original
                // measurement records are deleted.
                DataTable dataTable     = m_dataSet.Tables["Read"];
                for (int i = 0; i < m_arrayCombine.Count && !bDatabaseError; i++) 
                {
                    ProtocolsCombine combine = (ProtocolsCombine)m_arrayCombine[i];
                    if( combine.Connected  ) 
                    {
                        foreach(DataRow dataRow in dataTable.Rows)
                        {
                            string strID = dataRow["MeasurementID"] as string;
                            if( strID == combine.ID ) 
                            {
                                dataRow["MeasurementID"] = combine.NewID;
                            }
                        }
                        measurement.Delete(combine.ID);
                    }
                }
            }
            // Rebinding shows the states and IDs written during the read.
            m_dataListProts.DataSet = m_dataSet;
            SetObbera330_2010Columns();
            // Clears the busy flag set in ReadSelectedThread, so the timer resumes polling.
            m_bInTimer = false;

            System.Windows.Forms.Cursor.Current = Cursors.Default;
            OnProgress(-1, 100, false);

            try 
            {
                // After a read, Read stays disabled, while Save-as and Delete are enabled for the
                // protocols that are still checked.
                m_buttonReadSelected.Enabled = false;
                m_buttonSaveAsLocation.Enabled = true;          
                m_buttonDelete.Enabled = true;                  
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(Format.Exception(ex));
            }
        }

        private static void UpdateMeasurementType(DalmeRex.Measurement measurement, ProtocolsCombine combine1, string strNewID, ProtocolsCombine combine2)
        {
            // A merged measurement takes the common type when both records agree, and type "346"
            // when they differ.
            if( combine1.Type == combine2.Type ) 
            {
                measurement.UpdateType( strNewID, combine1.Type.ToString() );
            }
            else 
            {
                measurement.UpdateType( strNewID, "346" );
            }
        }
        private void WorkerSaveDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. Any exception thrown here, including one from ReadProtocol or
            // the database calls, reaches WorkerSaveRunWorkerCompleted as e.Error.
            SydaTia.Localize.Language = m_cultureInfo;

            ProtocolToRead protocolToRead = (ProtocolToRead) e.Argument;
		    // Reads the full protocol text from the device. The device Progress events raised
		    // meanwhile are forwarded through OnProgressProtocoll.
		    string strProtocol            = m_device.ReadProtocol(protocolToRead.Protocol);
            DataRow dataRow               = protocolToRead.DataRow;

			// first get or create location
			string strLocation  = dataRow["SystemIDSave"] as string;
			HeatingSystem heatingSystem = new HeatingSystem(m_database);
			if (!heatingSystem.IsSystemIDUsed(strLocation))
			{
                OnLogMessage(Log.LogType.Debug, 111, "SystemID " + strLocation + " is not used ");

				// system id not in database
				FieldList fieldsCustomer = this.GetOrCreateCustomer(protocolToRead, dataRow);
				FieldList fieldsSystem   = new FieldList();

				switch (m_programType)
				{
                    case ProgramType.ProtocolLine:
						// ProtocolLine takes a new system ID from the database and keeps the
						// device's location text as the Identifier.
						strLocation = heatingSystem.GetNextSystemID();
						fieldsSystem.AddField("SystemID", strLocation);
						fieldsSystem.AddField("Identifier", dataRow["SystemID"] as string);
						fieldsSystem.AddField("OwnerAddress", "1");
						break;

                    case ProgramType.CoolSoft:
						// CoolSoft uses the device's location text itself as the system ID and
						// also stores the protocol's refrigerant.
						strLocation  = dataRow["SystemID"] as string;
						fieldsSystem.AddField("Identifier", dataRow["SystemID"] as string);
						fieldsSystem.AddField("SystemID", strLocation);
						fieldsSystem.AddField("OwnerAddress", "1");
						fieldsSystem.AddField("Refrigerant", protocolToRead.Protocol.Location.Refrigerant);
						break;

					default:
						fieldsSystem.AddField("SystemID", strLocation);
						// Other program types keep the unknown ID and copy the non-null name and
						// address parts, except for the 330 2010 and 324 device types.
						if (m_device.DeviceType != DeviceType.Obbera330_2010 && m_device.DeviceType != DeviceType.Obbera324)
						{
                            if (protocolToRead.Protocol.Location.strName != null) fieldsSystem.AddField("Identifier", protocolToRead.Protocol.Location.strName);
                            if (protocolToRead.Protocol.Location.strRoad != null) fieldsSystem.AddField("Street",     protocolToRead.Protocol.Location.strRoad);
                            if (protocolToRead.Protocol.Location.strZIP  != null) fieldsSystem.AddField("ZIPCode",    protocolToRead.Protocol.Location.strZIP);
                            if (protocolToRead.Protocol.Location.strCity != null) fieldsSystem.AddField("City",       protocolToRead.Protocol.Location.strCity);
						}
						break;
				}

                LocationDescr loc = protocolToRead.Protocol.Location;
                // Derived classes supply the measuring-site defaults; the base writes fixed values
                // with SetField after the program-specific fields.
                this.GetLocationDataIntoFieldList( ref fieldsSystem, loc);

				fieldsSystem.SetField("CustomerID", fieldsCustomer.GetField("CustomerID"));
                if (m_programType == ProgramType.ProtocolLine)
                {
                    // ProtocolLine reuses the system whose Identifier matches the device's
                    // location text; otherwise it inserts the new system and uses its ID.
                    if (heatingSystem.IsSystemIdentifierUsed(fieldsSystem.GetField("Identifier")))
                    {
                        OnLogMessage(Log.LogType.Debug, 111, "Using Identifier " + fieldsSystem.GetField("Identifier"));
                        strLocation = heatingSystem.GetSystemIDFromFolder(fieldsSystem.GetField("Identifier"));
                    }
                    else
                    {
                        OnLogMessage(Log.LogType.Debug, 111, "Insert System ID " + fieldsSystem.GetField("SystemID"));
					    heatingSystem.Insert(fieldsSystem);
					    strLocation = fieldsSystem.GetField("SystemID");
                    }
                }
                else if (heatingSystem.IsSystemIDFolderIDUsed(fieldsCustomer.GetField("CustomerIDShown"), fieldsSystem.GetField("SystemID")))
                {
                    OnLogMessage(Log.LogType.Debug, 111, "Using System ID " + fieldsSystem.GetField("SystemID"));
					strLocation = heatingSystem.GetSystemID(fieldsCustomer.GetField("CustomerIDShown"), fieldsSystem.GetField("SystemID"));
                }
				else
				{
                    OnLogMessage(Log.LogType.Debug, 111, "Insert System ID " + fieldsSystem.GetField("SystemID"));
					heatingSystem.Insert(fieldsSystem);
					strLocation = fieldsSystem.GetField("SystemID");
				}
			}
			else if (m_programType == ProgramType.CoolSoft)
			{
				// Refrigerant type is only used in Coolsoft
				// If refrigerant type of protocol is different than the one set for location, the change is saved to database
				// and user is informed
				// Refrigerant type is part of protocol data
				FieldList fieldsSystem = heatingSystem.GetSystemDetails(strLocation, false);
				string strRefrigLoc    = fieldsSystem.GetField("Refrigerant");

				// map chemical names in protocol to refrigerant numbers
				strProtocol = strProtocol.Replace("<Refrigerant>NH3</Refrigerant>", "<Refrigerant>R717</Refrigerant>");
				strProtocol = strProtocol.Replace("<Refrigerant>CO2</Refrigerant>", "<Refrigerant>R744</Refrigerant>");
				strProtocol = strProtocol.Replace("<Refrigerant>H2O</Refrigerant>", "<Refrigerant>R718</Refrigerant>");

				// read refrigerant from measured data, only numeric type can be processed
				int iStart = strProtocol.IndexOf("<Refrigerant>");
				int iStop  = strProtocol.IndexOf("</Refrigerant>");
				string strRefrigProt = string.Empty;
				if (iStart > 0 && iStop > iStart)
				{
					strRefrigProt = strProtocol.Substring(iStart + 13, iStop - iStart - 13);
				}
				// A differing refrigerant is only recorded on the queue entry. RunWorkerCompleted
				// asks the user on the UI thread whether to update the location.
				if (strRefrigLoc != strRefrigProt && strRefrigProt != "H2O")
				{
					// remember refrigerant, user is asked later
                    protocolToRead.RefrigerantSystemID = strLocation;
                    protocolToRead.RefrigerantProt     = strRefrigProt;
                    protocolToRead.RefrigerantLoc      = strRefrigLoc;
				}
			}
			// and the measurement
			DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
			FieldList fieldsMeasure             = new FieldList();
			// Each saved protocol gets a new measurement ID, linked to the resolved location and
			// the protocol's start and end times.
			string strMeasurementID          = measurement.GetNextMeasurementID();
			fieldsMeasure.AddField("MeasurementID", strMeasurementID);
			fieldsMeasure.AddField("SystemID", strLocation);
			fieldsMeasure.AddField("MeasureTime", protocolToRead.Protocol.StartTime.ToString("G"));
			fieldsMeasure.AddField("EndTime", protocolToRead.Protocol.EndTime.ToString("G"));

            // Type precedence: a user type matching LoggerPgm comes first; then the protocol's own
            // type when no combo type was resolved; otherwise the type chosen in the combo.
            if (protocolToRead.FieldsUser.GetField(protocolToRead.Protocol.LoggerPgm).Length > 0)
            {
                fieldsMeasure.AddField("Type", protocolToRead.FieldsUser.GetField(protocolToRead.Protocol.LoggerPgm));
            }
            else if (m_iMeasureType < 0)
            {
                fieldsMeasure.AddField("Type", protocolToRead.Protocol.Type.ToString());
            }
            else
            {
                fieldsMeasure.AddField("Type", m_iMeasureType.ToString());
            }
			// The protocol text is stored with the measurement. The result decides the State text
			// and whether the row gets a MeasurementID.
			DatabaseError iResult = measurement.Insert(fieldsMeasure, strProtocol);

			// handle errors
			switch (iResult)
			{
				// no error
				case DatabaseError.OK:
                    // OK and Duplicate both record the attempted measurement ID in the row, so
                    // RunWorkerCompleted can look up its details.
                    dataRow["State"] = Localize.GetText(m_rm, "ReadState.OK");
                    dataRow["MeasurementID"] = fieldsMeasure.GetField("MeasurementID");
					break;

				// disk full
				case DatabaseError.DiskFull:
                    // A full disk shows message 17013 in addition to the database error state.
                    Error.showInfo(m_modulPanel, m_rm, 17013);
					dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
					break;

				// duplicate
				case DatabaseError.Duplicate:
                    dataRow["State"] = Localize.GetText(m_rm, "ReadState.Duplicate");
                    dataRow["MeasurementID"] = fieldsMeasure.GetField("MeasurementID");
					break;

				// every other error
				default:
                    dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
					break;
			}
            // The State text is returned to RunWorkerCompleted, which writes it into the list's
            // state cell.
            e.Result           = dataRow["State"] as string;

            // Protocols of type 5006 that were inserted without error also create a refrigerant
            // stock entry.
            if (protocolToRead.Protocol.Type == 5006 && iResult == DatabaseError.OK) 
            {
                CreateRefrigerantTransaction(protocolToRead, strProtocol, strLocation, heatingSystem);
            }
        }
        protected virtual void GetLocationDataIntoFieldList(ref FieldList fieldsSystem, LocationDescr loc) 
        {
            // Defaults written with SetField, so they replace any value already set; derived
            // classes override this to take values from the location description.
            fieldsSystem.SetField("CrossSectionType", "0");
            fieldsSystem.SetField("CrossDimA",        "0");
            fieldsSystem.SetField("CrossDimB",        "0");
            fieldsSystem.SetField("PitotFactor",      "1");
            fieldsSystem.SetField("OffsetFactor",     "1");
            fieldsSystem.SetField("TempAmbAir",       "20");
            fieldsSystem.SetField("HumAmbAir",        "80");
            fieldsSystem.SetField("DewpAmbAir",       "20");
            fieldsSystem.SetField("AbsPressure",      (920.0f).ToString());
        }
        private void CreateRefrigerantTransaction(ProtocolToRead protocolToRead, string strProtocol, string strLocation, HeatingSystem heatingSystem) 
        {
            // The system's address and the customer's last name make up the recipient text, joined
            // with the UI culture's list separator. With "," this gives "Owner, Street 1, 12345
            // Town", or "Owner, Street 1, Town 12345" when the ZIP code follows the city.
            FieldList fieldsSystem       = heatingSystem.GetSystemDetails(strLocation, false);
            string strPlantName          = fieldsSystem.GetField("Identifier");
            string strAddress            = fieldsSystem.GetField("Street");
            string strTown               = fieldsSystem.GetField("City");
            string strZip                = fieldsSystem.GetField("ZIPCode");
			DalmeRex.Customer customer   = new DalmeRex.Customer(m_database);
            FieldList fieldsCustomer     = customer.GetCustomerDetails(fieldsSystem.GetField("CustomerID"), false);
            string strSeperator          = CultureInfo.CurrentUICulture.TextInfo.ListSeparator;
            string strOwner              = fieldsCustomer.GetField("LastName");

			if (strAddress.Length > 0) strOwner = strOwner + strSeperator + " " + strAddress;
			if (SydaTia.Address.IsZIPBeforeCity())
			{
				if (strZip.Length  > 0) strOwner = strOwner + strSeperator + " " + strZip;
				if (strTown.Length > 0) strOwner = strOwner + " " + strTown;
			}
			else
			{
				if (strTown.Length > 0) strOwner = strOwner + strSeperator + " " + strTown;
				if (strZip.Length  > 0) strOwner = strOwner + " " + strZip;
			}

			// get mass value charged by this record
			int iStart       = strProtocol.IndexOf("<Ch1>");
			int iStop        = strProtocol.IndexOf("</Ch1>");
			float fAmount    = 0.0f;
			if (iStart > 0 && iStop > iStart)
			{
				string strAmount = strProtocol.Substring(iStart + 5, iStop - iStart - 5);
				fAmount = Single.Parse(strAmount, NumberFormatInfo.InvariantInfo);
			}

			// get mass value unit (for HTS, tiger unit may differ from protocol)
			iStart              = strProtocol.IndexOf("<Unit>");
			iStop               = strProtocol.IndexOf("</Unit>");
			string strUnitTiger = string.Empty;
			if (iStart > 0 && iStop > iStart)
			{
				strUnitTiger = strProtocol.Substring(iStart + 6, iStop - iStart - 6);
			}
			DalmeRex.Config config         = new Config(m_database);
			string strUnitTigerConf        = config.PreferedRefrigerant;
			
			// The amount is converted only for these four unit and setting pairs: "lb" with "0",
			// "kg" with "1", "oz" with "2" and "g" with "3". Any other pair keeps the value as
			// read.
			if (strUnitTiger == "lb" && strUnitTigerConf == "0")
			{
				fAmount = UnitConv.UserToISO(fAmount, Units.Kg);
			}

			if (strUnitTiger == "kg" && strUnitTigerConf == "1")
			{
				fAmount = UnitConv.ISOToUser(fAmount, Units.Kg);
			}

			if (strUnitTiger == "oz" && strUnitTigerConf == "2")
			{
				fAmount = UnitConv.ISOToUser(fAmount, Units.Oz);
			}

			if (strUnitTiger == "g" && strUnitTigerConf == "3")
			{
				fAmount = UnitConv.ISOToUser(fAmount, Units.G);
			}

			// get refrigerant ID
			iStart = strProtocol.IndexOf("<Refrigerant>");
			iStop  = strProtocol.IndexOf("</Refrigerant>");
			string strRefrigerant = string.Empty;
			if (iStart > 0 && iStop > iStart)
			{
				strRefrigerant = strProtocol.Substring(iStart + 13, iStop - iStart - 13);
			}

			// create transaction
			DalmeRex.RefrigerantStock refrigStock = new RefrigerantStock(m_database);
			FieldList fieldsTransaction           = new FieldList();
			// Each entry gets a new entry ID and type "3"; the device name and serial number form
			// its short name, and the booking date is the time of reading.
			fieldsTransaction.AddField("EntryID", refrigStock.GetNextEntryID());
			fieldsTransaction.AddField("SystemID", strLocation);
			fieldsTransaction.AddField("ExecutionDate", protocolToRead.Protocol.StartTime.ToString("G"));
			fieldsTransaction.AddField("Refrigerant", strRefrigerant);
			fieldsTransaction.AddField("Amount", fAmount.ToString());
			fieldsTransaction.AddField("Recipient", strOwner);
			fieldsTransaction.AddField("ShortName", m_device.Name + " " + m_device.SerialNumber);
			fieldsTransaction.AddField("BookingDate", DateTime.Now.ToString("G"));
			fieldsTransaction.AddField("Type", "3");
			refrigStock.Insert(fieldsTransaction);
            
        }
        private FieldList GetOrCreateCustomer(ProtocolToRead protocolToRead, DataRow dataRow)
        {
            string dataRowFolder = dataRow["Folder"] as string;
            // An empty device folder becomes "NONAME", so a customer ID is always present.
            if (dataRowFolder.Length == 0) 
            {
                dataRowFolder = "NONAME";
            }

            FieldList fieldsCustomer = new FieldList();
            DalmeRex.Customer customer              = new DalmeRex.Customer(m_database);

            switch (m_programType)
            {
                case ProgramType.ProtocolLine:
                    // Under ProtocolLine, the 350_3xx device files everything under the "NONAME"
                    // customer. Other devices make a customer from the device folder and the
                    // location's name and address.
                    if (m_iDevice == (int)InstrumentID.Obbera350_3xx) 
                    {
                        fieldsCustomer.AddField("CustomerID",       "NONAME");
                        fieldsCustomer.AddField("CustomerIDShown",  "NONAME");
                        fieldsCustomer.AddField("LastName",         "NONAME");
                    }
                    else 
                    {
                        fieldsCustomer.AddField("CustomerID",       dataRowFolder);
                        fieldsCustomer.AddField("CustomerIDShown",  dataRowFolder);
                        fieldsCustomer.AddField("LastName",         dataRowFolder);
                        fieldsCustomer.AddField("AddName",          protocolToRead.Protocol.Location.strName);
                        fieldsCustomer.AddField("Street",           protocolToRead.Protocol.Location.strRoad);
                        fieldsCustomer.AddField("ZIPCode",          protocolToRead.Protocol.Location.strZIP);
                        fieldsCustomer.AddField("City",             protocolToRead.Protocol.Location.strCity);
                    }
                    break;

                case ProgramType.CoolSoft:
                    fieldsCustomer.AddField("CustomerID",       dataRowFolder);
                    fieldsCustomer.AddField("CustomerIDShown",  dataRowFolder);
                    fieldsCustomer.AddField("LastName",         dataRowFolder);
                    fieldsCustomer.AddField("AddName",          protocolToRead.Protocol.Location.strName);
                    fieldsCustomer.AddField("Street",           protocolToRead.Protocol.Location.strRoad);
                    fieldsCustomer.AddField("ZIPCode",          protocolToRead.Protocol.Location.strZIP);
                    fieldsCustomer.AddField("City",             protocolToRead.Protocol.Location.strCity);
                    break;

                default:
                    // Other program types build the customer from the folder only for the 330
                    // 2010, 324 and 330 device types; the rest use customer "0" named "NONAME".
                    if (m_device.DeviceType == DeviceType.Obbera330_2010 || m_device.DeviceType == DeviceType.Obbera324 || m_device.DeviceType == DeviceType.Obbera330) 
                    {
                        fieldsCustomer.AddField("CustomerID",       dataRowFolder);
                        fieldsCustomer.AddField("CustomerIDShown",  dataRowFolder);
                        fieldsCustomer.AddField("LastName",         dataRowFolder);
                        fieldsCustomer.AddField("AddName",          protocolToRead.Protocol.Location.strName);
                        fieldsCustomer.AddField("Street",           protocolToRead.Protocol.Location.strRoad);
                        fieldsCustomer.AddField("ZIPCode",          protocolToRead.Protocol.Location.strZIP);
                        fieldsCustomer.AddField("City",             protocolToRead.Protocol.Location.strCity);
                    }
                    else 
                    {
                        fieldsCustomer.AddField("CustomerID",       "0");
                        fieldsCustomer.AddField("CustomerIDShown",  "0");
                        fieldsCustomer.AddField("LastName",         "NONAME");
                    }
                    break;
            }

            // An existing shown ID is reused by replacing CustomerID with its database ID;
            // otherwise the fields are inserted as a new customer. The caller reads CustomerID and
            // CustomerIDShown from the returned fields.
            if (customer.IsCustomerIDUsed((string)fieldsCustomer.GetField("CustomerIDShown"))) 
            {
                fieldsCustomer.SetField("CustomerID", customer.GetCustomerIDFromShowID((string) fieldsCustomer.GetField("CustomerIDShown")));
            }
            else 
            {
                OnLogMessage(Log.LogType.Debug, 111, "Insert new customer " + fieldsCustomer.GetField("CustomerIDShown"));
                customer.Insert(m_programType, fieldsCustomer);
            }
            return fieldsCustomer;
        }

        private void WorkerSaveProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Shows the total progress across the queue. For example, with 3 protocols and the
            // second (index 1) at 40 %, this reports 140 of 300.
            OnProgress(e.ProgressPercentage + 100 * m_iActualProtocol, 100 * m_ProtocolsToRead.Count, true);
        }
        private void OnProgressProtocoll(object sender, ElnoRex.ProgressEventArgs e)
        {
            // Device progress is forwarded only while the worker runs; ReportProgress raises
            // ProgressChanged on the UI thread.
            if (m_workerSave.IsBusy)
            { 
                m_workerSave.ReportProgress(e.Percent);
            }
        }

        private void WorkerSaveRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed protocol shows message 17014. If the device no longer answers, the failed
            // and remaining entries are flagged Read, so the chain goes straight to its end;
            // otherwise the next protocol is tried.
            if (e.Error != null)
            {
                Error.showErrorText(m_modulPanel, m_rm, 17014, e.Error.Message);
                if (IsConnectionLost())
                {
                    for (int i = m_iActualProtocol; i < m_ProtocolsToRead.Count; i++)
                    {
                        m_ProtocolsToRead[i].Read = true;
                    }
                }
                this.StartReadNextProtocol();
                return;
            }

            // m_iActualProtocol still holds the index dispatched for this run, because
            // StartReadNextProtocol changes it only when it is called next.
            ProtocolToRead protocolToRead = m_ProtocolsToRead[m_iActualProtocol];
            // Asks about a differing refrigerant recorded by WorkerSaveDoWork, except for protocol
            // types 5007 and 5008, and updates the location only when the user agrees.
            if (protocolToRead.RefrigerantLoc.Length > 0 && protocolToRead.Protocol.Type != 5007 && protocolToRead.Protocol.Type != 5008)
            {
				// refrigerant from protocol differs, ask user to change location
				if (Obbera.UI.Errors.Error.showQuestionText(this.m_modulPanel, m_rm, 17033, protocolToRead.RefrigerantProt))
				{
					// save refrigerant to database
					HeatingSystem heatingSystem = new HeatingSystem(m_database);
					FieldList fieldsSystem       = new FieldList();
					fieldsSystem.AddField("SystemID", protocolToRead.RefrigerantSystemID);
					fieldsSystem.AddField("Refrigerant", protocolToRead.RefrigerantProt);
					heatingSystem.Update(fieldsSystem);
				}
            }
            m_dataListProts.Items[protocolToRead.Item].SubItems[ColumnStateRead].Text = e.Result as string;
            DataRow dataRow = protocolToRead.DataRow;
            try
            {
                string strMeasureID = dataRow["MeasurementID"] as string;
                // For a row with a measurement ID, the saved customer, system and plant are read
                // back into both the list cells and the DataRow. Lookup failures are swallowed and
                // leave those cells unchanged.
                if (strMeasureID != "-")
                {
                    DalmeRex.Measurement measurement     = new DalmeRex.Measurement(m_database);
                    FieldList measurementData   = measurement.GetDetailsData(strMeasureID);
                    m_dataListProts.Items[protocolToRead.Item].SubItems[7].Text = measurementData.GetField("CustomerID");
                    m_dataListProts.Items[protocolToRead.Item].SubItems[8].Text = measurementData.GetField("CustomerIDShown");
                    m_dataListProts.Items[protocolToRead.Item].SubItems[11].Text= measurementData.GetField("Identifier");
                    dataRow["FolderSave"]               = measurementData.GetField("CustomerID");
                    dataRow["FolderSaveShown"]          = measurementData.GetField("CustomerIDShown");
                    dataRow["PlantSave"]                = measurementData.GetField("Identifier");
                    dataRow["SystemIDSave"]             = measurementData.GetField("SystemID");
                    dataRow["SystemIDSaveShown"]        = measurementData.GetField("SystemIDShown");
                }
            }
            catch 
            {
            }

            // Records each completed protocol for the merge pass, using the MeasurementID
            // currently in the row.
            ProtocolsCombine protocolsCombine = new ProtocolsCombine();
            protocolsCombine.StartTime      = protocolToRead.Protocol.StartTime;
            protocolsCombine.EndTime        = protocolToRead.Protocol.EndTime;
            protocolsCombine.CanID          = dataRow["CanID"] as string;
            protocolsCombine.ID             = dataRow["MeasurementID"] as string;
            protocolsCombine.SystemID       = dataRow["SystemIDSave"] as string;
            protocolsCombine.Connected      = false;
            protocolsCombine.Type           = protocolToRead.Protocol.Type;
            m_arrayCombine.Add(protocolsCombine);

            this.StartReadNextProtocol();
        }
        private bool IsConnectionLost()
        {
            // Only a DeviceException from IsAlive counts as a lost connection; any other exception
            // propagates to the caller.
            bool bIsConnectionLost = true;
            try
            {
                m_device.IsAlive();
                bIsConnectionLost = false;
            }
            catch (ElnoRex.DeviceException)
            {
            }
            return bIsConnectionLost;
        }

        private void ReadSelectedThread(object obj)
        {
            // refresh screen, so prev. read data will be redrawn
            m_modulPanel.Refresh();

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            m_ProtocolsToRead.Clear();

            try 
            { 

		        // m_bInTimer stays set through the whole worker chain and is cleared when
		        // StartReadNextProtocol finds nothing left, or in the catch below.
		        m_bInTimer                 = true;
                m_arrayCombine.Clear();

                DalmeRex.Config config = new DalmeRex.Config(m_database);

			    // read types defined in Instrument Info
			    string strNextFreeNumber = config.getValueMachine("UserMeasType.NextNumber", "10000");
			    int iNextFreeNumber      = Convert.ToInt32(strNextFreeNumber);
			    FieldList fieldsUserNames = new FieldList();
                int i;
                for (i = 10000; i < iNextFreeNumber; i++)
                {
				    string strUserMeasType = config.getValueMachine("UserMeasType." + i.ToString(), string.Empty);
				    if (strUserMeasType.Length > 0)
				    {
                        fieldsUserNames.AddField(strUserMeasType, i.ToString());
                    }
                }

                // get protocol to operate on from global acquired list
		        DataTable dataTable        = m_dataSet.Tables["Read"];
		        ElnoRex.Protocols lstProts = m_device.Protocols;

		        // walk through all items to find out which one to read
		        int iCount = m_dataListProts.Items.Count;
                int iCheckedCount = m_dataListProts.CheckedItems.Count;
			    DataRow dataRow;

                DalmeRex.Measurement measurement  = new DalmeRex.Measurement(m_database);
				DalmeRex.HeatingSystem heatingSystem      = new HeatingSystem(m_database);
                for (i = 0; i < iCount; i++)
                {
                    if (m_dataListProts.Items[i].Checked)
                    {
                        // index to ProtocolList
						int iIndex = Convert.ToInt32(m_dataListProts.Items[i].SubItems[ColumnDeviceID].Text);
						if (iIndex >= 0)
						{
							// index to dataRow
							int iDataIndex      = Convert.ToInt32(m_dataListProts.Items[i].SubItems[ColumnOrderID].Text);
							dataRow = dataTable.Rows[iDataIndex];

						    // set systemID in case of unknown folder (sometimes happens)
						    string strSystemID = dataRow["SystemIDSave"] as string;
						    // A still unresolved location is looked up from the device's folder
						    // and location text, using the lookup that the program type and device
						    // select.
						    if (strSystemID  == "-")
						    {
							    switch (m_programType)
							    {
								    case ProgramType.ProtocolLine:
								    {
									    if (m_iDevice == 350) 
                                        {
                                            dataRow["SystemIDSave"] = heatingSystem.GetSystemIDFromFolder(dataRow["SystemID"] as string);
									    }
									    else 
                                        {
                                            dataRow["SystemIDSave"] = heatingSystem.GetSystemIDFolderLocation(dataRow["Folder"] as string, dataRow["SystemID"] as string);
									    }
									    Console.WriteLine(Format.DataRow(dataRow));
									    break;
                                    }

                                    case ProgramType.CoolSoft:
                                        dataRow["SystemIDSave"] = heatingSystem.GetSystemID(dataRow["Folder"] as string, dataRow["SystemID"] as string);
                                        break;

                                        default:
									    if (m_device.DeviceType == DeviceType.Obbera330_2010 || m_device.DeviceType == DeviceType.Obbera324 || m_device.DeviceType == DeviceType.Obbera330) 
                                        {
											dataRow["SystemIDSave"] = heatingSystem.GetSystemID(dataRow["Folder"] as string, dataRow["SystemID"] as string);
											Console.WriteLine(Format.DataRow(dataRow));
									    }
									    else 
                                        {
                                            dataRow["SystemIDSave"] = heatingSystem.GetSystemIDSingle(dataRow["SystemID"] as string);
									    }
									    break;
							    }
						    }

                            
                            // Writes the resolved ID and its shown form into list cells 9 and 10
                            // (SystemIDSave and SystemIDSaveShown), so the user sees the target
                            // before saving completes.
                            dataRow["SystemIDSaveShown"]       = heatingSystem.GetSystemIDShown(dataRow["SystemIDSave"] as string);
						    m_dataListProts.Items[i].SubItems[9].Text = dataRow["SystemIDSave"]      as string;
						    m_dataListProts.Items[i].SubItems[10].Text= dataRow["SystemIDSaveShown"] as string;

						    // protocol found, read all data as strings
                            ProtocolToRead protocolToRead = new ProtocolToRead();

                            protocolToRead.DataRow    = dataRow;
                            // The protocol object comes from the device list captured once above,
                            // indexed by DeviceID.
                            protocolToRead.Protocol   = lstProts[iIndex];
                            protocolToRead.FieldsUser = fieldsUserNames;
                            protocolToRead.Read       = false;
                            protocolToRead.Item       = i;

                            // The refrigerant fields start empty; WorkerSaveDoWork fills them only
                            // on a mismatch, and RunWorkerCompleted tests RefrigerantLoc.Length.
                            protocolToRead.RefrigerantSystemID = string.Empty;
                            protocolToRead.RefrigerantLoc      = string.Empty;
                            protocolToRead.RefrigerantProt     = string.Empty;

                            m_ProtocolsToRead.Add(protocolToRead);
						}
                    }
                }

                // Starts the worker chain and returns; the protocols are saved asynchronously, one
                // after another.
                this.StartReadNextProtocol();
            }
            catch (Exception e)
            {
                // Setup failure: the busy flag, cursor and progress are reset, the exception is
                // logged through the device, and message 17014 is shown.
                m_bInTimer = false;
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                OnProgress(-1, 100, false);
				m_device.OnLogMessage(SydaTia.Log.LogType.Error, 17014, Format.Exception(e));
                Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 17014);
            }
        }

        private void OnButtonReadSelectedClicked(object sender, EventArgs e)
		{
			// ask user if this is on purpose, only if new subdirs or obbera 330 2010 devices are found
			if (sender != null) 
			{
				Cursor.Current = Cursors.WaitCursor;
				if (this.AreNewLocationsFound()) 
                {
                    int iTextID = 17015;
                    // Message 17042 is asked instead of 17015 for the 350_3xx device; declining
                    // cancels the read.
                    if( m_iDevice == (int) InstrumentID.Obbera350_3xx ) 
                    {
                        iTextID = 17042;
                    }
					if( !Obbera.UI.Errors.Error.showQuestion(m_rm, iTextID) ) 
					{
						return;
					}
				}
			}
			Cursor.Current = Cursors.WaitCursor;

			// if there are more measurements than 1, check time difference
			m_bConnectProtocols  = this.AreThereMeasurementsWithSimiliarStartingTimeToBeCombined();
			
			// The action buttons stay disabled during the read. StartReadNextProtocol re-enables
			// Save-as and Delete at the end, and View comes back with the next selection.
			m_buttonReadSelected.Enabled   = false;
			m_buttonSaveAsLocation.Enabled = false;
			m_buttonView.Enabled           = false;
			m_buttonDelete.Enabled         = false;
            ReadSelectedThread(null);
		}
		/// <summary>
		/// Searches for Protocols with a similar starting time
		/// </summary>
		/// <returns>true, if they should be conencted, otherwise false</returns>
		private bool AreThereMeasurementsWithSimiliarStartingTimeToBeCombined() 
        {
			m_bConnectProtocols  = false;
            bool bConnectProt  = false;
            // Compares every pair of checked start times and asks message 17026 once, at the first
            // pair IsCombiningAllowed accepts; the answer is returned. With fewer than two parsed
            // times nothing is asked.
            List<DateTime> props = GetProtocolStartingTimes();
            if( props.Count > 1 ) 
            {
                // check for time diff and all other prerequisites
                bool bFound = false;
                for( int i = 0; i < props.Count - 1 && !bFound; i++ ) 
                {
                    DateTime time1 = props[i];
                    for( int j = i + 1; j < props.Count; j++ ) 
                    {
                        DateTime time2 = props[j];
                        if( IsCombiningAllowed( time1, time2 ) ) 
                        {
                            bConnectProt        = Error.showQuestion( m_rm, 17026 );
                            bFound = true;
                            break;
                        }
                    }
                }
            }
            // Finds the type number whose translated name equals the combo text, keeping the last
            // match. A name that does not parse as a number is swallowed, leaving -1 or an earlier
            // match.
            m_iMeasureType = -1;
			if (m_comboMeasType.Items.Count > 0)
			{
                FieldList fieldsNames = MeasureTypes.TranslateNames(m_database, m_programType);
				try 
				{
					// search for user defined numbers for combined protocols
					for( int i = 0; i < fieldsNames.Count; i++)
					{
						if( fieldsNames.GetField(i) == (string) m_comboMeasType.Items[m_comboMeasType.SelectedIndex]) 
						{
							string strMeasure = fieldsNames.GetFieldName(i);
							m_iMeasureType = Convert.ToInt32(strMeasure);
						}
					}
				}
				catch 
				{
				}
			}

            return bConnectProt;
        }
		private List<DateTime> GetProtocolStartingTimes()
		{
			int iCount            = m_dataListProts.Items.Count;
            List<DateTime> props  = new List<DateTime>(0);
			for (int i = 0; i < iCount; i++)
			{
				if (m_dataListProts.Items[i].Checked)
				{
					try 
					{
						// Parses the displayed MeasureTime text with the current culture; rows
						// that do not parse are left out and do not count toward merging.
						props.Add(DateTime.Parse(m_dataListProts.Items[i].SubItems[ColumnMeasureTime].Text));
					}
					catch 
					{
					}
				}
			}
            return props;
		}
		private bool AreNewLocationsFound() 
		{
			// list e.g.: [ 02, folder 1, 4356 ], [ 02, folder 1, 4444 ], [ 00, folder 2, 4720 ], [ 00, folder 2, 4750 ]. Situation: > 309-Server: [ 02, folder 1, 4356 ], 309Client: [ 02, folder 1, 4356 ], [ 02, folder 1, 4444 ]
			Dictionary<string, List<string>> map = new Dictionary<string,List<string>>();
			int iCount = m_dataListProts.Items.Count;
			for (int i = 0; i < iCount; i++)
			{
				if (m_dataListProts.Items[i].Checked)
				{
					string strKey  = m_dataListProts.Items[i].SubItems[ColumnFolder].Text;
					string strItem = m_dataListProts.Items[i].SubItems[ColumnSystemID].Text;
					if (!map.ContainsKey(strKey)) 
                    {
						map.Add(strKey, new List<string>());
                    }
					if (!map[strKey].Contains(strItem)) 
                    {
						map[strKey].Add(strItem);
					}
				}
			}
			
			bool bFound  = false;
			DalmeRex.HeatingSystem heatingSystem = new HeatingSystem(m_database);

			// Any checked folder and location pair not yet known in the database makes the result
			// true. The lookup depends on the program type and the device, matching the rules used
			// when saving.
			foreach (string strFolder in map.Keys) 
			{
				foreach (string strLocation in map[strFolder])
				{
					switch (m_programType) 
                    {
						case ProgramType.ProtocolLine:
							if (m_iDevice == (int)InstrumentID.Obbera350_3xx || m_iDevice == (int)InstrumentID.Obbera350_3502xxx) 
							{
								if (!heatingSystem.IsSystemIdentifierUsed(strLocation)) 
								{
									bFound = true;
								}
							}
							else 
							{
								if (!heatingSystem.IsSystemIDFolderUsed(strFolder, strLocation)) 
								{
									bFound = true;
								}
							}
							break;

						case ProgramType.CoolSoft:
							if (!heatingSystem.IsSystemIDFolderIDUsed(strFolder, strLocation)) 
							{
								bFound = true;
							}
							break;

						default:
							if (m_device.DeviceType == DeviceType.Obbera330_2010 || m_device.DeviceType == DeviceType.Obbera324 || m_device.DeviceType == DeviceType.Obbera330) 
							{
								if (!heatingSystem.IsSystemIDFolderIDUsed(strFolder, strLocation)) 
								{
									bFound = true;
								}
							}
							else 
							{
								if (!heatingSystem.IsSystemIDShownUsed(strLocation)) 
								{
									bFound = true;
								}
							}
							break;
					}
				}
			}
			return bFound;
		}
        /// <summary>
        /// Base rule: no two start times may be combined, so neither the merge question nor the
        /// merge pass happens. Derived classes override this with their own time window.
        /// </summary>
        protected virtual bool IsCombiningAllowed(DateTime time1, DateTime time2)
        {
            return false;
        }
		#endregion

		private void OnDataSelectionChanged(object sender, TDataListSelectionEventArgs e)
		{
			FieldList fieldListSelected = e.FieldList;
			string strMeasurementID     = fieldListSelected.GetField("MeasurementID");

			// A row with a MeasurementID has been saved, so View is enabled and the application
			// context is set to its customer, system and measurement. Unsaved rows clear that
			// context.
			if (strMeasurementID.Length > 0) 
			{
				m_buttonView.Enabled              = true;

				// find data for customer, heater and plant
                DalmeRex.Measurement measurement         = new DalmeRex.Measurement(m_database);
				FieldList fieldListDetail = measurement.GetDetailsData(strMeasurementID);

				// format customer field
				string strName      = fieldListDetail.GetField("FirstName");
				string strForename  = fieldListDetail.GetField("LastName");
				if (strName.Length > 0) 
				{
					strForename         = strName + " " + strForename;
				}
				this.OnCustomerChanged(fieldListDetail.GetField("CustomerID"), strForename);
				this.OnSystemChanged(fieldListDetail.GetField("SystemID"));
				this.OnMeasurementChanged(strMeasurementID);
			}
			else 
			{
				m_buttonView.Enabled              = false;
				this.OnCustomerChanged(string.Empty, string.Empty);
				this.OnSystemChanged(string.Empty);
				this.OnMeasurementChanged(string.Empty);
			}
		}
        private void OnView(object sender, EventArgs e)
        {
			// ignore if no focus from button
			if (!m_buttonView.Enabled) return;

			// ignore if in device timer
			if (m_bInTimer) return;

			// link to view connected device
			this.OnLinkModul(ModulIndex.MeasureViewConnect);
        }
        
		private void OnButtonSaveAsLocationClicked(object sender, EventArgs e)
		{
			// count the checked items
			int iCount      = m_dataListProts.Items.Count;
			int iCountCheck =0;
			for (int i = 0; i < iCount; i++)
			{
				if (m_dataListProts.Items[i].Checked)
				{
					iCountCheck++;
				}
			}
			if (iCountCheck == 0)
			{
				return;
			}

			ElnoRex.SearchLocationDialog dlgSearch = new ElnoRex.SearchLocationDialog(m_database, m_programType, false, SearchLocationType.Location, false);

			// let user select location
			if (dlgSearch.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			string strLocation = dlgSearch.SelectedSystemID;
			if (strLocation.Length == 0) 
			{
				return;
			}

			// override location and save as protocol
			DataTable dataTable = m_dataSet.Tables["Read"];
			// Every checked, undeleted row gets the chosen location as SystemIDSave. The read that
			// follows skips location lookup for these rows, since they no longer hold "-".
			for (int i = 0; i < iCount; i++)
			{
				if (m_dataListProts.Items[i].Checked)
				{
					int iIndex     = Convert.ToInt32(m_dataListProts.Items[i].SubItems[ColumnDeviceID].Text);
					if (iIndex >= 0) 
					{
						int iDataIndex = Convert.ToInt32(m_dataListProts.Items[i].SubItems[ColumnOrderID].Text);
						DataRow dataRow   = dataTable.Rows[iDataIndex];
						dataRow["SystemIDSave"] = strLocation;
					}
				}
			}

			// save selected protocols to database. Operation is denied if location already know in database
			this.OnButtonReadSelectedClicked(null, EventArgs.Empty);
		}

		private void OnButtonSelectAllClicked(object sender, EventArgs e)
		{
			int iCount = m_dataListProts.Items.Count;
			for (int i = 0; i < iCount; i++)
			{
				// Deleted rows carry the marker in subitem 6 and are left unchecked. Each check
				// passes through OnItemCheck, which updates the buttons.
				if (m_dataListProts.Items[i].SubItems[6].Text != "* " + Localize.GetText(m_rm, "Deleted.Text") + " *")
				{
					m_dataListProts.Items[i].Checked = true;
				}
			}
		}
		private void OnButtonDeselectAllClicked(object sender, EventArgs e)
		{
			int iCount = m_dataListProts.Items.Count;
			for (int i = 0; i < iCount; i++)
			{
				// Each uncheck passes through OnItemCheck, which disables the action buttons once
				// no item remains checked.
				m_dataListProts.Items[i].Checked = false;
			}

		}
		private void OnButtonDeleteClicked(object sender, EventArgs e)
		{
			// get number of items
			int iCount = m_dataListProts.Items.Count;

			// get number of checked items
			int iCountCheck = 0;
			for (int i = 0; i < iCount; i++)
			{
				if (m_dataListProts.Items[i].Checked)
				{
					iCountCheck++;
				}
			}

			// quit if no item checked
			if (iCountCheck == 0)
			{
				return;
			}

			// security check: ask user whether delete really true
			if (!Error.showQuestion(m_rm, 17019))
			{
				return;
			}

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			// now read and delete all checked data items
			DataTable dataTable = m_dataSet.Tables["Read"];
			try 
			{
				// Holds the busy flag so the timer does not poll or relist while protocols are
				// being deleted.
				m_bInTimer = true;

                // after delete m_ArrayProts gets invalid, so store
                ElnoRex.Protocols protocols        = m_device.Protocols;
                // The device list changes after each deletion, so the indices stored in DeviceID
                // refer to this copy made before the first deletion.
                ElnoRex.Protocols protListTemp = new ElnoRex.Protocols(m_device);
                int i;
                for (i = 0; i < protocols.Count; i++)
                {
                    protListTemp.Add(protocols[i]);
                }

				// delete checked protocols
                int iCountProg = 1;
				for (int iCountChecked = 0; iCountChecked < iCount; iCountChecked++)
				{
					if (m_dataListProts.Items[iCountChecked].Checked)
					{
						// Progress counts the checked items from 1 to the number of checked items.
						this.OnProgress(iCountProg, iCountCheck, true);
						int iIndex = Convert.ToInt32(m_dataListProts.Items[iCountChecked].SubItems[ColumnDeviceID].Text);
						if (iIndex >= 0)
						{
							// get measurement data
							DataRow dataRow          = dataTable.Rows[Convert.ToInt32(m_dataListProts.Items[iCountChecked].SubItems[ColumnOrderID].Text)];

							// delete protocol
							dataRow["SystemID"]      = "* " + Localize.GetText(m_rm, "Deleted.Text") + " *";
							dataRow["DeviceID"]      = "-1";
							m_device.DeleteProtocol(protListTemp[iIndex]);
                            iCountProg++;
						}
					}
				}

				// renumber remaining protocols of device
				int iRow = 0;
                // Renumbers DeviceID by matching each remaining device protocol to the first row
                // with the same MeasureTime text and Type text. A row whose Type holds a user type
                // number does not match and keeps its old DeviceID.
                foreach (ElnoRex.Protocol protocol in m_device.Protocols)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
						string strTimeDataRow    = row["MeasureTime"] as string;
						string strTypeDataRow    = row["Type"] as string;
						if (strTimeDataRow == protocol.StartTime.ToString("G"))
						{
							if (strTypeDataRow == protocol.Type.ToString())
							{
								row["DeviceID"] = iRow.ToString();
								break;
							}
						}
					}
                    iRow++;
				}
				m_dataListProts.DataSet = m_dataSet;
				this.SetObbera330_2010Columns();
				m_bInTimer = false;

			}
			catch (Exception ex) 
			{
				m_bInTimer = false;
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                OnProgress(-1, 100, false);
				// A device that is still measuring gets message 17041; every other failure gets
				// 17014 with the exception text.
				if (ex.GetType() == typeof(ElnoRex.DeviceException) && ((ElnoRex.DeviceException)ex).DeviceError == DeviceError.MeasurementRunning) 
				{
					Error.showErrorText(m_modulPanel, m_rm, 17041, ex.Message);
				}
				else 
				{
					Error.showErrorText(m_modulPanel, m_rm, 17014, ex.Message);
				}
				return;
			}
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            OnProgress(-1, 100, false);
        }
        // user clicked on button for device settings
        protected virtual void OnButtonConfigureInstrumentClicked(object sender, EventArgs e)
        {
            // Opens the configuration module for the current device from the info box button.
            // Device ids not listed here do nothing.
            switch (m_iDevice) 
            {
                case (int) InstrumentID.Obbera312_3xx:
                    OnLinkModul(ModulIndex.InstrumentObbera312GeneralPower);
                    break;
                case (int) InstrumentID.Obbera314_3xx:
                    OnLinkModul(ModulIndex.InstrumentObbera314GeneralPower);
                    break;
                case (int) InstrumentID.Obbera330Series:
                    OnLinkModul(ModulIndex.InstrumentObbera330GeneralPower);
                    break;
                case (int) InstrumentID.Obbera350_3xx:
                    OnLinkModul(ModulIndex.InstrumentObbera350GeneralParameter);
                    break;
				case (int) InstrumentID.Obbera560_120:
					OnLinkModul(ModulIndex.InstrumentObbera560Parameters);
					break;
            }
        }

        private void SetObbera330_2010Columns()
        {
            try 
            {
                // For the 330 2010 and 324 device types, the device folder and location columns
                // are retitled Plant and Site. Any exception, such as one from a device that is
                // not set, is swallowed and the headers stay as they are.
                if (m_device.DeviceType == DeviceType.Obbera330_2010 || m_device.DeviceType == DeviceType.Obbera324)
                {
                    OnLogMessage(SydaTia.Log.LogType.Info, 100, "Connected to obbera 330 2010: change column headers");
                    m_dataListProts.Columns[ColumnFolder].Text = Localize.GetText(m_rm, "Column.Plant.Text");
                    m_dataListProts.Columns[ColumnSystemID].Text = Localize.GetText(m_rm, "Column.Site.Text");
                }
            }
            catch 
            {
            }
        }
        /// <summary>
        /// Makes OnTimer enable the MSD button after connecting; the base reports no support.
        /// </summary>
        protected virtual bool IsActivatingMSDSupportedByDevice
		{
			get 
            {
                return false;
            }
		}
		/// <summary>
		/// When true, OnTimer drops the device object after a connect or listing failure, so the
		/// next attempt builds a new one through OpenDevice.
		/// </summary>
		public virtual bool SetDeviceToNullAfterExceptionOccured 
        {
            get 
            {
                return false;
            }
        }
        /// <summary>
        /// One queued protocol of a read: the device protocol, its DataRow, the user type table,
        /// the list item index, the dispatched flag, and the refrigerant mismatch found while
        /// saving. Every refrigerant field is empty unless a mismatch was found.
        /// </summary>
        internal class ProtocolToRead
        {
            public ElnoRex.Protocol    Protocol;
            public DataRow                      DataRow;
            public FieldList                    FieldsUser;
            public int                          Item;
            public bool                         Read;
            public string                       RefrigerantProt;
            public string                       RefrigerantLoc;
            public string                       RefrigerantSystemID;
        }
        #endregion

	}
}
