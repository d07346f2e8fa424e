using System;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Xml;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Obbera;
using SydaTia;
using SydaTia.Communication;
using Obbera.UI.Controls;
using Obbera.UI.Graph;
using ElnoRex;
using Obbera.UI.Errors;
using Obbera.UI.Forms;
using Obbera.UI.DisplayOrder;
using ElnoRex.Obbera350;
using SydaTia.Log;
using DB = DalmeRex;

namespace Obbera.Modul.Measurement
{
	using Obbera350 = ElnoRex.Obbera350.Obbera350;
	using ElnoRexs = ElnoRex.TypeDevice;
	using MeasureTypes = DalmeRex.MeasureTypes;
	using FormulaTranslation = Obbera.Module.Measurement.Formula.FormulaTranslation;
	/// <summary>
	/// Parallel measurement with the obbera 350 M
	/// </summary>
	public class OnlineObbera350Parallel : Interface
	{
		#region Fields
		/// <summary>
		/// The database object
		/// </summary>
		private DB.Database m_database = null;

		/// <summary>
		/// The resource manager
		/// </summary>
		private ResourceManager m_rm = null;
		
		/// <summary>
		/// The panel, where the GUI elements should be displayed
		/// </summary>
		private Panel m_modulPanel = null;

		/// <summary>
		/// The device id
		/// </summary>
		private int m_iDevice = ElnoRexs.Obbera350;

		/// <summary>
		/// The program type
		/// </summary>
		private ProgramType m_programType = ProgramType.Standard;

		/// <summary>
		/// the user rights
		/// </summary>
		private UserRights m_userRights = UserRights.None;

		/// <summary>
		/// is an userlevel
		/// </summary>
		private bool m_bAdmin = false;

		/// <summary>
		/// the start all button
		/// </summary>
		private TButtonEx m_buttonStart = null;

		/// <summary>
		/// the stop all button
		/// </summary>
		private TButtonEx m_buttonStop = null;

		/// <summary>
		/// the start all button
		/// </summary>
		private TButtonEx m_buttonStartAll = null;

		/// <summary>
		/// the stop all button
		/// </summary>
		private TButtonEx m_buttonStopAll = null;

		/// <summary>
		/// the cycle time
		/// </summary>
		private TLabel m_labelCycle = null;

		/// <summary>
		/// the seconds label
		/// </summary>
		private TLabel m_labelSec = null;

		/// <summary>
		/// the measure type label
		/// </summary>
		private TLabel m_labelMeasType = null;

		/// <summary>
		/// the up down for the cycle
		/// </summary>
		private NumericUpDown m_upDownCycle = null;
		
		/// <summary>
		/// the minimum cycle of the instrument
		/// </summary>
		private int m_iMinCycle = 1;

		/// <summary>
		/// radio button for manual cycle
		/// </summary>
		private TCheckBox m_checkManual = null;

		/// <summary>
		/// label to the check
		/// </summary>
		private TLabel m_labelManual = null;

		/// <summary>
		/// label for the additional digit
		/// </summary>
		private TLabel m_labelAddDigit = null;

		/// <summary>
		/// the check for the additional digit
		/// </summary>
		private TCheckBox m_checkAddDigit = null;

		/// <summary>
		/// the combo with the measure types
		/// </summary>
		private ComboBox m_comboMeasType = null;

		/// <summary>
		/// the combo with the instrument groups
		/// </summary>
		private ComboBox m_comboInstrumentGroup = null;

		/// <summary>
		/// the label to the instrument group
		/// </summary>
		private TLabel m_labelInstrumentGroup = null;

		/// <summary>
		/// th label to the refrigerant
		/// </summary>
		private TLabel m_labelRefrigerant = null;

		/// <summary>
		/// textbox for the refrigerant
		/// </summary>
		private TextBox m_textRefrigerant = null;

		/// <summary>
		/// Label for pressures
		/// </summary>
		private TLabel	m_labelPressureMode = null;

		/// <summary>
		/// Textbox for pressures
		/// </summary>
		private TextBox	m_textPressureMode = null;

		/// <summary>
		/// the tab control
		/// </summary>
		private UltraTabControl m_tabControl = null;

		/// <summary>
		/// the tab for display order
		/// </summary>
		private UltraTabPageControl m_tabPageDisplayOrder = null;

		/// <summary>
		/// the tab for device control
		/// </summary>
		private UltraTabPageControl m_tabPageDeviceControl = null;

		/// <summary>
		/// The tab for the description fields
		/// </summary>
		private UltraTabPageControl	m_tabPageInputFields = null;

		/// <summary>
		/// Tab
		/// </summary>
		private UltraTabPageControl	m_tabPageParallel = null;

		/// <summary>
		/// the button to save the table
		/// </summary>
		private TButtonX m_buttonSaveTable = null;

		/// <summary>
		/// the button ->Excel
		/// </summary>
		private TButtonX m_buttonExcelTable = null;

		/// <summary>
		/// the save button for the display
		/// </summary>
		private TButtonX m_buttonSaveDisplay = null;

		/// <summary>
		/// the clipboard button
		/// </summary>
		private TButtonX m_buttonClipboardTable = null;

		/// <summary>
		/// the Button to export graphics
		/// </summary>
		private TButtonX m_buttonExportGraphics = null;
			
		/// <summary>
		/// the button reset Maximum
		/// </summary>
		private TButtonX m_buttonReset = null;
		
		/// <summary>
		/// Checkbox for extra large
		/// </summary>
		private TCheckBox m_checkExtraLarge = null;

		/// <summary>
		/// Combobox for display status for display tab
		/// </summary>
		private ComboBox m_comboDisplayType = null;

		/// <summary>
		/// the Button for graph
		/// </summary>
		private TButtonX m_buttonGraphDialog = null;
			
		/// <summary>
		/// the device
		/// </summary>
		private Obbera350 m_device = null;
			
		/// <summary>
		/// the timer
		/// </summary>
		private System.Windows.Forms.Timer m_timer = null;

		/// <summary>
		/// is the timer active
		/// </summary>
		private int m_bInTimer = 0;
	
		/// <summary>
		/// the cycle time
		/// </summary>
		private int m_iCycle = 1000;

		/// <summary>
		/// the timer counter
		/// </summary>
		private int m_iTimerCounter = 0;

		/// <summary>
		/// the instrument serial number
		/// </summary>
		private string m_strSerialNumber = string.Empty;

		/// <summary>
		/// the instrument name
		/// </summary>
		private string m_strName = string.Empty;

		/// <summary>
		/// the information box
		/// </summary>
		private TInfoBox m_infoAlarm = null;
			
		/// <summary>
		/// the information box
		/// </summary>
		private TInfoBox m_infoBox = null;

		/// <summary>
		/// the information box
		/// </summary>
		private TInfoBox m_infoNoDevice = null;

		/// <summary>
		/// the information box for the measure phase
		/// </summary>
		private TInfoBox m_infoMeasPhase = null;

		/// <summary>
		/// is a measurement session running?
		/// </summary>
		private bool m_bReading = false;

		/// <summary>
		/// the last time
		/// </summary>
		private DateTime m_timeLast = DateTime.MinValue;

		/// <summary>
		/// is the instrument online ready ???
		/// </summary>
		private bool m_bOnlineReady = false;
			
		/// <summary>
		/// the information box
		/// </summary>
		private TInfoBox m_infoZeroing = null;
			
		/// <summary>
		/// the counter for zeroing
		/// </summary>
		private int m_iZeroCounter = 0;
			
		/// <summary>
		/// the usb notifier object
		/// </summary>
		private USBNotifier m_usbNotifier = null;

		/// <summary>
		/// is the instrument connected
		/// </summary>
		private bool m_bConnected = false;
			
		/// <summary>
		/// the log file name
		/// </summary>
		private string[] m_strLogFile = null;

		/// <summary>
		/// is the module just initialized
		/// </summary>
		private bool m_bInit = false;

		/// <summary>
		/// the last save channel
		/// </summary>
		private int m_iSaveChannel = 0;

		/// <summary>
		/// the panel for the device control options
		/// </summary>
		private Panel m_panelOnlineOptions = null;

		/// <summary>
		/// the online configuration
		/// </summary>
		private string[] m_strOnlineConfiguration = null;
		
		/// <summary>
		/// is the large display active ???
		/// </summary>
		private bool m_bLargeOnlineDisplay = false;
		
		/// <summary>
		/// all the sessions
		/// </summary>
		private Session[] m_sessions;

		/// <summary>
		/// the actual displayed session
		/// </summary>
		private int m_iActualSession = 0;

		/// <summary>
		/// the last time, the device reports it is alive
		/// </summary>
		private DateTime m_timeLastIsAlive = DateTime.Now;

		/// <summary>
		/// the actual refrigerant
		/// </summary>
		private string m_strActualRefrigerant = string.Empty;

		/// <summary>
		/// the actual pressure mode
		/// </summary>
		private int m_iActualPressureMode = -1;

		/// <summary>
		/// the max sessions
		/// </summary>
		private const int MaxSessions = 9;

		/// <summary>
		/// top
		/// </summary>
		private int m_iTop = 0;

		/// <summary>
		/// Should a log file be written???
		/// </summary>
		bool m_bWriteLog = false;

		/// <summary>
		/// is a switchoing of sessions in progress
		/// </summary>
		private bool m_bSelectNewSession = false;
			
		/// <summary>
		/// The maximum nuber of parallel phases
		/// </summary>
		private const int MaxPhases = 12;

		/// <summary>
		/// The entry fields for the parallel phases
		/// </summary>
		private TEntryMask m_entryParallel = null;

		/// <summary>
		/// The parallel phase
		/// </summary>
		private int m_iParallelPhase = 0;

		/// <summary>
		/// The last time the phase was switche
		/// </summary>
		private DateTime m_timeLastPhase = DateTime.Now;

		/// <summary>
		/// The first bus address
		/// </summary>
		private int m_iAddress1 = 0;
			
		/// <summary>
		/// The second bus address
		/// </summary>
		private int m_iAddress2 = 0;

		/// <summary>
		/// The durations of the parallel phases in seconds
		/// </summary>
		private int []m_iPhaseDurations = new int [6];

		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public OnlineObbera350Parallel()
			: base()
		{
			// GetCategory, GetName, GetBitmap and Activate all read text or images through m_rm,
			// so the resource manager is created in the constructor rather than in Activate.
			m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", GetType().Assembly);
		}

		#endregion

		#region Interface
		/// <summary>
		/// informs the modul, if it should appear in the program list
		/// if false is returned, the modul should not appear in the list
		/// </summary>
		/// <param name="programType">the current program type</param>
		/// <param name="userRights">the user rights</param>
		/// <param name="config">the config database</param>
		/// <returns>if the modul could be displayed</returns>
		public override bool ShowModul(ProgramType programType, UserRights userRights, DB.Config config)
		{
			// Program type and rights are kept for Activate and the handlers, which branch on
			// them; the method returns false in every case, so by the contract in its summary the
			// module is left out of the program list.
			m_programType = programType;
			m_userRights = userRights;
			return false;
		}

		/// <summary>
		/// Returns the category for the modul
		/// Empty string: The modul should appear in root
		/// Other Strings: The category, where the modul will appear
		/// </summary>
		/// <returns>the category</returns>
		public override string GetCategory()
		{
			return Localize.GetText(m_rm, "CategoryObbera350");
		}

		/// <summary>
		/// returns the name of the modul
		/// </summary>
		/// <returns>the name</returns>
		public override string GetName()
		{
			return Localize.GetText(m_rm, "NameOnlineObbera350Parallel");
		}

		/// <summary>
		/// returns the sort index of the modul
		/// </summary>
		/// <returns>the sort index</returns>
		public override int GetIndex()
		{
			// Fixed sort position, compared with the indexes returned by the other modules.
			return 3561;
		}

		/// <summary>
		/// returns the bitmap for the modul
		/// </summary>
		/// <returns>the bitmap</returns>
		public override Bitmap GetBitmap()
		{
			// The cast assumes the resource entry is a Bitmap; an object of another type under
			// this key would throw InvalidCastException here.
			return (Bitmap)m_rm.GetObject("Obbera350Parallel.Bitmap");
		}

		/// <summary>
		/// activates the modul
		/// </summary>
		/// <param name="panel">the panel where the modul gui should be shown</param>
		/// <param name="database">the database object</param>
		/// <returns>0: success
		/// 1: error while program start
		/// 2: error while the modul </returns>
		public override int Activate(Panel panel, DB.Database database)
		{
			// Builds the whole UI on the given panel, resets the per-activation state, loads
			// settings, opens the device object and makes one connection attempt, then offers to
			// reload old logs; the single return reports 0.
			Cursor.Current = Cursors.WaitCursor;
			// m_bInit marks a fresh activation: while it is set, OnTimerTick fills still-empty
			// graphs with one placeholder series per instrument channel, and the first
			// OnStartClick clears the graph and resets the flag.
			m_bInit = true;
			m_bReading = false;
			m_strSerialNumber = string.Empty;

			m_iActualSession = 0;

			m_strActualRefrigerant = string.Empty;
			// -1 means no pressure mode has been read yet; OnSaveClick writes a PressureMode
			// element only when this is 0 or greater, and writes Refrigerant only when the string
			// is not empty.
			m_iActualPressureMode = -1;

			m_database = database;

			// All nine sessions are created up front so each can own its controls; only session 0
			// starts as Used, and others become used when OnNewSessionSelected switches to them.
			m_sessions = new Session[MaxSessions];
			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i] = new Session();
			}
			m_sessions[0].Used = true;
			m_sessions[0].Started = false;

			m_iTop = 50;

			m_bSelectNewSession = false;

			DB.Config config = new DB.Config(m_database);
			// BackupOnlineValues decides whether OnStartClick and OnTimerTick write values into
			// the CSV logs and whether RestoreLog offers to reload them; IsAdmin lets a cycle stay
			// below the instrument minimum.
			m_bWriteLog = config.BackupOnlineValues;
			m_bAdmin = config.IsAdmin;
			// The flag is stored as the string "1"; a missing key or any other value means the
			// normal tile size.
			m_bLargeOnlineDisplay = config.getValue("Online.LargeDisplay", "0") == "1";

			// One CSV log per session is kept in a Log folder under the database directory, named
			// "Online" plus the device id, a dot and the session index, e.g.
			// "...Online<device>.2.csv" for session 2; CreateDirectory leaves an existing folder
			// untouched.
			string strPath = m_database.Directory + Path.DirectorySeparatorChar + "Log";
			Directory.CreateDirectory(strPath);
			m_strLogFile = new string [MaxSessions];
			for (int i = 0; i < MaxSessions; i++)
			{
				m_strLogFile[i] = strPath + Path.DirectorySeparatorChar + "Online" + m_iDevice.ToString() + "." + i.ToString() + ".csv";
			}

			// Layout is suspended while the controls are added and resumed after the first
			// OnResize, so positions are computed in one pass.
			panel.SuspendLayout();

			string strHeader = Localize.GetText(m_rm, "Header.OnlineMeasurementParallel.Text");
			m_modulPanel = panel;
			m_iTop = 10;
			OnModulHeader(strHeader);

			// Start begins disabled; OnTimerTick enables it after a successful connect, and
			// RestoreLog enables it after reloading a log.
			m_buttonStart = new TButtonEx(m_rm, "Start", TButtonEx.Schemes.Green);
			m_buttonStart.Hide();
			m_buttonStart.Enabled = false;
			m_buttonStart.Location = new Point(10, m_iTop);
			m_buttonStart.Click += new EventHandler(OnStartClick);
			
			m_buttonStop = new TButtonEx(m_rm, "Stop", TButtonEx.Schemes.Red);
			m_buttonStop.Hide();
			m_buttonStop.Location = new Point(25 + m_buttonStart.Width, m_iTop);
			m_buttonStop.Click += new EventHandler(OnStopClick);
			m_buttonStop.Enabled = false;

			// Start All and Stop All are positioned under Start and Stop, but OnResize hides both
			// on every layout pass.
			m_buttonStartAll = new TButtonEx(m_rm, "StartAll", TButtonEx.Schemes.Green);
			m_buttonStartAll.Hide();
			m_buttonStartAll.Left = m_buttonStart.Left;
			m_buttonStartAll.Top = m_buttonStart.Bottom + 10;
			m_buttonStartAll.Click += new EventHandler(OnStartAllClick);
			
			m_buttonStopAll = new TButtonEx(m_rm, "StopAll", TButtonEx.Schemes.Red);
			m_buttonStopAll.Hide();
			m_buttonStopAll.Left = m_buttonStop.Left;
			m_buttonStopAll.Top = m_buttonStartAll.Top;
			m_buttonStopAll.Enabled = false;
			m_buttonStopAll.Click += new EventHandler(OnStopAllClick);

			m_labelMeasType = new TLabel(Localize.GetText(m_rm, "Label.MeasureType.Text"), m_buttonStop.Right + 15, m_iTop + 3);
			m_labelMeasType.Hide();

			m_comboMeasType = new TComboBox();
			m_comboMeasType.Hide();
			m_comboMeasType.FlatStyle = FlatStyle.System;
			m_comboMeasType.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboMeasType.Width = 150;
			
			m_labelInstrumentGroup = new TLabel();
			m_labelInstrumentGroup.Text = Localize.GetText(m_rm, "Label.InstrumentGroup.Text");
			m_labelInstrumentGroup.Hide();
 
			m_comboInstrumentGroup = new TComboBox();
			m_comboInstrumentGroup.FlatStyle = FlatStyle.System;
			m_comboInstrumentGroup.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboInstrumentGroup.Width = 150;
			m_comboInstrumentGroup.Hide();

			DB.Report rep = new DB.Report(m_database);
			// Measure types are listed by translated name; the default is the configured name, or
			// the name stored under field "99" when no default is configured, and if no item
			// matches, index 0 stays selected.
			FieldList measTypes = MeasureTypes.TranslateNames(m_database, m_programType);
			string strDefMeasType = config.getValue("Online.DefaultMeasType", measTypes.GetField("99"));
			int iSelect = 0;
			for (int i = 0; i < measTypes.Count; i++)
			{
				m_comboMeasType.Items.Add(measTypes.GetField(i));
				if (measTypes.GetField(i) == strDefMeasType)
				{
					iSelect = i;
				}
			}
			// With an empty list SelectedIndex is left at -1, and that value is what session 0
			// stores as its measure type index.
			if (m_comboMeasType.Items.Count > iSelect)
			{
				m_comboMeasType.SelectedIndex = iSelect;
			}
			m_sessions[0].MeasTypeIndex = m_comboMeasType.SelectedIndex;
			// The handler is attached after the initial selection so filling and selecting does
			// not fire it; Activate calls OnMeasTypeChanged explicitly near its end instead.
			m_comboMeasType.SelectedIndexChanged += new EventHandler(OnMeasTypeChanged);

			m_checkManual = new TCheckBox();
			m_checkManual.Hide();
			m_checkManual.Width = 15;

			m_labelManual = new TLabel();
			m_labelManual.Text = Localize.GetText(m_rm, "Label.Manual.Text");
			m_labelManual.Hide();

			m_labelCycle = new TLabel();
			m_labelCycle.Text = Localize.GetText(m_rm, "Label.Cycle.Text");
			m_labelCycle.Enabled = false;
			m_labelCycle.Hide();

			m_upDownCycle = new NumericUpDown();
			m_upDownCycle.Hide();
			m_upDownCycle.Enabled = false;
			m_upDownCycle.Width = 60;
			m_upDownCycle.Maximum = 3600;
			m_upDownCycle.Minimum = 0;
			// The up-down holds the cycle in whole seconds from 0 to 3600; 0 means every started
			// session is due on every tick, and m_iCycle mirrors the value in milliseconds.
			m_upDownCycle.Value = 1;
			m_iCycle = 1000;
			m_iTimerCounter = 0;

			m_labelSec = new TLabel();
			m_labelSec.Text = Localize.GetText(m_rm, "Label.Seconds.Text");
			m_labelSec.Enabled = false;
			m_labelSec.Hide();

			// Each measure type has its own cycle under "Online.<type>.Cycle", written back by
			// Deactivate; Convert.ToInt32 throws on a non-integer entry, and a value outside
			// 0..3600 makes NumericUpDown throw ArgumentOutOfRangeException.
			string strCycle = config.getValue("Online." + (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex] + ".Cycle", "1");
			m_upDownCycle.Value = Convert.ToInt32(strCycle);

			m_checkAddDigit = new TCheckBox();
			m_checkAddDigit.Hide();
			m_checkAddDigit.Width = 15;
			// The extra-digit setting is stored as "1" or "0"; OnStartClick passes it to the
			// device as 1 or 0 additional digits.
			m_checkAddDigit.Checked = config.getValue("OnlineAddDigit", "0").Equals("1");
			// Attached after Checked is set, so loading the stored value does not immediately
			// write it back through OnCheckAddDigitChanged.
			m_checkAddDigit.CheckedChanged += new EventHandler(OnCheckAddDigitChanged);

			m_labelAddDigit = new TLabel();
			m_labelAddDigit.Text = Localize.GetText(m_rm, "Label.AdditionalDigit.Text");
			m_labelAddDigit.Hide();

			// Attached before Checked is assigned, so loading "1" fires OnCheckManualChanged and
			// enables the cycle controls; loading "0" leaves them disabled as they were created.
			m_checkManual.CheckedChanged += new EventHandler(OnCheckManualChanged);
			if (m_iDevice == ElnoRexs.Obbera350)
			{
				// Manual mode defaults to on when the setting is missing.
				m_checkManual.Checked = config.getValue("Online.Manual", "1").Equals("1");
			}
			else
			{
				m_checkManual.Checked = true;
				m_checkManual.Enabled = false;
			}
			m_sessions[0].Manual = m_checkManual.Checked;

			// The zeroing box sits to the right of Start and Stop in the header row;
			// ShowZeroingInfo swaps it with the measure type and cycle controls.
			m_infoZeroing = new TInfoBox(Localize.GetText(m_rm, "DeviceZeroing.Text"), m_buttonStop.Right + 15, m_buttonStart.Top, 300, m_buttonStop.Height + 20);
			m_infoZeroing.Hide();

			m_labelRefrigerant = new TLabel();
			m_labelRefrigerant.Left = m_buttonStartAll.Left;
			m_labelRefrigerant.Top = m_buttonStartAll.Top + 2;
			m_labelRefrigerant.Text = Localize.GetText(m_rm, "Label.Refrigerant.Text");
			
			m_textRefrigerant = new TTextBox();
			m_textRefrigerant.Left = m_buttonStopAll.Left;
			m_textRefrigerant.Top = m_labelRefrigerant.Top;
			m_textRefrigerant.Width = m_buttonStopAll.Width;
			m_textRefrigerant.ReadOnly = true;
			
			m_labelPressureMode = new TLabel();
			m_labelPressureMode.Left = m_labelMeasType.Left;
			m_labelPressureMode.Top = m_textRefrigerant.Top;
			m_labelPressureMode.Text = Localize.GetText(m_rm, "Label.PressureMode.Text");
			
			m_textPressureMode = new TTextBox();
			m_textPressureMode.Top = m_textRefrigerant.Top;
			m_textPressureMode.Width = m_comboMeasType.Width;
			m_textPressureMode.ReadOnly = true;

			// The no-device box covers the tab area; OnResize gives it the tab control's bounds,
			// and connection changes in OnTimerTick show one and hide the other.
			m_infoNoDevice = new TInfoBox(string.Empty, 5, 90, m_modulPanel.Width, m_modulPanel.Height - 110);
			m_infoNoDevice.ButtonText = Localize.GetText(m_rm, "Button.ConfigureInstrument.Text");
			m_infoNoDevice.ShowButton = false;
			m_infoNoDevice.Click += new EventHandler(OnButtonConfigureInstrumentClicked);
			m_infoNoDevice.Hide();

			m_tabControl = new UltraTabControl();
			m_tabControl.Left = 5;
			m_tabControl.Top = 90;
			m_tabControl.Width = m_modulPanel.Width - 16;
			m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 20;
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			m_tabControl.TabLayoutStyle = TabLayoutStyle.SingleRowSizeToFit;
			m_modulPanel.Controls.Add(m_tabControl);
			m_tabControl.Hide();

			// add the table tab
			UltraTabPageControl tabPageTable = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Table.Text", string.Empty);
			// create the pages in the tab pages
			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i].ListTable = new ListView();
				m_sessions[i].ListTable.Hide();
				m_sessions[i].ListTable.View = View.Details;
				m_sessions[i].ListTable.FullRowSelect = true;
				m_sessions[i].ListTable.GridLines = true;
				m_sessions[i].ListTable.HideSelection = false;
				m_sessions[i].ListTable.Activation = ItemActivation.Standard;
				m_sessions[i].ListTable.LabelEdit = false;
				m_sessions[i].ListTable.MultiSelect = false;
				// Each session table sorts rows with DateTimeComparer in ascending order and
				// starts with only the date/time column; OnStartClick adds the channel and formula
				// columns.
				m_sessions[i].ListTable.ListViewItemSorter = new DateTimeComparer();
				m_sessions[i].ListTable.Sorting = SortOrder.Ascending;
				m_sessions[i].ListTable.Columns.Add(m_rm.GetString("Column.DateTime.Text"), -2, HorizontalAlignment.Left);
				tabPageTable.Controls.Add(m_sessions[i].ListTable);
			}
			// Only session 0's table is shown initially; OnNewSessionSelected shows the chosen
			// session's controls and hides all others on the same tab pages.
			m_sessions[0].ListTable.Show();
			// add the table control element
			m_buttonSaveTable = new TButtonX(m_rm, "SaveValuesAs");
			// The export buttons stay disabled while no finished data exists; OnStopClick and
			// RestoreLog enable them, OnStartClick disables them again.
			m_buttonSaveTable.Enabled = false;
			m_buttonSaveTable.Click += new EventHandler(OnSaveClick);
			tabPageTable.Controls.Add(m_buttonSaveTable);

			m_buttonExcelTable = new TButtonX(m_rm, "Excel");
			m_buttonExcelTable.Enabled = false;
			m_buttonExcelTable.Click += new EventHandler(OnExcelClick);
			tabPageTable.Controls.Add(m_buttonExcelTable);

			m_buttonClipboardTable = new TButtonX(m_rm, "Clipboard");
			m_buttonClipboardTable.Enabled = false;
			m_buttonClipboardTable.Click += new EventHandler(OnClipboardClick);
			tabPageTable.Controls.Add(m_buttonClipboardTable);

			// add the information fields for the measure phase
			m_infoMeasPhase = new TInfoBox(string.Empty, 5, 90, m_modulPanel.Width, m_modulPanel.Height - 110);
			m_infoMeasPhase.Hide();
			tabPageTable.Controls.Add(m_infoMeasPhase);

			// add the display tab page
			UltraTabPageControl tabPageDisplay = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Display.Text", string.Empty);
			// add the display control
			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i].PanelDisplay = new Panel();
				m_sessions[i].PanelDisplay.AutoScroll = true;
				m_sessions[i].PanelDisplay.BackColor = Color.Transparent;
				m_sessions[i].PanelDisplay.Hide();
				tabPageDisplay.Controls.Add(m_sessions[i].PanelDisplay);
			}
			m_sessions[0].PanelDisplay.Show();
			m_buttonSaveDisplay = new TButtonX(m_rm, "SaveActualValue");
			m_buttonSaveDisplay.Enabled = false;
			m_buttonSaveDisplay.Click += new EventHandler(OnSaveActualValue);
			tabPageDisplay.Controls.Add(m_buttonSaveDisplay);

			// The item order gives the type index 0 actual, 1 mean, 2 min, 3 max, which
			// OnTimerTick copies into every display field on each read.
			m_comboDisplayType = new ComboBox();
			m_comboDisplayType.FlatStyle = FlatStyle.System;
			m_comboDisplayType.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboDisplayType.Width = m_buttonSaveDisplay.Width;
			m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Actual.Text"));
			m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Mean.Text"));
			m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Min.Text"));
			m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Max.Text"));
			m_comboDisplayType.SelectedIndex = 0;
			tabPageDisplay.Controls.Add(m_comboDisplayType);

			m_buttonReset = new TButtonX(m_rm, "Reset");
			m_buttonReset.Click += new EventHandler(OnButtonResetClicked);
			tabPageDisplay.Controls.Add(m_buttonReset);

			m_checkExtraLarge = new TCheckBox();
			m_checkExtraLarge.Width = 200;
			m_checkExtraLarge.Text = Localize.GetText(m_rm, "Label.ExtraLarge.Text");
			m_checkExtraLarge.Checked = m_bLargeOnlineDisplay;
			m_checkExtraLarge.CheckedChanged += new EventHandler(OnExtraLargeChanged);
			tabPageDisplay.Controls.Add(m_checkExtraLarge);

			// add the chart tab page
			UltraTabPageControl tabPageChart = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Chart.Text", string.Empty);

			m_infoAlarm = new TInfoBox(Localize.GetText(m_rm, "Info.AlarmLimit.Text"), 10, 20, 30, 40);
			m_infoAlarm.Hide();
			tabPageChart.Controls.Add(m_infoAlarm);
			
			m_buttonGraphDialog = new TButtonX(m_rm, "GraphSettings");
			m_buttonGraphDialog.Click += new EventHandler(OnButtonGraphDialog);
			tabPageChart.Controls.Add(m_buttonGraphDialog);

			m_buttonExportGraphics = new TButtonX(m_rm, "SaveBitmap");
			m_buttonExportGraphics.Click += new EventHandler(OnButtonSaveBitmap);
			tabPageChart.Controls.Add(m_buttonExportGraphics);

			// All sessions start with the graph settings stored for the default measure type and
			// the current location, under "TGraphSettings.Online.<type>.<location>".
			string key = "TGraphSettings.Online." + strDefMeasType + "." + Localize.Location.Name;
			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i].Graph = new TGraph();
				m_sessions[i].Graph.Settings = config.getValueLong(key, string.Empty);
			}
			string displayOrderString = config.getValueLong("OnlineDisplayOrder." + strDefMeasType, string.Empty);
			// The display order is a '$'-separated list of channel names; an empty setting splits
			// into one empty string rather than an empty array.
			string [] displayOrder = displayOrderString.Split('$');
			string alarmLimits = config.getValueLong("OnlineAlarmLimits", string.Empty);
			string [] alarmChannels = alarmLimits.Split('$');
			FieldList alarm = new FieldList();
			// Alarm limits are stored as alternating name and limit separated by '$', so
			// "A$100$B$#3" gives the pairs (A, 100) and (B, #3); an odd trailing element is
			// dropped by the integer division.
			for (int i = 0; i < alarmChannels.Length / 2; i++)
			{
				alarm.AddField(alarmChannels[2 * i], alarmChannels[2 * i + 1]);
			}
			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i].Graph.ShowXMinutes = true;
				m_sessions[i].Graph.TicksY = 10;
				tabPageChart.Controls.Add(m_sessions[i].Graph);
			}
			// add the display order tab page
			m_tabPageDisplayOrder = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.DisplayOrder.Text", string.Empty);

			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i].PanelDisplayOrder = new Panel();
				m_sessions[i].PanelDisplayOrder.AutoScroll = true;
				m_sessions[i].PanelDisplayOrder.Hide();
				m_sessions[i].PanelDisplayOrder.BackColor = Color.Transparent;
				m_tabPageDisplayOrder.Controls.Add(m_sessions[i].PanelDisplayOrder);
				// Each session gets its own display-order panel sharing the same saved order and
				// alarm limits; edits raise OrderChanged, which OnDisplayOrderChanged persists.
				m_sessions[i].DisplayOrderPanel = new DisplayOrderPanel(m_programType == ProgramType.Refrigeration, m_iDevice == ElnoRexs.Obbera350);
				m_sessions[i].DisplayOrderPanel.Location = new Point(0, 0);
				m_sessions[i].DisplayOrderPanel.DisplayChannels = displayOrder;
				m_sessions[i].DisplayOrderPanel.AlarmLimits = alarm;
				m_sessions[i].DisplayOrderPanel.OrderChanged += new EventHandler(OnDisplayOrderChanged);
				m_sessions[i].PanelDisplayOrder.Controls.Add(m_sessions[i].DisplayOrderPanel);
				if (m_iDevice == ElnoRexs.Obbera350)
				{
					// The preferred group is read per measure type under
					// "Online.<type>.InstrumentGroup", the same key OnInstrumentGroupChanged
					// writes.
					string strInstrumentGroupKey = "Online." + (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex] + ".InstrumentGroup";
					m_sessions[i].DisplayOrderPanel.PreferedInstrumentGroup = config.getValue(strInstrumentGroupKey, string.Empty);
				}
			}

			// Then the combo with the device groups
			m_comboInstrumentGroup.Items.Add(Localize.GetText(m_rm, "Combo.All.Text"));
			// Item 0 is the "all" entry, so a stored preference that matches no group name falls
			// back to it.
			m_comboInstrumentGroup.SelectedIndex = 0;
			if (m_iDevice == ElnoRexs.Obbera350)
			{
				FieldList instrumentGroups = new FieldList();
				// Groups are numbered from 1 up to one below "InstrumentGroup.NextNumber"; numbers
				// with an empty short value are skipped, e.g. NextNumber 4 with group 2 empty
				// yields groups 1 and 3 in the combo.
				string strInstrumentGroupNumber = config.getValue("InstrumentGroup.NextNumber", "1");
				int iInstrumentGroupNumber = Convert.ToInt32(strInstrumentGroupNumber);
				for (int i = 1; i < iInstrumentGroupNumber; i++)
				{
					string strInstrumentGroupName = config.getValue("InstrumentGroup." + i.ToString(), string.Empty);
					if (strInstrumentGroupName.Length > 0)
					{
						// The group name comes from the short value and the group definition from
						// the long value under the same key; the name/definition pairs are handed
						// to every session's display-order panel.
						string strInstrumentGroup = config.getValueLong("InstrumentGroup." + i.ToString(), string.Empty);
						// this string is needed later
						instrumentGroups.AddField(strInstrumentGroupName, strInstrumentGroup);
						m_comboInstrumentGroup.Items.Add(strInstrumentGroupName);
					}
				}
				for (int i = 0; i < MaxSessions; i++)
				{
					m_sessions[i].DisplayOrderPanel.InstrumentGroups = instrumentGroups;
				}
				
				// Select the preferedd instrument group
				string strName = "Online." + strDefMeasType + ".InstrumentGroup";
				string strFilter = config.getValue(strName, string.Empty);
				int iSelectGroup = 0;
				for (int i = 0; i < m_comboInstrumentGroup.Items.Count; i++)
				{
					string strItem = m_comboInstrumentGroup.Items[i] as string;
					if (strItem == strFilter)
					{
						iSelectGroup = i;
						break;
					}
				}
				// The first combo entry equal to the stored preference is selected, with index 0
				// when nothing matches.
				m_comboInstrumentGroup.SelectedIndex = iSelectGroup;
				// Attached only after the initial selection, so restoring the preference does not
				// write it back.
				m_comboInstrumentGroup.SelectedIndexChanged += new EventHandler(OnInstrumentGroupChanged);
			}
			else
			{
				m_comboInstrumentGroup.Enabled = false;
			}

			// add the information box on the display order
			m_infoBox = new TInfoBox(string.Empty, 10, 10, 300, 80);
			// This box replaces the display-order panel while the selected session is running or
			// no device is connected.
			m_infoBox.Hide();
			m_tabPageDisplayOrder.Controls.Add(m_infoBox);

			// add the device control tab page
			m_tabPageDeviceControl = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.DeviceControl.Text", string.Empty);

			// add the input fields tab page
			m_tabPageInputFields = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.InputFields.Text", string.Empty);
			
			// add the input fields entries
			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i].EntryInputFields = new TEntryMask();
				m_sessions[i].EntryInputFields.Hide();
				m_sessions[i].EntryInputFields.Left = 10;
				m_sessions[i].EntryInputFields.Top = 10;
				m_tabPageInputFields.Controls.Add(m_sessions[i].EntryInputFields);
			}
			m_sessions[0].EntryInputFields.Show();

			// add the parallel tab page
			m_tabPageParallel = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Parallel350.Text", string.Empty);

			// The keys Address1, Address2, Phase1..Phase6 and Unit1..Unit6 are the ones
			// SaveParallelData reads back and OnTimerTick fills after connecting.
			m_entryParallel = new TEntryMask();

			m_entryParallel.Left = 10;
			m_entryParallel.Top = 10;
			m_entryParallel.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.Busaddress1.Text"),					"Address1", 50, 2, 127);
			m_entryParallel.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.Busaddress2.Text"),					"Address2", 50, 2, 127);
			m_entryParallel.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.ParallelPhase1.Text"),			"Phase1", 50, 1, 3600, "Unit1", 400);
			m_entryParallel.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.ParallelPhase2.Text"),			"Phase2", 50, 1, 3600, "Unit2", 400);
			m_entryParallel.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.ParallelPhase3.Text"),			"Phase3", 50, 1, 3600, "Unit3", 400);
			m_entryParallel.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.ParallelPhase4.Text"),			"Phase4", 50, 1, 3600, "Unit4", 400);
			m_entryParallel.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.ParallelPhase5.Text"),			"Phase5", 50, 1, 3600, "Unit5", 400);
			m_entryParallel.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.ParallelPhase6.Text"),			"Phase6", 50, 1, 3600, "Unit6", 400);

			// Durations default to 300 per slot and are then overridden from the "Parallel350"
			// setting, whose first two comma-separated items are the addresses and the rest
			// durations; e.g. "10,20,60,120" sets slots 0 and 1 to 60 and 120. OnTimerTick repeats
			// the same parse when it fills the entry mask.
			int []iParallelDurations = new int [32];
			for (int i = 0; i < iParallelDurations.Length; i++)
			{
				iParallelDurations [i] = 300;
			}
			string parallelPhases = config.getValueLong("Parallel350", string.Empty);
			if (parallelPhases.Length > 0)
			{
				string []arParallelPhases = parallelPhases.Split(',');
				for (int i = 2; i < arParallelPhases.Length; i++)
				{
					if (i > iParallelDurations.Length)
					{
						break;
					}
					iParallelDurations [i - 2] = Convert.ToInt32(arParallelPhases [i]);
				}
			}

			m_tabPageParallel.Controls.Add(m_entryParallel);
			// start the timer
			m_timeLastIsAlive = DateTime.Now;
			// The 500 ms timer drives all reading; OnTimerTick skips a tick while m_bInTimer is
			// above zero.
			m_timer = new System.Windows.Forms.Timer();
			m_timer.Interval = 500;
			m_timer.Enabled = true;
			m_bInTimer = 0;
			m_timer.Tick += new EventHandler(OnTimerTick);
			m_modulPanel.Controls.Add(m_buttonStart);
			m_modulPanel.Controls.Add(m_buttonStop);
			m_modulPanel.Controls.Add(m_buttonStartAll);
			m_modulPanel.Controls.Add(m_buttonStopAll);
			// is a user
			if ((m_userRights & UserRights.Users) == 0)
			{
				// Add the manual option for the single sessions
				m_modulPanel.Controls.Add(m_labelCycle);
				m_modulPanel.Controls.Add(m_upDownCycle);
				m_modulPanel.Controls.Add(m_labelSec);
				m_modulPanel.Controls.Add(m_checkManual);
				m_modulPanel.Controls.Add(m_labelManual);
				m_modulPanel.Controls.Add(m_labelMeasType);
				m_modulPanel.Controls.Add(m_comboMeasType);
				m_modulPanel.Controls.Add(m_labelInstrumentGroup);
				m_modulPanel.Controls.Add(m_comboInstrumentGroup);
			}
			else
			{
				// else set the cycle to zero
				m_upDownCycle.Value = 0;
				// Make the Display tab visible
				m_tabControl.SelectedTab = tabPageDisplay.Tab;
			}
			// load the information box
			m_modulPanel.Controls.Add(m_infoZeroing);

			// add the display of actual refrigerant and actual pressure mode
			if (m_programType == ProgramType.Universal) 
			{
				m_modulPanel.Controls.Add(m_labelRefrigerant);
				m_modulPanel.Controls.Add(m_textRefrigerant);
				m_modulPanel.Controls.Add(m_labelPressureMode);
				m_modulPanel.Controls.Add(m_textPressureMode);
			}
			m_modulPanel.Controls.Add(m_tabControl);
			
			// First layout pass before the device is opened; it runs again when the device options
			// panel is added and on every panel resize.
			OnResize(this, null);
			m_modulPanel.Resize += new EventHandler(OnResize);
			m_tabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnTabSelectionChanged);

			panel.ResumeLayout();

			// OpenDevice only constructs the device object and clears m_bConnected; the actual
			// Connect call happens in OnTimerTick.
			m_device = OpenDevice();
			m_device.LogMessage += new LogEvent(OnLogMessage);

			// Plugging in or removing a USB device triggers OnUSBChanged, which forces an
			// immediate tick with the is-alive check due at once.
			m_usbNotifier = new USBNotifier();
			m_usbNotifier.Arrived += new EventHandler(OnUSBChanged);
			m_usbNotifier.Removed += new EventHandler(OnUSBChanged);

			// The Device Control tab hosts the device's own options panel when it has one;
			// otherwise the tab is hidden.
			if (m_device.HasOnlineOptions())
			{
				// Create the panel for the onlin control of the device and add it
				m_panelOnlineOptions = m_device.CreateOnlineOptionsPanel();
				m_tabPageDeviceControl.Controls.Add(m_panelOnlineOptions);
				OnResize(this, null);
			}
			else
			{
				m_tabPageDeviceControl.Tab.Visible = false;
			}

			// Show the GUI-controls used in online
			m_buttonStart.Show();
			m_buttonStop.Show();
			ShowZeroingInfo(false);
			m_checkAddDigit.Show();
			m_labelMeasType.Show();
			m_comboMeasType.Show();
			// Instrument group controls belong to the refrigeration program; other programs also
			// hide the manual checkbox and its label.
			if (m_programType == ProgramType.Refrigeration) 
			{
				m_labelInstrumentGroup.Show();
				m_comboInstrumentGroup.Show();
			}
			else
			{
				m_labelInstrumentGroup.Hide();
				m_comboInstrumentGroup.Hide();
				m_labelManual.Hide();
				m_checkManual.Hide();
			}
			m_labelAddDigit.Show();

			// show the infobox for no connction
			m_infoNoDevice.Show();
			m_tabControl.Hide();
			m_infoNoDevice.Text = Localize.GetText(m_rm, "Infobox.ConnectDevice.Text");
			m_modulPanel.Controls.Add(m_infoNoDevice);			
			m_modulPanel.Refresh();
			// Loads graph settings, display order, input fields, instrument group and manual
			// availability for the initial measure type into session 0.
			OnMeasTypeChanged(this, EventArgs.Empty);
			// only one call to OnTimerTick (invokes instrument connection)
			OnTimerTick(this, EventArgs.Empty);
			m_infoNoDevice.Text = Localize.GetText(m_rm, "Info.NoConnection.Text");
			m_infoNoDevice.ShowButton = true;

			Cursor.Current = Cursors.Default;

			// Runs after the UI exists, because reloading fills session tables and enables the
			// export buttons.
			RestoreLog();

			return 0;
		}

		/// <summary>
		/// Restores the log.
		/// </summary>
		private void RestoreLog()
		{
			// Does nothing unless online values are backed up. For each session log present on
			// disk the user is asked; accepted files load into sessions in order of acceptance, so
			// accepting only the files of sessions 3 and 5 fills sessions 0 and 1.
			if (!m_bWriteLog) 
			{
				return;
			}
			int iSession = 0;
			for (int i = 0; i < MaxSessions; i++) 
			{
				if (File.Exists(m_strLogFile[i]))
				{
					if (Error.showQuestionText(m_rm, 18032, (i + 1).ToString()))
					{
						StreamReader fReader = new StreamReader(m_strLogFile[i], System.Text.Encoding.Default);
						TextInfo ti = System.Globalization.CultureInfo.CurrentCulture.TextInfo;
						// Lines are split on the first character of the current culture's list
						// separator, the separator OnTimerTick writes; a file written under a
						// culture with another separator does not split into columns.
						string strSepChar = ti.ListSeparator;
						bool bFirst = true;
						string strLine = fReader.ReadLine();

						// ListView.Clear removes columns as well as items, so the header line
						// rebuilds the columns from scratch.
						m_sessions[iSession].ListTable.Clear();
						while (strLine != null)
						{
							string []strVal = strLine.Split(strSepChar[0]);
							// The first line holds the column headers; every later line becomes a
							// row whose first field is the time text and whose remaining fields
							// are sub-items.
							if (bFirst)
							{
								for (int j = 0; j < strVal.Length; j++)
								{
									m_sessions[iSession].ListTable.Columns.Add(strVal[j], -2, HorizontalAlignment.Left);
								}
							}
							else
							{
								ListViewItem actualItem = new ListViewItem();
								actualItem.Text = strVal[0];
								if (strVal.Length > 1)
								{
									for (int j = 1; j < strVal.Length; j++)
									{
										actualItem.SubItems.Add(strVal[j]);
									}
								}
								m_sessions[iSession].ListTable.Items.Add(actualItem);
								int iNum = m_sessions[iSession].ListTable.Columns.Count;
								for (int j = 0; j < iNum; j++)
								{
									// A width of -2 auto-sizes each column after every added row.
									m_sessions[iSession].ListTable.Columns[j].Width = -2;
								}

								// Restored makes the next OnStartClick ask before clearing and
								// then rebuild the table and graph.
								m_sessions[iSession].Restored = true;
							}
							bFirst = false;
							strLine = fReader.ReadLine();
						}
						fReader.Close();

						m_buttonStart.Enabled = true;
						m_buttonStop.Enabled = false;
						m_buttonSaveTable.Enabled = true;
						m_infoBox.Hide();
						ShowZeroingInfo(false);

						if (m_buttonExcelTable != null)
						{
							m_buttonExcelTable.Enabled = true;
						}
						m_buttonClipboardTable.Enabled = true;
						OnProgress(-1, 100, false);
						m_bReading = false;
						// DataSaved false makes Deactivate ask whether to save the reloaded rows.
						m_sessions[iSession].DataSaved = false;
						iSession++;
					}
				}
			}
		}

		/// <summary>
		/// fills the onlinephases from the xml string
		/// </summary>
		/// <param name="strMeasureType">the name of the mesure profile</param>
		/// <param name="strXML">the xml string</param>
		/// <param name="actualSession">the online logger data</param>
		private void FillFromXML(string strMeasureType, string strXML, Session actualSession)
		{
			// A fresh array of twelve phases replaces any earlier one; the elements are structs,
			// so unset fields stay at 0, null or DateTime.MinValue. Element text is remembered and
			// applied when the element closes, to the phase indexed by the most recent Section's
			// Number attribute minus one.
			actualSession.OnlinePhases = new OnlineLoggerPhase[MaxPhases];
			int iSection = 0;
			string strElementText = string.Empty;
			if (strXML.Length > 0)
			{
				StringReader txtReader = new StringReader(strXML);
				XmlTextReader xmlReader  = new XmlTextReader(txtReader);
				// With a null resolver the reader does not resolve external entities or DTD
				// references.
				xmlReader.XmlResolver = null;

				while (xmlReader.Read())
				{
					switch (xmlReader.NodeType)
					{
						case XmlNodeType.Element:
							if (xmlReader.Name == "Section")
							{
								if (xmlReader.HasAttributes)
								{
									for (int i = 0; i < xmlReader.AttributeCount; i++) 
									{
										xmlReader.MoveToAttribute(i);
										if (xmlReader.Name == "Number") 
										{
											// Section numbers are 1-based: Number="1" writes into
											// index 0, and a number outside 1..12 makes the
											// following assignments throw
											// IndexOutOfRangeException.
											iSection = Convert.ToInt32(xmlReader.Value) - 1;
										}
									}
									xmlReader.MoveToElement();
								}
							}
							// Every start element clears the captured text, so an element with no
							// text node assigns an empty string when it closes.
							strElementText = string.Empty;
							break;
						case XmlNodeType.EndElement:
							if (xmlReader.Name.Equals("Description"))
							{
								actualSession.OnlinePhases[iSection].Description = strElementText;
								strElementText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Duration"))
							{
								// Parse failures for the integer fields Duration, Phase, Cycle and
								// Condition are swallowed, leaving the earlier value, 0 for a
								// fresh entry.
								try
								{
									actualSession.OnlinePhases[iSection].Duration = Convert.ToInt32(strElementText);
								}
								catch
								{
								}
								strElementText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Phase"))
							{
								try
								{
									actualSession.OnlinePhases[iSection].Phase = Convert.ToInt32(strElementText);
								}
								catch
								{
								}
								strElementText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Cycle"))
							{
								try
								{
									actualSession.OnlinePhases[iSection].Cycle = Convert.ToInt32(strElementText);
								}
								catch
								{
								}
								strElementText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Channel"))
							{
								actualSession.OnlinePhases[iSection].Channel = strElementText;
								strElementText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Condition"))
							{
								try
								{
									actualSession.OnlinePhases[iSection].Condition = Convert.ToInt32(strElementText);
								}
								catch
								{
								}
								strElementText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Limit"))
							{
								// Limit is parsed with the current culture's number format.
								actualSession.OnlinePhases[iSection].Limit = Convert.ToSingle(strElementText);
								strElementText = string.Empty;
							}
							else if (xmlReader.Name.Equals("Loop"))
							{
								// Only the exact text "1" turns looping on; any other content
								// turns it off.
								actualSession.OnlineLoop = (strElementText == "1");
								strElementText = string.Empty;
							}
							break;
						case XmlNodeType.Text :
							strElementText = xmlReader.Value;
							break;
						case XmlNodeType.Attribute :
							break;
						default:
							break;
					}
				}
				xmlReader.Close();
				txtReader.Close();
			}
		}
		
		/// <summary>
		/// deactivates the modul
		/// </summary>
		/// <returns>could the modul leaved</returns>
		public override bool Deactivate()
		{
			// Returns false, keeping the module active, when the timer is still busy after 31
			// waits, when the user cancels a save prompt, or when a requested save did not
			// complete; otherwise it stops all sessions, persists settings, releases the device,
			// deletes the CSV logs and disposes the controls.
			int iCount = 0;

			while (m_bInTimer > 0)
			{
				// Each pass shows a modal wait dialog, during which messages keep being processed
				// so a running tick can finish and lower m_bInTimer.
				WaitUSBDialog wait = new WaitUSBDialog();
				wait.ShowDialog();
				iCount++;
				if (iCount > 30)
				{
					return false;
				}
			}

			// Stopping first turns online mode off on the device and marks the read sessions as
			// unsaved before the save prompts.
			OnStopAllClick(this, EventArgs.Empty);

			// Parallel addresses and durations are written to the configuration even when no
			// session was started.
			SaveParallelData();


			for (int i = 0; i < MaxSessions; i++)
			{
				// Only users without the Users flag are prompted; the message gets the 1-based
				// session number, and m_iActualSession is switched so OnSaveClick saves that
				// session's table.
				if (!m_sessions[i].DataSaved && ((m_userRights & UserRights.Users) == 0))
				{
					m_iActualSession = i;
					DialogResult result = Error.showYesNoCancelText(m_modulPanel, m_rm, 18067, (i + 1).ToString()); 
					switch (result)
					{
						case DialogResult.No :
							break;
						case DialogResult.Yes :
							OnSaveClick(this, EventArgs.Empty);
							// OnSaveClick leaves DataSaved false when its location dialog is
							// cancelled or the database insert fails, which aborts leaving.
							if (!m_sessions[i].DataSaved)
							{
								Error.showInfo(m_rm, 18031);
								return false;
							}
							break;
						case DialogResult.Cancel :
						default :
							return false;
					}
				}
			}

			// save the alarm limits first
			FieldList limits = m_sessions[m_iActualSession].DisplayOrderPanel.AlarmLimits;
			string alarmData = string.Empty;
			for (int i = 0; i < limits.Count; i++)
			{
				if (i > 0) 
				{
					alarmData = alarmData + '$';
				}
				alarmData = alarmData + limits.GetFieldName(i) + '$' + limits.GetField(i);
			}
			DB.Config config = new DB.Config(m_database);
			config.setValueLong("OnlineAlarmLimits", alarmData);

			// Each used session writes its cycle in whole seconds under its own measure type, so
			// with two sessions of the same type the later session's value is the one stored.
			for (int i = 0; i < MaxSessions; i++)
			{
				if (m_sessions[i].Used)
				{
					string strMeasureType = (string)m_comboMeasType.Items[m_sessions[i].MeasTypeIndex];
					config.setValue("Online." + strMeasureType + ".Cycle", m_sessions[i].Cycle.TotalSeconds.ToString());
				}
			}

			// The measure type of the current session becomes the default for the next activation,
			// together with the manual flag.
			string strDefMeasType = (string)m_comboMeasType.Items[m_sessions[m_iActualSession].MeasTypeIndex];
			config.setValue("Online.DefaultMeasType", strDefMeasType);
			config.setValue("Online.Manual", m_checkManual.Checked ? "1" : "0");

			// Save the settings for the graph
			if (m_sessions[m_iActualSession].Graph != null)
			{
				DB.Report rep = new DB.Report(m_database);
				FieldList measTypes = MeasureTypes.ChangeToString(rep.AvailableTemplates(), m_database, m_programType);
				// The profile number is the numeric suffix of the matching template field name
				// "MeasureData.<n>", with 99 when no template matches or parsing fails; the graph
				// settings key uses this number.
				int iProfile = 99;
				try
				{
					for (int i = 0; i < measTypes.Count; i++)
					{
						if (measTypes.GetField(i) == (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex])
						{
							string strProfile = measTypes.GetFieldName(i).Replace("MeasureData.", string.Empty);
							iProfile = Convert.ToInt32(strProfile);
						}
					}
				}
				catch
				{
				}
				string key = "TGraphSettings.Online." + iProfile.ToString() + "." + Localize.Location.Name;
				config.setValueLong(key, m_sessions[m_iActualSession].Graph.Settings);
			}
			
			m_bReading = false;
			m_usbNotifier = null;

			m_device.Dispose();
			m_strOnlineConfiguration = null;

			m_timer.Enabled = false;
			m_timer = null;

			// File.Delete does not throw for a missing file, so sessions that never wrote a log
			// are fine here; logs stay on disk only when this point is not reached, and RestoreLog
			// then offers them at the next activation.
			for (int i = 0; i < MaxSessions; i++)
			{
				File.Delete(m_strLogFile[i]);
				m_strLogFile[i] = null;
			}
			m_strLogFile = null;
	
			m_modulPanel.Resize -= new EventHandler(OnResize);

			// The panel's top-level control is cast to Form; AcceptButton and CancelButton are
			// cleared so the form no longer refers to this module's buttons.
			Form parent = (Form)m_modulPanel.TopLevelControl;
			parent.AcceptButton = null;
			parent.CancelButton = null;

			m_buttonStart.Dispose();
			m_buttonStop.Dispose();
			m_buttonStartAll.Dispose();
			m_buttonStopAll.Dispose();
			m_buttonSaveTable.Dispose();
			if (m_buttonExcelTable != null) 
			{
				m_buttonExcelTable.Dispose();
			}
			m_buttonClipboardTable.Dispose();
			m_buttonExportGraphics.Dispose();
			m_buttonGraphDialog.Dispose();

			m_buttonStart = null;
			m_buttonStop = null;
			m_buttonStart = null;
			m_buttonStop = null;
			m_buttonSaveTable = null;
			m_buttonExcelTable = null;
			m_buttonClipboardTable = null;
			m_buttonExportGraphics = null;
			m_buttonGraphDialog = null;

			// Each session's table is disposed and all its control references dropped before the
			// session itself is cleared.
			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i].ListTable.Dispose();
				m_sessions[i].ListTable = null;
				m_sessions[i].PanelDisplay = null;
				m_sessions[i].Graph = null;
				m_sessions[i].EntryInputFields = null;
				m_sessions[i] = null;
			}
			if (m_tabControl != null)
			{
				m_tabControl.Tabs.Clear();
				m_tabControl.Dispose();
			}
			m_labelAddDigit = null;
			m_tabControl = null;
			m_infoNoDevice = null;
			// Clearing the panel's controls leaves it empty for the next module.
			m_modulPanel.Controls.Clear();
			m_sessions = null;
			m_comboInstrumentGroup = null;
			m_labelInstrumentGroup = null;
			return true;
		}
		#endregion		
		#region Methods

		/// <summary>
		/// the panel resize event
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnResize(object sender, EventArgs e)
		{
			// Returns early once m_buttonStart is null, the state Deactivate leaves behind.
			// Otherwise it lays out the header row from the Start/Stop buttons rightwards, then
			// sizes the tab control and every session's table, graph, display and display-order
			// panel to the module panel.
			if (m_buttonStart == null)
			{
				return;
			}
			m_buttonStartAll.Hide();
			m_buttonStopAll.Hide();
			m_labelMeasType.Left = m_buttonStop.Right + 15;
			m_labelMeasType.Top = m_buttonStop.Top + 3;

			m_labelInstrumentGroup.Left = m_labelMeasType.Left;
			m_labelInstrumentGroup.Top = m_buttonStopAll.Top + 3;
			
			// The combos start 15 pixels after the wider of the two labels so both rows line up,
			// e.g. labels ending at 300 and 320 place both combos at 335.
			int iRight = m_labelMeasType.Right;
			if (m_labelInstrumentGroup.Right > iRight)
			{
				iRight = m_labelInstrumentGroup.Right;
			}
			iRight = iRight + 15;
			m_comboMeasType.Left = iRight;
			m_comboMeasType.Top = m_buttonStop.Top;
			m_textPressureMode.Left = iRight;
			m_comboInstrumentGroup.Left = iRight;
			m_comboInstrumentGroup.Top = m_labelInstrumentGroup.Top - 3;

			m_labelCycle.Left = m_comboMeasType.Right + 15;
			m_labelCycle.Top = m_labelMeasType.Top;
			m_upDownCycle.Left = m_labelCycle.Right + 5;
			m_upDownCycle.Top = m_comboMeasType.Top;
			m_labelSec.Left = m_upDownCycle.Right + 5;
			m_labelSec.Top = m_labelCycle.Top;
		
			m_checkManual.Left = m_comboMeasType.Right + 15;
			m_checkManual.Top = m_comboInstrumentGroup.Top;
			m_labelManual.Left = m_checkManual.Right + 5;
			m_labelManual.Top = m_labelInstrumentGroup.Top;

			m_checkAddDigit.Top = m_comboMeasType.Top;
			m_checkAddDigit.Left = m_labelSec.Right + 20;
			m_labelAddDigit.Left = m_checkAddDigit.Right + 5;
			m_labelAddDigit.Top = m_checkAddDigit.Top;

			// Refrigeration and universal programs have a second header row, so the tab control
			// starts below the instrument group combo; other programs start below the zeroing box.
			switch (m_programType) 
			{
				case ProgramType.Refrigeration:
				case ProgramType.Universal:
					m_tabControl.Top = m_comboInstrumentGroup.Bottom + 14;
					break;
				default:
					m_tabControl.Top = m_infoZeroing.Bottom + 10;
					break;
			}

			m_tabControl.Width = m_modulPanel.Width - 16;
			m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 20;
			// The no-device box takes exactly the tab control's bounds, since one of the two is
			// shown at a time.
			m_infoNoDevice.Bounds = m_tabControl.Bounds;

			m_infoZeroing.Width = m_tabControl.Right - m_infoZeroing.Left;

			// layout the table tab
			for (int i = 0; i < MaxSessions; i++)
			{
				if (m_sessions[i].ListTable != null)
				{
					m_sessions[i].ListTable.Location = new Point(10, 10);
					// Tables and graphs are sized from the module panel, leaving 100 pixels plus
					// the tab top for buttons and margins.
					m_sessions[i].ListTable.Size = new Size(m_modulPanel.Width - 40, m_modulPanel.Height - 100 - m_tabControl.Top);
				}
			}

			// measurement chart
			m_buttonGraphDialog.Top = m_tabControl.Height - 60;
			m_buttonGraphDialog.Left = 10;
			m_buttonExportGraphics.Top = m_buttonGraphDialog.Top;
			m_buttonExportGraphics.Left = m_buttonGraphDialog.Right + 15;
			m_infoAlarm.Top = m_buttonExportGraphics.Top - 10;
			m_infoAlarm.Left = m_buttonExportGraphics.Right + 15;
			m_infoAlarm.Width = m_modulPanel.Width - m_infoAlarm.Left - 30;
			m_infoAlarm.Height = 40;

			// layout the chart tab
			for (int i = 0; i < MaxSessions; i++)
			{
				if (m_sessions[i].Graph != null)
				{
					m_sessions[i].Graph.Location = new Point(10, 10);
					m_sessions[i].Graph.Size = new Size(m_modulPanel.Width - 40, m_modulPanel.Height - 100 - m_tabControl.Top);
				}
			}

			// table and display control
			int iBottom = m_tabControl.Height - 60;
			// The export buttons sit 60 pixels above the tab bottom; the Clipboard button moves
			// left when there is no Excel button.
			m_buttonSaveTable.Location = new Point(10, iBottom);
			if (m_buttonExcelTable != null)
			{
				m_buttonExcelTable.Location = new Point(m_buttonSaveTable.Right + 15, iBottom);
				m_buttonClipboardTable.Left = m_buttonExcelTable.Right + 15;
			}
			else
			{
				m_buttonClipboardTable.Left = m_buttonSaveTable.Right + 15;
			}
			m_buttonClipboardTable.Top = m_buttonSaveTable.Top;
			m_infoBox.Width = m_modulPanel.Width - 40;

			m_infoMeasPhase.Top = m_buttonSaveTable.Top - 5;
			m_infoMeasPhase.Left = m_buttonClipboardTable.Right + 15;
			m_infoMeasPhase.Width = m_modulPanel.Width - m_infoMeasPhase.Left - 30;
			m_infoMeasPhase.Height = 30;

			// Layout the display order tab
			for (int i = 0; i < MaxSessions; i++)
			{
				// Every display-order panel takes the bounds of its tab page, hidden or not, so
				// switching sessions needs no new layout.
				m_sessions[i].PanelDisplayOrder.Bounds = m_tabPageDisplayOrder.Bounds;
			}

			// The save button, which is valid for the actual display selection
			m_buttonSaveDisplay.Left = 10;
			m_buttonSaveDisplay.Top = m_tabControl.Height - 60;
			m_comboDisplayType.Left = m_buttonSaveDisplay.Right + 15;
			m_comboDisplayType.Top = m_buttonSaveDisplay.Top;
			m_buttonReset.Left = m_comboDisplayType.Right + 15;
			m_buttonReset.Top = m_buttonSaveDisplay.Top;
			m_checkExtraLarge.Left = m_buttonReset.Right + 15;
			m_checkExtraLarge.Top = m_buttonSaveDisplay.Top;

			// layout the displays
			for (int i = 0; i < MaxSessions; i++)
			{
				m_sessions[i].PanelDisplay.Location = new Point(10, 10);
				m_sessions[i].PanelDisplay.Width = m_modulPanel.Width - 40;
				m_sessions[i].PanelDisplay.Height = m_modulPanel.Height - 100 - m_tabControl.Top;
			}

			int iWidth = 150;
			int iHeight = 150;
			if (m_bLargeOnlineDisplay)
			{
				// Large tiles are 400x210 on panels narrower than 1300 pixels and 560x280 from
				// 1300 up; otherwise tiles are 150x150.
				if (m_modulPanel.Width < 1300)
				{
					iWidth = 400;
					iHeight = 210;
				}
				else
				{
					iWidth = 560;
					iHeight = 280;
				}
			}
			// Tiles flow left to right and wrap when the next tile would pass the panel width;
			// with 150-pixel tiles and a 1000-pixel panel six fit per row, because the seventh
			// would end at 1050. Each tile is drawn 5 pixels smaller than its cell to leave a gap.
			for (int i = 0; i < MaxSessions; i++)
			{
				if (m_sessions[i].DisplayFields != null)
				{
					int actualX = 0;
					int actualY = 0;
					for (int j = 0; j < m_sessions[i].DisplayFields.Length; j++)
					{
						m_sessions[i].DisplayFields[j].Location = new Point(actualX, actualY);
						m_sessions[i].DisplayFields[j].Width = iWidth - 5;
						m_sessions[i].DisplayFields[j].Height = iHeight - 5;
						actualX += iWidth;
						if ((actualX + iWidth) > m_sessions[i].PanelDisplay.Width)
						{
							actualX = 0;
							actualY += iHeight;
						}
					}
				}
				m_sessions[i].DisplayOrderPanel.Width = m_tabPageDisplayOrder.Width;
				m_sessions[i].DisplayOrderPanel.Height = m_tabPageDisplayOrder.Height;
			}

			// layout the device control panel
			if (m_panelOnlineOptions != null)
			{
				m_panelOnlineOptions.Left = 10;
				m_panelOnlineOptions.Top = 10;
				m_panelOnlineOptions.Width = m_tabPageDeviceControl.Width - 24;
				m_panelOnlineOptions.Height = m_tabPageDeviceControl.Height - 24;
			}
		}

		/// <summary>
		/// Shows the zeroing info.
		/// </summary>
		/// <param name="bShow">if set to <c>true</c> [b show].</param>
		private void ShowZeroingInfo(bool bShow)
		{
			// While zeroing, the info box takes the header row's place and the setup controls are
			// hidden; afterwards they return, with the manual and instrument group controls shown
			// only for the refrigeration program.
			if (bShow)
			{
				m_infoZeroing.Show();
				m_labelCycle.Hide();
				m_upDownCycle.Hide();
				m_labelSec.Hide();
				m_labelManual.Hide();
				m_checkManual.Hide();
				m_labelMeasType.Hide();
				m_comboMeasType.Hide();
				m_labelInstrumentGroup.Hide();
				m_comboInstrumentGroup.Hide();
			}
			else
			{
				m_infoZeroing.Hide();
				m_labelCycle.Show();
				m_upDownCycle.Show();
				if (m_programType == ProgramType.Refrigeration)
				{
					m_checkManual.Show();
					m_labelManual.Show();
					m_labelInstrumentGroup.Show();
					m_comboInstrumentGroup.Show();
				}
				m_labelSec.Show();
				m_labelMeasType.Show();
				m_comboMeasType.Show();
			}
		}

		/// <summary>
		/// The Start Button is clicked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnStartClick(object sender, EventArgs e)
		{
			// Starts the session at m_iActualSession: saves the parallel settings and restarts the
			// parallel cycle at phase 1, optionally loads logger phases, compiles formulas, maps
			// display channels to instrument channels, prepares columns, log header, display tiles
			// and graph series, and switches the device to online mode when no other session is
			// running. Returns silently when not connected.
			bool bClear = true;
			int i;
			if (!m_bConnected) 
			{
				return;
			}

			// First save the data for the parallel phases
			SaveParallelData();

			// Parallel phase timing restarts from now at phase 1 on every start, including the
			// start of an additional session.
			m_timeLastPhase = DateTime.Now;
			m_iParallelPhase = 1;

			m_infoMeasPhase.Hide();

			// A save channel of 1 makes the first due read write a row even when the cycle is 0.
			m_iSaveChannel = 1;

			m_sessions[m_iActualSession].OnlinePhases = null;
			m_sessions[m_iActualSession].ActualOnlinePhase = -1;

			DB.Config config = new DB.Config(m_database);
			// Automatic mode needs a user-defined measure type with an online program: type names
			// are stored under "UserMeasType.<n>" for n from 10000 up to one below NextNumber,
			// programs under "UserMeasPgm.Online.<n>"; a program shorter than 10 characters counts
			// as missing and shows an error.
			if (!m_checkManual.Checked)
			{
				string strMeasureType = (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex];
				string strCount = config.getValueMachine("UserMeasType.NextNumber", "10000");
				int iCount = Convert.ToInt32(strCount);
				bool bOnlineLoggerDataFound = false;
				for (int j = 10000; j < iCount; j++)
				{
					string item = config.getValueMachine("UserMeasType." + j.ToString(), string.Empty);
					if (item == strMeasureType)
					{
						string strXML = config.getValueLongMachine("UserMeasPgm.Online." + j.ToString(), string.Empty);
						if (strXML.Length >= 10)
						{
							FillFromXML(item, strXML, m_sessions[m_iActualSession]);
							bOnlineLoggerDataFound = true;
						}
						break;
					}
				}
				if (!bOnlineLoggerDataFound)
				{
					Error.showError(m_modulPanel, m_rm, 18051);
					return;
				}
				m_infoMeasPhase.Text = Localize.GetText(m_rm, "Infobox.MeasureStarting.Text");
			}

			// The first start after activation clears the placeholder series that OnTimerTick
			// added on connect.
			if (m_bInit)
			{
				m_sessions[m_iActualSession].Graph.Items.Clear();
				m_bInit = false;
			}

			m_buttonStart.Enabled = false;
			// With existing rows the user is asked whether to clear them, unless the display order
			// has changed and the rows were not restored, in which case they are cleared without
			// asking.
			if (m_sessions[m_iActualSession].ListTable.Items.Count > 0)
			{
				if (!m_sessions[m_iActualSession].DisplayOrderChanged || m_sessions[m_iActualSession].Restored)
				{
					bClear = Error.showQuestion(m_rm, 18029);
				}
				else
				{
					bClear = true;
				}
			}

			if (bClear)
			{
				m_sessions[m_iActualSession].ListTable.Clear();
				m_sessions[m_iActualSession].Graph.Items.Clear();
			}

			// Old display tiles are removed from the panel and disposed because the channel set
			// may differ on this start.
			if (m_sessions[m_iActualSession].DisplayFields != null)
			{
				for (i = 0; i < m_sessions[m_iActualSession].DisplayFields.Length; i++)
				{
					m_sessions[m_iActualSession].PanelDisplay.Controls.Remove(m_sessions[m_iActualSession].DisplayFields[i]);
					m_sessions[m_iActualSession].DisplayFields[i].Dispose();
					m_sessions[m_iActualSession].DisplayFields[i] = null;
				}
				m_sessions[m_iActualSession].DisplayFields = null;
			}

			// Save Actual Value is enabled only for cycle 0, where rows are written when a save
			// channel is set rather than by time.
			m_buttonSaveDisplay.Enabled = (int)m_upDownCycle.Value == 0;

			m_iSaveChannel = 1;
		
			// Raising m_bInTimer keeps timer ticks out while the device is configured; the early
			// return, the DeviceException handler and the normal path each lower it again.
			m_bInTimer++;

			FieldList measTypes = MeasureTypes.TranslateNames(m_database, m_programType);
			// Profile number from the template field name "MeasureData.<n>", 99 when no translated
			// name matches; it selects the formula columns.
			int iProfile = 99;
			try
			{
				for (i = 0; i < measTypes.Count; i++)
				{
					if (measTypes.GetField(i) == (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex])
					{
						string strProfile = measTypes.GetFieldName(i).Replace("MeasureData.", string.Empty);
						iProfile = Convert.ToInt32(strProfile);
					}
				}
			}
			catch
			{
			}

			// Load the available formulas for this measure type
			string[] strKeys = null;
			// Extra columns for this profile are formulas stored as "source;number" under
			// "Formula.<profile>.<name>", compiled and loaded into the session; entries without
			// exactly two parts or that fail to compile leave a null slot.
			string[] strFormulaNames = config.GetAdditionalColumns(iProfile);
			if (strFormulaNames.Length > 0) 
			{
				strKeys = new string[strFormulaNames.Length];
				m_sessions[m_iActualSession].Formulas = new Module.Measurement.Formula.FormulaInterface[strFormulaNames.Length];

				for (int i1 = 0; i1 < strFormulaNames.Length; i1++)
				{
					strKeys[i1] = strFormulaNames[i1];
					string key = "Formula." + iProfile.ToString() + "." + strFormulaNames[i1];
					string strFormula = config.getValueLongMachine(key, string.Empty);
					string[] arFormula = strFormula.Split(';');
					if (arFormula.Length == 2)
					{
						FormulaTranslation formula = new FormulaTranslation(m_rm, arFormula[0], Convert.ToInt32(arFormula[1]));
						System.Reflection.Assembly ass = formula.Compile();
						if (ass != null)
						{
							m_sessions[m_iActualSession].Formulas[i1] = formula.Load(ass);
						}
					}
				}
			}
			else
			{
				strKeys = null;
				m_sessions[m_iActualSession].Formulas = null;
			}

			try
			{
				// Serial number and name are captured here and written into the protocol XML by
				// OnSaveClick.
				m_strSerialNumber = m_device.SerialNumber;
				m_strName = m_device.Name;
				m_device.OnlineValuesFreshAir = true; // Fixe Werte ab Modulstart nicht anzeigen

				if (config.SynchronizeTime)
				{
					m_device.SynchronizeTime();
				}
				m_device.AdditionalOnlineDigits = m_checkAddDigit.Checked ? 1 : 0;

				string[] channels = m_sessions[m_iActualSession].DisplayOrderPanel.DisplayChannels;
				// The saved display order is used unless it is empty or the instrument's channel
				// list differs from the last stored list; then all instrument channels are shown
				// in instrument order and the session is flagged as changed.
				// AreOnlineChannelsChanged stores the new list, so it reports a given change only
				// once.
				if (channels == null || channels.Length == 0 || AreOnlineChannelsChanged(m_strOnlineConfiguration))
				{
					channels = m_strOnlineConfiguration;
					if (channels.Length == 0)
					{
						m_buttonStart.Enabled = true;
						m_bInTimer--;
						Error.showError(m_modulPanel, m_rm, 18013);
						return;
					}
					else
					{
						m_sessions[m_iActualSession].DisplayOrderChanged = true;
					}
				}

				// A changed display order or restored rows force a clear regardless of the earlier
				// answer, and both flags are reset for the next start.
				if ((m_sessions[m_iActualSession].DisplayOrderChanged) || (m_sessions[m_iActualSession].Restored))
				{
					bClear = true;
					m_sessions[m_iActualSession].ListTable.Clear();
					m_sessions[m_iActualSession].Graph.Items.Clear();
				}
				m_sessions[m_iActualSession].DisplayOrderChanged = false;
				m_sessions[m_iActualSession].Restored = false;

				for (int i1 = 0; i1 < channels.Length; i1++)
				{
					channels[i1] = Unicode.VisibleChars(channels[i1]);
				}

				// Limits are indexed by instrument channel, not display position. A leading '#'
				// marks a lower limit: "#2.5" alarms at values of 2.5 or less, "50" at values of
				// 50 or more; missing or unparsable entries stay at float.MaxValue as an upper
				// limit.
				m_sessions[m_iActualSession].Limits = new float[m_strOnlineConfiguration.Length];
				m_sessions[m_iActualSession].UpperLimit = new bool[m_strOnlineConfiguration.Length];

				FieldList alarmLimits = m_sessions[m_iActualSession].DisplayOrderPanel.AlarmLimits;

				for (int i1 = 0; i1 < m_strOnlineConfiguration.Length; i1++)
				{
					m_sessions[m_iActualSession].Limits[i1] = float.MaxValue;
					m_sessions[m_iActualSession].UpperLimit[i1] = true;
					string strLimit = alarmLimits.GetField(m_strOnlineConfiguration[i1]);
					try
					{
						float fLimit = Convert.ToSingle(strLimit.Replace("#", string.Empty));
						m_sessions[m_iActualSession].Limits[i1] = fLimit;
						if (strLimit.StartsWith("#")) 
						{
							m_sessions[m_iActualSession].UpperLimit[i1] = false;
						}
					}
					catch
					{
					}
				}

				// Each display column maps to its instrument index, or -1 when the instrument does
				// not offer that channel; display [B, X, A] against instrument [A, B] gives [1,
				// -1, 0].
				m_sessions[m_iActualSession].DisplayToInstrumentChannel = new int[channels.Length];
				for (int i1 = 0; i1 < channels.Length; i1++)
				{
					m_sessions[m_iActualSession].DisplayToInstrumentChannel[i1] = -1;
					for (int j = 0; j < m_strOnlineConfiguration.Length; j++)
					{
						if (channels[i1] == m_strOnlineConfiguration[j])
						{
							m_sessions[m_iActualSession].DisplayToInstrumentChannel[i1] = j;
							break;
						}
					}
				}

				m_sessions[m_iActualSession].NumMeasChannels = channels.Length;
				// On a clear the session log is recreated empty even when logging is off; the
				// table gets the time column, one column per display channel and one per formula,
				// while the log header holds only the time and channel names.
				if (bClear)
				{
					StreamWriter fWriter = new StreamWriter(m_strLogFile[m_iActualSession], false, System.Text.Encoding.Default);
					TextInfo ti = System.Globalization.CultureInfo.CurrentCulture.TextInfo;
					m_sessions[m_iActualSession].ListTable.Columns.Add(m_rm.GetString("Column.DateTime.Text"), -2, HorizontalAlignment.Left);
					if (m_bWriteLog) 
					{
						fWriter.Write(m_rm.GetString("Column.DateTime.Text"));
					}
					for (int k = 0; k < channels.Length; k++)
					{
						m_sessions[m_iActualSession].ListTable.Columns.Add(channels[k], -2, HorizontalAlignment.Left);
						if (m_bWriteLog) 
						{
							fWriter.Write(ti.ListSeparator + Unicode.VisibleCharsAlways(channels[k]));
						}
					}
					if (strKeys != null)
					{
						for (int k = 0; k < strKeys.Length; k++)
						{
							m_sessions[m_iActualSession].ListTable.Columns.Add(strKeys[k], -2, HorizontalAlignment.Left);
						}
					}
					if (m_bWriteLog) 
					{
						fWriter.WriteLine();
					}
					fWriter.Close();
				}

				int allChannels = 0;
				if (strKeys != null)
				{
					allChannels = strKeys.Length;
				}
				// Tiles hold channels first and formulas after them, the same order used for table
				// columns and graph series.
				m_sessions[m_iActualSession].DisplayFields = new TDisplayField[channels.Length + allChannels];
				for (int i1 = 0; i1 < channels.Length; i1++)
				{
					m_sessions[m_iActualSession].DisplayFields[i1] = new TDisplayField();
					m_sessions[m_iActualSession].DisplayFields[i1].Unit = channels[i1];
					m_sessions[m_iActualSession].PanelDisplay.Controls.Add(m_sessions[m_iActualSession].DisplayFields[i1]);
				}
				for (int i1 = 0; i1 < allChannels; i1++)
				{
					m_sessions[m_iActualSession].DisplayFields[i1 + channels.Length] = new TDisplayField();
					m_sessions[m_iActualSession].DisplayFields[i1 + channels.Length].Unit = strKeys[i1];
					m_sessions[m_iActualSession].PanelDisplay.Controls.Add(m_sessions[m_iActualSession].DisplayFields[i1 + channels.Length]);
				}
				if (bClear)
				{
					for (int i1 = 0; i1 < channels.Length; i1++)
					{
						ArrayList list = new ArrayList();
						m_sessions[m_iActualSession].Graph.Items.Add(list, Unicode.VisibleChars(channels[i1]));
					}
					for (int i1 = 0; i1 < allChannels; i1++)
					{
						ArrayList list = new ArrayList();
						m_sessions[m_iActualSession].Graph.Items.Add(list, strKeys[i1]);
					}
					// DateTime.MaxValue marks "no read yet"; the first written read replaces it
					// with the read time, which becomes the graph's zero.
					m_sessions[m_iActualSession].TimeStart = DateTime.MaxValue;
				}
				OnResize(this, null);
				// Unless the user is an administrator, a nonzero cycle below the instrument
				// minimum is raised to it, e.g. 1 s with a minimum of 2 s becomes 2 s; 0 stays 0.
				m_iMinCycle = m_device.GetMinOnlineCycle();
				int iCycle = (int)m_upDownCycle.Value;
				// is the cycle is free, raise it to the minimum
				if (iCycle > 0 && iCycle < m_iMinCycle && !m_bAdmin)
				{
					m_upDownCycle.Value = m_iMinCycle;
				}
				// else keep the value

				m_iCycle = 1000 * (int)m_upDownCycle.Value;

				m_buttonSaveTable.Enabled = false;
				if (m_buttonExcelTable != null) 
				{
					m_buttonExcelTable.Enabled = false;
				}
				m_buttonClipboardTable.Enabled = false;
				m_buttonStop.Enabled = true;
				// Stop All becomes available only once a second session is in use.
				m_buttonStopAll.Enabled = m_sessions[1].Used;
				m_sessions[m_iActualSession].DisplayOrderPanel.Hide();
				m_infoBox.Text = Localize.GetText(m_rm, "NoDisplayOrder.Text");
				m_infoBox.Show();

				m_bOnlineReady = false;
				m_iZeroCounter = 0;

				// m_iTimerCounter counts ticks down to the next keep-alive IsOnlineReady call
				// while reading.
				m_iTimerCounter = 10;
				m_timeLast = DateTime.MinValue;
				m_timer.Interval = 500;
				m_bInTimer--;

				m_bReading = true;

				// Then any session is started only start online mode
				bool bHasStartedSessions = false;
				// Only the first started session switches the device to online mode; later
				// sessions share the running value stream.
				for (int j = 0; j < MaxSessions; j++)
				{
					if (m_sessions[j].Started)
					{
						bHasStartedSessions = true;
					}
				}
				if (!bHasStartedSessions)
				{
					m_bOnlineReady = false;
					m_device.StartOnline();
				}

				// With logger phases loaded, phase cycles are clamped like the main cycle, phase 0
				// starts now, its cycle replaces the up-down value and its phase number is sent to
				// the device.
				if (m_sessions[m_iActualSession].OnlinePhases != null) 
				{
					for (int j = 0; j < MaxPhases; j++)
					{
						int iAktC = m_sessions[m_iActualSession].OnlinePhases[j].Cycle;
						if (iAktC > 0 && iAktC < m_iMinCycle && !m_bAdmin)
						{
							m_sessions[m_iActualSession].OnlinePhases[j].Cycle = m_iMinCycle;
						}
					}

					m_sessions[m_iActualSession].OnlinePhases[0].PhaseStarted = DateTime.Now;
					m_sessions[m_iActualSession].ActualOnlinePhase = 0;
					m_upDownCycle.Value = m_sessions[m_iActualSession].OnlinePhases[0].Cycle;
					m_device.SetOnlinePhase(m_sessions[m_iActualSession].OnlinePhases[0].Phase);
				}

				// 10,000,000 ticks make one second, so an up-down value of 5 gives a 5-second
				// cycle; LastTime at MinValue makes the first tick read at once.
				m_sessions[m_iActualSession].Cycle = new TimeSpan(10000000 * (long)m_upDownCycle.Value);
				m_sessions[m_iActualSession].LastTime = DateTime.MinValue;

				m_sessions[m_iActualSession].Started = true;

				// Is any unstarted session present
				bool bStart = false;
				for (int i1 = 0; i1 < MaxSessions; i1++)
				{
					if (!m_sessions[i1].Started && m_sessions[i1].Used)
					{
						bStart = true;
					}
				}
				// Start All is enabled while some used session is not started and a second session
				// exists.
				m_buttonStartAll.Enabled = bStart && m_sessions[1].Used;
				OnStatusText(Localize.GetText(m_rm, "Label.CommentPhase" + m_iParallelPhase.ToString() + ".Text"), false);
			}
			catch (DeviceException ex)
			{
				m_buttonStart.Enabled = true;
				m_bInTimer--;
				Error.showErrorText(m_modulPanel, m_rm, 18020, ex.Message);
			}
		}

		/// <summary>
		/// start all sessions
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the event args</param>
		private void OnStartAllClick(object sender, EventArgs e)
		{
			// Starts every used, unstarted session by pointing m_iActualSession at it and calling
			// OnStartClick, then restores the selected index; the start reads the shared combos
			// and up-down, so these sessions start with the currently shown measure type and
			// cycle.
			int iSession = m_iActualSession;
			for (int i = 0; i < MaxSessions; i++)
			{
				if (!m_sessions[i].Started && m_sessions[i].Used) 
				{
					m_iActualSession = i;
					OnStartClick(this, EventArgs.Empty);
				}
			}
			m_iActualSession = iSession;
		}

		/// <summary>
		/// The Stop Button is clicked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnStopClick(object sender, EventArgs e)
		{
			// Stops only the session at m_iActualSession and re-enables Start and the export
			// buttons; the device leaves online mode only when no session remains started.
			m_sessions[m_iActualSession].Started = false;
			OnStatusText(string.Empty, false);
			OnProgress(-1, 100, false);
			m_buttonStart.Enabled = true;
			m_buttonStop.Enabled = false;
			m_buttonStartAll.Enabled = m_sessions[1].Used;

			if ((m_userRights & UserRights.Users) == 0)
			{
				m_buttonSaveTable.Enabled = true;
			}
			m_infoBox.Hide();
			ShowZeroingInfo(false);
			m_sessions[m_iActualSession].DisplayOrderPanel.Show();
			if (m_buttonExcelTable != null)
			{
				m_buttonExcelTable.Enabled = true;
			}
			m_buttonClipboardTable.Enabled = true;

			OnProgress(-1, 100, false);

			// DataSaved is cleared only while reading is on, so stopping when nothing was read
			// does not prompt for saving.
			if (m_bReading)
			{
				m_sessions[m_iActualSession].DataSaved = false;
			}

			bool bAllStopped = true;
			for (int i = 0; i < MaxSessions; i++)
			{
				if (m_sessions[i].Started)
				{
					bAllStopped = false;
				}
			}

			if (bAllStopped)
			{
				try 
				{
					m_device.StopOnline();
					m_bReading = false;
					// The call stores the current channel list and may reset the display channels;
					// DisplayOrderChanged is saved and restored around the AvailableChannels
					// assignment so that assignment leaves the flag unchanged.
					AreOnlineChannelsChanged(m_strOnlineConfiguration);
					bool change = m_sessions[m_iActualSession].DisplayOrderChanged;
					m_sessions[m_iActualSession].DisplayOrderPanel.AvailableChannels = m_strOnlineConfiguration;
					m_sessions[m_iActualSession].DisplayOrderChanged = change;
				}
				catch
				{
				}
				m_buttonStopAll.Enabled = false;
			}
			else
			{
				m_buttonStopAll.Enabled = true;
			}
		}

		/// <summary>
		/// stop all sessions
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the event args</param>
		private void OnStopAllClick(object sender, EventArgs e)
		{
			// Stops every started session by temporarily pointing m_iActualSession at it, then
			// restores the selected index.
			int iSession = m_iActualSession;
			for (int i = 0; i < MaxSessions; i++)
			{
				if (m_sessions[i].Started) 
				{
					m_iActualSession = i;
					OnStopClick(this, EventArgs.Empty);
				}
			}
			m_iActualSession = iSession;
		}

		/// <summary>
		/// opens the device
		/// </summary>
		/// <returns>the device opened</returns>
		private Obbera350 OpenDevice()
		{
			// Creates the device object from the connection, country and communication-log
			// settings without connecting; clearing m_bConnected makes the next tick perform
			// Connect.
			m_bConnected = false;
			DB.Config config = new DB.Config(m_database);
			Obbera350 dev = new Obbera350(config.Connection350, false, (Country350)config.Country350, config.LogCommunication);
			dev.OnlineValuesFreshAir = config.IsObbera350Rinse;
			return dev;
		}

		/// <summary>
		/// an usb device was connected or disconnected
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnUSBChanged(object sender, EventArgs e)
		{
			// Resetting the is-alive time to MinValue makes a connected tick send IsAlive at once,
			// so a removed device is noticed on this call; when not connected the tick tries to
			// connect. A call during a running tick returns at once through m_bInTimer.
			m_timeLastIsAlive = DateTime.MinValue;
			OnTimerTick(sender, e);
		}

		/// <summary>
		/// The Timer Event is fired
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnTimerTick(object sender, EventArgs e)
		{
			// Runs every timer interval and also from Activate and OnUSBChanged. It connects or
			// checks the link, then while reading waits for the device to be ready, decides which
			// started sessions are due, reads one value set for all of them, writes each due
			// session's row, tiles and graph, and finally advances the parallel cycle when its
			// duration has passed.
			int i, j;

			// Re-entry guard: a tick arriving while another tick or OnStartClick holds the counter
			// is skipped, and each return below lowers the counter again.
			if (m_bInTimer > 0)
			{
				return;
			}
			m_bInTimer++;

			// Is there a connection to the instrument ???
			if (!m_bConnected)
			{
				try
				{
					m_device.Connect();
					// A device reporting this specific name outside the refrigeration program is
					// refused by throwing into the catch below, which disconnects and shows the
					// no-connection box.
					if (m_device.Name == "obbera 335" && m_programType != ProgramType.Refrigeration)
					{
						throw new Exception();
					}
					m_device.SynchronizeTime();
					// fill the parallel phase data

					FieldList fields = new FieldList();

					// The parallel tab is filled with default addresses 10 and 20 and 300-second
					// phases, then with durations from the "Parallel350" setting after its two
					// address items.
					int iAddress1 = 10;
					int iAddress2 = 20;
					int []iParallelDurations = new int [32];
					for (i = 0; i < iParallelDurations.Length; i++)
					{
						iParallelDurations [i] = 300;
					}
					fields.AddField("Address1", iAddress1.ToString());
					fields.AddField("Address2", iAddress2.ToString());

					DB.Config config = new DB.Config(m_database);

					string parallelPhases = config.getValueLong("Parallel350", string.Empty);
					if (parallelPhases.Length > 0)
					{
						string []arParallelPhases = parallelPhases.Split(',');
						for (i = 2; i < arParallelPhases.Length; i++)
						{
							if (i > iParallelDurations.Length)
							{
								break;
							}
							iParallelDurations [i - 2] = Convert.ToInt32(arParallelPhases [i]);
						}
					}
					// With exactly three measuring boxes, the CAN ids of boxes 1 and 2 are read
					// into the local address variables.
					if (m_device.Messboxes.Count == 3) 
					{
						Messbox mb1 = m_device.Messboxes.GetByIndex(1) as Messbox;
						Messbox mb2 = m_device.Messboxes.GetByIndex(2) as Messbox;
						iAddress1 = mb1.CanID;
						iAddress2 = mb2.CanID;
					}
					for (i = 0; i < iParallelDurations.Length; i++)
					{
						fields.AddField("Phase" + (i + 1).ToString(), iParallelDurations[i].ToString());
					}
					// The unit labels combine "sec" with the localized comment of each phase, the
					// same texts shown in the status line when that phase is active.
					fields.AddField("Unit1", "sec (" + Localize.GetText(m_rm, "Label.CommentPhase1.Text") + ")");
					fields.AddField("Unit2", "sec (" + Localize.GetText(m_rm, "Label.CommentPhase2.Text") + ")");
					fields.AddField("Unit3", "sec (" + Localize.GetText(m_rm, "Label.CommentPhase3.Text") + ")");
					fields.AddField("Unit4", "sec (" + Localize.GetText(m_rm, "Label.CommentPhase4.Text") + ")");
					fields.AddField("Unit5", "sec (" + Localize.GetText(m_rm, "Label.CommentPhase5.Text") + ")");
					fields.AddField("Unit6", "sec (" + Localize.GetText(m_rm, "Label.CommentPhase6.Text") + ")");

					m_entryParallel.Fill(fields);

					// get the refrigerant
					try
					{
						// A failed refrigerant read clears the stored name; the text box keeps
						// whatever it showed before.
						m_strActualRefrigerant = m_device.ActualRefrigerant;
						m_textRefrigerant.Text = m_strActualRefrigerant;
					}
					catch
					{
						m_strActualRefrigerant = string.Empty;
					}
					try
					{
						m_iActualPressureMode = m_device.PressureMode;
						// Pressure modes 0 and 1 select the two localized labels; any other value
						// leaves the box unchanged, and a read failure stores -1 so OnSaveClick
						// omits the element.
						switch (m_iActualPressureMode)
						{
							case 0:
								m_textPressureMode.Text = Localize.GetText(m_rm, "Label.PressureModePAbs.Text");
								break;
							case 1:
								m_textPressureMode.Text = Localize.GetText(m_rm, "Label.PressureModePRel.Text");
								break;
						}
					}
					catch
					{
						m_iActualPressureMode = -1;
					}
					// Read all channels
					m_strOnlineConfiguration = m_device.ReadOnlineConfiguration();
					for (i = 0; i < m_strOnlineConfiguration.Length; i++)
					{
						m_strOnlineConfiguration[i] = Unicode.VisibleChars(m_strOnlineConfiguration[i]);
					}

					m_buttonStart.Enabled = true;
					m_infoNoDevice.Hide();
					m_tabControl.Show();
					m_bConnected = true;

					// switch online to true for all sessions
					for (i = 0; i < MaxSessions; i++)
					{
						// Fill the display of all available channels
						if (m_bInit && m_sessions[i].Graph.Items.Count == 0)
						{
							m_sessions[i].DisplayOrderPanel.AvailableChannels = m_strOnlineConfiguration;

							string[] channels = m_sessions[i].DisplayOrderPanel.DisplayChannels;
							if (channels == null || channels.Length == 0 || AreOnlineChannelsChanged(m_strOnlineConfiguration))
							{
								channels = m_strOnlineConfiguration;
							}

							m_sessions[i].Limits = new float[channels.Length];
							m_sessions[i].UpperLimit = new bool[channels.Length];

							for (int j1 = 0; j1 < channels.Length; j1++)
							{
								m_sessions[i].UpperLimit[j1] = true;
								m_sessions[i].Limits[j1] = float.MaxValue;
								ArrayList list = new ArrayList();
								m_sessions[i].Graph.Items.Add(list, Unicode.VisibleChars(channels[j1]));
							}
						}
					}
			
				}
				catch
				{
					// Any connect failure, including the refused name, disconnects, hides the
					// tabs, shows the configure button and slows retries to 5000 ms; the interval
					// goes back to 500 ms in OnStartClick.
					m_device.Disconnect();
					m_buttonStart.Enabled = false;
					m_tabControl.Hide();
					m_infoNoDevice.Show();
					m_infoNoDevice.ShowButton = true;
					m_bConnected = false;
					m_bInTimer--;
					m_timer.Interval = 5000;
					return;
				}
			}
			else
			{
				// every 5 seconds send an Is-Alive to the instrument (rinse valve!)
				try
				{
					// While connected, IsAlive is sent once more than 5 seconds have passed since
					// the last one.
					TimeSpan timeLastIsAlive = DateTime.Now - m_timeLastIsAlive;
					if (timeLastIsAlive.TotalSeconds > 5)
					{
						m_device.IsAlive();
						m_timeLastIsAlive = DateTime.Now;
					}
				}
				catch
				{
					// A failed IsAlive stops the current session and drops to the disconnected
					// state; the next tick tries Connect again.
					OnStopClick(this, EventArgs.Empty);
					m_buttonStart.Enabled = false;
					m_device.Disconnect();
					m_tabControl.Hide();
					m_infoNoDevice.Show();
					m_infoNoDevice.ShowButton = true;
					m_bConnected = false;
					m_bInTimer--;
					m_timer.Interval = 5000;
					return;
				}
			}

			// at records how far the reading block got; the catch appends it to the error as
			// "(code N)".
			int at = 0;

			if (m_bReading)
			{
				m_iTimerCounter--;
				DateTime now = DateTime.Now;
				TimeSpan epsilon = new TimeSpan(0, 0, 0, 0, 100);
				try
				{
					if (!m_bOnlineReady)
					{
						// Until the device reports ready, each tick only advances a 32-step
						// progress indicator, e.g. the 40th waiting tick shows step 8 of 32, shows
						// the zeroing box and returns without reading.
						m_bOnlineReady = m_device.IsOnlineReady();
						if (!m_bOnlineReady)
						{
							// if not, only update waiting window
							m_iZeroCounter++;
							OnProgress(m_iZeroCounter % 32, 32, false);
							ShowZeroingInfo(true);
							m_bInTimer--;
							return;
						}
						else
						{
							ShowZeroingInfo(false);
							OnProgress(-1, 100, false);
						}
					}

					at = 1;
					// After 10 ticks without a read, about 5 seconds at 500 ms, IsOnlineReady is
					// called as a keep-alive with errors ignored.
					if (m_iTimerCounter <= 0)
					{
						try 
						{
							m_device.IsOnlineReady();
						} 
						catch 
						{
						}
							
						m_iTimerCounter = 10;
					}

					at = 101;
					// The clamp repeats here because the user can edit the up-down while sessions
					// run.
					int iCycle = (int)m_upDownCycle.Value;
					at = 102;
					if (iCycle > 0 && iCycle < m_iMinCycle && !m_bAdmin)
					{
						iCycle = m_iMinCycle;
						m_upDownCycle.Value = iCycle;
					}
					at = 103;
					m_buttonSaveDisplay.Enabled = (iCycle == 0);
					// Encodes the session index and array length, e.g. session 3 of 9 gives code
					// 10309.
					at = 10000 + 100 * m_iActualSession + m_sessions.Length;
					// The selected session takes its cycle from the up-down on every tick, so
					// editing the value while running changes only that session's cycle.
					m_sessions[m_iActualSession].Cycle = new TimeSpan(10000000 * (long)m_upDownCycle.Value);
					at = 2;

					// are active sessions there; if any are alive set to true
					bool bGetData = false;
					// A started session is due when its last read time plus its cycle, less 100 ms
					// tolerance, is not in the future; when the selected cycle iCycle is 0, every
					// started session is due on every tick.
					for (i = 0; i < MaxSessions; i++)
					{
						at = 2000 + i;
						if (m_sessions[i].Started)
						{
							if (iCycle != 0)
							{
								if ((m_sessions[i].LastTime + m_sessions[i].Cycle - epsilon) <= now) 
								{
									bGetData = true;
									m_sessions[i].Required = true;
								}
							}
							else 
							{
								bGetData = true;
								m_sessions[i].Required = true;
							}

							at = 2100 + i;
							// For the selected session with logger phases, progress shows elapsed
							// seconds of the current phase against its duration, stored in
							// minutes: Duration 2 gives 1,200,000,000 ticks, i.e. 120 seconds.
							if ((i == m_iActualSession) && (m_sessions[i].OnlinePhases != null)) 
							{
								// Is a logger measure type definied
								int iPhase = m_sessions[i].ActualOnlinePhase;
								at = 2200 + i;
								DateTime phaseStarted = m_sessions[i].OnlinePhases[iPhase].PhaseStarted;
								at = 2300 + i;
								TimeSpan durationPhase = new TimeSpan(10L * 60 * 1000 * 1000 * m_sessions[i].OnlinePhases[iPhase].Duration);
								at = 2400 + i;
								TimeSpan timeActualPhase = now - phaseStarted;
								at = 2500 + i;
								OnProgress((int)timeActualPhase.TotalSeconds, (int)durationPhase.TotalSeconds, true);
								at = 2600 + i;
							}
						}
					}
					at = 3;
					if (bGetData)
					{
						string []arVal = new string[] {};

						at = 3000;
						// The timer is stopped during the blocking read. On failure the link is
						// rebuilt: disconnect, close the shared serial port, wait 5 seconds on the
						// UI thread, reconnect and restart online mode, leaving arVal empty for
						// this tick.
						m_timer.Enabled = false;
						try
						{
							arVal = m_device.ReadOnlineValues();
						}
						catch 
						{
							OnLogMessage(LogType.Standard, 4711, "****** ReadOnlineValues failed, trying to reconnect ******");
								
							m_device.Disconnect();
							RS232 serial = RS232.Instance;
							serial.Close();
							Thread.Sleep(5000);
							m_device.Connect();
							m_device.StartOnline();
						}
						m_timer.Enabled = true;

						at = 4;
						for (i = 0; i < MaxSessions; i++)
						{
							if (m_sessions[i].Required)
							{
								// The first read, or any read with a zero cycle, sets LastTime to
								// now; otherwise LastTime steps in whole cycles. With a 5 s cycle,
								// LastTime 10:00:00 and now 10:00:12.3 it becomes 10:00:10, so the
								// next read is due from 10:00:14.9.
								if ((m_sessions[i].LastTime == DateTime.MinValue) || (m_sessions[i].Cycle.TotalSeconds == 0))
								{
									m_sessions[i].LastTime = now;
								}
								else 
								{
									m_sessions[i].LastTime = m_sessions[i].LastTime + m_sessions[i].Cycle;
									while ((m_sessions[i].LastTime + m_sessions[i].Cycle - epsilon) <= now) 
									{
										m_sessions[i].LastTime = m_sessions[i].LastTime + m_sessions[i].Cycle;
									}
								}

								// Is a phase start defined and a phase is running
								if (m_sessions[i].OnlinePhases != null) 
								{
									// Analyze the online data for connditions to start the next phase
									string strChannel = m_sessions[i].OnlinePhases[m_sessions[i].ActualOnlinePhase].Channel;
									// If the current logger phase watches a channel, the reading
									// at the matching instrument index is compared with Limit:
									// condition 0 resets PhaseStarted to MinValue when the value
									// is above the limit, condition 1 when it is below; e.g.
									// condition 0, limit 5, reading 7 resets it.
									if ((strChannel != null) && (strChannel.Length > 0))
									{
										for (int k = 0; k < m_strOnlineConfiguration.Length; k++)
										{
											if (strChannel == m_strOnlineConfiguration[k])
											{
												try 
												{
													float fValue = Convert.ToSingle(arVal[k]);
													float fCondition = m_sessions[i].OnlinePhases[m_sessions[i].ActualOnlinePhase].Limit;
													switch (m_sessions[i].OnlinePhases[m_sessions[i].ActualOnlinePhase].Condition)
													{
														case 0:	// fValue < fCondition
															if (fValue > fCondition)
															{
																m_sessions[i].OnlinePhases[m_sessions[i].ActualOnlinePhase].PhaseStarted = DateTime.MinValue;
															}
															break;
														case 1: // fValue > fCondition
															if (fValue < fCondition)
															{
																m_sessions[i].OnlinePhases[m_sessions[i].ActualOnlinePhase].PhaseStarted = DateTime.MinValue;
															}
															break;
														default:
															break;
													}
												}
												catch
												{
												}
											}
										}
									}
								}
								
								at = 5;
								// Each instrument value is checked against its limit; hits are
								// flagged per channel in bLimits and any hit sets bAlarm. Values
								// that fail to parse, such as "-" or starred readings, raise no
								// alarm.
								bool[] bLimits = new bool[m_sessions[i].Limits.Length];
								bool bAlarm = false;
								for (j = 0; j < m_sessions[i].Limits.Length; j++)
								{
									bLimits[j] = false;
									try
									{
										float fVal = Convert.ToSingle(arVal[j]);
										if (m_sessions[i].UpperLimit[j])
										{
											if (fVal >= m_sessions[i].Limits[j])
											{
												bAlarm = true;
												bLimits[j] = true;
											}
										}
										else
										{
											if (fVal <= m_sessions[i].Limits[j])
											{
												bAlarm = true;
												bLimits[j] = true;
											}
										}
									}
									catch
									{
									}
								}
								at = 6;
								// The alarm box on the chart tab reflects only the selected
								// session.
								if (i == m_iActualSession) 
								{
									if (bAlarm) 
									{
										m_infoAlarm.Show();
									}
									else
									{
										m_infoAlarm.Hide();
									}
								}
	
								at = 7;
								// measValues maps each table column header to its raw reading,
								// plus "Phase" holding the current save channel; each paired
								// "(10)"/"(20)" channel then adds a k value and a single plain
								// value for the formulas.
								int numFormulas = 0;
								string[] arvalFormula = null;
								if (m_sessions[i].Formulas != null)
								{
									numFormulas = m_sessions[i].Formulas.Length;
									arvalFormula = new string[numFormulas];
									for (int j1 = 0; j1 < numFormulas; j1++)
									{
										arvalFormula[j1] = "-";
									}
									try
									{
										FieldList measValues = new FieldList();
										for (int j1 = 0; j1 < m_sessions[i].DisplayToInstrumentChannel.Length; j1++)
										{
											int iInstrument = m_sessions[i].DisplayToInstrumentChannel[j1];
											if (iInstrument >= 0)
											{
												measValues.AddField(m_sessions[i].ListTable.Columns[j1 + 1].Text, arVal[m_sessions[i].DisplayToInstrumentChannel[j1]]);
											}
										}
										measValues.AddField("Phase", m_iSaveChannel.ToString());
										float fVal10 = float.NaN;
										float fVal20 = float.NaN;
										float fO2Diff = float.NaN;
										try
										{
											fVal10 = Convert.ToSingle(measValues.GetField("% O2 (10)"));
										}
										catch
										{
										}
										try
										{
											fVal20 = Convert.ToSingle(measValues.GetField("% O2 (20)"));
										}
										catch
										{
										}
										try
										{
											if (!float.IsNaN(fVal10) && !float.IsNaN(fVal20))
											{
												// With readings 20.9 and 20.5 the difference 0.4
												// divided by 0.2 gives "2.000"; values are formatted
												// with three decimals in the current culture.
												fO2Diff = Math.Abs(fVal10 - fVal20) / 0.2f;
											}
										}
										catch
										{
										}
										// The k value is "-" whenever either conversion threw.
										// Save channels up to 3 take the "(10)" reading as the
										// plain value, higher ones the "(20)" reading.
										measValues.AddField("kO2", float.IsNaN(fO2Diff) ? "-" : fO2Diff.ToString("F3"));
										if (m_iSaveChannel <= 3)
										{
											measValues.AddField("O2", measValues.GetField("% O2 (10)")); 
										}
										else
										{
											measValues.AddField("O2", measValues.GetField("% O2 (20)"));
										}

										fVal10 = float.NaN;
										fVal20 = float.NaN;
										float fMean;
										float fCODiff = float.NaN;
										try
										{
											fVal10 = Convert.ToSingle(measValues.GetField("ppm CO (10)"));
										}
										catch
										{
										}
										try
										{
											fVal20 = Convert.ToSingle(measValues.GetField("ppm CO (20)"));
										}
										catch
										{
										}
										try
										{
											if (!float.IsNaN(fVal10) && !float.IsNaN(fVal20))
											{
												// Three ranges by mean: readings 50 and 70 give mean
												// 60, so 20/10 = 2.000; readings 900 and 1100 give
												// mean 1000, so 200/(0.05*1000) = 4.000; from a mean
												// of 2000 the divisor is 0.1 times the mean.
												fMean = (fVal10 + fVal20) / 2f;
												if (fMean < 200f)
												{
													fCODiff = Math.Abs(fVal10 - fVal20) / 10f;
												}
												else if (fMean < 2000f)
												{
													fCODiff = Math.Abs(fVal10 - fVal20) / (0.05f * fMean);
												}
												else
												{
													fCODiff = Math.Abs(fVal10 - fVal20) / (0.1f * fMean);
												}
											}
										}
										catch
										{
										}
										measValues.AddField("kCO", float.IsNaN(fCODiff) ? "-" : fCODiff.ToString("F3"));
										if (m_iSaveChannel <= 3)
										{
											measValues.AddField("CO", measValues.GetField("ppm CO (10)")); 
										}
										else
										{
											measValues.AddField("CO", measValues.GetField("ppm CO (20)"));
										}

										fVal10 = float.NaN;
										fVal20 = float.NaN;
										float fNODiff = float.NaN;
										try
										{
											fVal10 = Convert.ToSingle(measValues.GetField("ppm NO (10)"));
										}
										catch
										{
										}
										try
										{
											fVal20 = Convert.ToSingle(measValues.GetField("ppm NO (20)"));
										}
										catch
										{
										}
										try
										{
											if (!float.IsNaN(fVal10) && !float.IsNaN(fVal20))
											{
												// Same three-range scheme as above with a first
												// boundary of 100 and a divisor of 5 below it, e.g.
												// 40 and 50 give 10/5 = 2.000.
												fMean = (fVal10 + fVal20) / 2f;
												if (fMean < 100f)
												{
													fNODiff = Math.Abs(fVal10 - fVal20) / 5f;
												}
												else if (fMean < 2000f)
												{
													fNODiff = Math.Abs(fVal10 - fVal20) / (0.05f * fMean);
												}
												else
												{
													fNODiff = Math.Abs(fVal10 - fVal20) / (0.1f * fMean);
												}
											}
										}
										catch
										{
										}
										measValues.AddField("kNO", float.IsNaN(fNODiff) ? "-" : fNODiff.ToString("F3"));
										if (m_iSaveChannel <= 3)
										{
											measValues.AddField("NO", measValues.GetField("ppm NO (10)")); 
										}
										else
										{
											measValues.AddField("NO", measValues.GetField("ppm NO (20)"));
										}

										fVal10 = float.NaN;
										fVal20 = float.NaN;
										float fSO2Diff = float.NaN;
										try
										{
											fVal10 = Convert.ToSingle(measValues.GetField("ppm SO2 (10)"));
										}
										catch
										{
										}
										try
										{
											fVal20 = Convert.ToSingle(measValues.GetField("ppm SO2 (20)"));
										}
										catch
										{
										}
										try
										{
											if (!float.IsNaN(fVal10) && !float.IsNaN(fVal20))
											{
												// Same boundaries and divisors as the previous pair:
												// below a mean of 100 the difference is divided by
												// 5, up to 2000 by 5 percent of the mean, above by
												// 10 percent.
												fMean = (fVal10 + fVal20) / 2f;
												if (fMean < 100f)
												{
													fSO2Diff = Math.Abs(fVal10 - fVal20) / 5f;
												}
												else if (fMean < 2000f)
												{
													fSO2Diff = Math.Abs(fVal10 - fVal20) / (0.05f * fMean);
												}
												else
												{
													fSO2Diff = Math.Abs(fVal10 - fVal20) / (0.1f * fMean);
												}
											}
										}
										catch
										{
										}
										measValues.AddField("kSO2", float.IsNaN(fSO2Diff) ? "-" : fSO2Diff.ToString("F3"));
										if (m_iSaveChannel <= 3)
										{
											measValues.AddField("SO2", measValues.GetField("ppm SO2 (10)")); 
										}
										else
										{
											measValues.AddField("SO2", measValues.GetField("ppm SO2 (20)"));
										}

										fVal10 = float.NaN;
										fVal20 = float.NaN;
										float fNO2Diff = float.NaN;
										try
										{
											fVal10 = Convert.ToSingle(measValues.GetField("ppm NO2 (10)"));
										}
										catch
										{
										}
										try
										{
											fVal20 = Convert.ToSingle(measValues.GetField("ppm NO2 (20)"));
										}
										catch
										{
										}
										try
										{
											if (!float.IsNaN(fVal10) && !float.IsNaN(fVal20))
											{
												// Only two ranges here: below a mean of 100 the
												// difference is divided by 5, otherwise by 5 percent
												// of the mean, e.g. 190 and 210 give 20/10 = 2.000.
												fMean = (fVal10 + fVal20) / 2f;
												if (fMean < 100f)
												{
													fNO2Diff = Math.Abs(fVal10 - fVal20) / 5f;
												}
												else
												{
													fNO2Diff = Math.Abs(fVal10 - fVal20) / (0.05f * fMean);
												}
											}
										}
										catch
										{
										}
										measValues.AddField("kNO2", float.IsNaN(fNO2Diff) ? "-" : fNO2Diff.ToString("F3"));
										if (m_iSaveChannel <= 3)
										{
											measValues.AddField("NO2", measValues.GetField("ppm NO2 (10)")); 
										}
										else
										{
											measValues.AddField("NO2", measValues.GetField("ppm NO2 (20)"));
										}

										fVal10 = float.NaN;
										fVal20 = float.NaN;
										float fCLI2Diff = float.NaN;
										try
										{
											fVal10 = Convert.ToSingle(measValues.GetField("% CO2i (10)"));
										}
										catch
										{
										}
										try
										{
											fVal20 = Convert.ToSingle(measValues.GetField("% CO2i (20)"));
										}
										catch
										{
										}
										try
										{
											if (!float.IsNaN(fVal10) && !float.IsNaN(fVal20))
											{
												// The divisor grows with the mean: readings 10 and
												// 11 give mean 10.5 and 1/(0.105+0.3), about 2.469;
												// from a mean of 25 the divisor is 0.015 times the
												// mean plus 0.5.
												fMean = (fVal10 + fVal20) / 2f;
												if (fMean < 25f)
												{
													fCLI2Diff = Math.Abs(fVal10 - fVal20) / (0.01f * fMean + 0.3f);
												}
												else
												{
													fCLI2Diff = Math.Abs(fVal10 - fVal20) / (0.015f * fMean + 0.5f);
												}
											}
										}
										catch
										{
										}
										measValues.AddField("kCO2i", float.IsNaN(fCLI2Diff) ? "-" : fCLI2Diff.ToString("F3"));
										if (m_iSaveChannel <= 3)
										{
											measValues.AddField("CO2i", measValues.GetField("% CO2i (10)")); 
										}
										else
										{
											measValues.AddField("CO2i", measValues.GetField("% CO2i (20)"));
										}

										fVal10 = float.NaN;
										fVal20 = float.NaN;
										float fHDiff = float.NaN;
										try
										{
											fVal10 = Convert.ToSingle(measValues.GetField("ppm H2 (10)"));
										}
										catch
										{
										}
										try
										{
											fVal20 = Convert.ToSingle(measValues.GetField("ppm H2 (20)"));
										}
										catch
										{
										}
										try
										{
											if (!float.IsNaN(fVal10) && !float.IsNaN(fVal20))
											{
												// Below a mean of 40 the difference is divided by 2,
												// otherwise by 5 percent of the mean, e.g. 100 and
												// 110 give 10/5.25, about 1.905.
												fMean = (fVal10 + fVal20) / 2f;
												if (fMean < 40f)
												{
													fHDiff = Math.Abs(fVal10 - fVal20) / 2f;
												}
												else
												{
													fHDiff = Math.Abs(fVal10 - fVal20) / (0.05f * fMean);
												}
											}
										}
										catch
										{
										}
										measValues.AddField("kH2", float.IsNaN(fHDiff) ? "-" : fHDiff.ToString("F3"));
										if (m_iSaveChannel <= 3)
										{
											measValues.AddField("H2", measValues.GetField("ppm H2 (10)")); 
										}
										else
										{
											measValues.AddField("H2", measValues.GetField("ppm H2 (20)"));
										}

										fVal10 = float.NaN;
										fVal20 = float.NaN;
										float fNOxDiff = float.NaN;
										try
										{
											fVal10 = Convert.ToSingle(measValues.GetField("ppm NOx (10)"));
										}
										catch
										{
										}
										try
										{
											fVal20 = Convert.ToSingle(measValues.GetField("ppm NOx (20)"));
										}
										catch
										{
										}
										try
										{
											if (!float.IsNaN(fVal10) && !float.IsNaN(fVal20))
											{
												// Same three-range scheme as the earlier 100/2000
												// pairs.
												fMean = (fVal10 + fVal20) / 2f;
												if (fMean < 100f)
												{
													fNOxDiff = Math.Abs(fVal10 - fVal20) / 5f;
												}
												else if (fMean < 2000f)
												{
													fNOxDiff = Math.Abs(fVal10 - fVal20) / (0.05f * fMean);
												}
												else
												{
													fNOxDiff = Math.Abs(fVal10 - fVal20) / (0.1f * fMean);
												}
											}
										}
										catch
										{
										}
										measValues.AddField("kNOx", float.IsNaN(fNOxDiff) ? "-" : fNOxDiff.ToString("F3"));
										if (m_iSaveChannel <= 3)
										{
											measValues.AddField("NOx", measValues.GetField("ppm NOx (10)")); 
										}
										else
										{
											measValues.AddField("NOx", measValues.GetField("ppm NOx (20)"));
										}

										// The session's input field values are added to measValues
										// so formulas can refer to them as well.
										m_sessions[i].EntryInputFields.Read(measValues);

										// Any exception from a formula ends evaluation for this
										// row, leaving the remaining results at "-".
										for (int j1 = 0; j1 < numFormulas; j1++)
										{
											arvalFormula[j1] = m_sessions[i].Formulas[j1].Evaluate(measValues);
										}
									}
									catch
									{
									}
								} 
	
								at = 8;
								// A row is written when the cycle is nonzero or a save channel is
								// pending; the log is opened in append mode for each row even when
								// logging is off, which creates the file if needed.
								if ((iCycle > 0) || (m_iSaveChannel != 0))
								{
									StreamWriter fWriter = new StreamWriter(m_strLogFile[i], true, System.Text.Encoding.Default);
									TextInfo ti = System.Globalization.CultureInfo.CurrentCulture.TextInfo;
									ListViewItem Item = new ListViewItem();
									// The time is written with the "G" format of the current
									// culture, which RestoreLog and OnSaveClick read back.
									Item.Text = m_sessions[i].LastTime.ToString("G");
									if (m_bWriteLog)
									{
										fWriter.Write(Item.Text);
									}
									for (j = 0; j < m_sessions[i].DisplayToInstrumentChannel.Length; j++)
									{
										int iInstrument = m_sessions[i].DisplayToInstrumentChannel[j];
										// An unmapped display column gets an empty cell; readings
										// with a leading '*' are shown in italics without the
										// star, and alarmed ones in red. OnSaveClick turns italic
										// cells into Diluted="1".
										if (iInstrument < 0)
										{
											Item.SubItems.Add(string.Empty);
										}
										else
										{
											string strVal = "-";
											if (iInstrument < arVal.Length) 
											{
												strVal = arVal[m_sessions[i].DisplayToInstrumentChannel[j]];
											}
											if (m_bWriteLog)
											{
												fWriter.Write(ti.ListSeparator + strVal);
											}
											if (strVal.StartsWith("*") || bLimits[iInstrument])
											{
												ListViewItem.ListViewSubItem cell = new ListViewItem.ListViewSubItem(Item, strVal);
												if (strVal.StartsWith("*"))
												{
													cell.Text = strVal.Substring(1); 
													cell.Font = new Font(m_sessions[i].ListTable.Font, FontStyle.Italic);
												}
												else
												{
													cell.Text = strVal;
												}
												if (bLimits[iInstrument])
												{
													cell.BackColor = Color.Red;
												}

												// Per-cell fonts and colors only take effect once
												// the item stops applying its own style to its
												// sub-items.
												Item.UseItemStyleForSubItems = false;
												Item.SubItems.Add(cell);
											}
											else
											{
												Item.SubItems.Add(strVal);
											}
										}
									}
									for (int k = 0; k < numFormulas; k++)
									{
										Item.SubItems.Add(arvalFormula[k]);
									}
									m_sessions[i].ListTable.Items.Add(Item);
									m_sessions[i].ListTable.EnsureVisible(m_sessions[i].ListTable.Items.Count - 1);
									if (m_bWriteLog) 
									{
										fWriter.WriteLine();
									}
									fWriter.Close();
								}
								// After the first written session the save channel is 0, so with
								// cycle 0 the other due sessions of this tick write no row; it is
								// set again to the phase number at the end of the tick.
								m_iSaveChannel = 0;
								// Columns are auto-sized only for the first 20 rows, so later rows
								// do not resize them.
								if (m_sessions[i].ListTable.Items.Count < 20)
								{
									int iNum = m_sessions[i].ListTable.Columns.Count;
									for (int jj = 0; jj < iNum; jj++)
									{
										m_sessions[i].ListTable.Columns[jj].Width = -2;
									}
								}

								at = 9;
								if (m_sessions[i].DisplayFields != null)
								{
									// Tiles follow display positions and receive the raw reading,
									// the display type from the combo and a red or white
									// background from the alarm flags.
									for (int j1 = 0; j1 < m_sessions[i].DisplayToInstrumentChannel.Length; j1++)
									{
										int iInstrument = m_sessions[i].DisplayToInstrumentChannel[j1];
										if ((iInstrument >= 0) && (iInstrument < arVal.Length))
										{
											if (bLimits[iInstrument])
											{
												m_sessions[i].DisplayFields[j1].BackColor = Color.Red;
											}
											else
											{
												m_sessions[i].DisplayFields[j1].BackColor = Color.White;
											}
											m_sessions[i].DisplayFields[j1].Type = m_comboDisplayType.SelectedIndex;
											m_sessions[i].DisplayFields[j1].Value = arVal[m_sessions[i].DisplayToInstrumentChannel[j1]];
										}
									}
									for (int j1 = 0; j1 < numFormulas; j1++)
									{
										m_sessions[i].DisplayFields[j1 + m_sessions[i].DisplayToInstrumentChannel.Length].Type = m_comboDisplayType.SelectedIndex;
										m_sessions[i].DisplayFields[j1 + m_sessions[i].DisplayToInstrumentChannel.Length].Value = arvalFormula[j1];
									}
								}

								bool bZoomed = m_sessions[i].Graph.IsZoomed;
								at = 10;
								if (m_sessions[i].TimeStart == DateTime.MaxValue)
								{ 
									m_sessions[i].TimeStart = now;
								}
								TimeSpan timeValue = now - m_sessions[i].TimeStart;
								// The graph's x value is minutes since the first read, e.g. 90
								// seconds gives 1.5.
								double dTimeValue = timeValue.TotalMinutes;

								if (!bZoomed)
								{
									m_sessions[i].Graph.SetScaleX(m_sessions[i].TimeStart, dTimeValue);
								}
								// Series follow display order, channels first and then formulas;
								// unmapped channels are skipped. For formula series the index is
								// stored negative: series len+k gives -k-1, which the lookup below
								// turns back into formula k.
								for (int j1 = 0; j1 < m_sessions[i].DisplayToInstrumentChannel.Length + numFormulas; j1++)
								{
									int iInstrument = 0;
									if (j1 < m_sessions[i].DisplayToInstrumentChannel.Length) 
									{
										iInstrument = m_sessions[i].DisplayToInstrumentChannel[j1];
										if (iInstrument < 0)
										{
											continue;
										}
									}
									else
									{
										iInstrument = m_sessions[i].DisplayToInstrumentChannel.Length - j1 - 1;
									}

									TGraphItem item = null;
									try
									{
										item = m_sessions[i].Graph.Items[j1];
									}
									catch
									{
									}
									ArrayList list = item.Graph;
									double dMinVal = item.MinValue;
									double dMaxVal = item.MaxValue;
									try
									{
										string strValue = "-";
										if (iInstrument < 0)
										{
											strValue = arvalFormula[-1 - iInstrument];
										}
										else if (iInstrument < arVal.Length) 
										{
											strValue = arVal[iInstrument];
										}
										if (strValue.StartsWith("*"))
										{
											strValue = strValue.Substring(1);
										}

										// The value is plotted after any leading '*' is removed;
										// unparsable readings add no point.
										double dValue = Convert.ToDouble(strValue);
										if (dValue < dMinVal)
										{
											dMinVal = dValue;
										}
										if (dValue > dMaxVal)
										{
											dMaxVal = dValue;
										}
										if (item.Autoscale)
										{
											item.MinValue = dMinVal;
											item.MaxValue = dMaxVal;
										}
										list.Add(dTimeValue);
										list.Add(dValue);
                
										int j11 = 0;
										// The y-scale step follows the reading's decimals: "12.34"
										// has its separator at 2 of 5 characters, giving -2 and a
										// step of 0.01; without a separator the step is 1.
										int ip = strValue.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
										if (ip >= 0) 
										{
											j11 = ip - strValue.Length + 1;
										}
										// Autoscaled series adjust their y range only while the
										// user has not zoomed.
										if (item.Autoscale && !bZoomed)
										{
											item.SetYScale(dMinVal, dMaxVal, Math.Pow(10, j11));
										}
									}
									catch
									{
									}
								}
								m_sessions[i].Graph.Invalidate();
								m_sessions[i].Required = false;
							}
						}
						m_iTimerCounter = 10;
						m_timeLast = now;
						m_modulPanel.Refresh();
					}

					at = 11;
					// Elapsed seconds of the current parallel phase drive the progress bar against
					// its configured duration; phase 1 uses the first duration. Once the duration
					// has passed the phase advances, 6 wrapping back to 1, e.g. a 60-second phase
					// changes on the first tick after 60 s.
					int iLastParallelPhase = (int)(DateTime.Now - m_timeLastPhase).TotalSeconds;
					OnProgress(iLastParallelPhase, m_iPhaseDurations [m_iParallelPhase - 1], true);
					if (m_timeLastPhase.AddSeconds(m_iPhaseDurations [m_iParallelPhase - 1]) < DateTime.Now)
					{
						// Each step assigns CanID and then StatusBox, first for m_iAddress1 and
						// then for m_iAddress2; phase 3 sets Messbox2 on the first address, phase
						// 6 on the second, the other steps Messbox1 on both.
						switch (m_iParallelPhase) 
						{
							case 1:
								m_device.CanID = m_iAddress1;
								m_device.StatusBox = StatusBox.Messbox1;
								m_device.CanID = m_iAddress2;
								m_device.StatusBox = StatusBox.Messbox1;
								m_iParallelPhase = 2;
								break;
							case 2:
								m_device.CanID = m_iAddress1;
								m_device.StatusBox = StatusBox.Messbox1;
								m_device.CanID = m_iAddress2;
								m_device.StatusBox = StatusBox.Messbox1;
								m_iParallelPhase = 3;
								break;
							case 3:
								m_device.CanID = m_iAddress1;
								m_device.StatusBox = StatusBox.Messbox2;
								m_device.CanID = m_iAddress2;
								m_device.StatusBox = StatusBox.Messbox1;
								m_iParallelPhase = 4;
								break;
							case 4:
								m_device.CanID = m_iAddress1;
								m_device.StatusBox = StatusBox.Messbox1;
								m_device.CanID = m_iAddress2;
								m_device.StatusBox = StatusBox.Messbox1;
								m_iParallelPhase = 5;
								break;
							case 5:
								m_device.CanID = m_iAddress1;
								m_device.StatusBox = StatusBox.Messbox1;
								m_device.CanID = m_iAddress2;
								m_device.StatusBox = StatusBox.Messbox1;
								m_iParallelPhase = 6;
								break;
							case 6:
								m_device.CanID = m_iAddress1;
								m_device.StatusBox = StatusBox.Messbox1;
								m_device.CanID = m_iAddress2;
								m_device.StatusBox = StatusBox.Messbox2;
								m_iParallelPhase = 1;
								break;
						}
						OnStatusText(Localize.GetText(m_rm, "Label.CommentPhase" + m_iParallelPhase.ToString() + ".Text"), false);
						m_timeLastPhase = DateTime.Now;
					}
					// The phase number becomes the save channel, so the next row carries it in
					// "Phase", and phases 1–3 select the "(10)" readings, 4–6 the "(20)" readings.
					m_iSaveChannel = m_iParallelPhase;
				}
				catch (Exception ex)
				{
					// Any other failure in the reading block stops the selected session and
					// reports the code from at with the exception message.
					OnStopClick(this, null);
					Error.showErrorText(m_modulPanel, m_rm, 18021, "(code " + at.ToString() + ") " + ex.Message);
				}
			}
			m_bInTimer--;
		}
		
		/// <summary>
		/// is the check add digit changed
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnCheckAddDigitChanged(object sender, EventArgs e)
		{
			// Stored as "1" or "0"; the device receives it at the next OnStartClick.
			DB.Config config = new DB.Config(m_database);
			config.setValue("OnlineAddDigit", m_checkAddDigit.Checked ? "1" : "0");
		}

		/// <summary>
		/// The Clipboard Button is clicked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnClipboardClick(object sender, EventArgs e)
		{
			// Copies the selected session's table as tab-separated text with CRLF line ends,
			// headers first, and marks the session as saved so Deactivate does not prompt for it.
			string log = string.Empty;
			int numCols = m_sessions[m_iActualSession].ListTable.Columns.Count;
			for (int c = 0; c < numCols; c++)
			{
				log += m_sessions[m_iActualSession].ListTable.Columns[c].Text;
				log = log + '\t';
			}
			log = log + '\r';
			log = log + '\n';
			for (int i = 0; i < m_sessions[m_iActualSession].ListTable.Items.Count; i++)
			{
				for (int c = 0; c < numCols; c++)
				{
					log += m_sessions[m_iActualSession].ListTable.Items[i].SubItems[c].Text;
					log = log + '\t';
				}
				log = log + '\r';
				log = log + '\n';
			}
			Clipboard.SetDataObject(log, true);
			m_sessions[m_iActualSession].DataSaved = true;
			Error.showInfo(m_rm, 18006);
		}

		/// <summary>
		/// The Excel Button is Clicked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnExcelClick(object sender, EventArgs e)
		{
			// The table is exported only after the dialog returns OK; DataSaved is set after the
			// export call returns.
			SaveFileDialog fd = new SaveFileDialog();

			fd.AddExtension = true;
			fd.CheckPathExists = true;
			fd.ValidateNames = true;
			fd.Filter = Localize.GetText(m_rm, "ExcelFile") + " (*.xls) | *.xls";

			if (fd.ShowDialog() != DialogResult.OK) 
			{
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			ImportExportXLS.ExportOnline(m_database, m_sessions[m_iActualSession].ListTable, null, fd.FileName);
			Cursor.Current = Cursors.Default;

			m_sessions[m_iActualSession].DataSaved = true;
		}

		/// <summary>
		/// The Save Button is Clicked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnSaveClick(object sender, EventArgs e)
		{
			// Saves the selected session's table as a measurement: builds a MeasProtocol XML from
			// the rows, resolves or creates a location, inserts the measurement and its
			// description fields. The table needs at least one row, since Items[0] throws
			// ArgumentOutOfRangeException on an empty list.
			SearchLocationDialog dlg = new SearchLocationDialog(m_database, m_programType, true, SearchLocationType.Default, false);
			if (dlg.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			StringWriter stringData = new StringWriter();
			XmlTextWriter xmlOut = new XmlTextWriter(stringData);

			// Writer Options
			xmlOut.Formatting = Formatting.Indented;

			// Write Data
			xmlOut.WriteStartDocument();
			xmlOut.WriteStartElement("MeasProtocol");
			int numItems = m_sessions[m_iActualSession].ListTable.Items.Count;
			// First and last row times are parsed with the current culture, matching how
			// OnTimerTick formats them, and written invariantly.
			DateTime timeStart = DateTime.Parse(m_sessions[m_iActualSession].ListTable.Items[0].SubItems[0].Text, DateTimeFormatInfo.CurrentInfo);
			DateTime timeEnd = DateTime.Parse(m_sessions[m_iActualSession].ListTable.Items[m_sessions[m_iActualSession].ListTable.Items.Count - 1].SubItems[0].Text, DateTimeFormatInfo.CurrentInfo);
			xmlOut.WriteElementString("Instrument", m_strName);
			xmlOut.WriteElementString("SerialNumber", m_strSerialNumber);
			xmlOut.WriteElementString("Channels", m_sessions[m_iActualSession].NumMeasChannels.ToString());
			xmlOut.WriteElementString("Values", numItems.ToString());
			// The cycle written is m_iCycle in milliseconds, as set by the most recent start.
			xmlOut.WriteElementString("Cycle", m_iCycle.ToString());
			xmlOut.WriteElementString("StartTime", timeStart.ToString("G", DateTimeFormatInfo.InvariantInfo));
			xmlOut.WriteElementString("EndTime", timeEnd.ToString("G", DateTimeFormatInfo.InvariantInfo));
			if (m_strActualRefrigerant.Length > 0)
			{
				xmlOut.WriteElementString("Refrigerant", m_strActualRefrigerant);
			}
			if (m_iActualPressureMode >= 0)
			{
				xmlOut.WriteElementString("PressureMode", m_iActualPressureMode.ToString());
			}
			
			ListViewItem actualItem = m_sessions[m_iActualSession].ListTable.Items[0];
			// Each channel's precision is derived from its value in the first row, e.g. "1.25"
			// gives 10^-2 = 0.01, written with invariant formatting.
			for (int i = 0; i < m_sessions[m_iActualSession].NumMeasChannels; i++)
			{
				int iPrecision = 0;
				int iChannel = i + 1;
				string strValue = actualItem.SubItems[i + 1].Text;
				int iStart = strValue.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
				if (iStart >= 0)
				{
					iPrecision = iStart - strValue.Length + 1;
				}
				xmlOut.WriteStartElement("ChannelInfo" + iChannel.ToString());
				xmlOut.WriteElementString("Unit", m_sessions[m_iActualSession].ListTable.Columns[iChannel].Text);
				xmlOut.WriteElementString("Precision", Math.Pow(10, iPrecision).ToString(NumberFormatInfo.InvariantInfo));
				xmlOut.WriteEndElement();
			}
			for (int i = 0; i < numItems; i++)
			{
				int iMeasDataNumber = i + 1;
				ListViewItem item = m_sessions[m_iActualSession].ListTable.Items[i];
				DateTime timeMeasData = DateTime.Parse(item.SubItems[0].Text, DateTimeFormatInfo.CurrentInfo);
				xmlOut.WriteStartElement("M" + iMeasDataNumber.ToString());
				xmlOut.WriteElementString("Time", timeMeasData.ToString("G", DateTimeFormatInfo.InvariantInfo));
				for (int ii = 0; ii < m_sessions[m_iActualSession].NumMeasChannels; ii++)
				{
					int iChannel = ii + 1;
					string strVal = item.SubItems[iChannel].Text;
					// Decimal separators are converted to the invariant '.', e.g. "12,5" becomes
					// "12.5" under a comma culture.
					strVal = strVal.Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
					// Italic cells were starred readings in OnTimerTick and are stored with
					// Diluted="1".
					if (item.SubItems[iChannel].Font.Italic)
					{
						xmlOut.WriteStartElement("Ch" + iChannel.ToString());
						xmlOut.WriteAttributeString("Diluted", "1");
						xmlOut.WriteString(strVal);
						xmlOut.WriteEndElement();
					}
					else
					{
						xmlOut.WriteElementString("Ch" + iChannel.ToString(), strVal);
					}
				}
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndDocument();
			// Close Writer
			xmlOut.Close();
			string strValues = stringData.ToString();
			stringData.Close();

			DB.HeatingSystem system = new DB.HeatingSystem(m_database);

			// selected ID can only be 0 at this time
			string strSystemID = dlg.SelectedSystemID;
			if (strSystemID == "0")
			{
				// An ID of "0" creates a new location and takes its ID.
				Noname newSystem = new Noname(m_database, m_programType);
				strSystemID = newSystem.CreateBothAndGetLocation(system);
			}

			// An unused system ID gets a placeholder customer with ID "0" and last name "ONLINE"
			// and a system row linking to it.
			if (!system.IsSystemIDUsed(strSystemID))
			{
				FieldList fields = new FieldList();

				DB.Customer customer = new DB.Customer(m_database);
				fields.AddField("CustomerID", "0");
				fields.AddField("LastName", "ONLINE");
				customer.Insert(m_programType, fields);

				FieldList data = new FieldList();
				data.AddField("CustomerID", "0");
				data.AddField("SystemID", strSystemID);
				system.Insert(data);
			}

			DB.Measurement meas = new DB.Measurement(m_database);
			FieldList templates = MeasureTypes.TranslateNames(m_database, m_programType);
			// Profile number from "MeasureData.<n>", 99 when the selected type matches no
			// template; it becomes the measurement Type.
			int selected = 99;
			try
			{
				for (int i = 0; i < templates.Count; i++)
				{
					if (templates.GetField(i) == (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex])
					{
						string val = templates.GetFieldName(i).Replace("MeasureData.", string.Empty);
						selected = Convert.ToInt32(val);
					}
				}
			}
			catch
			{
			}

			FieldList filledIn = new FieldList();
			string measID = meas.GetNextMeasurementID();
			filledIn.AddField("MeasurementID", measID);
			filledIn.AddField("SystemID", strSystemID);
			filledIn.AddField("MeasureTime", timeStart.ToString("G"));
			filledIn.AddField("EndTime", timeEnd.ToString("G"));
			filledIn.AddField("Type", selected.ToString());
			// Only a successful insert stores the description fields, disables Save and marks the
			// session saved; the confirmation shows customer and identifier in refrigeration, the
			// system ID otherwise.
			if (meas.Insert(filledIn, strValues) == DB.DatabaseError.None)
			{
				// insert the description fields
				FieldList descFields = new FieldList();
				m_sessions[m_iActualSession].EntryInputFields.Read(descFields);
				meas.SetApplicationData(measID, descFields);
				m_buttonSaveTable.Enabled = false;
				m_sessions[m_iActualSession].DataSaved = true;
				if (m_programType == ProgramType.Refrigeration)
				{
					FieldList data = system.GetSystemDetails(strSystemID, false);
					Error.showInfoText(m_modulPanel, m_rm, 18014, data.GetField("CustomerID") + "/" + data.GetField("Identifier"));
				}
				else
				{
					Error.showInfoText(m_modulPanel, m_rm, 18011, strSystemID);
				}
			}
			else
			{
				Error.showError(m_modulPanel, m_rm, 18012);
			}
		}
		/// <summary>
		/// save the actual value
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnSaveActualValue(object sender, EventArgs e)
		{
			// Without the Users flag a click requests a row tagged 1 on the next read; with it,
			// the user picks an identifier that becomes the save channel.
			if ((m_userRights & UserRights.Users) == 0)
			{
				m_iSaveChannel = 1;
				return;
			}
			IdentifierDialog dlg = new IdentifierDialog(m_rm);
			if (dlg.ShowDialog() != DialogResult.OK) 
			{
				return;
			}
			m_iSaveChannel = dlg.Identifier;
		}

		/// <summary>
		/// Is the tab selection changed
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnTabSelectionChanged(object sender, SelectedTabChangedEventArgs e)
		{
			// The display-order panel is editable only when connected and the selected session is
			// not running; otherwise the info box replaces it.
			if (m_tabControl.SelectedTab == m_tabPageDisplayOrder.Tab)
			{
				if (!m_bConnected || m_sessions[m_iActualSession].Started)
				{
					m_infoBox.Show();
					m_sessions[m_iActualSession].PanelDisplayOrder.Hide();
				}
				else
				{
					m_infoBox.Hide();
					m_sessions[m_iActualSession].PanelDisplayOrder.Show();
					OnResize(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// the display order is changed
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the event args</param>
		private void OnDisplayOrderChanged(object sender, EventArgs e)
		{
			// Saves the order '$'-joined under the session's measure type, e.g. [A, B, C] becomes
			// "A$B$C", and flags the session so the next start rebuilds its columns and clears the
			// table.
			DB.Config config = new DB.Config(m_database);
			string [] channels = m_sessions[m_iActualSession].DisplayOrderPanel.DisplayChannels;
			string displayOrder = string.Empty;
			for (int i = 0; i < channels.Length; i++)
			{
				if (i != 0)
				{
					displayOrder = displayOrder + '$';
				}
				displayOrder = displayOrder + channels[i];
			}
			string key = (string)m_comboMeasType.Items[m_sessions[m_iActualSession].MeasTypeIndex];
			config.setValueLong("OnlineDisplayOrder." + key, displayOrder);
			m_sessions[m_iActualSession].DisplayOrderChanged = true;
		}
		
		/// <summary>
		/// a button for the graph dialog is clicked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnButtonGraphDialog(object sender, EventArgs e)
		{
			// After the dialog closes, the graph's settings string is read and assigned back to
			// the graph.
			TGraphDialogEx dlg = new TGraphDialogEx(m_sessions[m_iActualSession].Graph);
			dlg.ShowDialog();
			string strSettings = m_sessions[m_iActualSession].Graph.Settings;
			m_sessions[m_iActualSession].Graph.Settings = strSettings;
		}

		/// <summary>
		/// check, if the online channels are changed and change them
		/// and return true in this case
		/// </summary>
		/// <param name="strChannels">the channels strings</param>
		/// <returns>has the online configuration changed</returns>
		private bool AreOnlineChannelsChanged(string []strChannels)
		{
			// Null counts as unchanged. The list is joined as "A;B;" and compared with
			// "LastOnlineChannels"; on a difference the new string is stored, the names are
			// cleaned in place, handed to the selected session's display-order panel and its
			// display channels cleared, so a second call with the same list returns false.
			if (strChannels == null)
			{
				return false;
			}
			int iMax = strChannels.Length;
			string online = string.Empty;
			int i;
			for (i = 0; i < iMax; i++)
			{
				online += strChannels[i] + ";";
			}
			DB.Config config = new DB.Config(m_database);
			string stored = config.getValueLong("LastOnlineChannels", string.Empty);
			if (stored == online)
			{
				return false;
			}
			config.setValueLong("LastOnlineChannels", online);
			for (i = 0; i < strChannels.Length; i++)
			{
				strChannels[i] = Unicode.VisibleChars(strChannels[i]);
			}
			m_sessions[m_iActualSession].DisplayOrderPanel.AvailableChannels = strChannels;
			m_sessions[m_iActualSession].DisplayOrderPanel.DisplayChannels = null;
			return true;
		}

		/// <summary>
		/// the measure type is changed
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnMeasTypeChanged(object sender, EventArgs e)
		{
			// Reloads the selected session's settings for the chosen measure type: graph settings
			// by profile number, saved display order, input field lines, preferred instrument
			// group and whether automatic mode is available.
			m_sessions[m_iActualSession].MeasTypeIndex = m_comboMeasType.SelectedIndex;
			DB.Report rep = new DB.Report(m_database);
			FieldList measTypes = MeasureTypes.ChangeToString(rep.AvailableTemplates(), m_database, m_programType);
			int selected = 99;
			try
			{
				for (int i = 0; i < measTypes.Count; i++)
				{
					if (measTypes.GetField(i) == (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex])
					{
						string val = measTypes.GetFieldName(i).Replace("MeasureData.", string.Empty);
						selected = Convert.ToInt32(val);
						break;
					}
				}
			}
			catch
			{
			}
			DB.Config config = new DB.Config(m_database);
			string key = "TGraphSettings.Online." + selected.ToString() + "." + Localize.Location.Name;
			m_sessions[m_iActualSession].Graph.Settings = config.getValueLong(key, string.Empty);
			string strData = (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex];
			string displayOrderString = config.getValueLong("OnlineDisplayOrder." + strData, string.Empty);
			string [] displayOrder = displayOrderString.Split('$');
			m_sessions[m_iActualSession].DisplayOrderPanel.DisplayChannels = displayOrder;
			// Marking the order as changed makes the next start rebuild columns for the newly
			// loaded order.
			m_sessions[m_iActualSession].DisplayOrderChanged = true;

			// now set the input fields description for the selected measure type
			m_sessions[m_iActualSession].EntryInputFields.Clear();
			string strObj = "InputFields." + selected.ToString();
			string strInputFields = config.getValueLongMachine(strObj, string.Empty);
			if (strInputFields.Length > 0)
			{
				string[] values = strInputFields.Split('$');
				// Input fields come in groups of four '$'-separated values; only groups whose
				// third value is empty become text lines, built from the first two values.
				for (int i = 0; i < values.Length / 4; i++)
				{
					// to make sure data (string) not xml file
					if (values[4 * i + 2].Length == 0)
					{
						m_sessions[m_iActualSession].EntryInputFields.AddLineText(values[4 * i], values[4 * i + 1], 150, 200);
					}
				}
			}
			// The Input Fields tab is hidden when the measure type defines no text lines.
			m_tabPageInputFields.Tab.Visible = (m_sessions[m_iActualSession].EntryInputFields.Count > 0);

			if (m_iDevice == ElnoRexs.Obbera350)
			{
				string strPreferedInstrumentGroup = "Online." + strData + ".InstrumentGroup";
				string filter = config.getValue(strPreferedInstrumentGroup, string.Empty);
				int iSelectGroup = 0;
				for (int i = 0; i < m_comboInstrumentGroup.Items.Count; i++)
				{
					string item = m_comboInstrumentGroup.Items[i] as string;
					if (item == filter)
					{
						iSelectGroup = i;
						break;
					}
				}
				// The stored preference for this measure type is selected, falling back to the
				// "all" entry at index 0.
				m_comboInstrumentGroup.SelectedIndex = iSelectGroup;

				// Is the tag user defined ?
				{
					// Automatic mode is allowed only for a user-defined type with an online
					// program of at least 10 characters; the method returns there with the
					// checkbox enabled. Otherwise the checkbox is disabled and checked, forcing
					// manual mode.
					string strCount = config.getValueMachine("UserMeasType.NextNumber", "10000");
					int iCount = Convert.ToInt32(strCount);
					for (int j = 10000; j < iCount; j++)
					{
						string item = config.getValueMachine("UserMeasType." + j.ToString(), string.Empty);
						if (item == strData)
						{
							string strXML = config.getValueLongMachine("UserMeasPgm.Online." + j.ToString(), string.Empty);
							if (strXML.Length < 10)
							{
								break;
							}
							else
							{
								m_checkManual.Enabled = true;
								return;
							}
						}
					}
					m_checkManual.Enabled = false;
					m_checkManual.Checked = true;
				}
			}
		}

		/// <summary>
		/// The instrument group is changed
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnInstrumentGroupChanged(object sender, EventArgs e)
		{
			// The chosen group is applied to the selected session's display-order panel and stored
			// per measure type name.
			string strMeasurementFilter = m_comboMeasType.Text;
			string strInstrumentFilter = m_comboInstrumentGroup.Text;

			m_sessions[m_iActualSession].DisplayOrderPanel.PreferedInstrumentGroup = strInstrumentFilter;

			DB.Config config = new DB.Config(m_database);
			config.setValue("Online." + strMeasurementFilter + ".InstrumentGroup", strInstrumentFilter);
		}

		/// <summary>
		/// Button to save graphics for diagram is called
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnButtonSaveBitmap(object sender, EventArgs e)
		{
			// Saves the selected session's graph as an image in the format chosen by the file
			// extension; other extensions show an error.
			SaveFileDialog fd = new SaveFileDialog();

			fd.Filter = Localize.GetText(m_rm, "Bitmaps.Text") + " (*.bmp)|*.bmp|"
				+ Localize.GetText(m_rm, "GIF.Text") + " (*.gif)|*.gif|"
				+ Localize.GetText(m_rm, "JPEG.Text") + " (*.jpg, *.jpeg)|*.jpg;*.jpeg|"
				+ Localize.GetText(m_rm, "PNG.Text") + " (*.png)|*.png|"
				+ Localize.GetText(m_rm, "PDFFile") + " (*.pdf)|*.pdf";
			// FilterIndex is 1-based, so 2 preselects the GIF entry.
			fd.FilterIndex = 2;
			if (fd.ShowDialog() != DialogResult.OK)
			{ 
				return;
			} 

			FileInfo fileInfo = new FileInfo(fd.FileName);
			string sExt = fileInfo.Extension.ToUpper();

			Bitmap bmp = m_sessions[m_iActualSession].Graph.GetBitmap(true);
			if (sExt == ".BMP")
			{
				bmp.Save(fd.FileName, ImageFormat.Bmp);
			}
			else if (sExt == ".GIF")
			{
				bmp.Save(fd.FileName, ImageFormat.Gif);
			}
			else if (sExt == ".JPG" || sExt == ".JPEG")
			{
				bmp.Save(fd.FileName, ImageFormat.Jpeg);
			}
			else if (sExt == ".PNG")
			{
				bmp.Save(fd.FileName, ImageFormat.Png);
			}
			else
			{
				Error.showError(m_modulPanel, m_rm, 18053);
			} 
		}
		
		/// <summary>
		/// the Configure Instrument Button on the info box is clicked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnButtonConfigureInstrumentClicked(object sender, EventArgs e)
		{
			// Opens the device access module matching m_iDevice; device ids without a case do
			// nothing.
			switch (m_iDevice)
			{
				case ElnoRexs.Obbera312:
					OnLinkModul(ModulIndex.DeviceAccess312);
					break;
				case ElnoRexs.Obbera314:
					OnLinkModul(ModulIndex.DeviceAccess314);
					break;
				case ElnoRexs.Obbera330:
					OnLinkModul(ModulIndex.Obbera330DeviceAccess);
					break;
				case ElnoRexs.Obbera350:
					OnLinkModul(ModulIndex.Obbera350DeviceAccess);
					break;
				case ElnoRexs.Obbera350XL2010:
					OnLinkModul(ModulIndex.Obbera350XL2010DeviceAccess);
					break;
				case 560:
					OnLinkModul(ModulIndex.Obbera300SettingsCopy);
					break;
			}
		}

		/// <summary>
		/// the checkbox for extra large display is changed
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the parameters</param>
		private void OnExtraLargeChanged(object sender, EventArgs e)
		{
			// The display scroll position is reset to the top-left before tiles are resized, and
			// the new size is persisted.
			m_sessions[m_iActualSession].PanelDisplay.AutoScrollPosition = new Point(0, 0);
			m_bLargeOnlineDisplay = m_checkExtraLarge.Checked;
			DB.Config config = new DB.Config(m_database);
			config.setValue("Online.LargeDisplay", m_bLargeOnlineDisplay ? "1" : "0");
			OnResize(this, EventArgs.Empty);
		}

		/// <summary>
		/// the clear button for display range is clicked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the event parameters</param>
		private void OnButtonResetClicked(object sender, EventArgs e)
		{
			// Resets every tile of the selected session; a session that has not been started has
			// no tiles.
			if (m_sessions[m_iActualSession].DisplayFields == null)
			{
				return;
			}
			for (int i = 0; i < m_sessions[m_iActualSession].DisplayFields.Length; i++)
			{
				m_sessions[m_iActualSession].DisplayFields[i].Reset();
			}
		}

		/// <summary>
		/// the manual radio button is checked or unchecked
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the event parameters</param>
		private void OnCheckManualChanged(object sender, EventArgs e)
		{
			// The cycle controls are editable only in manual mode.
			if (m_checkManual.Checked)
			{
				m_labelCycle.Enabled = true;
				m_upDownCycle.Enabled = true;
				m_labelSec.Enabled = true;
			}
			else
			{
				m_labelCycle.Enabled = false;
				m_upDownCycle.Enabled = false;
				m_labelSec.Enabled = false;
			}
		}
		
		/// <summary>
		/// a new session is selected
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="e">the event arguments</param>
		private void OnNewSessionSelected(object sender, ToolClickEventArgs e)
		{
			// Stores the header controls into the current session, switches m_iActualSession to
			// the tool's Tag and loads the new session's values into the shared controls;
			// m_bSelectNewSession blocks re-entry while the combos raise change events.
			if (m_bSelectNewSession) 
			{
				return;
			}
			StateButtonTool ultraTool = (StateButtonTool)sender;
			int iNewSession = (int)ultraTool.Tag;
			
			m_bSelectNewSession = true;
			OnProgress(-1, 100, false);
			m_sessions[m_iActualSession].MeasTypeIndex = m_comboMeasType.SelectedIndex;
			m_sessions[m_iActualSession].InstrumentGroup = m_comboInstrumentGroup.Text;
			m_sessions[m_iActualSession].Cycle = new TimeSpan(10000000 * (long)m_upDownCycle.Value);
			m_sessions[m_iActualSession].Manual = m_checkManual.Checked;
			m_iActualSession = iNewSession;
			int iCycle = (int)m_sessions[m_iActualSession].Cycle.TotalSeconds;
			if (iCycle > 0 && iCycle < m_iMinCycle)
			{
				m_sessions[m_iActualSession].Cycle = new TimeSpan(10000000L * iCycle);
			}
			// The up-down shows the new session's cycle in whole seconds.
			m_upDownCycle.Value = iCycle;
			// A session selected for the first time keeps the controls as they are and becomes
			// Used, so it takes over the current measure type and manual setting.
			if (m_sessions[m_iActualSession].Used)
			{
				m_comboMeasType.SelectedIndex = m_sessions[m_iActualSession].MeasTypeIndex;
				m_comboInstrumentGroup.Text = m_sessions[m_iActualSession].InstrumentGroup;
				m_checkManual.Checked = m_sessions[m_iActualSession].Manual;
			}
			else 
			{
				m_sessions[m_iActualSession].Started = false;
			}
			m_sessions[m_iActualSession].Used = true;
			if (m_sessions[m_iActualSession].Started)
			{
				m_buttonStart.Enabled = false;
				m_buttonStop.Enabled = true;
			}
			else 
			{
				m_buttonStart.Enabled = true;
				m_buttonStop.Enabled = false;
			}
			// Export is allowed for a stopped session with rows; Save additionally requires
			// unsaved data.
			bool bStopped = (!m_sessions[m_iActualSession].Started) && (m_sessions[m_iActualSession].ListTable.Items.Count > 0);
			if (m_buttonSaveTable != null)
			{
				m_buttonSaveTable.Enabled = bStopped && !m_sessions[m_iActualSession].DataSaved;
			}
			if (m_buttonExcelTable != null)
			{
				m_buttonExcelTable.Enabled = bStopped;
			}
			if (m_buttonClipboardTable != null)
			{
				m_buttonClipboardTable.Enabled = bStopped;
			}
			// Only the new session's table, tiles, graph and input fields stay visible; its
			// display-order panel is shown only while it is not running.
			for (int i = 0; i < MaxSessions; i++)
			{
				if ( i == m_iActualSession)
				{
					m_sessions[i].ListTable.Show();
					m_sessions[i].PanelDisplay.Show();
					m_sessions[i].Graph.Show();
					m_sessions[i].EntryInputFields.Show();
					if (m_sessions[i].Started)
					{
						m_sessions[i].PanelDisplayOrder.Hide();
						m_infoBox.Show();
					}
					else
					{
						m_sessions[i].PanelDisplayOrder.Show();
						m_infoBox.Hide();
					}
				}
				else
				{
					m_sessions[i].ListTable.Hide();
					m_sessions[i].PanelDisplay.Hide();
					m_sessions[i].Graph.Hide();
					m_sessions[i].PanelDisplayOrder.Hide();
					m_sessions[i].EntryInputFields.Hide();
				}
			}
			m_tabPageInputFields.Tab.Visible = (m_sessions[m_iActualSession].EntryInputFields.Count > 0);
			m_bSelectNewSession = false;
		}
		#endregion

		#region Struct Session
		/// <summary>
		/// struct for sessions
		/// </summary>
		private class Session
		{
			/// <summary>
			/// the measure type index
			/// </summary>
			public int MeasTypeIndex = 0;

			/// <summary>
			/// the instrumnent group preference
			/// </summary>
			public string InstrumentGroup;

			/// <summary>
			/// manual control ???
			/// </summary>
			public bool Manual;

			/// <summary>
			/// is the session started
			/// </summary>
			public bool Started;

			/// <summary>
			/// the cycle time
			/// </summary>
			public TimeSpan Cycle;

			/// <summary>
			/// the last time for a measurement
			/// </summary>
			public DateTime LastTime;

			/// <summary>
			/// is a new measure required
			/// </summary>
			public bool Required;

			/// <summary>
			/// the default start time
			/// </summary>
			public DateTime TimeStart;

			/// <summary>
			/// the formulas
			/// </summary>
			public Module.Measurement.Formula.FormulaInterface[] Formulas;

			/// <summary>
			/// the array with the mapping of the disolay order to instrument channel
			/// </summary>
			public int[] DisplayToInstrumentChannel;

			/// <summary>
			/// is the display order changed
			/// </summary>
			public bool DisplayOrderChanged;

			/// <summary>
			/// the number of measure channels
			/// </summary>
			public int NumMeasChannels;

			/// <summary>
			/// Is this session used ???
			/// </summary>
			public bool Used;

			/// <summary>
			/// Is the data saved ???
			/// </summary>
			public bool DataSaved;

			/// <summary>
			/// the liste with the measured values
			/// </summary>
			public ListView ListTable;
			
			/// <summary>
			/// the graph
			/// </summary>
			public TGraph Graph;

			/// <summary>
			/// the allowed limits
			/// </summary>
			public float[] Limits;

			/// <summary>
			/// the upper or lower limit
			/// </summary>
			public bool[] UpperLimit;

			/// <summary>
			/// the display fields
			/// </summary>
			public TDisplayField[] DisplayFields;

			/// <summary>
			/// the mean values of the display fields
			/// </summary>
			public string[] MeanValues;
			
			/// <summary>
			/// the minimum values of the display fields
			/// </summary>
			public string[] MinValues;

			/// <summary>
			/// the maximum values of the display fields
			/// </summary>
			public string[] MaxValues;

			/// <summary>
			/// the display panel
			/// </summary>
			public Panel PanelDisplay;

			/// <summary>
			/// the panel for the display order
			/// </summary>
			public Panel PanelDisplayOrder;

			/// <summary>
			/// the display order panel
			/// </summary>
			public DisplayOrderPanel DisplayOrderPanel;

			/// <summary>
			/// the actual phase in the logger parameters
			/// </summary>
			public int ActualOnlinePhase;

			/// <summary>
			/// the online phases
			/// </summary>
			public OnlineLoggerPhase[] OnlinePhases;
			
			/// <summary>
			/// the online phase execution is endless
			/// </summary>
			public bool OnlineLoop;

			/// <summary>
			/// the entry fields for the description fields
			/// </summary>
			public TEntryMask EntryInputFields;

			/// <summary>
			/// is the session restored from a log file ???
			/// </summary>
			public bool Restored = false;

			/// <summary>
			/// Constructor
			/// </summary>
			public Session()
			{
				// Defaults: 1-second cycle, manual mode, unused and not started, DataSaved true so
				// an untouched session does not prompt on leaving, and LastTime MinValue so the
				// first tick after start reads at once.
				MeasTypeIndex = 0;
				Cycle = new TimeSpan(0, 0, 1);
				Required = false;
				Manual = true;
				Started = false;
				Used = false;
				DataSaved = true;
				TimeStart = DateTime.MinValue;
				Formulas = null;
				DisplayOrderChanged = false;
				NumMeasChannels = 0;
				LastTime = DateTime.MinValue;
				MeanValues = null;
				MaxValues = null;
				MinValues = null;
				Limits = null;
				OnlinePhases = null;
				OnlineLoop = false;
				Restored = false;
			}
		}

		#endregion

		#region Struct OnlineLoggerPhase
		/// <summary>
		/// Struct for a online phase of an logger
		/// </summary>
		private struct OnlineLoggerPhase
		{
			/// <summary>
			/// the description of the phase
			/// </summary>
			public string Description;

			/// <summary>
			/// the duration in minutes
			/// </summary>
			public int Duration;

			/// <summary>
			/// the number of the phase
			/// </summary>
			public int Phase;

			/// <summary>
			/// the cycle
			/// </summary>
			public int Cycle;

			/// <summary>
			/// the channel id, if a start condition is in use
			/// </summary>
			public string Channel;

			/// <summary>
			/// the condition
			/// 0: Value &lt; Condition
			/// 1: Value &gt; Condition
			/// </summary>
			public int Condition;

			/// <summary>
			/// the value to check
			/// </summary>
			public float Limit;

			/// <summary>
			/// the time the phase was started
			/// </summary>
			public DateTime PhaseStarted;
		}
		#endregion
		/// <summary>
		/// Saves the parallel phase setting
		/// </summary>
		private void SaveParallelData()
		{
			// Reads the parallel tab, stores "addr1,addr2,d1,...,d6" under "Parallel350" and
			// copies durations and addresses into the fields the timer uses; addresses 10 and 20
			// with all phases 300 give "10,20,300,300,300,300,300,300". Convert.ToInt32 throws if
			// a field does not hold an integer.
			string strParallelPhases = string.Empty;
			FieldList values = new FieldList();
			m_entryParallel.Read(values);

			strParallelPhases = values.GetField("Address1") + "," + values.GetField("Address2");
			for (int i = 0; i < 6; i++)
			{
				strParallelPhases = strParallelPhases + "," + values.GetField("Phase" + (i + 1).ToString());
				m_iPhaseDurations [i] = Convert.ToInt32(values.GetField("Phase" + (i + 1).ToString()));
			}

			DB.Config config = new DB.Config(m_database);
			config.setValueLong("Parallel350", strParallelPhases);

			m_iAddress1 = Convert.ToInt32(values.GetField("Address1"));
			m_iAddress2 = Convert.ToInt32(values.GetField("Address2"));
		}
	}
}
