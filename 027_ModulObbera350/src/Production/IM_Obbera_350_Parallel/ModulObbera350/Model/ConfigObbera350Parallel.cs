/*
 * Holds the module's settings as one mutable object. The constructor fills in the defaults, and
 * every property except DisplayZoom stores and returns its field unchanged, with no checks.
 * DisplayZoom alone filters its input and keeps the old value when a new one is out of range.
 * Several members start without a value, so code that reads this object must expect null or
 * default contents until they are assigned.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using ElnoRex.Obbera350;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
    /// <summary>
    /// Enthält die Modulkonfiguration.
    /// </summary>
    class ConfigObbera350Parallel
    {
        #region - Members -
        /// <summary>
        /// The constructor sets neither box field, so both keep their type's default until Messbox1
        /// or Messbox2 is assigned.
        /// </summary>
        private Messbox m_messbox1;
        private Messbox m_messbox2;
        private bool m_bStartManual;
        private System.DateTime m_dateStart;
        private bool m_bStopManual;
        private System.DateTime m_dateStop;
        private int m_iDilution;
        private COSensor m_COSensor;
        private string m_strXLSPath;
        private bool m_bSaveAsExcel;
        private bool m_bSaveLocation;
        private string m_strSystemID;
        private int m_iSaveCycle;
        private bool m_bSendEMail;
        private string m_strEmailSender;
        private string m_strEmailRecipient;
        private string m_strSmtpServer;
        private string m_strSmtpUserID;
        private string m_strSmtpPassword;
        private bool m_bUseAuthentification;
        private int m_iTimeFreshAir;
        private int m_iTimeRestartPump;
        private int m_iTimeCompare;
        /// <summary>
        /// Starts as null, not as an empty array, so callers must check it before iterating.
        /// </summary>
        private string[] m_strDisplayChannels;
        /// <summary>
        /// The only collection the constructor creates, so CellsFound starts as an empty list,
        /// though its setter accepts any list, including null.
        /// </summary>
        private List<ElnoRex.Obbera350.CellTypes> m_listCellsFound;
        /// <summary>
        /// Both channel arrays start as null until their setters assign them.
        /// </summary>
        private ElnoRex.Obbera350.MessboxChannel[] m_messboxChannels1;
        private ElnoRex.Obbera350.MessboxChannel[] m_messboxChannels2;
        private int m_iDisplayZoom;
        private bool m_bExpertMode;

        #endregion

        #region - Construction -
        public ConfigObbera350Parallel()
        {
            // Start and stop both default to manual, and the two time stamps take the moment of
            // construction, so StartTime and StopTime are equal until one of them is set.
            m_bStartManual = true;
            m_dateStart = System.DateTime.Now;
            m_bStopManual = true;
            m_dateStop = System.DateTime.Now;
            m_iDilution = 1;
            m_COSensor = COSensor.None;
            // The default export folder is the current user's Personal folder as reported by
            // Environment.GetFolderPath.
            m_strXLSPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            m_bSaveAsExcel = false;
            m_bSaveLocation = false;
            // SystemID and all mail settings start as empty strings rather than null, so string
            // methods can be called on them directly.
            m_strSystemID = string.Empty;
            m_iSaveCycle = 1;
            m_bSendEMail = false;
            m_strEmailSender = string.Empty;
            m_strEmailRecipient = string.Empty;
            m_strSmtpServer = string.Empty;
            m_strSmtpUserID = string.Empty;
            m_strSmtpPassword = string.Empty;
            // Authentication defaults to on even though sending mail defaults to off.
            m_bUseAuthentification = true;
            // 100 lies inside the range that DisplayZoom accepts, so the setter could also have
            // stored this default.
            m_iDisplayZoom = 100;
            m_bExpertMode = false;
            // The default timings are 300 for TimeFreshAir and 60 each for TimeRestartPump and
            // TimeCompare, and the setters accept any int, including negatives.
            m_iTimeFreshAir = 300;
            m_iTimeRestartPump = 60;
            m_iTimeCompare = 60;
            m_strDisplayChannels = null;
            m_listCellsFound = new List<ElnoRex.Obbera350.CellTypes>();
            m_messboxChannels1 = null;
            m_messboxChannels2 = null;
        }
        #endregion

        #region - Properties -
        public ElnoRex.Obbera350.Messbox Messbox1
        {
            get { return m_messbox1; }
            set { m_messbox1 = value; }
        }
        public ElnoRex.Obbera350.Messbox Messbox2
        {
            get { return m_messbox2; }
            set { m_messbox2 = value; }
        }
        public bool StartManual
        {
            get { return m_bStartManual; }
            set { m_bStartManual = value; }
        }
        public System.DateTime StartTime
        {
            get { return m_dateStart; }
            set { m_dateStart = value; }
        }
        public bool StopManual
        {
            get { return m_bStopManual; }
            set { m_bStopManual = value; }
        }
        public System.DateTime StopTime
        {
            get { return m_dateStop; }
            set { m_dateStop = value; }
        }
        public string XLSPath
        {
            get { return m_strXLSPath; }
            set { m_strXLSPath = value; }
        }
        public bool SaveAsExcel
        {
            get { return m_bSaveAsExcel; }
            set { m_bSaveAsExcel = value; }
        }
        public bool SaveLocation
        {
            get { return m_bSaveLocation; }
            set { m_bSaveLocation = value; }
        }
        public string SystemID
        {
            get { return m_strSystemID; }
            set { m_strSystemID = value; }
        }
        /// <summary>
        /// SaveCycle defaults to 1 and, like Dilution, is stored without validation.
        /// </summary>
        public int SaveCycle
        {
            get { return m_iSaveCycle; }
            set { m_iSaveCycle = value; }
        }
        public int DisplayZoom
        {
            get { return m_iDisplayZoom; }
            set
            {
                // Only values from 50 to 499 are stored, and anything else is dropped without an
                // error so the previous zoom stays. For example, setting 40 or 500 keeps the
                // constructor's 100, while setting 499 stores 499.
                if (value >= 50 && value < 500)
                    m_iDisplayZoom = value;
            }
        }
        /// <summary>
        /// There is no range check: Dilution defaults to 1, but zero or negative values are stored
        /// as given.
        /// </summary>
        public int Dilution
        {
            get { return m_iDilution; }
            set { m_iDilution = value; }
        }
        public COSensor COSensor
        {
            get { return m_COSensor; }
            set { m_COSensor = value; }
        }
        public bool SendEMail
        {
            get { return m_bSendEMail; }
            set { m_bSendEMail = value; }
        }
        public string EmailSender
        {
            get { return m_strEmailSender; }
            set { m_strEmailSender = value; }
        }
        public string EmailRecipient
        {
            get { return m_strEmailRecipient; }
            set { m_strEmailRecipient = value; }
        }
        public string SmtpServer
        {
            get { return m_strSmtpServer; }
            set { m_strSmtpServer = value; }
        }
        public string SmtpUserID
        {
            get { return m_strSmtpUserID; }
            set { m_strSmtpUserID = value; }
        }
        public string SmtpPassword
        {
            get { return m_strSmtpPassword; }
            set { m_strSmtpPassword = value; }
        }
        public bool UseAuthentification
        {
            get { return m_bUseAuthentification; }
            set { m_bUseAuthentification = value; }
        }
        public int TimeFreshAir
        {
            get { return m_iTimeFreshAir;}
            set { m_iTimeFreshAir = value;}
        }
        public int TimeRestartPump
        {
            get { return m_iTimeRestartPump;}
            set { m_iTimeRestartPump = value;}
        }
        public int TimeCompare
        {
            get { return m_iTimeCompare;}
            set { m_iTimeCompare = value;}
        }
        /// <summary>
        /// The getter returns the stored array reference, so changes to its elements are visible
        /// through this object.
        /// </summary>
        public string[] DisplayChannels
        {
            get { return m_strDisplayChannels;}
            set { m_strDisplayChannels = value;}
        }
        /// <summary>
        /// The getter returns the stored list itself, so a caller's changes to it alter this
        /// configuration.
        /// </summary>
        public List<ElnoRex.Obbera350.CellTypes> CellsFound
        {
            get { return m_listCellsFound; }
            set { m_listCellsFound = value; }
        }
        public ElnoRex.Obbera350.MessboxChannel[] MessboxChannels1
        {
            get { return m_messboxChannels1; }
            set { m_messboxChannels1 = value; }

        }
        public ElnoRex.Obbera350.MessboxChannel[] MessboxChannels2
        {
            get { return m_messboxChannels2; }
            set { m_messboxChannels2 = value; }
        }
        /// <summary>
        /// Gibt an ob auf dem Modul der Experten- oder Anwendermodus aktiviert ist.
        /// </summary>
        public bool ExpertMode
        {
            get { return m_bExpertMode; }
            set { m_bExpertMode = value; }
        }
        #endregion
    }
}
