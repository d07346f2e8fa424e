using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SydaTia;
using SydaTia.Log;
using DalmeRex;
using ElnoRex;
using NValidate.Framework;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>
    /// The new obbera350
    /// </summary>
    public class Obbera350_2010 : Device
    {

        #region Private members:   definition

        // members for sub-properties, sub-methods, managers, etc.
        private Settings m_settings;
        private Configuration m_configuration;
        private Connection m_connection;
        private Online m_online;
        private Storage m_storage;
        private Fuel m_fuel;
        private Sensor m_sensor;
        private MeasProg m_measprog;
        private IDilutive m_dillution;
        private IPrinter m_printer;
        private bool m_disposed;
        private bool m_bTakeSerialNumberBT;
        private BeforeAfterCatMeasProg m_beforeAfterCat;
        private Analog m_analog;
        private const int LENGTH_OF_SERIAL_NUMBER = 10;
        private ErrorLogEntry m_error;

        #endregion

        #region Constructor and destructor


        public Obbera350_2010(Obbera350Connection connection350_2010, bool bLogCommunication)
        {
            // create object intances for our sub-objects and interface-based members, that should be recreated in case of reconnect
            m_settings = new Settings(this);
            // Every sub-object shares the same Settings instance, so a connection or CanID change
            // made through one of them is seen by all.
            m_connection = new Connection(m_settings);
            m_configuration = new Configuration(m_settings);
            m_online = new Online(m_settings);
            m_storage = new Storage(m_settings);
            m_measprog = new MeasProg(m_settings);
            m_fuel = new Fuel(m_settings);
            m_dillution = new Dilution350_2010(m_settings);
            m_sensor = new Sensor(m_settings);
            m_printer = new Printer(m_settings);
            // The fuel manager is also exposed through the shared settings, alongside being passed
            // to the CAT manager on the next line.
            m_settings.Fuel = m_fuel;
            m_beforeAfterCat = new BeforeAfterCatMeasProg(m_settings, m_storage, m_measprog, m_configuration, m_fuel);
            m_analog = new Analog(m_settings, m_configuration);
            m_error = new ErrorLogEntry(m_settings);
            
            // assign our general instrument properties
            m_settings.Connection = connection350_2010;
            if (bLogCommunication)
            {
                m_settings.LogCommunication = bLogCommunication; // needed cause EmUsb->alreadyconnected->getserialnumber already uses the flag
                // The console echo is only attached when communication logging is requested.
                // Without it, messages go only through the base logging.
                LogMessage += OnLogLocal;
            }

            // By default the serial number is read per messbox unless only one messbox is present.
            TakeSerialNumberBT = false;
            
        }

        /// <summary>
        /// Disconnects from the device and releases the resources.
        /// </summary>
        /// <param name="disposing">True if called from Dispose()</param>
        protected override void Dispose(bool disposing)
        {
            // m_disposed is set only after Disconnect returns. If Disconnect throws, a later
            // Dispose call tries to disconnect again.
            if (!m_disposed)
            {
                try
                {
                    Disconnect();
                    m_disposed = true;
                }
                finally
                {
                    // The base class is disposed even when Disconnect throws.
                    base.Dispose(disposing);
                }
            }
        }
        #endregion

        #region ElnoRexs IDevice Implementation

        /// <summary>
        /// Returns the connection used to access this device
        /// </summary>
        public Obbera350Connection Connection
        {
            get { return m_settings.Connection; }
            set
            {
                // A null connection is rejected here. The constructor assigns its argument without
                // this check.
                NValidate.Framework.Demand.That(value, "value for Connection").IsNotNull();
                m_settings.Connection = value;
            }
        }

        /// <summary>
        /// Reports the connection quality if bluetooth is used. 
        /// </summary>
        public override SignalQuality ConnectionQuality
        {
            get { return m_settings.ConnectionQuality; }
        }


        /// <summary>
        /// Returns the configured Messbox of this device.
        /// </summary>
        public virtual Messboxes Messboxes
        {
            get { return m_settings.Messboxes; }
        }

        /// <summary>
        /// the protocols stored on the device.
        /// </summary>
        public override Protocols Protocols
        {
            get { return m_storage.Protocols; }
        }

        /// <summary>
        /// The interface for controlling Dilution
        /// </summary>
        public override IDilutive Dilution
        {
            get { return m_dillution; }
        }




        #endregion

        #region ElnoRexs ILocationManager implementation

        /// <summary>
        /// Specify to return all loaded Locations
        /// </summary>
        /// <returns></returns>
        public override LocationDescr[] GetAllLocations()
        {
            return m_storage.GetAllLocations();
        }

        /// <summary>
        /// Change the location type (ObberaIAQ, ...) for a specific location, which must be loaded into the device.
        /// The client must set the new location type before calling.
        /// </summary>
        /// <param name="locationSource">The location, whose locationtype must be changed</param>
        public override void ChangeLocation(LocationDescr locationSource)
        {
            m_storage.ChangeLocation(locationSource);
        }


        /// <summary>
        /// Load given locations onto device
        /// </summary>
        /// <param name="locations">List of locations to load onto instrument</param>
        public override void LoadLocations(LocationDescr[] locations)
        {
            m_storage.LoadLocations(locations);
        }

        /// <summary>
        /// removes given locations from device
        /// </summary>
        /// <param name="strLocations">Location which should be removed from device</param>
        public override void RemoveLocations(string[] strLocations)
        {
            m_storage.RemoveLocations(strLocations);

        }

        /// <summary>
        /// Gets or Set the currently loaded Location used for online and measurements
        /// </summary>
        public LocationDescr ActiveLocation
        {
            get { return m_storage.ActiveLocation; }
            set { m_storage.ActiveLocation = value;  }
        }



        #endregion

        #region ElnoRexs IVersion implementation

        /// <summary>
        /// Get current firmware version
        /// </summary>
        /// <returns>Firmware of device</returns>
        public virtual string FirmwareVersion
        {
            get { return m_settings.FirmwareVersion; }
        }


        /// <summary>
        /// Get the creation date of the currently loaded firmware.
        /// </summary>
        public virtual DateTime FirmwareDate
        {
            get { return m_settings.FirmwareDate; }
        }


        #endregion



        #region ElnoRexs IDateTime and program action implementation

        /// <summary>
        /// Gets or sets the date and time of the device.
        /// </summary>
        public override DateTime DateTime
        {
            get { return m_configuration.DateTime; }
            set { m_configuration.DateTime = value; }
        }

        /// <summary>
        /// Sets the device time to the current time of this computer.
        /// </summary>
        public override void SynchronizeTime()
        {
            // Uses the local time of this computer, not UTC.
            DateTime = System.DateTime.Now;
        }

        /// <summary>
        /// Sets the action for the active measurement program.
        /// Before/after CAT programs are handled by the before/after CAT manager.
        /// </summary>
        public virtual ProgAction350 ProgAction
        {
            set
            {
                // The route is chosen by the measurement type of the currently active program. CAT
                // flue-gas programs go to the before/after CAT manager and all others go to the
                // program manager. The lookup uses m_measprog directly, so it does not trigger the
                // deactivation done in GetLoggerPgm.
                if (m_measprog.GetLoggerPgm(m_measprog.Active).SubMeasType.eMeasType == E_MEAS_TYPE.MEAS_FLUEGAS_CAT)
                {
                    m_beforeAfterCat.SetAction(value);
                }
                else
                {
                    m_measprog.SetActiveAction(value);
                }
            }
        }


        #endregion


        #region ElnoRexs ILogger implementation + helper methods

        
        /// <summary>
        /// returns the current Programm State
        /// </summary>
        public virtual ProgramState ProgramState { get { return m_settings.GetMeasProgState(); } }



        #endregion



        #region ElnoRexs IAddress implementation

        /// <summary>
        /// Get device name
        /// </summary>
        public override string DeviceName
        {
            get { return m_connection.DeviceName; } 
            set { m_connection.DeviceName = value; }
        }

        /// <summary>
        /// Gets or sets the Field Bus Address (range from 1 to 250)
        /// </summary>
        public virtual int CanID
        {
            get { return m_settings.CanID; }
            set { m_settings.CanID = value; }
        }



        #endregion


        #region ElnoRexs IDeviceType implementation. and for DA 350.HA (obbera 316, etc)

        /// <summary>
        /// Get the type of connected devices
        /// </summary>
        public override DeviceType DeviceType
        {
            get { return m_settings.DeviceType; }
        }

        /// <summary>
        /// Used for DA 350 in obbera 360 
        /// Get or set the actual BusAddress
        /// </summary>
        public virtual int BusAddress
        {
            get { return this.CanID; }
            set
            {
                m_connection.BusAddress = value;
            }
        }

        #endregion



        #region Fuel

        /// <summary>
        /// Returns the names of the fuels on the device.
        /// </summary>
        /// <returns>Array of fuel names</returns>
        public virtual string[] GetFuelTexts()
        {
            return m_fuel.GetFuelNames();
        }

        /// <summary>
        /// Gets or sets the list of fuels on the device.
        /// </summary>
        public virtual FuelData350_2010[] FuelList
        {
            get { return m_fuel.FuelList; }
            set { m_fuel.FuelList = value; }
        }

        /// <summary>
        /// Returns the details of the currently selected fuel.
        /// </summary>
        /// <returns>Data of the current fuel</returns>
        public virtual FuelData350_2010 GetCurrentFuelInfo()
        {
            ushort fuelId = m_fuel.GetCurrentFuelId();
            return m_fuel.GetFuelDetails(fuelId, fuelId);
        }

        #endregion



        #region ElnoRexs ISensor implementation

        /// <summary>
        /// Set new cutoff value for defined sensor.
        /// </summary>
        /// <param name="iSensor">Sensor for changing cutoff value</param>
        /// <param name="fNewValue">New cutoff value</param>
        public virtual void SetSensorCutOff(int iSensor, float fNewValue)
        {
            m_sensor.SetCutOff(iSensor, fNewValue);
        }

        /// <summary>
        /// Get last recalibration value for defined sensor type.
        /// </summary>
        /// <param name="cellType">Required sensor. </param>
        /// <param name="dilutionFlag">Dilution flag</param>
        /// <param name="unitSensor">Return value unit.</param>
        /// <returns>Value of requested sensor recalibration</returns>
        public virtual SensorRecalValue GetSensorRecalValue(CellTypes cellType, bool dilutionFlag, Einheit unitSensor)
        {
            return m_sensor.GetSensorRecalValue(cellType, dilutionFlag, unitSensor);
        }

        /// <summary>
        /// Set sensor recalibration value for choosing sensor.
        /// </summary>
        /// <param name="cellType">Required sensor</param>
        /// <param name="fSoll">Target sensor value</param>
        /// <param name="fIst">Actual sensor value</param>
        /// <param name="byMode">Required calibration mode</param>
        public virtual void SetSensorRecalData(CellTypes cellType, float fSoll, float fIst, byte byMode)
        {
            m_sensor.SetSensorRecalData(cellType, fSoll, fIst, byMode);
        }

        /// <summary>
        /// Get calibration info for required sensor type
        /// </summary>
        /// <param name="cellType">Required sensor</param>
        /// <returns></returns>
        public SensorCalData350 GetCalibrationData(CellTypes cellType) {return m_sensor.GetCalibrationData(cellType);}

        /// <summary>
        /// Temperature states and latching temperature value for IR sensor CO2
        /// </summary>
        /// <returns>TRUE if IR is dirty</returns>
        public bool IsCO2IRDirty() {return m_sensor.IsCO2IRDirty();}

        /// <summary>
        /// Inputs cross adjustment for sensor CO2 IR with given coefficient
        /// </summary>
        /// <param name="iPosition">Coefficient position</param>
        /// <param name="nCoeffIndex">Coefficient index</param>
        /// <param name="fValue">Required value</param>
        public void DoCrossAdjustement(int iPosition, int nCoeffIndex, float fValue) { m_sensor.DoCrossAdjustement(iPosition, nCoeffIndex, fValue); }
      
        #endregion



        #region ElnoRexs IZeroingProgress implementation

        /// <summary>
        /// Returns Sensor given for certain position in DA350 device.
        /// </summary>
        /// <returns>Array of required sensors</returns>
        public virtual Sensor350_2010[] GetSensorData() {return m_sensor.GetSensorData();}

        /// <summary>
        /// Returns or sets related negative values for active sensor for given position in DA350.
        /// </summary>
        public bool GetSensorNegativeValues
        {
            get { return m_sensor.GetSensorNegativeValues; }
            set { m_sensor.GetSensorNegativeValues = value; }
        }

        /// <summary>
        /// Get the name of a physical unit
        /// </summary>
        /// <param name="uUnit">Unit</param>
        /// <returns>Full unit designation</returns>
        public string GetUnitName350(int uUnit)
        {
            return IdToString.GetUnit(this.DeviceType, (uint)uUnit);
        }



        #endregion

        #region ElnoRexs IPrint implementation

        /// <summary>
        /// Get the number of printing texts for current instrument type
        /// </summary>
        /// <returns>Number of printing texts</returns>
        public override int GetPrintTextNumber()
        {
            return m_printer.GetPrintTextNumber();
        }

        /// <summary>
        /// Get the designated printing text
        /// </summary>
        /// <param name="iLine">Index number of the printing text</param>
        /// <returns>Content of the printing text</returns>
        public override string GetPrintText(int iLine)
        {
            return m_printer.GetPrintText(iLine);
        }

        /// <summary>
        /// Set any printing text
        /// </summary>
        /// <param name="iLine">Index number of the printing text</param>
        /// <param name="strText">Content of the printing text</param>
        public override void SetPrintText(int iLine, string strText)
        {
            m_printer.SetPrintText(iLine, strText);
        }

        #endregion

        #region ElnoRexs IIdentInformation implementation

        /// <summary>
        /// Get the number of identification types displayed by the device
        /// </summary>
        /// <returns>Number of all identification types</returns>
        public virtual IdentInfo350_2010[] GetIdentInfo()
        {
            return m_configuration.GetIdentInfo();
        }

        #endregion

        #region ElnoRexs IAnalog implementation

        /// <summary>
        /// SMSD0000475469: Analog Channels are loaded into this Messbox Object
        /// </summary>
        public virtual AnalogChannel[] AnalogChannels
        {
            get
            {
                return m_analog.AnalogChannels;
            }
            set
            {
                m_analog.AnalogChannels = value;
            }
        }

        /// <summary>
        /// Returns an array of online Channels for the analog out of given Messbox
        /// </summary>
        /// <param name="box">Messbox to read from</param>
        /// <returns></returns>
        public virtual OnlineChannel[] GetAnalogOutChannels(Messbox box)
        {
            return m_analog.GetAnalogOutChannels(box);
        }


        #endregion

        #region ElnoRexs IErrorState implementation

        /// <summary>
        /// Reads a list of actual error messages
        /// </summary>
        /// <returns>Error messages</returns>
        public override ErrorState[] GetErrorState()
        {
            return m_error.GetErrorState();
        }

        #endregion

        #region ElnoRexs IOnlineOptions implementation

        /// <summary>
        /// Create a panel containing the controls needed to configer the online settings specific to this instrument.
        /// </summary>
        /// <returns>New instance of Panel-class</returns>
        public override Panel CreateOnlineOptionsPanel()
        {
            return m_online.CreateOnlineOptionsPanel();
        }

        #endregion


       #region Public and Internal members (and their private helper methods)


        #region public methods

        #region public connection methods

        /// <summary>
        /// Raised when the connection state of the device changes.
        /// </summary>
        public event EventHandler ConnectionChanged;

        /// <summary>
        /// Kind of delegate for raising a ConnectionChanged event
        /// </summary>
        internal void OnConnectionChanged()
        {
            // Without subscribers the event is skipped.
            if (ConnectionChanged != null)
                ConnectionChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Connects to an instance of the device. 
        /// Th instance is specified by the Obbera350Connection-Object provided in the ctor.
        /// </summary>
        public override void Connect()
        {
            // The state is captured first so that ConnectionChanged is raised only when Connect
            // actually changed it. Calling Connect on an already connected device raises nothing.
            bool wasConnected = Connected;
            m_connection.Connect(DeviceFamily.obbera350_2010, 0, 0);
            if (this.Connected != wasConnected)
                OnConnectionChanged();
        }


        /// <summary>
        /// Disconnects from the device.
        /// </summary>
        public override void Disconnect()
        {
            // Captured before disconnecting, for the same reason as in Connect.
            bool wasConnected = Connected;
            m_connection.Disconnect();
            if (wasConnected != this.Connected)
                OnConnectionChanged();

            // Caches are cleared on every Disconnect, even when the device was not connected. If
            // m_connection.Disconnect throws, this line is not reached.
            ResetCaches();
        }

        /// <summary>
        /// Aksks all main sub-objects to reset their cached data.
        /// This is called with a reference to this class, when the device is disconnected (intentially or caused by Error).
        /// Each subobject (Config, Storage, Settings) then removes their local cache.
        /// </summary>
        private void ResetCaches()
        {
            // The caches are reset in a fixed order: configuration, storage, settings, measurement
            // programs, fuel.
            OnLogMessage(LogType.DeviceCommunication, 0, "Resetting all caches as called by " + Helper2010.GetCallingMethodName());
            m_configuration.Reset();
            m_storage.Reset();
            m_settings.Reset();
            m_measprog.Reset();
            m_fuel.Reset();
        }

        /// <summary>
        /// Checks if the instrument is still connected. Raises an exception if not.
        /// </summary>
        public override void IsAlive()
        {
            m_settings.Device.OnLogMessage(LogType.RuntimeInfo, 0, "entering IsAlive()");

            // While the device is restarting, no check is made and no error is raised, so a
            // restart is not reported as a lost connection.
            if (!m_settings.IsCurrentlyRestarting)
            {
                // IF we are direct connected or the CanID field is not filled at this point, we just the check the asset thingy
                if (m_settings.IsConnectedViaCanCaseXL && Helper2010.IsValidCanId(m_settings.CanID))
                {
                    // Saved because the loop points m_settings.CanID at each CCXL messbox in turn
                    // so that each one gets its own connection check.
                    int actualCanId = m_settings.CanID;
                    // check all aseet device
                    foreach (Messbox messbox in m_settings.Messboxes.Values)
                    {
                        // only check CCXL devices (obbera 360, ... )
                        if (messbox.DeviceType == DeviceType.CCXL)
                        {
                            m_settings.CanID = messbox.CanID;
                            CheckIfIsAlive();
                        }
                    }
                    // Puts back the CanID that was current before the per-messbox checks.
                    m_settings.CanID = actualCanId;
                }
                else
                {
                    CheckIfIsAlive();
                    
                }
            }
            m_settings.Device.OnLogMessage(LogType.RuntimeInfo, 0, "leaving IsAlive()");
        }

        private void CheckIfIsAlive()
        {
            if (!m_connection.IsConnected())
            {
                m_settings.Device.OnLogMessage(LogType.RuntimeInfo, 0, "CheckIfIsAlive: *** is not connected ****");
                // Calls the base ThrowError, not the override in this class. The log copy and the
                // cache reset done by that override are therefore skipped here.
                base.ThrowError(DeviceError.ConnectionLost);
            }
            m_settings.Device.OnLogMessage(LogType.RuntimeInfo, 0, "CheckIfIsAlive: OK");
        }

        /// <summary>
        /// Retrieves the Connection State
        /// </summary>
        public virtual bool Connected
        {
            // Being connected is judged only by whether the settings hold a valid device id. The
            // line to the instrument is not contacted.
            get { return m_settings.HasValidDeviceId(); }
        }

        /// <summary>
        /// Sets the Setting for Active USB/ Bluetooth Baud rate for the instrument. 19200 = SlowRate, 115200 = Fastrate. Default is slow.
        /// </summary>
        public bool FastBusVelocity
        {
            get { return m_connection.FastBusVelocity; }
            set { m_connection.FastBusVelocity = value; }
        }

        #endregion

        #region public online methods

        /// <summary>
        /// Retrieves the minimal CycleTime that can be configured for online.
        /// </summary>
        /// <returns>A value in seconds.</returns>
        public override int GetMinOnlineCycle()
        {
            return m_online.GetMinOnlineCycle();
        }


        /// <summary>
        /// Retrieves if it is currently allowed to start Online.
        /// </summary>
        /// <returns>If true </returns>
        public override bool IsOnlineReady()
        {
            return m_online.IsOnlineReady();
        }


        /// <summary>
        /// Retrieves if the device is currently running any online operation.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsOnlineRunning()
        {
            return m_online.IsActive;
        }

        /// <summary>
        /// Gets or sets the number of additional online digits
        /// </summary>
        public override int AdditionalOnlineDigits
        {
            set { m_online.AdditionalOnlineDigits = value; }
            get { return m_online.AdditionalOnlineDigits; }
        }

        /// <summary>
        /// Reads the online status and the availability of online columns from the active config.
        /// This information includes the current online status as a string and for all possible online values wether those values are present in the active Online Channels.
        /// </summary>
        ///<returns>
        /// An array holding flags and texts regarding the configured online values for active channel0-15.
        /// 0: Mode
        /// 1: Visible columns (Null, No, Min, Max1..3, O2, Current)
        /// 2: unit0
        /// 3: unit1
        /// 4: unit2
        /// 6: unit3
        ///</returns>
        public override string[] ReadOnlineConfiguration()
        {
            return m_online.ReadOnlineConfiguration();
        }

        /// <summary>
        /// Returns a array stating for each online sensor if it is active.
        /// The indizes equals the index of the sensors in the get status.
        /// </summary>
        /// <returns></returns>
        public override int[] ReadOnlineNormIDs()
        {
           return  m_online.ReadOnlineNormIDs();
        }

        /// <summary>
        /// Retrieves the online values of all configured channels.
        /// </summary>
        /// <returns></returns>
        public override string[] ReadOnlineValues()
        {
            return m_online.ReadOnlineValues();
        }

        /// <summary>
        /// Starts Online Measurement.
        /// </summary>
        public override void StartOnline()
        {
            m_online.Start();
        }

        /// <summary>
        /// Stops Online Measurement.
        /// </summary>
        public override void StopOnline()
        {
            m_online.Stop();
        }

        /// <summary>
        /// Retrieves if this device has online options.
        /// </summary>
        /// <returns>True if online options are available</returns>
        public override bool HasOnlineOptions()
        {
            return m_online.HasOnlineOptions();
        }

        /// <summary>
        /// Sets the current online phase.
        /// </summary>
        /// <param name="iPhase">The online phase</param>
        public override void SetOnlinePhase(int iPhase)
        {
            m_online.SetOnlinePhase(iPhase);
        }

        /// <summary>
        /// Gets or sets if online values are read during fresh air.
        /// </summary>
        public virtual bool OnlineValuesFreshAir
        {
            get { return m_online.OnlineValuesFreshAir; }
            set { m_online.OnlineValuesFreshAir = value; }
        }

        /// <summary>
        /// Returns the differential pressure value, if the device is in the corresponding measurement mode.
        /// </summary>
        /// <returns>The differential pressure value</returns>
        public virtual MeasVal GetPDiffVal()
        {
            MeasVal pDiffValue = new MeasVal();
            // The first online value is only read in the default MeasMode. In any other mode a
            // freshly constructed MeasVal comes back.
            if (this.MeasMode == default(MeasMode))
            {
                string[] onlineValues = m_online.ReadOnlineValues();
                // float.Parse uses the current culture. A non-numeric or empty first online value
                // throws here, and an empty array throws on the index.
                pDiffValue.Value = float.Parse(onlineValues[0]);
            }
            return pDiffValue;
        }
        
        #endregion

        public override string ReadProtocol(Protocol protocol)
        {
            return m_storage.ReadProtocol(protocol);
        }

        public override void DeleteProtocol(Protocol protocol)
        {
            m_storage.RemoveProtocol(protocol);
        }

        #region logging

        /// <summary>
        /// Used to be fired in order to log a device related message.
        /// Raises our own local event handler, if we have one.
        /// </summary>
        /// <param name="sender">The object that invoked this logevent.</param>
        /// <param name="logEvent">The logging arguments, that contain the message.</param>
        private void OnLogLocal(object sender, SydaTia.Log.LogEventArgs logEvent)
        {
            // A null event argument is ignored, not written.
            if (logEvent != null)
                Console.WriteLine(logEvent.DateTime + "," + logEvent.DateTime.Millisecond + Helper2010.GetCallingMethodName() + "(): " + logEvent.Text);
        }


        /// <summary>
        /// Use this to log a message.
        /// </summary>
        /// <param name="logType">The type of this log-entry</param>
        /// <param name="iNumber">A number related in some way to this log-entry</param>
        /// <param name="strText">The message that needs to be logged.</param>
        public override void OnLogMessage(LogType logType, int iNumber, string strText)
        {
            // SMSD0003202129: log the bt process id with each message, that is logged within a bt-session with obbera 350
            if (m_settings != null && m_settings.Connection.Type == Obbera350ConnectionType.Bluetooth)
                strText = strText + " with BTManager (" + SydaTia.Communication.Bluetooth.ProcessId + ")";
            
            base.OnLogMessage(logType, iNumber, strText);
        }

        #endregion



        #region ElnoRexs ILogger 

        /// <summary>
        /// Get the number of visible Logger programs. Only visible ones can be set from LogTool.
        /// </summary>
        /// <returns>Number of visible logger programs. </returns>
        public override int GetNumberOfLoggerPgms()
        {
            return m_measprog.GetNumberOfVisibleLoggerPgms();
        }

        /// <summary>
        /// Returns the Logger-programm at given index
        /// </summary>
        /// <param name="iPgm">Logger program index</param>
        /// <returns>Logger program at given index</returns>
        public override LoggerProgramme GetLoggerPgm(int iPgm)
        {
            LoggerProgramme2010 loggerPgm = m_measprog.GetLoggerPgm(iPgm);
            // A before/after CAT program that is still flagged active is checked against the CAT
            // manager. If it can no longer run, the active program on the device is switched to
            // inactive as a side effect of this getter, not only in the returned object.
            if (loggerPgm.IsBeforeAfterCat && loggerPgm.bIsActive) // SMSD0001439689: find out if we can still be active
            {
                bool canRun = m_beforeAfterCat.CanBeStarted();
                if (!canRun)
                {
                    // Writes to the device through m_measprog.Active.
                    ActivePrograme = Constants350.INACTIVE_MEASPROG_ID;
                    loggerPgm.bIsActive = false;
                }
            }
            return loggerPgm;
        }

        /// <summary>
        /// Sets the Logger-programm at given index on device
        /// </summary>
        /// <param name="iPgm">Logger program index</param>
        /// <param name="loggerPgm">Logger program</param>
        public override void SetLoggerPgm(int iPgm, LoggerProgramme loggerPgm)
        {
            m_measprog.SetLoggerPgm(iPgm, loggerPgm);
        }

        /// <summary>
        /// sets the user goon flag to ready for starting of measurement
        /// </summary>
        public void SetUserGoOn()
        {
            m_measprog.SetUserGoOn();
        }
            

        /// <summary>
        /// Get the upperbound for Logger programs.
        /// </summary>
        public static LoggerProgramme2010 UpperProgBounds { get { return MeasProg.UpperBounds; } }

        /// <summary>
        /// Get the lower bound for Logger programs.
        /// </summary>
        public static LoggerProgramme2010 LowerProgBounds { get { return MeasProg.LowerBounds; } }

        /// <summary>
        /// Gets or sets the active programme index.
        /// </summary>
        public int ActivePrograme
        {
            get { return m_measprog.Active; }
            set { m_measprog.Active = value; }
        }

        /// <summary>
        /// Activate before/after CAT program
        /// </summary>
        /// <param name="iProgramIndex">The index of the program</param>
        /// <param name="thisBeforeAfter">After Cat or Before Cat</param>
        /// <param name="iOtherCanId">CAN-Id of other instrument</param>
        public void ActivateBeforeAfterCat(int iProgramIndex, BeforeAfterCat thisBeforeAfter, int iOtherCanId)
        {
            m_beforeAfterCat.Activate(iProgramIndex, thisBeforeAfter, iOtherCanId);
        }

        /// <summary>
        /// Synchronized active afs locations.
        /// !Must be the afs location for startup from master.
        /// </summary>
        /// <param name="iCanIdMaster">Defines the master</param>
        /// <param name="iCanIdSlave">Defines the slave</param>
        public void SynchronizeActiveLocations(int iCanIdMaster, int iCanIdSlave)
        {
            m_beforeAfterCat.SynchronizeActiveLocations(iCanIdMaster, iCanIdSlave);
        }

        /// <summary>
        /// Synchronizes user views from master to slave for each program
        /// </summary>
        /// <param name="iCanIdMaster">Master can id</param>
        /// <param name="iCanIdSlave">Slave can id</param>
        public void SynchronizeUserViews(int iCanIdMaster, int iCanIdSlave)
        {
            m_beforeAfterCat.SynchronizeUserViews(iCanIdMaster, iCanIdSlave);
        }


        #endregion

        /// <summary>
        /// Stop measurement, regardless if it was online or a program.
        /// </summary>
        public void StopMeasurementOrProgram()
        {
            // A running program is stopped through ProgAction, which also covers before/after CAT
            // programs. In every other state StopOnline is called, even if online is not running.
            if (this.ProgramState == ProgramState.Running)
            {
                this.ProgAction = ProgAction350.Stop;
            }
            else
            {
                this.StopOnline();
            }
        }

        /// <summary>
        /// Determines whether this instance [can start another program or online measurement].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance [can start another program or online measurement]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsPerformingAnyMeasurements()
        {
            return m_settings.IsPerformingAnyMeasurements();
        }


        /// <summary>
        /// Returns array of MeasTypes available for online 
        /// </summary>
        /// <returns>Array of online measurement types</returns>
        public static MeasType[] GetAvailableOnlineMeasTypes()
        {
            List<MeasType> availableTypes = new List<MeasType>();

            foreach (MeasType aType in GetAvailableProgrammeMeasTypes())
            {
                // Keeps only ids strictly between 0 and 57, so 1 to 56 pass. Program types outside
                // that range are not offered for online.
                if (aType.sbyId > 0 && aType.sbyId < 57)
                {
                    availableTypes.Add(aType);
                }
            }

            return availableTypes.ToArray();
        }
        /// <summary>
        /// Returns array of Measurement types available on device. 
        /// </summary>
        /// <returns></returns>
        public static MeasType[] GetAvailableProgrammeMeasTypes()
        {
            // SMSD0001260137: We need to engine and burner type-related meastypes
            E_MEAS_TYPE[] types = new E_MEAS_TYPE[] { E_MEAS_TYPE.MEAS_FLUEGAS, E_MEAS_TYPE.MEAS_FLUEGAS_MS, E_MEAS_TYPE.MEAS_FLUEGAS_DP, E_MEAS_TYPE.MEAS_FLUEGAS_CAT };

            MeasType[] list = new MeasType[types.Length];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = new MeasType(types[i]);
            }
            return list;
        }

        /// <summary>
        /// Cleans manufacturer and measuring data from instrument.
        /// </summary>
        public void DeleteMemory()
        {
            m_storage.Wipe();
        }


        /// <summary>
        /// Returns if NO2 addition usefull depend on oxygen measurement present
        /// </summary>
        /// <returns>Tru if NO2 addition is usefull</returns>
        public virtual bool IsNO2AdditionUsefull() { return m_sensor.IsNO2AdditionUsefull(); }

        /// <summary>
        /// Set HTC.
        /// </summary>
        public RusszOelWTT350 RusszOelWTT
        {
            get { return m_configuration.SmokeNumberHTC; }
            set { m_configuration.SmokeNumberHTC = value; }
        }

        /// <summary>
        /// Returns if the current fuel is an oil.
        /// </summary>
        public bool IsFuelOil
        {
            get { return m_fuel.IsOil; }
        }

        /// <summary>
        /// Resets the filter of the given sensor.
        /// </summary>
        /// <param name="iSensorNumber">Number of the sensor</param>
        public void ResetSensorFilter(int iSensorNumber)
        {
            m_sensor.ResetFilter(iSensorNumber);
        }
        
        #endregion


        #region properties

        #region ElnoRexs IDevice members

        /// <summary>
        /// Retrieve the serial number of the device.
        /// </summary>
        public override string SerialNumber
        {
            get
            {
                // Locks on the device object, the same one the Bluetooth and StatusBox members
                // lock on. While the lock is held, CanID can be retargeted here without another
                // caller seeing the wrong instrument.
                lock (m_settings.Device)
                {
                    // Saved because both branches below overwrite CanID. It is written back just
                    // before returning.
                    int actualCanId = CanID;
                    m_settings.CheckConnection();
                    string serialNumber = string.Empty;

                    // With a Bluetooth connection or exactly one messbox, one serial number is
                    // read. Otherwise every CCXL messbox is asked in turn and the answers are
                    // joined into one string.
                    if (TakeSerialNumberBT || Messboxes.Count == 1) // SMSD0001390056: if we have bluetooth, or are directly connected - ie.. there is only one messbox
                    {
                        // set CanID to 1 in case of DA 310.HA or obbera 480 device
                        if (!m_settings.IsOnlyAMessbox)
                            try
                            {
                                // Any failure to switch to CanID 1 is swallowed, and the serial
                                // number is then read from whatever CanID is current.
                                this.CanID = 1;
                            }
                            catch { }

                        serialNumber = this.ActualSerialNumber;
                    }
                    else
                    {
                        // The result has the form "1234567890 (3), 1234567891 (5)". It is one
                        // string, not a single serial number.
                        serialNumber = this.GetAllSerialNumbers();
                    }

                    OnLogMessage(LogType.RuntimeInfo, 0, "returning SerialNumber =" + serialNumber);

                    // we expect a serial number to be at least 10 digits long
                    if (serialNumber.Length < LENGTH_OF_SERIAL_NUMBER)
                    base.ThrowError(DeviceError.NoUpdateDriverConnect);

                    // Restores the CanID that was current when the property was entered.
                    this.CanID = actualCanId;

                    return serialNumber;
                }

            }
        }

        private string GetAllSerialNumbers()
        {
            string ret = string.Empty;
            // Walks every messbox key and makes it the current CanID. Only CCXL boxes add an
            // entry, and restoring the previous CanID is left to the caller.
            foreach (int messboxID in m_settings.Messboxes.Keys)
            {
                this.CanID = messboxID;
                if (this.DeviceType == DeviceType.CCXL)
                {

                    ret = ret + this.ActualSerialNumber + " (" + this.CanID.ToString() + ")";
                    ret += ", ";
                }
            }
            // Removes the ", " left after the last entry. For example, "A (2), B (5), " becomes "A
            // (2), B (5)". If no messbox is CCXL, the result stays empty.
            if (!string.IsNullOrEmpty(ret) && ret.Length > 1)
                ret = ret.Substring(0, ret.Length - 2);

            return ret;
        }




        // SMSD0001390056: SN must be returned ALWAYS, also in case of Bluetooth
        /// <summary>
        /// Specifies if we want to only retrieve SN of bluetooth connected instrument. 
        /// </summary>
        public bool TakeSerialNumberBT { get { return m_bTakeSerialNumberBT; } set { m_bTakeSerialNumberBT = value; } }

        /// <summary>
        /// Returns the actual/connected serial number
        /// </summary>
        public string ActualSerialNumber
        {
            get { return m_connection.ActualSerialNumber; }
        }


        /// <summary>
        /// Get device name
        /// </summary>
        public override string Name
        {
            get
            {
                // This queries the device options, so reading Name on a non-CCM device needs a
                // live connection.
                if (HasOption(Option.IS_355))
                    return "obbera 355";

                return "obbera 350";
            }
        }

        #endregion




        #region Configuration

        /// <summary>
        /// Get or set factor for NO2 addition.
        /// </summary>
        public float NO2Addition
        {
            get { return m_configuration.NO2Addition; }
            set { m_configuration.NO2Addition = value; }
        }


        /// <summary>
        /// Return/Set user password
        /// </summary>
        public virtual string Password
        {
            get { return m_configuration.Password; }
            set { m_configuration.Password = value; }
        }

        /// <summary>
        /// obbera 350 specifig: Countrytype
        /// SMSD0001169635: Obbera 350 Device Driver: make country-Setting ProductIndependent
        /// Not needed any more, we have Dll.GeographicCountry in ElnoRexs.dll
        /// propagate new enumeration values
        /// </summary>
        public virtual Country350_2010 Country
        {
            get { return m_configuration.Country; }
            set { m_configuration.Country = value; }
        }
        /// <summary>
        /// obbera 350 specifig: Language
        /// propagate new enumeration values
        /// SMSD0001169635: Obbera 350 Device Driver: make language-Setting ProductIndependent 
        /// Not needed any more, we have Dll.Language in ElnoRexs.dll
        /// </summary>
        public virtual Language350_2010 Language
        {
            get { return m_configuration.Language; }
            set { m_configuration.Language = value; }
        }

        /// <summary>
        /// obbera 350 specifig : Returns possible countries where the device is allowed to be used.
        /// SMSD0001169635: Obbera 350 Device Driver: make country-Setting ProductIndependent
        /// SMSD0001133180: propagate new enumeration values
        /// Not needed any more, we have Dll.GeographicCountry in ElnoRexs.dll
        /// </summary>
        /// <returns>Array of available countries</returns>
        public virtual Country350_2010[] GetPossibleCountries()
        {
            return m_configuration.GetPossibleCountries();
        }

        /// <summary>
        /// Get if device is Martitime (equals using unit '%rS')
        /// </summary>
        public virtual bool IsMaritime
        {
            // Always false for this device, whatever its configuration.
            get { return false; }
        }

        /// <summary>
        /// Get or set dilution ratio;
        /// </summary>
        public virtual int DilutionFactor
        {
            get { return m_dillution.CurrentFactor; }
            set { m_dillution.CurrentFactor = value; }
        }

        /// <summary>
        /// Get/Set instrument status.
        /// </summary>
        public virtual StatusBox StatusBox
        {
            get
            {
                OnLogMessage(LogType.RuntimeInfo, 0, "Getting StatusBox=");
                // Reads the status of whatever CanID is current at the time of the call.
                return this.GetStatusBox(CanID);
            }
            set
            {
                // Fails before taking the lock if the instrument is not connected.
                this.m_settings.CheckConnection();

                lock (m_settings.Device)
                {
                    // Reads the current state from the instrument inside the lock. Any non-idle
                    // state is cancelled first, so the new action always starts from idle. Setting
                    // Idle therefore can send the cancel action twice.
                    if (this.StatusBox != StatusBox.Idle)
                        m_settings.Action = E_MEAS_ACTION.MEAS_CANCEL;

                    switch (value)
                    {
                        // obbera 350
                        case StatusBox.FreshAir: m_settings.Action = E_MEAS_ACTION.MEAS_RINSE_FORCE; break;
                        case StatusBox.Zeroing: m_settings.Action = E_MEAS_ACTION.MEAS_ZERO_FORCE; break;
                        case StatusBox.Measuring: m_settings.Action = E_MEAS_ACTION.MEAS_START; break;
                        case StatusBox.Idle: m_settings.Action = E_MEAS_ACTION.MEAS_CANCEL; break;

                        // Only FreshAir, Zeroing, Measuring and Idle map to a device action. Any
                        // other value goes to NotImplementedYet, and a cancel may already have
                        // been sent for it.
                        default: Helper2010.NotImplementedYet(m_settings.Device); break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the status of the instrument with the given CAN-Id.
        /// </summary>
        /// <param name="iCanID">CAN-Id of the instrument</param>
        /// <returns>Status of the instrument</returns>
        public virtual StatusBox GetStatusBox(int iCanID)
        {
            return m_settings.GetStatusBox(iCanID);
        }

        /// <summary>
        /// Returns an array of userviews contained in the instrument.
        /// They can be altered afterwards with setting them back to the instrument.
        /// </summary>
        public virtual UserView350[] UserView
        {
            get
            {
                return m_configuration.UserView;
            }
            set
            {
                m_configuration.UserView = value;
            }
        }


        /// <summary>
        /// Get the currently selected measurement mode
        /// </summary>
        public MeasMode MeasMode
        {
            get { return m_settings.MeasMode; }
            set { m_settings.MeasMode = value; }
        }

        /// <summary>
        /// Returns (or sets) the type of the active measurement program in the new CCD format.
        /// </summary>
        /// <example>
        /// 	<code>
        /// 		
        /// 		// obbera 300 - new CCD format
        /// 		program.Type = new MeasType (T300_ENUM.MEAS_FLUEGAS));
        /// 	
        /// 		// Example for a obbera 300 GP
        /// 		program.Type = new MeasType((byte)ElnoRex.T330General.T330Settings.T330.TypeOfMeas.TYPE_FLUEGAS);
        /// 	</code>
        /// </example>
        public MeasType CurrentMeasType { get { return new MeasType(m_settings.GetCurrentMeasType());  } set { m_settings.SetMeasType(value.eMeasType); } }
        #endregion

        #endregion

        #region own obbera specific properties



        /// <summary>
        /// Use only when bluetooth is enabled and always check the property "HasBluetooth" first.
        /// </summary>
        public void ClearBluetoothConnectionCache()
        {
            if (m_connection != null)
            {
                m_connection.ClearBluetoothConnectionCache();
            }
        }

        /// <summary>
        /// Specifies if this device has a bluetooth option present.
        /// </summary>
        public bool BluetoothPresent
        {
            get 
            {
                // Takes the device lock, so the option query cannot interleave with a
                // serial-number read that has retargeted CanID.
                lock (m_settings.Device)
                {
                    return HasOption(Option.BLUETOOTH);
                }
            }
        }

        /// <summary>
        /// Used to determine if a device, specified by obbera is present in this physical device
        /// </summary>
        /// <param name="OPTION_DEVICE_DEFINE">The option to test for</param>
        /// <returns>True if the option is present</returns>
        private bool HasOption(Option OPTION_DEVICE_DEFINE)
        {
            bool hasmentioned = false;
            // CCM devices are never queried. For them every option reads as absent, so Name
            // reports "obbera 350" and BluetoothPresent reports false.
            if (m_settings.DeviceType != DeviceType.CCM)
            {
                // Fails before the driver call if the instrument is not connected.
                m_settings.CheckConnection();
                // SMSD0000506120: We need to check bluetooth with new method
                // Use this method, if you want to check if BlueTooth is activated in the device.
                uint iOptions = 0;
                int iError = DriverObbera350_2010.OBBERA350SPI_GetDeviceOptions(m_settings.DeviceID, ref iOptions);
                Helper2010.HandleError(iError, "GetDeviceOptions", m_settings.Device);

                // All bits of the option mask must be set. A mask that only partly overlaps the
                // device options counts as absent.
                if ((iOptions & (uint)OPTION_DEVICE_DEFINE) == (uint)OPTION_DEVICE_DEFINE)
                {
                    hasmentioned = true;
                }

                m_settings.Device.OnLogMessage(LogType.DeviceCommunication, 0, "device supports bt=" + hasmentioned);
            }
            return hasmentioned;
        }

        /// <summary>
        /// Use this to set/clear the bluetooth settings on the instrument. 
        /// </summary>
        public bool BluetoothEnabled
        {
            get 
            {
                lock (m_settings.Device)
                {
                    m_settings.CheckConnection();
                    byte pbActive = 0x00;
                    int iError = DriverObbera350_2010.OBBERA350SPI_GetBluetoothActive(m_settings.DeviceID, ref pbActive);
                    Helper2010.HandleError(iError, "GetBluetoothActive", m_settings.Device);
                    // Only the value 1 counts as enabled. Zero and any other byte read back as
                    // disabled.
                    bool bActive = (pbActive == 1);

                    m_settings.Device.OnLogMessage(LogType.DeviceCommunication, 0, "device has bt enabled=" + bActive);
                    return bActive;
                }
            }
            set 
            {
                lock (m_settings.Device)
                {
                    m_settings.CheckConnection();
                    // Use this method, if you want to activate Bluetooth i obbera 350.
                    byte pbActive = 0x00;
                    if (value)
                    {
                        pbActive = 0x01;
                    }

                    int iError = DriverObbera350_2010.OBBERA350SPI_SetBluetoothActive(m_settings.DeviceID, pbActive);
                    Helper2010.HandleError(iError, "SetBluetoothActive", m_settings.Device);
                    // The setter always pauses half a second after the driver call, still holding
                    // the device lock. Other locked members wait at least that long.
                    Thread.Sleep(500);

                    m_settings.Device.OnLogMessage(LogType.DeviceCommunication, 0, "enabled bt on device =" + value);
                }
            }
        }

        /// <summary>
        /// Returns the state of zeroing procedure.
        /// This only returns valid values if the device is actually performing zeroing and connected online (Fresh air state).
        /// </summary>
        /// <returns>percentage value of the zeroing process, if your connection and StatusBox is Zeroing.</returns>
        public virtual int PassedPercentageOfZeroing()
        {
            // The cast to int drops any fractional part. The value is meaningful only while
            // zeroing runs with online active.
            return (int)m_online.PercentZeroingPassed;
        }

        /// <summary>
        /// retrieves information wether this device has got a fresh air valve present on top of the instument.
        /// </summary>
        public virtual bool HasFreshAirValve
        {
            get
            {
                // Only CCXL devices support the valve. All other device types get NotSupported
                // before any driver call is made.
                if (m_settings.DeviceType != DeviceType.CCXL)
                    base.ThrowError(DeviceError.NotSupported);

                return HasOption(Option.FRESH_AIR_VALVE);
            }
        }

        /// <summary>
        /// Get or sets fresh air valve state connected with simultaneous measuring process, i. e.
        /// </summary>
        public virtual bool IsFreshAirValveSwitchedToGas
        {
            get
            {
                m_settings.CheckConnection();
                
                // Same CCXL-only rule as HasFreshAirValve. Here the connection is checked first,
                // so a disconnected non-CCXL device reports the connection problem, not
                // NotSupported.
                if (m_settings.DeviceType != DeviceType.CCXL)
                    base.ThrowError(DeviceError.NotSupported);

                byte bState = 0;
                int iError = DriverObbera350_2010.OBBERA350SPI_GetValveFreshAir(m_settings.DeviceID, ref bState);
                Helper2010.HandleError(iError, "GetValveFreshAir", m_settings.Device);
		        // Only the value 1 counts as switched to gas.
		        return bState == 1;
            }
            set
            {
                m_settings.CheckConnection();
                
                if (m_settings.DeviceType != DeviceType.CCXL)
                    base.ThrowError(DeviceError.NotSupported);

                // false is sent as 0 and true as 1, matching what the getter reads back.
                byte byState = 0;
                if (value) 
		            byState = 1;

                int iError = DriverObbera350_2010.OBBERA350SPI_SetValveFreshAir(m_settings.DeviceID, byState);
                Helper2010.HandleError(iError, "SetValveFreshAir", m_settings.Device);
            }
        }

        /// <summary>
        /// Synchronizes the two Fuels between two instruments
        /// </summary>
        /// <param name="iCanIdFrom">Master</param>
        /// <param name="iCanIdTo">Slave</param>
        internal void TestSynchronizeFuels(int iCanIdFrom, int iCanIdTo)
        { m_beforeAfterCat.SynchronizeActiveFuel(iCanIdFrom, iCanIdTo); }


        /// <summary>
        /// Used to test the measplace engine extras
        /// </summary>
        /// <param name="loc">Measplace</param>
        internal void TestMeasplaceExtrasEngine(LocationDescr2010 loc)
        {
            MEASPLACEPOS pstMeasplacePos = new MEASPLACEPOS();
            pstMeasplacePos.dwFolderNr = loc.MeasPlace.stMeasPlaceHeader.dwFolderNr;
            pstMeasplacePos.dwMeasPlaceNr = loc.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr;

            DP_MEASPLACE_EXTRAS_ENGINE pstExtrasEngine = new DP_MEASPLACE_EXTRAS_ENGINE();
            // The timeout is set to 15000 before each driver call. The value read is then written
            // back unchanged as a round trip of the same structure.
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 15000);
            int iError = DriverObbera350_2010.OBBERA350SPI_GetMeasplaceEngineExtras(m_settings.DeviceID, pstMeasplacePos, ref pstExtrasEngine);
            Helper2010.HandleError(iError, "GetMeasplaceEngineExtras", m_settings.Device);
            Console.WriteLine(pstExtrasEngine.stHorsePowerExtras);

            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 15000);
            iError = DriverObbera350_2010.OBBERA350SPI_SetMeasplaceEngineExtras(m_settings.DeviceID, pstExtrasEngine);
            Helper2010.HandleError(iError, "SetMeasplaceEngineExtras", m_settings.Device);
            
        }

        /// <summary>
        /// Used to test the measplace burner extras
        /// </summary>
        /// <param name="loc">Measplace</param>
        internal void TestMeasplaceExtrasBurner(LocationDescr2010 loc)
        {
            MEASPLACEPOS pstMeasplacePos = new MEASPLACEPOS();
            pstMeasplacePos.dwFolderNr = loc.MeasPlace.stMeasPlaceHeader.dwFolderNr;
            pstMeasplacePos.dwMeasPlaceNr = loc.MeasPlace.stMeasPlaceHeader.dwMeasPlaceNr;

            DP_MEASPLACE_EXTRAS_BURNER pstExtrasBurner = new DP_MEASPLACE_EXTRAS_BURNER();
            // Same pattern as the engine extras: set the timeout, read, then write the same
            // structure back.
            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 15000);
            int iError = DriverObbera350_2010.OBBERA350SPI_GetMeasplaceBurnerExtras(m_settings.DeviceID, pstMeasplacePos, ref pstExtrasBurner);
            Helper2010.HandleError(iError, "GetMeasplaceBurnerExtras", m_settings.Device);
            Console.WriteLine(pstExtrasBurner.stHorsePowerExtras);

            DriverObbera350_2010.OBBERA350SPI_SetTimeout(m_settings.DeviceID, 15000);
            iError = DriverObbera350_2010.OBBERA350SPI_SetMeasplaceBurnerExtras(m_settings.DeviceID, pstExtrasBurner);
            Helper2010.HandleError(iError, "SetMeasplaceBurnerExtras", m_settings.Device);
            
        }
        

         #endregion






        #region public configuration methods

        /// <summary>
        /// Retrieves the possible languages of this instrument.
        /// </summary>
        /// <param name="country">The country to know the possible languages of.</param>
        /// <returns>An array of possible languages.</returns>
        public Language350_2010[] GetPossibleLanguages(Country350_2010 country)
        {
            return m_configuration.GetPossibleLanguages(country);
        }



        // SMSD0001150793: Fosstrackz: When we are retrieving flue gas meas progs from obbera 350 we need to figure out
        // if unit changes influence only non flue gas-meas progs (MEAS_NOX...) or also flue gas-related ones
        public uint[] GetRelatedIdents(uint iIdent) { return m_configuration.GetRelatedIdents(iIdent); }


        /// <summary>
        /// Every error raised through this override first writes a log line and copies the device
        /// log into the system log. It then drops all cached device data, so after any such error
        /// the next read goes back to the instrument.
        /// </summary>
        public override void ThrowError(DeviceError deviceError, string strDescription)
        {
            OnLogMessage(LogType.RuntimeInfo, 0, "throwing error as called by " + Helper2010.GetCallingMethodName());
            m_settings.CopyObbera350LogToSystemLog();
            // Runs before the base call, so the caches are already empty when the exception
            // reaches the caller.
            ResetCaches();
            
            base.ThrowError(deviceError, strDescription);
        }

        /// <summary>
        /// Enables the OMD (on mobile disk/msd) feature.
        /// </summary>
        public override void EnableMSD()
        {
            m_storage.EnableMSD();
        }   

        /// <summary>
        /// just for debugging purposes, not for any commerical usage.
        /// </summary>
        public void RestartDevice() { m_settings.RestartDevice(); }

        /// <summary>
        /// Returns a bool indicating if NOx is available in the current user view.
        /// </summary>
        public bool IsNOxInUserView()
        {
            bool isInUserview = false;

            foreach (UserView350 userView in UserView)
            {
                // The check is case-insensitive and matches anywhere in the ident, so "NOx" and
                // "nox2" both count. Only the first match is needed.
                if (userView.strViewIdent.ToLowerInvariant().Contains("nox"))
                {
                    isInUserview = true;
                    break;
                }
            }

            return isInUserview;
        }

        /// <summary>
        /// Confirms (a.k.a. removes) log messages at the end of measurement programs
        /// </summary>
        public void ConfirmLogMessages()
        {
            m_error.ConfirmLogMessages();
        }


        public override string ConvertValueToString(float dValue, int iValue, int iExp, float fDilution, System.Globalization.NumberFormatInfo numberFormatInfo)
        {
            // The sign of the dilution factor is dropped before formatting. For example, a
            // dilution of -5 is formatted as 5.
            return base.ConvertValueToString(dValue, iValue, iExp, Math.Abs(fDilution), numberFormatInfo);
        }


        public string SmokePumpNumber { get { return m_settings.SmokePumpNumber; } set { m_settings.SmokePumpNumber = value; } }


        #endregion

        #region private members (and their public supplier properties)

        public static sbyte CTM034id { get { return -101; } }
        public static byte BeforeAfterCatId { get { return 4; } }

        #endregion

        #endregion
    }
}
