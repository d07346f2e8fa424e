/*
 * Shows two lists side by side: measurement programmes stored in the machine configuration (the PC
 * list) and the programmes in every slot of each connected T350 box (the device list). From these
 * lists a PC programme can be written into a device slot, and device slots can be switched on or
 * off. Activate builds both panels, fills the PC table from the configuration and opens the
 * device. It also starts a timer and a USB notifier, which both call OnTimer. OnTimer connects to
 * the device and queues ReadProgrammesThread on the thread pool; that thread fills the device
 * table and hands back to the UI thread through Invoke to ReadProgrammesReadyMethod. The flags
 * m_bInTimer, m_bIsReloadingProgrammes and m_bLocationsRead are shared by the timer, the worker
 * thread, OnActivate and Deactivate, and keep a connect or reload from starting twice or being
 * torn down halfway.
 */
using System;
using Log = SydaTia.Log;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using System.Resources;
using Infragistics.Win.Misc;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Obbera.UI.Forms;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using NValidate.Framework;

namespace Obbera.Modul.Obbera350_2010
{
    using Obbera350_2010 = ElnoRex.Obbera350_2010.Obbera350_2010;

    public class LoadLoggerProgramme350_2010 : Interface
    {
        #region Fields (30)

        const int m_iColProgNumber = 0;
        const int m_iColCanID = 1;
        const int m_iColActive = 4;

        /// <summary>
        /// Source of every localized caption, column header, bitmap and error text used by this
        /// module.
        /// </summary>
        ResourceManager m_rm;

        Panel m_modulPanel;

        Database m_database;

        ProgramType m_programType;

        UltraGroupBox m_groupPC;
        UltraGroupBox m_groupDevice;

        TDataList m_dataListPC;

        DataSet m_dataPC;
        /// <summary>
        /// Device programmes; the row order of its "Read" table matches the item order of
        /// m_dataListDevice, so list indices are used directly as row indices.
        /// </summary>
        DataSet m_dataDevice;

        Config m_config;

        TDataList m_dataListDevice;
        TInfoBox m_infoBox;
        /// <summary>
        /// Runs ReadProgrammesReadyMethod on the UI thread via Control.Invoke; an empty string
        /// means the read succeeded, and any other text is an error message to show.
        /// </summary>
        delegate void ReadProgrammesReady(string strInfoText);
        /// <summary>
        /// The CanID property picks which box later calls address, so code that works on several
        /// boxes sets it before each call and leaves it on the last box used.
        /// </summary>
        Obbera350_2010 m_device;
        USBNotifier m_usbNotifier;
        /// <summary>
        /// True while a connect or read is running, including the time the queued
        /// ReadProgrammesThread runs after OnTimer has returned; the worker clears it when done.
        /// </summary>
        bool m_bInTimer = false;
        System.Windows.Forms.Timer m_timer;

        TButtonX m_buttonTransmit, m_buttonSelectAll, m_buttonDeselectAll, m_buttonActivate;
        /// <summary>
        /// Chooses what OnTimer does: false means connect and read programmes, true means only
        /// check that the device is still alive.
        /// </summary>
        bool m_bLocationsRead = false;

        MeasType[] m_MeasTypes;
        ReadProgrammesReady m_ReadProgrammes;

        /// <summary>
        /// Exclusive upper bound of the configuration ids scanned from 10000 upward; with the
        /// default "10000" the scans in FillDataPC and OnTransmit run zero times.
        /// </summary>
        int im_MaxProgId;
        /// <summary>
        /// Count of T350 boxes found by the last read; ActivateBeforeAfterCat needs more than one.
        /// </summary>
        int m_iNumberOfConnectedBoxes;
        /// <summary>
        /// Set by OnActivate before it queues a reload and cleared in ReadProgrammesReadyMethod, so
        /// the timer and Deactivate wait until the reload has been shown.
        /// </summary>
        bool m_bIsReloadingProgrammes = false;

        #endregion Fields

        #region Constructors (1)

        public LoadLoggerProgramme350_2010()
        {
            // Resources are taken from the embedded resource set of this module's assembly; the
            // delegate is made once here so the worker thread can reuse it for each Invoke.
            m_rm = new ResourceManager("Obbera.Modul.Obbera350_2010.ModulObbera350_2010", GetType().Assembly);
            m_ReadProgrammes = new ReadProgrammesReady(ReadProgrammesReadyMethod);
        }

        #endregion Constructors

        #region Methods (48)

        // Public Methods (1)

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            if ((userRights & UserRights.Ok) == 0) // wenn keine Rechte vorhanden sind beenden
                return false;
            // Config and program type are stored even when the method then returns false, because
            // Activate later reads m_config.
            m_programType = programType;
            m_config = config;
            // The module is offered only when the configuration marks a 350_2010 installation and
            // the program runs as Logger.
            return config.IsObbera350_2010 && (programType == ProgramType.Logger);
        }

        // Private Methods (47)

		public override string GetCategory()
		{
			return Localize.GetText(m_rm, "CategoryObbera350_2010");
		}

		public override string GetName()
		{
			return Localize.GetText(m_rm, "NameLoadLoggerProgramme");
		}

		public override int  GetIndex()
		{
			return 3710;
		}

		public override System.Drawing.Bitmap GetBitmap()
		{
			return (System.Drawing.Bitmap)m_rm.GetObject("Obbera3502010Logger");
		}

		/// <summary>
		/// Builds the whole UI into the given panel, fills the PC list, opens the device and starts
		/// polling; the info box covers the device list until a read succeeds.
		/// </summary>
		public override int Activate(System.Windows.Forms.Panel panel, Database database)
		{
            m_MeasTypes = Obbera350_2010.GetAvailableOnlineMeasTypes();
            m_bLocationsRead = false;
            m_database = database;
            // Activation is logged through a fresh Config on the passed database, not through the
            // stored m_config.
            LogActivation3502010(new Config(database), Constants350.LOG_FILE_PATH);

            // Layout is suspended while the controls are added and resumed only after both groups
            // are shown.
            panel.SuspendLayout();
			m_modulPanel = panel;
            OnModulHeader(Localize.GetText(m_rm, "HeaderLoadLoggerProgramme"));

            string strNextId = m_config.getValueMachine("UserMeasType.NextNumber", "10000");
            // Convert.ToInt32 throws on a non-numeric setting; for example "10005" makes the loops
            // visit ids 10000 to 10004.
            im_MaxProgId = Convert.ToInt32(strNextId); // Max wert für Programme ermitteln, wird für Schleifen in OnTransmit und FillDataPC verwendet

            m_groupPC = new UltraGroupBox();
            m_groupPC.ViewStyle = GroupBoxViewStyle.Office2007;
            m_groupPC.Text = Localize.GetText(m_rm, "Tab.LoggerPC.Text");
            // Both groups stay hidden while they are built and are shown together just before
            // layout resumes.
            m_groupPC.Hide();
            m_modulPanel.Controls.Add(m_groupPC);

            m_dataListPC = new TDataList();
            m_dataListPC.CheckBoxes = false;
            m_dataListPC.MultiSelect = false;
            m_dataListPC.OrderColumn = "ProgName";
            // List preferences are restored under keys that Deactivate writes back on exit.
            m_dataListPC.Preferences = m_config.getValueLong("TDataList.LoadLoggerProgramme350_2010PC", "");
            AddColumnsToDataList(m_dataListPC);
            m_groupPC.Controls.Add(m_dataListPC);

            #region set data source
            m_dataPC = new DataSet("DataSetPC");
            DataTable tablePC = new DataTable("Read");

            // The PC table gets only the 14 shared programme columns; FillDataRow writes
            // ProgNumber, CanID, Active and ForAllBoxes only when prog.CanID is non-zero, so this
            // table can take only programmes whose CanID is 0.
            AddColumnsToDataTable(tablePC);
            m_dataPC.Tables.Add(tablePC);

            // set the data in the tables
            // fill all available programmes
            FillDataPC(tablePC);
            m_dataListPC.DataSet = m_dataPC;
            #endregion set data source

            #region Buttons
            m_buttonTransmit = new TButtonX(m_rm, "Transmit");
            // SelectedIndexChanged enables this only once one row is selected in each list.
            m_buttonTransmit.Enabled = false;
            m_buttonTransmit.Click += new EventHandler(OnTransmit);
            m_groupPC.Controls.Add(m_buttonTransmit);
            #endregion Buttons

            #region Device
            m_groupDevice = new UltraGroupBox();
            m_groupDevice.ViewStyle = GroupBoxViewStyle.Office2007;
            m_groupDevice.Text = Localize.GetText(m_rm, "Tab.LoggerDevice.Text");
            m_groupDevice.Hide();
            m_modulPanel.Controls.Add(m_groupDevice);

            #region Buttons

            m_buttonSelectAll = new TButtonX(m_rm, "SelectAll");
            m_buttonSelectAll.Enabled = false;
            m_buttonSelectAll.Click += new EventHandler(OnSelectAll);

            m_buttonDeselectAll = new TButtonX(m_rm, "DeselectAll");
            m_buttonDeselectAll.Enabled = false;
            m_buttonDeselectAll.Click += new EventHandler(OnDeselectAll);

            m_buttonActivate = new TButtonX(m_rm, "ActivateDeactivate");
            // Stays disabled until ReadProgrammesReadyMethod reports a successful read.
            m_buttonActivate.Enabled = false;
            m_buttonActivate.Click += new EventHandler(OnActivate);
            m_groupDevice.Controls.Add(m_buttonActivate);
            #endregion Buttons

            #region list of programmes in logger
            m_dataListDevice = new TDataList();
            m_dataListDevice.CheckBoxes = false;
            m_dataListDevice.MultiSelect = false;
            // With sorting off, the visible item order stays the same as the table row order,
            // which OnTransmit and OnActivate rely on when they index rows by list position.
            m_dataListDevice.Sortable = false;
            m_dataListDevice.Hide();

            // Both lists share one handler because Transmit needs a selection in both.
            m_dataListPC.SelectedIndexChanged += new EventHandler(SelectedIndexChanged);
            m_dataListDevice.SelectedIndexChanged += new EventHandler(SelectedIndexChanged);

            // ProgNumber and CanID are the first two columns, so OnActivate can read them as
            // SubItems[0] and SubItems[1].
            m_dataListDevice.AddColumn(m_rm, Localize.GetText(m_rm, "Column.ProgNumber.Text"), 80, "ProgNumber", TColumnOrder.STRING);
            m_dataListDevice.AddColumn(m_rm, Localize.GetText(m_rm, "Column.CANID.Text"), 80, "CanID", TColumnOrder.STRING);
            m_dataListDevice.AddColumn(m_rm, Localize.GetText(m_rm, "Column.Active.Text"), 80, "Active", TColumnOrder.STRING);
            AddColumnsToDataList(m_dataListDevice);
            m_dataListDevice.AddColumn(m_rm, "ForAllBoxes", 80, "ForAllBoxes", TColumnOrder.LONG);

            m_groupDevice.Controls.Add(m_dataListDevice);
            #endregion list of programmes in logger

            #region Dataset
            m_dataDevice = new DataSet("DataSetDevice");
            DataTable tableDevice = new DataTable("Read");

            tableDevice.Columns.Add("ProgNumber");
            tableDevice.Columns.Add("CanID");
            tableDevice.Columns.Add("Active");
            AddColumnsToDataTable(tableDevice);
            // ForAllBoxes goes last to match its column position in m_dataListDevice.
            tableDevice.Columns.Add("ForAllBoxes", typeof(string));

            m_dataDevice.Tables.Add(tableDevice);
            m_dataListDevice.DataSet = m_dataDevice;
            #endregion Dataset

            m_dataListDevice.Preferences = m_config.getValueLong("TDataList.LoadLoggerProgramme350_2010Device", "");

            // OnResize gives the info box the same bounds as the device list; only one of the two
            // is visible at a time.
            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(m_rm, "Infobox.ConnectDevice.Text");
            m_groupDevice.Controls.Add(m_infoBox);
            #endregion Device

			// The first layout pass happens before the Resize handler is attached; a second pass
			// after ResumeLayout applies the final sizes.
			OnResize(this,null);

			m_modulPanel.Resize += new EventHandler(OnResize);

			// Device events are forwarded to this module's log handler.
			m_device = OpenDevice();
			m_device.LogMessage += new Log.LogEvent(this.OnLogMessage);

			m_bInTimer = false;
            // USB arrival, USB removal and timer ticks all go through OnTimer; the first tick
            // comes after 100 ms, and OnTimer then slows the timer to one second.
            m_usbNotifier = new USBNotifier();
            m_usbNotifier.Arrived += new EventHandler(OnTimer);
            m_usbNotifier.Removed += new EventHandler(OnTimer);
			m_timer = new System.Windows.Forms.Timer();
			m_timer.Interval = 100;
			m_timer.Enabled = true;
			m_timer.Tick += new EventHandler(OnTimer);

            m_groupPC.Show();
            m_groupDevice.Show();

            panel.ResumeLayout();
            OnResize(this, null);

            return (int)DoCheckAbort.NoAbort;
		}

        /// <summary>
        /// These 14 column names must match the ones AddColumnsToDataList binds and the ones
        /// FillDataRow writes.
        /// </summary>
        private static void AddColumnsToDataTable(System.Data.DataTable dataTable)
        {
            dataTable.Columns.Add("ProgName", typeof(string));
            dataTable.Columns.Add("ProgSubType", typeof(string));
            dataTable.Columns.Add("StartCondition", typeof(string));
            dataTable.Columns.Add("StartSetting", typeof(string));
            dataTable.Columns.Add("StopCondition", typeof(string));
            dataTable.Columns.Add("StopSetting", typeof(string));
            dataTable.Columns.Add("MeasCycle", typeof(string));
            dataTable.Columns.Add("Gastime", typeof(string));
            dataTable.Columns.Add("FreshAir", typeof(string));
            dataTable.Columns.Add("RampUpPhase", typeof(string));
            dataTable.Columns.Add("RampUpDataRate", typeof(string));
            dataTable.Columns.Add("RinseDataRate", typeof(string));
            dataTable.Columns.Add("MeanValue", typeof(string));
            dataTable.Columns.Add("Pellistor", typeof(string));
        }

        private void AddColumnsToDataList(TDataList dataList)
        {
            // Integer division over the columns the list already has plus the 14 added here; the
            // PC list starts empty, so 100 / 14 = 7 and each column gets -7, while the device list
            // already has 3, so 100 / 17 = 5 gives -5.
            int iColumWidth = 100 / (dataList.Columns.Count + 14); // 14 since we want to use these as negative numbers!!!!
            dataList.AddColumn(m_rm, "ProgName", -iColumWidth, "ProgName", TColumnOrder.STRING);
            dataList.AddColumn(m_rm, "ProgSubType", -iColumWidth, "ProgSubType", TColumnOrder.STRING);
            dataList.AddColumn(m_rm, "StartCondition", -iColumWidth, "StartCondition", TColumnOrder.STRING);
            dataList.AddColumn(m_rm, "StartSetting", -iColumWidth, "StartSetting", TColumnOrder.STRING);
            dataList.AddColumn(m_rm, "StopCondition", -iColumWidth, "StopCondition", TColumnOrder.STRING);
            dataList.AddColumn(m_rm, "StopSetting", -iColumWidth, "StopSetting", TColumnOrder.STRING);
            dataList.AddColumn(m_rm, "MeasCycle", -iColumWidth, "MeasCycle", TColumnOrder.LONG);
            dataList.AddColumn(m_rm, "Gastime", -iColumWidth, "Gastime", TColumnOrder.LONG);
            dataList.AddColumn(m_rm, "FreshAir", -iColumWidth, "FreshAir", TColumnOrder.LONG);
            dataList.AddColumn(m_rm, "RampUpPhase", -iColumWidth, "RampUpPhase", TColumnOrder.LONG);
            dataList.AddColumn(m_rm, "RampUpDataRate", -iColumWidth, "RampUpDataRate", TColumnOrder.LONG);
            dataList.AddColumn(m_rm, "RinseDataRate", -iColumWidth, "RinseDataRate", TColumnOrder.LONG);
            dataList.AddColumn(m_rm, "MeanValue", -iColumWidth, "MeanValue", TColumnOrder.LONG);
            dataList.AddColumn(m_rm, "Pellistor", -iColumWidth, "Pellistor", TColumnOrder.LONG);
        }

		/// <summary>
		/// Will not tear down while a connect, read or reload is running. Each loop pass shows a
		/// modal WaitUSBDialog; after the 31st dialog tries is 31, and false is returned with the
		/// module still active.
		/// </summary>
		public override bool Deactivate()
		{
            int tries = 0;
            while ((m_bInTimer) || (m_bIsReloadingProgrammes))
            {
                WaitUSBDialog dlg = new WaitUSBDialog();
                dlg.ShowDialog();
                tries++;
                if (tries > 30)
                    return false;
            }
			// Detaching with new delegate instances works because delegates compare equal by
			// target and method.
			m_modulPanel.Resize -= new EventHandler(OnResize);
			m_timer.Enabled = false;
			m_usbNotifier.Arrived -= new EventHandler(OnTimer);
            m_usbNotifier.Removed -= new EventHandler(OnTimer);
			m_timer.Tick -= new EventHandler(OnTimer);

			// Preferences are saved while both lists still exist, before they are disposed.
			m_config.setValueLong("TDataList.LoadLoggerProgramme350_2010PC", m_dataListPC.Preferences);
			m_config.setValueLong("TDataList.LoadLoggerProgramme350_2010Device", m_dataListDevice.Preferences);

			m_device.Dispose();

            // Controls are detached from the host panel before they are disposed.
            m_modulPanel.Controls.Clear();
            m_groupPC.Dispose();
            m_groupDevice.Dispose();
            m_dataListDevice.Dispose();
            m_buttonTransmit.Dispose();
            m_buttonTransmit.Dispose();
            m_buttonSelectAll.Dispose();
            m_buttonDeselectAll.Dispose();
            m_dataListDevice.Dispose();

			// ReadProgrammesThread checks m_dataListDevice for null before calling Invoke, so a
			// read that ends after deactivation skips the UI update.
			m_groupPC = null;
			m_groupDevice = null;
			m_infoBox = null;
			m_dataListPC = null;
			m_dataListDevice = null;
            m_buttonTransmit = null;
            m_buttonSelectAll = null;
            m_buttonDeselectAll = null;
			m_dataListDevice = null;

			return true;
		}

		/// <summary>
		/// The PC group takes the top half and the device group the rest. For an 800×600 panel: PC
		/// group 784×280, Transmit at top 240, PC list height 240 − 30 − 10 = 200, device group top
		/// 310 and height 280.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
            m_groupPC.Left = 5;
            m_groupPC.Top = 10;
            m_groupPC.Width = m_modulPanel.Width - 16;
            m_groupPC.Height = m_modulPanel.Height / 2 - 20;

            m_buttonTransmit.Left = 10;
            m_buttonTransmit.Top = m_groupPC.Height - 40;

            m_groupDevice.Left = m_groupPC.Left;
            m_groupDevice.Top = m_groupPC.Bottom + 20;
            m_groupDevice.Width = m_modulPanel.Width - 16;
            m_groupDevice.Height = m_modulPanel.Height - m_groupDevice.Top - 10;

            m_dataListPC.Left = 10;
            m_dataListPC.Top = 30;
            m_dataListPC.Width = m_groupPC.Width - 26;
            m_dataListPC.Height = m_buttonTransmit.Top - m_dataListPC.Top - 10;

            m_buttonSelectAll.Left = 10;
            // The bottom margin scales with UIDefaults.ScaleFactor, so the buttons keep their
            // offset on high-DPI screens.
            m_buttonSelectAll.Top = (int)(m_groupDevice.Height - 25f * UIDefaults.ScaleFactor);

            m_buttonDeselectAll.Left = m_buttonSelectAll.Right + 15;
            m_buttonDeselectAll.Top = m_buttonSelectAll.Top;

            m_buttonActivate.Left = m_buttonDeselectAll.Right + 15;
            m_buttonActivate.Top = m_buttonDeselectAll.Top;


            m_buttonActivate.Left = 10;

            m_dataListDevice.Left = 10;
            m_dataListDevice.Top = 30;
            m_dataListDevice.Width = m_groupDevice.Width - 26;
            m_dataListDevice.Height = ((int)(m_groupDevice.Height - m_dataListDevice.Top - 30f * UIDefaults.ScaleFactor));
            // The info box sits exactly over the device list so one can be shown in place of the
            // other.
            m_infoBox.Bounds = m_dataListDevice.Bounds;
        }

		/// <summary>
		/// Either opens the connection and starts a programme read, or, once programmes are read,
		/// only checks that the device still answers. It returns at once while a read or reload is
		/// running.
		/// </summary>
		private void OnTimer(object sender, System.EventArgs e)
		{
            var dtStart = DateTime.Now;
            OnLogMessage(Log.LogType.Verbose, 0, "Entering on timer tick at " + dtStart);
			if (m_bInTimer || m_bIsReloadingProgrammes)
				return;

			if (!m_bLocationsRead)
			{
				try  // wenn in schleife try{} aussen, wird leider gar kein connect versucht, warum auch immer
				{
					// On success this flag stays true after OnTimer returns, because the queued
					// worker still runs; ReadProgrammesThread clears it.
					m_bInTimer = true;
					using (new ObberaWaitCursor(false))
					{
						m_device.Connect();
                        m_device.SynchronizeTime();

                        m_infoBox.Text = Localize.GetText(m_rm, "Infobox.ReadProgrammes.Text");
						// The current UI culture is passed along so texts made on the worker
						// thread use the same language.
						System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ReadProgrammesThread), Localize.Language);
					}
				}
                catch (Exception exception)
				{
					// A failed connect is shown in the info box; errors from Disconnect are
					// swallowed, and the next tick tries again because m_bLocationsRead is still
					// false.
					m_infoBox.Text = exception.Message;
					try
					{
						m_device.Disconnect();
					}
					catch
					{
					}
					m_bInTimer = false;
				}
			}
			else
			{
				m_bInTimer = true;

				try
				{
					// Any exception from IsAlive counts as a lost connection: the list is hidden
					// and m_bLocationsRead reset, so the next tick reconnects and reads again.
					m_device.IsAlive();
				}
				catch
				{
					m_device.Disconnect();
					m_infoBox.Text = Localize.GetText(m_rm, "Infobox.Disconnected.Text");
					m_infoBox.Show();
					m_dataListDevice.Hide();
					m_bLocationsRead = false;
				}

				m_bInTimer = false;
			}

			// After the first tick the polling rate drops from 100 ms to one second.
			m_timer.Interval = 1000;

            OnLogMessage(Log.LogType.Verbose, 0, "leaving on timer tick from " + dtStart);
		}

		/// <summary>
		/// opens the device
		/// </summary>
		private Obbera350_2010 OpenDevice()
		{
			// The configuration can swap in a test device that is built with a default connection
			// value.
			if (m_config.IsObbera350_2010_Fake)
				return new TestFakeObbera350_2010(default(Obbera350Connection), true);
			else
				return new Obbera350_2010(m_config.Connection350_2010, m_config.LogCommunication);
		}

		/// <summary>
		/// Runs on a thread-pool thread. For each T350 box it sets CanID, asks for the slot count
		/// and fetches slots 0 to n − 1, stamping each programme with its box's CanID. Boxes of any
		/// other type are skipped, and the finished table is handed to the UI thread through
		/// Invoke.
		/// </summary>
		private void ReadProgrammesThread(object obj)
		{
            OnLogMessage(Log.LogType.Verbose, 28129, "Entering ReadProgrammesThread");
            // Thread-pool threads do not take on the UI culture by themselves, so the one passed
            // in by the caller is applied here.
            Localize.Language = (CultureInfo)obj;

			try
			{
				// get logger programmes
				Messboxes messBoxes = m_device.Messboxes;

                DataTable table = m_dataDevice.Tables["Read"];
				// Rows are cleared first; if reading fails partway, the partial rows stay but the
				// list is hidden by ReadProgrammesReadyMethod.
				table.Rows.Clear();
                m_iNumberOfConnectedBoxes = 0;

                foreach (var messbox in messBoxes.Values)
                {
                    if (messbox.DeviceType == Messbox.Type.T350)
                    {
                        m_iNumberOfConnectedBoxes++;
                        m_device.CanID = messbox.CanID;
                        int iNumberOfProgrammes = m_device.GetNumberOfLoggerPgms();

                        for (int id = 0; id < iNumberOfProgrammes; id++)
                        {
                            LoggerProgramme2010 prog = (LoggerProgramme2010)m_device.GetLoggerPgm(id);
                            prog.CanID = messbox.CanID;
                            AddProgramme(table, prog);
                        }
                    }
                }
			}
			catch (Exception exception)
			{
                OnLogMessage(Log.LogType.Verbose, 28130, "Caught exception:" + Format.Exception(exception));
				// On failure m_bLocationsRead stays false, so the timer retries the connect and
				// read on a later tick.
				m_bInTimer = false;
				m_device.Disconnect();

                OnLogMessage(Log.LogType.Verbose, 28131, "Invoking m_dataListDevice and leaving ReadProgrammesThread");
                if (m_dataListDevice != null)
                    m_dataListDevice.Invoke(m_ReadProgrammes, exception.Message);
				return;
			}

            OnLogMessage(Log.LogType.Verbose, 28132, "Invoking m_dataListDevice with empty string");
            if (m_dataListDevice != null)
                m_dataListDevice.Invoke(m_ReadProgrammes, string.Empty);

			// The flags are set only after Invoke returns, so the timer does not resume until the
			// list has been shown.
			m_bLocationsRead = true;
			m_bInTimer = false;

            OnLogMessage(Log.LogType.Verbose, 28129, "leaving ReadProgrammesThread");
		}

		/// <summary>
		/// Runs on the UI thread. Setting the DataSet again refreshes the list from the table the
		/// worker filled; an empty text shows the list and enables its buttons, otherwise the text
		/// is shown instead.
		/// </summary>
		private void ReadProgrammesReadyMethod(string strInfoText)
		{
            OnLogMessage(Log.LogType.Verbose, 28134, "Entering ReadProgrammesReadyMethod");
            m_dataListDevice.DataSet = m_dataDevice;
			m_bIsReloadingProgrammes = false;

			if (strInfoText.Length > 0)
			{
				m_infoBox.Text = strInfoText;
				m_infoBox.Show();
				m_dataListDevice.Hide();

				m_buttonSelectAll.Enabled = false;
				m_buttonDeselectAll.Enabled = false;
				m_buttonActivate.Enabled = false;
			}
			else
			{
				m_infoBox.Hide();
				m_dataListDevice.Show();

				m_buttonSelectAll.Enabled = true;
				m_buttonDeselectAll.Enabled = true;
				m_buttonActivate.Enabled = true;
			}
            OnLogMessage(Log.LogType.Verbose, 28134, "Leaving ReadProgrammesReadyMethod");
		}

		/// <summary>
		/// If 1 row is selected in both DataLists, the Transmit-button is set
		/// enabled.
		/// </summary>
		private void SelectedIndexChanged(object sender, EventArgs e)
		{
            // Transmit is allowed only when the selected device row has an empty "Active" cell; an
            // unset cell is DBNull, whose ToString() gives "", while an active slot holds "*".
            string strActiveOnDevice = "";

			if((m_dataListDevice.SelectedIndices.Count == 1) && (m_dataListPC.SelectedIndices.Count == 1))
			{
                int iSelectedIndex = m_dataListDevice.SelectedIndices[0];
                strActiveOnDevice = m_dataDevice.Tables["Read"].Rows[iSelectedIndex]["Active"].ToString();

                m_buttonTransmit.Enabled = (strActiveOnDevice.Length == 0);
			}
            else
            {
                m_buttonTransmit.Enabled = false;
            }
		}

		/// <summary>
		/// updates only one programme
		/// </summary>
		private void OnTransmit(object sender, EventArgs e)
		{
			// Writes the selected PC programme into the selected device slot. It first applies the
			// device's edit locks and, for a past start time, asks for new times.
			if ((m_dataListDevice.SelectedIndices.Count == 0) || (m_dataListPC.SelectedIndices.Count == 0))
				return;

            // The box is chosen from the selected row before its type and status are queried.
            m_device.CanID = int.Parse(m_dataDevice.Tables["Read"].Rows[m_dataListDevice.SelectedIndices[0]]["CanID"].ToString());
            // For a T350 box whose status is not StatusBox.SC, the user must confirm question
            // 28004, or the transmit is aborted.
            if ((m_device.DeviceType == Messbox.Type.T350) && (m_device.StatusBox != StatusBox.SC) && 
                (!Obbera.UI.Errors.Error.showQuestion(m_rm, 28004)))
				return;

			// get selected programmes
			int iNrProgDevice = m_dataListDevice.SelectedIndices[0];

            var rowDevice = m_dataDevice.Tables["Read"].Rows[iNrProgDevice];

			// Get LoggerProgramme from PC-database:
			string strProgName = m_dataListPC.SelectedItems[0].Text;
            string strProg = "";
            int iFoundId = -1;
            // find programme in database
            for (int i = 10000; i < im_MaxProgId; i++)
            {
                string strTemp = m_config.getValueMachine("UserMeasType." + i.ToString(), "");
                if (strTemp == strProgName)
                {
                    iFoundId = i;
                    break;
                }
            }
            if (iFoundId == -1)
            {
                // A name with no matching id is reported through the device's error path, and
                // nothing is written.
                m_device.ThrowError(DeviceError.DataBaseCommunication, "Couldn't find programme in database." );
                return ;
            }
            // The stored programme text is parsed, and the name is taken from the list because the
            // name is stored under a separate key.
            strProg = m_config.getValueLongMachine("UserMeasPgm.350_2010." + iFoundId.ToString(), "");
            var lpTest = new LoggerProgramme2010(strProg);
			lpTest.strName = strProgName;

			// Get LoggerProgramme from device:
			// The order of the programmes in DataList is guaranteed to be in the right order!!
            int iProgId = int.Parse(m_dataDevice.Tables["Read"].Rows[iNrProgDevice]["ProgNumber"].ToString()) - 1;
            int iCanID = int.Parse(m_dataDevice.Tables["Read"].Rows[iNrProgDevice]["CanID"].ToString());
			LoggerProgramme2010 lpDevice;
			try
			{
                m_device.CanID = iCanID;
				// The slot is read fresh from the device so its edit flags are current.
				lpDevice = (LoggerProgramme2010) m_device.GetLoggerPgm(iProgId);
			}
			catch (DeviceException)
			{
                Obbera.UI.Errors.Error.showError(m_rm, 28136);
				return;
			}

            // only update programmes if we have more than one possibility for the dilution factor...
            if ( (m_device.Dilution.AvailableFactors.Length > 1) || (lpTest.startCondition == StartCondition.Manual) )
            {
                // check if a value which hasn't to be transmitted is different
                if (lpDevice.EditAllowed)
                {
                    // CheckEditFlags resets lpTest to the device's values wherever a field is
                    // locked, and lists each such difference; the dialog shows them, and Cancel
                    // aborts.
                    IList<LockedValue> lst = CheckEditFlags(lpDevice, lpTest);

                    if (lst.Count > 0)
                    {
                        LockedValuesDialog dialog = new LockedValuesDialog(m_rm, lst);
                        dialog.ShowDialog();

                        // cancel was clicked
                        if (dialog.DialogResult == DialogResult.Cancel)
                        {
                            return;
                        }
                    }

                    // A DateTime start already in the past needs new times; the dialog gets the
                    // run length, so a start at 08:00 with a stop at 10:00 passes two hours.
                    if ((lpTest.startCondition == StartCondition.DateTime) && (lpTest.startTime < DateTime.Now))
                    {
                        StartTimeDialog dialog = new StartTimeDialog(lpTest.stopTime - lpTest.startTime);

                        if (dialog.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }
                        lpTest.startTime = dialog.StartTime;
                        lpTest.stopTime = dialog.StopTime;
                    }

                    try
                    {
                        // After a successful write the row is refilled from lpTest, the list is
                        // rebound and the same index is selected again; this works because the
                        // device list is not sortable.
                        m_device.SetLoggerPgm(iProgId, lpTest);
                        FillDataRow(lpTest, rowDevice);
                        m_dataListDevice.DataSet = m_dataDevice;
                        m_dataListDevice.Items[iNrProgDevice].Selected = true;
                    }
                    catch (DeviceException)
                    {
                        Obbera.UI.Errors.Error.showError(m_rm, 28136);
                    }
                }
                else
                {
                    // Error 28033 is shown when the device slot reports EditAllowed as false.
                    Obbera.UI.Errors.Error.showError(m_rm, 28033);
                }   
            }
            else
            {
                // we don't have more than one dilution factor and some of the settings disable multiple location
                Obbera.UI.Errors.Error.showError(m_rm, 28126);
            }
		}

		/// <summary>
		/// Sets Checked on every device list item; OnDeselectAll clears it the same way.
		/// </summary>
		private void OnSelectAll(object sender, EventArgs e)
		{
			int iNumberOfItems = m_dataListDevice.Items.Count;
			for (int i = 0; i < iNumberOfItems; i++)
			{
				m_dataListDevice.Items[i].Checked = true;
			}
		}

		private void OnDeselectAll(object sender, System.EventArgs e)
		{
			int iNumberOfItems = m_dataListDevice.Items.Count;
			for (int i = 0; i < iNumberOfItems; i++)
			{
				m_dataListDevice.Items[i].Checked = false;
			}
		}

		/// <summary>
		/// Toggles each selected device slot: an active slot is deactivated; otherwise it is
		/// activated with a partner box, on all boxes, or on its own box alone. A device error is
		/// shown per item and the loop goes on; afterwards the list is cleared and a fresh read is
		/// queued.
		/// </summary>
		private void OnActivate(object sender, System.EventArgs e)
		{
            OnLogMessage(Log.LogType.Verbose, 28127, "Button Activate clicked.");
            Cursor.Current = Cursors.WaitCursor;
            for (int r = 0; r < m_dataListDevice.SelectedItems.Count; r++)
            {
                // Subitems are read by position, CanID at 1 and ProgNumber at 0, matching the
                // column order set in Activate.
                string strCanID = m_dataListDevice.SelectedItems[r].SubItems[1].Text;

                int iProgId = Convert.ToInt32(m_dataListDevice.SelectedItems[r].SubItems[0].Text);
                int iSlot = (iProgId - 1);
                string strActiveOnDevice = m_dataDevice.Tables["Read"].Rows[m_dataListDevice.SelectedItems[r].Index]["Active"].ToString();
                // FillDataRow writes "*" for an active slot and nothing otherwise.
                bool bActive = (strActiveOnDevice == "*");

                try
                {
                    int iCanID = Convert.ToInt32(strCanID);
                    m_device.CanID = iCanID;
                    LoggerProgramme2010 prog = (LoggerProgramme2010)m_device.GetLoggerPgm(iSlot);

                    if (bActive)
                    {
                        DeactivateProgramme(iSlot, prog);
                    }
                    else // activate
                    {
                        // The BeforeAfterCatId subtype needs a partner box, a ForAllBoxes
                        // programme goes to every box, and any other programme only becomes the
                        // active slot of the selected box.
                        if ( prog.SubMeasType.sbyId == Obbera350_2010.BeforeAfterCatId )
                        {
                            if ( ActivateBeforeAfterCat(iCanID, iSlot))
                                ShowWhereToStartProgram(prog);
                        }
                        else
                        {
                            if ( prog.bForAllBoxes )
                            {
                                if ( ActivateOnAllBoxes(iCanID, iSlot))
                                    ShowWhereToStartProgram(prog);
                            }
                            else
                            {
                                // set activate space
                                m_device.ActivePrograme = iSlot;
                                ShowWhereToStartProgram(prog);
                            }
                        }
                    }
                }
                catch (DeviceException ex)
                {
                    Cursor.Current = Cursors.Default;
                    // OperationNotPossible gets its own message 28142; any other device error
                    // shows 28128.
                    if (ex.DeviceError == DeviceError.OperationNotPossible)
                    {
                        Obbera.UI.Errors.Error.showError(m_rm, 28142);
                    }
                    else
                    {
                        Obbera.UI.Errors.Error.showError(m_rm, 28128);
                    }
                }
            }
            // Clearing the items and setting the reload flag keeps the timer and Deactivate
            // waiting until ReadProgrammesReadyMethod has shown the new state.
            m_dataListDevice.Items.Clear();
            m_bIsReloadingProgrammes = true;
            OnLogMessage(Log.LogType.Verbose, 28128, "Done with activating measprog, starting reload.");
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ReadProgrammesThread), Localize.Language);
        }

        /// <summary>
        /// For a ForAllBoxes programme, every T350 box whose active slot equals this slot is set
        /// inactive, and boxes running another slot are left alone; otherwise only the currently
        /// selected box is set inactive.
        /// </summary>
        void DeactivateProgramme(int iProgSlot, LoggerProgramme2010 prog)
        {
            if (prog.bForAllBoxes)
            {
                foreach (var messbox in m_device.Messboxes.Values)
                {
                    if (messbox.DeviceType == Messbox.Type.T350)
                    {
                        m_device.CanID = messbox.CanID;
                        if (m_device.ActivePrograme == iProgSlot)
                        {
                            m_device.ActivePrograme = Constants350.INACTIVE_MEASPROG_ID;
                        }
                    }
                }
            }
            else
            {
                m_device.ActivePrograme = Constants350.INACTIVE_MEASPROG_ID;
            }
        }

        /// <summary>
        /// Restores the normal cursor; for a manual start, message 28140 is shown with the
        /// configuration module's name inserted.
        /// </summary>
        void ShowWhereToStartProgram(LoggerProgramme2010 prog)
        {
            Cursor.Current = Cursors.Default;
            
            if (prog.startCondition == StartCondition.Manual)
            {
                Obbera.UI.Errors.Error.showInfoText(m_rm, 28140,
                    Localize.GetText(m_rm, "NameConfigure350"));
            }
        }

        /// <summary>
        /// Needs at least two connected boxes, or error 28129 is shown. The user picks a partner
        /// and confirms with the other box's CanID. Returns true only when the device activation
        /// call finished without an exception.
        /// </summary>
        bool ActivateBeforeAfterCat(int iCanID, int iProgSlot)
        {
            bool bRet = false;
            // abort after, you need two loggers
            if (m_iNumberOfConnectedBoxes > 1)
            {
                Cursor.Current = Cursors.Default;
                // select before and after partner
                var partnerBoxDlg = new SelectPartnerboxDialog(m_rm, m_device, (byte)m_device.CanID);
                partnerBoxDlg.ShowDialog();
                if (partnerBoxDlg.DialogResult == DialogResult.OK)
                {
                    if (Obbera.UI.Errors.Error.showQuestionText(m_rm, 28143, partnerBoxDlg.CanIdOther.ToString()))
                    {
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            // The box is selected again before the call so the activation targets
                            // iCanID.
                            m_device.CanID = iCanID;
                            // If this box was chosen as the "before" box, it is activated with
                            // PartnerAfter and the after box's id; otherwise with PartnerBefore
                            // and the before box's id.
                            if (partnerBoxDlg.CanIdBefore == iCanID)
                                m_device.ActivateBeforeAfterCat(iProgSlot, BeforeAfterCat.PartnerAfter,
                                    partnerBoxDlg.CanIdAfter);
                            else
                                m_device.ActivateBeforeAfterCat(iProgSlot, BeforeAfterCat.PartnerBefore,
                                    partnerBoxDlg.CanIdBefore);
                            bRet = true;
                        }
                        catch
                        {
                            Obbera.UI.Errors.Error.showError(m_rm, 28128);
                        }
                    }
                }
            }
            else
            {
                Obbera.UI.Errors.Error.showError(m_rm, 28129);
            }
            return bRet;
        }

        /// <summary>
        /// After confirmation 28139, the slot's programme is read from the current box and
        /// activated there. It is then copied to the same slot of every other T350 box and
        /// activated, but only on boxes offering more than one dilution factor; for any other box,
        /// error 28138 names its CanID. Returns true after confirmation even if some boxes were
        /// skipped, and device exceptions reach OnActivate's handler.
        /// </summary>
        bool ActivateOnAllBoxes(int iCanID, int iProgSlot)
        {
            bool bRet = false;
            if (Obbera.UI.Errors.Error.showQuestion(m_rm, 28139))
            {
                var lp = m_device.GetLoggerPgm(iProgSlot);
                m_device.ActivePrograme = iProgSlot;

                foreach (var messbox in m_device.Messboxes.Values)
                {
                    if ((messbox.DeviceType == Messbox.Type.T350) && (messbox.CanID != iCanID))
                    {
                        m_device.CanID = messbox.CanID;

                        if (m_device.Dilution.AvailableFactors.Length > 1)
                        {
                            m_device.SetLoggerPgm(iProgSlot, lp);
                            m_device.ActivePrograme = iProgSlot;
                        }
                        else
                        {
                            // The wait cursor is dropped while the message box is shown and
                            // restored afterwards, because the loop goes on.
                            Cursor.Current = Cursors.Default;
                            Obbera.UI.Errors.Error.showErrorText(m_rm, 28138,
                                messbox.CanID.ToString());
                            Cursor.Current = Cursors.WaitCursor;
                        }
                    }
                }
                bRet = true;
            }
            return bRet;
        }


        /// <summary>
        /// Compares both values by their ToString() text. On a difference it adds an entry with the
        /// localized field name and both texts, so iCycle 60 on the device against 30 on the PC
        /// adds "60" and "30", and the method returns true.
        /// </summary>
        bool DifferentValues(string strID, object oOnDevice, object oOnPC, IList<LockedValue> values)
        {
            bool ret = false;
            if (oOnDevice.ToString() != oOnPC.ToString())
            {
                LockedValue val = default(LockedValue);
                val.Name = Localize.GetText(m_rm, strID);
                val.PC = oOnPC.ToString();
                val.Device = oOnDevice.ToString();

                values.Add(val);
                ret = true;
            }
            return ret;
        }

        // compares two programmes and returns all values which are different but can't be transmitted because of the edit flags in progDevice
        // progPC is modified so that only "transmittable" values are different
        private IList<LockedValue> CheckEditFlags(LoggerProgramme2010 progDevice, LoggerProgramme2010 progPC)
        {
            IList<LockedValue> lock_values = new List<LockedValue>(0);
            if (!progDevice.EditSubtypeAllowed)
            {
                if (DifferentValues("Column.ProgSubType.Text", progDevice.SubMeasType, progPC.SubMeasType, lock_values))
                {
                    progPC.SubMeasType = progDevice.SubMeasType;
                }
            }
            
            if (!progDevice.EditNameAllowed)
            {
                if (DifferentValues("Column.ProgName.Text", progDevice.strName, progPC.strName, lock_values))
                {
                    progPC.strName = progDevice.strName;
                }
            }
            
            if (!progDevice.EditStartConditionAllowed)
            {
                // Conditions are compared by their localized text, so two conditions that share a
                // text (Cycles and CyclesRecord both map to the cycle-count text) count as equal.
                if ( DifferentValues("Column.StartCondition.Text", LocalizeStartCondition( progDevice.startCondition ), LocalizeStartCondition( progPC.startCondition ), lock_values ) )
                {
                    progPC.startCondition = progDevice.startCondition;
                }
            }
            
            if ((progPC.startCondition == StartCondition.Trigger) && (!progDevice.EditStartParameterAllowed))
            {
                string strTriggerDevice = LocalizeTrigger(progDevice.byTriggerStartMode);
                string strTriggerPC = LocalizeTrigger(progPC.byTriggerStartMode);
                if (DifferentValues("Field.Trigger.Text", strTriggerDevice, strTriggerPC, lock_values))
                {
                    progPC.byTriggerStartMode = progDevice.byTriggerStartMode;
                }
            }
            
            if (!progDevice.EditStopConditionAllowed)
            {
                if (DifferentValues("Column.StopCondition.Text", LocalizeStopCondition( progDevice.stopCondition ), LocalizeStopCondition( progPC.stopCondition ), lock_values))
                {
                    progPC.stopCondition = progDevice.stopCondition;
                }
            }

            // Only CyclesRecord and Trigger stop conditions have a parameter check here; other
            // stop conditions add nothing.
            switch (progPC.stopCondition)
            {
                case StopCondition.CyclesRecord:
                    if (!progDevice.EditCycleNumAllowed)
                    {
                        if (DifferentValues("Field.NumCycles.Text", progDevice.byCycles, progPC.byCycles, lock_values))
                        {
                            progPC.byCycles = progDevice.byCycles;
                        }

                    }
                    break;
                case StopCondition.Trigger:
                    if (!progDevice.EditStopParameterAllowed)
                    {
                        string strTriggerDevice = LocalizeTrigger(progDevice.byTriggerStopMode);
                        string strTriggerPC = LocalizeTrigger(progPC.byTriggerStopMode);
                        if (DifferentValues("Field.Trigger.Text", strTriggerDevice, strTriggerPC, lock_values))
                        {
                            progPC.byTriggerStopMode = progDevice.byTriggerStopMode;
                        }
                    }
                    break;
            }
            
            if (!progDevice.EditCycleLenAllowed)
            {
                if (DifferentValues("Column.MeasCycle.Text", progDevice.iCycle, progPC.iCycle, lock_values))
                {
                    progPC.iCycle = progDevice.iCycle;
                }

            }
            
            if (!progDevice.EditGasTimeAllowed)
            {
                if (DifferentValues("Column.Gastime.Text", progDevice.iGastime, progPC.iGastime, lock_values))
                {
                    progPC.iGastime = progDevice.iGastime;
                }

            }
            
            if (!progDevice.EditFreshAirAllowed)
            {
                if (DifferentValues("Column.FreshAir.Text", progDevice.iFreshAir, progPC.iFreshAir, lock_values))
                {
                    progPC.iFreshAir = progDevice.iFreshAir;
                }

            }
            
            if (!progDevice.EditRampUpPhaseAllowed)
            {
                if (DifferentValues("Column.RampUpPhase.Text", progDevice.dwRampUpPhase, progPC.dwRampUpPhase, lock_values))
                {
                    progPC.dwRampUpPhase = progDevice.dwRampUpPhase;
                }

            }
            
            if (!progDevice.EditRampUpDataRateAllowed)
            {
                if (DifferentValues("Column.RampUpDataRate.Text", progDevice.dwRampUpDataRate, progPC.dwRampUpDataRate, lock_values))
                {
                    progPC.dwRampUpDataRate = progDevice.dwRampUpDataRate;
                }

            }
            
            if (!progDevice.EditRiseDataRateAllowed)
            {
                if (DifferentValues("Column.RinseDataRate.Text", progDevice.dwRiseDataRate, progPC.dwRiseDataRate, lock_values))
                {
                    progPC.dwRiseDataRate = progDevice.dwRiseDataRate;
                }

            }
            
            if (!progDevice.EditMeanValueAllowed)
            {
                // Booleans are compared by their localized Yes/No text.
                if (DifferentValues("Column.MeanValue.Text", LocalizeBool(progDevice.MeanValue), LocalizeBool(progPC.MeanValue), lock_values))
                {
                    progPC.MeanValue = progDevice.MeanValue;
                }

            }
            
            if (!progDevice.EditPellistorAllowed)
            {
                if (DifferentValues("Column.Pellistor.Text", LocalizeBool(progDevice.Pellistor), LocalizeBool(progPC.Pellistor), lock_values))
                {
                    progPC.Pellistor = progDevice.Pellistor;
                }

            }
            return lock_values;
        }

        

        /// <summary>
        /// Fills existing measprograms in database into dataTable.
        /// </summary>
        private void FillDataPC(System.Data.DataTable dataTablePC)
        {
            // Scans ids 10000 to im_MaxProgId − 1; ids with an empty name are skipped, so gaps in
            // the numbering are allowed.
            string strUserMeasType;

            for (int i = 10000; i < im_MaxProgId; i++)
            {
                strUserMeasType = m_config.getValueMachine("UserMeasType." + i.ToString(), "");
                if (strUserMeasType.Length > 0)
                {
                    string strMeasPrgPc = m_config.getValueLongMachine(
                        "UserMeasPgm.350_2010." + i.ToString(), "");

                    LoggerProgramme2010 prog = new LoggerProgramme2010(strMeasPrgPc);
                    prog.strName = strUserMeasType;
                    AddProgramme(dataTablePC, prog);
                }
            }

            // Column widths are fitted to the content once all rows are in.
            m_dataListPC.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        
        private void AddProgramme(DataTable dataTable, LoggerProgramme2010 prog)
        {
            DataRow row = dataTable.NewRow();
            FillDataRow(prog, row);
            dataTable.Rows.Add(row);
        }

        void FillDataRow(LoggerProgramme2010 prog, DataRow dataRow)
        {
            // Only device programmes carry a non-zero CanID, so only they get the device columns;
            // ProgNumber is the slot plus one.
            if (prog.CanID != 0)
            {
                dataRow["ProgNumber"] = prog.iIndexOnDevice + 1;
                dataRow["CanID"] = prog.CanID;
                if (prog.bIsActive)
                {
                    // Nothing is written for an inactive slot, so the cell keeps its previous
                    // value; for a new row that is DBNull, which SelectedIndexChanged reads as
                    // empty.
                    dataRow["Active"] = "*";
                }
                dataRow["ForAllBoxes"] = LocalizeBool(prog.bForAllBoxes);
            }
            // Name
            dataRow["ProgName"] = prog.strName;
            dataRow["ProgSubType"] = prog.SubMeasType.ToString();
            dataRow["Gastime"] = prog.iGastime;
            dataRow["FreshAir"] = prog.iFreshAir;
            dataRow["MeasCycle"] = prog.iCycle;

            dataRow["StartCondition"] = LocalizeStartCondition( prog.startCondition );
            // Any start condition not named here leaves StartSetting unchanged.
            switch (prog.startCondition)
            {
                case StartCondition.Manual:
                    dataRow["StartSetting"] = string.Empty;
                    break;
                case StartCondition.DateTime:
                    dataRow["StartSetting"] = prog.startTime.ToString(Localize.Format);
                    break;
                case StartCondition.Trigger:
                    dataRow["StartSetting"] = LocalizeTrigger(prog.byTriggerStartMode);
                    break;
                default:
                    break;
            }

            dataRow["StopCondition"] = LocalizeStopCondition( prog.stopCondition );
            switch (prog.stopCondition)
            {
                // Both cycle stop conditions show the cycle count as their setting.
                case StopCondition.Cycles:
                case StopCondition.CyclesRecord:
                    dataRow["StopSetting"] = prog.byCycles;
                    break;
                case StopCondition.Manual:
                    dataRow["StopSetting"] = "";
                    break;
                case StopCondition.DateTime:
                    dataRow["StopSetting"] = prog.stopTime.ToString(Localize.Format);
                    break;
                case StopCondition.Trigger:
                    string strTrigger = LocalizeTrigger( prog.byTriggerStopMode );
                    dataRow["StopSetting"] = strTrigger;
                    break;
                default:
                    break;
            }
            dataRow["RampUpPhase"] = prog.dwRampUpPhase;
            dataRow["RampUpDataRate"] = prog.dwRampUpDataRate;
            dataRow["RinseDataRate"] = prog.dwRiseDataRate;

            dataRow["MeanValue"] = LocalizeBool(prog.MeanValue);
            dataRow["Pellistor"] =  LocalizeBool(prog.Pellistor);
        }

        private string LocalizeTrigger(byte byTriggerMode)
            {
            // Demand rejects any mode other than 1 or 2 before text is looked up; 1 maps to
            // falling and 2 to rising.
            Demand.That(byTriggerMode, "byTriggerMode").IsOneOf(1, 2);
            
            string strTrigger = "";
            if (byTriggerMode == 0x01)
            {
                strTrigger = Localize.GetText(m_rm, "Field.TriggerFalling.Text");
            }
            else if (byTriggerMode == 0x02)
            {
                strTrigger = Localize.GetText(m_rm, "Field.TriggerRising.Text");
            }
            return strTrigger;
        }

        /// <summary>
        /// A start condition not listed gives an empty string.
        /// </summary>
        string LocalizeStartCondition(StartCondition start)
        {
            switch  (start)
            {
                case StartCondition.Manual:
                    return Localize.GetText(m_rm, "Field.StartManual.Text");
                case StartCondition.DateTime:
                    return Localize.GetText(m_rm, "Field.StartTime.Text");
                case StartCondition.Trigger:
                    return Localize.GetText(m_rm, "Field.Trigger.Text");
                default:
                        return string.Empty;
            }
        }



        /// <summary>
        /// A stop condition not listed gives an empty string; both cycle conditions share one text.
        /// </summary>
        string LocalizeStopCondition(StopCondition stop)
        {
            switch (stop)
            {
                case StopCondition.Cycles:
                case StopCondition.CyclesRecord:
                    return Localize.GetText(m_rm, "Field.NumCycles.Text");
                case StopCondition.Manual:
                    return Localize.GetText(m_rm, "Field.StopManual.Text");
                case StopCondition.DateTime:
                    return Localize.GetText(m_rm, "Field.StopTime.Text");
                case StopCondition.Trigger:
                    return Localize.GetText(m_rm, "Field.Trigger.Text");
                default:
                        return string.Empty;
            }
        }

        /// <summary>
        /// Gives the localized Yes or No text used in the table cells and in the locked-value
        /// comparisons.
        /// </summary>
        string LocalizeBool(bool b)
        {
            if (b)
                return Localize.GetText(m_rm, "Field.Yes.Text");
            else
                return Localize.GetText(m_rm, "Field.No.Text");
        }

        #endregion Methods
    }
}
