/*
 * Runs a host-application module that exchanges customers, heating systems, measurements and tasks
 * with a Windows CE handheld over RAPI. Activate builds the tab UI and starts a one-second timer.
 * The timer tracks whether a device is attached, whether the mobile application is installed on it
 * and whether the device is syncing by itself, and enables the sync button to match. A sync,
 * started by the button or automatically on a first connection, pulls an XML document from the
 * device and merges its records into the local database. The merge uses the configured conflict
 * strategy and the ID maps built along the way. It then builds a DataSet of everything changed
 * since the device's last sync time, rewrites its dates as tick counts and sends it back;
 * measurements are flattened from stored per-measurement XML files for sending, and incoming
 * channel values are rebuilt into such an XML protocol before insertion.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using DalmeRex;
using Obbera.UI.Controls;
using SydaTia;
using Obbera.Mobile;
using Obbera.UI.Errors;
using Log = SydaTia.Log;

namespace Obbera.Modul.PDA
{
	using ProgressEventArgs = Obbera.Mobile.ProgressEventArgs;
	using ProgressEventHandler = Obbera.Mobile.ProgressEventHandler;
	using Customer = DalmeRex.Customer;
	using HeatingSystem = DalmeRex.HeatingSystem;
	using Measurement = DalmeRex.Measurement;
	/// <summary>
	/// Module entry point driven by the host through ShowModul, Activate and Deactivate; everything
	/// else runs from Windows Forms events or from OnSync on the UI thread.
	/// </summary>
	public class PocketPC : Interface
	{
		/// <summary>
		/// Holds one channel while ReadMeasurementXml parses a ChannelInfo element; sPrecision
		/// starts as "-", so a channel without a Precision element keeps that placeholder.
		/// </summary>
		private struct MeasurementData
		{
			public string	sName;
			public string	sUnit;
			public string	sPrecision;
		}

		//=== Member ==========================================================================
		private ResourceManager				m_rm;
		/// <summary>
		/// Host panel passed to Activate; all controls are placed on it, and Deactivate clears it.
		/// </summary>
		private Panel						m_modulPanel;
		private Database					m_database;
		/// <summary>
		/// Kept from ShowModul and passed to Customer.Insert when a customer from the device is
		/// added.
		/// </summary>
		private ProgramType					m_programType;

		private UltraTabControl				m_tabControl;
		private TInfoBox					m_infoSync;
		private TInfoBox					m_infoConfig;
		private TInfoBox					m_infoDemo;
		private TButtonX					m_buttonSync;
		private TButtonX					m_buttonLicense;
		private TRadioButton				m_radioPDA;
		private TRadioButton				m_radioPC;
		private TRadioButton				m_radioTime;

		/// <summary>
		/// Created anew on each connection in OnTimerConnection and set to null on disconnect;
		/// OnSync does nothing while it is null.
		/// </summary>
		private ISynchronizer				m_synchronizer;
		/// <summary>
		/// Null when rapi.dll is missing or the RAPI setup in Activate failed; OnTimerConnection
		/// and OnSync then return at once.
		/// </summary>
		private RAPI						m_rapi;
		private Timer						m_timerConnect;
		/// <summary>
		/// Last device presence seen by the timer; a change of this value drives the
		/// connect/disconnect branch.
		/// </summary>
		private bool						m_bConnected;
		/// <summary>
		/// Device's last sync time read from the options node of the received XML; local records
		/// changed after it count as conflicts, and PrepareData sends only rows whose LastChange is
		/// later.
		/// </summary>
		private DateTime					m_dateLastSync;
		/// <summary>
		/// Maps customer IDs from the device to the IDs chosen when those customers were inserted
		/// here during the current sync, so HandleNewHeatingSystems can point new systems at the
		/// right customer.
		/// </summary>
		private FieldList					m_fieldsCustomerID;
		/// <summary>
		/// Same kind of mapping for system IDs, read by HandleNewMeasurements and HandleNewTasks.
		/// </summary>
		private FieldList					m_fieldsSystemID;
		/// <summary>
		/// Install time of the mobile application read from the device registry, or
		/// DateTime.MaxValue when unknown; used for the remaining demo days.
		/// </summary>
		private DateTime					m_dateInstall;
		/// <summary>
		/// Set when the device database file is missing; the next real timer tick then starts a
		/// sync without a button click.
		/// </summary>
		private bool						m_bFirstSync = false;
		/// <summary>
		/// True during OnSync and also while no device is connected, so the sync button stays
		/// disabled in both cases.
		/// </summary>
		private bool						m_bSyncActive = false;
		/// <summary>
		/// True while the device is treated as busy with its own sync (see
		/// IsPocketPCSynchronizing).
		/// </summary>
		private bool						m_bPocketPCSync = false;
		/// <summary>
		/// End of the last sync run from here; for 15 seconds after it the device lock file is not
		/// checked.
		/// </summary>
		private DateTime					m_dateLastSyncEnd;
        /// <summary>
        /// Time of the last user action; the timer switches to the customer module after five idle
        /// minutes.
        /// </summary>
        private DateTime                    m_dateLastAction;
        /// <summary>
        /// Guards OnTimerConnection against running again while a tick is still being handled, for
        /// example while OnSync shows a dialog that pumps messages.
        /// </summary>
        private bool                        m_bInTimer = false;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public PocketPC()
		{ 
			// The resources hold the localized texts and the module bitmaps.
			m_rm = new ResourceManager("Obbera.Modul.PDA.ModulPDA", GetType().Assembly);
            m_dateLastAction = DateTime.Now;
        }

		
        /// <summary>
        /// Prüft ob ein Modul angezeigt werden kann
        /// </summary>
        /// <param name="programType">Programty der Anwendung</param>
        /// <param name="userRights">Userrechte des angemeldeten Users (Null wenn es nicht geprüft wird)</param>
        /// <param name="config">Konfiguration der Anwendung</param>
        /// <returns>true wenn das Modul angezeigt werden kann, false wenn nicht</returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Stored for later use when HandleNewCustomers inserts a customer.
            m_programType = programType;
            // The module is offered only when the configuration marks the installation as
            // PDA-enabled; user rights are not checked.
            if (!config.IsPDA)
                return false;
            return true;
        }

        /// <summary>
        /// Gibt die Kateogrie des Moduls zurück
        /// (z.B. Drucken, Datenbank, Anzeige, ...)
        /// </summary>
        /// <returns></returns>

        public override String GetCategory()
		{
			return Localize.GetText(m_rm, "CategoryInfo");
		}

		
		public override String GetName()
		{
			return Localize.GetText(m_rm, "NamePocketPC");
		}

		
		public override int GetIndex()
		{
			return 11000; 
		}

		
		public override Bitmap GetSmallBitmap()
		{
			return (Bitmap) m_rm.GetObject("PocketPC16");
		}

		
		public override Bitmap GetBitmap()
		{
			return (Bitmap) m_rm.GetObject("PocketPC32");
		}

		/// <summary>
		/// Einstiegsroutine(t32.exe)
		/// </summary>
		/// <param name="panel">Das Panel auf das das Modul seine Ausgabe in Windows-Formen vornimmt.</param> 
		/// <param name="database">Zugriff auf die Datenbank</param>
		/// <returns>Result1</returns>
		public override int Activate(Panel panel, Database database)
		{
            // Every session flag below is reset here, so state from an earlier activation does not
            // carry over.
            m_dateLastAction = DateTime.Now;

            m_database = database;

            Config config = new Config(m_database);

            m_bInTimer = false;
            m_bFirstSync = false;
            // MaxValue marks the install time as unknown until GetDeviceName reads it.
            m_dateInstall = DateTime.MaxValue;
	
			m_fieldsCustomerID = new FieldList();
			m_fieldsSystemID = new FieldList();
			m_bConnected = false;
			m_bSyncActive = false;
			m_bPocketPCSync = false;
			// MinValue lets IsPocketPCSynchronizing check the device lock at once, since no sync
			// from here has ended yet.
			m_dateLastSyncEnd = DateTime.MinValue;

			// Without any employee the module shows only an error and returns 430 instead of 0,
			// before any tab is built.
			Task task = new Task(m_database);
			FieldList employees = task.GetEmployees();

			panel.SuspendLayout();

			// Das Modulpanel holen
			m_modulPanel = panel;
			// The header is set and the panel repainted before the employee check, so the header
			// also shows together with that error.
			this.OnModulHeader(Localize.GetText(m_rm, "HeaderPocketPC"));
			m_modulPanel.Refresh();

			if (employees.Count == 0)
			{
				Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25017);
				return 430;
			}

			// Tab-Control erzeugen
			m_tabControl = new UltraTabControl();
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowSizeToFit;

			m_modulPanel.Controls.Add(m_tabControl);
			// The tab control stays hidden until the connection state is known.
			m_tabControl.Hide();

			// Tab Synchorisieren
			Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabSync = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Synchronize.Text", string.Empty);

			m_infoSync = new TInfoBox();
			m_infoSync.Text = Localize.GetText(m_rm, "Info.NoConnection.Text");
			m_infoSync.Left = 10;
			m_infoSync.Top = 10;
			m_infoSync.Height  = 80;
			tabSync.Controls.Add(m_infoSync);

			m_buttonSync = new TButtonX(m_rm, "Sync");
            // Stays disabled until the timer sees a connected, idle device.
            m_buttonSync.Enabled = false;
			m_buttonSync.Left = 10;
			m_buttonSync.Top = 110;
			m_buttonSync.Click += new EventHandler(OnSync);
			tabSync.Controls.Add(m_buttonSync);

			// The demo hint and license button are shown only when a demo installation is
			// connected.
			m_infoDemo = new TInfoBox();
			m_infoDemo.Hide();
			m_infoDemo.Height  = 80;
			m_infoDemo.Left = 10;
			tabSync.Controls.Add(m_infoDemo);

			m_buttonLicense = new TButtonX(m_rm, "License");
			m_buttonLicense.Hide();
			m_buttonLicense.Click += new EventHandler(OnLicense);
			tabSync.Controls.Add(m_buttonLicense);

			// Tab Konfiguration
			Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabConfig = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Config.Text", string.Empty);

			m_infoConfig = new TInfoBox();
			m_infoConfig.Text = Localize.GetText(m_rm, "Info.SyncConflict.Text") + " " + Localize.GetText(m_rm, "Info.SyncConfig.Text");
			m_infoConfig.Left = 10;
			m_infoConfig.Top = 10;
			m_infoConfig.Height  = 80;
			tabConfig.Controls.Add(m_infoConfig);

			m_radioPDA = new TRadioButton();
			m_radioPDA.Left = 10;
			m_radioPDA.Width = 400;
			// Each radio button is placed below the bottom edge of the control above it.
			m_radioPDA.Top = m_infoConfig.Bottom + 15;
			m_radioPDA.Text = Localize.GetText(m_rm, "Radio.SyncPDA.Text");
			
			tabConfig.Controls.Add(m_radioPDA);

			m_radioPC = new TRadioButton();
			m_radioPC.Left = 10;
			m_radioPC.Width = 400;
			m_radioPC.Top = m_radioPDA.Bottom + 4;
			m_radioPC.Text = Localize.GetText(m_rm, "Radio.SyncPC.Text");
			tabConfig.Controls.Add(m_radioPC);

			m_radioTime = new TRadioButton();
			m_radioTime.Left = 10;
			m_radioTime.Width = 400;
			m_radioTime.Top = m_radioPC.Bottom + 4;
			m_radioTime.Text = Localize.GetText(m_rm, "Radio.SyncTime.Text");
			tabConfig.Controls.Add(m_radioTime);

			// The stored strategy is selected before the CheckedChanged handlers are attached, so
			// setting it here does not write the configuration back.
			switch (config.SyncStrategie)
			{
				case DalmeRex.SyncConflict.Master:
					m_radioPC.Checked = true;
					break;
				case DalmeRex.SyncConflict.Slave:
					m_radioPDA.Checked = true;
					break;
				case DalmeRex.SyncConflict.HigherTime:
					m_radioTime.Checked = true;
					break;
			}

			m_radioPDA.CheckedChanged += new EventHandler(OnRadioSyncChanged);
			m_radioPC.CheckedChanged += new EventHandler(OnRadioSyncChanged);
			m_radioTime.CheckedChanged += new EventHandler(OnRadioSyncChanged);

			// Lays out the controls once for the current size; later sizes come from the Resize
			// event.
			this.OnResize(this, null);
			m_modulPanel.Resize += new EventHandler(this.OnResize);

			OSInfo os = new OSInfo();
            try
            {
                // Without rapi.dll in the system folder no connection can be made; the throw leads
                // to the same fallback as a failed RAPI setup.
                if (!File.Exists(Path.Combine(Environment.SystemDirectory, "rapi.dll")))
                    throw new Exception("No RAPI");

				// Verbindung mit der Pocket PC aufbauen und prüfen ob Easyheated Mobile installiert ist
                m_rapi = new RAPI();

				// The return value is ignored; the call matters for its side effect of setting
				// m_bFirstSync when the device database is missing.
				this.IsEasyheatMobileInstalled();
            }
            catch
            {
                // With m_rapi null the timer is never started, so the sync button stays disabled;
                // the module still returns 0.
                m_rapi = null;
				
				// The message is chosen by the major and minor OS version strings from OSInfo.
				if (os.MajorVersion == "5")
					m_infoSync.Text = Localize.GetText(m_rm, "Info.NoActiveSync.Text");
				else if (os.MinorVersion == "0")
					m_infoSync.Text = Localize.GetText(m_rm, "Info.NoMobileDeviceCenter.Text");
				else
					m_infoSync.Text = Localize.GetText(m_rm, "Info.NoMobileWin7.Text");

				m_tabControl.Show();
                return 0;
            }

            // Called with null event args so the connection state is set up at once; the automatic
            // first sync waits for the first real tick.
            this.OnTimerConnection(this, null);
            m_tabControl.Show();

			// Timer zum prüfen der Verbindung zur Pocket PC starten
			m_timerConnect = new Timer();
			// Polls the device every second.
			m_timerConnect.Interval = 1000;
			m_timerConnect.Enabled = true;
			m_timerConnect.Tick += new EventHandler(this.OnTimerConnection);

			panel.ResumeLayout();
			return 0;
		}


		/// <summary>
		/// Ausstiegsroutine
		/// </summary>
		/// <returns>true oder false</returns>
		public override bool Deactivate()
		{
			// Ereignis-Handler wieder löschen
			m_modulPanel.Resize -= new EventHandler(this.OnResize);

			// Controls are disposed and the fields cleared, so a later Activate builds a fresh UI.
			if (m_buttonSync != null)
			{
				m_buttonSync.Dispose();
				m_buttonSync = null;
			}

			if (m_buttonLicense != null)
			{
				m_buttonLicense.Dispose();
				m_buttonLicense = null;
			}

			if (m_tabControl != null)
			{
				m_tabControl.Tabs.Clear();
				m_tabControl.Dispose();
				m_tabControl = null;
			}

			m_modulPanel.Controls.Clear();

			m_infoSync = null;
			m_infoConfig = null;
			m_infoDemo = null;
			m_radioPDA = null;
			m_radioPC = null;
			m_radioTime = null;

			// Stopping the timer prevents further ticks from touching the cleared controls.
			if (m_timerConnect != null)
			{
				m_timerConnect.Enabled = false;
				m_timerConnect = null;
			}

			// RAPI is disposed here, and the next Activate creates a new instance.
			if (m_rapi != null)
			{
				m_rapi.Dispose();
				m_rapi = null;
			}

			if (m_synchronizer != null)
			{
				m_synchronizer = null;
			}
	
			return true;
		}

		
		/// <summary>
		/// Sizes the tab control to the panel and derives the widths and positions of the info
		/// boxes and the license button from the first tab page.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			if (m_tabControl != null)
			{
				m_tabControl.Left = 5;
				m_tabControl.Top = 10;
				m_tabControl.Width  = m_modulPanel.Width - 16;
				m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 10;
			}

			m_infoSync.Width = m_tabControl.Tabs[0].TabPage.Width - 24;
			m_infoConfig.Width = m_tabControl.Tabs[0].TabPage.Width - 24;

			m_buttonLicense.Left = 10;
			// The license button sits 20 pixels above the bottom of the page, and the demo box
			// sits 15 pixels above the button.
			m_buttonLicense.Top  = m_tabControl.Tabs[0].TabPage.Height - m_buttonLicense.Height - 20;

			m_infoDemo.Width = m_tabControl.Tabs[0].TabPage.Width - 24;
			m_infoDemo.Top = m_buttonLicense.Top - m_infoDemo.Height - 15;

			// Resizing counts as user activity and resets the idle timeout.
			m_dateLastAction = DateTime.Now;
		}


		/// <summary>
		/// Prüft diePocket PC-Verbindung
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTimerConnection(object sender, EventArgs e)
		{
			if (m_rapi == null)
				return;

			// Skipping a nested call keeps a sync started from one tick from being started again
			// by ticks raised while its dialogs run.
			if (m_bInTimer)
				return;

			m_bInTimer = true;

			bool bCon = m_rapi.DevicePresent;

			// Only a change of presence rebuilds the synchronizer and the texts; with unchanged
			// presence a connected device goes to the first-sync branch.
			if (bCon != m_bConnected)
			{
				string sName = string.Empty;
				if (m_rapi.DevicePresent)
				{
					// GetDeviceName also reads the install time that the demo calculation below
					// uses.
					sName = this.GetDeviceName();

					// A new connection forgets the last sync time until the next received document
					// supplies it.
					m_dateLastSync = DateTime.MinValue;
					m_infoSync.Text = Localize.GetText(m_rm, "Info.Connected.Text").Replace("#", sName);

					// Each connection gets a new synchronizer working in the temp folder, and its
					// progress is forwarded to the host.
					m_synchronizer = new PocketPCSynchronizer(Path.GetTempPath());
					m_synchronizer.SynchProgress += new ProgressEventHandler(this.OnSyncProgress);

					Config config = new Config(m_database);
					if (config.IsDemoMobile)
					{
						// Days left in a 30-day demo, clamped to 0..30: installed 12 days ago
						// gives 30 - 12 = 18, and an unknown install time (MaxValue) gives a large
						// negative span and so 30.
						TimeSpan sp = DateTime.Today.Date - m_dateInstall.Date;
						int iDays = 30 - sp.Days;
						if (iDays < 0)
							iDays = 0;
						if (iDays > 30)
							iDays = 30;

						m_infoDemo.Text = Localize.GetText(m_rm, "Info.DemoMobile.Text").Replace("#", iDays.ToString());
						m_infoDemo.Show();
						m_buttonLicense.Show();
					}
				}
				else
				{
					m_dateLastSync = DateTime.MinValue;
					m_infoSync.Text = Localize.GetText(m_rm, "Info.NoConnection.Text");
					m_synchronizer = null;
					
					m_buttonLicense.Hide();
					m_infoDemo.Hide();
				}

				m_bConnected      = bCon;
				// While disconnected, m_bSyncActive is true and keeps the button disabled; on
				// connect it becomes false.
				m_bSyncActive     = !m_bConnected;
			}
			else if (m_bConnected)
			{
				// Erstmaliges synchronisieren nach 1 sek.
				if (e != null && m_bFirstSync)
				{
					// Cleared before the sync starts so ticks during it cannot start a second one;
					// a call with null event args from Activate never syncs here.
					m_bFirstSync = false;
					OnSync(this, System.EventArgs.Empty);
				}
				m_bFirstSync = false;
			}
			// Runs on every tick; the button is then enabled only when neither this program nor
			// the device is syncing.
			this.IsPocketPCSynchronizing();

			m_buttonSync.Enabled = !m_bSyncActive && !m_bPocketPCSync;

            // After five minutes without user action, the host is asked to switch to the customer
            // database module.
            if (m_dateLastAction.AddMinutes(5) < DateTime.Now)
                this.OnLinkModul(ModulIndex.DATABASE_CUSTOMERS);

            m_bInTimer = false;
		}

		private void OnLicense(object sender, EventArgs e)
		{
			m_dateLastAction = DateTime.Now;
			// Sends F12 as a keystroke to the focused window and waits until it has been
			// processed; this counts as user activity.
			System.Windows.Forms.SendKeys.SendWait("{F12}");
		}


		/// <summary>
		/// Holt den Namen des Pocket PCs
		/// </summary>
		/// <returns></returns>
		private string GetDeviceName()
		{
			// Falls back to "unknown" when the connection or the registry read fails; a name read
			// before a later failure is still returned.
			string sName = "unknown";
			try
			{
				m_rapi.Connect();

				// The device name is read from the Ident key of the device's local-machine
				// registry.
				CERegistryKey key = CERegistry.LocalMachine.OpenSubKey("Ident");
				if (key == null)
					return sName;

				sName = (string) key.GetValue("Name");
				// Reset before reading, so on a device without the status key the install time
				// stays unknown.
				m_dateInstall = DateTime.MaxValue;

				// Installdatum holen
				try
				{
					key = CERegistry.LocalMachine.OpenSubKey("Software\\easyheat.mobile\\Status");
					if (key != null)
					{
						// The status value holds the install time as a tick-count string; a
						// missing or non-numeric value is ignored by the inner catch.
						string sDate = (string) key.GetValue("Actual");
						long iDate = Convert.ToInt64(sDate);
						m_dateInstall = new DateTime(iDate);
					}
				}
				catch
				{
					// Nichts--> dann ist sDate leer
				}

				m_rapi.Disconnect();
				return sName;
			}
			catch
			{
			}
			
			return sName;
		}


		/// <summary>
		/// Fires for each radio button whose state changes and stores the strategy of whichever
		/// button is checked at that moment: device data wins (Slave), PC data wins (Master), or
		/// the newer change wins (HigherTime).
		/// </summary>
		private void OnRadioSyncChanged(object sender, System.EventArgs e)
		{
			Config config = new Config(m_database);

			if (m_radioPDA.Checked)
				config.SyncStrategie = DalmeRex.SyncConflict.Slave;
			if (m_radioPC.Checked)
				config.SyncStrategie = DalmeRex.SyncConflict.Master;
			if (m_radioTime.Checked)
				config.SyncStrategie = DalmeRex.SyncConflict.HigherTime;
			m_dateLastAction = DateTime.Now;
		}


		/// <summary>
		/// Prüft ob easyheat.mobile auf dem Pocket PC installiert ist und das Modul aktiv ist
		/// 
		/// </summary>
		/// <returns></returns>
		private bool IsEasyheatMobileInstalled()
		{
			if (!m_rapi.DevicePresent)
				return false;

			bool bInstalled = false;
			
			// Verbindung mit der PocketPC aufbauen
			m_rapi.Connect();

			try
			{
				// Runs on the connection opened just above. A missing key, a missing InstallDir or
				// an empty InstallDir each count as not installed; the throws jump to the outer
				// catch with bInstalled still false.
				CERegistryKey subKey = CERegistry.LocalMachine.OpenSubKey("SOFTWARE\\Apps\\Obbera easyheat.mobile");
				if (subKey == null) 
					throw new Exception();

				string oValue = (string)subKey.GetValue("InstallDir");
				if (oValue == null) 
					throw new Exception();
				if (oValue.Length == 0) 
					throw new Exception();

				bInstalled = true;

				// Fragen ob die DB auf dem Pocket PC vorhanden ist
				try
				{
					// A missing database file makes GetDeviceFileAttributes throw; that marks a
					// first sync, but the application still counts as installed.
					string sDatabase = oValue + "\\obbera.sdf";
					m_rapi.GetDeviceFileAttributes(sDatabase);
				}
				catch
				{
					// Die DB scheint nicht vorhanden zu sein
					m_bFirstSync = true;
				}
			}
			catch
			{
				// Nichts
			}

			// Schließt die Verbindung wieder
			m_rapi.Disconnect();

			return bInstalled;
		}


		/// <summary>
		/// Prüft ob einmal pro Minute gesynct wird und entsprechend den Button disabled
		/// </summary>
		private void IsPocketPCSynchronizing()
		{
			// Not checked while this program syncs or no device is attached; m_bPocketPCSync then
			// keeps its last value.
			if (m_bSyncActive || !m_bConnected)
				return;
		
			// For 15 seconds after a sync from here ends, the device is treated as busy, so the
			// button is not re-enabled at once.
			if ((m_dateLastSyncEnd.AddSeconds(15)) > DateTime.Now)
			{
				m_bPocketPCSync = true;
				return;
			}

			m_bPocketPCSync = false;

			try
			{
				m_rapi.Connect();

				CERegistryKey subKey = CERegistry.LocalMachine.OpenSubKey("SOFTWARE\\Apps\\Obbera easyheat.mobile");
				if (subKey == null) 
					throw new Exception();

				string oValue = (string)subKey.GetValue("InstallDir");
				if (oValue == null) 
					throw new Exception();
				if (oValue.Length == 0) 
					throw new Exception();

				// A lock file in the device install folder marks a device-side sync; if it is
				// missing, GetDeviceFileAttributes throws and the device counts as idle.
				string sLockPath = oValue + "\\syncing.lck";
				m_rapi.GetDeviceFileAttributes(sLockPath);

				DateTime timeSync = m_rapi.GetDeviceFileTime(sLockPath, RAPI.RAPIFileTime.LastWriteTime);
				// The lock counts only if it was written within the last five minutes: written 2
				// minutes ago gives busy, 6 minutes ago gives idle, so a leftover lock file does
				// not block syncing for good.
				m_bPocketPCSync = timeSync.AddMinutes(5) > DateTime.Now;
			}
			catch
			{
			}

			// Disconnect runs in its own try, so a failed disconnect does not escape the timer
			// handler.
			try
			{
				m_rapi.Disconnect();
			}
			catch
			{
			}
		}


		/// <summary>
		/// Startet die Synchronisation mit der Pocket PC
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSync(object sender, EventArgs e)
		{
			// Both are null unless a device is connected and RAPI is available.
			if (m_rapi == null || m_synchronizer == null)
				return;

			// Prüft ob easyheat.mobile auf dem Pocket PC vorhanden ist
			this.m_dateLastSyncEnd = DateTime.MinValue;
			// Starting a sync counts as user activity, as does finishing one below.
			m_dateLastAction = DateTime.Now;

			// The install check is repeated at each sync; when the application is missing, the
			// user may be sent to the module that installs it.
			if (!this.IsEasyheatMobileInstalled())
			{
				// easyheat.mobile ist nicht vorhanden dann das Modul Easyheat Mobile aufaktivieren, dort'dann installieren
				if (Obbera.UI.Errors.Error.showQuestion(m_modulPanel, m_rm, 25013))
				{
					OnLinkModul(ModulIndex.PDA_EASYHEATMOBILE);
				}
				return;
			}

			// The ID maps start empty for each run, since they only link records inserted during
			// this sync.
			m_fieldsCustomerID = new FieldList();
			m_fieldsSystemID = new FieldList();
 
			Cursor.Current = Cursors.WaitCursor;
			// Set before the long work, so the timer keeps the button disabled and skips the
			// device lock check.
			m_bSyncActive = true;
			m_buttonSync.Enabled = false;

			Config config = new Config(m_database);
			// One fixed owner value turns on debug output: the received XML is saved to the temp
			// folder and the send file is kept.
			bool bDebug = config.OwnerMobile == "4711";

			try
			{
				m_infoSync.Text = Localize.GetText(m_rm, "Info.SyncGet.Text");
				XmlDocument dataFromPocketPC = new XmlDocument();
                
				Hashtable htSignatures = new Hashtable();
				// GetSyncData fills the document with the device's records and fills a table of
				// task signatures, which is passed on to HandleNewTasks.
				m_synchronizer.GetSyncData(ref dataFromPocketPC, ref htSignatures);

				if (bDebug)
				{
					string sPath = Path.Combine(Path.GetTempPath(), "ObberaGet.xml");
					XmlTextWriter writer = new XmlTextWriter(sPath, System.Text.Encoding.UTF8);
					writer.Formatting = Formatting.Indented;
					dataFromPocketPC.WriteTo(writer);
					writer.Close();
				}

				// The order matters: every conflict check needs the last sync time. Customers come
				// before systems because new systems use the customer ID map, and systems come
				// before measurements and tasks because both use the system ID map.
				this.GetLastSyncTime(dataFromPocketPC);
				this.HandleNewCustomers(dataFromPocketPC);
				this.HandleNewHeatingSystems(dataFromPocketPC);
				this.HandleNewMeasurements(dataFromPocketPC);
				this.HandleNewTasks(dataFromPocketPC, htSignatures);

				m_infoSync.Text = Localize.GetText(m_rm, "Info.SyncSend.Text");
				string sSendPath = Path.Combine(Path.GetTempPath(), "ObberaSend.xml");
				
				DataSet dataToPocketPC = this.PrepareData(dataFromPocketPC, m_dateLastSync);
				// The DataSet is written to a temp file and loaded again as XML, so ChangeSendFile
				// can rewrite field values node by node before sending.
				dataToPocketPC.WriteXml(sSendPath);

				XmlDocument xmlSend = new XmlDocument();
				xmlSend.Load(sSendPath);

				// ChangeSendFile converts dates to tick counts and returns the task signatures,
				// which are sent along with the document.
				Hashtable signatures = this.ChangeSendFile(xmlSend);
				m_synchronizer.SendSyncData(xmlSend, signatures);

				m_infoSync.Text = Localize.GetText(m_rm, "Info.SyncOK.Text");

				if (!bDebug)
					File.Delete(sSendPath);

            }
			catch (CloseApplicationFirstException ex)
			{
                // Reported when the device application has to be closed first; the failure is also
                // logged under its own code.
                m_infoSync.Text = Localize.GetText(m_rm, "Info.CloseEasyheatMobile.Text");
                OnLogMessage(Log.LogType.Error, 555, ex.Message);
			}
            catch (SynchTimeOutException ex)
            {
                // A timeout gets its own text and log code.
                m_infoSync.Text = Localize.GetText(m_rm, "Info.TimeOut.Text");
                OnLogMessage(Log.LogType.Error, 556, ex.Message);
            }
			catch (Exception ex)
			{
                // Any other failure, including one during the merge, only shows its message;
                // records already merged stay in the database.
                m_infoSync.Text = Localize.GetText(m_rm, "Info.SyncError.Text") + " " + ex.Message;
			}

            // Runs after both success and failure; it starts the 15-second hold in
            // IsPocketPCSynchronizing and releases the button lock.
            m_dateLastSyncEnd = DateTime.Now;
			m_bSyncActive = false;

			Cursor.Current = Cursors.Default;

			OnProgress(-1, 100, false);
            m_dateLastAction = DateTime.Now;
        }

		/// <summary>
		/// Walks every row element under the NewDataSet root written by DataSet.WriteXml; each
		/// child of a row is one column.
		/// </summary>
		private Hashtable ChangeSendFile(XmlDocument xmlSend)
		{
			Hashtable htTask = new Hashtable();

			XmlNodeList nodeList = xmlSend.SelectNodes("/NewDataSet");
			foreach (XmlNode node in nodeList)
			{
				for (XmlNode nodeTable = node.FirstChild; nodeTable != null; nodeTable = nodeTable.NextSibling)
				{
					XmlNode nodeField = nodeTable.FirstChild;
					string sTable = nodeTable.Name;
					string sTaskID = string.Empty;
					string sSignature = string.Empty;

					for (; nodeField != null; nodeField = nodeField.NextSibling)
					{
						string sValue = string.Empty;
						string sName = nodeField.Name;
						string sOldValue = nodeField.InnerText;

						// Task is matched case-insensitively, while the other table names are
						// matched exactly.
						if (sTable.ToUpper() == "TASK")
						{
							if (sName == "InitialTime" || sName == "StartTime" || sName == "EndTime" ||
								sName == "StartExecution" || sName == "EndExecution")
							{
								// Date columns are parsed with the invariant culture and replaced
								// by their tick count; a time one day after DateTime.MinValue
								// becomes "864000000000".
								DateTime time = DateTime.Parse(sOldValue, DateTimeFormatInfo.InvariantInfo);
								sValue = time.Ticks.ToString();
							}
							else if (sName == "Signature")
								sSignature = sOldValue;
							else if (sName == "TaskID")
								sTaskID = sOldValue;
						}

						if (sTable == "System")
						{
							if (sName == "InstallDate" || sName == "LastMaintenance" || sName == "NextMaintenance")
							{
								DateTime time = DateTime.Parse(sOldValue, DateTimeFormatInfo.InvariantInfo);
								sValue = time.Ticks.ToString();
							}
						}

						if (sTable == "Measurement")
						{
							if (sName == "MeasureTime" || sName == "EndTime")
							{
								DateTime time = DateTime.Parse(sOldValue, DateTimeFormatInfo.InvariantInfo);
								sValue = time.Ticks.ToString();
							}
						}

						if (sTable == "DeletedID")
						{
							if (sName == "DeleteTime")
							{
								DateTime time = DateTime.Parse(sOldValue, DateTimeFormatInfo.InvariantInfo);
								sValue = time.Ticks.ToString();
							}
						}

						// LastChange is replaced by a single space in every table, so no local
						// change time is sent to the device.
						if (sName == "LastChange")
							sValue = " ";

						// Only fields that got a new value are changed, and all others keep their
						// text.
						if (sValue.Length > 0)
							nodeField.FirstChild.Value = sValue;
					}

					// A task's signature is returned keyed by TaskID; Hashtable.Add throws on a
					// second row with the same TaskID, which OnSync reports as a sync error.
					if (sTable.ToUpper() == "TASK" && sTaskID.Length > 0 && sSignature.Length > 0)
						htTask.Add(sTaskID, sSignature);
				}
			}

			return htTask;
		}


		/// <summary>
		/// Collects everything the device gets: selected Config rows, plus measurements, customers,
		/// systems, employees and tasks changed after dateLastSync. It adds channel data from the
		/// stored measurement files, the options, combo box values on a first sync, and deletions.
		/// </summary>
		private DataSet PrepareData(XmlDocument xmlDoc, DateTime dateLastSync)
		{
			DataSet data = new DataSet();

			string[] tables = new String [] { "Customer", "System", "Employee", "Task" };

			// Konfdiguration
			string sSQLConfig = "SELECT * FROM Config " +
                        " WHERE ( ConfigKey = 'IsCustomerManagement' OR ConfigKey = 'IsDemoMobile' OR ConfigKey = 'InstallationVersion')";
			// Config rows are loaded under the table name Config and removed again before the
			// DataSet is returned.
			DbDataAdapter adapterConfig = m_database.CreateDbDataAdapter();
			adapterConfig.SelectCommand = m_database.CreateDbCommand(sSQLConfig);
			adapterConfig.Fill(data, "Config");

			// Messungen
			string sSQL = "SELECT * FROM Measurement " +
						"WHERE LastChange > '" + dateLastSync.ToString(Database.DateFormat, DateTimeFormatInfo.InvariantInfo) + "' " +
						"ORDER BY SystemID, MeasureTime DESC";

			// Measurements are sorted by system, newest first, and the trimming loop below relies
			// on that order.
			DbDataAdapter adapter3 = m_database.CreateDbDataAdapter();
			adapter3.SelectCommand = m_database.CreateDbCommand(sSQL);
			adapter3.Fill(data, "Measurement");

			for (int i = 0; i < tables.Length; i++)
			{
				// The same LastChange filter applies to each table, with the date formatted by
				// Database.DateFormat in the invariant culture.
				sSQL = "SELECT * FROM " + tables[i] + " " +
						"WHERE LastChange > '" + dateLastSync.ToString(Database.DateFormat, DateTimeFormatInfo.InvariantInfo) + "'";

				DbDataAdapter adapter = m_database.CreateDbDataAdapter();
				adapter.SelectCommand = m_database.CreateDbCommand(sSQL);
				adapter.Fill(data, tables[i]);
			}

			// Must run after the Measurement table is filled, because it adds columns to it, and
			// before the measurement files are read into those columns.
			this.CreateMeasDataSet(data);

			//**** Damit der PPC richtig funktioniert muss TaskZone in Zone
			//umbenannt werden da es in Windows CE nicht geht, Fehler im SDF-Treiber??				
			data.Tables["Task"].Columns["TaskZone"].ColumnName = "Zone";

			// Keeps at most three measurements per system: with five rows for one system, the
			// counter reaches 4 and 5 on the last two rows, and both are deleted.
			string sOldSystemID = string.Empty;
			int iMeasTransferCnt = 0;
			foreach (DataRow row in data.Tables["Measurement"].Rows)
			{
				string sSys = row["SystemID"].ToString();
				if (sSys != sOldSystemID)
				{
					sOldSystemID = sSys;
					iMeasTransferCnt = 1;
				}
				else
				{
					iMeasTransferCnt++;
					if (iMeasTransferCnt > 3)
						row.Delete();
				}
			}
			// AcceptChanges removes the deleted rows, so row positions in the next loop match the
			// iCnt index that ReadMeasurementXml writes to.
			data.AcceptChanges();

			int cnt = 0;
			foreach(DataRow row in data.Tables["Measurement"].Rows)
			{
							
				// The file name is built from the database folder, "M" and the ID padded to eight
				// digits, so ID 42 gives M00000042.XML; a non-numeric ID is appended as it is.
				string path = Path.Combine(m_database.Directory, "M");
				string svalue = row["MeasurementID"].ToString();

				try
				{
					Convert.ToInt32(row["MeasurementID"]);
					path = path + svalue.PadLeft(8, '0') + ".XML";
				}
				catch
				{
					path += svalue;
				}

				// A missing file shows its path in a message box, and the row is sent without
				// channel data.
				if (File.Exists(path))
					ReadMeasurementXml(data, path, Convert.ToInt32(row["MeasurementID"]), cnt);
				else
					MessageBox.Show(path);

				// cnt counts every row, whether or not its file was found, so it stays equal to
				// the row index.
				cnt++;
			}

			//************* ComBox-Stuff
			try
			{
				// Combo box values are sent only when the device reports a last sync of "0"; a
				// missing option returns an empty string and adds nothing.
				string sSyncTime = this.GetXmlOptionsData(xmlDoc, "lastsync");
				if (sSyncTime == "0")
					this.AddAllComBoxValueToTable(data);
			}
			catch
			{
			}

			// Options need the options table created by CreateMeasDataSet.
			this.HandleOptions(xmlDoc, data);

			// Die Daten aus der Config-Tabelle wieder löschen
			data.Tables.Remove("Config");

			//************ Delete-------------
			// DeleteID
			sSQL = "SELECT * FROM DeletedID WHERE DeleteTime > '" + dateLastSync.ToString(Database.DateFormat, DateTimeFormatInfo.InvariantInfo) + "'";
			// Deletions are selected by DeleteTime rather than LastChange and added last.
			DbDataAdapter adapter2 = m_database.CreateDbDataAdapter();
			adapter2.SelectCommand = m_database.CreateDbCommand(sSQL);
			adapter2.Fill(data, "DeletedID");
			
			return data;
		}


		private void OnSyncProgress(object sender, ProgressEventArgs e)
		{
			// Forwards the synchronizer's percentage to the host progress display on a scale of
			// 100.
			OnProgress(e.percentage, 100, false);
		}


		/// <summary>
		/// Holt den Zeitpunkt an dem zum letzten Mal untereinander synchronisiert wurde
		/// </summary>
		/// <param name="xmlDoc"></param>
		private void GetLastSyncTime(XmlDocument xmlDoc)
		{
			// Falls back to MinValue when the option is missing or is not a tick count, so every
			// record counts as changed since the last sync.
			m_dateLastSync = DateTime.MinValue;
			try
			{
				string sSyncTime = this.GetXmlOptionsData(xmlDoc, "lastsync");
				long iTime = Convert.ToInt64(sSyncTime);
				m_dateLastSync = new DateTime(iTime);
			}
			catch
			{
			}
		}

		private void HandleOptions(XmlDocument xmlDoc, DataSet data)
		{
			Config config = new Config(m_database);
			try
			{
				// Fills the single options row sent to the device; any failure is swallowed, and
				// then no options row is sent.
				DataRow row = data.Tables["options"].NewRow();

				// The current time in ticks becomes the device's next lastsync value, which
				// GetLastSyncTime reads back on the next run.
				row["lastSync"] = System.DateTime.Now.Ticks.ToString();

				FileVersionInfo fvi = Process.GetCurrentProcess().MainModule.FileVersionInfo;
				// Version of the running program, formatted as major.minor.build.private.
				string sVersion = string.Format("{0}.{1}.{2}.{3}", fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);

				row["easyheatversion"] = sVersion;
				row["demo"] = config.IsDemoMobile.ToString().ToLower();
				row["customeractive"] = config.HasFolder.ToString().ToLower();
				// Device-side options are echoed back unchanged, and a missing option is sent as
				// an empty string.
				row["systembar"] = this.GetXmlOptionsData(xmlDoc, "systembar");
				row["comm"] = this.GetXmlOptionsData(xmlDoc, "comm");
				row["image"] = this.GetXmlOptionsData(xmlDoc, "image");
				row["header1"] = this.GetXmlOptionsData(xmlDoc, "header1");
				row["header2"] = this.GetXmlOptionsData(xmlDoc, "header2");
				row["header3"] = this.GetXmlOptionsData(xmlDoc, "header3");
				row["footer"] = this.GetXmlOptionsData(xmlDoc, "footer");
				row["employeeid"] = this.GetXmlOptionsData(xmlDoc, "employeeid");
				row["layout"] = this.GetXmlOptionsData(xmlDoc, "layout");
				row["replikid"] = this.GetXmlOptionsData(xmlDoc, "replikid");

				data.Tables["options"].Rows.Add(row);
			}
			catch
			{
			}
		}



		/// <summary>
		/// Wertet die Kundendaten aus und fügt die neuen Kunden hinzu
		/// </summary>
		/// <param name="xmlDoc"></param>
		private void HandleNewCustomers(XmlDocument xmlDoc)
		{
			Config config = new Config(m_database);
			// The children of each customer node become fields named after their elements.
			XmlNodeList customerList = xmlDoc.SelectNodes("/ObberaSynchMobile/customer");
			foreach (XmlNode node in customerList)
			{
				Cursor.Current = Cursors.WaitCursor;

				if (node.HasChildNodes)
				{
					FieldList newCustomerData = new FieldList();
					for (int i = 0; i < node.ChildNodes.Count; i++)
					{
						newCustomerData.AddField(node.ChildNodes[i].Name, node.ChildNodes[i].InnerText);
					}

					string sCustomerID = newCustomerData.GetField("CustomerID");
					Customer cust = new Customer(m_database);
					// An ID already used for a customer here means an update; any other ID means a
					// new customer.
					if (cust.IsCustomerIDOriginUsed(sCustomerID))
					{
						// Diese CustomerID wurde schon einmal für diesen Kunden benutzt
						bool bSync = true;
						DateTime dateLocal = cust.GetLastChange(sCustomerID);
						// Only a record changed locally after the last sync is a conflict;
						// otherwise the device data is applied.
						if (dateLocal > m_dateLastSync)
						{
							DateTime dateRemote = new DateTime(Convert.ToInt64(newCustomerData.GetField("LastChange")));
							SyncConflict conflict = config.SyncStrategie;

							// Master keeps the local record and Slave takes the device record.
							// With HigherTime, a local change at 10:00 and a device change at
							// 10:05 takes the device data, and with the times swapped the local
							// record stays.
							switch (conflict)
							{
								case DalmeRex.SyncConflict.Master:
									bSync = false;
									break;
								case DalmeRex.SyncConflict.Slave:
									bSync = true;
									break;
								case DalmeRex.SyncConflict.HigherTime:
									bSync = dateRemote > dateLocal;
									break;
							}
						}

						if (bSync)
						{
							if (!cust.Update(newCustomerData))
								Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25016);
						}
					}
					else
					{
						// With proposals switched on, the next free customer ID replaces the
						// device ID before the dialog opens.
						if (config.CustomerShowProposal)
							newCustomerData.SetField("CustomerID", cust.GetNextCustomerID());

						Cursor.Current = Cursors.Default;

						// The user reviews the new customer; Cancel skips it, and no mapping is
						// stored for it.
						ChangeCustomerDialog changeCustomerDialog = new ChangeCustomerDialog(m_database, newCustomerData);
						if (changeCustomerDialog.ShowDialog() != DialogResult.OK)
							continue;

						FieldList customerData = changeCustomerDialog.GetCustomerData();
						// Insert results other than the three listed show no message.
						switch (cust.Insert(this.m_programType, customerData))
						{
							case DalmeRex.DatabaseError.MANDATORY_FIELDS:
								Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25000);
								break;
							case DalmeRex.DatabaseError.NEW_ID:
								Obbera.UI.Errors.Error.showInfo(m_modulPanel, m_rm, 25001);
								break;
							case DalmeRex.DatabaseError.WRONG_HIERARCHY:
								Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25002);
								break;
						}

						// Wird gemerkt damit diese CunstomerID gleich bei den Anlagen benutzt wird
						string sNewCustomerID = customerData.GetField("CustomerID");
						// The mapping is stored whatever Insert returned, using the ID from the
						// dialog.
						m_fieldsCustomerID.SetField(sCustomerID, sNewCustomerID);
					}
				}
			}
		}


		/// <summary>
		/// Wertet die Anlagendaten aus und fügt die neuen Anlagen hinzu
		/// </summary>
		/// <param name="xmlDoc"></param>
		private void HandleNewHeatingSystems(XmlDocument xmlDoc)
		{
			Customer cust = new Customer(m_database);
			Config config = new Config(m_database);
			XmlNodeList systemsList = xmlDoc.SelectNodes("/ObberaSynchMobile/system");
			foreach (XmlNode node in systemsList)
			{
				Cursor.Current = Cursors.WaitCursor;

				if (node.HasChildNodes)
				{
					FieldList newSystemData = new FieldList();
					for (int i = 0; i < node.ChildNodes.Count; i++)
					{
						// The owner address flag arrives as the text true or false and is stored
						// as "1" or "0"; any other text gives "0".
						if (node.ChildNodes[i].Name.ToLower() == "owneraddress")
						{
							string iDress = "0";
							if (node.ChildNodes[i].InnerText.ToLower() == "true")
								iDress = "1";
							newSystemData.AddField(node.ChildNodes[i].Name, iDress);

						}
						else
						{
							newSystemData.AddField(node.ChildNodes[i].Name, node.ChildNodes[i].InnerText);
						}
					}

					HeatingSystem newSystem = new HeatingSystem(m_database);
					string sSystemID = newSystemData.GetField("SystemID");
					// As with customers, a known SystemID means an update with the same conflict
					// check.
					if (newSystem.IsSystemIDUsed(sSystemID))
					{
						// Diese SystemID wurde schon einmal für diesen Kunden benutzt
						bool bSync = true;
						DateTime dateLocal = newSystem.GetLastChange(sSystemID);
						if (dateLocal > m_dateLastSync)
						{
							DateTime dateRemote = new DateTime(Convert.ToInt64(newSystemData.GetField("LastChange")));
							SyncConflict conflict = config.SyncStrategie;

							switch (conflict)
							{
								case DalmeRex.SyncConflict.Master:
									bSync = false;
									break;
								case DalmeRex.SyncConflict.Slave:
									bSync = true;
									break;
								case DalmeRex.SyncConflict.HigherTime:
									bSync = dateRemote > dateLocal;
									break;
							}
						}

						if (bSync)
						{
							if (!newSystem.Update(newSystemData))
								Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25014);
						}
					}
					else
					{
						// With proposals switched on, the next free system ID is used; otherwise
						// the ID is removed before the dialog.
						if (config.SystemShowProposal)
							newSystemData.SetField("SystemID", newSystem.GetNextSystemID());
						else
							newSystemData.RemoveField("SystemID");

                        // Wenn es unter der CustomerID/CustomerIDOnPM gespeicher ist die neue CustomerID holen
                        string sOldCustomerID = newSystemData.GetField("CustomerID");
                        // A customer inserted earlier in this sync is found by its device ID; an
                        // empty result means the customer already existed, and the ID is kept.
                        string sNewCustomerID = m_fieldsCustomerID.GetField(sOldCustomerID);
                        if (sNewCustomerID.Length != 0)
                        {
                            newSystemData.SetField("CustomerID", sNewCustomerID);
                            sOldCustomerID = sNewCustomerID;
                        }

                        // CustomerFields holen und CustomerIDShown, LastName einsetzen
						FieldList customerData = cust.GetCustomerDetails(sOldCustomerID, false);
						// The customer details supply the displayed customer number and the last
						// name for the dialog.
						newSystemData.SetField("CustomerIDShown", customerData.GetField("CustomerIDShown"));
						newSystemData.AddField("LastName", customerData.GetField("LastName"));

						Cursor.Current = Cursors.Default;

						ChangeHeatingSystemDialog changeSystemDialog = new ChangeHeatingSystemDialog(m_database, newSystemData);
						if (changeSystemDialog.ShowDialog() != DialogResult.OK)
							continue;

						FieldList systemData = changeSystemDialog.GetHeatingSystemData();
						switch (newSystem.Insert(systemData))
						{
							case DalmeRex.DatabaseError.MANDATORY_FIELDS:
								Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25003);
								break;
							case DalmeRex.DatabaseError.NEW_ID:
								Obbera.UI.Errors.Error.showInfo(m_modulPanel, m_rm, 25004);
								break;
							case DalmeRex.DatabaseError.WRONG_HIERARCHY:
								Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25005);
								break;
						}

						// Wird gemerkt damit diese SystemID gleich bei Messungen benutzt wird
						string sNewSystemID = systemData.GetField("SystemID");
						// Maps the device SystemID to the one chosen in the dialog, for the
						// measurements and tasks that follow.
						m_fieldsSystemID.SetField(sSystemID, sNewSystemID);
					}
				}
			}
		}

		/// <summary>
		/// Wertet die Aufgabendaten aus und fügt die neuen Aufgaben hinzu
		/// </summary>
		/// <param name="xmlDoc"></param>
		private void HandleNewTasks(XmlDocument xmlDoc, Hashtable htSignatures)
		{
			Task task = new Task(m_database);
			XmlNodeList taskList = xmlDoc.SelectNodes("/ObberaSynchMobile/task");
			foreach (XmlNode node in taskList)
			{
				if (node.HasChildNodes)
				{
					FieldList newTaskData = new FieldList();
					for (int i = 0; i < node.ChildNodes.Count; i++)
					{
						newTaskData.AddField(node.ChildNodes[i].Name, node.ChildNodes[i].InnerText);
					}

					string sTaskID = newTaskData.GetField("TaskID");
					string sSystemID = newTaskData.GetField("SystemID");

					// Bearbeitete Felder kopieren
					FieldList fieldsToTask = new FieldList();
					// Only these fields are taken from the device; the times arrive as tick counts
					// and are turned into date strings.
					fieldsToTask.AddField("Description", newTaskData.GetField("Description"));
					fieldsToTask.AddField("Rapport", newTaskData.GetField("Rapport"));
					fieldsToTask.AddField("StartTime", this.ConvertLongToDate(newTaskData.GetField("StartTime")));
					fieldsToTask.AddField("EndTime", this.ConvertLongToDate(newTaskData.GetField("EndTime")));
					fieldsToTask.AddField("InitialTime", this.ConvertLongToDate(newTaskData.GetField("InitialTime")));
					fieldsToTask.AddField("StartExecution", this.ConvertLongToDate(newTaskData.GetField("StartExecution")));
					fieldsToTask.AddField("EndExecution", this.ConvertLongToDate(newTaskData.GetField("EndExecution")));
                    // The signature comes from the table returned by GetSyncData, matched by
                    // TaskID; without a match no Signature field is added.
                    foreach (DictionaryEntry entry in htSignatures)
                    {
                        if ((string)entry.Key == sTaskID)
                        {
                            fieldsToTask.AddField("Signature", (string)entry.Value);
                            break;
                        }
                    }
					
					fieldsToTask.AddField("TimeBefore", newTaskData.GetField("TimeBefore"));
					fieldsToTask.AddField("TimeAfter", newTaskData.GetField("TimeAfter"));
					// The device sends lowercase tasktype and Zone, which are stored as TaskType
					// and TaskZone to match the column rename in PrepareData.
					fieldsToTask.AddField("TaskType", newTaskData.GetField("tasktype"));
					fieldsToTask.AddField("TaskState", newTaskData.GetField("TaskState"));
					fieldsToTask.AddField("TaskZone", newTaskData.GetField("Zone"));
					fieldsToTask.AddField("Employee1", newTaskData.GetField("Employee1"));
					fieldsToTask.AddField("Employee2", newTaskData.GetField("Employee2"));
					fieldsToTask.AddField("Employee3", newTaskData.GetField("Employee3"));
					fieldsToTask.AddField("Employee4", newTaskData.GetField("Employee4"));
					
					// A known TaskID updates the task under its own IDs, after the same conflict
					// check as for customers.
					if (task.IsTaskIDUsed(sTaskID))
					{
						// Diese TaskID wurde schon einmal für diese Anlage/Kunden benutzt
						fieldsToTask.AddField("TaskID", newTaskData.GetField("TaskID"));
						fieldsToTask.AddField("SystemID", newTaskData.GetField("SystemID"));

						bool bSync = true;
						DateTime dateLocal = task.GetLastChange(sTaskID);
						if (dateLocal > m_dateLastSync)
						{
							DateTime dateRemote = new DateTime(Convert.ToInt64(newTaskData.GetField("LastChange")));
							Config config = new Config(m_database);
							SyncConflict conflict = config.SyncStrategie;

							switch (conflict)
							{
								case DalmeRex.SyncConflict.Master:
									bSync = false;
									break;
								case DalmeRex.SyncConflict.Slave:
									bSync = true;
									break;
								case DalmeRex.SyncConflict.HigherTime:
									bSync = dateRemote > dateLocal;
									break;
							}
						}

						if (bSync)
						{
							if (!task.Update(fieldsToTask))
								Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25015);
						}
					}
					else
					{
						// A new task always gets the next local TaskID.
						fieldsToTask.AddField("TaskID", task.GetNextTaskID());

						string sOldSystemID = newTaskData.GetField("SystemID");
						// Uses the system ID mapped in this sync and falls back to the device's
						// own ID.
						string sNewsSystemID = m_fieldsSystemID.GetField(sOldSystemID);
						// Eine SystemID wurde nicht gefunden, also dann die Anlage schon am PC vorhanden
						if (sNewsSystemID.Length == 0)
							sNewsSystemID = sOldSystemID;

						fieldsToTask.AddField("SystemID", sNewsSystemID);

						task.Insert(fieldsToTask);
					}
				}
			}
		}


		/// <summary>
		/// Wandelt einen long-wert als DateTime holen
		/// </summary>
		/// <param name="strDateAsLong"></param>
		/// <returns></returns>
		private string ConvertLongToDate(string strDateAsLong)
		{
			// Empty or unparsable input yields DateTime.MinValue, which is formatted like any
			// other value.
			DateTime date = DateTime.MinValue;

			try
			{
				date = new DateTime(Convert.ToInt64(strDateAsLong));
			}
			catch
			{
				// Entfernt die Fehler wenn kein date im xml
			}

			// General date/time pattern of the current culture.
			return date.ToString("G", DateTimeFormatInfo.CurrentInfo);
		}


		/// <summary>
		/// Wertet die Messungendaten aus und fügt die neuen Messungen hinzu
		/// </summary>
		/// <param name="xmlDoc"></param>
		private void HandleNewMeasurements(XmlDocument xmlDoc)
		{
			ArrayList measData = new ArrayList();
				
			Measurement meas = new Measurement(m_database);

			XmlNodeList measList = xmlDoc.SelectNodes("/ObberaSynchMobile/measurement");

			// One try covers the whole loop, so any exception stops processing the remaining
			// measurements without a message.
			try
			{
				foreach (XmlNode node in measList)
				{
					// measData holds the channel value nodes of the current measurement only.
					measData.Clear();
					if (node.HasChildNodes)
					{
						FieldList newMeasData = new FieldList();
						for (int i = 0; i < node.ChildNodes.Count; i++)
						{
							newMeasData.AddField(node.ChildNodes[i].Name, node.ChildNodes[i].InnerText);
						}

						DateTime date;
						// MeasureDateTime is parsed in the current culture; a failure shows an
						// error and skips this measurement.
						if (!DateTime.TryParse(newMeasData.GetField("MeasureDateTime"), DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out date))
						{
							Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25012);
							continue;
						}
						// The protocol XML gets the invariant general format, while the database
						// fields get the current-culture form.
						string sDate = date.ToString("G", DateTimeFormatInfo.InvariantInfo);

						FieldList	newData = new FieldList();
						string sSystemID = newMeasData.GetField("SystemID");

						// Wenn es unter der SystemID gespeichert ist die neue SystemID holen
						string sNewsSystemID = m_fieldsSystemID.GetField(sSystemID);
						if (sNewsSystemID.Length > 0)
							sSystemID = sNewsSystemID;

						// Each incoming measurement is inserted as a new record with the next
						// local ID; its start and end time are the same.
						newData.AddField("MeasurementID", meas.GetNextMeasurementID());
						newData.AddField("SystemID", sSystemID);
						newData.AddField("MeasureTime", date.ToString("G", DateTimeFormatInfo.CurrentInfo));
						newData.AddField("EndTime", date.ToString("G", DateTimeFormatInfo.CurrentInfo));
						newData.AddField("Type", "3000");

						// All measurementdata nodes are scanned for each measurement and matched
						// by their MeasurementID against the measurement's ReplikID.
						XmlNodeList measData2 = xmlDoc.SelectNodes("/ObberaSynchMobile/measurementdata");
						foreach (XmlNode node2 in measData2)
						{
							if (node2.HasChildNodes)
							{
								FieldList newData2 = new FieldList();

								for (int j = 0; j < node2.ChildNodes.Count; j++)
								{
									newData2.AddField(node2.ChildNodes[j].Name, node2.ChildNodes[j].InnerText);
								}

								if (newData2.GetField("MeasurementID") == newMeasData.GetField("ReplikID"))
									measData.Add(newData2);
							}
						}

						// Anzahl der Messungen setzen
						string sValues = "1";

						// The protocol is written into a string and passed to Insert together with
						// the record fields.
						StringWriter outStr = new StringWriter();
						XmlTextWriter xmlWriter = new XmlTextWriter(outStr);
						xmlWriter.Formatting = Formatting.Indented;
						xmlWriter.WriteStartDocument();

						// MessProtocol Start
						xmlWriter.WriteStartElement("MeasProtocol");

						xmlWriter.WriteElementString("Instrument", newMeasData.GetField("Device"));
						// The serial number is padded to eight digits, so "123" becomes
						// "00000123".
						xmlWriter.WriteElementString("SerialNumber", newMeasData.GetField("Serial").PadLeft(8, '0'));
						xmlWriter.WriteElementString("Channels", newMeasData.GetField("Channels"));

						xmlWriter.WriteElementString("Values", sValues);

						xmlWriter.WriteElementString("Cycle", "0");
						xmlWriter.WriteElementString("StartTime", sDate);
						xmlWriter.WriteElementString("EndTime", sDate);
						xmlWriter.WriteElementString("Fuel", newMeasData.GetField("Fuel"));
						xmlWriter.WriteElementString("HCT", newMeasData.GetField("HCT"));
						xmlWriter.WriteElementString("HCTUnit", newMeasData.GetField("HCTUnit"));

						// Smoke numbers: "-" is stored as -1, a number gets one decimal place in
						// the invariant culture ("2" becomes "2.0"), and text that is not a number
						// leaves the element out.
						if (newMeasData.GetField("SmokeNumber1") == "-")
							xmlWriter.WriteElementString("SmokeNumber1", "-1");
						else
						{
							try
							{
								float fValue = Convert.ToSingle(newMeasData.GetField("SmokeNumber1"), NumberFormatInfo.InvariantInfo);
								xmlWriter.WriteElementString("SmokeNumber1", fValue.ToString("F1", NumberFormatInfo.InvariantInfo));
							}
							catch
							{
								// Fehler ignorieren
							}
						}

						if (newMeasData.GetField("SmokeNumber2") == "-")
							xmlWriter.WriteElementString("SmokeNumber2", "-1");
						else
						{
							try
							{
								float fValue = Convert.ToSingle(newMeasData.GetField("SmokeNumber2"), NumberFormatInfo.InvariantInfo);
								xmlWriter.WriteElementString("SmokeNumber2", fValue.ToString("F1", NumberFormatInfo.InvariantInfo));
							}
							catch
							{
								// Fehler ignorieren
							}
						}

						if (newMeasData.GetField("SmokeNumber3") == "-")
							xmlWriter.WriteElementString("SmokeNumber3", "-1");
						else
						{
							try
							{
								float fValue = Convert.ToSingle(newMeasData.GetField("SmokeNumber3"), NumberFormatInfo.InvariantInfo);
								xmlWriter.WriteElementString("SmokeNumber3", fValue.ToString("F1", NumberFormatInfo.InvariantInfo));
							}
							catch
							{
								// Fehler ignorieren
							}
						}

						if (newMeasData.GetField("SmokeNumberMean") == "-")
							xmlWriter.WriteElementString("SmokeNumberMean", "-1");
						else
						{
							try
							{
								float fValue = Convert.ToSingle(newMeasData.GetField("SmokeNumberMean"), NumberFormatInfo.InvariantInfo);
								xmlWriter.WriteElementString("SmokeNumberMean", fValue.ToString("F1", NumberFormatInfo.InvariantInfo));
							}
							catch
							{
								// Fehler ignorieren
							}
						}

						string sPumpNumber = newMeasData.GetField("SmokePumpNumber");
						// The pump number is written only when it is present and not "-".
						if (sPumpNumber.Length > 0 && sPumpNumber != "-")
							xmlWriter.WriteElementString("SmokePumpNumber", sPumpNumber);

						// Device derivate codes map to protocol codes 0→2, 1→0 and 2→1, the
						// reverse of the mapping in ReadMeasurementXml; other codes write no
						// element.
						switch (newMeasData.GetField("derivate"))
						{
							case "0":
								// Kein (Erdgas)
								xmlWriter.WriteElementString("OilDerivate", "2");
								break;
							case "1":
								// Heizöl S
								xmlWriter.WriteElementString("OilDerivate", "0");
								break;
							case "2":
								// Heizöl EL
								xmlWriter.WriteElementString("OilDerivate", "1");
								break;
						}

						// Channels are written in reverse order of collection: with three matched
						// nodes, the last one becomes ChannelInfo1.
						int cntMax = measData.Count;
						for (int cnt = 0; cnt < cntMax; cnt++)
						{
							FieldList newData2 = (FieldList) measData[(cntMax - cnt) - 1];
							int j = cnt + 1;

							xmlWriter.WriteStartElement("ChannelInfo" + j.ToString());
							xmlWriter.WriteElementString("Unit", newData2.GetField("unit"));

							string sMeasData = newData2.GetField("Value");
							// Precision comes from the digits after the point: "21.7" has length 4
							// and its point at 2, giving 0.1, and "3.25" gives 0.01. No point, a
							// leading point, or three or more decimals give 1.
							int k = sMeasData.IndexOf('.');

							if (k > 0)
							{
								switch (sMeasData.Length - k)
								{
									case 2:
										xmlWriter.WriteElementString("Precision", "0.1");
										break;
									case 3:
										xmlWriter.WriteElementString("Precision", "0.01");
										break;
									default:
										xmlWriter.WriteElementString("Precision", "1");
										break;
								}
							}
							else
								xmlWriter.WriteElementString("Precision", "1");

							xmlWriter.WriteElementString("Name", newData2.GetField("Name"));
							xmlWriter.WriteEndElement();
						}

						// A single M1 block holds one value per channel, in the same reversed
						// order and numbered Ch1, Ch2 and so on.
						xmlWriter.WriteStartElement("M1");
						xmlWriter.WriteElementString("Time", sDate);

						for (int j = 0; j < cntMax; j++)
						{
							FieldList newData2 = (FieldList) measData[(cntMax - j) - 1];
							int k = j + 1;

							xmlWriter.WriteElementString("Ch" + k.ToString(), newData2.GetField("Value"));
						}

						// M1 ende
						xmlWriter.WriteEndElement();

						// Messprotokoll Ende
						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndDocument();
						xmlWriter.Close();

						string sData = outStr.ToString();
						outStr.Close();
						
						// NEW_ID and WRONG_HIERARCHY show a message; other results continue
						// silently.
						switch (meas.Insert(newData, sData))
						{
							case DalmeRex.DatabaseError.NEW_ID:
								Obbera.UI.Errors.Error.showInfo(m_modulPanel, m_rm, 25006);
								continue;
							case DalmeRex.DatabaseError.WRONG_HIERARCHY:
								Obbera.UI.Errors.Error.showError(m_modulPanel, m_rm, 25007);
								continue;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Erzeugt ein Struktur in data um die Messwertdaten aufzunehmen
		/// </summary>
		/// <param name="data"></param>
		private void CreateMeasDataSet(DataSet data)
		{
			// Channel rows get an auto-incremented ID starting at 0; ReadMeasurementXml uses it as
			// the row index, which holds because rows are only appended.
			DataTable tableMeasurementdata = new DataTable("measurementdata");
			DataColumn columnMeasurementdataID = new DataColumn("MeasurementdataID", Type.GetType("System.Int32"));
			columnMeasurementdataID.Unique = true;
			columnMeasurementdataID.AutoIncrement = true;
			tableMeasurementdata.Columns.Add(columnMeasurementdataID);

			DataColumn columnName = new DataColumn("Name", Type.GetType("System.String"));
			tableMeasurementdata.Columns.Add(columnName);

			DataColumn columnValue = new DataColumn("Value", Type.GetType("System.String"));
			tableMeasurementdata.Columns.Add(columnValue);

			DataColumn columnUnit = new DataColumn("Unit", Type.GetType("System.String"));
			tableMeasurementdata.Columns.Add(columnUnit);

			DataColumn columnPrecision = new DataColumn("Precision", Type.GetType("System.String"));
			tableMeasurementdata.Columns.Add(columnPrecision);

            // MeasurementID links a channel row to its measurement, and ReplikID gets a fresh
            // replication ID for each row.
            DataColumn columnMeasurementID = new DataColumn("MeasurementID", Type.GetType("System.String"));
            tableMeasurementdata.Columns.Add(columnMeasurementID);

            DataColumn columnRelication = new DataColumn("ReplikID", Type.GetType("System.String"));
            tableMeasurementdata.Columns.Add(columnRelication);

            DataColumn columnDateChange = new DataColumn("LastChange", Type.GetType("System.DateTime"));
            tableMeasurementdata.Columns.Add(columnDateChange);

            data.Tables.Add(tableMeasurementdata);

			// Options
			DataTable tableOptions = new DataTable("options");
			// The options columns match the option names that HandleOptions fills.
			DataColumn columnLastSync = new DataColumn("lastsync", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnLastSync);

			DataColumn columnDemo = new DataColumn("demo", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnDemo);

			DataColumn columnCustomerActive = new DataColumn("customeractive", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnCustomerActive);

			DataColumn columnSystemBar = new DataColumn("systembar", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnSystemBar);

			DataColumn columnComm = new DataColumn("comm", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnComm);

			DataColumn columnImage = new DataColumn("image", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnImage);

			DataColumn columnHeader1 = new DataColumn("header1", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnHeader1);

			DataColumn columnHeader2 = new DataColumn("header2", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnHeader2);

			DataColumn columnHeader3 = new DataColumn("header3", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnHeader3);

			DataColumn columnFooter = new DataColumn("footer", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnFooter);

			DataColumn columnEmployeeID = new DataColumn("employeeid", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnEmployeeID);

			DataColumn columnLayout = new DataColumn("layout", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnLayout);

			DataColumn columnVersion = new DataColumn("easyheatversion", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnVersion);

			DataColumn columnLastChange = new DataColumn("lastchange", Type.GetType("System.DateTime"));
			tableOptions.Columns.Add(columnLastChange);

			DataColumn columnReplickID = new DataColumn("replikid", Type.GetType("System.String"));
			tableOptions.Columns.Add(columnReplickID);

			data.Tables.Add(tableOptions);

			//*************** ComBox-Stuff
			DataTable tableComBox = new DataTable("ComboBox");
			// ComboBox rows are name/value pairs filled by AddComboBoxValue.
			DataColumn columnComBoxID = new DataColumn("ComboBoxID", Type.GetType("System.Int32"));
			columnComBoxID.Unique = true;
			columnComBoxID.AutoIncrement = true;
			tableComBox.Columns.Add(columnComBoxID);
           
			DataColumn columnNameID = new DataColumn("Name", Type.GetType("System.String"));
			tableComBox.Columns.Add(columnNameID);
		
			DataColumn columnValueID = new DataColumn("Value", Type.GetType("System.String"));
			tableComBox.Columns.Add(columnValueID);

			data.Tables.Add(tableComBox);
			//************* Ende-ComBox-Stuff

			// Measurement
			DataColumn columnchannels = new DataColumn("Channels", Type.GetType("System.Int16"));
			// These extra Measurement columns are filled for each row from its measurement file by
			// ReadMeasurementXml.
			data.Tables["Measurement"].Columns.Add(columnchannels);

			DataColumn	columnDerivate = new DataColumn("Derivate", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnDerivate);

			DataColumn	columnDevice = new DataColumn("Device", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnDevice);

			DataColumn columnFuel = new DataColumn("Fuel", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnFuel);

			DataColumn columnSerial = new DataColumn("Serial", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnSerial);

			DataColumn columnHCT = new DataColumn("HCT", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnHCT);

			DataColumn columnHCTUnit = new DataColumn("HCTUnit", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnHCTUnit);

			DataColumn columnSmokeNumber1 = new DataColumn("SmokeNumber1", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnSmokeNumber1);

			DataColumn columnSmokeNumber2 = new DataColumn("SmokeNumber2", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnSmokeNumber2);

			DataColumn columnSmokeNumber3 = new DataColumn("SmokeNumber3", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnSmokeNumber3);

			DataColumn columnSmokeNumberMean = new DataColumn("SmokeNumberMean", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnSmokeNumberMean);

			DataColumn columnSmokePumpNumber = new DataColumn("SmokePumpNumber", Type.GetType("System.String"));
			data.Tables["Measurement"].Columns.Add(columnSmokePumpNumber);
		}

		/// <summary>
		/// Liest die Messdaten aus einer Messung aus
		/// </summary>
		/// <param name="fileName">xml-Datei</param>
		/// <param name="MeasurementID">Primärschlüssel in Tabelle Messung</param>
		/// <returns>Datenarray mit den Messwerten</returns>
		public void ReadMeasurementXml(DataSet data, string fileName, int iMeasurementID, int iCnt)
		{
			// The whole file is read as text before parsing.
			StreamReader sr = new StreamReader(fileName);
			string sTxt = sr.ReadToEnd();
			sr.Close();
			// The utf-16 declaration is removed because the text is parsed from an in-memory
			// string rather than from the file bytes.
			sTxt = sTxt.Replace("encoding=\"utf-16\"", "");
			StringReader stringReader = new StringReader(sTxt);
			
			XmlTextReader textReader = new XmlTextReader(stringReader);
			// With no resolver, no external resources such as a DTD are fetched.
			textReader.XmlResolver = null;
			try
			{
				textReader.WhitespaceHandling = WhitespaceHandling.None;

				MeasurementData md;
				md.sName = "";
				md.sUnit = "";
				md.sPrecision = "-";

				// bFirstTime turns true when the first channel row of this file is added; iTimeID
				// then holds that row's ID, which is the base for placing values from M1.
				bool bFirstTime = false;
				bool bInM1 = false;
				int iTimeID = 0;
				while (textReader.Read()) 
				{
					switch (textReader.NodeType) 
					{
						case XmlNodeType.Element:
						{
							// The order of tests matters: ChannelInfo and Channels are checked
							// before the generic Ch prefix, which would also match them.
							if (textReader.LocalName.StartsWith("ChannelInfo"))
							{
								md.sName = "";
								md.sUnit = "";
								md.sPrecision = "-";
							}

							else if (textReader.LocalName.ToLower() == "unit")
							{
								md.sUnit = textReader.ReadString();
							}
							else if (textReader.LocalName.ToLower() == "name")
							{
								md.sName = textReader.ReadString();
							}
							else if (textReader.LocalName.ToLower() == "precision")
							{
								md.sPrecision = textReader.ReadString();
							}
							else if (textReader.LocalName.Equals("Channels"))
							{
								// Measurement values go into row iCnt of the Measurement table,
								// the row this file belongs to.
								data.Tables["Measurement"].Rows[iCnt]["channels"] = Convert.ToInt16(textReader.ReadString());
							}	
							else if (textReader.LocalName.Equals("OilDerivate"))
							{
								try
								{
									// Protocol codes map back 0→"1", 1→"2" and 2→"0", and any
									// other number gives "0"; non-numeric text leaves the field
									// unset.
									byte by = Convert.ToByte(textReader.ReadString());
									switch (by)
									{
										case 0: 
											data.Tables["Measurement"].Rows[iCnt]["derivate"] = "1";
											break;
										case 1:
											data.Tables["Measurement"].Rows[iCnt]["derivate"] = "2";
											break;
										case 2:
											data.Tables["Measurement"].Rows[iCnt]["derivate"] = "0";
											break;
                                        default:
                                            data.Tables["Measurement"].Rows[iCnt]["derivate"] = "0";
                                            break;
									}
								}
								catch
								{
								}
							}	
							else if (textReader.LocalName.Equals("Instrument"))
							{
								data.Tables["Measurement"].Rows[iCnt]["device"] = textReader.ReadString();
							}
							else if (textReader.LocalName.Equals("Fuel"))
							{
								data.Tables["Measurement"].Rows[iCnt]["fuel"] = textReader.ReadString();
							}
							else if (textReader.LocalName.Equals("SerialNumber"))
							{
								data.Tables["Measurement"].Rows[iCnt]["serial"] = textReader.ReadString();
							}
							else if (textReader.LocalName.Equals("HCT"))
							{
								data.Tables["Measurement"].Rows[iCnt]["HCT"] = textReader.ReadString();
							}
							else if (textReader.LocalName.Equals("HCTUnit"))
							{
								data.Tables["Measurement"].Rows[iCnt]["HCTUnit"] = textReader.ReadString();
							}
							else if (textReader.LocalName.Equals("SmokeNumber1"))
							{
								// A -1 from the file is shown as "-", the reverse of
								// HandleNewMeasurements.
								string sVal = textReader.ReadString();
								if (sVal == "-1")
									sVal = "-";
								data.Tables["Measurement"].Rows[iCnt]["SmokeNumber1"] = sVal;
							}
							else if (textReader.LocalName.Equals("SmokeNumber2"))
							{
								string sVal = textReader.ReadString();
								if (sVal == "-1")
									sVal = "-";
								data.Tables["Measurement"].Rows[iCnt]["SmokeNumber2"] = sVal;
							}
							else if (textReader.LocalName.Equals("SmokeNumber3"))
							{
								string sVal = textReader.ReadString();
								if (sVal == "-1")
									sVal = "-";
								data.Tables["Measurement"].Rows[iCnt]["SmokeNumber3"] = sVal;
							}
							else if (textReader.LocalName.Equals("SmokeNumberMean"))
							{
								string sVal = textReader.ReadString();
								if (sVal == "-1")
									sVal = "-";
								data.Tables["Measurement"].Rows[iCnt]["SmokeNumberMean"] = sVal;
							}
							else if (textReader.LocalName.Equals("SmokePumpNumber"))
							{
								data.Tables["Measurement"].Rows[iCnt]["SmokePumpNumber"] = textReader.ReadString();
							}
							else if (textReader.LocalName.Equals("M1")) // MessWerte
							{
								// Only values inside M1 are read; elements after it are ignored
								// because bInM1 is cleared at its end.
								bInM1 = true;
							}
							else if (textReader.LocalName.StartsWith("Ch")) // MessWerte
							{
								if (bInM1)
								{
									if (bFirstTime)
									{
										// Trim removes leading and trailing C and h characters, so
										// "Ch3" gives 3 and the value goes to row 3 + iTimeID - 1;
										// with channel rows 6 to 8 for this file, Ch3 lands in row
										// 8.
										string sChannel = textReader.LocalName.Trim("Ch".ToCharArray());
										int iChannel = Convert.ToInt32(sChannel);

										string sMeasValue = textReader.ReadString();
										data.Tables["measurementdata"].Rows[iChannel + iTimeID - 1]["Value"] = sMeasValue;
									}
								}
							}
							break;
						}

						case XmlNodeType.EndElement: 
						{
							string sData = textReader.Name;
							if (sData.StartsWith("ChannelInfo"))
							{
								DataRow newrow = data.Tables["measurementdata"].NewRow();

								// Without a Name element, the unit text is split at spaces: "ppm
								// CO" gives unit "ppm" and name "CO", and a single word becomes
								// the name with an empty unit.
								string[] sUnit = md.sUnit.Split(' ');
								if (md.sName.Length == 0)
								{
									//"Name" |"Value" |"Unit" |"Precision"
									if (sUnit.Length > 1)
									{
										newrow["Unit"] = "" + sUnit[0];
										newrow["Name"] = "" + sUnit[1];
									}
									else
									{
										newrow["Unit"] = "";
										newrow["Name"] = sUnit[0];
									}
								}
								else
								{
									newrow["Name"]	   = md.sName;
									newrow["Unit"]	   = md.sUnit;
								}

								// Value starts as "-" and is replaced when M1 supplies one.
								newrow["Value"]	   = "-";
								newrow["Precision"]= md.sPrecision;
                                newrow["MeasurementID"] = iMeasurementID;
                                newrow["ReplikID"] = Replication.NextReplikID();

								if (!bFirstTime)
								{
									// The first channel row of this file fixes the base index.
									iTimeID = Convert.ToInt32(newrow["MeasurementdataID"]);
									bFirstTime = true;
								}

								data.Tables["measurementdata"].Rows.Add(newrow);
							}
							else if (sData.StartsWith("M1"))
							{
								bInM1 = false;
							}

							break;
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				// The reader is closed even after a parse error, which is otherwise swallowed;
				// rows added so far stay in the table.
				textReader.Close();
			}
		}

		private void AddAllComBoxValueToTable(DataSet data)
		{
			// Sends the localized choices for four combo boxes, each group under its field name;
			// any failure is swallowed.
			try
			{
				string sName = "CustomerTitle";
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Mister"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Missis"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Doctor"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Company"));

				sName = "SystemFurnaceFuel";
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.BrownCoal"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.HardCoal"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.CokeOvenGas"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.TownGas"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.TestGas"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.HeatingOil1"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.HeatingOil2"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.NaturalGasL"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.NaturalGasH"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.Diesel"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.ButaneGas"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.PropaneGas"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.Wood"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "Fuel.Pellets"));

				sName = "SystemPipeVolume";
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineVolume.100L"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineVolume.200L"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineVolume.300L"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineVolume.400L"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineVolume.500L"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineVolume.50L"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineVolume.Above500L"));

				sName = "SystemPipeType";
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineType.Anschluss"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineType.Steig"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineType.Verbrauch"));
				this.AddComboBoxValue(data, sName, Localize.GetText(m_rm, "PipelineType.Verteil"));
			}
			catch
			{
			}
		}


		private void AddComboBoxValue(DataSet data, string sName, string sValue)
		{
			// Appends one name/value row, and the ID column numbers itself.
			System.Data.DataRow newrow = data.Tables["ComboBox"].NewRow();
			newrow["Name"] = sName;
			newrow["Value"] = sValue;
			data.Tables["ComboBox"].Rows.Add(newrow);
		}

		/// <summary>
		/// Holt einen Wert "options" aus dem XML-Dokument
		/// </summary>
		/// <param name="xmlDoc">Xml-Dokument</param>
		/// <param name="sValue">Name im XML-Dokument</param>
		private string GetXmlOptionsData(XmlDocument xmlDoc, string sValue)
		{
			string sReturn =  "";
			try
			{
				// Looks up the option by name under the options node of the device document.
				sValue = "/ObberaSynchMobile/options/" + sValue;
                XmlNode nodeOption = xmlDoc.SelectSingleNode(sValue);
                // InnerXml keeps any markup inside the option; a missing node makes this line
                // throw, and the method then returns an empty string.
                sReturn = nodeOption.InnerXml;
		   }
			catch
			{
			}

			return sReturn;
		}

	}
}
