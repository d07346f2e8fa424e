/*
 * Runs a live measurement screen for one connected instrument. SetRibbonTab must run first and
 * builds the session tools that Activate later sizes and wires. Activate resets nine sessions,
 * reads the configuration, creates the controls hidden, opens the device, starts a 500 ms timer
 * and adds all controls to the panel in one batch. Each OnTimerTick connects or checks that the
 * device is alive, waits for zeroing, reads one value row when any started session is due, spreads
 * that row to the table, log file, big display, chart and alarm checks, and advances logger
 * phases. Deactivate asks about unsaved data, saves settings, deletes the live logs and disposes
 * the controls.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Reflection;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win.UltraWinToolbars;
using System.Xml;

using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;

using Obbera.UI.Forms;
using Obbera.UI.Errors;
using Obbera.UI.Graph;
using Obbera.UI.DisplayOrder;
using DalmeRex;
using ElnoRex;
using ElnoRex.FluegasMatrix;
using ElnoRex.Obbera312;
using ElnoRex.Obbera350;
using Obbera.Module.Measurement.Formula;
using BrateVan;
using DB = DalmeRex;
using Log = SydaTia.Log;

namespace Obbera.Modul.Measurement
{
	using Obbera350 = ElnoRex.Obbera350.Obbera350;
	using Obbera312 = ElnoRex.Obbera312.Obbera312;
	using Customer = DalmeRex.Customer;
	using HeatingSystem = DalmeRex.HeatingSystem;
	/// <summary>
	/// Abstract base. Its virtual hooks let a derived class change how the device is opened, the
	/// preconditions, the zeroing text, the stop behaviour, the error formatting and the flue-gas
	/// matrix handling. The Device number must be set before SetRibbonTab and Activate, because
	/// tool keys, log file names, the header text and the device choice are all built from it.
	/// </summary>
	public abstract class OnlineMeasurement : Interface
	{
		/// <summary>
		/// Size of every per-session array (sessions, session buttons, log paths). Several loops
		/// below use the literal 9 instead, so both must change together.
		/// </summary>
		private const int MAX_SESSIONS = 9;
		/// <summary>
		/// Number of phase slots FillFromXML allocates. OnStartClick walks all of them to clamp
		/// cycle times, so the Section numbers in a program must lie in 1..12.
		/// </summary>
		private const int MAX_PHASES = 12;
		protected Database	m_database;
		private ResourceManager		
			m_rm;					// resource manager for localized strings
		private Panel 
			m_modulPanel;			// panel for displaying the user control
		/// <summary>
		/// True until the first Activate has attached the ribbon click handlers, so those handlers
		/// are attached on that first activation only.
		/// </summary>
		private bool m_bFirstActivation;
		/// <summary>
		/// Device number. It selects the driver in OpenDevice, the header suffix and the
		/// configuration link, and it is embedded in ribbon tool keys and log file names.
		/// </summary>
		private int m_iDevice;
		private ProgramType m_programType;
		private UserRights m_userRights;
		private bool m_bAdmin;

		private TButtonEx 
			m_buttonStart, 
			m_buttonStop;
		private TButtonEx 
			m_buttonStartAll, 
			m_buttonStopAll;
		private TLabel 
			m_labelCycle, 
			m_labelSec;
		private TLabel
			m_labelMeasType;
		private TCheckBox 
			m_checkManual;
		private TLabel 
			m_labelManual;
		private TLabel 
			m_labelAddDigit;
		private TCheckBox 
			m_checkAddDigit;
		private NumericUpDown 
			m_upDownCycle;
		/// <summary>
		/// Smallest cycle in seconds that the device accepts. It is refreshed from the device on
		/// each start, and users without admin rights are clamped up to it.
		/// </summary>
		private int
			m_iMinCycle;
		private ComboBox 
			m_comboMeasType;
		private ComboBox 
			m_comboInstrumentGroup;
		private TLabel
			m_labelInstrumentGroup;
		private TLabel
			m_labelRefrigerant;
		private TTextBox
			m_textRefrigerant;
		private TLabel
			m_labelPressureMode;
		private TTextBox
			m_textPressureMode;
		private UltraTabControl 
			m_tabControl;
		private UltraTabPageControl 
			m_tabPageDisplay; // tab for natural representation
		private UltraTabPageControl 
			m_tabPageDisplayOrder; // tab for display order
		private UltraTabPageControl 
			m_tabPageDeviceControl; // tab for instrument spezific control
		private UltraTabPageControl 
			m_tabPageInputFields; // tab for user input fields
		
		private TButtonX 
			m_buttonSaveTable;
		private TButtonX 
			m_buttonExcelTable;
		private TButtonX
			m_buttonSaveDisplay;
		private TButtonX 
			m_buttonClipboardTable;
		private TButtonX 
			m_buttonExportGraphics;
		private TInfoBox m_infoAlarm;
		private ComboBox m_comboDisplayType;
		private TButtonX m_buttonReset;
		private TTrackBar m_trackBarSize;
		private TButtonX m_buttonFullscreen;
		private TCheckBox m_checkMiniForm;
		private TLabel m_labelSize;
		private Device	
			m_device;				// reference to obbera instrument
		private PictureBox
			m_pictureBox;			// signal strength indicator
		private Timer
			m_timer;				// divides everything in time cycles
		/// <summary>
		/// Re-entrancy counter, not a flag. OnTimerTick returns at once while it is above zero,
		/// OnStartClick raises it during setup, and Deactivate waits on it. Every early exit from
		/// the tick or from a start must decrement it, or all later ticks are skipped.
		/// </summary>
		private int m_bInTimer;
		/// <summary>
		/// Cycle in milliseconds, set to 1000 times the up-down value at start. OnSaveClick writes
		/// it into the protocol header as "Cycle".
		/// </summary>
		private int m_iCycle;		// current time cycle in ms
		/// <summary>
		/// Counts ticks down while reading. When it reaches zero, readiness is polled once and the
		/// counter goes back to 10. Every stored row also resets it to 10.
		/// </summary>
		private int m_iTimerCounter;
		private string
			m_strSerialNumber,		// device specific
			m_strName;				// device specific
		private TInfoBox	// "connect instrument" info box
			m_infoBox;
		private TInfoBox
			m_infoNoDevice;
		private TInfoBox	// "measurement phase" info box
			m_infoMeasPhase;
		/// <summary>
		/// False after StartOnline until the device reports ready. While it is false, every tick
		/// shows the zeroing box and skips reading.
		/// </summary>
		private bool 
			m_bOnlineReady;
		private TInfoBox	// zeroing info box
			m_infoZeroing;
		private bool 
			m_bIsZeroing;
		/// <summary>
		/// Increases on each tick spent waiting for zeroing and drives SetZeroingProgress.
		/// </summary>
		private int 
			m_iZeroCounter;
		private USBNotifier
			m_usbNotifier;
		private bool
			m_bConnected;
		/// <summary>
		/// True from a successful start until no session is running; only then does the tick read
		/// values. Stopping while it is true marks the session's data as unsaved.
		/// </summary>
		private bool
			m_bReading;
		private DateTime
			m_timeLast;
		/// <summary>
		/// One CSV path per session, &lt;database&gt;\Log\Online&lt;device&gt;.&lt;session&gt;.csv.
		/// Rows are appended during measurement, and Deactivate deletes all nine files.
		/// </summary>
		private string[]
			m_strLogFile;

		/// <summary>
		/// Set by Activate and cleared by the first start. While it is set, a successful connect
		/// gives every chart that has no series one series per channel, and the first start also
		/// clears the chart and its zoom.
		/// </summary>
		private bool
			m_bInit;
		/// <summary>
		/// Channel names in device order. ReadOnlineValues rows are indexed the same way, and so
		/// are each session's Limits and UpperLimit.
		/// </summary>
		private string[]
			m_strOnlineConfiguration;
		/// <summary>
		/// Per-channel identifier numbers that run parallel to the value row. It is null when the
		/// device cannot supply them, and then no values go to the flue-gas matrix.
		/// </summary>
		private int[]
			m_iZIV;

		private TButtonX m_buttonGraphDialog;

		/// <summary>
		/// A nonzero value asks UpdateTableValues to store the next row even in cycle 0 mode. The
		/// save button sets it to 1, or to an identifier the user enters. Formulas receive it as
		/// "Identifier". It is reset to 0 after every stored or skipped row.
		/// </summary>
		private int	m_iSaveChannel;

		private	Panel					m_panelOnlineOptions;

		/// <summary>
		/// Zoom percentage in the track bar's range of 50..500. Configured values below 50 fall
		/// back to 100. OnResize and the fullscreen view derive tile sizes from it.
		/// </summary>
		private int m_iOnlineDisplayZoom;

		/// <summary>
		/// Row count after which the live log is moved to a numbered file and the table is cleared;
		/// 0 turns splitting off. Activate overwrites the initial 10 from the configuration.
		/// </summary>
		private int m_iLinesToSplitAfter = 10;

		private Session[]				m_sessions;			//! array of sessions
		/// <summary>
		/// The shared top controls (type, cycle, manual, start and stop) always act on this
		/// session. Start-all and stop-all repoint it temporarily and then restore it.
		/// </summary>
		private int						m_iActualSession;	//! index of the actual session
		
		/// <summary>
		/// Time of the last IsAlive probe. CheckIfIsAlive probes at most every 5 s, and USB events
		/// set this to MinValue to force an immediate probe.
		/// </summary>
		private DateTime				m_timeLastIsAlive;
		private string					m_strActualRefrigerant;
		/// <summary>
		/// -1 means unknown. The pressure mode and refrigerant are read on each connect, and they
		/// are added to a saved protocol header only when known.
		/// </summary>
		private int						m_iActualPressureMode;

		// Zoom
		private int m_iTop;

		// log file
		private bool m_bWriteLog;
		/// <summary>
		/// List-separator-joined line with the date column and the channel names. It is built at
		/// start and written whenever a log file is created or split.
		/// </summary>
		private string m_strLogFileHeader;

		// Session controls
		private RibbonGroup 		m_ribbonGroupSessions;
		private TextBoxTool			m_textToolSessions;
		private ButtonTool			m_buttonToolSessionUp;
		private ButtonTool			m_buttonToolSessionDown;
		/// <summary>
		/// Stops OnNewSessionSelected from re-entering while it switches sessions and sets button
		/// states.
		/// </summary>
		private bool				m_bSelectNewSession;
		private StateButtonTool[]	m_buttonSession;

		private LabelTool			m_labelDummy;
		private string				m_strHeader;
		private MiniDisplayForm		m_miniDisplayForm;
		/// <summary>
		/// Set by Activate and by each start. The tick stores nothing from the values it reads
		/// while this is set, and it clears the flag at the end of a tick that got past the zeroing
		/// wait.
		/// </summary>
		private bool				m_bFirstRead;
		/// <summary>
		/// The session click handlers are kept so that Deactivate can detach exactly the delegates
		/// that were attached.
		/// </summary>
		private ToolClickEventHandler[] m_buttonSessionClickHandler;

		#region public methods
		//---------- public methods -------------------------

		//! constructor
		public OnlineMeasurement()
			: base()
		{
			m_bFirstActivation = true;
			m_iDevice = 0;
			m_programType = default(ProgramType);
			m_bAdmin = false;
			// Default of 1 s, expressed in milliseconds, until a start computes it from the
			// up-down control.
			m_iCycle = 1000;
			m_iTimerCounter = 0;
			m_strSerialNumber = string.Empty;
			m_strName = string.Empty;
			m_bInTimer = 0;
			m_bOnlineReady = false;
			m_iZeroCounter = 0;
			m_bConnected = false;
			m_bReading = false;
			m_timeLast = DateTime.MinValue;
			m_iSaveChannel = 0;

			m_panelOnlineOptions = null;

			m_iOnlineDisplayZoom = 100;

			m_iActualSession = 0;
			m_strOnlineConfiguration = null;

			m_iMinCycle = 1;

			m_strActualRefrigerant = string.Empty;
			// -1 marks the pressure mode as unknown until a connect reads it.
			m_iActualPressureMode = -1;

			m_bSelectNewSession = false;

			m_bFirstRead = true;

			// Strings and bitmaps come from the ModulMeasurement resources in the assembly of this
			// base class, whichever class derives from it.
			m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", typeof(OnlineMeasurement).Assembly);
		}

		/// <summary>
		/// Must be set before SetRibbonTab, because the ribbon tool keys built there contain this
		/// number.
		/// </summary>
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

		/// <summary>
		/// Builds the hidden session group: a caption label, a disabled count box with up and down
		/// arrows, and nine state buttons whose Tag holds the zero-based session index. The device
		/// number in every key keeps several instances apart. Activate decides whether the group is
		/// visible, sizes the count box and attaches the click handlers.
		/// </summary>
		public override void SetRibbonTab(RibbonTab ribbonTab, Database database)
		{
			Cursor.Current = Cursors.WaitCursor;

			Bitmap bmUp = (Bitmap)m_rm.GetObject("Up16.Bitmap");
			// Pixel (0,0) is taken as the background colour and made transparent; every bitmap
			// loaded here is treated the same way.
			bmUp.MakeTransparent(bmUp.GetPixel(0,0));
			Bitmap bmDown = (Bitmap)m_rm.GetObject("Down16.Bitmap");
			bmDown.MakeTransparent(bmDown.GetPixel(0,0));

			m_ribbonGroupSessions = new RibbonGroup("RibbonGroupOnlineSessions."+m_iDevice.ToString());
			m_ribbonGroupSessions.Caption = Localize.GetText(m_rm, "Group.Sessions.Text");
			m_ribbonGroupSessions.Visible = false;

			m_labelDummy = new LabelTool("OnlineMeasurement.Dummy1");
			m_labelDummy.SharedProps.Caption = Localize.GetText(m_rm, "Label.NumberParallelSessions.Text");
			m_labelDummy.SharedProps.Spring = true;
			m_labelDummy.SharedProps.AppearancesSmall.Appearance.TextHAlign = HAlign.Left;
			m_labelDummy.SharedProps.AppearancesLarge.Appearance.TextHAlign = HAlign.Left;
			m_ribbonGroupSessions.Tools.Add(m_labelDummy);

			m_textToolSessions = new TextBoxTool("OnlineMeasurement.NumberOfSessions");
			m_textToolSessions.InstanceProps.ButtonGroup = "OnlineSessions";
			m_textToolSessions.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Normal;
			m_textToolSessions.Text = "1";
			m_textToolSessions.SharedProps.AppearancesSmall.Appearance.TextHAlign = HAlign.Center;
			m_textToolSessions.SharedProps.Enabled = false;
			m_textToolSessions.SharedProps.Spring = true;
			m_ribbonGroupSessions.Tools.Add(m_textToolSessions);

			m_buttonToolSessionUp = new ButtonTool("OnlineMeasurement.ButtonSessionUp");
			m_buttonToolSessionUp.InstanceProps.ButtonGroup = "OnlineSessions";
			m_buttonToolSessionUp.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.ImageOnly;
			m_buttonToolSessionUp.InstanceProps.AppearancesSmall.Appearance.Image = bmUp; 
			m_buttonToolSessionUp.SharedProps.Spring = true;
			m_ribbonGroupSessions.Tools.Add(m_buttonToolSessionUp);

			m_buttonToolSessionDown = new ButtonTool("OnlineMeasurement.ButtonSessionDown");
			m_buttonToolSessionDown.InstanceProps.ButtonGroup = "OnlineSessions";
			m_buttonToolSessionDown.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.ImageOnly;
			m_buttonToolSessionDown.InstanceProps.AppearancesSmall.Appearance.Image = bmDown; 
			m_buttonToolSessionDown.SharedProps.Spring = true;
			m_ribbonGroupSessions.Tools.Add(m_buttonToolSessionDown);

			LabelTool lt3 = new LabelTool("OnlineMeasurement.Dummy2");
			m_ribbonGroupSessions.Tools.Add(lt3);

			m_buttonSession = new StateButtonTool[MAX_SESSIONS];
			for (int i = 0; i < m_buttonSession.Length; i++)
			{
				// Resource names are one-based ("Session1" to "Session9"), while the Tag and the
				// array index are zero-based.
				Bitmap bm = (Bitmap)m_rm.GetObject("Session" + (i+1).ToString() + ".Bitmap");
				bm.MakeTransparent(bm.GetPixel(0,0));

				m_buttonSession[i] = new StateButtonTool("ButtonOnlineSession." + i.ToString() + "." + (m_iDevice).ToString());
				m_buttonSession[i].InstanceProps.AppearancesSmall.Appearance.Image = bm; 
				m_buttonSession[i].InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.ImageOnly;
				m_buttonSession[i].Tag = i;
			}
		
			// The buttons are added in the order 0,3,6,1,4,7,2,5,8 rather than by index. Handlers
			// identify the session through Tag, so only the display order depends on this
			// sequence.
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[0]);
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[3]);
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[6]);
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[1]);
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[4]);
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[7]);
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[2]);
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[5]);
			m_ribbonGroupSessions.Tools.Add(m_buttonSession[8]);

			ribbonTab.Groups.Add(m_ribbonGroupSessions);

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Rebuilds the whole module UI on every entry. It resets the sessions, reads the
		/// configuration, prepares the log paths and offers to delete old split logs. It then
		/// creates the tabs and controls hidden, opens the device, starts the timer, runs one
		/// immediate tick, and finally offers to restore log files that were left behind. Returns 0
		/// on every path shown.
		/// </summary>
		public override int Activate(Panel panel, Database database, ProgramType programType, UserRights userRights)
		{
			if (m_bFirstActivation)
			{
				// The count box is as wide as the caption label minus both arrow buttons.
				m_textToolSessions.SharedProps.Width = m_labelDummy.WidthResolved - 2 * m_buttonToolSessionUp.WidthResolved;

				m_buttonToolSessionUp.ToolClick += new ToolClickEventHandler(OnNumberOfSessionsUp);
				m_buttonToolSessionDown.ToolClick += new ToolClickEventHandler(OnNumberOfSessionsDown);

				m_buttonSessionClickHandler = new ToolClickEventHandler[m_buttonSession.Length];
				
				for (int i = 0; i < m_buttonSession.Length; ++i)
				{
					m_buttonSessionClickHandler[i] = new ToolClickEventHandler(OnNewSessionSelected);
					m_buttonSession[i].ToolClick += m_buttonSessionClickHandler[i];
				}

				m_bFirstActivation = false;
			}

			Cursor.Current = Cursors.WaitCursor;

			m_programType = programType;
			m_userRights = userRights;

			m_bInit = true;
			m_bReading = false;
			m_strSerialNumber = string.Empty;
			
			m_iActualSession = 0;
			m_strActualRefrigerant = string.Empty;
			m_iActualPressureMode = -1;

			m_database = database;

			// New sessions on every activation. Only session 0 starts as used;
			// SetNumberOfParallelSessions(1) below confirms this.
			m_sessions = new Session[MAX_SESSIONS];
			for (int i = 0; i < MAX_SESSIONS; ++i)
			{
				m_sessions[i] = new Session();
			}
			m_sessions[0].Used = true;
			m_sessions[0].Started = false;

			m_iTop = 50;

			m_bSelectNewSession = false;

			m_iZIV = null;

			SetNumberOfParallelSessions(1);
			
			Config config = new Config(m_database);
			m_iLinesToSplitAfter = config.OnlineSplitter;
			// Logging is on when backup is configured or splitting is active, because splitting
			// works on the live log file.
			m_bWriteLog = config.BackupOnlineValues || m_iLinesToSplitAfter > 0;
			m_bAdmin = config.IsAdmin;
			m_iOnlineDisplayZoom = Int32.Parse(config.getValue("Online.LargeDisplay", "100"));
			if (m_iOnlineDisplayZoom < 50)
				m_iOnlineDisplayZoom = 100;

			string strLogPath = m_database.Directory + Path.DirectorySeparatorChar + "Log";
			System.IO.Directory.CreateDirectory(strLogPath);
			
			m_strLogFile = new string[MAX_SESSIONS];
			for (int i = 0; i < MAX_SESSIONS; ++i)
			{
				// Example: device 350, session 2 gives <database>\Log\Online350.2.csv.
				m_strLogFile[i] = strLogPath + Path.DirectorySeparatorChar + "Online" + m_iDevice.ToString() + "." + i.ToString() + ".csv";
			}

			// Runs while m_iActualSession is 0, so it looks only for files derived from session
			// 0's log name.
			AskAndDeleteOldLogFiles();

			panel.SuspendLayout();

			// The device number selects the header suffix. Device 330 in Regulation gets "/335"
			// appended, and 560 is widened to "556/560" by text replacement.
			if (m_iDevice == 3502010)
			{
				m_strHeader = Localize.GetText(m_rm, "Header.OnlineMeasurement.Text") + 
					" obbera 350";
			}
			else if (m_iDevice == 350)
			{
				m_strHeader = Localize.GetText(m_rm, "Header.OnlineMeasurement.Text") + 
					" obbera 350 S/M/XL";
			}
			else
			{
				m_strHeader = Localize.GetText(m_rm, "Header.OnlineMeasurement.Text") + 
					" obbera " + m_iDevice.ToString();
			}

			if (m_iDevice == 330 && m_programType == ProgramType.Regulation)
			{
				m_strHeader += "/335";
			}
			if (m_iDevice == 560)
			{
				m_strHeader = m_strHeader.Replace("560", "556/560");
			}
			m_modulPanel = panel;

			// Part 1 (top)

			m_iTop = 10;

			// Only Regulation shows the session group, so parallel sessions and the start-all and
			// stop-all buttons exist only there.
			if (m_programType == ProgramType.Regulation)
			{
				m_ribbonGroupSessions.Visible = true;
			}
			else
			{
				m_ribbonGroupSessions.Visible = false;
			}
			
			base.OnModulHeader(m_strHeader);

			// Controls are created hidden. The positions set here are provisional because OnResize
			// recomputes them.
			m_buttonStart = new TButtonEx(m_rm, "Start", TButtonEx.Schemes.Big);
			m_buttonStart.Hide();
			m_buttonStart.Enabled = false;
			m_buttonStart.Location = new Point(10, m_iTop);
			m_buttonStart.Click += new EventHandler(OnStartClick);

			m_buttonStop = new TButtonEx(m_rm, "Stop", TButtonEx.Schemes.BigRed);
			m_buttonStop.Hide();
			m_buttonStop.Location = new Point(25 + m_buttonStart.Width, m_iTop);
			m_buttonStop.Click += new EventHandler(OnStopClick);
			m_buttonStop.Enabled = false;

			m_buttonStartAll = new TButtonEx(m_rm, "StartAll", TButtonEx.Schemes.Big);
			m_buttonStartAll.Hide();
			m_buttonStartAll.Left = m_buttonStart.Left;
			m_buttonStartAll.Top = m_buttonStart.Bottom + 10;
			m_buttonStartAll.Click += new EventHandler(OnStartAllClick);

			m_buttonStopAll = new TButtonEx(m_rm, "StopAll", TButtonEx.Schemes.BigRed);
			m_buttonStopAll.Hide();
			m_buttonStopAll.Left = m_buttonStop.Left;
			m_buttonStopAll.Top = m_buttonStartAll.Top;
			m_buttonStopAll.Enabled = false;
			m_buttonStopAll.Click += new EventHandler(OnStopAllClick);

			m_labelMeasType = new TLabel(Localize.GetText(m_rm, "Label.MeasureType.Text"), 
				m_buttonStop.Right + 15, m_iTop + 3);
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

			DB.Report report = new DB.Report(m_database);
			FieldList fl = MeasureTypes.TranslateNames(m_database, m_programType, true);
			// The configured default type is matched by its display text. It falls back to the
			// entry with key "99", and Research always uses that entry.
			string strDefaultMeasType = config.getValue("Online.DefaultMeasType", fl.GetField("99"));
			if (m_programType == ProgramType.Research)
			{
				strDefaultMeasType = fl.GetField("99");
				m_comboMeasType.Enabled = false;
				m_comboMeasType.Hide();
			}
			int iDefaultMeasTypeIndex = 0;
			for (int i = 0; i < fl.Count; i++)
			{
				m_comboMeasType.Items.Add(fl.GetField(i));
				if (fl.GetField(i) == strDefaultMeasType)
					iDefaultMeasTypeIndex = i;
			}
			// If the default text is not found, index 0 stays selected. The guard skips selection
			// when the list is empty, and SelectedIndex then stays -1.
			if (m_comboMeasType.Items.Count > iDefaultMeasTypeIndex)
				m_comboMeasType.SelectedIndex = iDefaultMeasTypeIndex;

			m_sessions[0].MeasTypeIndex = m_comboMeasType.SelectedIndex;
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
			// Range of 1..3600 s. Once the device is open, its minimum replaces Minimum.
			m_upDownCycle.Maximum = 60 * 60; // 1 h
			m_upDownCycle.Minimum = 1; 
			m_upDownCycle.Value = 1;
			m_iCycle = 1000;
			m_iTimerCounter = 0;

			m_labelSec = new TLabel();
			m_labelSec.Text = Localize.GetText(m_rm, "Label.Seconds.Text");
			m_labelSec.Enabled = false;
			m_labelSec.Hide();

			try
			{
				// Cycle key per measurement type, "Online.<type>.Cycle". A non-numeric or
				// out-of-range value is swallowed and 1 s remains.
				string strCycle = config.getValue("Online." + (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex] + ".Cycle", "1");
				m_upDownCycle.Value = Convert.ToInt32(strCycle);
			}
			catch{}

			m_checkAddDigit = new TCheckBox();
			m_checkAddDigit.Hide();
			m_checkAddDigit.Width = 15;
			m_checkAddDigit.Checked = config.getValue("OnlineAddDigit", "0").Equals("1");
			m_checkAddDigit.CheckedChanged += new EventHandler(OnCheckAddDigitChanged);

			m_labelAddDigit = new TLabel();
			m_labelAddDigit.Text = Localize.GetText(m_rm, "Label.AdditionalDigit.Text");
			m_labelAddDigit.Hide();

			m_checkManual.CheckedChanged += new EventHandler(this.OnCheckManualChanged);
			// Only devices 350 and 3502010 can switch to automatic program mode. All other devices
			// are locked to manual, which keeps the cycle controls enabled through
			// OnCheckManualChanged.
			if (m_iDevice == 350 || m_iDevice == 3502010)
			{
				m_checkManual.Checked = config.getValue("Online.Manual", "1").Equals("1");
			}
			else
			{
				m_checkManual.Checked = true;
				m_checkManual.Enabled = false;
			}
			m_sessions[0].Manual = m_checkManual.Checked;

			// The zeroing box sits over the stop-button area. ShowZeroingInfo swaps it with the
			// setup controls.
			m_infoZeroing = new TInfoBox(GetPreparationString(),
				m_buttonStop.Left,
				m_buttonStart.Top,
				300, m_buttonStop.Height + 20);
			m_infoZeroing.Hide();
			m_bIsZeroing = false;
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

			m_pictureBox = new PictureBox();
			m_pictureBox.Size = new Size(32, 32);
			m_pictureBox.Hide();

			// The no-device box has the same bounds as the tab control (OnResize copies them). Its
			// button opens the configuration link for the device.
			m_infoNoDevice = new TInfoBox(string.Empty, 
				5,
				90,
				m_modulPanel.Width, m_modulPanel.Height - 110);
			m_infoNoDevice.ButtonText = Localize.GetText(m_rm, "Button.ConfigureInstrument.Text");
			m_infoNoDevice.ShowButton = false;
			m_infoNoDevice.Click += new EventHandler(OnButtonConfigureInstrumentClicked);
			m_infoNoDevice.Hide();

			m_tabControl = new UltraTabControl();
			m_tabControl.Left = 5;
			m_tabControl.Top = 90;
			m_tabControl.Width = m_modulPanel.Width - 16;
			m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 20;
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.SystemDefault;
			m_tabControl.TabLayoutStyle = TabLayoutStyle.MultiRowAlignedWithSpace;
			m_modulPanel.Controls.Add(m_tabControl);
			m_tabControl.Hide();

			// tab page for table
			UltraTabPageControl tabPageTable = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Table.Text", string.Empty);

			// Each session gets its own list on the shared table tab. Only the list of the actual
			// session is visible, and OnNewSessionSelected switches which one that is.
			for (int iSession = 0; iSession < 9; ++iSession)
			{
				m_sessions[iSession].ListTable = new TListView();
				m_sessions[iSession].ListTable.Hide();
				m_sessions[iSession].ListTable.View = View.Details;
				m_sessions[iSession].ListTable.FullRowSelect = true;
				m_sessions[iSession].ListTable.GridLines = true;
				m_sessions[iSession].ListTable.HideSelection = false;
				m_sessions[iSession].ListTable.Activation = ItemActivation.Standard;
				m_sessions[iSession].ListTable.LabelEdit = false;
				m_sessions[iSession].ListTable.MultiSelect = false;
				m_sessions[iSession].ListTable.Columns.Add(m_rm.GetString("Column.DateTime.Text"), -2, HorizontalAlignment.Left);
				tabPageTable.Controls.Add(m_sessions[iSession].ListTable);
			}
			m_sessions[0].ListTable.Show();

			m_buttonSaveTable = new TButtonX(m_rm, "SaveValuesAs");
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

			m_infoMeasPhase = new TInfoBox(string.Empty, 
				5,
				90,
				m_modulPanel.Width, m_modulPanel.Height - 110);
			m_infoMeasPhase.Hide();
			tabPageTable.Controls.Add(m_infoMeasPhase);

			// tab page for display
			m_tabPageDisplay = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Display.Text", string.Empty);

			for (int iSession = 0; iSession < 9; ++iSession)
			{
				m_sessions[iSession].PanelDisplay = new Panel();
				m_sessions[iSession].PanelDisplay.AutoScroll = true;
				m_sessions[iSession].PanelDisplay.BackColor = Color.Transparent;
				m_sessions[iSession].PanelDisplay.Hide();
				m_tabPageDisplay.Controls.Add(m_sessions[iSession].PanelDisplay);
			}
			m_sessions[0].PanelDisplay.Show();

			m_buttonSaveDisplay = new TButtonX(m_rm, "SaveActualValue");
			m_buttonSaveDisplay.Hide();
			m_buttonSaveDisplay.Enabled = false;
			m_buttonSaveDisplay.Click += new EventHandler(OnSaveActualValue);
			m_tabPageDisplay.Controls.Add(m_buttonSaveDisplay);

			m_comboDisplayType = new ComboBox();
			m_comboDisplayType.FlatStyle = FlatStyle.System;
			m_comboDisplayType.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboDisplayType.Width = m_buttonSaveDisplay.Width;
			m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Actual.Text"));
			m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Mean.Text"));
			m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Min.Text"));
			m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Max.Text"));
			m_comboDisplayType.SelectedIndex = 0;
			m_tabPageDisplay.Controls.Add(m_comboDisplayType);

			m_buttonReset = new TButtonX(m_rm, "Reset");
			m_buttonReset.Click += new EventHandler(OnButtonResetClicked);
			m_tabPageDisplay.Controls.Add(m_buttonReset);

			m_iOnlineDisplayZoom = Int32.Parse(config.getValue("Online.LargeDisplay", "100"));
			if (m_iOnlineDisplayZoom < 50)
				m_iOnlineDisplayZoom = 100;

			m_buttonFullscreen = new TButtonX(m_rm, "Fullscreen");
			m_buttonFullscreen.Click += new EventHandler(OnButtonFullscreen);
			m_tabPageDisplay.Controls.Add(m_buttonFullscreen);

			m_checkMiniForm = new TCheckBox();
			m_checkMiniForm.AutoSize = true;
			m_checkMiniForm.Text = Localize.GetText(m_rm, "Check.MiniForm.Text");
			m_checkMiniForm.Checked = config.ShowMiniOnlineForm;
			// Saved on every toggle. The mini form receives values only while this box is checked
			// (see UpdateBigScaleDisplay).
			m_checkMiniForm.CheckedChanged += delegate(object sender, EventArgs e)
			{
				config.ShowMiniOnlineForm = m_checkMiniForm.Checked;
			};
			m_tabPageDisplay.Controls.Add(m_checkMiniForm);

			m_trackBarSize = new TTrackBar();
			m_trackBarSize.BackColor = Color.Transparent;
			m_trackBarSize.Width = 200;
			m_trackBarSize.Minimum = 50;
			m_trackBarSize.Maximum = 500;
			m_trackBarSize.Value = m_iOnlineDisplayZoom;
			m_trackBarSize.TickFrequency = 50;
			m_trackBarSize.ValueChanged += new EventHandler(OnOnlineDisplayZoomChanged);
			m_tabPageDisplay.Controls.Add(m_trackBarSize);

			m_labelSize = new TLabel();
			m_labelSize.Text = Localize.GetText(m_rm, "Label.DisplayZoom.Text");
			m_tabPageDisplay.Controls.Add(m_labelSize);

			// tab page for graphics
			UltraTabPageControl tabPageChart = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Chart.Text", string.Empty);

			m_infoAlarm = new TInfoBox(Localize.GetText(m_rm, "Info.AlarmLimit.Text"),
				10, 20,	30, 40);
			m_infoAlarm.Hide();
			tabPageChart.Controls.Add(m_infoAlarm);

			m_buttonGraphDialog = new TButtonX(m_rm, "GraphSettings");
			m_buttonGraphDialog.Click += new EventHandler(OnButtonGraphDialog);
			tabPageChart.Controls.Add(m_buttonGraphDialog);

			m_buttonExportGraphics = new TButtonX(m_rm, "SaveBitmap");
			m_buttonExportGraphics.Click += new EventHandler(OnButtonSaveBitmap);
			tabPageChart.Controls.Add(m_buttonExportGraphics);


			// The graph settings key uses the default type's display text here, while
			// OnMeasTypeChanged and Deactivate use the numeric type index.
			string strGraphSettingsKey = "TGraphSettings.Online." + strDefaultMeasType + "." + Localize.Location.Name;
			for (int iSession = 0; iSession < MAX_SESSIONS; ++iSession)
			{
				m_sessions[iSession].Graph = new TGraph();
				m_sessions[iSession].Graph.Settings = config.getValueLong(strGraphSettingsKey, string.Empty);
			}
			m_bConnected = false;

			string strOnlineChannelDefaults = string.Empty;
			// Opened once here. If it is null, the tick calls OpenDevice again on each connect
			// attempt.
			m_device = OpenDevice();
			if (m_device != null)
			{
				m_device.LogMessage += new Log.LogEvent(this.OnLogMessage);
				m_upDownCycle.Minimum = m_device.GetMinOnlineCycle();
				
				if (m_programType == ProgramType.RLT)
				{
					// Default display order for RLT: "unit channel" entries joined by '$', for
					// example "°C <dewpoint id>$°C <bubble id>...".
					strOnlineChannelDefaults = "°C " + m_device.GetChannelIdent("Dewpoint") +
						"$°C " + m_device.GetChannelIdent("BubblePoint") +
						"$°C " + m_device.GetChannelIdent("VaporizationTemperature") +
						"$K " + m_device.GetChannelIdent("SuperHeating") +
						"$bar " + m_device.GetChannelIdent("VaporizationPressure") +
						"$bar " + m_device.GetChannelIdent("LiquefactionPressure");
				}
			}

			// Saved display order for the default type, '$'-separated. An empty result splits into
			// one empty entry, not into an empty array.
			string strUserDefinedOnlineChannels = config.getValueLong("OnlineDisplayOrder." + strDefaultMeasType, strOnlineChannelDefaults);
			string[] astrUserDefinedOnlineChannels = strUserDefinedOnlineChannels.Split(new char[]{'$'});


			string strUserDefinedAlarmLimits = config.getValueLong("OnlineAlarmLimits", string.Empty);
			string[] astrUserDefinedAlarmLimits = strUserDefinedAlarmLimits.Split(new char[]{'$'});
			FieldList alarmLimits = new FieldList();
			// Alarm limits alternate name and value. Example: "CO$100$O2$#3" gives CO=100 and
			// O2=#3. A trailing unpaired entry is dropped by Length / 2.
			for (int i = 0; i < astrUserDefinedAlarmLimits.Length / 2; ++i)
			{
				alarmLimits.AddField(astrUserDefinedAlarmLimits[2 * i],
					astrUserDefinedAlarmLimits[2 * i + 1]);
			}

			for (int i = 0; i < MAX_SESSIONS; ++i)
			{
				m_sessions[i].Graph.ShowXMinutes = true;
				m_sessions[i].Graph.TicksY = 10;
				tabPageChart.Controls.Add(m_sessions[i].Graph);
			}

			// Hook that lets a derived class add its own tab. It does nothing by default.
			CreateFluegasMatrix(m_tabControl);

			// tab page for display order
			m_tabPageDisplayOrder = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.DisplayOrder.Text", string.Empty);
			for (int iSession = 0; iSession < MAX_SESSIONS; ++iSession)
			{
				m_sessions[iSession].PanelDisplayOrder = new Panel();
				m_sessions[iSession].PanelDisplayOrder.AutoScroll = true;
				m_sessions[iSession].PanelDisplayOrder.Hide();
				m_sessions[iSession].PanelDisplayOrder.BackColor = Color.Transparent;
				m_tabPageDisplayOrder.Controls.Add(m_sessions[iSession].PanelDisplayOrder);

				// The sort option appears only for devices 350 and 3502010.
				bool bShowSort = m_iDevice == 350 || m_iDevice == 3502010;
				m_sessions[iSession].DisplayOrderPanel = new DisplayOrderPanel(m_programType == ProgramType.Regulation, bShowSort);
				m_sessions[iSession].DisplayOrderPanel.Location = new Point(0, 0);
				m_sessions[iSession].DisplayOrderPanel.DisplayChannels = astrUserDefinedOnlineChannels;
				m_sessions[iSession].DisplayOrderPanel.AlarmLimits = alarmLimits;
				m_sessions[iSession].DisplayOrderPanel.OrderChanged += new EventHandler(OnDisplayOrderChanged);
				m_sessions[iSession].PanelDisplayOrder.Controls.Add(m_sessions[iSession].DisplayOrderPanel);
				
				if (m_iDevice == 350 || m_iDevice == 3502010)
				{
					string strPreferedInstrumentGroup = "Online." + (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex] + ".InstrumentGroup";
					m_sessions[iSession].DisplayOrderPanel.PreferedInstrumentGroup = config.getValue(strPreferedInstrumentGroup, string.Empty);
				}
			}

			m_comboInstrumentGroup.Items.Add(Localize.GetText(m_rm, "Combo.All.Text"));
			m_comboInstrumentGroup.SelectedIndex = 0;
			if (m_iDevice == 350 || m_iDevice == 3502010)
			{
				FieldList instrumentGroups = new FieldList();

				// Groups are numbered 1..NextNumber-1 and empty names are skipped, so a combo
				// index need not equal a group number. Index 0 is always "All".
				string strNextNumber = config.getValue("InstrumentGroup.NextNumber", "1");
				int iNextNumber = Convert.ToInt32(strNextNumber);
				for (int i = 1; i < iNextNumber; i++)
				{
					string strName = config.getValue("InstrumentGroup." + i.ToString(), string.Empty);
					if (strName.Length > 0)
					{
						string strConfiguration = config.getValueLong("InstrumentGroup." + i.ToString(), string.Empty);
						instrumentGroups.AddField(strName, strConfiguration);
						m_comboInstrumentGroup.Items.Add(strName);
					}
				}

				for (int iSession = 0; iSession <9; iSession++)
				{
					m_sessions[iSession].DisplayOrderPanel.InstrumentGroups = instrumentGroups;
				}

				string strPreferedInstrumentGroup = "Online." + strDefaultMeasType + ".InstrumentGroup";
				string strLastInstrumentGroup = config.getValue(strPreferedInstrumentGroup, string.Empty);
				int iSel = 0;
				for (int i = 0; i < m_comboInstrumentGroup.Items.Count; i++)
				{
					string str = m_comboInstrumentGroup.Items[i] as string;
					if (str == strLastInstrumentGroup)
					{
						iSel = i;
						break;
					}
				}
				m_comboInstrumentGroup.SelectedIndex = iSel;
				// The handler is attached only after the initial selection, so restoring the saved
				// group does not write it back to the configuration.
				m_comboInstrumentGroup.SelectedIndexChanged += new EventHandler(OnInstrumentGroupChanged);
			}
			else
			{
				m_comboInstrumentGroup.Enabled = false;
			}

			m_infoBox = new TInfoBox(string.Empty, 
				10,
				10,
				300, 80);
			m_infoBox.Hide();
			m_tabPageDisplayOrder.Controls.Add(m_infoBox);

			// tab page for device control
			m_tabPageDeviceControl = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.DeviceControl.Text", string.Empty);
			m_tabPageDeviceControl.AutoScroll = true;

			// tab page for input fields

			m_tabPageInputFields = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.InputFields.Text", string.Empty);
			m_tabPageInputFields.AutoScroll = true;

			for (int iSession = 0; iSession < MAX_SESSIONS; ++iSession)
			{
				m_sessions[iSession].EntryInputFields = new TEntryMask();
				m_sessions[iSession].EntryInputFields.Hide();
				m_sessions[iSession].EntryInputFields.Left = 10;
				m_sessions[iSession].EntryInputFields.Top = 10;
				m_tabPageInputFields.Controls.Add(m_sessions[iSession].EntryInputFields);
			}
			m_sessions[0].EntryInputFields.Show();

			// Part 3 (system)
			m_timeLastIsAlive = DateTime.Now;

			// Base tick of 500 ms. A failed connect or a lost device raises the interval to 5000
			// ms, and each start sets it back to 500 ms.
			m_timer = new Timer();
			m_timer.Interval = 500;
			m_timer.Enabled = true;
			m_bInTimer = 0;

			m_timer.Tick += new EventHandler(this.OnTimerTick);

			// And at the end, we add all controls to the parent panel (to avoid flickering)
			m_modulPanel.Controls.Add(m_buttonStart);
			m_modulPanel.Controls.Add(m_buttonStop);

			m_modulPanel.Controls.Add(m_buttonStartAll);
			m_modulPanel.Controls.Add(m_buttonStopAll);

			// Users without the Operate flag get the full setup row. Operate users get only start
			// and stop, and they open on the display tab.
			if ((m_userRights & UserRights.Operate) == 0)
			{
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
				m_upDownCycle.Value = 0;
				m_tabControl.SelectedTab = m_tabPageDisplay.Tab;
			}

			m_modulPanel.Controls.Add(m_infoZeroing);
			if (m_programType == ProgramType.RLT)
			{
				m_modulPanel.Controls.Add(m_labelRefrigerant);
				m_modulPanel.Controls.Add(m_textRefrigerant);
				m_modulPanel.Controls.Add(m_labelPressureMode);
				m_modulPanel.Controls.Add(m_textPressureMode);
			}
			m_modulPanel.Controls.Add(m_pictureBox);
			m_modulPanel.Controls.Add(m_tabControl);

			// Lays out once now, then again on every panel resize.
			OnResize(this, null);
			m_modulPanel.Resize += new EventHandler(OnResize);

			m_tabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnTabSelectionChanged);

			panel.ResumeLayout();

			// create a helper for USB plug events
			m_usbNotifier = new USBNotifier();
			m_usbNotifier.Arrived += new EventHandler(OnUSBChanged);
			m_usbNotifier.Removed += new EventHandler(OnUSBChanged);

			InitOnlinePanel();

			m_buttonStart.Show();
			m_buttonStop.Show();
			ShowZeroingInfo(false);
			m_checkAddDigit.Show();

			if (m_programType == ProgramType.Research)
			{
				m_labelMeasType.Hide();
				m_comboMeasType.Hide();
			}
			else
			{
				m_labelMeasType.Show();
				m_comboMeasType.Show();
			}

			if (m_programType == ProgramType.Regulation)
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
			m_infoNoDevice.Show();
			m_tabControl.Hide();

			m_infoNoDevice.Text = Localize.GetText(m_rm,
				"Infobox.ConnectDevice.Text");
			m_modulPanel.Controls.Add(m_infoNoDevice);
			m_modulPanel.Refresh();

			m_miniDisplayForm = new MiniDisplayForm();
			m_miniDisplayForm.Hide();

			// Loads the graph settings, display order and input fields for the preselected type.
			// For device 350 it also decides whether automatic mode is available.
			OnMeasTypeChanged(this, EventArgs.Empty);

			m_infoNoDevice.Text = Localize.GetText(m_rm, "Info.NoConnection.Text");
			m_infoNoDevice.ShowButton = true;

			// An immediate tick tries to connect now instead of after the first 500 ms.
			OnTimerTick(this, EventArgs.Empty);

			m_buttonSession[0].Checked = true;
			for (int i = 1; i < m_buttonSession.Length; ++i)
			{
				m_buttonSession[i].Checked = false;
			}
			Cursor.Current = Cursors.Default;

			// Runs after all controls exist, because a restore fills the session lists and sets
			// button states.
			RestoreLog();

			m_bFirstRead = true;

			return 0;
		}

		/// <summary>
		/// Text shown in the zeroing box. Derived classes may replace it.
		/// </summary>
		protected virtual string GetPreparationString()
		{
			return Localize.GetText(m_rm, "DeviceZeroing.Text");
		}

		/// <summary>
		/// When a derived class returns false, the connect attempt throws and is handled like any
		/// connect failure, including the 5 s retry.
		/// </summary>
		protected virtual bool IsCheckForPreconditionsPassed()
		{
			return true;
		}

		protected virtual Panel GetOnlineOptionsPanel()
		{
			// Called by InitOnlinePanel only when the device reports that it has online options.
			return m_device.CreateOnlineOptionsPanel();
		}

		/// <summary>
		/// Hook that Deactivate calls after the save prompts.
		/// </summary>
		protected virtual void CloseOptionsPanel()
		{
		}

		/// <summary>
		/// Returns false to keep the module active when zeroing is running, when the timer is still
		/// busy after 30 wait dialogs, when the user cancels, or when a requested save fails.
		/// Otherwise it stops all sessions, saves alarm limits, per-type cycles, the default type,
		/// the manual flag and the actual session's graph settings, disposes the device, deletes
		/// the live logs and clears the panel.
		/// </summary>
		public override bool Deactivate()
		{
			if (m_bIsZeroing)
			{
				Error.showInfo(m_rm, 18071);
				return false;
			}

			// wait until the timer event is completed
			int iCount = 0;
			// While a tick or a start holds the counter, a modal wait dialog is shown again and
			// again, up to 30 times.
			while (m_bInTimer > 0)
			{
				WaitUSBDialog wd = new WaitUSBDialog();
				wd.ShowDialog();
				iCount++;
				if (iCount > 30)
				{
					return false;
				}
			}

			// All running sessions are stopped before the save prompts, so the data offered for
			// saving is final.
			OnStopAllClick(this, EventArgs.Empty);

			for (int i = 0; i < MAX_SESSIONS; ++i)
			{
				for (int j = 0; j < m_buttonSession.Length; ++j)
				{
					m_buttonSession[j].Checked = false;
				}
				m_buttonSession[i].ToolClick -= m_buttonSessionClickHandler[i];
				m_buttonSessionClickHandler[i] = null;

				if (! m_sessions[i].DataSaved)
				{
					if ((m_userRights & UserRights.Operate) == 0)
					{
						m_iActualSession = i;
						m_buttonSession[i].Checked = true;
						DialogResult result = DialogResult.Cancel;
						if (m_ribbonGroupSessions.Visible)
						{
							// With one configured session the generic question is asked; with
							// more, the message names the one-based session number.
							if (m_textToolSessions.Text == "1")
							{
								result = Error.showYesNoCancel(m_modulPanel, m_rm, 18030);
							}
							else
							{
								result = Error.showYesNoCancelText(m_modulPanel, m_rm, 18067, (i+1).ToString());
							}
						}
						else
						{
							result = Error.showYesNoCancel(m_modulPanel, m_rm, 18030);
						}
						switch (result)
						{
						case DialogResult.Yes: 
							// OnSaveClick works on m_iActualSession, which is set to i above. If
							// the data is still unsaved afterwards (location dialog cancelled, or
							// a database error), deactivation is refused.
							OnSaveClick(this, EventArgs.Empty);
							if (! m_sessions[i].DataSaved)
							{
								Error.showInfo(m_rm, 18031);
								return false;
							}
							break;
						case DialogResult.No: 
							break;
						default:
							return false;
						}
					}
				}
			}

			CloseOptionsPanel();
			m_ribbonGroupSessions.Visible = false;

			// save alarm limits
			FieldList fl = m_sessions[m_iActualSession].DisplayOrderPanel.AlarmLimits;
			string strAlarmLimits = string.Empty;
			for (int i = 0; i < fl.Count; ++i)
			{
				if (i > 0)
					strAlarmLimits += "$";
				strAlarmLimits += fl.GetFieldName(i) + "$" + fl.GetField(i);
			}
			Config config = new Config(m_database);
			config.setValueLong("OnlineAlarmLimits", strAlarmLimits);

			// save cycles
			for (int i = 0; i < MAX_SESSIONS; ++i)
			{
				if (m_sessions[i].Used)
				{
					string strMeasurementMode = (string)m_comboMeasType.Items[m_sessions[i].MeasTypeIndex];
					config.setValue("Online." + strMeasurementMode + ".Cycle", m_sessions[i].Cycle.TotalSeconds.ToString());
				}
			}

			string strDefaultMeasType = (string)m_comboMeasType.Items[m_sessions[m_iActualSession].MeasTypeIndex];
			config.setValue("Online.DefaultMeasType", strDefaultMeasType);
			config.setValue("Online.Manual", m_checkManual.Checked ? "1" : "0");

			if (m_sessions[m_iActualSession].Graph != null)
			{
				DB.Report report = new DB.Report(m_database);
				FieldList templates = MeasureTypes.ChangeToString(report.AvailableTemplates(), m_database, m_programType);
				// The numeric type comes from the "MeasureData.<n>" key whose display text equals
				// the combo text. It stays 99 if nothing matches or parsing fails.
				int iMeasTypeIndex = 99;
				try
				{
					for (int i = 0; i < templates.Count; i++)
					{
						if (templates.GetField(i) == (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex])
						{
							string strMeasureType = templates.GetFieldName(i).Replace("MeasureData.", string.Empty);
							iMeasTypeIndex = Convert.ToInt32(strMeasureType);
						}
					}
				}
				catch
				{
				}

				string strGraphSettingsKey = "TGraphSettings.Online." + iMeasTypeIndex.ToString() + "." + Localize.Location.Name;
				config.setValueLong(strGraphSettingsKey, m_sessions[m_iActualSession].Graph.Settings);
			}

			
			m_timer.Enabled = false;
			m_timer = null;
			m_bReading = false;
			m_usbNotifier = null;
			if (m_device != null)
			{
				m_device.Dispose();
			}
			m_device = null;

			m_strOnlineConfiguration = null;

			// All nine live logs are deleted here, so RestoreLog only finds files left behind when
			// deactivation did not reach this point.
			for (int i = 0; i < 9; ++i)
			{
				File.Delete(m_strLogFile[i]);
				m_strLogFile[i] = null;
			}
			m_strLogFile = null;
			m_modulPanel.Resize -= new EventHandler(OnResize);

			// Clears the accept and cancel buttons on the host form before the controls are
			// disposed.
			Form form = (Form)m_modulPanel.TopLevelControl;
			form.AcceptButton = null;
			form.CancelButton = null;

			m_buttonStart.Dispose();
			m_buttonStop.Dispose();
			m_buttonStartAll.Dispose();
			m_buttonStopAll.Dispose();
			m_buttonSaveTable.Dispose();
			if (m_buttonExcelTable != null) m_buttonExcelTable.Dispose();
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

			// Releases every session's controls and the sessions themselves; m_sessions becomes
			// null below.
			for (int i = 0; i < MAX_SESSIONS; ++i)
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

			m_modulPanel.Controls.Clear();

			m_sessions = null;

			m_comboInstrumentGroup = null;
			m_labelInstrumentGroup = null;

			return true;
		}

		#endregion

		#region private methods
		//---------- private methods ------------------------

		private void OnResize(object sender, EventArgs e)
		{
			// Lays out every control from the current panel size. It returns at once before
			// Activate has created the controls and after Deactivate has nulled the start button.
			if (m_buttonStart == null)
				return;
			{
				if (m_ribbonGroupSessions.Visible)
				{
					m_buttonStartAll.Show();
					m_buttonStopAll.Show();

					bool bAnyNotStarted = false;
					bool bAnyStarted = false;
					for (int iSession = 0; iSession < 9; iSession++)
					{
						if (! m_sessions[iSession].Started && m_sessions[iSession].Used)
						{
							bAnyNotStarted = true;
						}
						if (m_sessions[iSession].Started)
						{
							bAnyStarted = true;
						}
					}

					// Start-all needs an idle used session, and stop-all needs a running one. Both
					// also need session index 1 to be in use, that is, at least two parallel
					// sessions.
					m_buttonStartAll.Enabled = bAnyNotStarted && m_sessions[1].Used;
					m_buttonStopAll.Enabled  = bAnyStarted && m_sessions[1].Used;
				}
				else
				{
					m_buttonStartAll.Hide();
					m_buttonStopAll.Hide();
				}
				m_labelMeasType.Left = m_buttonStop.Right + 15;
				m_labelMeasType.Top = m_buttonStop.Top + 3;
				m_labelInstrumentGroup.Left = m_labelMeasType.Left;
				m_labelInstrumentGroup.Top = m_buttonStopAll.Top + 3;
				// The combos line up 15 px to the right of the widest label among type, group and,
				// for RLT, pressure mode.
				int iMaxRight = m_labelMeasType.Right;
				if (m_labelInstrumentGroup.Right > iMaxRight)
					iMaxRight = m_labelInstrumentGroup.Right;
				if (m_programType == ProgramType.RLT)
				{
					if (m_labelPressureMode.Right > iMaxRight)
						iMaxRight = m_labelPressureMode.Right;
				}
				iMaxRight += 15;
				m_comboMeasType.Left = iMaxRight;
				m_comboMeasType.Top = m_buttonStop.Top;
				m_textPressureMode.Left = iMaxRight;
				m_comboInstrumentGroup.Left = iMaxRight;
				m_comboInstrumentGroup.Top = m_labelInstrumentGroup.Top - 3; ;

				if (m_programType == ProgramType.Research)
				{
					m_labelCycle.Left = m_buttonStop.Right + 15;
				}
				else
				{
					m_labelCycle.Left = m_comboMeasType.Right + 15;
				}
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

				m_pictureBox.Left = m_modulPanel.Width - 16 - m_pictureBox.Width;
				m_pictureBox.Top = m_buttonStopAll.Bottom - m_pictureBox.Height;
				// Regulation and RLT use a second row (instrument group, or refrigerant and
				// pressure mode), so the tabs start below that row.
				if (m_programType == ProgramType.Regulation || m_programType == ProgramType.RLT)
				{
					m_tabControl.Top = m_comboInstrumentGroup.Bottom + 14;
				}
				else
				{
					m_tabControl.Top = m_infoZeroing.Bottom + 10;
				}
				m_tabControl.Width = m_modulPanel.Width - 16;
				m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 20;

				m_infoNoDevice.Bounds = m_tabControl.Bounds;
				m_infoZeroing.Width = m_tabControl.Right - m_infoZeroing.Left;

				for (int i = 0; i < 9; ++i)
				{
					if (m_sessions[i].ListTable != null)
					{
						m_sessions[i].ListTable.Location = new Point(10, 10);
						m_sessions[i].ListTable.Size = new Size(m_modulPanel.Width - 40, m_modulPanel.Height - 100 - m_tabControl.Top);
					}
				}

				m_buttonGraphDialog.Top = m_tabControl.Height - 60;
				m_buttonGraphDialog.Left = 10;
				m_buttonExportGraphics.Top = m_buttonGraphDialog.Top;
				m_buttonExportGraphics.Left = m_buttonGraphDialog.Right + 15;
				m_infoAlarm.Top = m_buttonExportGraphics.Top - 10;
				m_infoAlarm.Left = m_buttonExportGraphics.Right + 15;
				m_infoAlarm.Width = m_modulPanel.Width - m_infoAlarm.Left - 30;
				m_infoAlarm.Height = 40;

				for (int i = 0; i < 9; ++i)
				{
					if (m_sessions[i].Graph != null)
					{
						m_sessions[i].Graph.Location = new Point(10, 10);
						m_sessions[i].Graph.Size = new Size(m_modulPanel.Width - 40, m_modulPanel.Height - 100 - m_tabControl.Top);
					}
				}
				
				int yPos = m_tabControl.Height - 60;

				m_buttonSaveTable.Location = new Point(10, yPos);
				if (m_buttonExcelTable != null)
				{
					m_buttonExcelTable.Location = new Point(m_buttonSaveTable.Right + 15, yPos);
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

				for (int i = 0; i < 9; ++i)
				{
					m_sessions[i].PanelDisplayOrder.Bounds = m_tabPageDisplayOrder.Bounds;
				}

				m_buttonSaveDisplay.Left = 10;
				m_buttonSaveDisplay.Top = m_tabControl.Height - 60;

				m_comboDisplayType.Left = m_buttonSaveDisplay.Left;
				m_comboDisplayType.Top = m_buttonSaveDisplay.Top;

				m_buttonReset.Left = m_comboDisplayType.Right + 15;
				m_buttonReset.Top = m_buttonSaveDisplay.Top;

				m_trackBarSize.Left = m_buttonReset.Right + 15;
				m_trackBarSize.Top = m_buttonSaveDisplay.Top;

				m_labelSize.Left = m_trackBarSize.Right + 5;
				m_labelSize.Top = m_trackBarSize.Top + 2;

				m_buttonFullscreen.Left = m_labelSize.Right + 15;
				m_buttonFullscreen.Top = m_buttonReset.Top;

				m_checkMiniForm.Left = m_buttonFullscreen.Right + 15;
				m_checkMiniForm.Top = m_buttonFullscreen.Top;

				for (int i = 0; i < 9; ++i)
				{
					m_sessions[i].PanelDisplay.Location = new Point(10, 10);
					m_sessions[i].PanelDisplay.Width = m_modulPanel.Width - 40;
					m_sessions[i].PanelDisplay.Height = m_modulPanel.Height - 100 - m_tabControl.Top;
				}

				// Tile size from the zoom: 100 % gives 150×150, 50 % gives 25 wide by 120 high,
				// and 500 % gives 1150 by 390. Tiles are 5 px smaller than their cell. They fill
				// left to right and wrap when the next cell would pass the panel width.
				int HEIGHT = (int)(90.0 + 0.6 * m_iOnlineDisplayZoom);
				int WIDTH = (int)(-100.0 + 2.5 * m_iOnlineDisplayZoom);

				for (int j = 0; j < 9; ++j)
				{
					if (m_sessions[j].DisplayFields != null)
					{
						int xPos = 0;
						int yPos1 = 0;
						for (int i = 0; i < m_sessions[j].DisplayFields.Length; i++)
						{
							m_sessions[j].DisplayFields[i].Location = new Point(xPos, yPos1);
							m_sessions[j].DisplayFields[i].Width = WIDTH - 5;
							m_sessions[j].DisplayFields[i].Height = HEIGHT - 5;

							xPos += WIDTH;
							if(xPos + WIDTH > m_sessions[j].PanelDisplay.Width)
							{
								xPos = 0;
								yPos1 += HEIGHT;
							}
						}
					}
					m_sessions[j].DisplayOrderPanel.Width = m_tabPageDisplayOrder.Width;
					m_sessions[j].DisplayOrderPanel.Height = m_tabPageDisplayOrder.Height;
				}
			}

			// The device options panel fills the device-control tab with a 24 px margin.
			if (m_panelOnlineOptions != null)
			{
				m_panelOnlineOptions.Left = 10;
				m_panelOnlineOptions.Top = 10;

				m_panelOnlineOptions.Width = m_tabPageDeviceControl.Width - 24;
				m_panelOnlineOptions.Height = m_tabPageDeviceControl.Height - 24;
			}
		}

		/// <summary>
		/// Puts the device's option panel on the device-control tab, or hides that tab when there
		/// is no device or no options. Activate calls it, and so does the tick when it opens the
		/// device late.
		/// </summary>
		private void InitOnlinePanel()
		{
			if (m_device == null)
			{
				m_tabPageDeviceControl.Tab.Visible = false;
				return;
			}

			if (m_device.HasOnlineOptions())
			{
				m_panelOnlineOptions = GetOnlineOptionsPanel();
				m_tabPageDeviceControl.Controls.Add(m_panelOnlineOptions);
				OnResize(this, null);
			}
			else
			{
				m_tabPageDeviceControl.Tab.Visible = false;
			}
		}

		/// <summary>
		/// Switches the top row between the zeroing box and the setup controls. It also sets
		/// m_bIsZeroing, which makes Deactivate refuse. When shown again, manual and group appear
		/// only in Regulation, the type combo appears except in Research, and stop-all appears only
		/// with the session group.
		/// </summary>
		private void ShowZeroingInfo(bool bShow)
		{
			m_bIsZeroing = bShow;
			if (bShow)
			{
				OnLogMessage(Log.LogType.DebugInfo, 111, "Zeroing is true");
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

				m_buttonStop.Hide();
				m_buttonStopAll.Hide();
			}
			else
			{
				OnLogMessage(Log.LogType.DebugInfo, 111, "Zeroing is false");
				m_infoZeroing.Hide();
				m_labelCycle.Show();
				m_upDownCycle.Show();
				if (m_programType == ProgramType.Regulation)
				{
					m_checkManual.Show();
					m_labelManual.Show();

					m_labelInstrumentGroup.Show();
					m_comboInstrumentGroup.Show();
				}
				m_labelSec.Show();
				if (m_programType == ProgramType.Research)
				{
					m_labelMeasType.Hide();
					m_comboMeasType.Hide();

				}
				else
				{
					m_labelMeasType.Show();
					m_comboMeasType.Show();
				}
				m_buttonStop.Show();
				if (m_ribbonGroupSessions.Visible)
				{
					m_buttonStopAll.Show();
				}
			}
		}

		/// <summary>
		/// Starts the actual session. It loads a logger program when not in manual mode, asks
		/// whether to clear old rows, compiles formula columns, maps the display order to device
		/// channels, parses alarm limits, builds columns, tiles and chart series, and clamps the
		/// cycle. It calls StartOnline only when no other session is running, because all sessions
		/// share one device stream.
		/// </summary>
		private void OnStartClick(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			m_bFirstRead = true;

			Config config = new Config(m_database);
			m_miniDisplayForm.SetPreferedLeft(config.MiniDisplayFormX);
			m_miniDisplayForm.SetPreferedTop(config.MiniDisplayFormY);
			m_miniDisplayForm.MeasureValues = new Dictionary<string, string>();
			m_miniDisplayForm.Hide();
			m_miniDisplayForm.Text = m_strHeader;
			m_miniDisplayForm.Positioned = false;

			bool bUserDecision = true;
			if (! m_bConnected)
			{
				// Returns while the wait cursor is still set; the next tick brings the connect
				// state back.
				return;
			}
			
			m_sessions[m_iActualSession].OnlinePhases = null;
			m_sessions[m_iActualSession].ActualOnlinePhase = -1;

			if (! m_checkManual.Checked)
			{
				// Automatic mode needs a user measurement type between 10000 and NextNumber-1
				// whose name equals the combo text and whose stored program is at least 10
				// characters long. Otherwise an error is shown and nothing starts.
				if (! DoesDeviceSupportOnlineLoggerPrograms())
				{
					m_buttonStart.Enabled = true;
					return;
				}

				string strCombo = (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex];
				string strNextNumber = config.getValueMachine("UserMeasType.NextNumber", "10000");
				int iNextNumber = Convert.ToInt32(strNextNumber);
				bool bFound = false;
				for (int i = 10000; i < iNextNumber; i++)
				{
					string strMeasType = config.getValueMachine("UserMeasType." + i.ToString(), string.Empty);
					if (strMeasType == strCombo)
					{
						string strXML = config.getValueLongMachine("UserMeasPgm.Online." + i.ToString(), string.Empty);
						if (strXML.Length < 10)
						{
							break;
						}
						FillFromXML(strMeasType, strXML, m_sessions[m_iActualSession]);
						bFound = true;
						break;
					}
				}
				if (! bFound)
				{
					Error.showError(m_modulPanel, m_rm, 18051);
					return;
				}
				m_infoMeasPhase.Text = Localize.GetText(m_rm, "Infobox.MeasureStarting.Text");
				m_infoMeasPhase.Show();
			}
			else
			{
				m_infoMeasPhase.Hide();
			}

			if (m_bInit)
			{
				m_sessions[m_iActualSession].Graph.Items.Clear();
				m_sessions[m_iActualSession].Graph.IsZoomed = false;
				m_bInit = false;
			}

			m_buttonStart.Enabled = false;
			// With existing rows, the user chooses whether to clear them. Answering no keeps the
			// rows and series so new values are appended. A changed or restored layout clears them
			// further down in any case.
			if (m_sessions[m_iActualSession].ListTable.Items.Count > 0)
			{
				if (! m_sessions[m_iActualSession].DisplayOrderChanged || m_sessions[m_iActualSession].Restored)
				{
					if (m_sessions.Length == 1)
					{
						bUserDecision = Error.showQuestion(m_rm, 18029);
					}
					else
					{
						bUserDecision = Error.showQuestionText(m_rm, 18083, (m_iActualSession+1).ToString());
					}
				}
				else
				{
					bUserDecision = true;
				}
			}
			Cursor.Current = Cursors.WaitCursor;

			if (bUserDecision)
			{
				m_sessions[m_iActualSession].ListTable.Clear();
				m_sessions[m_iActualSession].Graph.Items.Clear();
			}

			if (m_sessions[m_iActualSession].DisplayFields != null)
			{
				for (int i = 0; i < m_sessions[m_iActualSession].DisplayFields.Length; i++)
				{
					m_sessions[m_iActualSession].PanelDisplay.Controls.Remove(m_sessions[m_iActualSession].DisplayFields[i]);
					m_sessions[m_iActualSession].DisplayFields[i].Dispose();
					m_sessions[m_iActualSession].DisplayFields[i] = null;
				}
				m_sessions[m_iActualSession].DisplayFields = null;
			}

			// Saving the current value is possible only in cycle 0 mode, because there no rows are
			// stored automatically.
			m_buttonSaveDisplay.Enabled = (m_upDownCycle.Value == 0);
			m_iSaveChannel = 0;

			// Holds the timer out while the session is being built. Every exit below must release
			// it again.
			m_bInTimer++;

			FieldList fl = MeasureTypes.TranslateNames(m_database, m_programType);
			int iMeasTypeIndex = 99;
			try
			{
				for (int i = 0; i < fl.Count; i++)
				{
					if (fl.GetField(i) == (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex])
					{
						string strMeasureType = fl.GetFieldName(i).Replace("MeasureData.", string.Empty);
						iMeasTypeIndex = Convert.ToInt32(strMeasureType);
					}
				}
			}
			catch
			{
			}

			string[] astrAdditionalColumns = null;
			// Additional columns come from the configuration per type. Each key
			// "Formula.<type>.<column>" holds "code;index". A formula that fails to compile leaves
			// a null slot, and its evaluation then ends in the caught exception with the "-"
			// defaults.
			string[] strAdditions = config.GetAdditionalColumns(iMeasTypeIndex);
			if (strAdditions.Length > 0)
			{
				astrAdditionalColumns = new string[strAdditions.Length];
				m_sessions[m_iActualSession].Formulas = new FormulaInterface[strAdditions.Length];
				for (int i = 0; i < strAdditions.Length; i++)
				{
					astrAdditionalColumns[i] = strAdditions[i];
					string strKey = "Formula." + iMeasTypeIndex.ToString() + "." + strAdditions[i];
					string strFormulaAndIndex = config.getValueLongMachine(strKey, string.Empty);
					string[] astrCodeAndIndex = strFormulaAndIndex.Split(new char[]{';'});
					if (astrCodeAndIndex.Length == 2)
					{
						FormulaTranslation formulaTranslation = 
							new FormulaTranslation(m_rm, astrCodeAndIndex[0], Convert.ToInt32(astrCodeAndIndex[1]));
						Assembly a = formulaTranslation.Compile();
						if (a != null)
						{
							m_sessions[m_iActualSession].Formulas[i] = formulaTranslation.Load(a);
						}
					}
				}
			}
			else
			{
				astrAdditionalColumns = null;
				m_sessions[m_iActualSession].Formulas = null;
			}
			
			try
			{
				m_strSerialNumber = m_device.SerialNumber;
				m_strName = m_device.Name;

				if (config.SynchronizeTime)
				{
					m_device.SynchronizeTime();
				}

				m_device.AdditionalOnlineDigits = m_checkAddDigit.Checked ? 1 : 0;

				string[] astrDisplayOrder = m_sessions[m_iActualSession].DisplayOrderPanel.DisplayChannels;

				m_strOnlineConfiguration = m_device.ReadOnlineConfiguration();
				// The device's channel list replaces the saved order when none is saved or when
				// the device's channels differ from the last stored set. An empty device list
				// releases the counter and aborts with an error.
				if (astrDisplayOrder == null || astrDisplayOrder.Length == 0 ||
					AreOnlineChannelsChanged(m_strOnlineConfiguration))
				{
					astrDisplayOrder = m_strOnlineConfiguration;
					if (astrDisplayOrder.Length == 0)
					{
						m_buttonStart.Enabled = true;
						m_bInTimer--;
						Error.showError(m_modulPanel, m_rm, 18013);
						return;
					}

					m_sessions[m_iActualSession].DisplayOrderChanged = true;
				}

				// A changed order or restored rows no longer match the columns, so the old rows
				// and series are always cleared.
				if (m_sessions[m_iActualSession].DisplayOrderChanged || m_sessions[m_iActualSession].Restored)
				{
					bUserDecision = true;
					m_sessions[m_iActualSession].ListTable.Clear();
					m_sessions[m_iActualSession].Graph.Items.Clear();
				}

				m_sessions[m_iActualSession].DisplayOrderChanged = false;
				m_sessions[m_iActualSession].Restored = false;

				for (int i = 0; i < astrDisplayOrder.Length; i++)
				{
					astrDisplayOrder[i] = Unicode.VisibleChars(astrDisplayOrder[i]);
				}

				// Limits are indexed by device channel and looked up by channel name. A "#" prefix
				// marks a lower limit. Unparsable entries keep MaxValue and an upper limit, which
				// ordinary readings do not reach.
				m_sessions[m_iActualSession].Limits = new float[m_strOnlineConfiguration.Length];
				m_sessions[m_iActualSession].UpperLimit = new bool[m_strOnlineConfiguration.Length];

				FieldList fl1 = m_sessions[m_iActualSession].DisplayOrderPanel.AlarmLimits;

				for (int i = 0; i < m_strOnlineConfiguration.Length; i++)
				{
					m_sessions[m_iActualSession].Limits[i] = float.MaxValue;
					m_sessions[m_iActualSession].UpperLimit[i] = true;

					string strLimit = fl1.GetField(m_strOnlineConfiguration[i]);
					try
					{
						float f = Convert.ToSingle(strLimit.Replace("#", string.Empty));
						m_sessions[m_iActualSession].Limits[i] = f;
						if (strLimit.StartsWith("#"))
						{
							m_sessions[m_iActualSession].UpperLimit[i] = false;
						}
					}
					catch
					{
					}
				}

				// Example: display ["O2","CO"] and device ["CO","O2","T"] give [1,0]. A display
				// name the device lacks maps to -1, which produces an empty table cell and is
				// skipped in the chart.
				m_sessions[m_iActualSession].DisplayToInstrumentChannel = new int[astrDisplayOrder.Length];
				for (int i = 0; i < astrDisplayOrder.Length; i++)
				{
					m_sessions[m_iActualSession].DisplayToInstrumentChannel[i] = -1;
					for (int j = 0; j < m_strOnlineConfiguration.Length; j++)
					{
						if (astrDisplayOrder[i] == m_strOnlineConfiguration[j])
						{
							m_sessions[m_iActualSession].DisplayToInstrumentChannel[i] = j;
							break;
						}
					}
				}

				m_sessions[m_iActualSession].NumMeasChannels = astrDisplayOrder.Length;

				if (bUserDecision)
				{
					TextInfo ti = CultureInfo.CurrentCulture.TextInfo;
					// ListView.Clear removed every column, so the date column is added again
					// before the channel columns.
					m_sessions[m_iActualSession].ListTable.Columns.Add(m_rm.GetString("Column.DateTime.Text"), -2, HorizontalAlignment.Left);

					StringBuilder sb = new StringBuilder(m_rm.GetString("Column.DateTime.Text"));
					for (int i = 0; i < astrDisplayOrder.Length; i++)
					{
						m_sessions[m_iActualSession].ListTable.Columns.Add(astrDisplayOrder[i], -2, HorizontalAlignment.Left);
						// The log header lists only device channels. Additional formula columns
						// appear in the table but not in the log, because UpdateTableValues writes
						// only channel values to the file.
						sb.Append(ti.ListSeparator + Unicode.VisibleCharsAlways(astrDisplayOrder[i]));
					}
					if (astrAdditionalColumns != null)
					{
						for (int i = 0; i < astrAdditionalColumns.Length; i++)
						{
							m_sessions[m_iActualSession].ListTable.Columns.Add(astrAdditionalColumns[i], -2, HorizontalAlignment.Left);
						}
					}
					m_strLogFileHeader = sb.ToString();

					if (m_bWriteLog)
					{
						WriteLogFileHeader();
					}
				}

				int iAddColumns = 0;
				if (astrAdditionalColumns != null)
				{
					iAddColumns = astrAdditionalColumns.Length;
				}
				// Tiles hold the display channels first and then the additional columns. The chart
				// series below use the same order, which UpdateChart relies on.
				m_sessions[m_iActualSession].DisplayFields = new TDisplayField[astrDisplayOrder.Length + iAddColumns];
				for (int i = 0; i < astrDisplayOrder.Length; i++)
				{
					m_sessions[m_iActualSession].DisplayFields[i] = new TDisplayField();
					m_sessions[m_iActualSession].DisplayFields[i].Unit = astrDisplayOrder[i];
					m_sessions[m_iActualSession].PanelDisplay.Controls.Add(m_sessions[m_iActualSession].DisplayFields[i]);
				}

				for (int i = 0; i < iAddColumns; i++)
				{
					m_sessions[m_iActualSession].DisplayFields[i + astrDisplayOrder.Length] = new TDisplayField();
					m_sessions[m_iActualSession].DisplayFields[i + astrDisplayOrder.Length].Unit = astrAdditionalColumns[i];
					m_sessions[m_iActualSession].PanelDisplay.Controls.Add(m_sessions[m_iActualSession].DisplayFields[i + astrDisplayOrder.Length]);
				}

				if (bUserDecision)
				{
					for (int i = 0; i < astrDisplayOrder.Length; i++)
					{
						ArrayList values = new ArrayList();
						m_sessions[m_iActualSession].Graph.Items.Add(values, Unicode.VisibleChars(astrDisplayOrder[i]));
					}
					for (int i = 0; i < iAddColumns; i++)
					{
						ArrayList values = new ArrayList();
						m_sessions[m_iActualSession].Graph.Items.Add(values, astrAdditionalColumns[i]);
					}
					// MaxValue marks the chart origin as unset. UpdateChart sets it to the first
					// sample time minus one second.
					m_sessions[m_iActualSession].TimeStart = DateTime.MaxValue;
				}

				OnResize(this, null);

				m_iMinCycle = m_device.GetMinOnlineCycle();
				m_upDownCycle.Minimum = m_iMinCycle;
				int iCycle = (int)m_upDownCycle.Value;
				// Example: device minimum 2 and value 1 become 2 for users without admin rights.
				// Zero stays zero, which keeps the store-on-request mode.
				if (iCycle > 0 && iCycle < m_iMinCycle && (! m_bAdmin) )
				{
					m_upDownCycle.Value = m_iMinCycle;
				}

				m_iCycle = 1000 * (int)m_upDownCycle.Value;

				m_buttonSaveTable.Enabled = false;
				if (m_buttonExcelTable != null)
				{
					m_buttonExcelTable.Enabled = false;
				}
				m_buttonClipboardTable.Enabled = false;
				m_buttonStop.Enabled = true;
				m_buttonStopAll.Enabled = m_sessions[1].Used; 
				m_sessions[m_iActualSession].DisplayOrderPanel.Hide();
				m_infoBox.Text = Localize.GetText(m_rm, "NoDisplayOrder.Text");
				m_infoBox.Show();
				m_bOnlineReady = false;
				m_iZeroCounter = 0;
				// With a 10-tick countdown at 500 ms, readiness is polled about every 5 s while no
				// rows are stored.
				m_iTimerCounter = 10;
				m_timeLast = DateTime.MinValue;
				m_timer.Interval = 500;
				m_bInTimer--;
				m_bReading = true;

				bool bAnyStarted = false;
				for (int iSession = 0; iSession < 9; iSession++)
				{
					if (m_sessions[iSession].Started)
					{
						bAnyStarted = true;
					}
				}

				if (! bAnyStarted)
				{
					m_bOnlineReady = false;
					m_device.StartOnline();
				}

				if (m_sessions[m_iActualSession].OnlinePhases != null)
				{
					// Every phase cycle is clamped like the main cycle. Phase 0 is marked not
					// started with MaxValue, and the tick pulls its start back to the first stored
					// sample time, so its duration counts from real data.
					for (int i = 0; i < MAX_PHASES; i++)
					{
						int iCycleTime = m_sessions[m_iActualSession].OnlinePhases[i].Cycle;
						if (iCycleTime > 0 && iCycleTime < m_iMinCycle && (! m_bAdmin))
						{
							m_sessions[m_iActualSession].OnlinePhases[i].Cycle = m_iMinCycle;
						}
					}
					m_sessions[m_iActualSession].OnlinePhases[0].PhaseStarted = DateTime.MaxValue;
					m_sessions[m_iActualSession].OnlinePhases[0].ActualCount = 0;
					m_sessions[m_iActualSession].ActualOnlinePhase = 0;
					m_upDownCycle.Value = m_sessions[m_iActualSession].OnlinePhases[0].Cycle;
					m_infoMeasPhase.Text = Localize.GetText(m_rm, "Infobox.MeasurePhase.Text").Replace("#", "1")
											+ ": " + m_sessions[m_iActualSession].OnlinePhases[0].Description;
					m_device.SetOnlinePhase(m_sessions[m_iActualSession].OnlinePhases[0].Phase);
				}

				// Uses the up-down value, which phase 0 may have just replaced.
				m_sessions[m_iActualSession].Cycle = new TimeSpan(((long)m_upDownCycle.Value * TimeSpan.TicksPerSecond));
				m_sessions[m_iActualSession].LastTime = DateTime.MinValue;
				m_sessions[m_iActualSession].Started = true;

				bool bAnyNotStarted = false;
				for (int iSession = 0; iSession < 9; iSession++)
				{
					if (! m_sessions[iSession].Started && m_sessions[iSession].Used)
					{
						bAnyNotStarted = true;
					}
				}
				m_buttonStartAll.Enabled = bAnyNotStarted && m_sessions[1].Used;
			}
			catch (DeviceException ex)
			{
				// A device failure during setup releases the counter and enables start again, and
				// the session stays not started.
				m_buttonStart.Enabled = true;
				m_bInTimer--;
				Error.showErrorText(m_modulPanel, m_rm, 18020, ex.Message);
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Truncates the actual session's log file and writes the header line in the system default
		/// encoding.
		/// </summary>
		private void WriteLogFileHeader()
		{
			TextWriter tw = new StreamWriter(m_strLogFile[m_iActualSession], false, System.Text.Encoding.Default);
			tw.WriteLine(m_strLogFileHeader);
			tw.Close();
		}

		private void AskAndDeleteOldLogFiles()
		{
			// Finds files in the log folder whose names extend the log base name with a further
			// dot part, such as the numbered split files. With the user's consent it deletes each
			// of them and reports the ones it cannot delete individually.
			string[] astrFiles = Directory.GetFiles(Path.GetDirectoryName(m_strLogFile[m_iActualSession]), 
				Path.GetFileNameWithoutExtension(m_strLogFile[m_iActualSession]) + ".*.", SearchOption.TopDirectoryOnly);

			if (astrFiles.Length > 0)
			{
				if (Error.showQuestion(m_rm, 18086))
				{
					foreach(string strFile in astrFiles)
					{
						try
						{
							File.Delete(strFile);
						}
						catch(Exception)
						{
							Error.showErrorText(m_rm, 18087, strFile);
						}
					}
				}
			}
		}

		protected virtual bool DoesDeviceSupportOnlineLoggerPrograms()
		{
			return true;
		}

		/// <summary>
		/// Starts each used idle session in index order by repointing m_iActualSession, then
		/// restores it. OnStartClick reads the shared top controls, so every session starts with
		/// the current type, manual flag and cycle.
		/// </summary>
		private void OnStartAllClick(object sender, EventArgs e)
		{
			int iActualSession = m_iActualSession;

			for (int iSession = 0; iSession < 9; iSession++)
			{
				if (! m_sessions[iSession].Started && m_sessions[iSession].Used)
				{
					m_iActualSession = iSession;
					OnStartClick(this, EventArgs.Empty);
				}
			}
			m_iActualSession = iActualSession;
		}

		/// <summary>
		/// Stops the actual session. If IsStopPossible throws, the exception is ignored and
		/// stopping goes ahead; if it returns false, stopping is refused. The device stream stops
		/// only when no session is still running. The channel list is then compared with the stored
		/// one and pushed to the display order panel.
		/// </summary>
		private void OnStopClick(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				if (!IsStopPossible())
				{
					Error.showError(m_rm, 18071);
					return;
				}
			}
			catch
			{
			}

			m_pictureBox.Image = null;
			m_pictureBox.Hide();

			Config config = new Config(m_database);
			config.MiniDisplayFormX = m_miniDisplayForm.Left;
			config.MiniDisplayFormY = m_miniDisplayForm.Top;

			m_miniDisplayForm.Hide();

			m_sessions[m_iActualSession].Started = false;
			m_infoMeasPhase.Text = Localize.GetText(m_rm, "Infobox.MeasureStopped.Text");
			m_buttonStart.Enabled = true;
			m_buttonStop.Enabled = false;
			m_buttonStartAll.Enabled = m_sessions[1].Used;
			if ((m_userRights & UserRights.Operate) == 0)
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

			if (m_bReading)
			{
				// Data counts as unsaved only when values were actually being read.
				m_sessions[m_iActualSession].DataSaved = false;
			}
			bool bAnyActual = false;
			for (int iSession = 0; iSession < 9; iSession++)
			{
				if (m_sessions[iSession].Started)
				{
					bAnyActual = true;
				}
			}

			if (! bAnyActual)
			{
				try
				{
					StopDevice();

					m_bReading = false;
					AreOnlineChannelsChanged(m_strOnlineConfiguration);

					// The session's changed flag is kept unchanged across the assignment of
					// AvailableChannels.
					bool b = m_sessions[m_iActualSession].DisplayOrderChanged;
					m_sessions[m_iActualSession].DisplayOrderPanel.AvailableChannels = m_strOnlineConfiguration;
					m_sessions[m_iActualSession].DisplayOrderChanged = b;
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

			OnProgress(-1, 100, false);
			Cursor.Current = Cursors.Default;
		}

		protected virtual bool IsStopPossible()
		{
			return m_device.IsOnlineReady();
		}

		protected virtual void StopDevice()
		{
			m_device.StopOnline();
		}

		/// <summary>
		/// Stops every running session by repointing m_iActualSession, then restores it.
		/// </summary>
		private void OnStopAllClick(object sender, EventArgs e)
		{
			int iActualSession = m_iActualSession;

			for (int iSession = 0; iSession < 9; iSession++)
			{
				if (m_sessions[iSession].Started)
				{
					m_iActualSession = iSession;
					OnStopClick(this, EventArgs.Empty);
				}
			}
			m_iActualSession = iActualSession;
		}

		/// <summary>
		/// Maps the device number to a driver. 312 reads a COM port from the configuration,
		/// defaulting to 64, and raises values below 1 to 1. 314 and 350 use the same driver class,
		/// with a fixed country or a configured one. 560 reads its port and baud rate. Any other
		/// number, including 313, yields null, which the tick reports as no device found.
		/// </summary>
		protected virtual Device OpenDevice()
		{
			switch (m_iDevice)
			{
				case 312:
					Config config312 = new Config(m_database);
					int iComPort312 = 1;
					try
					{
						iComPort312 = Convert.ToInt32(config312.getValue("Obbera312.Connection", "64"));
					}
					catch
					{
					}
					if (iComPort312 < 1)
						iComPort312 = 1;

					return new Obbera312(iComPort312);

				case 314:
					Config config314 = new Config(m_database);
					return new Obbera350(config314.Connection350, true,
						Country350.Germany, config314.LogCommunication);

				case 350:
					Config config350 = new Config(m_database);
					return new Obbera350(config350.Connection350, false, 
						(Country350)config350.Country350, config350.LogCommunication)
					{
						OnlineValuesFreshAir = config350.IsObbera350Rinse
					};

				case 560:
					Config config560 = new Config(m_database);
					return new ElnoRex.Obbera560.Obbera560(Convert.ToInt32(config560.getValue("Obbera560.Connection", "0")), config560.Baudrate560);

				case 313:
				default:
					return null;
			}
		}

		protected virtual void CreateFluegasMatrix(UltraTabControl tabControl)
		{
		}

		protected virtual void AddFluegasmatrixValues(FluegasValue fluegasValue)
		{
		}

		/// <summary>
		/// Forces an immediate IsAlive probe and runs a tick at once, so a plug or unplug is
		/// noticed without waiting for the timer.
		/// </summary>
		private void OnUSBChanged(object sender, EventArgs e)
		{
			m_timeLastIsAlive = DateTime.MinValue;
			OnTimerTick(sender, e);
		}

		/// <summary>
		/// Runs one pass of the module's state machine. When disconnected it opens and connects the
		/// device and reads the refrigerant, pressure mode, channels and identifiers; a failure
		/// disconnects, shows the message and slows the timer to 5 s. When connected it checks
		/// liveness. While reading it waits for zeroing, decides which sessions are due, reads one
		/// row for all of them and stores it per session, then advances logger phases.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			if (m_bInTimer > 0)
				return;

			m_bInTimer++;

			// try to connect to instrument
			if (! m_bConnected)
			{
				try
				{
					if (m_device == null)
					{
						Cursor.Current = Cursors.WaitCursor;
						m_device = OpenDevice();
						if (m_device == null)
						{
							throw new Exception("no device found");
						}
						m_device.LogMessage += new Log.LogEvent(this.OnLogMessage);
						InitOnlinePanel();
					}
					m_device.Connect();

					// A failed precondition throws, so it follows the same path as any connect
					// failure.
					if (! IsCheckForPreconditionsPassed())
						throw new Exception();

					m_device.SynchronizeTime();

					try
					{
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

					m_strOnlineConfiguration = m_device.ReadOnlineConfiguration();
					for (int i = 0; i < m_strOnlineConfiguration.Length; i++)
					{
						m_strOnlineConfiguration[i] = Unicode.VisibleChars(m_strOnlineConfiguration[i]);
					}

					try
					{
						m_iZIV = m_device.ReadOnlineNormIDs();
					}
					catch
					{
						m_iZIV = null;
					}

					m_buttonStart.Enabled = true;
					m_infoNoDevice.Hide();
					m_tabControl.Show();
					m_bConnected = true;

					// Only on a fresh activation do sessions whose charts have no series get one
					// series per channel, with limits that never alarm. This gives the chart its
					// series before the first start.
					for (int iSession = 0; iSession < 9; iSession++)
					{
						if (m_bInit && m_sessions[iSession].Graph.Items.Count == 0)
						{
							m_sessions[iSession].DisplayOrderPanel.AvailableChannels = m_strOnlineConfiguration;

							string[] astrUserDefinedOnlineChannels = m_sessions[iSession].DisplayOrderPanel.DisplayChannels;
							if (astrUserDefinedOnlineChannels == null || astrUserDefinedOnlineChannels.Length == 0
								|| AreOnlineChannelsChanged(m_strOnlineConfiguration))
							{
								astrUserDefinedOnlineChannels = m_strOnlineConfiguration;
							}

							m_sessions[iSession].Limits = new float[astrUserDefinedOnlineChannels.Length];
							m_sessions[iSession].UpperLimit = new bool[astrUserDefinedOnlineChannels.Length];
							for (int j = 0; j < astrUserDefinedOnlineChannels.Length; j++)
							{
								m_sessions[iSession].UpperLimit[j] = true;
								m_sessions[iSession].Limits[j] = float.MaxValue;

								ArrayList values = new ArrayList();
								m_sessions[iSession].Graph.Items.Add(values, Unicode.VisibleChars(astrUserDefinedOnlineChannels[j]));
							}
						}
					}
				}
				catch (Exception e2)
				{
					Cursor.Current = Cursors.Default;
					m_infoNoDevice.Text = e2.Message;

					if (m_device != null)
					{
						m_device.Disconnect();
						// A derived class decides whether the next attempt reopens the device or
						// reconnects the same instance.
						if (SetDeviceToNullAfterExceptionOccured)
							m_device = null;
					}

					m_buttonStart.Enabled = false;
					m_tabControl.Hide();
					m_infoNoDevice.Show();
					m_infoNoDevice.Refresh();
					m_infoNoDevice.ShowButton = true;
					m_bConnected = false;
					m_bInTimer--;

					m_timer.Interval = 5000;

					return;
				}
			}
			else
			{
				try
				{
					CheckIfIsAlive();
				}
				catch
				{
					// A failed liveness probe stops the actual session and drops the connection;
					// the next ticks retry every 5 s.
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

			// start/stop measurement
			if (m_bReading)
			{
				m_iTimerCounter--;
				DateTime now = DateTime.Now;
				TimeSpan delta = new TimeSpan(0, 0, 0, 0, 100);
				// Records the step reached, and an exception reports it as "(code n)". Example:
				// 10209 means session 2 at cycle setup.
				int iActLine = 0;
				try
				{
					// wait for zeroing
					if (! m_bOnlineReady)
					{
						try
						{
							// A readiness query that throws counts as not ready yet.
							m_bOnlineReady = m_device.IsOnlineReady();
						}
						catch
						{
						}

						if (! m_bOnlineReady)
						{
							m_iZeroCounter++;
							SetZeroingProgress();
							ShowZeroingInfo(true);
							m_bInTimer--;
							return;
						}
						ShowZeroingInfo(false);
						OnProgress(-1, 100, false);
					}

					iActLine = 1;
					// After 10 ticks without a stored row, readiness is polled once and its result
					// and errors are ignored.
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

					iActLine = 101;
					// semi automatic
					int iCycle = (int)m_upDownCycle.Value;

					iActLine = 102;
					if (iCycle > 0 && iCycle < m_iMinCycle && (! m_bAdmin) )
					{
						iCycle = m_iMinCycle;
						m_upDownCycle.Value = iCycle;
					}

					iActLine = 103;
					m_buttonSaveDisplay.Enabled = (iCycle == 0);

					iActLine = 10000 + 100 * m_iActualSession + MAX_SESSIONS;
					m_sessions[m_iActualSession].Cycle = new TimeSpan(((long)m_upDownCycle.Value * TimeSpan.TicksPerSecond));

					OnStatusText(GetErrorLine(), true);

					// Check whether at least one session demands a measurement
					iActLine = 2;
					bool bAnyRequired = false;;
					for (int iSession = 0; iSession < MAX_SESSIONS; ++iSession)
					{
				    	iActLine = 2000 + iSession;
						if (m_sessions[iSession].Started)
						{
							// A nonzero cycle makes a session due once LastTime + Cycle − 100 ms
							// has passed. Example: cycle 2 s and LastTime 10:00:00.000 make it due
							// from 10:00:01.900. A session that has not stored a row yet has
							// LastTime MinValue and is due at once. Cycle 0 marks every started
							// session due on each tick. The shared up-down value decides this for
							// all sessions.
							if (iCycle != 0)
							{
								if (m_sessions[iSession].LastTime + m_sessions[iSession].Cycle - delta <= now)
								{
									bAnyRequired = true;
									m_sessions[iSession].Required = true;
								}								
							}
							else
							{
								bAnyRequired = true;
								m_sessions[iSession].Required = true;
							}
							iActLine = 2100 + iSession;
							// Progress shows the elapsed time of the current phase against its
							// duration, for the actual session only.
							if (iSession == m_iActualSession && m_sessions[iSession].OnlinePhases != null)
							{
							iActLine = 2200 + iSession;
								int iOnlinePhaseIndex = m_sessions[iSession].ActualOnlinePhase;
							iActLine = 2300 + iSession;
								DateTime phaseStarted = m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].PhaseStarted;
							iActLine = 2400 + iSession;
								TimeSpan phaseDuration = new TimeSpan((long)m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].Duration * TimeSpan.TicksPerMinute);
							iActLine = 2500 + iSession;
								TimeSpan timeElapsed = now - phaseStarted;
							
								iActLine = 2600 + iSession;
								OnProgress((int)timeElapsed.TotalSeconds, (int)phaseDuration.TotalSeconds, true);
							}
						}
					}

					// Read values from instrument
					iActLine = 3;
					OSPower.KeepWindowsAlive();
					if (bAnyRequired)
					{
						string[] strValues = new string[0];
						m_timer.Enabled = false; // for network and slow cable on mobile device
						try
						{
							// read from instrument
							strValues = m_device.ReadOnlineValues();
							DisplayConnectionQuality();
						}
						catch
						{
						}
						m_timer.Enabled = true; // for network and slow cable on mobile device

						iActLine = 4;
						// The first read after a start is thrown away, and every session's
						// Required flag stays as it was.
						if (! m_bFirstRead)
						{
							if (m_iZIV != null)
							{
								SetFluegasValues(strValues);
							}

							for (int iSession = 0; iSession < MAX_SESSIONS; ++iSession)
							{
								iActLine = 41;
								if (m_sessions[iSession].Required)
								{
									iActLine = 42;
									
									// The first stored sample sets LastTime to now. In cycle 0
									// mode LastTime always follows now.
									if (m_sessions[iSession].LastTime == DateTime.MinValue || m_sessions[iSession].Cycle.TotalSeconds == 0.0)
									{
								    	iActLine = 43;
										m_sessions[iSession].LastTime = now;
								    	iActLine = 44;
									}
							    	else
								    {
								    	iActLine = 45;
										// We check for phases only if this is not the first measurement
										if (m_sessions[iSession].OnlinePhases != null)
										{
											int indOP = m_sessions[iSession].ActualOnlinePhase;
											// The start of a phase is pulled back to the previous
											// sample time, so the phase counts from data already
											// stored.
											if (indOP >= 0 && m_sessions[iSession].LastTime < m_sessions[iSession].OnlinePhases[indOP].PhaseStarted)
											{
												m_sessions[iSession].OnlinePhases[indOP].PhaseStarted = m_sessions[iSession].LastTime;
											}
										}

								    	iActLine = 5000 + iSession;
										// Example: cycle 1 s, LastTime 10:00:00 and now
										// 10:00:03.5. LastTime becomes :01. Copies of the last row
										// are added at :01 and :02, and the real row is stamped
										// :03. The copies go into the list only, not into the log
										// file.
										m_sessions[iSession].LastTime += m_sessions[iSession].Cycle;

								    	iActLine = 46;
										while (m_sessions[iSession].LastTime + m_sessions[iSession].Cycle - delta <= now)
										{
									    	iActLine = 47;
											OnLogMessage(Log.LogType.InformativeOperation, 4711, "adding dummy values");

											// we don't have any values, so we resent the old one
											int ind = m_sessions[iSession].ListTable.Items.Count;
											if (ind > 0)
											{
												ListViewItem item = (ListViewItem)m_sessions[iSession].ListTable.Items[ind - 1].Clone();
												item.Text = m_sessions[iSession].LastTime.ToString("G");
												m_sessions[iSession].ListTable.Items.Add(item);
											}
											m_sessions[iSession].LastTime += m_sessions[iSession].Cycle;
									    	iActLine = 48;
										}
									}

								    	iActLine = 49;
									// In automatic mode each stored sample counts toward the
									// phase's MaxCount.
									if (m_sessions[iSession].OnlinePhases != null)
									{
										if (! m_checkManual.Checked)
										{
											m_sessions[iSession].OnlinePhases[m_sessions[iSession].ActualOnlinePhase].ActualCount++;
										}
								    	iActLine = 44;

										string strChannel = m_sessions[iSession].OnlinePhases[m_sessions[iSession].ActualOnlinePhase].Channel;
										if (strChannel != null && strChannel.Length > 0)
										{
											for (int i = 0; i < m_strOnlineConfiguration.Length; i++)
											{
												if (strChannel == m_strOnlineConfiguration[i])
												{
													try
													{
														float f = Convert.ToSingle(strValues[i].TrimStart(new char[]{'*'}));

														// Limit is the stop condition of the actual phase
														float fLimit = m_sessions[iSession].OnlinePhases[m_sessions[iSession].ActualOnlinePhase].Limit;

														switch (m_sessions[iSession].OnlinePhases[m_sessions[iSession].ActualOnlinePhase].Condition)
														{
															// Meeting the condition sets PhaseStarted to
															// MinValue, so the elapsed check in the phase loop
															// below is true on this same tick and the next phase
															// starts.
															case 0: // actual > limit
																if (f > fLimit)
																{
																	m_sessions[iSession].OnlinePhases[m_sessions[iSession].ActualOnlinePhase].PhaseStarted = DateTime.MinValue;
																	m_sessions[iSession].OnlinePhases[m_sessions[iSession].ActualOnlinePhase].ActualCount = 0;
																}
																break;
															case 1: // actual < limit
																if (f < fLimit)
																{
																	m_sessions[iSession].OnlinePhases[m_sessions[iSession].ActualOnlinePhase].PhaseStarted = DateTime.MinValue;
																	m_sessions[iSession].OnlinePhases[m_sessions[iSession].ActualOnlinePhase].ActualCount = 0;
																}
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

									// Check limits
									iActLine = 5;
									// Example: upper limit 100 with value 100 raises an alarm
									// (>=), and lower limit "#3" with value 3 raises one too. A
									// leading '*' is stripped first, and unparsable values never
									// raise an alarm.
									bool[] bAlarm = new bool[m_sessions[iSession].Limits.Length];
									bool bAnyAlarm = false;
									for (int j = 0; j < m_sessions[iSession].Limits.Length; j++)
									{
										bAlarm[j] = false;
										try
										{
											float f = Convert.ToSingle(strValues[j].TrimStart(new char[]{'*'}));
											if (m_sessions[iSession].UpperLimit[j])
											{
												if (f >= m_sessions[iSession].Limits[j])
												{
													bAnyAlarm = true;
													bAlarm[j] = true;
												}
											}
											else
											{
												if (f <= m_sessions[iSession].Limits[j])
												{
													bAnyAlarm = true;
													bAlarm[j] = true;
												}
											}
										}
										catch
										{
										}
									}

									iActLine = 6;
									// The alarm box reflects the actual session only; other
									// sessions show their alarms as red cells.
									if (iSession == m_iActualSession)
									{
										if (bAnyAlarm)
										{
											m_infoAlarm.Show();
										}
										else
										{
											m_infoAlarm.Hide();
										}
									}

									iActLine = 7;
									// Calulate formulas
									int iAddColumns = 0;
									string[] astrAddValues = null;
									// Formulas receive a field list keyed by the table column
									// headers (column i+1, because column 0 is the time), plus
									// "Identifier" and the input mask values. An exception leaves
									// the remaining results at "-".
									if (m_sessions[iSession].Formulas != null)
									{
										iAddColumns = m_sessions[iSession].Formulas.Length;
										astrAddValues = new string[iAddColumns];
										for (int i = 0; i < iAddColumns; i++)
										{
											astrAddValues[i] = "-";
										}
										try
										{
											FieldList flInstrumentValues = new FieldList();

											// insert online values
											for (int i = 0; i < m_sessions[iSession].DisplayToInstrumentChannel.Length; i++)
											{
												int iIndex = m_sessions[iSession].DisplayToInstrumentChannel[i];
												if (iIndex >= 0)
												{
													string strValue = strValues[m_sessions[iSession].DisplayToInstrumentChannel[i]];
													if (strValue.StartsWith("*"))
														strValue = strValue.Substring(1);
													flInstrumentValues.AddField(m_sessions[iSession].ListTable.Columns[i+1].Text, strValue);
												}
											}

											// insert identifier for save column
											flInstrumentValues.AddField("Identifier", m_iSaveChannel.ToString());

											// insert edit mask values
											m_sessions[iSession].EntryInputFields.Read(flInstrumentValues);

											for (int i = 0; i < iAddColumns; i++)
											{
												astrAddValues[i] = m_sessions[iSession].Formulas[i].Evaluate(flInstrumentValues);
											}
										}
										catch
										{
										}
									}

									// Table
									iActLine = 8;
									// This also resets m_iSaveChannel to 0, so the checks below
									// see 0.
									UpdateTableValues(iCycle, strValues, iSession, bAlarm, iAddColumns, astrAddValues);

									// Graphical representation
									iActLine = 9;
									if (m_iSaveChannel == 0) // in case that the save display timer is the actual
									{
										UpdateBigScaleDisplay(strValues, iSession, bAlarm, iAddColumns, astrAddValues);
									}

									// Chart
									iActLine = 10;
									if (m_iSaveChannel == 0) // in case that the save display timer is the actual
									{
										UpdateChart(now, strValues, iSession, iAddColumns, astrAddValues);
									}

									m_iTimerCounter = 10;
									m_timeLast = now;
								}
							}
						}
					}

					// Start phases of RLT measurement
					iActLine = 11;
					// A phase ends when its duration in minutes has passed since its start, or
					// when it reaches MaxCount samples. Phases with a duration of 0 or less are
					// skipped. With OnlineLoop set, the index wraps to the first phase. Running
					// out of phases stops the measurement.
					for (int iSession = 0; iSession < MAX_SESSIONS; ++iSession)
					{
						iActLine = 12;
						if (iSession < m_sessions.Length && m_sessions[iSession] != null &&
							m_sessions[iSession].ActualOnlinePhase >= 0 && m_sessions[iSession].ActualOnlinePhase < m_sessions.Length &&
							m_sessions[iSession].OnlinePhases != null && m_sessions[iSession].ActualOnlinePhase < m_sessions[iSession].OnlinePhases.Length)
						{
							iActLine = 13;
							int iOnlinePhaseIndex = m_sessions[iSession].ActualOnlinePhase;
							DateTime phaseStarted = m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].PhaseStarted;

							if (phaseStarted != DateTime.MaxValue) // is the phase started?
							{
								iActLine = 14;
								TimeSpan phaseDuration = new TimeSpan((long)m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].Duration * TimeSpan.TicksPerMinute);
								iActLine = 15;
								if (phaseStarted + phaseDuration <= now ||
									m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].MaxCount <= m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].ActualCount)
								{
									iActLine = 16;
									bool bNextPhaseStarted = false;
									while (true)
									{
										iActLine = 13;
										iOnlinePhaseIndex++;
										if (iOnlinePhaseIndex < m_sessions[iSession].OnlinePhases.Length)
										{
											if (m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].Duration <= 0)
											{
												continue;
											}
											// Example: Duration 5 and start 10:00 end the phase at
											// the first tick at or after 10:05.
											m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].PhaseStarted = now;
											m_sessions[iSession].ActualOnlinePhase = iOnlinePhaseIndex;
											m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].ActualCount = 0;
											if (iSession == m_iActualSession)
											{
												m_upDownCycle.Value = m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].Cycle;
											}
											m_sessions[iSession].Cycle = new TimeSpan(((long)m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].Cycle * TimeSpan.TicksPerSecond));
											// The "#" in the phase text becomes the one-based
											// phase number.
											m_infoMeasPhase.Text = Localize.GetText(m_rm, "Infobox.MeasurePhase.Text").Replace("#", (iOnlinePhaseIndex+1).ToString())
												+ ": " + m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].Description;
											m_device.SetOnlinePhase(m_sessions[iSession].OnlinePhases[iOnlinePhaseIndex].Phase);
											bNextPhaseStarted = true;
											break;
										}
										else if (m_sessions[iSession].OnlineLoop)
										{
											iOnlinePhaseIndex = -1;
										}
										else
										{
											break;
										}
									}
									if (! bNextPhaseStarted)
									{
										OnStopClick(this, null);
									}
								}
							}
						}
					}
				}
				catch (Exception e2)
				{
					// Any failure while reading stops the actual session and reports the step
					// code, and the device logs the full exception.
					OnStopClick(this, null);
					Error.showErrorText(m_modulPanel, m_rm, 18021,
						"(code " + iActLine.ToString() + ") " + e2.Message);
					if (m_device != null)
					{
						m_device.OnLogMessage(Log.LogType.Error, 18021, Format.Exception(e2));
					}
				}
				// Cleared at the end of every tick that got past the zeroing wait, whether or not
				// values were read.
				m_bFirstRead = false;
			}

			m_bInTimer--;
		}

		/// <summary>
		/// Probes at most every 5 s. An exception reaches the tick, which then treats the device as
		/// lost.
		/// </summary>
		protected virtual void CheckIfIsAlive()
		{
			if ((DateTime.Now - m_timeLastIsAlive).TotalSeconds > 5)
			{
				m_device.IsAlive();
				m_timeLastIsAlive = DateTime.Now;
			}
		}

		/// <summary>
		/// Joins every error state with "; ". Any exception, or a null result, yields an empty
		/// line.
		/// </summary>
		private string GetErrorLine()
		{
			string strError = string.Empty;
			try
			{
				ErrorState[] errStates = GetErrorState();
				if (errStates != null)
				{
					for (int i = 0; i < errStates.Length; i++)
					{
						if (strError.Length > 0)
						{
							strError += "; ";
						}
						strError += FormatToErrorLine(errStates[i]);
					}
				}
			}
			catch
			{
			}
			return strError;
		}

		/// <summary>
		/// Adds one point per series to the session's chart. The x value is minutes since
		/// TimeStart, so the first sample lies at 1/60. While the chart is not zoomed, the x range
		/// and, for autoscaled series, the y range follow the data.
		/// </summary>
		private void UpdateChart(DateTime now, string[] strValues, int iSession, int iAddColumns, string[] strAddColumns)
		{
			bool bZoomed = m_sessions[iSession].Graph.IsZoomed;
			if (m_sessions[iSession].TimeStart == DateTime.MaxValue)
			{
				m_sessions[iSession].TimeStart = now.AddSeconds(-1);
			}

			TimeSpan delta = now - m_sessions[iSession].TimeStart;
			double dx = delta.TotalMinutes;
			if (! bZoomed)
			{
				m_sessions[iSession].Graph.SetScaleX(m_sessions[iSession].TimeStart, dx);
			}

			for (int i = 0; i < m_sessions[iSession].DisplayToInstrumentChannel.Length + iAddColumns; i++)
			{
				int iChannel = 0;
				if (i < m_sessions[iSession].DisplayToInstrumentChannel.Length)
				{
					iChannel = m_sessions[iSession].DisplayToInstrumentChannel[i];
					if (iChannel < 0)
						continue;
				}
				else
				{
					// Additional columns are encoded as negative numbers. With N display channels,
					// series N+k gets -k-1, and the code below reads strAddColumns[-1 - (-k-1)] =
					// strAddColumns[k].
					iChannel = m_sessions[iSession].DisplayToInstrumentChannel.Length - i - 1;
				}
				// iGraph starts with 0
				TGraphItem graphItem = null;
				try
				{
					graphItem = m_sessions[iSession].Graph.Items[i];
				}
				catch
				{
				}
				ArrayList values = graphItem.Graph;
				double min = graphItem.MinValue;
				double max = graphItem.MaxValue;
				try
				{
					string sVal = "-";
					if (iChannel < 0)
					{
						sVal = strAddColumns[-1 - iChannel];
					}
					else if (iChannel < strValues.Length)
					{
						sVal = strValues[iChannel];
					}
					if (sVal.StartsWith("*"))
						sVal = sVal.Substring(1);
					double dVal = Convert.ToDouble(sVal);
					// The minimum and maximum only widen, so an autoscaled range never shrinks
					// during a run.
					if (dVal < min)
						min = dVal;
					if (dVal > max)
						max = dVal;
					if (graphItem.Autoscale)
					{
						graphItem.MinValue = min;
						graphItem.MaxValue = max;
					}

					values.Add(dx);
					values.Add(dVal);

					// setting decimals
					int iDec = 0;
					// Example: "12.34" gives index 2 and length 5, so iDec is -2 and the step is
					// 0.01. "12" gives 0 and a step of 1.
					int iIndex = sVal.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
					if (iIndex >= 0)
					{
						iDec = iIndex - sVal.Length + 1;
					}
					if (graphItem.Autoscale && !bZoomed)
					{
						graphItem.SetYScale(min, max, Math.Pow(10, iDec));
					}
				}
				catch
				{
				}
			}
			m_sessions[iSession].Graph.Invalidate();
			m_sessions[iSession].Required = false;
		}

		/// <summary>
		/// Fills the actual session's tiles. bAlarm is indexed by device channel, tile i by display
		/// position. The mini form gets a unit-to-value map of the channel tiles; a duplicate unit
		/// is dropped by the caught Add exception, and formula values are not included.
		/// </summary>
		private void UpdateBigScaleDisplay(string[] strValues, int iSession, bool[] bAlarm, int iAddColumns, string[] strAddColumns)
		{
			if (m_sessions[iSession].DisplayFields != null)
			{
				Dictionary<string, string> values = new Dictionary<string, string>();

				for (int i = 0; i < m_sessions[iSession].DisplayToInstrumentChannel.Length; i++)
				{
					int iChannel = m_sessions[iSession].DisplayToInstrumentChannel[i];
					if (iChannel >= 0 && iChannel < strValues.Length)
					{
						if (bAlarm[iChannel])
						{
							m_sessions[iSession].DisplayFields[i].BackColor = Color.Red;
						}
						else
						{
							m_sessions[iSession].DisplayFields[i].BackColor = Color.White;
						}
					
						m_sessions[iSession].DisplayFields[i].Type = m_comboDisplayType.SelectedIndex;
						m_sessions[iSession].DisplayFields[i].Value = strValues[iChannel];
						try
						{
							values.Add(m_sessions[iSession].DisplayFields[i].Unit, strValues[iChannel]);
						}
						catch
						{
						}
					}
				}
				
				for (int i = 0; i < iAddColumns; i++)
				{
					m_sessions[iSession].DisplayFields[i + m_sessions[iSession].DisplayToInstrumentChannel.Length].Type = m_comboDisplayType.SelectedIndex;
					m_sessions[iSession].DisplayFields[i + m_sessions[iSession].DisplayToInstrumentChannel.Length].Value = strAddColumns[i];
				}
				
				if (m_iActualSession == iSession)
				{
					if (m_checkMiniForm.Checked)
					{
						m_miniDisplayForm.MeasureValues = values;
					}
					else
					{
						m_miniDisplayForm.MeasureValues = new Dictionary<string, string>();
					}
				}
			}
		}

		// Update actual measured values in table
		private void UpdateTableValues(int iCycle, string[] strValues, int iSession, bool[] bAlarm, int iAddColumns, string[] strAddColumns)
		{
			// Stores a row only while a cycle is running or a save was requested. When the table
			// holds m_iLinesToSplitAfter rows, the log file is moved to a numbered name, the list
			// is cleared and a new header is written. The file is opened for appending even when
			// logging is off.
			if (iCycle > 0 || m_iSaveChannel != 0)
			{
				string strLogFile = m_strLogFile[iSession];
				if (m_iLinesToSplitAfter > 0 && m_sessions[iSession].ListTable.Items.Count >= m_iLinesToSplitAfter)
				{
					MoveCurrentLogFile(strLogFile);
					m_sessions[iSession].ListTable.Items.Clear();

					WriteLogFileHeader();
				}

				TextWriter tw = new StreamWriter(strLogFile, true, System.Text.Encoding.Default);

				TextInfo ti = CultureInfo.CurrentCulture.TextInfo;

				ListViewItem item = new ListViewItem();
				item.Text = m_sessions[iSession].LastTime.ToString("G");

				if (m_bWriteLog)
				{
					tw.Write(item.Text);
				}

				for (int i = 0; i < m_sessions[iSession].DisplayToInstrumentChannel.Length; i++)
				{
					int iChannel = m_sessions[iSession].DisplayToInstrumentChannel[i];
					if (iChannel < 0)
					{
						item.SubItems.Add(string.Empty);
						continue;
					}

					string strValue = "-";
					if (iChannel < strValues.Length)
					{
						strValue = strValues[m_sessions[iSession].DisplayToInstrumentChannel[i]];
					}

					if (m_bWriteLog)
					{
						tw.Write(ti.ListSeparator + strValue);
					}

					// A '*' prefix shows the value in italics without the star, while the log file
					// keeps the star. Alarm values get a red background. UseItemStyleForSubItems =
					// false lets these per-cell styles apply.
					if (strValue.StartsWith("*") || bAlarm[iChannel]) // Test for selected
					{
						ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem(item, strValue);
						if (strValue.StartsWith("*"))
						{
							subItem.Text = strValue.Substring(1);
							subItem.Font = new Font(m_sessions[iSession].ListTable.Font, FontStyle.Italic);
						}
						else
						{
							subItem.Text = strValue;
						}
						if (bAlarm[iChannel])
						{
							subItem.BackColor = Color.Red;
						}
						item.UseItemStyleForSubItems = false;
						item.SubItems.Add(subItem);
					}
					else
					{
						item.SubItems.Add(strValue);
					}
				}

				for (int i = 0; i < iAddColumns; i++)
				{
					item.SubItems.Add(strAddColumns[i]);
				}

				m_sessions[iSession].ListTable.Items.Add(item);
				int iCount = m_sessions[iSession].ListTable.Items.Count; 
				m_sessions[iSession].ListTable.EnsureVisible(iCount - 1);
				
				if (m_bWriteLog)
				{
					tw.WriteLine();
				}
				tw.Close();
			}

			m_iSaveChannel = 0;

			// Column widths are adjusted automatically while the table holds fewer than two rows.
			if (m_sessions[iSession].ListTable.Items.Count < 2)
			{
				// auto adjust width of all columns
				int iCount = m_sessions[iSession].ListTable.Columns.Count;
				for (int i = 0; i < iCount; i++)
				{
					m_sessions[iSession].ListTable.Columns[i].Width = -2; // -2 means auto size
				}
			}
		
		}

		/// <summary>
		/// Uses the first free number, starting at 000. Example: if Online350.0.000.csv exists, the
		/// file is moved to Online350.0.001.csv.
		/// </summary>
		private static void MoveCurrentLogFile(string strLogFileName)
		{
			string newName = string.Empty;
			int index = 0;
			do
			{
				newName = GetNumberedLogFilename(strLogFileName, index);
				index++;
			}
			while(File.Exists(newName));

			File.Move(strLogFileName, newName);
		}

		private static string GetNumberedLogFilename(string strLogFileName, int iNumLogFile)
		{
			// Example: ...\Online350.0.csv with 3 gives ...\Online350.0.003.csv.
			return Path.Combine(Path.GetDirectoryName(strLogFileName),
				Path.GetFileNameWithoutExtension(strLogFileName) + "." + iNumLogFile.ToString("000") + Path.GetExtension(strLogFileName));
		}

		/// <summary>
		/// Uses the identifiers to pick flue-gas quantities out of the row. Values are parsed in
		/// the current culture with a leading '*' removed. Unparsable values and unknown
		/// identifiers are skipped, and the result goes to the derived class hook.
		/// </summary>
		private void SetFluegasValues(string[] strValues)
		{
			FluegasValue fluegasValue = new FluegasValue();
			for (int i = 0; i < m_iZIV.Length; i++)
			{
				try
				{
					float f = Single.Parse(strValues[i].TrimStart(new char[]{'*'}), NumberFormatInfo.CurrentInfo);
					int iID = m_iZIV[i];
					switch (iID)
					{
						case 1101:	// Flue temperature, celsius
							fluegasValue.FluegasTempCelsius = f;
							break;
						case 1102:	// Flue temperature, fahrenheit
							fluegasValue.FluegasTempFahrenheit = f;
							break;
						case 2003:	// O2
							fluegasValue.O2 = f;
							break;
						case 2603:	// CO2
							fluegasValue.CO2 = f;
							break;
						case 2304:	// CO
							fluegasValue.CO = f;
							break;
						case 5321:	// qA
							fluegasValue.qA = f;
							break;
					}
				}
				catch
				{
				}
			}

			AddFluegasmatrixValues(fluegasValue);
		}

		private void DisplayConnectionQuality()
		{
			Bitmap b = null;
			// Quality levels map to five bitmaps. Any other value hides the indicator.
			switch (m_device.ConnectionQuality)
			{
				case SignalQuality.Muted:
					b = (Bitmap)m_rm.GetObject("Bitmap.Signal1");
					break;
				case SignalQuality.Bad:
					b = (Bitmap)m_rm.GetObject("Bitmap.Signal2");
					break;
				case SignalQuality.Fair:
					b = (Bitmap)m_rm.GetObject("Bitmap.Signal3");
					break;
				case SignalQuality.Good:
					b = (Bitmap)m_rm.GetObject("Bitmap.Signal4");
					break;
				case SignalQuality.Excellent:
					b = (Bitmap)m_rm.GetObject("Bitmap.Signal5");
					break;
			}

			if (b != null)
			{
				b.MakeTransparent(b.GetPixel(0,0));
				m_pictureBox.Image = b;
				m_pictureBox.Show();
			}
			else
			{
				m_pictureBox.Image = null;
				m_pictureBox.Hide();
			}
		}

		protected virtual ErrorState[] GetErrorState()
		{
			// By default this returns the device's error states; derived classes may supply
			// others.
			return m_device.GetErrorState();
		}

		protected virtual string FormatToErrorLine(ErrorState errrorState)
		{
			string str = string.Empty;
			// Example: SubSystemID 2 and Number 17 give "<bus label> 2, <error label> 17: <text>";
			// without a subsystem the bus part is left out.
			if (errrorState.SubSystemID > 0)
			{
				str = Localize.GetText(m_rm, "Label.BusID.Text") + " " + errrorState.SubSystemID.ToString()
					+ ", " + Localize.GetText(m_rm, "Label.ErrorNumber.Text") + " " + errrorState.Number.ToString()
					+ ": " + errrorState.Text;
			}
			else
			{
				str = Localize.GetText(m_rm, "Label.ErrorNumber.Text") + " " + errrorState.Number.ToString()
					+ ": " + errrorState.Text;
			}
			return str;
		}

		protected virtual void SetZeroingProgress()
		{
			// Progress runs through 0..31 of 32, one step per zeroing tick, and then wraps.
			OnProgress(m_iZeroCounter % 32, 32, false);
		}

		private void OnCheckAddDigitChanged(object sender, EventArgs e)
		{
			Config config = new Config(m_database);
			// Saved at once; the device receives it at the next start.
			config.setValue("OnlineAddDigit", m_checkAddDigit.Checked ? "1" : "0");
		}

		private void OnClipboardClick(object sender, EventArgs e)
		{
			// copy to clipboard
			string strData = string.Empty;
			// Tab-separated, with a trailing tab on each line and CRLF line ends. Copying counts
			// as saving the data.
			int iColumns = m_sessions[m_iActualSession].ListTable.Columns.Count;
			for (int j = 0; j < iColumns; j++)
			{
				strData += m_sessions[m_iActualSession].ListTable.Columns[j].Text;
				strData += '\t';
			}
			strData += '\r';
			strData += '\n';
			for (int i = 0; i < m_sessions[m_iActualSession].ListTable.Items.Count; i++)
			{
				for (int j = 0; j < iColumns; j++)
				{
					strData += m_sessions[m_iActualSession].ListTable.Items[i].SubItems[j].Text;
					strData += '\t';
				}
				strData += '\r';
				strData += '\n';
			}
			Clipboard.SetDataObject(strData, true);
			m_sessions[m_iActualSession].DataSaved = true;
			Error.showInfo(m_rm, 18006);
		}

		private void OnExcelClick(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.AddExtension = true;
			dlg.CheckPathExists = true;
			dlg.ValidateNames = true;
			dlg.Filter = Localize.GetText(m_rm, "ExcelFile2007") + " (*.xlsx)|*.xlsx|" +
				Localize.GetText(m_rm, "ExcelFile") + " (*.xls) | *.xls";
			if (dlg.ShowDialog() != DialogResult.OK)
				return;

			Cursor.Current = Cursors.WaitCursor;

			// Exports the actual session's table. Cancelling the dialog leaves the data marked
			// unsaved.
			ImportExportXLS.ExportOnline(m_database, m_sessions[m_iActualSession].ListTable, null, dlg.FileName);

			Cursor.Current = Cursors.Default;
			m_sessions[m_iActualSession].DataSaved = true;
		}

		private void OnSaveClick(object sender, EventArgs e)
		{
			// Builds an XML protocol from the actual session's table and stores it as a
			// measurement record at a location the user picks. The start and end times come from
			// the first and last rows in the current culture, and the channel decimals come from
			// the first row.
			if (m_sessions[m_iActualSession].ListTable.Items.Count == 0)
			{
				Error.showInfo(m_rm, 18070);
				return;
			}

			// Choose database location
			SearchLocationDialog dlg = new SearchLocationDialog(m_database, m_programType, true, SearchLocationType.Undefined, false);
			if (dlg.ShowDialog() != DialogResult.OK)
				return;

			// Create prt protocol
			int iCount = m_sessions[m_iActualSession].ListTable.Items.Count;
			DateTime timeStart = DateTime.Parse(m_sessions[m_iActualSession].ListTable.Items[0].SubItems[0].Text, DateTimeFormatInfo.CurrentInfo);
			DateTime timeEnd = DateTime.Parse(m_sessions[m_iActualSession].ListTable.Items[
				m_sessions[m_iActualSession].ListTable.Items.Count - 1].SubItems[0].Text, DateTimeFormatInfo.CurrentInfo);

			Dictionary<string, string> astrHeader = new Dictionary<string, string>();
			astrHeader.Add("Values", iCount.ToString());
			astrHeader.Add("Cycle", m_iCycle.ToString());
			if (m_strSerialNumber != string.Empty)
			{
				astrHeader.Add("SerialNumber", m_strSerialNumber);
				AddDeviceSpecificHeaderData(ref astrHeader);
			}
			XmlProtocol xmlp = new XmlProtocol(m_strName, timeStart, timeEnd, astrHeader);
			ListViewItem item = m_sessions[m_iActualSession].ListTable.Items[0];
			for (int i = 0; i < m_sessions[m_iActualSession].NumMeasChannels; i++)
			{
				int iDecs = 0;
				int iCol = i + 1;
				string strVal = item.SubItems[i + 1].Text;
				// Example: "21.5" has its separator at index 2 of length 4, so it gets -1
				// decimals.
				int iIndex = strVal.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
				if (iIndex >= 0)
				{
					iDecs = iIndex - strVal.Length + 1;
				}
				xmlp.AddChannel(m_sessions[m_iActualSession].ListTable.Columns[iCol].Text, string.Empty, iDecs);
			}

			for (int j = 0; j < iCount; j++)
			{
				item = m_sessions[m_iActualSession].ListTable.Items[j];
				DateTime dt = DateTime.Parse(item.SubItems[0].Text, DateTimeFormatInfo.CurrentInfo);
				string[] astrValues = new string[m_sessions[m_iActualSession].NumMeasChannels];
				bool[] abItalic = new bool[m_sessions[m_iActualSession].NumMeasChannels];

				for (int i = 0; i < m_sessions[m_iActualSession].NumMeasChannels; i++)
				{
					// first value is date time, so we skip the first column
					int iCol = i + 1;
					string strValue = item.SubItems[iCol].Text;
					// Values are converted to the invariant decimal separator, and the italic flag
					// carries the '*' marking into the protocol.
					strValue = strValue.Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
					astrValues[i] = strValue;
					abItalic[i] = item.SubItems[iCol].Font.Italic;
				}
				xmlp.AddValues(dt, astrValues, abItalic);
			}
			string strXML = xmlp.FinalizeString();

			// Save protocol
			HeatingSystem heatingSystem = new HeatingSystem(m_database);
			string strLocation = dlg.SelectedSystemID;
			if (strLocation == "0") // was creation of a new location requested?
			{
				// Create the location at the top level if none was selected
				Noname noname = new Noname(m_database, m_programType);
				strLocation = noname.CreateBothAndGetLocation(heatingSystem);
			}

			// Create record
			DB.Measurement measurement = new DB.Measurement(m_database);
			FieldList fl = MeasureTypes.TranslateNames(m_database, m_programType);
			// Derived from the combo text the same way as in OnStartClick, with 99 as the
			// fallback.
			int iMeasTypeIndex = 99;
			try
			{
				for (int i = 0; i < fl.Count; i++)
				{
					if (fl.GetField(i) == (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex])
					{
						string strMeasureType = fl.GetFieldName(i).Replace("MeasureData.", string.Empty);
						iMeasTypeIndex = Convert.ToInt32(strMeasureType);
					}
				}
			}
			catch
			{
			}

			FieldList fields = new FieldList();
			string strNewMeasID = measurement.GetNextMeasurementID();
			fields.AddField("MeasurementID", strNewMeasID);
			fields.AddField("SystemID", strLocation);
			fields.AddField("MeasureTime", timeStart.ToString("G"));
			fields.AddField("EndTime", timeEnd.ToString("G"));

			fields.AddField("Type", iMeasTypeIndex.ToString());
			
			// On success the input mask values are attached to the record. A failure without an
			// error still counts as saved, while other results leave the data unsaved.
			switch (measurement.Insert(fields, strXML))
			{
				case DatabaseError.JobCompleted:
					FieldList fl1 = new FieldList();
					m_sessions[m_iActualSession].EntryInputFields.Read(fl1);
					measurement.SetApplicationData(strNewMeasID, fl1);

					m_buttonSaveTable.Enabled = false;
					m_sessions[m_iActualSession].DataSaved = true;
					if (m_programType == ProgramType.Regulation)
					{
						FieldList flSystemHeader = heatingSystem.GetSystemDetails(strLocation, false);
						Customer customer = new Customer(m_database);
						FieldList flCustomerHeader = customer.GetCustomerDetails(flSystemHeader.GetField("CustomerID"), false);
						Error.showInfoText(m_modulPanel, m_rm, 18014, flCustomerHeader.GetField("CustomerIDShown") + "/" + flSystemHeader.GetField("Identifier"));
					}
					else
					{
						FieldList flSystemHeader = heatingSystem.GetSystemDetails(strLocation, false);
						Error.showInfoText(m_modulPanel, m_rm, 18011, flSystemHeader.GetField("SystemIDShown"));
					}
					break;
				case DatabaseError.FailureWithoutError:
					Error.showInfo(m_modulPanel, m_rm, 18016);
					m_buttonSaveTable.Enabled = false;
					m_sessions[m_iActualSession].DataSaved = true;
					break;
				default:
					Error.showError(m_modulPanel, m_rm, 18012);
					break;
			}
		}

		/// <summary>
		/// Called only when a serial number is known. Adds the refrigerant and pressure mode only
		/// when a connect read them.
		/// </summary>
		protected virtual void AddDeviceSpecificHeaderData(ref Dictionary<string, string> protHeaders)
		{
			if (m_strActualRefrigerant.Length > 0)
			{
				protHeaders.Add("Refrigerant", m_strActualRefrigerant);
			}
			if (m_iActualPressureMode >= 0)
			{
				protHeaders.Add("PressureMode", m_iActualPressureMode.ToString());
			}
		}

		private void OnSaveActualValue(object sender, EventArgs e)
		{
			// Users without Operate rights save with identifier 1. Operate users enter an
			// identifier, and cancelling saves nothing.
			if ((m_userRights & UserRights.Operate) == 0)
			{
				m_iSaveChannel = 1;
			}
			else
			{
				IdentifierDialog id = new IdentifierDialog(m_rm);
				if (id.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				m_iSaveChannel = id.Identifier;
			}
		}

		private void OnTabSelectionChanged(object sender, SelectedTabChangedEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			// The display order can be edited only while connected and while the actual session is
			// not running; otherwise the info box replaces the panel.
			if (m_tabControl.SelectedTab == m_tabPageDisplayOrder.Tab)
			{
				if (!m_bConnected || m_sessions[m_iActualSession].Started)
				{
					m_infoBox.Show();
					m_sessions[m_iActualSession].PanelDisplayOrder.Hide();
					return;
				}
				
				m_infoBox.Hide();
				m_sessions[m_iActualSession].PanelDisplayOrder.Show();
				OnResize(this, EventArgs.Empty);
				Cursor.Current = Cursors.Default;
			}
		}

		private void OnDisplayOrderChanged(object sender, EventArgs e)
		{
			// Saved '$'-joined under the session's type text. The changed flag makes the next
			// start rebuild the columns and clear the old rows.
			Config config = new Config(m_database);
			string[] astrDisplayChannels = m_sessions[m_iActualSession].DisplayOrderPanel.DisplayChannels;
			string strUserDefinedOnlineChannels = string.Empty;
			for (int i = 0; i < astrDisplayChannels.Length; i++)
			{
				if (i != 0)
					strUserDefinedOnlineChannels += "$";
				strUserDefinedOnlineChannels += astrDisplayChannels[i];
			}
			string strMeasTypeKey = (string)m_comboMeasType.Items[m_sessions[m_iActualSession].MeasTypeIndex];
			config.setValueLong("OnlineDisplayOrder." + strMeasTypeKey, strUserDefinedOnlineChannels);

			m_sessions[m_iActualSession].DisplayOrderChanged = true;
		}

		private void OnButtonGraphDialog(object sender, EventArgs e)
		{
			TGraphDialogEx dlg = new TGraphDialogEx(m_sessions[m_iActualSession].Graph);
			dlg.ShowDialog();
			string strSettings = m_sessions[m_iActualSession].Graph.Settings;
			m_sessions[m_iActualSession].Graph.Settings = strSettings;
		}

		/// <summary>
		/// Joins the normalized names as "a;b;c;" and compares them with the stored set. On a
		/// difference it stores the new set, normalizes the array in place and resets the actual
		/// session's display order. Because the stored set is updated, only the first call after a
		/// change returns true. Null returns false.
		/// </summary>
		private bool AreOnlineChannelsChanged(string[] strChannels)
		{
			if (strChannels == null)
			{
				return false;
			}
			bool bChanged = false;

			int iCount = strChannels.Length;
			string strLastChannels = string.Empty;
			for (int i = 0; i < iCount; i++)
			{
				strLastChannels += Unicode.VisibleChars(strChannels[i]) + ";";
			}

			Config config = new Config(m_database);
			string strStoredChannels = config.getValueLong("LastOnlineChannels", string.Empty);
			if (strStoredChannels != strLastChannels)
			{
				config.setValueLong("LastOnlineChannels", strLastChannels);
				for (int i = 0; i < strChannels.Length; i++)
				{
					strChannels[i] = Unicode.VisibleChars(strChannels[i]);
				}

				m_sessions[m_iActualSession].DisplayOrderPanel.AvailableChannels = strChannels;
				m_sessions[m_iActualSession].DisplayOrderPanel.DisplayChannels = null;
				bChanged = true;
			}
			m_device.OnLogMessage(Log.LogType.InformativeOperation, 0, "Are given online channels different? " + bChanged);

			return bChanged;
		}

		/// <summary>
		/// Offers each live log file that still exists. Accepted files fill sessions in order from
		/// 0, whatever their file index, so accepting files 2 and 5 fills sessions 0 and 1. Lines
		/// are split on the first character of the list separator, and the first line becomes the
		/// columns.
		/// </summary>
		private void RestoreLog()
		{
			Cursor.Current = Cursors.WaitCursor;

			if (! m_bWriteLog)
				return;

			// Restore last session if user wishes
			int iSession = 0;
			for (int iLog = 0; iLog < 9; iLog++)
			{
				if (File.Exists(m_strLogFile[iLog]))
				{
					Cursor.Current = Cursors.Default;
					if (Error.showQuestionText(m_rm, 18032, (iLog+1).ToString()))
					{
						Cursor.Current = Cursors.WaitCursor;
						TextReader tr = new StreamReader(m_strLogFile[iLog], System.Text.Encoding.Default);
						TextInfo ti = CultureInfo.CurrentCulture.TextInfo;
						string strSep = ti.ListSeparator;
						bool bHeader = true;
						string str = tr.ReadLine();
						m_sessions[iSession].ListTable.Clear();
						while (str != null)
						{
							string[] astr = str.Split(new char[]{strSep[0]});
							if (bHeader)
							{
								for (int i = 0; i < astr.Length; i++)
								{
									m_sessions[iSession].ListTable.Columns.Add(astr[i], -2, HorizontalAlignment.Left);
								}
							}
							else
							{
								ListViewItem item = new ListViewItem();
								item.Text = astr[0];
								if (astr.Length > 1)
								{
									for (int i = 1; i < astr.Length; i++)
									{
										item.SubItems.Add(astr[i]);
									}
								}
								m_sessions[iSession].ListTable.Items.Add(item);

								// auto adjust width of all columns
								int iCount = m_sessions[iSession].ListTable.Columns.Count;
								for (int i = 0; i < iCount; i++)
								{
									m_sessions[iSession].ListTable.Columns[i].Width = -2; // -2 means auto size
								}

								m_sessions[iSession].Restored = true; 
							}
							bHeader = false;
							str = tr.ReadLine();
						}
						tr.Close();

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
						m_sessions[iSession].DataSaved = false;
						iSession++;
					}
				}
			}
		}

		/// <summary>
		/// Loads the settings of the chosen type into the actual session: graph settings, saved
		/// display order and input fields. For device 350 it also restores the preferred group and
		/// enables automatic mode only if a program of at least 10 characters exists; otherwise
		/// manual mode is forced.
		/// </summary>
		private void OnMeasTypeChanged(object sender, EventArgs e)
		{
			m_sessions[m_iActualSession].MeasTypeIndex = m_comboMeasType.SelectedIndex;

			DB.Report report = new DB.Report(m_database);
			FieldList fl = MeasureTypes.TranslateNames(m_database, m_programType);
			int iMeasTypeIndex = 99;
			try
			{
				for (int i = 0; i < fl.Count; i++)
				{
					if (fl.GetField(i) == (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex])
					{
						string strMeasureType = fl.GetFieldName(i).Replace("MeasureData.", string.Empty);
						iMeasTypeIndex = Convert.ToInt32(strMeasureType);
						break;
					}
				}
			}
			catch
			{
			}

			Config config = new Config(m_database);
			string strGraphSettingsKey = "TGraphSettings.Online." + iMeasTypeIndex.ToString() + "." + Localize.Location.Name;
			m_sessions[m_iActualSession].Graph.Settings = config.getValueLong(strGraphSettingsKey, string.Empty);

			// online display order

			string strMeasTypeKey = (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex];
			string strUserDefinedOnlineChannels = config.getValueLong("OnlineDisplayOrder." + strMeasTypeKey, string.Empty);
			string[] astrUserDefinedOnlineChannels = strUserDefinedOnlineChannels.Split(new char[]{'$'});
			m_sessions[m_iActualSession].DisplayOrderPanel.DisplayChannels = astrUserDefinedOnlineChannels;
			m_sessions[m_iActualSession].DisplayOrderChanged = true;
			
			// input fields
			m_sessions[m_iActualSession].EntryInputFields.Clear();
			string strInputFieldKey = "InputFields." + iMeasTypeIndex.ToString();
			string strInputFields = config.getValueLongMachine(strInputFieldKey, string.Empty);
			if (strInputFields.Length > 0)
			{
				string[] strFields = strInputFields.Split(new char[]{'$'});
				// Fields come in groups of four. Example: "A$B$$C$D$E$F$G" has two groups; the
				// first has an empty third field and adds (A,B), and the second has "F" and is
				// skipped.
				for (int i = 0; i < strFields.Length / 4; i++)
				{
					if (strFields[4 * i + 2].Length == 0)
					{
						m_sessions[m_iActualSession].EntryInputFields.AddLineText(strFields[4 * i], strFields[4 * i + 1], 150, 200);
					}
				}
			}
			m_tabPageInputFields.Tab.Visible = m_sessions[m_iActualSession].EntryInputFields.Count > 0;

			if (m_iDevice == 350)
			{
				string strPreferedInstrumentGroup = "Online." + strMeasTypeKey + ".InstrumentGroup";
				string strLastInstrumentGroup = config.getValue(strPreferedInstrumentGroup, string.Empty);
				int iSel = 0;
				for (int i = 0; i < m_comboInstrumentGroup.Items.Count; i++)
				{
					string str = m_comboInstrumentGroup.Items[i] as string;
					if (str == strLastInstrumentGroup)
					{
						iSel = i;
						break;
					}
				}
				m_comboInstrumentGroup.SelectedIndex = iSel;

				// Search measurement program
				string strCombo = (string)m_comboMeasType.Items[m_comboMeasType.SelectedIndex];
				string strNextNumber = config.getValueMachine("UserMeasType.NextNumber", "10000");
				int iNextNumber = Convert.ToInt32(strNextNumber);
				for (int i = 10000; i < iNextNumber; i++)
				{
					string strMeasType = config.getValueMachine("UserMeasType." + i.ToString(), string.Empty);
					if (strMeasType == strCombo)
					{
						string strXML = config.getValueLongMachine("UserMeasPgm.Online." + i.ToString(), string.Empty);
						if (strXML.Length < 10)
						{
							break;
						}
						m_checkManual.Enabled = true;
						return; // yes, it exists
					}
				}
				m_checkManual.Enabled = false;
				m_checkManual.Checked = true;
			}
		}

		private void OnInstrumentGroupChanged(object sender, EventArgs e)
		{
			// The preferred group is saved per measurement type, keyed by the type's display text.
			string strMeasTypeKey = m_comboMeasType.Text;
			string strPreferedInstrumentGroup = m_comboInstrumentGroup.Text;
			m_sessions[m_iActualSession].DisplayOrderPanel.PreferedInstrumentGroup = strPreferedInstrumentGroup;

			Config config = new Config(m_database);
			config.setValue("Online." + strMeasTypeKey + ".InstrumentGroup", strPreferedInstrumentGroup);
		}

		private void OnButtonSaveBitmap(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = Localize.GetText(m_rm, "Bitmaps.Text") + " (*.bmp)|*.bmp|" + 
				Localize.GetText(m_rm, "GIF.Text") + " (*.gif)|*.gif|" + 
				Localize.GetText(m_rm, "JPEG.Text") + " (*.jpg, *.jpeg)|*.jpg;*.jpeg|" + 
				Localize.GetText(m_rm, "PNG.Text") + " (*.png)|*.png|" +
				Localize.GetText(m_rm, "PDFFile") + " (*.pdf)|*.pdf";
			// FilterIndex is one-based, so GIF is preselected.
			saveFileDialog.FilterIndex = 2;
			if (saveFileDialog.ShowDialog() != DialogResult.OK)
				return;

			FileInfo fi = new FileInfo(saveFileDialog.FileName);
			string strExt = fi.Extension.ToUpper();

			Bitmap bitmap = m_sessions[m_iActualSession].Graph.GetBitmap(true);
			if (bitmap == null)
			{
				Error.showError(m_modulPanel, m_rm, 18057);
				return;
			}

			if (strExt == ".BMP")
			{
				bitmap.Save(saveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
			}
			else if (strExt == ".GIF")
			{
				bitmap.Save(saveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Gif);
			}
			else if (strExt == ".JPG" || strExt == ".JPEG")
			{
				bitmap.Save(saveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
			}
			else if (strExt == ".PNG")
			{
				bitmap.Save(saveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
			}
			else if (strExt == ".PDF")
			{
				PDFImageWriter.SaveBitmapAsPDF(bitmap, saveFileDialog.FileName);
			}
			else
			{
				Error.showError(m_modulPanel, m_rm, 18053);
			}
		}

		protected virtual void OnButtonConfigureInstrumentClicked(object sender, EventArgs e)
		{
			// Opens the configuration module that belongs to the device number. Device 313 and
			// unknown numbers do nothing.
			switch (m_iDevice)
			{
				case 312:
					OnLinkModul(ModulIndex.Setup312AdaptType);
					break;
				case 314:
					OnLinkModul(ModulIndex.OnlineDevice314Converter);
					break;
				case 330:
					OnLinkModul(ModulIndex.OnlineDevice330VarioInterface);
					break;
				case 380:
					OnLinkModul(ModulIndex.OnlineDevice380Interface);
					break;
				case 350:
					OnLinkModul(ModulIndex.OnlineDevice350USBInterface);
					break;
				case 560:
					OnLinkModul(ModulIndex.OnlineDevice560Interface);
					break;
				case 313:
					break;		// No configuration modul for obbera 313 available
			}
		}

		private void OnOnlineDisplayZoomChanged(object sender, EventArgs e)
		{
			// The scroll position is reset before the relayout, so tiles are placed from the
			// top-left corner.
			m_sessions[m_iActualSession].PanelDisplay.AutoScrollPosition = new Point(0, 0);
			m_iOnlineDisplayZoom = m_trackBarSize.Value;
			Config config = new Config(m_database);
			config.setValue("Online.LargeDisplay", m_trackBarSize.Value.ToString());
			OnResize(this, EventArgs.Empty);
		}

		private void OnButtonResetClicked(object sender, EventArgs e)
		{
			if (m_sessions[m_iActualSession].DisplayFields == null)
				return;

			for (int i = 0; i < m_sessions[m_iActualSession].DisplayFields.Length; i++)
			{
				if (m_sessions[m_iActualSession].DisplayFields[i] != null)
				{
					// Resets each tile of the actual session; a session that has not started has
					// no tiles and returns above.
					m_sessions[m_iActualSession].DisplayFields[i].Reset();
				}
			}
		}

		private void OnCheckManualChanged(object sender, EventArgs e)
		{
			// Manual mode enables the cycle controls. Automatic mode takes its cycles from the
			// program phases.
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
		/// Saves the shared top controls into the session being left and loads the chosen one. A
		/// session used for the first time starts not running. Only the chosen session's list,
		/// display, chart and input mask stay visible, and the start, stop and export buttons
		/// follow its state.
		/// </summary>
		private void OnNewSessionSelected(object sender, ToolClickEventArgs e)
		{
			if (m_bSelectNewSession)
				return;

			StateButtonTool stateButtonTool = sender as StateButtonTool;
			int iSession = (int)stateButtonTool.Tag;

			m_bSelectNewSession = true;

			OnProgress(-1, 100, false);

			m_sessions[m_iActualSession].MeasTypeIndex = m_comboMeasType.SelectedIndex;
			m_sessions[m_iActualSession].InstrumentGroup = m_comboInstrumentGroup.Text;
			m_sessions[m_iActualSession].Cycle = new TimeSpan((long)m_upDownCycle.Value * TimeSpan.TicksPerSecond);
			m_sessions[m_iActualSession].Manual = m_checkManual.Checked;

			m_iActualSession = iSession;

			int iCycleMinutes = (int)m_sessions[m_iActualSession].Cycle.TotalSeconds;
			if (iCycleMinutes > 0 && iCycleMinutes < m_iMinCycle)
				m_sessions[m_iActualSession].Cycle = new TimeSpan(iCycleMinutes * TimeSpan.TicksPerSecond);

			// The box shows at least the device minimum, so a stored cycle of 0 shows as the
			// minimum after a switch.
			m_upDownCycle.Value = Math.Max(iCycleMinutes, m_iMinCycle);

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
				m_buttonStart.Enabled = m_bConnected;
				m_buttonStop.Enabled = false;
			}

			bool bEnable = ! m_sessions[m_iActualSession].Started && 
					       m_sessions[m_iActualSession].ListTable.Items.Count > 0;

			if (m_buttonSaveTable != null)
			{
				m_buttonSaveTable.Enabled = bEnable && ! m_sessions[m_iActualSession].DataSaved;
			}
			if (m_buttonExcelTable != null)
			{
				m_buttonExcelTable.Enabled = bEnable;
			}
			if (m_buttonClipboardTable != null)
			{
				m_buttonClipboardTable.Enabled = bEnable;
			}

			for (int i = 0; i < 9; i++)
			{
				if (i == m_iActualSession)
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
					m_buttonSession[i].Checked = true;
				}
				else
				{
					m_sessions[i].ListTable.Hide();
					m_sessions[i].PanelDisplay.Hide();
					m_sessions[i].Graph.Hide();
					m_sessions[i].PanelDisplayOrder.Hide();
					m_sessions[i].EntryInputFields.Hide();
					m_buttonSession[i].Checked = false;
				}
			}
			m_tabPageInputFields.Tab.Visible = m_sessions[m_iActualSession].EntryInputFields.Count > 0;

			m_bSelectNewSession = false;
		}

		/// <summary>
		/// Reads a logger program into twelve phase slots. A Section's one-based Number attribute
		/// selects the slot and sets MaxCount to int.MaxValue. Element text is kept until its end
		/// tag and stored in the current slot, and Loop sets the session-wide loop flag.
		/// XmlResolver is null, so no external resources are fetched.
		/// </summary>
		private void FillFromXML(string strMeasureType, string strXML, Session actualSession)
		{
			actualSession.OnlinePhases = new OnlineLoggerPhase[MAX_PHASES];
			int iSection = 0;
			string strValue = string.Empty;
			if (strXML.Length > 0)
			{
				StringReader sr = new StringReader(strXML);
				XmlTextReader xmlr = new XmlTextReader(sr);
				xmlr.XmlResolver = null;
				while (xmlr.Read())
				{
					switch (xmlr.NodeType)
					{
						case XmlNodeType.Element: // The node is an Element.
							if (xmlr.Name == "Section" && xmlr.HasAttributes)
							{
								for (int i = 0; i < xmlr.AttributeCount; i++)
								{
									xmlr.MoveToAttribute(i);
									if (xmlr.Name == "Number")
									{
										iSection = Convert.ToInt32(xmlr.Value) - 1;
										actualSession.OnlinePhases[iSection].MaxCount = int.MaxValue;
									}
								}
								xmlr.MoveToElement();
							}
							strValue = string.Empty;
							break;
						case XmlNodeType.EndElement:
						{
							if (xmlr.Name.Equals("Description"))
							{
								actualSession.OnlinePhases[iSection].Description = strValue;
								strValue = string.Empty;
							}
							else if (xmlr.Name.Equals("Duration"))
							{
								try
								{
									actualSession.OnlinePhases[iSection].Duration = Convert.ToInt32(strValue);
								}
								catch
								{
								}
								strValue = string.Empty;
							}
							else if (xmlr.Name.Equals("MaxCount"))
							{
								try
								{
									actualSession.OnlinePhases[iSection].MaxCount = Convert.ToInt32(strValue);
								}
								catch
								{
								}
								strValue = string.Empty;
							}
							else if (xmlr.Name.Equals("Phase"))
							{
								try
								{
									actualSession.OnlinePhases[iSection].Phase = Convert.ToInt32(strValue);
								}
								catch
								{
								}
								strValue = string.Empty;
							}
							else if (xmlr.Name.Equals("Cycle"))
							{
								try
								{
									actualSession.OnlinePhases[iSection].Cycle = Convert.ToInt32(strValue);
								}
								catch
								{
								}
								strValue = string.Empty;
							}
							else if (xmlr.Name.Equals("Channel"))
							{
								actualSession.OnlinePhases[iSection].Channel = strValue;
								strValue = string.Empty;
							}
							else if (xmlr.Name.Equals("Condition"))
							{
								try
								{
									actualSession.OnlinePhases[iSection].Condition = Convert.ToInt32(strValue);
								}
								catch
								{
								}
								strValue = string.Empty;
							}
							else if (xmlr.Name.Equals("Limit"))
							{
								actualSession.OnlinePhases[iSection].Limit = Convert.ToSingle(strValue);
								strValue = string.Empty;
							}
							else if (xmlr.Name.Equals("Loop"))
							{
								actualSession.OnlineLoop = (strValue == "1");
								strValue = string.Empty;
							}
							break;
						}
						case XmlNodeType.Text: //Display the text in each element.
							strValue = xmlr.Value;
							break;
						case XmlNodeType.Attribute:
							break;
					}
				}
				xmlr.Close();
				sr.Close();
			}
		}

		private void OnNumberOfSessionsUp(object sender, ToolClickEventArgs e)
		{
			// The count goes up to 9.
			int iSessions = Convert.ToInt32(m_textToolSessions.Text);
			if (iSessions < 9)
				iSessions++;

			SetNumberOfParallelSessions(iSessions);
		}

		private void OnNumberOfSessionsDown(object sender, ToolClickEventArgs e)
		{
			int iSessions = Convert.ToInt32(m_textToolSessions.Text);
			// Lowering is refused while the highest session is running; 1 is the floor.
			if (m_sessions[iSessions-1].Started)
				return;
			
			if (iSessions > 1)
				iSessions--;

			SetNumberOfParallelSessions(iSessions);
		}

		/// <summary>
		/// Marks the first iSessions sessions as used and shows their buttons; the rest are marked
		/// unused and hidden. OnResize then updates start-all and stop-all.
		/// </summary>
		private void SetNumberOfParallelSessions(int iSessions)
		{
			m_buttonToolSessionDown.SharedProps.Enabled = iSessions > 1;
			m_buttonToolSessionUp.SharedProps.Enabled = iSessions < 9;
			m_textToolSessions.Text = iSessions.ToString();
			for (int i = 0; i < 9; i++)
			{
				if (i < iSessions)
				{
					m_sessions[i].Used = true;
					m_buttonSession[i].SharedProps.Visible = true;
				}
				else
				{
					m_sessions[i].Used = false;
					m_buttonSession[i].SharedProps.Visible = false;
				}
			}
			OnResize(this, EventArgs.Empty);
		}

		/// <summary>
		/// Moves the actual session's display panel into a maximized, topmost modal window and lays
		/// the tiles out against that window's width once it is shown. After the window closes, the
		/// panel goes back to the display tab and is laid out again.
		/// </summary>
		private void OnButtonFullscreen(object sender, EventArgs e)
		{
			if (m_sessions[m_iActualSession].DisplayFields == null)
				return;
			if (m_sessions[m_iActualSession].DisplayFields.Length == 0)
				return;
			if (m_sessions[m_iActualSession].PanelDisplay == null)
				return;

			Form fullScreenForm = new Form();
			fullScreenForm.WindowState = FormWindowState.Maximized;
			fullScreenForm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			fullScreenForm.ControlBox = true;
			
			fullScreenForm.ShowInTaskbar = false;
			fullScreenForm.TopMost = true;
			fullScreenForm.BackColor = ColorScheme.Instance.MenuBackColor;

			m_sessions[m_iActualSession].PanelDisplay.Parent = fullScreenForm;
			m_sessions[m_iActualSession].PanelDisplay.Dock = DockStyle.Fill;
			fullScreenForm.Shown += delegate(Object sender1, EventArgs e1)
			{
				int HEIGHT = (int)(90.0 + 0.6 * m_iOnlineDisplayZoom);
				int WIDTH = (int)(-100.0 + 2.5 * m_iOnlineDisplayZoom);
				int xPos = 0;
				int yPos = 0;
				for (int i = 0; i < m_sessions[m_iActualSession].DisplayFields.Length; i++)
				{
					m_sessions[m_iActualSession].DisplayFields[i].Location = new Point(xPos, yPos);
					m_sessions[m_iActualSession].DisplayFields[i].Width = WIDTH - 5;
					m_sessions[m_iActualSession].DisplayFields[i].Height = HEIGHT - 5;

					xPos += WIDTH;
					if(xPos + WIDTH > fullScreenForm.ClientSize.Width)
					{
						xPos = 0;
						yPos += HEIGHT;
					}
				}
			};
			fullScreenForm.ShowDialog();

			m_sessions[m_iActualSession].PanelDisplay.Dock = DockStyle.None;
			m_sessions[m_iActualSession].PanelDisplay.Parent = m_tabPageDisplay;

			OnResize(this, EventArgs.Empty);
		}

		#endregion
		#region properties

		/// <summary>
		/// False keeps the same device instance after a connect failure, so the next attempt
		/// reconnects it instead of reopening it.
		/// </summary>
		public virtual bool SetDeviceToNullAfterExceptionOccured
		{
			get { return false; }
		}

		#endregion
	}
}
