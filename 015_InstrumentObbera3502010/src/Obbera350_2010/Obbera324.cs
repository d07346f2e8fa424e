using System;
using System.Reflection;
using System.Diagnostics;
using SydaTia.Log;
using DalmeRex;

namespace ElnoRex.Obbera350_2010
{
	#region Obbera324 class

	/// <summary>
	/// Implconstion of a obbera 324 instrument.
	/// </summary>
	public class Obbera324 : Device
	{
        #region Fields
        private bool disposed;
        private int m_iSerialNumber;
        private Obbera350Connection m_connection324;
        private Configuration m_configuration;
        private Connection m_connection;
        private Storage m_storage;
        private Sensor m_sensor;
        private IPrinter m_printer;
        private Online m_online;
        private bool m_bLogCommunication;
        private Settings m_settings;
        private Fuel m_fuel;
        private ErrorLogEntry m_error;
        #endregion Fields

        #region Constructor
		/// <summary>
		/// Creates a new obbera 324 object
		/// </summary>
		/// <param name="bLogCommunication">true if communication should be logged</param>
        /// <param name="iSerialNumber">serial number as specified in planned object</param>
        public Obbera324(Obbera350Connection connection324, bool bLogCommunication) : this(connection324, bLogCommunication, 0) { }

        /// <summary>
        /// The settings object is built first and handed to every component, so all of them share
        /// one state. A null connection fails at the Type check, after the components already
        /// exist.
        /// </summary>
        public Obbera324(Obbera350Connection connection324, bool bLogCommunication, int iSerialNumber)
		{
            m_iSerialNumber = iSerialNumber;
            m_settings = new Settings(this);
            m_connection = new Connection(m_settings);
            m_configuration = new Configuration(m_settings);
            m_sensor = new Sensor(m_settings);
            m_printer = new Printer(m_settings);
            m_online = new Online(m_settings);
            m_storage = new Storage(m_settings);
            m_fuel = new Fuel(m_settings);
            m_error = new ErrorLogEntry(m_settings);
            // This has to come after the Fuel component is created, because the settings hold a
            // reference to that same instance.
            m_settings.Fuel = m_fuel;


            m_connection324 = connection324;

			m_bLogCommunication = bLogCommunication;
            // Only IRDA is kept as it is; every other connection type is mapped to USB.
            if (connection324.Type == Obbera350ConnectionType.IRDA)
            {
                m_settings.Connection.Type = Obbera350ConnectionType.IRDA;
            }
            else
            {
                m_settings.Connection.Type = Obbera350ConnectionType.USB;
            }
			// The local console logger is attached only when logging was requested. Otherwise
			// LogCommunication keeps whatever value the settings start with.
			if (bLogCommunication)
			{
				m_settings.LogCommunication = bLogCommunication;
				LogMessage += new LogEvent(OnLogLocal);
			}
		}
        #endregion Constructor

        #region De-/Connection

        /// <summary>
        /// Connects to the instrument.
        /// </summary>
        public override void Connect()
		{
            m_connection.Connect(DeviceFamily.obbera350_2010, m_iSerialNumber, 0);
		}
        
        /// <summary>
		/// Checks if this device is still alive by doing some "harmless" function.
		/// </summary>
		/// 
		public override void IsAlive()
        {
            // IsAlive returns nothing, so a failure in either step shows up only as an exception
            // thrown to the caller.
            int iSubDevice = m_configuration.SubDeviceType;
            m_settings.SetDeviceMode(E_DEVICE_MODE.SLAVE);

        }

		/// <summary>
		/// Disconnects this device.
		/// </summary>
		public override void Disconnect()
		{
            // The cached configuration, storage, fuel and settings data are cleared before the
            // link closes, so nothing cached survives into the next connection.
            ResetCaches();

            m_connection.Disconnect();
        }

        private void ResetCaches()
        {
            OnLogMessage(LogType.DebugVerbose, 0, "Resetting all caches");
            m_configuration.Reset();
            m_storage.Reset();
            m_fuel.Reset();
            m_settings.Reset();
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    // The instrument is disconnected only on an explicit dispose, never from a
                    // finalizer. The finally block still runs the base cleanup if Disconnect
                    // throws.
                    if (disposing)
                        this.Disconnect();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
        #endregion De-/Connection

        #region Device

        /// <summary>
        /// Returns the model name of the illustration object.
        /// </summary>
        public override string Name
        {
            get { return "obbera 324"; }
        }
        
        /// <summary>
        /// Returns the serial number.
        /// </summary>
        public override string SerialNumber
        {
            get 
            {
                // This is the number reported over the connection, which may differ from the
                // serial number passed to the constructor (0 by default).
                return m_connection.ActualSerialNumber;
            }
        }
        /// <summary>
        /// Gets the battery capacity in %
        /// </summary>
        public override int BatteryCapacity
        {
            get
            {
                return m_configuration.AccuInfo.bCapacity;
            }
        }

        /// <summary>
        /// Gets / sets the device name stored in the instrument.
        /// </summary>
        public override string DeviceName
        {
            get { return m_connection.DeviceName; }
            set { m_connection.DeviceName = value; }
        }

        /// <summary>
        /// Returns the device type of the illustration object.
        /// </summary>
        public override DeviceType DeviceType
        {
            get { return DeviceType.obbera324; }
        }


        #region Date and time

        /// <summary>
        /// Gets / sets current date and time of the obbera 324.
        /// </summary>
        public override DateTime DateTime
        {
            get { return m_configuration.DateTime; }
            set { m_configuration.DateTime = value; }
        }

        public override void SynchronizeTime()
        {
            // Local time is sent, not UTC.
            DateTime = System.DateTime.Now;
        }
        #endregion Date and time
        
        /// <summary>
		/// Gets the firmware version.
		/// </summary>
		public string FirmwareVersion
		{
            get { return m_settings.FirmwareVersion; }
		}

		/// <summary>
		/// Gets the date of the firmware.
		/// </summary>
        public DateTime FirmwareDate
        {
            get { return m_settings.FirmwareDate; }
        }

		#region Country

		/// <summary>
		/// Sets / gets the language country sent to the instrument.
		/// </summary>
		public virtual Country350_2010 Country
		{
            get { return m_configuration.Country; }
            set { m_configuration.Country = value; }
		}

		#endregion // Country

		#region Maintenance information

		/// <summary>
		/// Gets the last service date.
		/// </summary>
        public DateTime LastServiceDate
        {
            get { return m_configuration.LastServiceDate; }
		}

		/// <summary>
		/// Gets the operating hours.
		/// </summary>
        public float OperatingHours
		{
            get { return m_configuration.OperatingHours; }	
		}

        #endregion // Maintenance information


        #region Online
        /// <summary>
		/// Gets the configuration for online measurement.
		/// </summary>
		/// <returns>an array with the short names of each online column</returns>
		public override string[] ReadOnlineConfiguration()
		{
			return m_online.ReadOnlineConfiguration();
        }

        public override int[] ReadOnlineNormIDs()
        {
            return m_online.ReadOnlineNormIDs();
        }

		/// <summary>
		/// Gets the online values.
		/// </summary>
        /// <returns>existing amount of online values according to active norm</returns>
		public override string[] ReadOnlineValues()
		{
            // The fresh air flag is set before every read, so it is always true when values are
            // requested through this method.
            m_online.OnlineValuesFreshAir = true;
			return m_online.ReadOnlineValues();
        }

		/// <summary>
		/// Gets minimum allowed cycle for periodical online measurement in sec.
		/// </summary>
		public override int GetMinOnlineCycle()
		{
			// The value is in seconds, so periodic online reads may run at most once per second.
			return 1;
        }

		/// <summary>
		/// Starts online mode.
		/// </summary>
		public override void StartOnline()
		{
            m_online.Start();
		}

		/// <summary>
		/// Stops online mode.
		/// </summary>
		public override void StopOnline()
		{
            m_online.Stop();
		}

		/// <summary>
		/// Dummy function, doesn't do anything. There is no online "phase", whatever this may be.
		/// </summary>
		public override void SetOnlinePhase(int iPhase)
		{
		}

		/// <summary>
		/// Queries and logs the state of the control application.
		/// </summary>
		/// <returns>true</returns>
		public override bool IsOnlineReady()
        {
            m_settings.Device.OnLogMessage(LogType.DebugVerbose, 0, "entering IsOnlineReady");
            
            byte bResult = 0;
            int iError;

            // The driver call and its logging hold the lock on the device object, so they cannot
            // interleave with other code that locks the same object.
            lock (m_settings.Device)
            {
                // The value is reset inside the lock so every query starts from 0.
                bResult = 0;
                iError = DriverObbera350_2010.OBBERA350SPI_GetCtrlApp(m_settings.DeviceID, ref bResult);
                Helper2010.HandleError(iError, "GetCtrlApp", m_settings.Device);

                // The control application state is only logged. The method returns true whatever
                // state is reported.
                m_settings.Device.OnLogMessage(LogType.DebugVerbose, 0, "other state is " + (E_CTRL_APPS)bResult);
            }

            m_settings.Device.OnLogMessage(LogType.DebugVerbose, 0, "leaving IsOnlineReady");
            return true;
		}

        /// <summary>
        /// Returns whether the instrument is currently performing any measurement.
        /// </summary>
        public virtual bool IsPerformingAnyMeasurements()
        {
            return m_settings.IsPerformingAnyMeasurements();
        }
        
        #endregion //Online

        #region Error

        public override ErrorState[] GetErrorState()
        {
            return m_error.GetErrorState();
        }
        #endregion  // Error

        #region Online Options
        public override bool HasOnlineOptions()
        {
            // This instrument never offers online options.
            return false;
        }

        public override int AdditionalOnlineDigits
        {
            get { return m_online.AdditionalOnlineDigits; }
            set { m_online.AdditionalOnlineDigits = value; }
        }
        #endregion // Online Options
        #region Protocols



        #region Location

        /// <summary>
        /// Returns the maximum number of locations this instrument 
        /// is allowed to have.
        /// </summary>
        public override int MaxAllowedLocations
        {
            // This is a fixed upper limit for the obbera 324.
            get { return 400; }
        }

        /// <summary>
		/// Creates new locations on the obbera 324.
		/// </summary>
		/// <param name="locations">the array of locations</param>
		public override void LoadLocations(LocationDescr[] locations)
        {
            m_storage.LoadLocations(locations);
        }

        /// <summary>
        /// Gets the whole locations from instrument
        /// </summary>
        /// <returns></returns>
        public override LocationDescr[] GetAllLocations()
        {
            return m_storage.GetAllLocations();
        }
        

        /// <summary>
        /// Removes location on obbera 324.
        /// </summary>
        /// <param name="strLocations">names of locations to delete '\0' separated</param>
        public override void RemoveLocations(string[] strLocations)
        {
            m_storage.RemoveLocations(strLocations);
        }

        /// <summary>
        /// Changes active location of instrument
        /// </summary>
        /// <param name="location">Location to set as active location</param>
        public override void ChangeLocation(LocationDescr location)
        {
            m_storage.ChangeLocation(location);
        }
        /// <summary>
        /// Gets / sets the location which is currently selected at the instrument.
        /// </summary>
        public LocationDescr ActiveLocation
        {
            get { return m_storage.ActiveLocation; }
            set { m_storage.ActiveLocation = value; }
        }

        #endregion Location

        public override Protocols Protocols
        {
            get { return m_storage.Protocols; }
        }

        /// <summary>
        /// Gets the protocol text of a given protocol.
        /// </summary>
        /// <param name="protocol">specification of protocol to be read</param>
        /// <returns>text of printout</returns>
        /// <remarks>
        /// This functionality is specific to the obbera 324, because it is
        /// independant from the presetting specification.
        /// </remarks>
        public override string ReadProtocol (Protocol protocol)
        {
            return m_storage.ReadProtocol (protocol);
        }

        /// <summary>
        /// Deletes a certain measurement / test.
        /// </summary>
        /// <param name="protocol">specification of measurement to be deleted</param>
        public override void DeleteProtocol(Protocol protocol)
        {
            m_storage.RemoveProtocol(protocol);
        }

        #endregion // Protocols
        #region Debug methods
        /// <summary>
		/// Logs the message
		/// </summary>
		/// <param name="sender">the sender</param>
		/// <param name="logEvent">the log event arguments</param>
		private void OnLogLocal(object sender, LogEventArgs logEvent)
		{        
            if (logEvent != null)
			{
				StackTrace oStackTrace = new StackTrace();
				// Frame 0 is this handler and frame 1 is the method that raised the event, so
				// frame 2 names the method that wrote the log entry.
				StackFrame oStackFrame = oStackTrace.GetFrame(2);
				MethodBase oMethodBase = oStackFrame.GetMethod();
				Console.WriteLine(logEvent.DateTime + oMethodBase.Name + "(): " + logEvent.Text);
			}
		}

        #endregion Debug methods
        #endregion Device
        #region Printer

        public override void ThrowError(DeviceError deviceError, string strDescription)
        {
            // Every step runs before the base call, so the caches are cleared and the instrument
            // log is copied even though the base call raises the error.
            OnLogMessage(LogType.Error, 0, "throwing error as called by " + Helper2010.GetCallingMethodName());
            // Cached data is dropped after an error so that it is not reused later.
            ResetCaches();
            m_settings.CopyObbera350LogToSystemLog();
            base.ThrowError(deviceError, strDescription);
        }
        /// <summary>
        /// Implconstion of IDeviceOption.Printer.
        /// </summary>
        public IPrinter Printer
        {
            get { return m_printer; }
            private set { m_printer = value; }
        }
        #endregion Printer

        /// <summary>
        /// Deletes everything from the internal memory.
        /// </summary>
        public void DeleteMemory()
        {
            // This clears the whole internal memory, not just one location or protocol.
            m_storage.Wipe();
            


        }
        /// <summary>
        /// Enables the MSD mode.
        /// In this mode, the device does not report any errors anymore.
        /// </summary>
        public override void EnableMSD()
        {
            // Once MSD mode is on, the device no longer reports errors.
            m_storage.EnableMSD();
        }
    }
    #endregion Obbera324 class
}
