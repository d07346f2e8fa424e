/*
 * Reads measurement protocols from a logger, a box and a flow meter, stores each one as a database
 * measurement, and marks the matching rows of a fuel-heating table and a district-heating table on
 * a two-tab screen. Logger reads run on a thread-pool thread that writes only shared fields
 * (m_strInfo, m_strLastSerialNumber, the battery flags, m_bActualizeList). A 250 ms UI timer
 * copies the status text into the info box, and it rebinds and refreshes the lists whenever
 * m_bActualizeList is set. Every stored or chosen measurement ID is collected in m_arrayID, and
 * OnConnect combines those IDs, in key order, into one new parent measurement for a chosen system.
 * Activate must run before any handler, because it creates the controls, tables and timer.
 * Deactivate saves the collected IDs and times to the config, and the next Activate offers to
 * restore them.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Data;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using SydaTia.Communication;
using SydaTia.Log;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera175;
using ElnoRex.Obbera175_176;
using ElnoRex.Obbera350;
using ElnoRex.Flexim;
using Obbera.UI.Errors;
using Obbera.UI.Controls;

namespace Obbera.Modul.Logger
{
	using Customer = DalmeRex.Customer;
	using HeatingSystem = DalmeRex.HeatingSystem;
	using Measurement = DalmeRex.Measurement;
    using ProgressEventArgs = ElnoRex.ProgressEventArgs;
	/// <summary>
	/// Module plugged in through the Interface base class. Its overrides report visibility, name,
	/// category, icons and a sort index, and Activate and Deactivate build and tear down the whole
	/// screen on the panel the host passes in.
	/// </summary>
	public class ReadLogger: Interface
	{
		/// <summary>
		/// Has two roles: the number of rows built when large-systems mode is off (rows 0 to 15),
		/// and the pixel margin taken off the panel width when the tab control and lists are sized.
		/// </summary>
		private const int m_cChannels = 16;
		private Database m_database;
		private System.Resources.ResourceManager m_rm;
		private ProgramType m_programType;
		private System.Windows.Forms.Panel m_modulPanel;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControl;
		private Infragistics.Win.UltraWinTabControl.UltraTab m_tabReadFuelHeating;
		private Infragistics.Win.UltraWinTabControl.UltraTab m_tabReadDistrictHeating;
		private TDataList m_dataProts;
		private TDataList m_dataProtsDH;
		private DataSet m_dataSet;
		private DataSet m_dataSetDH;
		private Timer m_timer;
		/// <summary>
		/// Re-entrance counter for OnTimerTick. The modal info dialog shown from a tick pumps
		/// messages, so a nested tick returns at once while this is above zero.
		/// </summary>
		private int m_iInTimer = 0;
		/// <summary>
		/// Serial number of the logger last read by ReadLoggerThread. A connected logger with the
		/// same number is skipped, and every caught connection error clears this field, so the next
		/// logger found is read again.
		/// </summary>
		private string m_strLastSerialNumber = String.Empty; 
		private TButtonX _buttonReadLogger;
        private TButtonX _buttonReadLoggerNew;
		private Label m_labelLoggerPort;
		private TButtonX m_buttonReadBox;
		private TButtonX m_buttonReadFlowMeter;
		private Label m_labelBoxPort;
		private TButtonX m_buttonConnect;
		private TButtonX m_buttonAdd;
		private TInfoBox m_animateBox;
		/// <summary>
		/// True while a logger thread is queued or running. The thread clears it itself when it
		/// ends, and OnReadLogger uses it to decide between starting and stopping.
		/// </summary>
		private bool m_IsThreadAlive;
		/// <summary>
		/// Polled by ReadLoggerThread between connection attempts. Deactivate and the stop branch
		/// of OnReadLogger set it; Activate and both start handlers clear it.
		/// </summary>
		private bool m_bExitThread;
		/// <summary>
		/// Set whenever table rows change, possibly from the logger thread. OnTimerTick then
		/// rebinds the lists, recomputes the time window and re-enables the Add button, and clears
		/// the flag afterwards.
		/// </summary>
		private bool m_bActualizeList;
		/// <summary>
		/// Status text written by the worker code and the box read, and shown by OnTimerTick. The
		/// writes in ReadLoggerThread and the read in OnTimerTick take a lock on this object.
		/// </summary>
		private string m_strInfo = String.Empty;

		/// <summary>
		/// Corrected channel names chosen in OnProtocol. When it is not null, ReadLoggerThread
		/// writes these names to the logger before restarting it. OnProtocol resets the field to
		/// null for every protocol.
		/// </summary>
		private string[] m_strChannels = null;
		/// <summary>
		/// Maps an int key to a measurement ID string. The key is the table row index plus 10000
		/// for logger, restored and added rows. It is the type plus 1000 times the box number for
		/// box reads, and the type alone for flow-meter reads. SortedList keeps the keys ordered,
		/// and that order decides which measurement OnConnect combines first. AddMeasurementID
		/// keeps the values unique.
		/// </summary>
		private SortedList m_arrayID = new SortedList();

		/// <summary>
		/// Lets OnProgress marshal device progress events onto the panel's UI thread through
		/// Invoke.
		/// </summary>
		private delegate void ProgressMain(ProgressEventArgs e);

		private Label m_labelStartZeit;
		private Label m_labelEndeZeit;
		private TextBox m_textStartZeit;
		private TextBox m_textEndeZeit;
		private TRadioButton m_radio24h;
		private TRadioButton m_radio1h;
		private TRadioButton m_radioFreeEnd;
		private ElnoRex.Obbera350.Obbera350 m_obbera350;
		private ElnoRex.Flexim.Flexim m_flexim;
		/// <summary>
		/// Set by ReadLoggerThread when the battery capacity is 10 % or less. m_fBatteryEmptyShown
		/// makes OnTimerTick show the warning only once, until a connection error resets both
		/// flags.
		/// </summary>
		private bool m_fBatteryEmpty = false;
		private bool m_fBatteryEmptyShown = false;
		private Label m_labelRemark;
		private TextBox m_textRemark;
		private TCheckBox m_checkLargeSystems;
		/// <summary>
		/// Copied from the remark box on every edit, and stored as the remark of each measurement
		/// inserted afterwards.
		/// </summary>
		private string m_strRemark = String.Empty;
		private ProgressMain m_ProgressMain; 
		/// <summary>
		/// Counts InsertProtocolBox calls since Activate. At zero, the preset box rows are filled.
		/// Higher values append a new set of suffixed rows and move the ID key up by 1000 per step.
		/// </summary>
		private int m_iBoxNumber = 0;
		

		
		/// <summary>
		/// Loads localized strings and images from the module's resource set in this assembly. The
		/// progress delegate is created once here, so every OnProgress call reuses it for Invoke.
		/// </summary>
		public ReadLogger()
		{
			m_rm = new System.Resources.ResourceManager("Obbera.Modul.Logger.ModulLogger", this.GetType().Assembly);
			m_IsThreadAlive = false;
			m_ProgressMain = new ProgressMain(ProgressMethod);
		} // ReadLogger

		/// <summary>
		/// Records the program type for later customer inserts, even when the module stays hidden.
		/// The module is offered only for the Obbera program type when the logger option is set in
		/// the config.
		/// </summary>
		public override bool ShowModul(ProgramType programType, UserRights userRights, DalmeRex.Config config)
		{
			m_programType = programType;
			if (programType != ProgramType.Obbera || !config.IsLogger)
			{
				return false;
			}
			return true;
		} // ShowModul

		public override string GetCategory()
		{
			return Localize.GetText(m_rm, "CategoryInstrument");
		} // GetCategory

		public override string GetName()
		{
			return Localize.GetText(m_rm, "NameLogger");
		} // GetName

		public override int GetIndex()
		{
			return 3210;
		} // GetIndex

		public override System.Drawing.Bitmap GetBitmap()
		{
			return (System.Drawing.Bitmap) m_rm.GetObject("EnergyMonitor32");
		} // GetBitmap

		public override System.Drawing.Bitmap GetSmallBitmap()
		{
			return (System.Drawing.Bitmap) m_rm.GetObject("EnergyMonitor16");
		} // GetSmallBitmap

		/// <summary>
		/// Resets the per-session state, then builds the tab control, buttons, remark box, time
		/// fields and two tables on the given panel. It starts the timer and can restore the IDs
		/// saved by Deactivate. Controls added to SharedControls appear on both tabs. The box
		/// controls appear only on the fuel tab and the flow-meter button only on the
		/// district-heating tab. Returns 0 on both paths.
		/// </summary>
		public override int Activate(System.Windows.Forms.Panel panel, Database database)
		{
			m_iBoxNumber = 0;

			m_arrayID.Clear();
            m_strChannels = null;
			m_strLastSerialNumber = String.Empty;
			m_fBatteryEmpty = false;
			m_fBatteryEmptyShown = false;
			m_strRemark = String.Empty;
			m_strInfo = Localize.GetText(m_rm, "Logger.Search.Text");

			m_database = database;
			Config config = new Config(m_database);

			panel.SuspendLayout();
			m_modulPanel = panel;

			OnModulHeader(Localize.GetText(m_rm, "HeaderLogger"));

			HeatingSystem heatingSys = new HeatingSystem(m_database);
			int iNoHeatingSys = heatingSys.GetNumberOfSystemsWithoutNoname();
			// With no heating system other than NONAME, the screen is not built. An info message
			// is shown and the host is sent back to the menu, and the controls, tables and timer
			// are not created on this path.
			if (iNoHeatingSys == 0)
			{
				m_modulPanel.Resize += new EventHandler(OnResize);
				panel.ResumeLayout();
				Error.showInfo(m_modulPanel, m_rm, 20013);
				OnLinkModul(ModulIndex.Menue);
				return 0;
			}

			// Tab-Control

			m_tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			m_tabControl.Left = 5;
			m_tabControl.Top = 10;
			m_tabControl.Width = m_modulPanel.Width - m_cChannels;
			m_tabControl.Height = m_modulPanel.Height - 30;
			// Stays hidden while the panel layout is suspended and the controls are added; it is
			// shown just before ResumeLayout.
			m_tabControl.Hide();

			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			m_tabControl.TabLayoutStyle = TabLayoutStyle.MultiRowAutoSize;
			m_modulPanel.Controls.Add(m_tabControl);

			m_tabReadFuelHeating = m_tabControl.Tabs.Add("ReadFuelHeating",
				Localize.GetText(m_rm, "Tab.Read.Text"));
			m_tabReadDistrictHeating = m_tabControl.Tabs.Add("DistrictHeating",
				Localize.GetText(m_rm, "Tab.ReadDistrictHeating.Text"));

            // Button zum Auslesen der Datenlogger
			SerialDeviceInfo info = new SerialDeviceInfo();
			// The first logger button toggles the polling thread (OnReadLogger). The button below
			// it starts a one-shot read of the newer USB logger (OnReadLoggerNew).
			_buttonReadLogger = new TButtonX(m_rm, "StartLogger");
			_buttonReadLogger.Left = 10;
			_buttonReadLogger.Top = 10;
			_buttonReadLogger.Click += new EventHandler(OnReadLogger);
			m_tabControl.SharedControls.Add(_buttonReadLogger);

            _buttonReadLoggerNew = new TButtonX(m_rm, "StartLoggerNew");
            _buttonReadLoggerNew.Left = 10;
            _buttonReadLoggerNew.Top = _buttonReadLogger.Bottom + 6;
            _buttonReadLoggerNew.Click += new EventHandler(OnReadLoggerNew);
            m_tabControl.SharedControls.Add(_buttonReadLoggerNew);
            
            m_labelLoggerPort = new TLabel();
			m_labelLoggerPort.Left = _buttonReadLogger.Right + 10;
			m_labelLoggerPort.Top = _buttonReadLogger.Top + 4;

			int iPort = config.SerialPortLogger;
			// Port number 64 in the config gets a fixed USB label. Otherwise ports 0 to 63 are
			// scanned for the first friendly name that starts with the USB-interface prefix. A
			// match is written back into the config; with no match, the configured port is kept.
			// Example: configured port 3 and the interface on port 5 (with no match below 5) shows
			// and saves port 5.
			if (iPort == 64)
			{
				m_labelLoggerPort.Text = Localize.GetText(m_rm, "Label.obbera175USB.Text");
			}
			else
			{
				for (int i = 0; i < 64; i++)
				{
					if (info.GetFriendlyName(i).StartsWith("USB-Interface obbera 175/177"))
					{
						iPort = i;
						config.SerialPortLogger = iPort;
						break;
					}
				}
				m_labelLoggerPort.Text = "COM " + iPort + ": " + info.GetFriendlyName(iPort);
			}
			
			m_tabControl.SharedControls.Add(m_labelLoggerPort);

			// Button zum Auslesen der Box
			m_buttonReadBox = new TButtonX(m_rm, "StartBox");
			m_buttonReadBox.Left = 10;
            // The box button and the flow-meter button share this position because each sits on
            // its own tab page.
            m_buttonReadBox.Top = _buttonReadLoggerNew.Bottom + 6;
			m_buttonReadBox.Click += new EventHandler(OnReadBox);
			m_tabReadFuelHeating.TabPage.Controls.Add(m_buttonReadBox);

			m_buttonReadFlowMeter = new TButtonX(m_rm, "ReadFlowMeter");
			m_buttonReadFlowMeter.Enabled = true;
			m_buttonReadFlowMeter.Left = 10;
            m_buttonReadFlowMeter.Top = _buttonReadLoggerNew.Bottom + 6;
			m_buttonReadFlowMeter.Click += new EventHandler(OnReadFlowMeter);
			m_tabReadDistrictHeating.TabPage.Controls.Add(m_buttonReadFlowMeter);            
            
			m_labelBoxPort = new TLabel();
			m_labelBoxPort.Left = m_buttonReadBox.Right + 10;
			m_labelBoxPort.Top = m_buttonReadBox.Top + 4;
			Obbera350Connection connection350 = config.Connection350;
			// Bluetooth and USB-adapter connections both show the adapter label. A serial
			// connection shows "COM n: name", and the prefix alone is 7 characters for a one-digit
			// port, so a text shorter than 10 means the friendly name is empty or nearly so. In
			// that case the invalid-port text is shown and the box button is disabled. Example:
			// port 3 with an empty name gives "COM 3: ", which is 7 characters.
			switch (connection350.Type)
			{
				case Obbera350ConnectionType.Bluetooth:
				case Obbera350ConnectionType.USBAdapter:
					m_labelBoxPort.Text = Localize.GetText(m_rm, "Radio.USBAdapter.Text");
					break;
				default:
					m_labelBoxPort.Text = "COM " + connection350.Port + ": " + info.GetFriendlyName(connection350.Port);
					if (m_labelBoxPort.Text.Length < 10)
					{
						m_labelBoxPort.Text = Localize.GetText(m_rm, "Label.InvalidPort.Text");
						m_buttonReadBox.Enabled = false;
					}
					break;
			}
			m_tabReadFuelHeating.TabPage.Controls.Add(m_labelBoxPort);

			// Button zum Einlesen in die Datenbank / Übertragung zur Box
			m_buttonAdd = new TButtonX(m_rm, "Add");
			m_buttonAdd.Left = 10;
			m_buttonAdd.Top = m_buttonReadBox.Bottom + 6;
			m_buttonAdd.Click += new EventHandler(OnAdd);
			m_tabControl.SharedControls.Add(m_buttonAdd);
			
			// Meldungsanzeige
			m_animateBox = new TInfoBox(String.Empty, 175, 100, 200, m_buttonAdd.Bottom
				- _buttonReadLogger.Top);
			m_animateBox.Hide();
			m_tabControl.SharedControls.Add(m_animateBox);

			// Neuer Messprotokoll-Bemerkungstext
			m_textRemark = new TTextBox();
			m_textRemark.Left = m_buttonAdd.Left;
			m_textRemark.Top = m_buttonAdd.Bottom + 6;
			m_textRemark.Width = m_buttonAdd.Width;
			// Each edit updates m_strRemark, which every later insert stores with the measurement.
			m_textRemark.TextChanged += new EventHandler(OnRemarkChanged);
			m_tabControl.SharedControls.Add(m_textRemark);

			m_labelRemark = new TLabel();
			m_labelRemark.Left = m_textRemark.Right + 10;
			m_labelRemark.Top = m_buttonAdd.Bottom + 8;
			m_labelRemark.Text = Localize.GetText(m_rm, "Label.Remark.Text");
			m_tabControl.SharedControls.Add(m_labelRemark);

			m_checkLargeSystems = new TCheckBox();
			m_checkLargeSystems.AutoSize = true;
			m_checkLargeSystems.Left = m_labelRemark.Right + 25;
			m_checkLargeSystems.Top = m_labelRemark.Top + 2;
			m_checkLargeSystems.Text = Localize.GetText(m_rm, "Check.LargeSystems.Text");
			// Starts from the saved large-systems setting. Changing it only saves the setting
			// (OnLargeSystemChanged); the row layout follows on the next Activate.
			m_checkLargeSystems.Checked = config.EMonLargeSystems;
			m_checkLargeSystems.CheckedChanged += new EventHandler(OnLargeSystemChanged);
			m_tabControl.SharedControls.Add(m_checkLargeSystems);			
			
			// Button zum Verbinden von Messprotokollen
			m_buttonConnect = new TButtonX(m_rm, "Connect");
			// The Connect button, the start and end fields and the radio buttons start disabled.
			// FillTime enables them once a row has a start time that parses.
			m_buttonConnect.Enabled = false;
			m_buttonConnect.Click += new EventHandler(OnConnect);
			m_tabControl.SharedControls.Add(m_buttonConnect);

			// Eingabefelder fuer Start und Ende
			m_labelStartZeit = new TLabel(Localize.GetText(m_rm, "Label.StartTime.Text"),0,0);
			m_labelStartZeit.Enabled = false;
			m_tabControl.SharedControls.Add(m_labelStartZeit);

			m_textStartZeit = new TTextBox();
			m_textStartZeit.Width = m_buttonConnect.Width;
			m_textStartZeit.Enabled = false;
			m_textStartZeit.TextChanged += new EventHandler(OnStartTimeChanged);
			m_tabControl.SharedControls.Add(m_textStartZeit);

			m_labelEndeZeit = new TLabel(Localize.GetText(m_rm, "Label.EndTime.Text"),0,0);
			m_labelEndeZeit.Enabled = false;
			m_tabControl.SharedControls.Add(m_labelEndeZeit);

			m_textEndeZeit = new TTextBox();
			m_textEndeZeit.Width = m_buttonConnect.Width;
			m_textEndeZeit.Enabled = false;
			m_tabControl.SharedControls.Add(m_textEndeZeit);

			m_radio24h = new TRadioButton();
			m_radio24h.AutoSize = true;
			m_radio24h.Enabled = false;
			m_radio24h.Text = Localize.GetText(m_rm, "Radio.24h.Text");
			// All three radio buttons call FillTime when toggled, which recomputes the start and
			// end fields from the active tab's rows.
			m_radio24h.CheckedChanged += new EventHandler(FillTime);
			m_tabControl.SharedControls.Add(m_radio24h);

			m_radio1h = new TRadioButton();
			m_radio1h.AutoSize = true;
			m_radio1h.Enabled = false;
			m_radio1h.Text = Localize.GetText(m_rm, "Radio.1h.Text");
			m_radio1h.CheckedChanged += new EventHandler(FillTime);
			m_tabControl.SharedControls.Add(m_radio1h);

			m_radioFreeEnd = new TRadioButton();
			m_radioFreeEnd.AutoSize = true;
			m_radioFreeEnd.Enabled = false;
			m_radioFreeEnd.Text = Localize.GetText(m_rm, "Radio.FreeEnd.Text");
			m_radioFreeEnd.CheckedChanged += new EventHandler(FillTime);
			m_tabControl.SharedControls.Add(m_radioFreeEnd);			
			
			
			// Sorting is off, so each list shows its table's rows in insertion order.
			m_dataProts = new TDataList();
			m_dataProts.Sortable = false;
			m_dataProts.Left = 10;
			m_dataProts.Top = m_textRemark.Bottom + 15;
			m_dataProts.Size = new Size(m_modulPanel.Width - m_cChannels, m_modulPanel.Height - m_dataProts.Top - 60);
			m_dataProts.AddColumn(m_rm, "Measurand", -10, "Measurand", TColumnOrder.Ascending);
			m_dataProts.AddColumn(m_rm, "Device", -15, "Device", TColumnOrder.Ascending);
			m_dataProts.AddColumn(m_rm, "Channel", -10, "Channel", TColumnOrder.Numeric);
			m_dataProts.AddColumn(m_rm, "State", -33, "State",TColumnOrder.Ascending);
			m_dataProts.AddColumn(m_rm, "StartTime", -15, "StartTime", TColumnOrder.Date);
			m_dataProts.AddColumn(m_rm, "EndTime", -15, "EndTime", TColumnOrder.Date);

			// Both tables have the same six columns in the same order. Shared rows are copied by
			// column index 0 to 5, so the two column lists must stay identical.
			m_dataSet = new DataSet("DataSetRead");
			DataTable tableRead = new DataTable("Read");
			DataColumn columnRead;

			columnRead = new DataColumn("Measurand", typeof(string));
			tableRead.Columns.Add(columnRead);
			columnRead = new DataColumn("Device", typeof(string));
			tableRead.Columns.Add(columnRead);
			columnRead = new DataColumn("Channel", typeof(string));
			tableRead.Columns.Add(columnRead);
			columnRead = new DataColumn("State", typeof(string));
			tableRead.Columns.Add(columnRead);
			columnRead = new DataColumn("StartTime", typeof(string));
			tableRead.Columns.Add(columnRead);
			columnRead = new DataColumn("EndTime", typeof(string));
			tableRead.Columns.Add(columnRead);
			m_dataSet.Tables.Add(tableRead);

			m_tabReadFuelHeating.TabPage.Controls.Add(m_dataProts);


			// Protokoll District Heating
			m_dataProtsDH = new TDataList();
			m_dataProtsDH.Sortable = false;
			m_dataProtsDH.Left = 10;
			m_dataProtsDH.Top = m_textRemark.Bottom + 15;
			m_dataProtsDH.Size = new Size(m_modulPanel.Width - m_cChannels, m_modulPanel.Height - m_dataProts.Top - 60);
			m_dataProtsDH.AddColumn(m_rm, "Measurand", -10, "Measurand", TColumnOrder.Ascending);
			m_dataProtsDH.AddColumn(m_rm, "Device", -15, "Device", TColumnOrder.Ascending);
			m_dataProtsDH.AddColumn(m_rm, "Channel", -10, "Channel", TColumnOrder.Numeric);
			m_dataProtsDH.AddColumn(m_rm, "State", -33, "State",TColumnOrder.Ascending);
			m_dataProtsDH.AddColumn(m_rm, "StartTime", -15, "StartTime", TColumnOrder.Date);
			m_dataProtsDH.AddColumn(m_rm, "EndTime", -15, "EndTime", TColumnOrder.Date);

			m_dataSetDH = new DataSet("DataSetReadDH");
			DataTable tableReadDH = new DataTable("ReadDH");
			DataColumn columnReadDH;

			columnReadDH = new DataColumn("Measurand", typeof(string));
			tableReadDH.Columns.Add(columnReadDH);
			columnReadDH = new DataColumn("Device", typeof(string));
			tableReadDH.Columns.Add(columnReadDH);
			columnReadDH = new DataColumn("Channel", typeof(string));
			tableReadDH.Columns.Add(columnReadDH);
			columnReadDH = new DataColumn("State", typeof(string));
			tableReadDH.Columns.Add(columnReadDH);
			columnReadDH = new DataColumn("StartTime", typeof(string));
			tableReadDH.Columns.Add(columnReadDH);
			columnReadDH = new DataColumn("EndTime", typeof(string));
			tableReadDH.Columns.Add(columnReadDH);
			m_dataSetDH.Tables.Add(tableReadDH);

			m_tabReadDistrictHeating.TabPage.Controls.Add(m_dataProtsDH);			


			// Large-systems mode builds fixed named rows instead of the 16 numbered channels. Each
			// for loop with i from 1 to 1 runs once, so the generated names end in 1. Rows that
			// belong to both tables are built once and copied into a district-heating row. Only
			// the fuel table gets VK1, RK1 and four box rows. Only the district-heating table gets
			// FUS1, VUS1, RUS1 and three flow-meter rows.
			if (config.EMonLargeSystems)
			{
				DataRow dataRow, dataRowDH;
				for(int i = 1; i <= 1; i++)
				{
					dataRow = tableRead.NewRow();
					dataRow["Measurand"] = "VK"+i.ToString();
					dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
					// Channel is 1 or 2 here and is only displayed. Every lookup below and in the
					// handlers matches rows by their Measurand or Device text.
					dataRow["Channel"] = "1";
					dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
					dataRow["StartTime"] = string.Empty;
					dataRow["EndTime"] = string.Empty;
					tableRead.Rows.Add(dataRow);
				}

				for(int i = 1; i <= 1; i++)
				{
					dataRow = tableRead.NewRow();
					dataRow["Measurand"] = "RK"+i.ToString();
					dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
					dataRow["Channel"] = "2";
					dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
					dataRow["StartTime"] = string.Empty;
					dataRow["EndTime"] = string.Empty;
					tableRead.Rows.Add(dataRow);
				}

                for (int i = 1; i <= 1; i++)
                {
                    dataRowDH = tableReadDH.NewRow();
                    dataRowDH["Measurand"] = "FUS" + i.ToString();
                    dataRowDH["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRowDH["Channel"] = "1";
                    dataRowDH["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRowDH["StartTime"] = string.Empty;
                    dataRowDH["EndTime"] = string.Empty;
                    tableReadDH.Rows.Add(dataRowDH);
                }
                for (int i = 1; i <= 1; i++)
                {
                    dataRowDH = tableReadDH.NewRow();
                    dataRowDH["Measurand"] = "VUS" + i.ToString();
                    dataRowDH["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRowDH["Channel"] = "1";
                    dataRowDH["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRowDH["StartTime"] = string.Empty;
                    dataRowDH["EndTime"] = string.Empty;
                    tableReadDH.Rows.Add(dataRowDH);
                }
                for (int i = 1; i <= 1; i++)
                {
                    dataRowDH = tableReadDH.NewRow();
                    dataRowDH["Measurand"] = "RUS" + i.ToString();
                    dataRowDH["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRowDH["Channel"] = "2";
                    dataRowDH["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRowDH["StartTime"] = string.Empty;
                    dataRowDH["EndTime"] = string.Empty;
                    tableReadDH.Rows.Add(dataRowDH);
                }
                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
					dataRow["Measurand"] = "TRA"+i.ToString();
					dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
					dataRow["Channel"] = "1";
					dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
					dataRow["StartTime"] = string.Empty;
					dataRow["EndTime"] = string.Empty;
                    // Because both tables share the same column order, copying indexes 0 to 5
                    // gives the district-heating table an identical row.
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

				for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "FRA" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "2";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "TeAu";
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "1";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
                {
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "FeRa";
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "1";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "TeRa";
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "2";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "VS" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "1";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "RS" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "2";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "VZ" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "1";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
                {
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "RZ" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "2";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "VV" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "1";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "RV" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "2";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}
            
                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "VE" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "1";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "RE" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "2";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "VH" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "1";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}

                for (int i = 1; i <= 1; i++)
				{
                    dataRow = tableRead.NewRow();
                    dataRowDH = tableReadDH.NewRow();
                    dataRow["Measurand"] = "RH" + i.ToString();
                    dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
                    dataRow["Channel"] = "2";
                    dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
                    dataRow["StartTime"] = string.Empty;
                    dataRow["EndTime"] = string.Empty;
                    for (int j = 0; j < 6; j++)
                    {
                        dataRowDH[j] = dataRow[j];
                    }
                    tableRead.Rows.Add(dataRow);
                    tableReadDH.Rows.Add(dataRowDH);
				}
				// NEU: Lüftungsklappe
                dataRow = tableRead.NewRow();
				dataRowDH = tableReadDH.NewRow();
				dataRow["Measurand"] = "VoKe";
				dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
				dataRow["Channel"] = "1";
				dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRow["StartTime"] = string.Empty;
				dataRow["EndTime"] = string.Empty;
				for (int j = 0; j < 6; j++)
				{
					dataRowDH[j] = dataRow[j];
				}
				tableRead.Rows.Add(dataRow);
				tableReadDH.Rows.Add(dataRowDH);

				dataRow = tableRead.NewRow();
				dataRowDH = tableReadDH.NewRow();
				dataRow["Measurand"] = "RuKe";
				dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
				dataRow["Channel"] = "2";
				dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRow["StartTime"] = string.Empty;
				dataRow["EndTime"] = string.Empty;
				for (int j = 0; j < 6; j++)
				{
					dataRowDH[j] = dataRow[j];
				}
				tableRead.Rows.Add(dataRow);
				tableReadDH.Rows.Add(dataRowDH);

				// NEU: Heizkennlinie
				dataRow = tableRead.NewRow();
				dataRowDH = tableReadDH.NewRow();
				dataRow["Measurand"] = "VoHz";
				dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
				dataRow["Channel"] = "1";
				dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRow["StartTime"] = string.Empty;
				dataRow["EndTime"] = string.Empty;
				for (int j = 0; j < 6; j++)
				{
					dataRowDH[j] = dataRow[j];
				}
				tableRead.Rows.Add(dataRow);
				tableReadDH.Rows.Add(dataRowDH);
			
				dataRow = tableRead.NewRow();
				dataRowDH = tableReadDH.NewRow();
				dataRow["Measurand"] = "RuHz";
				dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
				dataRow["Channel"] = "2";
				dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRow["StartTime"] = string.Empty;
				dataRow["EndTime"] = string.Empty;
				for (int j = 0; j < 6; j++)
				{
					dataRowDH[j] = dataRow[j];
				}
				tableRead.Rows.Add(dataRow);
				tableReadDH.Rows.Add(dataRowDH);

				// NEU: Spreizung
				dataRow = tableRead.NewRow();
				dataRowDH = tableReadDH.NewRow();
				dataRow["Measurand"] = "VoSp";
				dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
				dataRow["Channel"] = "1";
				dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRow["StartTime"] = string.Empty;
				dataRow["EndTime"] = string.Empty;
				for (int j = 0; j < 6; j++)
				{
					dataRowDH[j] = dataRow[j];
				}
				tableRead.Rows.Add(dataRow);
				tableReadDH.Rows.Add(dataRowDH);
			
				dataRow = tableRead.NewRow();
				dataRowDH = tableReadDH.NewRow();
				dataRow["Measurand"] = "RuSp";
				dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
				dataRow["Channel"] = "2";
				dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRow["StartTime"] = string.Empty;
				dataRow["EndTime"] = string.Empty;
				for (int j = 0; j < 6; j++)
				{
					dataRowDH[j] = dataRow[j];
				}
				tableRead.Rows.Add(dataRow);
				tableReadDH.Rows.Add(dataRowDH);

				// Testoboxen
				for (int i = 0; i < 1; i++)
				{
					string strAdd = String.Empty;
					if (i > 0)
					{
						strAdd = i.ToString();
					}
					dataRow = tableRead.NewRow();
					dataRow["Measurand"] = Localize.GetText(m_rm, "Channel10.Text") + strAdd;
					dataRow["Device"] = Localize.GetText(m_rm, "Device.Box");
					dataRow["Channel"] = "-";
					dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
					dataRow["StartTime"] = string.Empty;
					dataRow["EndTime"] = string.Empty;
					tableRead.Rows.Add(dataRow);
					dataRow = tableRead.NewRow();
					dataRow["Measurand"] = Localize.GetText(m_rm, "Channel11.Text") + strAdd;
					dataRow["Device"] = Localize.GetText(m_rm, "Device.Box");
					dataRow["Channel"] = "-";
					dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
					dataRow["StartTime"] = string.Empty;
					dataRow["EndTime"] = string.Empty;
					tableRead.Rows.Add(dataRow);
					dataRow = tableRead.NewRow();
					dataRow["Measurand"] = Localize.GetText(m_rm, "Channel12.Text") + strAdd;
					dataRow["Device"] = Localize.GetText(m_rm, "Device.Box");
					dataRow["Channel"] = "-";
					dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
					dataRow["StartTime"] = string.Empty;
					dataRow["EndTime"] = string.Empty;
					tableRead.Rows.Add(dataRow);
					dataRow = tableRead.NewRow();
					dataRow["Measurand"] = Localize.GetText(m_rm, "Channel13.Text") + strAdd;
					dataRow["Device"] = Localize.GetText(m_rm, "Device.Box");
					dataRow["Channel"] = "-";
					dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
					dataRow["StartTime"] = string.Empty;
					dataRow["EndTime"] = string.Empty;
					tableRead.Rows.Add(dataRow);
				}


				// Meßblenden
				dataRowDH = tableReadDH.NewRow();
				dataRowDH["Measurand"] = Localize.GetText(m_rm, "Channel14.Text");
				dataRowDH["Device"] = Localize.GetText(m_rm, "Device.Flowmeter");
				dataRowDH["Channel"] = "-";
				dataRowDH["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRowDH["StartTime"] = string.Empty;
				dataRowDH["EndTime"] = string.Empty;
				tableReadDH.Rows.Add(dataRowDH);
				// Zweite Meßblende
				dataRowDH = tableReadDH.NewRow();
				dataRowDH["Measurand"] = Localize.GetText(m_rm, "Channel15.Text");
				dataRowDH["Device"] = Localize.GetText(m_rm, "Device.Flowmeter");
				dataRowDH["Channel"] = "-";
				dataRowDH["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRowDH["StartTime"] = string.Empty;
				dataRowDH["EndTime"] = string.Empty;
				tableReadDH.Rows.Add(dataRowDH);
				// Dritte Meßblende
				dataRowDH = tableReadDH.NewRow();
				dataRowDH["Measurand"] = Localize.GetText(m_rm, "Channel16.Text");
				dataRowDH["Device"] = Localize.GetText(m_rm, "Device.Flowmeter");
				dataRowDH["Channel"] = "-";
				dataRowDH["State"] = Localize.GetText(m_rm, "Missing.Text");
				dataRowDH["StartTime"] = string.Empty;
				dataRowDH["EndTime"] = string.Empty;
				tableReadDH.Rows.Add(dataRowDH);
			}
			else
			{
				// Row i uses resource Channel(i+1). Rows 0 to 8 belong to the logger, with channel
				// (i % 2) + 1, which gives 1, 2, 1, 2 … and 1 for row 8. Rows 9 to 12 belong to
				// the box and rows 13 to 15 to the flow meter. The fuel table takes rows 0 to 12
				// (13 rows); the district-heating table takes rows 0 to 8 and 13 to 15 (12 rows).
				for (int i = 0; i < m_cChannels; i++)
				{
					int iCh = i+1;
					DataRow dataRow = tableRead.NewRow();
					DataRow dataRowDH = tableReadDH.NewRow();
					dataRow["Measurand"] = Localize.GetText(m_rm, "Channel"+iCh.ToString()+".Text");
					if (i < 9)
					{
						dataRow["Device"] = Localize.GetText(m_rm, "Device.Logger");
					}
					else if (i < 13)
					{
						dataRow["Device"] = Localize.GetText(m_rm, "Device.Box");
					}
					else if (i == 13 || i == 14 || i == 15)
					{
						dataRow["Device"] = Localize.GetText(m_rm, "Device.Flowmeter");
					}
					else
					{
						dataRow["Device"] = Localize.GetText(m_rm, "Device.CU");
					}
					if (i < 9)
					{
						int j = (i % 2) + 1;
						dataRow["Channel"] = j.ToString();
					}
					else
					{
						dataRow["Channel"] = "-";
					}
					// Rows 4 and 5, and rows 2 and 3, each get their own missing-state text; all
					// other rows get the plain missing text.
					if (i == 4 || i == 5)
					{
						dataRow["State"] = Localize.GetText(m_rm, "MissingStorage.Text");
					}
					else if (i == 2 || i == 3)
					{
						dataRow["State"] = Localize.GetText(m_rm, "MissingHeating.Text");
					}
					else
					{
						dataRow["State"] = Localize.GetText(m_rm, "Missing.Text");
					}
					dataRow["StartTime"] = string.Empty;
					dataRow["EndTime"] = string.Empty;
					// The copy is filled for every i, but it is added only for the logger and
					// flow-meter rows of the district-heating table.
					for (int j = 0; j < 6; j++)
					{
						dataRowDH[j] = dataRow[j];
					}
					if (i < 13)
					{
						tableRead.Rows.Add(dataRow);
					}
					if (i < 9 || i == 13 || i == 14 || i == 15)
					{
						tableReadDH.Rows.Add(dataRowDH);
					}
				}
			}
			// Binding both data sets here shows the initial rows. OnTimerTick rebinds them after
			// later changes.
			m_dataProts.DataSet = m_dataSet;
			m_dataProtsDH.DataSet = m_dataSetDH;
			


			// Timer
			m_iInTimer = 0;
			// The timer is only enabled at the end of Activate, after any restored IDs are in
			// place.
			m_timer = new Timer();
			m_timer.Tick += new EventHandler(OnTimerTick);
			m_timer.Interval = 250;

			m_tabControl.Show();
			panel.ResumeLayout();
			// Lays the screen out once for the current panel size before the Resize handler is
			// attached.
			OnResize(this, null);
			m_modulPanel.Resize += new EventHandler(OnResize);
			
			m_bExitThread = false;
			m_bActualizeList = false;
			// Selecting 24 h fires FillTime. With only empty times it disables the time fields and
			// the Connect button.
			m_radio24h.Checked = true;

			// Letzte IDs in Array einfügen
			string strLastID = config.getValue("EMon.LastID", String.Empty);
			string strStartTime = config.getValue("EMon.LastStartTime", String.Empty);
			string strEndTime = config.getValue("EMon.LastEndTime", String.Empty);
			// Deactivate stores the IDs joined with '$', with a trailing '$', so the last split
			// element is empty and skipped. Restoring needs a yes to question 20010. Without it,
			// the saved values stay in the config until the next Deactivate overwrites them.
			if (strLastID.Length > 0 && Error.showQuestion(this.m_rm, 20010))
			{
				Measurement measurement = new Measurement(m_database);
				DataTable dataTable = m_dataSet.Tables["Read"];

				string[] array = strLastID.Split('$');
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i].Length != 0)
					{
						FieldList fieldList = measurement.GetMeasurementDetails(array[i], config.CheckMeasurementSignature, false);
						// A missing or non-numeric Type leaves 0, and IDs of that type are
						// skipped.
						int type = 0;
						try
						{ 
							type = Convert.ToInt32(fieldList.GetField("Type"));
						} 
						catch 
						{
						}
						if (type == 175)
						{
							// For type 175, OnProtocol stores the comma-joined channel names as
							// the shown system ID. Each name is matched to a fuel-table row, and a
							// Missing row is appended when no row has that name.
							string[] array2 = heatingSys.GetSystemIDShown(fieldList.GetField("SystemID")).Split(',');
							for (int j = 0; j < array2.Length; j++)
							{
								bool bFound = false;
								int iCh = 0;
								while (!bFound)
								{
									foreach (DataRow dataRow in dataTable.Rows)
									{
										string strMeasurand = dataRow["Measurand"] as string;
										if (array2[j] == strMeasurand)
										{
											bFound = true;
											// The key is the row's running index plus 10000.
											// AddMeasurementID returns true without adding when
											// the ID is already held, so a two-channel measurement
											// keeps one entry and still marks both rows.
											if (this.AddMeasurementID(iCh + 10000, array[i]))
											{
												dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
												dataRow["StartTime"] = fieldList.GetField("MeasureTime");
												dataRow["EndTime"] = fieldList.GetField("EndTime");
											}
										}
										iCh++;
									}
									if (!bFound)
									{
										int iChn = j+1;
										DataRow dataRowMissing = dataTable.NewRow();
										dataRowMissing["Measurand"] = array2[j];
										dataRowMissing["Device"] = Localize.GetText(m_rm, "Device.Logger");
										dataRowMissing["Channel"] = iChn.ToString();
										dataRowMissing["State"] = Localize.GetText(m_rm, "Missing.Text");
										dataRowMissing["StartTime"] = string.Empty;
										dataRowMissing["EndTime"] = string.Empty;
										dataTable.Rows.Add(dataRowMissing);
									}
								}
							}
						}
						else if (type == 350 || type == 351) // Box
						{
							// Box protocols: type 350 marks every Box row; type 351 marks the
							// Channel13 Box row and any CU rows. This matches how
							// InsertProtocolBox labels the rows.
							string strBox = Localize.GetText(m_rm, "Device.Box");
							string strCU = Localize.GetText(m_rm, "Device.CU");
							string strMeasurand = Localize.GetText(m_rm, "Channel13.Text");
							int iCh = 0;
							foreach (DataRow dataRow in dataTable.Rows)
							{
								string strDevice = dataRow["Device"] as string;
								string strM = dataRow["Measurand"] as string;
								if ((type == 350 && strDevice.Equals(strBox))
									|| (type == 351 &&
									strDevice.Equals(strBox) && strM.Equals(strMeasurand))
									|| (type == 351 && strDevice.Equals(strCU)))
								{
									if (this.AddMeasurementID(iCh + 10000, array[i]))
									{
										dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
										dataRow["StartTime"] = fieldList.GetField("MeasureTime");
										dataRow["EndTime"] = fieldList.GetField("EndTime");
									}
								}
								iCh++;
							}
						}
					}
				}
				// The restored times go straight into the fields and the Connect button is
				// enabled, without going through FillTime.
				m_dataProts.DataSet = m_dataSet;
				m_textStartZeit.Text = strStartTime;
				m_textEndeZeit.Text = strEndTime;
				m_textStartZeit.Enabled = true;
				m_textEndeZeit.Enabled = true;
				m_labelStartZeit.Enabled = true;
				m_labelEndeZeit.Enabled = true;
				m_buttonConnect.Enabled = true;
			}				

			m_timer.Enabled = true;

			return 0;
		} // Activate

		/// <summary>
		/// Signals the logger thread to stop, stops the timer and unhooks OnResize. Removing a
		/// fresh delegate works because delegates to the same method and target compare equal. Then
		/// it saves the state, disposes the controls and nulls the fields, so the next Activate
		/// starts from new instances.
		/// </summary>
		public override bool Deactivate()
		{
			m_bExitThread = true;
			if (m_timer != null)
			{
				m_timer.Enabled = false;
			}
			m_modulPanel.Resize -= new EventHandler(OnResize);

			// Daten merken
			if (m_textStartZeit != null && m_textEndeZeit != null)
			{
				// IDs in String eintragen
				string strID = String.Empty;
				// This block is skipped when Activate never built the time boxes, so nothing is
				// saved then. The IDs are written in the SortedList's key order as "id$id$", the
				// format Activate splits on '$'.
				for (int i = 0; i < m_arrayID.Count; i++)
				{
					string strMeasurementID = (string) m_arrayID.GetByIndex(i);
					strID += strMeasurementID + "$";
				}

				Config config = new Config(m_database);
				config.setValue("EMon.LastID", strID);
				config.setValue("EMon.LastStartTime", m_textStartZeit.Text);
				config.setValue("EMon.LastEndTime", m_textEndeZeit.Text);
			}


			// The controls are removed from the panel before they are disposed.
			m_modulPanel.Controls.Clear();
			if (m_dataSet != null)
			{
				m_dataSet.Tables.Clear();
			}
			if (m_dataProts != null)
			{
				m_dataProts.Dispose();
			}
			if (m_dataProtsDH != null)
			{
				m_dataProtsDH.Dispose();
			}
			if (m_animateBox != null)
			{
				m_animateBox.Dispose();
			}
			if (m_tabReadFuelHeating != null)
			{
				m_tabReadFuelHeating.Dispose();
			}
			if (m_tabControl != null)
			{
				m_tabControl.Dispose();
			}
			if (_buttonReadLogger != null)
			{
                _buttonReadLogger.Dispose();
			}
            if (_buttonReadLoggerNew != null)
            {
                _buttonReadLoggerNew.Dispose();
            }			
			if (m_buttonReadBox != null)
			{
				m_buttonReadBox.Dispose();
			}
			if (m_buttonConnect != null)
			{
				m_buttonConnect.Dispose();
			}
			if (m_buttonAdd != null)
			{
				m_buttonAdd.Dispose();
			}

			_buttonReadLogger = null;
            _buttonReadLoggerNew = null;
			m_buttonReadBox = null;
			m_buttonConnect = null;
			m_buttonAdd = null;
			m_animateBox = null;
			m_timer = null;
			m_dataSet = null;
			m_dataProts = null;
			m_dataProtsDH = null;
			m_labelStartZeit = null;
			m_labelEndeZeit = null;
			m_textStartZeit = null;
			m_textEndeZeit = null;
			m_tabReadFuelHeating = null;
			m_tabControl = null;
			return true;
		} // Deactivate

		/// <summary>
		/// Re-lays out the screen for the current panel size. The info box starts 15 px right of
		/// whichever port label reaches further right, and fills the width up to 34 px from the
		/// panel edge. Both lists fill the tab down to 80 px above its bottom. The bottom row
		/// places Connect, the start label, the start box, the three radios, the end label and the
		/// end box from left to right, 15 px apart and 20 px below the fuel list.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			m_tabControl.Left = 5;
			m_tabControl.Top = 10;
			m_tabControl.Width = m_modulPanel.Width - m_cChannels;
			m_tabControl.Height = m_modulPanel.Height - 30;
			int iWidth = m_tabControl.Width;
			int iHeight = m_tabControl.Height;

			int iLeft = m_labelBoxPort.Right;
			if (m_labelLoggerPort.Right > iLeft)
			{
				iLeft = m_labelLoggerPort.Right;
			}
			m_animateBox.Top = 10;
			m_animateBox.Left = iLeft + 15;
			m_animateBox.Width = m_modulPanel.Width - m_animateBox.Left - 34;

			m_dataProts.Size = new Size(iWidth - 24, iHeight - m_dataProts.Top - 80);
			m_dataProtsDH.Size = new Size(iWidth - 24, iHeight - m_dataProtsDH.Top - 80);			
			int iTop = m_dataProts.Bottom + 20;

			int iX = 10;
			m_buttonConnect.Location = new Point(iX, iTop);
			iX += m_buttonConnect.Width + 15;

			m_labelStartZeit.Location = new Point(iX, iTop + 2);
			iX += m_labelStartZeit.Width + 15;

			m_textStartZeit.Location = new Point(iX, iTop);

			m_radio24h.Top = iTop;
			m_radio24h.Left = m_textStartZeit.Right + 15;
			m_radio1h.Top = iTop;
			m_radio1h.Left = m_radio24h.Right + 15;
			m_radioFreeEnd.Top = iTop;
			m_radioFreeEnd.Left = m_radio1h.Right + 15;

			m_labelEndeZeit.Top = iTop + 2;
			m_labelEndeZeit.Left = m_radioFreeEnd.Right + 15;

			m_textEndeZeit.Top = iTop;
			m_textEndeZeit.Left = m_labelEndeZeit.Right + 15;
		} // OnResize

		/// <summary>
		/// Thread-pool body for the newer USB logger, run as one pass with no retry loop. It
		/// connects, records the serial number, and reads only the first stored protocol; the
		/// subscribed handlers receive the Protocol and Progress events. It then restarts the
		/// logger with the value 12 and empty strings, and reports the battery capacity through
		/// m_strInfo. The using block disposes the device before m_IsThreadAlive is cleared.
		/// </summary>
		private void ReadLoggerThread2011(object obj)
		{
			// Strings bereitstellen.
			string strRestarted = Localize.GetText(m_rm, "RestartedNEW");
			string strReading = Localize.GetText(m_rm, "ReadingNEW");
			string strBatteryUsed = Localize.GetText(m_rm, "BatteryCapacityNEW");

            using (Obbera175_176 obbera175_176 = new Obbera175_176())
			{
				obbera175_176.LogMessage += new LogEvent(OnLogMessage);
				obbera175_176.Protocol += new ProtocolEventHandler(OnProtocol);
				obbera175_176.Progress +=new ProgressEventHandler(OnProgress);

                obbera175_176.Connect();
								
				m_strInfo = obbera175_176.Name + ": " + strReading;
				m_strLastSerialNumber = obbera175_176.SerialNumber;
				if(obbera175_176.Protocols.Count > 0) 
				{
					obbera175_176.ReadProtocol(obbera175_176.Protocols[0]);
					obbera175_176.RestartLogger(12,string.Empty,string.Empty);					
					m_strInfo = obbera175_176.Name + ": " + strRestarted + Environment.NewLine + strBatteryUsed + " " + obbera175_176.BatteryCapacity + " %";
				}
				else
				{
					m_strInfo = Localize.GetText(m_rm, "Info.NoProtocols.Text");
				}
			}
			m_IsThreadAlive = false;
		} // ReadLoggerThread2011

        /// <summary>
        /// Thread-pool body of the polling logger read started by OnReadLogger. Each pass connects
        /// on the configured port, names the device type, and reads and restarts a logger whose
        /// serial number differs from the last one. It then disconnects and waits about one second
        /// before the next try. The loop ends when m_bExitThread is set or an unsupported device
        /// type is found.
        /// </summary>
        private void ReadLoggerThread(object obj)
		{
			string strNotFound = Localize.GetText(m_rm, "Logger.NotFound.Text");
			string strRestarted = Localize.GetText(m_rm, "Restarted");
			string strReading = Localize.GetText(m_rm, "Reading");
			string strSN = Localize.GetText(m_rm, "SerialNumber");
			string strBatteryUsed = Localize.GetText(m_rm, "BatteryCapacity");

			string strInUseText = Localize.GetText(m_rm, "Label.PortInUse.Text");
			string strNotAvailText = Localize.GetText(m_rm, "Label.PortNotAvail.Text");

			Config config = new Config(m_database);
			// One device object serves every pass and is disposed only after the loop ends.
			Obbera175 obbera175 = new Obbera175(config.SerialPortLogger);
			obbera175.LogMessage += new LogEvent(OnLogMessage);
			obbera175.Protocol += new ProtocolEventHandler(OnProtocol);
			obbera175.Progress +=new ProgressEventHandler(OnProgress);

			while (true)
			{
				bool bNotSupported = false;
				try 
				{
					obbera175.Connect();
				
					string text = string.Empty;
					// The type name is used only for the status text; any type not listed here
					// stops the thread.
					switch (obbera175.DeviceType)
					{
						case DeviceType.Obbera1751:
							text += Localize.GetText(m_rm, "Obbera175H1");
							break;
						case DeviceType.Obbera1752:
							text += Localize.GetText(m_rm, "Obbera175H2");
							break;
						case DeviceType.Obbera1753:
							text += Localize.GetText(m_rm, "Obbera175S1");
							break;
						case DeviceType.Obbera1754:
							text += Localize.GetText(m_rm, "Obbera175S2");
							break;
						case DeviceType.Obbera1755:
							text += Localize.GetText(m_rm, "Obbera175T1");
							break;
						case DeviceType.Obbera1756:
							text += Localize.GetText(m_rm, "Obbera175T2");
							break;
						case DeviceType.Obbera1757:
							text += Localize.GetText(m_rm, "Obbera175T3");
							break;
						case DeviceType.Obbera1771:
							text += Localize.GetText(m_rm, "Obbera177H1");
							break;
						case DeviceType.Obbera1770:
							text += Localize.GetText(m_rm, "Obbera177T1");
							break;
						case DeviceType.Obbera1772:
							text += Localize.GetText(m_rm, "Obbera177T2");
							break;
						case DeviceType.Obbera1773:
							text += Localize.GetText(m_rm, "Obbera177T3");
							break;
						case DeviceType.Obbera1774:
							text += Localize.GetText(m_rm, "Obbera177T4");
							break;
						case DeviceType.Obbera1779:
							text += Localize.GetText(m_rm, "Obbera177SOLAR");
							break;
						default:
							m_strInfo = Localize.GetText(m_rm, "Logger.NotSupported.Text");
							bNotSupported = true;
							break;
					}
					if (bNotSupported)
					{
						// This break leaves the while loop, not the switch. Disconnect is skipped,
						// and the device is disposed after the loop.
						break;
					}
					text = text + " " + strSN + " " + obbera175.SerialNumber;
				
				
					// Only a newly attached logger is processed; while the same logger stays
					// connected, later passes only connect and disconnect. Example: serial A is
					// read and restarted once, and later passes with A do nothing. Once a pass
					// fails with an exception, the stored number is cleared, so A is read again on
					// its next successful connection.
					if (m_strLastSerialNumber != obbera175.SerialNumber)
					{
						lock (this)
						{
							m_strLastSerialNumber = obbera175.SerialNumber;
							m_strInfo = text + ": " + strReading;
						}
						if (obbera175.Protocols.Count > 0)
						{
							// Only the first protocol on the logger is read. OnProtocol,
							// subscribed above, may set m_strChannels, which is then written to
							// the logger before the restart.
							obbera175.ReadProtocol(obbera175.Protocols[0]);
						}
						obbera175.SynchronizeTime();
						if (m_strChannels != null)
						{
							obbera175.Channels = m_strChannels;
						}
						// Restarts recording with the interval from the config. OnReadLogger asks
						// for confirmation before starting when that interval is not 12.
						obbera175.RestartLogger(config.LoggerIntervall);
						// A capacity of 10 % or less sets the flag that OnTimerTick turns into a
						// single warning.
						if (obbera175.BatteryCapacity <= 10)
						{
							m_fBatteryEmpty = true;
						}
						lock (this)
						{
							m_strInfo = text + ": " + strRestarted + Environment.NewLine + strBatteryUsed + " " + obbera175.BatteryCapacity + " %";
						}
					}
				} 

				catch (DeviceException exDevice)
				{
					// Port-in-use and port-not-available errors get their own texts; every other
					// device error gets the not-found text. Clearing the serial number and battery
					// flags makes the next successful connection read the logger again, and allows
					// a new battery warning.
					lock (this)
					{
						switch (exDevice.DeviceError)
						{
							case DeviceError.PortInUse:
								m_strInfo = strInUseText;
								break;
							case DeviceError.PortnotAvail:
								m_strInfo = strNotAvailText;
								break;
							default:
								m_strInfo = strNotFound;
								break;
						}
						m_strLastSerialNumber = String.Empty;
						m_fBatteryEmpty = false;
						m_fBatteryEmptyShown = false;					
					}
				} 
				catch (Exception ex)
				{
					lock (this)
					{
						m_strInfo = ex.Message + " " + strNotFound;
						m_strLastSerialNumber = String.Empty;
						m_fBatteryEmpty = false;
						m_fBatteryEmptyShown = false;
					}
				} 
				// Runs after both a successful pass and a handled error, so the port is released
				// before the wait.
				obbera175.Disconnect();

				if (m_bExitThread == true)
				{
					break;
				}

				// Waits up to 10 × 100 ms and checks the exit flag after each sleep, so a stop
				// request during the wait is seen within about 100 ms.
				for (int i = 0; i < 10; i++)
					{
						System.Threading.Thread.Sleep(100); // 1 Sekunde warten
						if (m_bExitThread == true)
						{
							break;
						}
					}
				if (m_bExitThread == true)
				{
					break;
				}
			}
			
			// Clearing the flag after disposal lets OnReadLogger treat the next click as a start.
			obbera175.Dispose();
			m_IsThreadAlive = false;
		} // ReadLoggerThread

		/// <summary>
		/// Runs on the UI thread every 250 ms and carries the logger thread's results into the
		/// controls. When m_bActualizeList is set, it rebinds both lists, recomputes the time
		/// window through FillTime, and re-enables the Add button that OnAdd disabled. The status
		/// text is copied under the same lock that ReadLoggerThread uses for its writes.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			if (m_iInTimer > 0)
			{
				return;
			}
			m_iInTimer++;

			if (m_bActualizeList)
			{
				m_dataProts.DataSet = m_dataSet;
				m_dataProtsDH.DataSet = m_dataSetDH;
				FillTime(this, EventArgs.Empty);
				m_dataProts.Refresh();
				m_dataProtsDH.Refresh();
				m_buttonAdd.Enabled = true;
			}
			m_bActualizeList = false;
			lock (this)
			{
				m_animateBox.Text = m_strInfo;
			}

			// Shown at most once per empty-battery detection; ReadLoggerThread resets both flags
			// on a connection error.
			if (m_fBatteryEmpty && !m_fBatteryEmptyShown)
			{
				Error.showInfo(m_modulPanel, m_rm, 20005);
				m_fBatteryEmptyShown = true;
			}

			m_iInTimer--;
		} // OnTimerTick

		/// <summary>
		/// Computes the common time window of the active tab's rows: the latest start and the
		/// earliest end among rows whose times parse. Rows with empty or unparsable times fall into
		/// the empty catch. Example: rows from 10:00 to 18:00 and from 12:00 to 20:00 give start
		/// 12:00 and end 18:00. With 1 h selected, the end becomes start plus one hour and the end
		/// field is locked; Free end unlocks it.
		/// </summary>
		private void FillTime(object sender, EventArgs e)
		{
			DataTable dataTable = null;
			// The district-heating table is used when its tab is active. Otherwise the fuel table
			// is used, including when neither tab reports active.
			if (m_tabReadDistrictHeating.Active == true)
			{
				dataTable = m_dataSetDH.Tables["ReadDH"];
				m_dataProtsDH.DataSet = m_dataSetDH;
			}
			if (m_tabReadFuelHeating.Active == true || dataTable == null)
			{
				dataTable = m_dataSet.Tables["Read"];
				m_dataProts.DataSet = m_dataSet;
			}

			DateTime dateTimeStart = DateTime.MinValue;
			DateTime dateTimeEnd = DateTime.MaxValue;
			foreach (DataRow dataRow in dataTable.Rows)
			{
				string strStartTime = dataRow["StartTime"] as string;
				string strEndTime = dataRow["EndTime"] as string;

				try
				{
					DateTime dt1 = DateTime.Parse(strStartTime);
					if (dt1 > dateTimeStart)
					{
						dateTimeStart = dt1;
					}
					// These per-row writes are overwritten after the loop whenever a start was
					// found.
					m_textStartZeit.Text = dt1.ToString("G");
					DateTime dt2 = DateTime.Parse(strEndTime);
					if (dt2 < dateTimeEnd)
					{
						dateTimeEnd = dt2;
					}
					m_textEndeZeit.Text = dt2.ToString("G");
				}
				catch
				{
				}
			}
			// Writing the start text can fire OnStartTimeChanged, which in 24 h or 1 h mode sets
			// the end to start plus that span. The end text written next overrides that value
			// whenever a row end was found, so in 24 h mode the end shown is the earliest row end.
			if (dateTimeStart != DateTime.MinValue)
			{
				if (m_radio1h.Checked)
				{
					TimeSpan timeSpan = new TimeSpan(1, 0, 0);
					dateTimeEnd = dateTimeStart + timeSpan;
					m_labelEndeZeit.Enabled = false;
					m_textEndeZeit.Enabled = false;
				}
				if (m_radioFreeEnd.Checked)
				{
					m_labelEndeZeit.Enabled = true;
					m_textEndeZeit.Enabled = true;
				}
				m_textStartZeit.Text = dateTimeStart.ToString("G");
				if (dateTimeEnd != DateTime.MaxValue)
				{
					m_textEndeZeit.Text = dateTimeEnd.ToString("G");
				}
				m_textStartZeit.Enabled = true;
				m_labelStartZeit.Enabled = true;
				m_buttonConnect.Enabled = true;
				m_radio1h.Enabled = true;
				m_radio24h.Enabled = true;
				m_radioFreeEnd.Enabled = true;
			}
			else
			{
				// No row has a start time yet, so all the time controls and Connect are disabled.
				m_textStartZeit.Enabled = false;
				m_textEndeZeit.Enabled = false;
				m_labelStartZeit.Enabled = false;
				m_labelEndeZeit.Enabled = false;
				m_buttonConnect.Enabled = false;
				m_radio1h.Enabled = false;
				m_radio24h.Enabled = false;
				m_radioFreeEnd.Enabled = false;
			}						
		} // FillTime

		/// <summary>
		/// Handles edits to the start box. In 24 h mode the end becomes start plus one day, and in
		/// 1 h mode start plus one hour, formatted with the current culture; Free end leaves the
		/// end unchanged. Example: start 08:30 in 1 h mode gives end 09:30. Text that does not
		/// parse is ignored until it does.
		/// </summary>
		private void OnStartTimeChanged(object sender, EventArgs e)
		{
			try
			{
				DateTime dateTimeStart = DateTime.Parse(m_textStartZeit.Text);
				if (m_radio24h.Checked)
				{
					TimeSpan timeSpan = new TimeSpan(1, 0, 0, 0);
					DateTime dateTimeEnd = dateTimeStart + timeSpan;
					m_textEndeZeit.Text = dateTimeEnd.ToString("G", DateTimeFormatInfo.CurrentInfo);
				}
				if (m_radio1h.Checked)
				{
					TimeSpan timeSpan = new TimeSpan(1, 0, 0);
					DateTime dateTimeEnd = dateTimeStart + timeSpan;
					m_textEndeZeit.Text = dateTimeEnd.ToString("G", DateTimeFormatInfo.CurrentInfo);
				}
			}
			catch
			{
			}
		} // OnStartTimeChanged
		
        /// <summary>
        /// Handles a logger's Protocol event. It reads the instrument name from the protocol XML
        /// and may let the user rename the channels. It then makes sure a NONAME-owned system
        /// exists whose shown ID is the comma-joined channel names, inserts the protocol as a
        /// measurement of e.Type, and marks the matching rows in both tables. Exceptions from the
        /// database part are caught and logged with their stack trace.
        /// </summary>
        private void OnProtocol(object sender, ProtocolEventArgs e)
		{
			string strProtocol = e.Protocol;
			string strLocation = e.Location;
			string[] strChannels = strLocation.Split(',');
			DeviceType deviceType = default(DeviceType);

			// Gerätetyp aus dem Protokoll ermitteln
			int iStart = strProtocol.IndexOf("<Instrument>");
			// 12 is the length of "<Instrument>". The check requires a non-empty name between the
			// tags; otherwise the name stays empty and no correction is offered.
			int iEnd = strProtocol.IndexOf("</Instrument>");
			string strInstrument = String.Empty;
			if (iStart != -1 && iEnd > iStart + 12)
			{
				strInstrument = strProtocol.Substring(iStart + 12, iEnd - iStart - 12);
			}
			// Any instrument name that starts with "obbera 17" gets the correction dialog, except
			// when one of the three models below already reports one of its expected default
			// channel texts. Example: a 175-T2 whose location equals the Channel9 text skips the
			// dialog; with any other location the dialog is shown.
			bool bCorrect = strInstrument.StartsWith("obbera 17");
			if (strInstrument == "obbera 175-T3")
			{
				deviceType = DeviceType.Obbera1757;
				string strExpected = Localize.GetText(m_rm, "Channel1.Text") + "," + Localize.GetText(m_rm, "Channel2.Text");
				if (strExpected == strLocation)
				{
					bCorrect = false;
				}
				strExpected = Localize.GetText(m_rm, "Channel3.Text") + "," + Localize.GetText(m_rm, "Channel4.Text");
				if (strExpected == strLocation)
				{
					bCorrect = false;
				}
				strExpected = Localize.GetText(m_rm, "Channel5.Text") + "," + Localize.GetText(m_rm, "Channel6.Text");
				if (strExpected == strLocation)
				{
					bCorrect = false;
				}
			}
			if (strInstrument == "obbera 175-H2")
			{
				deviceType = DeviceType.Obbera1752;
				string strExpected = Localize.GetText(m_rm, "Channel7.Text") + "," + Localize.GetText(m_rm, "Channel8.Text");
				if (strExpected == strLocation)
				{
					bCorrect = false;
				}
			}
			if (strInstrument == "obbera 175-T2")
			{
				deviceType = DeviceType.Obbera1756;
				string strExpected = Localize.GetText(m_rm, "Channel9.Text");
				if (strExpected == strLocation)
				{
					bCorrect = false;
				}
			}

			// Kanalnamen ggf. korrigieren
			m_strChannels = null;
			// m_strChannels was just reset, so ReadLoggerThread rewrites the logger's channel
			// names only when this protocol's dialog sets them.
			if (bCorrect)
			{
				CorrectChannelsDialog dlg = new CorrectChannelsDialog(m_rm, deviceType);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					string strNewChannels = dlg.NewChannels;
					string[] newChannels = strNewChannels.Split(',');
					// On a yes, the new names are also kept for writing to the logger. The second
					// slot is preset to the unused text, so a single new name still yields two
					// entries.
					if (Error.showQuestion(m_rm, 20012))
					{
						m_strChannels = new string[2];
						m_strChannels[1] = Localize.GetText(m_rm, "Unused.Text");
						for (int i = 0; i < newChannels.Length; i++)
						{
							m_strChannels[i] = newChannels[i];
						}
					}
					// Whatever the answer, each old channel name inside <Name> tags of the
					// protocol is replaced by the new one. The location used for the system
					// becomes the new comma-joined names.
					for (int i = 0; i < newChannels.Length; i++)
					{
						strProtocol = strProtocol.Replace("<Name>" + strChannels[i] + "</Name>", "<Name>" + newChannels[i] + "</Name>");
						strChannels[i] = newChannels[i];
					}
					strLocation = strNewChannels;
				}
			}

			try
			{
				// A system is created only when no system uses this shown ID yet. It gets the
				// CustomerID of a customer inserted with ID 0 and last name NONAME. GetSystemID,
				// called with "0" and the shown ID, then supplies the system ID that is stored
				// with the measurement.
				HeatingSystem heatingSys = new HeatingSystem(m_database);

				// Anlage neu anlegen, wenn noch nicht vorhanden.
				if (heatingSys.IsSystemIDShownUsed(strLocation) == false)
				{
					FieldList customerFields = new FieldList();
					Customer customer = new Customer(m_database);
					customerFields.AddField("CustomerID", "0");
					customerFields.AddField("CustomerIDShown", "0");
					customerFields.AddField("LastName", "NONAME");
					customer.Insert(m_programType,customerFields);
					FieldList fields = new FieldList();
					fields.AddField("CustomerID", customerFields.GetField("CustomerID"));
					fields.AddField("SystemID", strLocation);
					fields.AddField("SystemIDShown", strLocation);
					heatingSys.Insert(fields);
				}

				strLocation = heatingSys.GetSystemID("0", strLocation);
				Measurement measurement = new Measurement(m_database);

				FieldList fieldsMeasurement = new FieldList();
				// The measurement gets the next free ID and the protocol's start, end and type.
				// Insert reports OK, Duplicate or a database error, and UpdateChannelRows turns
				// that result into row states.
				fieldsMeasurement.AddField("MeasurementID", measurement.GetNextMeasurementID());
				fieldsMeasurement.AddField("SystemID", strLocation);
				fieldsMeasurement.AddField("MeasureTime", e.StartTime.ToString("G"));
				fieldsMeasurement.AddField("EndTime", e.EndTime.ToString("G"));
				fieldsMeasurement.AddField("Type", e.Type.ToString());
				fieldsMeasurement.AddField("Remark", m_strRemark);
				DataTable tableRead = m_dataSet.Tables["Read"];
				DataTable tableReadDH = m_dataSetDH.Tables["ReadDH"];

				DatabaseError dbError = measurement.Insert(fieldsMeasurement, strProtocol);
				string strMeasurementID = fieldsMeasurement.GetField("MeasurementID");
				// The same channel names and ID are marked in both tables. The second call adds no
				// new key, because AddMeasurementID finds the ID already held.
				UpdateChannelRows(tableRead, strChannels, dbError, strMeasurementID, e.StartTime, e.EndTime);
				UpdateChannelRows(tableReadDH, strChannels, dbError, strMeasurementID, e.StartTime, e.EndTime);
			}
			catch (Exception ex)
			{
				OnLogMessage(this, new LogEventArgs(LogType.Error, 124, "OnProtocol Exception: " + ex.StackTrace));
			}
		} // OnProtocol

		/// <summary>
		/// Marks each channel name's row with the insert result, matching rows by Measurand. When
		/// no row has the name, a Logger row in Missing state with channel i + 1 is appended and
		/// the table is searched again. The scan does not stop at a match, so every row with the
		/// name is updated. OK and Duplicate record the ID under the row index plus 10000 and set
		/// the times; if that record fails, the state and times stay unchanged. A database error
		/// shows message 17013 for each matching row, sets the error state and still writes the
		/// times.
		/// </summary>
		private void UpdateChannelRows(DataTable table, string[] strChannels, DatabaseError dbError,
			string strMeasurementID, DateTime startTime, DateTime endTime)
		{
			for (int i = 0; i < strChannels.Length; i++)
			{
				bool bFound = false;
				int iCh = 0;
				while (!bFound)
				{
					foreach (DataRow dataRow in table.Rows)
					{
						string strMeasurand = dataRow["Measurand"] as string;
						if (strChannels[i] == strMeasurand)
						{
							bFound = true;
							bool bSetTime = true;
							switch (dbError)
							{
								case DatabaseError.OK:
									if (AddMeasurementID(iCh + 10000, strMeasurementID))
									{
										dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
									}
									else
									{
										bSetTime = false;
									}
									break;
								case DatabaseError.DBError:
									Error.showInfo(m_modulPanel, m_rm, 17013);
									dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
									break;
								case DatabaseError.Duplicate:
									if (AddMeasurementID(iCh + 10000, strMeasurementID))
									{
										dataRow["State"] = Localize.GetText(m_rm, "Duplicate.Text");
									}
									else
									{
										bSetTime = false;
									}
									break;
								default:
									dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
									break;
							}
							if (bSetTime)
							{
								dataRow["StartTime"] = startTime.ToString("G");
								dataRow["EndTime"] = endTime.ToString("G");
							}
						}
						iCh++;
					}
					if (!bFound)
					{
						int iChn = i + 1;
						DataRow dataRowMissing = table.NewRow();
						dataRowMissing["Measurand"] = strChannels[i];
						dataRowMissing["Device"] = Localize.GetText(m_rm, "Device.Logger");
						dataRowMissing["Channel"] = iChn.ToString();
						dataRowMissing["State"] = Localize.GetText(m_rm, "Missing.Text");
						dataRowMissing["StartTime"] = string.Empty;
						dataRowMissing["EndTime"] = string.Empty;
						table.Rows.Add(dataRowMissing);
					}
				}
				// Set after each channel, so the next timer tick rebinds and refreshes the lists.
				m_bActualizeList = true;
			}
		} // UpdateChannelRows

		/// <summary>
		/// Starts the one-shot read for the newer USB logger, but only when GetObberaUSB_PID
		/// returns 25; any other value shows message 20017. A logger interval other than 12 first
		/// needs a yes to question 20014. The box button is disabled and m_IsThreadAlive is set
		/// before ReadLoggerThread2011 is queued on the thread pool. The logger button's start/stop
		/// caption is not changed here.
		/// </summary>
		private void OnReadLoggerNew(object sender, EventArgs e)
		{
			Config config = new Config(m_database);
			
			OnLogMessage(LogType.Debug, 888, "is not alive");
			int pid = Obbera175_176.GetObberaUSB_PID();
			OnLogMessage(LogType.Debug, 888, "PID " + pid);
            if (pid == 25)
			{
				if (config.LoggerIntervall != 12)
				{
					if (Error.showQuestion(m_modulPanel, m_rm, 20014) == false)
					{
						return;
					}
				}
				m_buttonReadBox.Enabled = false;
				m_bExitThread = false;
				m_IsThreadAlive = true;
				m_strInfo = Localize.GetText(m_rm, "Logger.Search.Text");
				m_animateBox.Text = m_strInfo;
				m_strLastSerialNumber = String.Empty;
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ReadLoggerThread2011));
				m_animateBox.Show();
			}
			else
			{
				Error.showInfo(this.m_modulPanel, this.m_rm, 20017);
			}
		}// OnReadLoggerNew

		/// <summary>
		/// Toggles the polling logger thread. While the thread runs, a click sets the exit flag,
		/// re-enables the box button, restores the start caption, resets the progress display,
		/// hides the info box and closes the shared RS232 instance. The thread itself clears
		/// m_IsThreadAlive when it ends. Otherwise, after the interval confirmation, the click
		/// clears the last serial number so the first logger found is read, and queues
		/// ReadLoggerThread.
		/// </summary>
		private void OnReadLogger(object sender, EventArgs e)
		{
			OnLogMessage(LogType.Debug, 888, "OnReadLogger");
			if (m_IsThreadAlive)
			{
				OnLogMessage(LogType.Debug, 888, "is alive");
				m_buttonReadBox.Enabled = true;
				_buttonReadLogger.Text = Localize.GetText(m_rm, "Button.StartLogger.Text");
				m_bExitThread = true;
				OnProgress(-1, 100, false);
				m_animateBox.Hide();
				RS232 comPortUsed = RS232.Instance;
				comPortUsed.Close();
				
			}
			else
			{
				Config config = new Config(m_database);
				if (config.LoggerIntervall != 12)
				{
					if (Error.showQuestion(m_modulPanel, m_rm, 20014) == false)
					{
						return;
					}
				}
				m_buttonReadBox.Enabled = false;
				_buttonReadLogger.Text = Localize.GetText(m_rm, "Button.StopLogger.Text");
				m_bExitThread = false;
				m_IsThreadAlive = true;
				m_strInfo = Localize.GetText(m_rm, "Logger.Search.Text");
				m_animateBox.Text = m_strInfo;
				m_strLastSerialNumber = String.Empty;
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ReadLoggerThread));
				m_animateBox.Show();
			}
		} // OnReadLogger

		/// <summary>
		/// Reads the box synchronously on the UI thread, so the info box and panel are refreshed by
		/// hand between steps. It connects with the configured connection, sets the serial-number
		/// flag and CAN ID 1, synchronizes the device time and sorts the stored protocols. Device
		/// type 804 counts as a CU candidate and types 349 to 352 as box candidates. With several
		/// of one kind, the user picks one by its start time. Cancelling returns, but the finally
		/// block still disposes the device and closes the RS232 port.
		/// </summary>
		private void OnReadBox(object sender, EventArgs e)
		{
			ElnoRex.Protocol pCU = null;
			ElnoRex.Protocol pBox = null;

			m_animateBox.Show();
			m_strInfo = Localize.GetText(m_rm, "Box.ReadInfo.Text");
			m_animateBox.Text = m_strInfo;
			m_animateBox.Refresh();
			
			Config config = new Config(m_database);
			try
			{
				m_obbera350 = new ElnoRex.Obbera350.Obbera350(config.Connection350,false,
					(Country350) config.Country350,config.LogCommunication);
				m_obbera350.LogMessage += new LogEvent(OnLogMessage);
				m_obbera350.Progress +=new ProgressEventHandler(OnProgress);

				m_obbera350.Connect();

				m_obbera350.TakeSerialNumberBT = true;
				m_obbera350.CanID = 1;
				m_obbera350.SynchronizeTime();
					
					int iCUCounter = 0;
					int iBoxCounter = 0;
				foreach (ElnoRex.Protocol p in m_obbera350.Protocols)
					{
						if ((int) p.DeviceType == 804)
						{
							pCU = p;
							iCUCounter++;
						}
					if ((int)p.DeviceType == 351 || (int)p.DeviceType == 349 ||
						(int)p.DeviceType == 352 || (int)p.DeviceType == 350)
						{
							pBox = p;
							iBoxCounter++;
						}
					}
					// With neither kind found, the user is informed; both protocols stay null, so
					// nothing is read afterwards.
					if (iCUCounter == 0 && iBoxCounter == 0)
					{
						Error.showInfo(m_modulPanel, m_rm, 20004);
					}

					if (iCUCounter > 1)
					{
						SelectProtocolDialog dlg = new SelectProtocolDialog(m_rm, Localize.GetText(m_rm, "Info.CUProt.Text"));
						foreach (ElnoRex.Protocol p in m_obbera350.Protocols)
						{
							if ((int) p.DeviceType == 804)
							{
								dlg.AddProtocol(p.StartTime.ToString("G"));
							}
						}
						if (dlg.ShowDialog() != DialogResult.OK)
						{
							return;
						}
						foreach (ElnoRex.Protocol p in m_obbera350.Protocols)
						{
							if ((int)p.DeviceType == 804)
							{
								// Protocols are matched by their start time formatted with "G",
								// the same text the dialog listed. When two texts are equal, the
								// first protocol in device order wins.
								if (p.StartTime.ToString("G").Equals(dlg.SelectedProtocol))
								{
									pCU = p;
									break;
								}
							}
						}
					}

					if (iBoxCounter > 1)
					{
						SelectProtocolDialog dlg = new SelectProtocolDialog(m_rm, Localize.GetText(m_rm, "Info.BoxProt.Text"));
						foreach (ElnoRex.Protocol p in m_obbera350.Protocols)
						{
						if ((int) p.DeviceType == 351 || (int) p.DeviceType == 350 ||
							(int) p.DeviceType == 352 || (int) p.DeviceType == 349)
							{
								dlg.AddProtocol(p.StartTime.ToString("G"));
							}
						}
						if (dlg.ShowDialog() != DialogResult.OK)
						{
							return;
						}
						foreach (ElnoRex.Protocol p in m_obbera350.Protocols)
						{
						if ((int)p.DeviceType == 351 || (int)p.DeviceType == 350 ||
							(int)p.DeviceType == 352 || (int)p.DeviceType == 349)
							{
								if (p.StartTime.ToString("G").Equals(dlg.SelectedProtocol))
								{
									pBox = p;
									break;
								}
							}
						}
					}
				
					if (pCU != null)
					{
						m_strInfo = Localize.GetText(m_rm, "Box.ReadCU.Text");
						m_animateBox.Text = m_strInfo;
						m_animateBox.Refresh();
						m_modulPanel.Refresh();
						string strCU = m_obbera350.ReadProtocol(pCU);
						// The CU protocol is stored as type 351 and the box protocol as type 350,
						// each through InsertProtocolBox, which advances m_iBoxNumber on every
						// call. Once m_iBoxNumber is above zero, it is passed to ReadProtocol as a
						// suffix, the same suffix the new table rows get.
						InsertProtocolBox(strCU,351,pCU.StartTime,pCU.EndTime);
					}
					if (pBox != null)
					{
						m_strInfo = Localize.GetText(m_rm, "Box.ReadBox.Text");
						m_animateBox.Text = m_strInfo;
						m_animateBox.Refresh();
						m_modulPanel.Refresh();
						string strAdd = String.Empty;
						if (m_iBoxNumber > 0)
						{
							strAdd = m_iBoxNumber.ToString();
						}
					string strRead = m_obbera350.ReadProtocol(pBox,strAdd);
						// Only after an OK or Duplicate insert is the user asked (question 20011)
						// whether to delete the protocol from the box.
						if (InsertProtocolBox(strRead,350,pBox.StartTime,pBox.EndTime) == true)
						{
							if (Error.showQuestion(m_modulPanel, m_rm, 20011))
							{
								m_obbera350.DeleteProtocol(pBox);
							}
						}
					}
				} 
				catch (Exception ex)
				{
					Error.showErrorText(m_modulPanel, m_rm, 20003, ex.Message);
				}
				finally
				{
					m_strInfo = String.Empty;
					OnProgress(-1,100,false);
					m_animateBox.Hide();
					if (m_obbera350 != null)
					{
						m_obbera350.Dispose();
					}
					m_obbera350 = null;
					RS232 comPortUsed = RS232.Instance;
					comPortUsed.Close();
				}

		} // OnReadBox

		/// <summary>
		/// Reads one flow-meter protocol on the configured Flexim port while a small modeless wait
		/// form is shown. With several stored protocols, the wait form is closed and the user picks
		/// one by its start time. Errors close the wait form and show the exception message, and
		/// the finally block disposes the device.
		/// </summary>
		private void OnReadFlowMeter(object sender, EventArgs e)
		{
			Config config = new Config(m_database);
			Form dlgWaitFlexim = new Form();
			dlgWaitFlexim.FormBorderStyle = FormBorderStyle.FixedDialog;
			dlgWaitFlexim.Text = Localize.GetText(m_rm, "Header.Reading.Text");
			dlgWaitFlexim.MaximizeBox = false;
			dlgWaitFlexim.MinimizeBox = false;
			dlgWaitFlexim.ShowInTaskbar = false;
			dlgWaitFlexim.StartPosition = FormStartPosition.CenterScreen;
			dlgWaitFlexim.Size = new Size(400, 200);
			TInfoBox infobox = new TInfoBox();
			infobox.Left = 10;
			infobox.Top = 10;
			infobox.Width = dlgWaitFlexim.Width - 24;
			infobox.Height = dlgWaitFlexim.Height - 48;
			infobox.Text = Localize.GetText(m_rm, "Info.WaitFlexim.Text");
			dlgWaitFlexim.Controls.Add(infobox);
			try
			{
				m_flexim = new Flexim(config.SerialPortFlexim);
				m_flexim.LogMessage += new LogEvent(OnLogMessage);
				m_flexim.Progress +=new ProgressEventHandler(OnProgress);
				m_flexim.Connect();

				ElnoRex.Protocol pSelected = null;
				// The read runs on the UI thread, so the wait form is painted once by hand and not
				// repainted afterwards.
				dlgWaitFlexim.Show();
				dlgWaitFlexim.Refresh();
				if (m_flexim.Protocols.Count > 1)
				{
					dlgWaitFlexim.Close();
					SelectProtocolDialog dlg = new SelectProtocolDialog(m_rm, Localize.GetText(m_rm, "Info.FlowProt.Text"));
					foreach (ElnoRex.Protocol p in m_flexim.Protocols)
					{
						dlg.AddProtocol(p.StartTime.ToString("G"));
					}
					if (dlg.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					foreach (ElnoRex.Protocol p in m_flexim.Protocols)
					{
						if (p.StartTime.ToString("G").Equals(dlg.SelectedProtocol))
						{
							pSelected = p;
							break;
						}
					}
				}
				// Exactly one protocol is taken without asking. With none, pSelected stays null
				// and nothing is stored.
				if (m_flexim.Protocols.Count == 1)
				{
					pSelected = m_flexim.Protocols[0];
				}
                dlgWaitFlexim.Close();

				
				if (pSelected != null)
				{
					string strRead = m_flexim.ReadProtocol(pSelected);

                    InsertProtocolFlexim(strRead,pSelected.Type,pSelected.StartTime,pSelected.EndTime);
				}
                
			}
			catch (Exception ex)
			{
				dlgWaitFlexim.Close();
				MessageBox.Show(ex.Message);
			}
			finally
			{
				if (m_flexim != null)
				{
					m_flexim.Dispose();
					m_flexim = null;
				}
			}
		} // OnReadFlowMeter

		/// <summary>
		/// Stores a box or CU protocol as a measurement under the shared NONAME system and marks
		/// the fuel-table rows. Returns true when at least one row got an OK or Duplicate result,
		/// which OnReadBox uses before offering to delete the protocol from the device. The ID key
		/// is iType + 1000 × m_iBoxNumber; example: a type 350 protocol with box number 2 uses key
		/// 2350. Every call increments m_iBoxNumber, whatever the type.
		/// </summary>
		private bool InsertProtocolBox(string strProtocol, int iType, DateTime startTime, DateTime endTime)
		{
			bool bInserted = false;
			// Unlike OnProtocol, every box read goes to the one system whose shown ID is NONAME,
			// created together with a NONAME customer on first use.
			string strLocation = "NONAME";
			HeatingSystem heatingSys = new HeatingSystem(m_database);

			// Anlage "NONAME" neu anlegen, wenn noch nicht vorhanden.
			if (heatingSys.IsSystemIDShownUsed(strLocation) == false)
			{
				FieldList customerFields = new FieldList();
				Customer customer = new Customer(m_database);
				customerFields.AddField("CustomerID", "0");
				customerFields.AddField("CustomerIDShown", "0");
				customerFields.AddField("LastName", "NONAME");
				customer.Insert(m_programType,customerFields);
				FieldList fields = new FieldList();
				fields.AddField("CustomerID", customerFields.GetField("CustomerID"));
				fields.AddField("SystemID", strLocation);
				fields.AddField("SystemIDShown", strLocation);
				heatingSys.Insert(fields);
			}
				
			strLocation = heatingSys.GetSystemID("0", strLocation);
			Measurement measurement = new Measurement(m_database);

			FieldList fieldsMeasurement = new FieldList();
			fieldsMeasurement.AddField("MeasurementID", measurement.GetNextMeasurementID());
			fieldsMeasurement.AddField("SystemID", strLocation);
			fieldsMeasurement.AddField("MeasureTime", startTime.ToString("G"));
			fieldsMeasurement.AddField("EndTime", endTime.ToString("G"));
			fieldsMeasurement.AddField("Type", iType.ToString());		
			fieldsMeasurement.AddField("Remark", m_strRemark);
			DataTable table = m_dataSet.Tables["Read"];

			DatabaseError dbError = measurement.Insert(fieldsMeasurement,strProtocol);
			// With box number 0, the preset rows are updated. For type 351, the Channel13 row is
			// first relabelled as CU, so it is marked together with any other CU rows; type 350
			// marks all Box rows. Times are written for every matched row, also after a database
			// error.
			if (m_iBoxNumber == 0)
			{
				int i = 0;
				foreach (DataRow dataRow in table.Rows)
				{
					string strDevice = dataRow["Device"] as string;
					string strChannel = dataRow["Channel"] as string;
					string strMeasurand = dataRow["Measurand"] as string;
				if (iType == 351)
				{
						if (strMeasurand.Equals(Localize.GetText(m_rm, "Channel13.Text")))
						{
							strDevice = Localize.GetText(m_rm, "Device.CU");
							dataRow["Device"] = strDevice;
						}
				}
				if (iType == 350 && strDevice.Equals(Localize.GetText(m_rm, "Device.Box"))
					|| iType == 351 && strDevice.Equals(Localize.GetText(m_rm, "Device.CU")))
					{
						switch (dbError)
						{
							case DatabaseError.OK:
								dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
								// Called for every matching row; after the first call it finds the
								// same ID already held and adds nothing.
								AddMeasurementID(iType + 1000 * m_iBoxNumber, fieldsMeasurement.GetField("MeasurementID"));
								bInserted = true;
								break;
							case DatabaseError.DBError:
								Error.showInfo(m_modulPanel, m_rm, 17013);
								dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
								break;
							case DatabaseError.Duplicate:
								dataRow["State"] = Localize.GetText(m_rm, "Duplicate.Text");
								AddMeasurementID(iType + 1000 * m_iBoxNumber, fieldsMeasurement.GetField("MeasurementID"));
								bInserted = true;
								break;
							default:
								dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
								break;
						}			
						dataRow["StartTime"] = startTime.ToString("G");
						dataRow["EndTime"] = endTime.ToString("G");
					}
					i++;
				}
			}
			else
			{
				// For later boxes, four new Box rows are appended, named by resources Channel10 to
				// Channel13 plus the box number, all carrying this insert's result. Example: box
				// number 1 appends the Channel10 text followed by "1", and so on up to Channel13.
				for (int i = 10; i < 14; i++ )
				{
					DataRow dataRow = table.NewRow();
					dataRow["Measurand"] = Localize.GetText(m_rm, "Channel"+i.ToString()+".Text") + m_iBoxNumber.ToString();
					dataRow["Device"] = Localize.GetText(m_rm, "Device.Box");
					dataRow["Channel"] = "-";
						switch (dbError)
						{
							case DatabaseError.OK:
								dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
								AddMeasurementID(iType + 1000 * m_iBoxNumber, fieldsMeasurement.GetField("MeasurementID"));
								bInserted = true;
								break;
							case DatabaseError.DBError:
								Error.showInfo(m_modulPanel, m_rm, 17013);
								dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
								break;
							case DatabaseError.Duplicate:
								dataRow["State"] = Localize.GetText(m_rm, "Duplicate.Text");
								AddMeasurementID(iType + 1000 * m_iBoxNumber, fieldsMeasurement.GetField("MeasurementID"));
								bInserted = true;
								break;
							default:
								dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
								break;
						}			
					dataRow["StartTime"] = startTime.ToString("G");
					dataRow["EndTime"] = endTime.ToString("G");
					table.Rows.Add(dataRow);
				}
			}
			m_iBoxNumber++;
			m_bActualizeList = true;
			return bInserted;
		} // InsertProtocolBox

		/// <summary>
		/// Stores a flow-meter protocol like InsertProtocolBox, but marks the district-heating
		/// table. Only for type 199 do the Flowmeter rows get the result, and the ID is recorded
		/// under the key 199 itself, so m_arrayID holds at most one entry under that key.
		/// Afterwards the temporary Flexim.txt is copied into the database directory under a
		/// timestamped name.
		/// </summary>
		private bool InsertProtocolFlexim(string strProtocol, int iType, DateTime startTime, DateTime endTime)
		{
			bool bInserted = false;
			string strLocation = "NONAME";
			HeatingSystem heatingSys = new HeatingSystem(m_database);

			// Anlage "NONAME" neu anlegen, wenn noch nicht vorhanden.
			if (heatingSys.IsSystemIDShownUsed(strLocation) == false)
			{
				FieldList customerFields = new FieldList();
				Customer customer = new Customer(m_database);
				customerFields.AddField("CustomerID", "0");
				customerFields.AddField("CustomerIDShown", "0");
				customerFields.AddField("LastName", "NONAME");
				customer.Insert(m_programType,customerFields);
				FieldList fields = new FieldList();
				fields.AddField("CustomerID", customerFields.GetField("CustomerID"));
				fields.AddField("SystemID", strLocation);
				fields.AddField("SystemIDShown", strLocation);
				heatingSys.Insert(fields);
			}
				
			strLocation = heatingSys.GetSystemID("0", strLocation);
			Measurement measurement = new Measurement(m_database);

			FieldList fieldsMeasurement = new FieldList();
			fieldsMeasurement.AddField("MeasurementID", measurement.GetNextMeasurementID());
			fieldsMeasurement.AddField("SystemID", strLocation);
			fieldsMeasurement.AddField("MeasureTime", startTime.ToString("G"));
			fieldsMeasurement.AddField("EndTime", endTime.ToString("G"));
			fieldsMeasurement.AddField("Type", iType.ToString());		
			fieldsMeasurement.AddField("Remark", m_strRemark);
			DataTable table = m_dataSetDH.Tables["ReadDH"];

			DatabaseError dbError = measurement.Insert(fieldsMeasurement,strProtocol);
            bool[] added = new bool[table.Rows.Count];
            int i = 0;
			foreach (DataRow dataRow in table.Rows)
			{
                added[i] = false;
				string strDevice = dataRow["Device"] as string;
				string strChannel = dataRow["Channel"] as string;
				string strMeasurand = dataRow["Measurand"] as string;
				if (iType == 199 && strDevice.Equals(Localize.GetText(m_rm, "Device.Flowmeter")))
				{
					switch (dbError)
					{
						case DatabaseError.OK:
							dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
                            added[i] = true;
							AddMeasurementID(iType, fieldsMeasurement.GetField("MeasurementID"));
							bInserted = true;
							break;
						case DatabaseError.DBError:
							Error.showInfo(m_modulPanel, m_rm, 17013);
							dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
							break;
						case DatabaseError.Duplicate:
							dataRow["State"] = Localize.GetText(m_rm, "Duplicate.Text");
							AddMeasurementID(iType, fieldsMeasurement.GetField("MeasurementID"));
							bInserted = true;
							break;
						default:
							dataRow["State"] = Localize.GetText(m_rm, "DBError.Text");
							break;
					}			
					dataRow["StartTime"] = startTime.ToString("G");
					dataRow["EndTime"] = endTime.ToString("G");
				}
				i++;
			}
			m_bActualizeList = true;

            // save to directory
            DateTime time = DateTime.Now;
            //Flexim_Year_Month_Day_Hour_Minute_Second.txt
            string path = m_database.Directory + System.IO.Path.DirectorySeparatorChar + "Flexim_" + time.Year + "_" + time.Month.ToString().PadLeft(2, '0') + "_" + time.Day.ToString().PadLeft(2, '0') + "_" + time.Hour.ToString().PadLeft(2, '0') + "_" + time.Minute.ToString().PadLeft(2, '0') + "_" + time.Second.ToString().PadLeft(2, '0') + ".txt";

            // The target name follows Flexim_year_month_day_hour_minute_second.txt, with every
            // field except the year padded to two digits; a copy at 9:05:03 ends in 09_05_03.
            // File.Copy without overwrite throws when the target already exists or the source is
            // missing. That exception is caught in OnReadFlowMeter, after the measurement has been
            // inserted.
            string basedir =  System.IO.Path.GetTempPath();
            System.IO.File.Copy(System.IO.Path.Combine(basedir, "Flexim.txt"), path);

            return bInserted;
        } // InsertProtocolFlexim

		/// <summary>
		/// Records a measurement ID under a key unless the ID is already held. Returns false for an
		/// empty ID, or when the key already holds another ID, since SortedList.Add throws on a
		/// duplicate key. Returns true when the ID was added or was already present. Example: "M1"
		/// under 10000 and then "M1" under 10001 keep one entry and return true both times, while
		/// "M2" under 10000 then returns false.
		/// </summary>
		private bool AddMeasurementID(int iType, string strID)
		{
			if (strID.Length == 0)
			{
				return false;
			}
			
			bool bFound = false;
			// The scan does not stop at a match; because of this check, values stay unique anyway.
			for (int i = 0; i < m_arrayID.Count; i++)
			{
				string strMeasurementID = (string) m_arrayID.GetByIndex(i);
				if (strMeasurementID.Equals(strID))
				{
					bFound = true;
				}
			}

			if (bFound == false)
			{
				try
				{
					m_arrayID.Add(iType, strID);
				}
				catch
				{
					return false;
				}
			}
			return true;
		} // AddMeasurementID

		/// <summary>
		/// Combines all collected measurements into one new parent measurement. It needs at least
		/// two IDs (none returns silently, one shows message 20006), a system chosen in the
		/// location dialog, and start and end texts that parse. Each failed check returns before
		/// anything is written. Choosing system "0" creates a NONAME customer and system through
		/// Noname.
		/// </summary>
		private void OnConnect(object sender, EventArgs e)
		{
			// Liste auf Plausibilität prüfen
			Measurement measurement = new Measurement(m_database);

			if (m_arrayID.Count == 0)
			{
				return;
			}
	
			if (m_arrayID.Count == 1)
			{
				Error.showInfo(m_modulPanel, m_rm, 20006);
				return;
			}

			SearchLocationDialog dlgSearchLocation = new SearchLocationDialog(m_database,
				m_programType, true, SearchLocationType.Normal, true);
			if (dlgSearchLocation.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			// Starttermin prüfen
			DateTime dateTimeStart = DateTime.MinValue;
			DateTime dateTimeEnd = DateTime.MaxValue;
			try
			{
				dateTimeStart = DateTime.Parse(m_textStartZeit.Text);
				dateTimeEnd = DateTime.Parse(m_textEndeZeit.Text);
			}
			catch
			{
				Error.showError(m_modulPanel, m_rm, 20000);
				return;
			}

			// Mess-Foldersatz neu anlegen
			string measurementID = measurement.GetNextMeasurementID();
			HeatingSystem heatingSys = new HeatingSystem(m_database);
			string strLocation = dlgSearchLocation.SelectedSystemID;
			if (strLocation == "0") // NONAME
			{
				Noname noname = new Noname(m_database, m_programType);
				strLocation = noname.CreateBothAndGetLocation(heatingSys);
			}
			FieldList fields = new FieldList();
			fields.AddField("MeasurementID", measurementID);
			fields.AddField("SystemID", strLocation);
			fields.AddField("MeasureTime", dateTimeStart.ToString("G"));
			fields.AddField("EndTime", dateTimeEnd.ToString("G"));
			// The parent is inserted with type 922 and an empty protocol, and its ID is then used
			// as the target of every CombineProtocol call. A failed insert shows message 20001 and
			// stops before any combining.
			fields.AddField("Type", "922");
			DatabaseError err = measurement.Insert(fields, string.Empty);
			if (err != DatabaseError.OK)
			{
				Error.showError(m_modulPanel, m_rm, 20001);
				return;
			}	

			// Protokolle verbinden
			for (int i = 0; i < m_arrayID.Count; i++)
			{
				// IDs are combined in key order. Index 0 is only the first input; index 1 combines
				// IDs 0 and 1 into the parent; each later ID is combined with the parent back into
				// the parent, always passing the chosen start and end. Example: A, B, C give
				// Connect(A, B → P), then Connect(P, C → P).
				string measurementIDero = (string) m_arrayID.GetByIndex(i);
				switch (i)
				{
					case 0:
					break;
					case 1:
					CombineProtocol protCombine = new CombineProtocol();
					string measurementIDeros = (string) m_arrayID.GetByIndex(0);
					protCombine.Connect(m_database,measurementIDeros,string.Empty,measurementIDero,
						string.Empty, measurementID, dateTimeStart, dateTimeEnd);
					break;
					default:
					CombineProtocol protCombine2 = new CombineProtocol();
					protCombine2.Connect(m_database,measurementID,string.Empty,measurementIDero,
						string.Empty,measurementID,dateTimeStart,dateTimeEnd);
					break;
				}
			}

			// Each child then gets the parent as its parent ID. After that the list is cleared and
			// the host switches to the single-protocol display.
			for (int i = 0; i < m_arrayID.Count; i++)
			{
				string strChildID = (string) m_arrayID.GetByIndex(i);
				measurement.UpdateParentID(strChildID,measurementID);
			}

			OnMeasurementChanged(measurementID);

			m_arrayID.Clear();
			OnLinkModul(ModulIndex.DispSingleProt);
		} // OnConnect

		/// <summary>
		/// Device progress events can come from the logger thread, so they are marshalled with
		/// Invoke on the panel. Invoke waits until the UI thread has run ProgressMethod.
		/// </summary>
		private void OnProgress(object sender, ProgressEventArgs e)
		{
			m_modulPanel.Invoke(m_ProgressMain,new object[] {e});
		} // OnProgress

		/// <summary>
		/// Forwards the percentage to the base class's progress display with a maximum of 100.
		/// </summary>
		private void ProgressMethod(ProgressEventArgs e)
		{
			OnProgress(e.Percent,100,true);
		} // ProgressMethod

		/// <summary>
		/// Adds measurements already stored in the database to the collection. The Add button stays
		/// disabled until a timer tick sees m_bActualizeList, or is re-enabled at once when the
		/// dialog is cancelled. Each selected item is routed by its measure type. Type 175 goes by
		/// its comma-separated measurand names into both tables, 350 and 351 go to the fuel table's
		/// Box and CU rows, and 199 goes to the district-heating Flowmeter rows. Other types change
		/// no rows.
		/// </summary>
		private void OnAdd(object sender, EventArgs e)
		{
			m_buttonAdd.Enabled = false;
			SearchProtocolDialog dlg = new SearchProtocolDialog(m_rm, m_database, m_programType);
		
			if (dlg.ShowDialog() != DialogResult.OK)
			{
				m_buttonAdd.Enabled = true;
				return;
			}
			for (int i = 0; i < dlg.SelectedItems; i++)
			{
				int iType = 0;
				try
				{
					iType = Convert.ToInt32(dlg.GetMeasureType(i));
				}
				catch{}

				DataTable tableRead = m_dataSet.Tables["Read"];
				DataTable tableReadDH = m_dataSetDH.Tables["ReadDH"];
				if (iType == 175)
				{
					string strMeasurand = dlg.GetMeasurand(i);
					// Uses the same name search as UpdateChannelRows: a missing name gets a new
					// Logger row and the search repeats. The fuel table is searched first, then
					// the district-heating table.
					string[] multiMeasurand = strMeasurand.Split(',');
					for (int j = 0; j < multiMeasurand.Length; j++)
					{
						bool bFound = false;
						int iCh = 0;
						while (!bFound)
						{
							foreach (DataRow dataRow in tableRead.Rows)
							{
								string str = dataRow["Measurand"] as string;
								if (multiMeasurand[j] == str)
								{
									bFound = true;
									if (AddMeasurementID(iCh + 10000, dlg.GetMeasurementID(i)))
									{
										dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
								
										dataRow["StartTime"] = dlg.GetStartTime(i);
										dataRow["EndTime"] = dlg.GetEndTime(i);
									}
								}
								iCh++;
							}
							if (!bFound)
							{
								int iChn = j + 1;
								DataRow dataRowMissing = tableRead.NewRow();
								dataRowMissing["Measurand"] = multiMeasurand[j];
								dataRowMissing["Device"] = Localize.GetText(m_rm, "Device.Logger");
								dataRowMissing["Channel"] = iChn.ToString();
								dataRowMissing["State"] = Localize.GetText(m_rm, "Missing.Text");
								dataRowMissing["StartTime"] = string.Empty;
								dataRowMissing["EndTime"] = string.Empty;
								tableRead.Rows.Add(dataRowMissing);
							}
						}
					}

					for (int j = 0; j < multiMeasurand.Length; j++)
					{
						bool bFound = false;
						int iCh = 0;
						while (!bFound)
						{
							foreach (DataRow dataRow in tableReadDH.Rows)
							{
								string str = dataRow["Measurand"] as string;
								if (multiMeasurand[j] == str)
								{
									bFound = true;
									if (AddMeasurementID(iCh + 10000, dlg.GetMeasurementID(i)))
									{
										dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
                                        dataRow["StartTime"] = dlg.GetStartTime(i);
										dataRow["EndTime"] = dlg.GetEndTime(i);
									}
								}
								iCh++;
							}
							if (!bFound)
							{
								int iChn = j + 1;
								DataRow dataRowMissing = tableReadDH.NewRow();
								dataRowMissing["Measurand"] = multiMeasurand[j];
								dataRowMissing["Device"] = Localize.GetText(m_rm, "Device.Logger");
								dataRowMissing["Channel"] = iChn.ToString();
								dataRowMissing["State"] = Localize.GetText(m_rm, "Missing.Text");
								dataRowMissing["StartTime"] = string.Empty;
								dataRowMissing["EndTime"] = string.Empty;
								tableReadDH.Rows.Add(dataRowMissing);
							}
						}
					}
				}
				else if (iType == 350 || iType == 351)
				{
					string strBox = Localize.GetText(m_rm, "Device.Box");
					string strCU = Localize.GetText(m_rm, "Device.CU");
					string strMeasurand = Localize.GetText(m_rm, "Channel13.Text");

					int iCh = 0;
					foreach (DataRow dataRow in tableRead.Rows)
					{
						string strDevice = dataRow["Device"] as string;
						string str = dataRow["Measurand"] as string;
						// Selects the same rows as the box branch of Activate's restore step.
						if ((iType == 350 && strDevice.Equals(strBox))
							|| (iType == 351 &&
							strDevice.Equals(strBox) && str.Equals(strMeasurand))
							|| (iType == 351 && strDevice.Equals(strCU)))
						{
							if (AddMeasurementID(iCh + 10000, dlg.GetMeasurementID(i)))
							{
								dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
						
								dataRow["StartTime"] = dlg.GetStartTime(i);
								dataRow["EndTime"] = dlg.GetEndTime(i);
							}
						}
						iCh++;
					}
				}
				else if (iType == 199)
				{
					string strFlowMeter = Localize.GetText(m_rm, "Device.Flowmeter");
					
					int iCh = 0;
					foreach (DataRow dataRow in tableReadDH.Rows)
					{
						string strDevice = dataRow["Device"] as string;
						string str = dataRow["Measurand"] as string;
						// Here the key is the row index plus 10000, unlike the fixed key 199 that
						// InsertProtocolFlexim uses.
						if (strDevice.Equals(strFlowMeter))
						{
							if (AddMeasurementID(iCh + 10000, dlg.GetMeasurementID(i)))
							{
								dataRow["State"] = Localize.GetText(m_rm, "OK.Text");
						
								dataRow["StartTime"] = dlg.GetStartTime(i);
								dataRow["EndTime"] = dlg.GetEndTime(i);
							}
						}
						iCh++;
					}
				}
			}
			m_bActualizeList = true;
		} // OnAdd

		/// <summary>
		/// Affects only measurements inserted after the edit.
		/// </summary>
		private void OnRemarkChanged(object sender, EventArgs e)
		{
			m_strRemark = m_textRemark.Text;
		} // OnRemarkChanged

		/// <summary>
		/// Only saves the setting; the row layout follows it on the next Activate.
		/// </summary>
		private void OnLargeSystemChanged(object sender, EventArgs e)
		{
			Config config = new Config(m_database);
			config.EMonLargeSystems = m_checkLargeSystems.Checked;
		} // OnLargeSystemChanged
	} // class ReadLogger
}
