using System.Collections.Generic;
using System.Drawing;
using System;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.Modul.Obbera350.TabPages350Parallel;

// Parallel-Messung am Obbera 350
namespace Obbera.Modul.Obbera350
{
    using ProtocolEventHandler = TabPages350Parallel.ProtocolEventHandler;
    using ProtocolEventArgs = TabPages350Parallel.ProtocolEventArgs;
    /// <summary>
    /// Klasse fuer die Ereignismeldung MessboxChanged
    /// enthält die Argumente: alle Infos der geänderten Messbox
    /// </summary>
    public class MessboxChangedEventArgs : EventArgs
    {
        private Messbox m_messbox;                  // Messbox von Instrument, die nur hierher uebergeben wird

        /// <summary>
        /// Konstruktor, Standardkeine Session
        /// </summary>
        public MessboxChangedEventArgs()
        {
            m_messbox = null;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="messbox">> Messbox mit allen Infos</param>
        public MessboxChangedEventArgs(Messbox messbox)
        {
            m_messbox = messbox;
        }

        /// <summary>
        /// Lese-/Schreib-Eigenschaft Messbox
        /// </summary>
        public Messbox Messbox
        {
            get { return m_messbox; }       // Lese-Eigenschaft gibt eine Auswahl zurueck
            set { m_messbox = value; }      // Schreib-Eigenschaft uebergibt eine Auswahl
        }
    }

    /// <summary>
    /// Klasse fuer das Ablaufen des Moduls OnlineObbera350Parallel
    /// </summary>
    public class OnlineObbera350Parallel : Interface
    {
        private ElnoRex.Obbera350.CellTypes[] m_cellTypes;                      // Typen der Messzellen == Messgroessen (Deutsch)
        private ResourceManager m_rm;                                                   // Verweis auf Resourcen

        private Database m_database;                                                    // Datenbank-Objekt
        private ProgramType m_programType;                                              // Programm-Art: Online / Offline / Berichtssystem
        private UserRights m_userRights;                                                // User-Rechte
        private Panel m_modulPanel;                                                     // Panel vom Hauptprogramm: Arbeitsfläche fuer das Modul

        private bool m_bExpertMode;                                                     // Expertenmodus, immen Parametrieren moeglich
        private UltraTabControl m_tabControl;                                           // Karteireiter-Kontrolle mit weiteren Karteireiter-Seiten (v2.06.01)
        private List<TabPageObbera350Parallel> m_tabPages;                               // Karteireiter

        private ElnoRex.Obbera350.Obbera350 m_obbera350;                          // Obbera-Instrument-Objekt

        private ConfigObbera350Parallel m_configObbera350Parallel;                        // Config-Werte der Obbera350-Tabs
        private bool m_bFirstActivation;                                                // Indikator, dass dieses nur beim erstmaligen Aufruf aller Methoden

        private RibbonGroup m_ribbonGroupStartStop;                                     // ToolBar-Gruppe Start- / Stop-System
        private ButtonTool m_buttonStart;                                               // ToolBar-Button fuer Start der Messung
        private ButtonTool m_buttonStop;                                                // ToolBar-Button fuer Stop der Messung

        private Timer m_timerStart;
        private Timer m_timerStop;

        /// <summary>
        /// Konstruktor der Klasse, Resourcenvariable wird mit Instanz gefuellt
        /// </summary>
        public OnlineObbera350Parallel()
        {
            // The same array instance is given to the Status, Calibration, DisplayOrder and Table
            // pages, so its order is the channel order they share.
            m_cellTypes = new ElnoRex.Obbera350.CellTypes[]
              { CellTypes.SauerstoffNernst, CellTypes.Endwert, CellTypes.SensorTemperatur, CellTypes.DruckdifferenzEP, 
                CellTypes.Abgastemperatur, CellTypes.Abgastemperatur2, CellTypes.Ansaugtemperatur, CellTypes.Ansaugdruck };

			m_rm = new ResourceManager("Obbera.Modul.Obbera350.ModulObbera350", this.GetType().Assembly);

            m_bFirstActivation = true;      // im Konstruktor dabei sein
            // Never read from the database. LoadConfiguration copies this value into the config,
            // so expert mode is always on.
            m_bExpertMode = true;           // Testperiode ohne Annehmen des vollen Funktionsumfangs
        }

        /// <summary>
        /// Methode zur Ueberpruefung, ob dieses Modul ueberhaupt angezeigt wird
        /// </summary>
        /// <param name="programType">Programm-Art: Online, Offline</param>
        /// <param name="userRights">User-Rechte</param>
        /// <param name="config">Config-Werte zur Pruefung, ob das Modul angezeigt wird.</param>
        /// <returns>true = zeige Modul-Button an, false = ausblenden</returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Stored here because Activate passes both values on to the pages, so ShowModul has to
            // run before Activate.
            m_programType = programType;
            m_userRights = userRights;
            // direkt von den benoetigten Werten, um schnell entscheiden zu koennen
			return config.IsObbera350Parallel && config.IsObbera350;
        }

        /// <summary>
        /// Methode zurueckgeben der Kategorie, untere Ebene im Navigator in Klammer
        /// </summary>
        /// <returns>Kategorie-String (Ebene 2)</returns>
        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera350");
        }

        /// <summary>
        /// Methode zurueckgeben des Namens, obere Ebene im Navigator
        /// </summary>
        /// <returns>Name-String (Ebene 1)</returns>
        public override string GetName()
        {
            return Localize.GetText(m_rm, "Name.Obbera350Parallel.Text");
        }

        /// <summary>
        /// Methode zurueckgeben des Index fuer die Sortierung in der Anzeige-Navigator-Bar
        /// </summary>
        /// <returns>Sortier-Index</returns>
        public override int GetIndex()
        {
            return 3560;			// 3 fuer Obbera350, 5 fuer Online des Moduls und 60 fuer diesen Index
        }

        /// <summary>
        /// Methode zurueckgeben eines Bitmaps fuer das Modul in 24 x 24 Pixel
        /// </summary>
        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("Obbera350Parallel.Bitmap");
        }

        /// <summary>
        /// Methode zur Einstellung der Fusseln im Ribbon bzw. der Tools in der ToolBar fuer Online
        /// </summary>
        /// <param name="ribbonTab">Ribbon-Tab-Objekt, wo die Fussel fuer dieses Modul einzuhaengen ist</param>
        /// <param name="database">Datenbank-Objekt</param>
        public override void SetRibbonTab(RibbonTab ribbonTab, Database database)
        {
            // The group stays hidden until OnConnectionChanged finds the device connected.
            m_ribbonGroupStartStop = new RibbonGroup("RibbonGroup.StartStop.Online350Paerallel");
            m_ribbonGroupStartStop.Caption = Localize.GetText(m_rm, "Group.StartStop.Text");
            m_ribbonGroupStartStop.Visible = false;                                         // gleich nicht anzeigen

            m_buttonStart = new ButtonTool("ButtonStrt.Online350Parallel");                 // MouseDown ist exclusiv zu Click und ButtonPressed
            m_buttonStart.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;       // Bilder links neben dem Text sind nicht weiter zu vergroessern
            m_buttonStart.SharedProps.Caption = Localize.GetText(m_rm, "Button.Start.Text");    // Text: Button bzw. Label steht alleine, nicht ins Menue-tool packen
            Bitmap bmp = (Bitmap)m_rm.GetObject("StartMeasurement.Bitmap");
            bmp.MakeTransparent(bmp.GetPixel(0, 0));    // linke obere Ecke die Testfarbe fuer durchsichtig
            m_buttonStart.InstanceProps.AppearancesLarge.Appearance.Image = bmp;            // Icon als eigenes Bitmep einhaengen
            m_ribbonGroupStartStop.Tools.Add(m_buttonStart);                                // in die Buttons-Gruppe einfuegen

            m_buttonStop = new ButtonTool("ButtonStop.Online350Parallel");                  // MouseDown ist exclusiv zu Click und ButtonPressed
            m_buttonStop.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;        // Bilder links neben dem Text sind nicht weiter zu vergroessern
            m_buttonStop.SharedProps.Caption = Localize.GetText(m_rm, "Button.Stop.Text");  // Text: Button bzw. Label steht alleine, nicht ins Menue-tool packen
            bmp = (Bitmap)m_rm.GetObject("StopMeasurement.Bitmap");
            bmp.MakeTransparent(bmp.GetPixel(0, 0));    // linke obere Ecke die Testfarbe fuer durchsichtig
            m_buttonStop.InstanceProps.AppearancesLarge.Appearance.Image = bmp;             // Icon als eigenes Bitmep einhaengen
            m_ribbonGroupStartStop.Tools.Add(m_buttonStop);                                 // in die Buttons-Gruppe einfuegen

            // SetRibbonTab must run before Activate, which uses m_buttonStart and m_buttonStop.
            ribbonTab.Groups.Add(m_ribbonGroupStartStop);                                   // die Buttons-Gruppe gehoert zum Obbera 350, nach den Editier-Gruppen
        }

        /// <summary>
        /// Methode zur Einstellung der Fenster und sonstigen Dinge, wenn man auf das Modul schalten will
        /// </summary>
        /// <param name="panel">Panel des Moduls fuer das Programm</param>
        /// <param name="database">Datenbank-Objekt</param>
        /// <returns>Rueckgabewert erfolgreich:0, fehlerhaft: sonstige Nummern</returns>
        public override int Activate(Panel panel, Database database)
        {
            // Buttons are created once in SetRibbonTab and outlive each activation, so handlers
            // are attached only on the first Activate. Without this flag every re-activation would
            // add another handler and one click would start the measurement several times.
            if (m_bFirstActivation)
            {
                m_buttonStart.ToolClick += new ToolClickEventHandler(OnStartClicked);
                m_buttonStop.ToolClick += new ToolClickEventHandler(OnStopClicked);
            }
            m_bFirstActivation = false;

            m_modulPanel = panel;                                   // das Panel merken
            m_database = database;
            Config config = new Config(m_database);                 // Direktzugriff auf Config-Tabelle
            OnModulHeader(Localize.GetText(m_rm, "Header.Obbera350Parallel.Text"));

            m_modulPanel.SuspendLayout();                           // Oberflaechen-Aktuallisierung aussetzen

            // The config must be loaded before the pages are created, because each page gets it in
            // Init below.
            m_configObbera350Parallel = new ConfigObbera350Parallel();    // Config einstellen
            LoadConfiguration();

            m_tabControl = new UltraTabControl();                               // neues Karteireiter-Kontrolle = UTabControlX
            // Hidden while the pages are built and shown again only after ResumeLayout at the end.
            m_tabControl.Hide();
            m_tabControl.Dock = DockStyle.Fill;                                 // fuellt das Panel aus
            m_tabControl.ViewStyle = ViewStyle.Office2007;                      // im Office-2007-Look
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixed; // 1 Karteireiter-Reihe, immer horizontal scrollen
            m_modulPanel.Controls.Add(m_tabControl);                            // jetzt UTabControlX auf das leere Panel des Moduls

            // und jetzt eventuell die Tabs einfuegen und aktuallisieren ....
            m_tabPages = new List<TabPageObbera350Parallel>();
            // Kept in a local variable because only this page raises ConnectionChanged.
            TabPageConnection tabPageConnection = new TabPageConnection(m_rm);
            m_tabPages.Add(tabPageConnection);
            m_tabPages.Add(new TabPageStatus(m_rm, m_programType, m_database, m_cellTypes));
            m_tabPages.Add(new TabPageConfigure(m_rm, m_programType, m_database));
            m_tabPages.Add(new TabPageEMailConfig(m_rm, m_programType, m_database));
            m_tabPages.Add(new TabPageTimeConstants(m_rm, m_programType, m_database));
			m_tabPages.Add(new TabPageCalibration(m_rm, m_cellTypes));					// direkt vor der CO-Anzeige!
            m_tabPages.Add(new TabPageDisplayOrder(m_rm, m_programType, m_database, m_cellTypes));
            m_tabPages.Add(new TabPageProtocol(m_rm, m_programType, m_database));
            m_tabPages.Add(new TabPageTable(m_rm, m_programType, m_database, m_cellTypes));
            m_tabPages.Add(new TabPageDisplay(m_rm));
            m_tabPages.Add(new TabPageChart(m_rm));
            tabPageConnection.ConnectionChanged += new EventHandler(OnConnectionChanged);
            // auch die Seiten-Ereignisse anhaengen
            foreach (TabPageObbera350Parallel page in m_tabPages)
            {
                m_tabControl.Tabs.Add(page);                // Tabmparameter definieren
                // page.Tag must hold a string key, since the resource name is built as
                // "Tab.<Tag>.Text".
                page.Text = Localize.GetText(m_rm, "Tab." + (string)page.Tag + ".Text");   // Verweis auf Text
                // All pages get the same config instance. A change made on one page is seen by the
                // others and is written back by SaveConfiguration in Deactivate.
                page.Init(m_configObbera350Parallel);        // setze Config-Daten

                // Each page's events go through this class and are passed on to every page, the
                // sending page included.
                page.StatusText += new StatusText(this.OnStatusText);
                page.NewActualValue += new NewActualValueEventHandler(OnNewActualValues);
                page.Log += new ProtocolEventHandler(OnNewLog);
            }
            m_tabControl.Tabs[0].Selected = true;

            // Windows Forms timers tick on the UI thread, so the tick handlers may touch controls
            // and pages directly. Start and stop times are checked to a resolution of about one
            // second.
            m_timerStart = new Timer();
            m_timerStart.Enabled = false;
            m_timerStart.Interval = 1000;                                       // alle Sekunde tick
            m_timerStart.Tick += new EventHandler(OnTimerStart);

            m_timerStop = new Timer();
            m_timerStop.Enabled = false;
            m_timerStop.Interval = 1000;                                        // alle Sekunde tick
            m_timerStop.Tick += new EventHandler(OnTimerStop);

            // neu: die Verbindung selbst parametrieren
            m_obbera350 = new ElnoRex.Obbera350.Obbera350(config.Connection350, config.IsObbera314, (Country350)config.Country350, config.LogCommunication);
            m_obbera350.LogMessage += new SydaTia.Log.LogEvent(this.OnLogMessage);
            // neu: die Verbindung gleich als Device an alle Tabs anhaengen
            foreach (TabPageObbera350Parallel page in m_tabPages)
            {
                page.SetDevice(m_obbera350);
            }
            // Called directly so the pages and the ribbon group match the device state right away,
            // before any ConnectionChanged event arrives. m_obbera350 and m_tabPages must already
            // exist at this point.
            OnConnectionChanged(this, EventArgs.Empty);
            OnResize(this, null);
            m_modulPanel.Resize += new EventHandler(OnResize);

            m_modulPanel.ResumeLayout();                            // Oberflaechen-Aktuallisierung wieder aufnehmen
            m_tabControl.Show();
            return 0;
        }

        /// <summary>
        /// Methode zum Rückschlagen aller Änderungen, wenn das Modul und damit seine Fenster verlassen wird.
        /// Wichtig, ist das Modul nicht richtig wieder abzuschalten, bleibt es immer "durchsichtig"!
        /// </summary>
        /// <returns>Rueckgabe wenn rueckschaltbar: true, sonst false</returns>
        public override bool Deactivate()
        {
            // Pages are disconnected and their device cleared before the device itself is
            // disconnected, so no page keeps using it afterwards.
            foreach (TabPageObbera350Parallel page in m_tabPages)
            {
                page.SetConnection(false);
                page.SetDevice(null);
            }

            // schnell alles zurueckschalten
            SaveConfiguration();

            m_ribbonGroupStartStop.Visible = false;
            // Activate always builds a new device from the config, so this one is dropped after
            // Disconnect.
            m_obbera350.Disconnect();                                    // Verbindung mit dem Messgeraet trennen
            m_obbera350 = null;                                          // und weg mit dem Instrument

            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            m_modulPanel.Resize -= new EventHandler(OnResize);
            m_tabPages.Clear();
            m_tabPages = null;
            m_tabControl.Dispose();
            m_tabControl = null;

            m_timerStart.Tick -= new EventHandler(OnTimerStart);
            m_timerStart.Dispose();
            m_timerStart = null;
            m_timerStop.Tick -= new EventHandler(OnTimerStop);
            m_timerStop.Dispose();
            m_timerStop = null;

            // Clears the default buttons of the hosting form. The panel must sit on a Form at this
            // point.
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;
            form.CancelButton = null;
            return true;
        }

        /// <summary>
        /// Ereignisbehandlung: Fenster wurde geaendert (Groesse, Status, etc).
        /// </summary>
        /// <param name="sender">Absender des Ereignisses: hier Form</param>
        /// <param name="e">Aufrufargument</param>
        private void OnResize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Funktion wenn sich die Verbindung zum Messgeraet geaendert hat.
        /// </summary>
        /// <param name="sender">Absender des Ereignisses</param>
        /// <param name="e">Aufrufargument</param>
        private void OnConnectionChanged(object sender, EventArgs e)
        {
            foreach (TabPageObbera350Parallel page in m_tabPages)
            {
                page.SetConnection(m_obbera350.Connected);
            }
            // Any connection change puts the buttons back into the idle state: Start enabled, Stop
            // disabled.
            m_ribbonGroupStartStop.Visible = m_obbera350.Connected;
            m_buttonStart.SharedProps.Enabled = true;
            m_buttonStop.SharedProps.Enabled = false;
        }

        /// <summary>
        /// Ereignisbehandlung: der Start-Button wurde geklickt
        /// </summary>
        /// <param name="sender">Absender des Ereignisses: m_buttonStart</param>
        /// <param name="e">unwrichtige Argumente</param>
        private void OnStartClicked(object sender, EventArgs e)
        {
            // Start is disabled before anything else, so a second click cannot start twice while a
            // start is pending.
            m_buttonStart.SharedProps.Enabled = false;
            m_buttonStop.SharedProps.Enabled = true;
            if (m_configObbera350Parallel.StartManual)
            {
                this.StartSystem();     // Manuell
            }
            else
            {   // um Startzeit
                // "#" in the resource text is replaced by the start time in the "G" format of the
                // current culture.
                OnStatusText(Localize.GetText(m_rm, "Label.StatusStartAt.Text").Replace("#", m_configObbera350Parallel.StartTime.ToString("G")), false);
                m_timerStart.Enabled = true;
                // wieder rueckgesetzt im Timer-Event
            }
        }

        /// <summary>
        /// Ereignisbehandlung: Der Timer fuer den Start wurde getickt. Pruefe, ob man starten kann.
        /// </summary>
        /// <param name="sender">Absender des Ereignisses</param>
        /// <param name="e">Argumentnennung im Introkopierer</param>
		private void OnTimerStart(object sender, EventArgs e)
        {
			// Uses local time. If the start time is already past, the measurement starts on the
			// first tick, about one second after the click.
			if (DateTime.Now >= m_configObbera350Parallel.StartTime)
			{
				StartSystem();
			}
        }

        /// <summary>
        /// Methode die Messung zu starten
        /// </summary>
        private void StartSystem()
        {
            // Stopped first so that later ticks cannot call StartSystem again.
            m_timerStart.Enabled = false;
            foreach (TabPageObbera350Parallel page in m_tabPages)
            {
                page.StartMeasurement();
            }
			OnNewLog(this, new ProtocolEventArgs(new Log(LogState.Information, DateTime.Now, Localize.GetText(m_rm, "Label.MeasurementStarted.Text"))));    // Logbucheintrag

			// The stop timer runs only when stopping is automatic.
			m_timerStop.Enabled = !m_configObbera350Parallel.StopManual;
			OnStatusText(string.Empty, false);
		}

        /// <summary>
        /// Ereignisbehandlung: der Stop-Button wurde geklickt
        /// </summary>
        /// <param name="sender">Absender des Ereignisses: m_buttonStop</param>
        /// <param name="e">unwrichtige Argumente</param>
        private void OnStopClicked(object sender, EventArgs e)
        {
            // A pending scheduled start is cancelled as well.
            m_timerStart.Enabled = false;
            m_buttonStart.SharedProps.Enabled = true;
            m_buttonStop.SharedProps.Enabled = false;
            foreach (TabPageObbera350Parallel page in m_tabPages)
            {
                page.StopMeasurement();
            }
			OnNewLog(this, new ProtocolEventArgs(new Log(LogState.Information, DateTime.Now, Localize.GetText(m_rm, "Label.MeasurementStopped.Text"))));    // Logbucheintrag
			OnStatusText(Localize.GetText(m_rm, "Label.StatusStopped.Text"), false);
        }

        /// <summary>
        /// Ereignisbehandlung: Der Timer fuer den Stop wurde getickt. Pruefe, ob man stoppen kann.
        /// </summary>
        /// <param name="sender">Absender des Ereignisses</param>
        /// <param name="e">Argumentnennung im Introkopierer</param>
        private void OnTimerStop(object sender, EventArgs e)
        {
            if (DateTime.Now >= m_configObbera350Parallel.StopTime)
            {
                // Disabled before stopping so the same stop time cannot trigger a second stop.
                m_timerStop.Enabled = false;
                OnStopClicked(this, e);
            }
        }

        /// <summary>
        /// Ereignisbehandlung: die Seiten empfangen neue Werte.
        /// </summary>
        /// <param name="sender">Absender-Objekt</param>
        /// <param name="e">Messwerte des Geraets</param>
        private void OnNewActualValues(object sender, NewActualValueEventArgs e)
        {
            // Every page gets the values, including the page that raised the event.
            foreach (TabPageObbera350Parallel page in m_tabPages)
            {
                page.SetNewActualValue(e.ActualValues);
            }
        }

        /// <summary>
        /// Ereignisbehandlung: die Seiten empfangen neue Protokolleintraege.
        /// </summary>
        /// <param name="sender">Senden-Objekt</param>
        /// <param name="e">Log-Eintrag</param>
        private void OnNewLog(object sender, ProtocolEventArgs e)
        {
            foreach (TabPageObbera350Parallel page in m_tabPages)
            {
                page.AddNewLog(e.Log);
            }
        }

        /// <summary>
        /// Methode Config-laden: Einlesen aus der Config-Datenbank
        /// </summary>
        private void LoadConfiguration()
        {
            Config config = new Config(m_database);
            // The default path is the user's Personal folder.
            m_configObbera350Parallel.XLSPath = config.getValue("Obbera350Parallel.XLSPath", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
            // Flags are stored as "1"/"0", and any value other than "1" reads as false. The
            // defaults are manual start and stop, no Excel export and no e-mail.
            m_configObbera350Parallel.StartManual = config.getValue("Obbera350Parallel.StartManual", "1").Equals("1");
            m_configObbera350Parallel.StopManual = config.getValue("Obbera350Parallel.StopManual", "1").Equals("1");
            // These keys must hold integer strings, because int.Parse throws on anything else and
            // Activate would not complete.
            m_configObbera350Parallel.Dilution = int.Parse(config.getValue("Obbera350Parallel.Dilution", "1"));
            m_configObbera350Parallel.SaveAsExcel = config.getValue("Obbera350Parallel.SaveAsExcel", "0").Equals("1");
            m_configObbera350Parallel.SaveLocation = config.getValue("Obbera350Parallel.SaveLocation", "0").Equals("1");
            m_configObbera350Parallel.SystemID = config.getValue("Obbera350Parallel.SystemID", string.Empty);
            m_configObbera350Parallel.SaveCycle = int.Parse(config.getValue("Obbera350Parallel.SaveCycle", "1"));
            m_configObbera350Parallel.SendEMail = config.getValue("Obbera350Parallel.SendEMail", "0").Equals("1");

			m_configObbera350Parallel.EmailSender = config.getValue("Obbera350Parallel.EmailSender", string.Empty);
			m_configObbera350Parallel.EmailRecipient = config.getValue("Obbera350Parallel.EmailRecipient", string.Empty);
			m_configObbera350Parallel.SmtpServer = config.getValue("Obbera350Parallel.SmtpServer", string.Empty);
			m_configObbera350Parallel.SmtpUserID = config.getValue("Obbera350Parallel.SmtpUserID", string.Empty);
			m_configObbera350Parallel.SmtpPassword = config.getValue("Obbera350Parallel.SmtpPassword", string.Empty);
			m_configObbera350Parallel.UseAuthentification = config.getValue("Obbera350Parallel.UseAuthentification", "1").Equals("1");

            m_configObbera350Parallel.DisplayZoom = int.Parse(config.getValue("Obbera350Parallel.DisplayZoom", "100"));
            m_configObbera350Parallel.TimeFreshAir = int.Parse(config.getValue("Obbera350Parallel.TimeFreshAir", "300"));
            m_configObbera350Parallel.TimeRestartPump = int.Parse(config.getValue("Obbera350Parallel.TimeRestartPump", "60"));
			m_configObbera350Parallel.TimeCompare = int.Parse(config.getValue("Obbera350Parallel.TimeCompare", "60"));

			// Channels are stored in one long column, separated by '$'. For example "A$B$C"
			// becomes {"A","B","C"}. An empty value leaves DisplayChannels as
			// ConfigObbera350Parallel sets it.
			string mess = config.getValueLong("Obbera350Parallel.DisplayOrder", string.Empty);
			if (mess.Length > 0)
			{
				m_configObbera350Parallel.DisplayChannels = mess.Split('$');
			}

			m_configObbera350Parallel.ExpertMode = m_bExpertMode;     // fuer den Testbetrieb
        }

        /// <summary>
        /// Methode Config-Werte sichern in der config-Datenbank
        /// </summary>
        private void SaveConfiguration()
        {
            Config config = new Config(m_database);
            config.setValue("Obbera350Parallel.XLSPath", m_configObbera350Parallel.XLSPath);
            config.setValue("Obbera350Parallel.SaveCycle", m_configObbera350Parallel.SaveCycle.ToString());
            config.setValue("Obbera350Parallel.Dilution", m_configObbera350Parallel.Dilution.ToString());
            // Flags are written as "1"/"0" to match how LoadConfiguration reads them.
            config.setValue("Obbera350Parallel.StartManual", m_configObbera350Parallel.StartManual ? "1" : "0");
            config.setValue("Obbera350Parallel.StopManual", m_configObbera350Parallel.StopManual ? "1" : "0");
            config.setValue("Obbera350Parallel.SaveAsExcel", m_configObbera350Parallel.SaveAsExcel ? "1" : "0");
            config.setValue("Obbera350Parallel.SaveLocation", m_configObbera350Parallel.SaveLocation ? "1" : "0");
			config.setValue("Obbera350Parallel.SystemID", m_configObbera350Parallel.SystemID);
            config.setValue("Obbera350Parallel.SendEMail", m_configObbera350Parallel.SendEMail ? "1" : "0");

			config.setValue("Obbera350Parallel.EmailSender", m_configObbera350Parallel.EmailSender);
			config.setValue("Obbera350Parallel.EmailRecipient", m_configObbera350Parallel.EmailRecipient);
			config.setValue("Obbera350Parallel.SmtpServer", m_configObbera350Parallel.SmtpServer);
			config.setValue("Obbera350Parallel.SmtpUserID", m_configObbera350Parallel.SmtpUserID);
			config.setValue("Obbera350Parallel.SmtpPassword", m_configObbera350Parallel.SmtpPassword);
			config.setValue("Obbera350Parallel.UseAuthentification", m_configObbera350Parallel.UseAuthentification ? "1" : "0");

			config.setValue("Obbera350Parallel.DisplayZoom", m_configObbera350Parallel.DisplayZoom.ToString());
            config.setValue("Obbera350Parallel.TimeFreshAir", m_configObbera350Parallel.TimeFreshAir.ToString());
            config.setValue("Obbera350Parallel.TimeRestartPump", m_configObbera350Parallel.TimeRestartPump.ToString());
			config.setValue("Obbera350Parallel.TimeCompare", m_configObbera350Parallel.TimeCompare.ToString());

			// Joins the channels with '$' in the same form LoadConfiguration splits: {"A","B"}
			// becomes "A$B". A channel name containing '$' would come back as two entries.
			string mess = string.Empty;
			for (int i = 0; i < m_configObbera350Parallel.DisplayChannels.Length; i++)
			{
				if (mess.Length > 0)
				{
					mess += "$";
				}
				mess += m_configObbera350Parallel.DisplayChannels[i];
			}
			config.setValueLong("Obbera350Parallel.DisplayOrder", mess);		// lange Spalte, da Textstring
        }
	}
}
