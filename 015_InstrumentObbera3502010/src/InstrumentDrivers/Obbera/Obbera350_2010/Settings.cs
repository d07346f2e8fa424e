/*
 * Keeps the per-device driver state and wraps native DriverObbera350_2010 calls: the selected CAN
 * address, the device type of the selected box, the cached application and a per-box cache of
 * view-value counts. Most operations lock the Device object, check for a valid device ID, often
 * raise the driver timeout, call the driver and hand the return code to Helper2010.HandleError.
 * Box-specific queries act on whichever box CanID last selected, so several methods switch CanID
 * to another box and restore it afterwards. Reset and ResetMeasCaches clear the cached values so
 * they are read again from the device.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Resources;
using SydaTia.Log;
using DalmeRex;


namespace ElnoRex.Obbera350_2010
{
    class Settings
    {
        /// <summary>
        /// Currently selected CAN address; -1 means no box has been selected yet, which ResetCanId
        /// restores.
        /// </summary>
        private int m_iCanID;
        /// <summary>
        /// Number of view values per CAN address, filled on first query and removed by
        /// ResetMeasCaches or cleared by Reset so the count is read again after a measurement
        /// change.
        /// </summary>
        private Dictionary<int, UInt16> m_usNumViewValuesCache;

        /// <summary>
        /// Time slave mode was last sent; starting at DateTime.MinValue makes the first
        /// SetDeviceMode call always send.
        /// </summary>
        private DateTime m_TimeSlaveModeSet;

        private SignalQuality _signalQuality;
        public Device Device;

        public DeviceType DeviceType;

        public UInt32 DeviceID;

        /// <summary>Contains connection Type, SubType and additional information</summary>
        public Obbera350Connection Connection;

        public Boolean LogCommunication;

        /// <summary>Messboxes a transient dictionary that contains those Messboxes that are present. Dictionary key is the canID</summary>
        public Messboxes Messboxes;

        public Fuel Fuel;

        public bool IsOnlyAMessbox;
        public bool IsCurrentlyRestarting
        {
            get { return m_IsCurrentlyRestarting; }
            set { m_IsCurrentlyRestarting = value; }
        }

        /// <summary>
        /// APPLICATION_NUM_OF serves as the "not yet read" marker for GetCurrentApplication.
        /// </summary>
        private E_APPLICATION m_App;
        private bool m_IsCurrentlyRestarting;
        private ResourceManager _res;

        /// <summary>
        /// Every field starts at an invalid or empty marker, so CheckConnection fails until
        /// DeviceID is assigned and CanID reads -1 until a box is selected.
        /// </summary>
        public Settings(Device device)
        {
            this.Device = device;
            this.Connection = new Obbera350Connection();
            this.Messboxes = new Messboxes(device);
            DeviceType = DeviceType.INVALID_DEVICE_TYPE;
            DeviceID = Constants350.INVALID_DEVICEID;
            LogCommunication = false;
            IsOnlyAMessbox = false;
            IsCurrentlyRestarting = false;

            m_App = E_APPLICATION.APPLICATION_NUM_OF;
            m_iCanID = -1;
            m_TimeSlaveModeSet = DateTime.MinValue;
            m_usNumViewValuesCache = new Dictionary<int, UInt16>((int)Constants350.MAX_NUM_BOXES);

            _signalQuality = SignalQuality.ConnectionQualityNotAvailable;
            IsWireLess = false;
        }

        /// <summary>
        /// The resource manager is created on first access and then reused.
        /// </summary>
        public ResourceManager ResourceManager
        {
            get
            {
                if (_res == null)
                {
                    _res = new ResourceManager("ElnoRex.Obbera350_2010.InstrumentObbera350_2010", GetType().Assembly);
                }
                return _res;
            }
        }

        public virtual SignalQuality ConnectionQuality
        {
            get { return _signalQuality; }
        }

        public bool IsWireLess
        {
            get;
            set;
        }

        /// <summary>
        /// Rates the spread of round-trip times relative to the fastest one and stores the result
        /// for ConnectionQuality. Example: min 20, max 30 gives diff 10 and a ratio of 0.5, which
        /// falls under 0.6 and yields GoodQuality; a ratio of 1.2 or more yields
        /// InacceptableQuality.
        /// </summary>
        public void ComputeConnectionQuality(List<double> times)
        {
            _signalQuality = SignalQuality.ConnectionQualityNotAvailable;

            // At least six samples and a wireless link are required; otherwise the quality stays
            // ConnectionQualityNotAvailable.
            if (times.Count > 5 && IsWireLess)
            {
                double minTime = Double.MaxValue;
                double maxTime = Double.MinValue;
                for (int i = 0; i < times.Count; i++)
                {
                    minTime = Math.Min(minTime, times[i]);
                    maxTime = Math.Max(maxTime, times[i]);
                }
                // This guard also keeps the division below away from a zero or tiny divisor;
                // minimum times of 10 or less leave the quality unavailable.
                if (minTime > 10) // less than 10ms should never happen
                {
                    double diff = maxTime - minTime;
                    double percentage = diff / minTime;
                    if (percentage < 0.3)
                    {
                        _signalQuality = SignalQuality.ExcellentQuality;
                        return;
                    }
                    if (percentage < 0.6)
                    {
                        _signalQuality = SignalQuality.GoodQuality;
                        return;
                    }
                    if (percentage < 0.9)
                    {
                        _signalQuality = SignalQuality.FairQuality;
                        return;
                    }
                    if (percentage < 1.2)
                    {
                        _signalQuality = SignalQuality.PoorQuality;
                        return;
                    }
                    _signalQuality = SignalQuality.InacceptableQuality;
                }
            }
        }

        /// <summary>
        /// Reads the running application from the device once and caches it in m_App until Reset
        /// clears it.
        /// </summary>
        internal E_APPLICATION GetCurrentApplication()
        {
            lock (this.Device)
            {
                // Only device types accepted by IsBoxWithMeasurement are allowed to report an
                // application.
                if (!IsBoxWithMeasurement(DeviceType))
                {
                    Device.ThrowError(DeviceError.DEVERR_NOTSUPPORTET);
                }

                if (m_App == E_APPLICATION.APPLICATION_NUM_OF)
                {
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 5000);
                    E_APPLICATION newApp = E_APPLICATION.APPLICATION_BURNER;
                    Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_GetApplication(DeviceID, ref newApp);
                    // The timeout is set back to 0 before the return code is handled, so it is
                    // restored whatever HandleError does with a failure code.
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 0);
                    Helper2010.HandleError(iReturn, "GetApplication", Device);

                    Device.OnLogMessage(LogType.INFORMATION, 0, "Current application is " + newApp);

                    m_App = newApp;
                }

                return (m_App);
            }
        }

        /// <summary>
        /// Checks whether there is already a valid device for communication. If not, 
        /// it will throw an exception.
        /// </summary>
        public void CheckConnection()
        {
            if (false == HasValidDeviceId())
            {
                this.Device.ThrowError(DeviceError.DEVERR_NOTCONNECTED);
            }
        }

        internal bool HasValidDeviceId()
        {
            return (Constants350.INVALID_DEVICEID != DeviceID);
        }

        /// <summary>Gets or Sets the CAN address. Changes the DeviceType of this instance appropriately.</summary>
        public virtual int CanID
        {
            get { return m_iCanID; }
            // Selects a box by CAN address: the value must lie in 1..MAX_CAN_ID and a device ID
            // must be valid, then the matching box's type becomes DeviceType.
            set
            {
                lock (this.Device)
                {
                    NValidate.Framework.Demand.That(value, "value for CanID").IsInRange(1, Constants350.MAX_CAN_ID);
                    CheckConnection();

                    // DeviceType is cleared first so it stays INVALID_DEVICE_TYPE when no stored
                    // box has this address.
                    DeviceType = DeviceType.INVALID_DEVICE_TYPE;
                    bool foundBox = false;
                    foreach (Messbox mb in Messboxes.Values)
                    {
                        if (mb.CanID == value)
                        {
                            foundBox = true;
                            DeviceType = mb.DeviceType;

                            switch (DeviceType)
                            {
                                case DeviceType.DEVICETYPE_350XL:
                                case DeviceType.DEVICETYPE_YORK:
                                case DeviceType.DEVICETYPE_ASSY_I2C_ADDON:
                                    // Only for these control-unit types is the selection sent to
                                    // the hardware, and only when it changes and the device is not
                                    // a lone box; other types just record the address.
                                    if (IsOnlyAMessbox == false && value != m_iCanID)
                                    {
                                        SetAndWaitForCanId(value);
                                    }
                                    break;
                                case DeviceType.DEVICETYPE_350:
                                case DeviceType.DEVICETYPE_330I:
                                case DeviceType.DEVICETYPE_350AS:
                                default:
                                    //nothing to do
                                    break;
                            }
                            m_iCanID = value;
                        }
                    }
                    // The == operators evaluate left to right, (true == foundBox) == false, so
                    // this holds exactly when no box matched.
                    if (true == foundBox == false)
                    {
                        Device.ThrowError(DeviceError.DEVERR_INVALIDPARAM, "didn't find messbox with ID " + value);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the box selection to the device and, unless the link is a CANcase XL connection,
        /// polls until the device reports the new address before recording it in m_iCanID.
        /// </summary>
        public void SetAndWaitForCanId(int value)
        {
            lock (this.Device)
            {
                // The byte cast is unchecked, so values above 255 keep only their lowest byte.
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 10000);
                Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_SetSelectedBox(DeviceID, unchecked((byte)value));
                Helper2010.HandleError(iReturn, "SetSelectedBox", Device);
                Device.OnLogMessage(LogType.INFORMATION, 0, "setting CanID=" + value);

                // For the four CANcase XL connection types the selection is recorded at once
                // without read-back.
                switch (Connection.Type)
                {
                    case Obbera350ConnectionType.CASEXL_350_BLUETOOTH:
                    case Obbera350ConnectionType.CASEXL_350_COM:
                    case Obbera350ConnectionType.CASEXL_350_LAN:
                    case Obbera350ConnectionType.CASEXL_350_USB:
                        m_iCanID = value;
                        return;
                    default:
                        bool bIdReceived = false;
                        Int32 iMaxNumberOfAttempts = Constants350.MAX_CANID_POLLING_ATTEMPTS;

                        // With more than five boxes behind a control unit that has a 350XL box,
                        // the attempt count becomes 30, that is about 9 seconds of 300 ms sleeps.
                        if (Messboxes.Count > 5 && IsCuWithBoxes())
                        {
                            // in case of a CU300 the polling of the CanId is much slower than in the other case
                            iMaxNumberOfAttempts = 30;
                        }
                        // The do-while runs at least one poll, even if the attempt count starts at
                        // 0 or below.
                        do
                        {
                            System.Threading.Thread.Sleep(300);
                            iMaxNumberOfAttempts -= 1;

                            // Initial value 255 is what gets compared if the driver does not write
                            // the byte.
                            byte retrievedId = 255;
                            iReturn = DriverObbera350_2010.OBBERA350SPI_GetSelectedBox(DeviceID, ref retrievedId);
                            Helper2010.HandleError(iReturn, "GetSelectedBox", Device);

                            if (value == retrievedId)
                            {
                                bIdReceived = true;
                                break;
                            }
                        }
                        while (iMaxNumberOfAttempts > 0);

                        // m_iCanID changes only on confirmation; on timeout the previous address
                        // is kept and DEVERR_TIMOUT is reported.
                        if (bIdReceived)
                        {
                            m_iCanID = value;
                            string strLogMsg = "\ndone setting CAN id to " + value;
                            Device.OnLogMessage(LogType.DEBUG, 0, strLogMsg);

                            LogOnDeviceCommunicationLog(strLogMsg);


                        }
                        else
                        {
                            Device.OnLogMessage(LogType.ERROR, 0, "CAN id was not changed to" + value);

                            Device.ThrowError(DeviceError.DEVERR_TIMOUT);
                        }
                        return;
                }
            }
        }

        /// <summary>
        /// Logs on the 350 communication log, if a user configured the device logging.
        /// Note, that there is only one log for 350, and it is shareable with all processes.
        /// </summary>
        /// <param name="strLogText">the text to log.</param>
        public void LogOnDeviceCommunicationLog(String strLogText)
        {
            // Writes only when communication logging is enabled and the link is a CANcase XL type.
            if (LogCommunication && IsConnectedViaCanCaseXL)
            {
                try
                {
                    // The file is opened in append mode and closed for every line; only
                    // IOException is ignored, other exceptions from File.AppendText still
                    // propagate.
                    using (StreamWriter w = File.AppendText(Constants350.LOG_FILE_PATH))
                    {
                        w.WriteLine(strLogText);
                    }
                }
                catch (IOException)
                {
                    // do nothing if logging does not succeed, e.g. because of file locks.
                }
            }
        }

        /// <summary>
        /// Returns all values, that are currently shown in device's display.
        /// </summary>
        /// <returns></returns>
        public TVIEWVALUE[] GetCurrentValues()
        {
            lock (this.Device)
            {
                CheckConnection();
                // The count comes from m_usNumViewValuesCache for the current CanID when present,
                // so a cached 0 would stick without the reset below.
                UInt16 numberOfValues = GetNumberOfCurrentViewChannels();
                // Dropping the cached 0 forces a second query of the device for this box.
                if (numberOfValues == 0)
                {
                    // sometimes on the first try it returns 0 since the unit seems to do some self test (e.g. battery)
                    // so lets try it again.
                    ResetMeasCaches(CanID);
                    numberOfValues = GetNumberOfCurrentViewChannels();
                }

                // With a count of 0 the result is an empty array and no driver call is made.
                TVIEWVALUE[] viewValues = new TVIEWVALUE[numberOfValues];

                if (numberOfValues > 0)
                {
                    TVIEWVALUELIST viewInfo = new TVIEWVALUELIST();
                    // Unmanaged buffer of count times the struct size, filled by the driver and
                    // copied element by element below.
                    IntPtr valuesArrayPtr = Marshal.AllocHGlobal(numberOfValues * Marshal.SizeOf(typeof(TVIEWVALUE)));
                    int iReturn = DriverObbera350_2010.OBBERA350SPI_GetCurrentViewValues(this.DeviceID, E_FILTER.FILTER_ALL, ref viewInfo, valuesArrayPtr, numberOfValues);
                    Helper2010.HandleError(iReturn, "GetCurrentViewChannels", this.Device, valuesArrayPtr);

                    for (int i = 0; i < numberOfValues; i++)
                    {
                        // Each element sits at base plus i times the struct size; e.g. with 3
                        // values of size S the offsets are 0, S and 2S.
                        IntPtr arrayOffset = new IntPtr(valuesArrayPtr.ToInt64() + i * Marshal.SizeOf(typeof(TVIEWVALUE)));
                        viewValues[i] = (TVIEWVALUE)Marshal.PtrToStructure(arrayOffset, typeof(TVIEWVALUE));
                    }
                    Marshal.FreeHGlobal(valuesArrayPtr);
                }
                return viewValues;
            }
        }

        /// <summary>
        /// Reads the view-value count for the current CanID from the cache or queries the device
        /// and caches the result, zero included.
        /// </summary>
        private UInt16 GetNumberOfCurrentViewChannels()
        {
            UInt16 numberOfValues = 0;
            if (m_usNumViewValuesCache.ContainsKey(CanID))
            {
                numberOfValues = m_usNumViewValuesCache[CanID];
            }
            else
            {
                Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_GetNumberOfCurrentViewValues(DeviceID, E_FILTER.FILTER_ALL, ref numberOfValues);
                Helper2010.HandleError(iReturn, "GetNumberOfCurrentViewChannels", Device);
                // Add cannot hit a duplicate key here because the key was just checked as absent.
                m_usNumViewValuesCache.Add(CanID, numberOfValues);
            }
            return numberOfValues;
        }

        /// <summary>
        /// Returns a string consisting of a white space and the current CanId 
        /// enclosed in parenthesis. The string might be empty, e.g. if less than
        /// two messboxes are present.
        /// Example: " (1)"
        /// </summary>
        /// <returns></returns>
        internal string GetCurrentCanSuffix()
        {
            string returnValue = "";
            // HasAtLeastTwoMessboxes counts only YORK boxes; e.g. two YORK boxes and CanID 3 give
            // " (3)", one YORK box gives "".
            if (HasAtLeastTwoMessboxes)
            {
                returnValue = " (" + CanID + ")";
            }
            return returnValue;
        }

        /// <summary>Sets the Action taken. When starting a measurement szenario this is sat to Start. 
        /// When it is filished, it is set to ENgGETZERO.</summary>
        public E_MEAS_ACTION Action
        {
            set
            {
                MEAS_STATUS status = new MEAS_STATUS();
                // The enum is narrowed to a byte with unchecked, so only its lowest byte reaches
                // the device.
                status.byMeasState = unchecked((byte)value);
                this.Device.OnLogMessage(LogType.INFORMATION, 0, "Status will be set to " + (E_MEAS_ACTION)status.byMeasState);
                // The connection check runs before taking the lock, and the driver call happens
                // under the lock.
                CheckConnection();

                lock (this.Device)
                {
                    int iReturn = DriverObbera350_2010.OBBERA350SPI_SetMeasStatus(DeviceID, status);
                    Helper2010.HandleError(iReturn, "SetMeasStatus=" + value, this.Device);
                    this.Device.OnLogMessage(LogType.INFORMATION, 0, "Status was set to " + (E_MEAS_ACTION)status.byMeasState);
                }
            }
        }

        /// <summary>Gets the actual status of the messbox.</summary>
        public MEAS_STATUS Status
        {
            get
            {
                this.Device.OnLogMessage(LogType.DEBUG, 0, "entering GetStatus");
                CheckConnection();

                MEAS_STATUS status = new MEAS_STATUS();
                // Preset state value 6 is returned unchanged when the driver does not write the
                // struct, including when a DeviceException is caught.
                status.byMeasState = 6;
                int iReturn;
                try
                {
                    lock (this.Device)
                    {
                        DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 5000);

                        iReturn = DriverObbera350_2010.OBBERA350SPI_GetMeasStatus(DeviceID, ref status);

                        // A negative return triggers one retry; a second failure is only logged
                        // and the struct is returned as it stands.
                        if (iReturn < 0)
                        {
                            this.Device.OnLogMessage(LogType.DEBUG, 0, "GetStatus failed in first attempt");
                            iReturn = DriverObbera350_2010.OBBERA350SPI_GetMeasStatus(DeviceID, ref status);
                            if (iReturn < 0)
                            {
                                this.Device.OnLogMessage(LogType.DEBUG, 0, "GetStatus failed in second attempt");
                            }
                        }
                    }
                }
                catch (DeviceException)
                {
                    //retry in EVENT_ERROR event
                }

                this.Device.OnLogMessage(LogType.DEBUG, 0, "leaving GetStatus and returning " + (MEAS_VIEW_STATES)status.byMeasState + " / " + (E_MEASPROG_STATE)status.byMeasProgState);
                return status;
            }
        }

        public MeasMode MeasMode
        {
            get
            {
                CheckConnection();

                lock (this.Device)
                {
                    return GetMeasMode(GetCurrentMeasType());
                }
            }
            set
            {
                // Unmapped modes become MEAS_UNKNOWN; the count cache for the current box is
                // dropped afterwards so the next read fetches the new count.
                E_MEAS_TYPE measType = GetMeasType(value);
                SetMeasType(measType);
                ResetMeasCaches(CanID);
            }
        }

        /// <summary>
        /// Switches the measurement only if it differs from the current one, then waits until the
        /// displayed value list changes as confirmation.
        /// </summary>
        internal void SetMeasType(E_MEAS_TYPE measType)
        {
            Device.OnLogMessage(LogType.DEBUG, 0, "Setting measurement to " + measType);
            CheckConnection();
            lock (this.Device)
            {
                if (measType != GetCurrentMeasType())
                {
                    // The switch is refused unless the current box reports Idle; GetStatusBox
                    // reselects the same CanID and yields UndefinedPhase on any failure, which
                    // also refuses.
                    StatusBox statusBox = GetStatusBox(CanID);
                    if (statusBox != StatusBox.Idle)
                    {
                        Device.ThrowError(DeviceError.DEVERR_INVALIDSTATEFOR, statusBox.ToString());
                    }

                    // The value list before the switch is the baseline the polling loop compares
                    // against.
                    TVIEWVALUE[] oldViewValues = GetCurrentValues();
                    ResetMeasCaches(CanID);

                    Device.OnLogMessage(LogType.DEBUG, 666, "num of values before: " + oldViewValues.Length);
                    Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_SetCurrentMeasurement(DeviceID, unchecked((byte)measType));
                    Helper2010.HandleError(iReturn, "SetCurrentMeasurement", Device);

                    bool valuesChanged = false;
                    // Up to 100 polls with 100 ms sleeps, about 10 seconds, before
                    // DEVERR_UNEXPECTED is reported.
                    for (Int32 remainingTries = 100; remainingTries > 0; remainingTries--)
                    {
                        TVIEWVALUE[] newViewValues = GetCurrentValues();
                        Device.OnLogMessage(LogType.DEBUG, 666, "num of values after: " + newViewValues.Length);
                        if (newViewValues.Length != oldViewValues.Length)
                        {
                            valuesChanged = true;
                        }
                        else
                        {
                            // Same length: the lists count as changed as soon as any position
                            // holds a different channel ident.
                            for (int valueIndex = 0; valueIndex < Math.Min(newViewValues.Length, oldViewValues.Length); valueIndex++)
                            {
                                // value-idents are compared with each other
                                if (oldViewValues[valueIndex].tChannelInfo.dwIdent != newViewValues[valueIndex].tChannelInfo.dwIdent)
                                {
                                    valuesChanged = true;
                                    break;
                                }
                            }
                        }
                        Device.OnLogMessage(LogType.DEBUG, 0, "Changes found: " + valuesChanged + "; Remaining retries: " + remainingTries);

                        if (valuesChanged)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                    if (!valuesChanged)
                    {
                        Device.OnLogMessage(LogType.ERROR, 0, "measurement could not be set");
                        Device.ThrowError(DeviceError.DEVERR_UNEXPECTED);
                    }
                }
            }
        }

        internal E_MEAS_TYPE GetCurrentMeasType()
        {
            E_MEAS_TYPE measType = E_MEAS_TYPE.MEAS_UNKNOWN;
            // The I2C add-on box is never asked and always yields MEAS_UNKNOWN, which GetMeasMode
            // turns into Other.
            if (DeviceType != DeviceType.DEVICETYPE_ASSY_I2C_ADDON)
            {
                byte currentMeasType = 0;
                int iReturn = DriverObbera350_2010.OBBERA350SPI_GetCurrentMeasurement(DeviceID, out currentMeasType);
                Helper2010.HandleError(iReturn, "GetCurrentMeasurment", Device);
                measType = (E_MEAS_TYPE)currentMeasType;
                Device.OnLogMessage(LogType.INFORMATION, 0, "Getting MeasMode=" + measType);
            }
            return measType;
        }

        /// <summary>
        /// Maps device measurement types to MeasMode; anything outside these five becomes Other.
        /// </summary>
        private static MeasMode GetMeasMode(E_MEAS_TYPE measType)
        {
            switch (measType)
            {
                case E_MEAS_TYPE.MEAS_FLUEGAS: return MeasMode.Fluegas;
                case E_MEAS_TYPE.MEAS_DELTAP: return MeasMode.PressureDiff;
                case E_MEAS_TYPE.MEAS_DRAUGHT: return MeasMode.FineDraught;
                case E_MEAS_TYPE.MEAS_HCT: return MeasMode.HCT;
                case E_MEAS_TYPE.MEAS_SMOKE_NR: return MeasMode.SmokeNumber;
                default: return MeasMode.Other;
            }
        }

        /// <summary>
        /// Inverse mapping; Other and any unlisted mode become MEAS_UNKNOWN.
        /// </summary>
        private static E_MEAS_TYPE GetMeasType(MeasMode measMode)
        {
            switch (measMode)
            {
                case MeasMode.Fluegas: return E_MEAS_TYPE.MEAS_FLUEGAS;
                case MeasMode.PressureDiff: return E_MEAS_TYPE.MEAS_DELTAP;
                case MeasMode.FineDraught: return E_MEAS_TYPE.MEAS_DRAUGHT;
                case MeasMode.SmokeNumber: return E_MEAS_TYPE.MEAS_SMOKE_NR;
                case MeasMode.HCT: return E_MEAS_TYPE.MEAS_HCT;
                default: return E_MEAS_TYPE.MEAS_UNKNOWN;
            }
        }

        /// <summary>Gets the actual status of a single messbox.</summary>
        public virtual StatusBox GetStatusBox(Int32 iCanID)
        {
            // UndefinedPhase is returned if selecting the box or reading its status fails, because
            // all exceptions in the try are swallowed.
            StatusBox returnValue = StatusBox.UndefinedPhase;
            // The type check uses the DeviceType of the box selected before the switch, not the
            // requested one.
            if (IsBoxWithMeasurement(DeviceType) == false)
            {
                Device.ThrowError(DeviceError.DEVERR_NOTSUPPORTET);
            }
            lock (this.Device)
            {
                CheckConnection();
                try
                {
                    // Selecting the box changes CanID for the caller too; it is not restored here.
                    CanID = iCanID;

                    MEAS_STATUS statusStruct = this.Status;
                    returnValue = GetStatusBoxFrom(statusStruct);
                }
                catch { }
            }
            return returnValue;
        }

        public static StatusBox GetStatusBoxFrom(MEAS_STATUS measStatus)
        {
            StatusBox returnValue;
            // Both ZERO states map to Zeroing; unknown state bytes give UndefinedPhase.
            switch ((MEAS_VIEW_STATES)measStatus.byMeasState)
            {
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_IDLE: returnValue = StatusBox.Idle; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_RINSE: returnValue = StatusBox.FreshAir; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_RUNNING: returnValue = StatusBox.Measuring; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_STARTUP: returnValue = StatusBox.Initializing; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_ZERO: returnValue = StatusBox.Zeroing; break;
                case MEAS_VIEW_STATES.E_APP_STATE_ZERO_WANTS_START: returnValue = StatusBox.Zeroing; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_STABILZATION: returnValue = StatusBox.Stabilization; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_DEADTIME: returnValue = StatusBox.Deadtime; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_WAIT_EXIT: returnValue = StatusBox.WaitExit; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_WAIT_RAMP: returnValue = StatusBox.WaitRamp; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_WAIT_RINSE: returnValue = StatusBox.WaitRinse; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_WAIT_TEST: returnValue = StatusBox.WaitTest; break;
                case MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_WAIT_ZERO: returnValue = StatusBox.WaitZero; break;
                default: returnValue = StatusBox.UndefinedPhase; break;
            }
            return returnValue;
        }

        public ushort GetCurrentMeasurementId()
        {
            if (IsBoxWithMeasurement(DeviceType) == false)
            {
                Device.ThrowError(DeviceError.DEVERR_NOTSUPPORTET);
            }
            CheckConnection();

            lock (this.Device)
            {
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 5000);
                byte measurmentId = 0;
                Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_GetCurrentMeasurement(DeviceID, out measurmentId);
                Helper2010.HandleError(iReturn, "GetCurrentMeasurement", Device);
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 0);
                // The measurement byte and the application byte are packed into one 16-bit value
                // by Helper2010.MakeWord.
                ushort measurementId = Helper2010.MakeWord((byte)measurmentId, (byte)GetCurrentApplication());

                return measurementId;
            }
        }

        /// <summary>
        /// Only these six device types count as boxes that measure; the I2C add-on, 350XL and every
        /// other type do not.
        /// </summary>
        public bool IsBoxWithMeasurement(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.DEVICETYPE_350:
                case DeviceType.DEVICETYPE_330I:
                case DeviceType.DEVICETYPE_YORK:
                case DeviceType.DEVICETYPE_350AS:
                case DeviceType.DT_obbera350_M_USB:
                case DeviceType.DT_obbera324_MULTI_1000:
                    return true;
                case DeviceType.DEVICETYPE_ASSY_I2C_ADDON:
                case DeviceType.DEVICETYPE_350XL:
                default:
                    return false;
            }
        }
        /// <summary>
        /// True only when the device is not a lone box and at least one stored box is a 350XL.
        /// </summary>
        public bool IsCuWithBoxes()
        {
            bool hasBox = false;
            if (IsOnlyAMessbox == false)
            {
                foreach (Messbox mbox in Messboxes.Values)
                {
                    if (mbox.DeviceType == DeviceType.DEVICETYPE_350XL)
                    {
                        hasBox = true;
                        break;
                    }
                }
            }

            return hasBox;
        }

        internal void CheckIfIdle()
        {
            StatusBox statusBox = GetStatusBox(CanID);
            if (statusBox != StatusBox.Idle)
            {
                Device.ThrowError(DeviceError.DEVERR_INVALIDSTATEFOR, "device not idle, status was " + statusBox);
            }
        }

        /// <summary>
        /// Sets the device mode to slave mode or to base unit mode.
        /// </summary>
        public void SetDeviceMode(E_DEVICE_MODE mode)
        {
            lock (this.Device)
            {
                // Without a valid device ID the call does nothing.
                if (DeviceID == Constants350.INVALID_DEVICEID) { return; }
                TimeSpan timeSpan = DateTime.Now - this.m_TimeSlaveModeSet;

                // Resends only after SET_SLAVE_MODE_EACH_SECONDS have passed since the last send,
                // except that the default enum value of mode is always sent.
                if ((timeSpan.TotalSeconds) > Constants350.SET_SLAVE_MODE_EACH_SECONDS ||
                    mode == default(E_DEVICE_MODE))
                // repeat setting slave mode, because 350 seems to disconnect after some time (about 10 seconds)
                {
                    lock (this.Device)
                    {
                        // An I2C add-on cannot take the mode itself, so it is sent through the
                        // first other box.
                        if (DeviceType != DeviceType.DEVICETYPE_ASSY_I2C_ADDON)
                        {
                            SetDeviceModeOnOneBox(mode);
                        }
                        else
                        {
                            SetDeviceModeOnFirstOtherBoxFound(mode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Temporarily selects the first stored box that is not the current one and not an add-on,
        /// sends the mode, and reselects the original box.
        /// </summary>
        private void SetDeviceModeOnFirstOtherBoxFound(E_DEVICE_MODE mode)
        {
            int originalCanId = CanID;
            foreach (Messbox mbox in Messboxes.Values)
            {
                if ((mbox.CanID != originalCanId) && mbox.DeviceType != DeviceType.DEVICETYPE_ASSY_I2C_ADDON)
                {
                    CanID = mbox.CanID;
                    SetDeviceModeOnOneBox(mode);
                    break;
                }
            }
            // The restore also goes through the CanID setter, which may send a selection to the
            // hardware again.
            CanID = originalCanId;
        }

        private void SetDeviceModeOnOneBox(E_DEVICE_MODE mode)
        {
            // Over CANcase XL links nothing is sent and the timestamp is not updated, so each
            // later call passes the time check again.
            if (!IsConnectedViaCanCaseXL)
            {
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 6500);
                DriverObbera350_2010.OBBERA350SPI_SetDeviceMode(DeviceID, mode);
                DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 0);
                this.m_TimeSlaveModeSet = DateTime.Now;
            }
        }

        public ProgramState GetMeasProgState()
        {
            CheckConnection();
            lock (this.Device)
            {
                // Status is read fresh from the device on each call; ACTIVE maps to Waiting,
                // INACTIVE to Terminated, unknown values to Invalid.
                switch ((E_MEASPROG_STATE)Status.byMeasProgState)
                {
                    case E_MEASPROG_STATE.PROGSTATE_ACTIVE:
                        return ProgramState.Waiting;
                    case E_MEASPROG_STATE.PROGSTATE_INACTIVE:
                        return ProgramState.Terminated;

                    case E_MEASPROG_STATE.PROGSTATE_ZEROING:
                    case E_MEASPROG_STATE.PROGSTATE_RAMP_UP:
                    case E_MEASPROG_STATE.PROGSTATE_TEST_DATA:
                    case E_MEASPROG_STATE.PROGSTATE_RINSE:
                        return ProgramState.Running;

                    case E_MEASPROG_STATE.PROGSTATE_WAIT_RAMP:
                        return ProgramState.WaitingForRampUp;
                    case E_MEASPROG_STATE.PROGSTATE_WAIT_RINSE:
                        return ProgramState.WaitingForRinse;
                    case E_MEASPROG_STATE.PROGSTATE_WAIT_TEST:
                        return ProgramState.WaitingForTestData;
                    case E_MEASPROG_STATE.PROGSTATE_WAIT_ZERO:
                        return ProgramState.WaitingForZeroing;

                    default:
                        return ProgramState.Invalid;
                }
            }
        }

        /// <summary>
        /// Clears the cached application, the slave-mode timestamp, the restart flag and all
        /// view-value counts; the selected CanID is kept.
        /// </summary>
        public void Reset()
        {
            this.m_App = E_APPLICATION.APPLICATION_NUM_OF;
            this.m_TimeSlaveModeSet = DateTime.MinValue;
            this.IsCurrentlyRestarting = false;
            this.m_usNumViewValuesCache.Clear();
        }

        public void ResetCanId()
        {
            m_iCanID = -1;
        }

        /// <summary>
        /// Only YORK devices accept the shutdown request; the restart flag is set only after the
        /// return code has been handled.
        /// </summary>
        public void RestartDevice()
        {
            lock (this.Device)
            {
                if (DeviceType != DeviceType.DEVICETYPE_YORK)
                {
                    Device.ThrowError(DeviceError.DEVERR_NOTSUPPORTET);
                }

                int iReturn = DriverObbera350_2010.OBBERA350SPI_SetShutdown(DeviceID, 1);
                Helper2010.HandleError(iReturn, "SetShutdown", Device);
                IsCurrentlyRestarting = true;
            }
        }

        public bool HasAtLeastTwoMessboxes
        {
            get
            {
                // Only boxes of type DEVICETYPE_YORK are counted; other types never make this
                // true.
                int countOfYorks = 0;
                foreach (Messbox messbox in Messboxes.Values)
                {
                    if (messbox.DeviceType == DeviceType.DEVICETYPE_YORK)
                    {
                        countOfYorks++;
                    }
                }
                return (countOfYorks >= 2);
            }
        }

        /// <summary>
        /// Copies the tail of the shared communication log into the device log, but only when
        /// logging is on and the file was written within the last 10 seconds.
        /// </summary>
        public void CopyObbera350LogToSystemLog()
        {
            string filePath = Constants350.LOG_FILE_PATH;

            if (LogCommunication && File.Exists(filePath))
            {
                try
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                    TimeSpan lastModificationTime = DateTime.Now - fileInfo.LastWriteTime;
                    if (lastModificationTime.TotalSeconds <= 10)
                    {
                        string obbera350Log = File.ReadAllText(filePath);
                        // Keeps the last 2000 characters at most; shorter files start at 0.
                        int chunkStart = Math.Max(0, obbera350Log.Length - 2000);
                        // Skips to the start of the next line; e.g. for 5000 characters chunkStart
                        // is 3000, and a newline at 3012 starts the text at 3013; with no newline
                        // IndexOf gives -1, so the whole file is used.
                        string obbera350LogChunk = obbera350Log.Substring(obbera350Log.IndexOf('\n', chunkStart) + 1); // start at next line
                        string prefix = "\n                     ";
                        // Each line break is replaced by the indent prefix so the lines align
                        // under the header.
                        Device.OnLogMessage(LogType.ERROR, 350, "Content of 350 log:" + prefix + obbera350LogChunk.Replace("\n\r", "\n").Replace("\n", prefix));
                    }
                    else
                    {
                        Device.OnLogMessage(LogType.ERROR, 350, "Content of 350 log not relevant, since last write access was " + lastModificationTime.TotalSeconds.ToString("F0") + " seconds ago");
                    }
                }
                catch { }
            }
        }

        public string SmokePumpNumber
        {
            get
            {
                lock (this.Device)
                {
                    if (DeviceType != DeviceType.DEVICETYPE_330I &&
                        DeviceType != DeviceType.DEVICETYPE_YORK &&
                        DeviceType != DeviceType.DEVICETYPE_350)
                    {
                        Device.ThrowError(DeviceError.DEVERR_NOTSUPPORTET);
                    }

                    CheckConnection();

                    UInt32 writeprotect = 0;
                    // The buffer holds the maximum length plus one for the terminating character.
                    StringBuilder pumpNo = new StringBuilder(Constants350.MAX_SMOKE_PUMP_NUM_LENGTH + 1);

                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 5000);
                    DriverObbera350_2010.OBBERA350SPI_GetSmokePumpNumber(
                        DeviceID,
                        ref writeprotect,
                        pumpNo,
                        (UInt32)(Constants350.MAX_SMOKE_PUMP_NUM_LENGTH + 1)
                        );
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 0);

                    return pumpNo.ToString();
                }
            }
            set
            {
                lock (this.Device)
                {
                    // The value must be non-null and at most MAX_SMOKE_PUMP_NUM_LENGTH characters
                    // before the device type is checked.
                    NValidate.Framework.Demand.That(value, "value for SmokePumpNumber").IsNotNull();
                    NValidate.Framework.Demand.That(value.Length, "length of value for SmokePumpNumber").IsLessThanOrEqualTo(Constants350.MAX_SMOKE_PUMP_NUM_LENGTH);

                    if (DeviceType != DeviceType.DEVICETYPE_330I &&
                      DeviceType != DeviceType.DEVICETYPE_350 &&
                      DeviceType != DeviceType.DEVICETYPE_YORK)
                    {
                        Device.ThrowError(DeviceError.DEVERR_NOTSUPPORTET);
                    }

                    CheckConnection();

                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 5000);
                    // The length passed includes one extra for the terminating character, matching
                    // the getter's buffer size.
                    Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_SetSmokePumpNumber(DeviceID, (UInt32)(value.Length + 1), value);
                    Helper2010.HandleError(iReturn, "SetSmokePumpNumber", Device);
                }
            }
        }

        internal Country350_2010 GetCurrentCountry()
        {
            UInt16 countryIdRetrieved = 0;
            // The country ID read from the device is logged in readable form and wrapped with the
            // current DeviceType.
            Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_GetCountry(DeviceID, ref countryIdRetrieved);
            Helper2010.HandleError(iReturn, "GetCountry", Device);
            Device.OnLogMessage(LogType.INFORMATION, 0, "current country=" + IdToString.GetCountryLong(DeviceType, countryIdRetrieved));
            Country350_2010 country = new Country350_2010(DeviceType, countryIdRetrieved);
            return country;
        }
        /// <summary>
        /// Removing an absent key is a no-op, so this can be called for any address.
        /// </summary>
        private void ResetMeasCaches(int iCanId)
        {
            m_usNumViewValuesCache.Remove(iCanId);
        }

        /// <summary>
        /// Walks every measuring box, selecting each one, and stops at the first that runs a
        /// program or is not idle; the original CanID is restored afterwards.
        /// </summary>
        internal bool IsPerformingAnyMeasurements()
        {
            int originalCanId = CanID;
            bool anyMessboxIsPerformingMeasurements = false;
            foreach (Messbox messbox in Messboxes.Values)
            {
                if (IsBoxWithMeasurement(messbox.DeviceType))
                {
                    CanID = messbox.CanID;
                    // A failed status read yields UndefinedPhase from GetStatusBox, which counts
                    // as not idle and so reports measuring.
                    if( (GetMeasProgState() == ProgramState.Running) ||
                        (GetStatusBox(messbox.CanID) != StatusBox.Idle) )
                    {
                        anyMessboxIsPerformingMeasurements = true;
                        break;
                    }
                }
            }
            CanID = originalCanId;
            Device.OnLogMessage(LogType.INFORMATION, 0, "device is performing measurements: " + anyMessboxIsPerformingMeasurements);
            return anyMessboxIsPerformingMeasurements;
        }

        public bool IsConnectedViaCanCaseXL
        {
            get
            {
                // The four CANcase XL connection types decide both logging and the skipping of
                // device-mode sends.
                return  (this.Connection.Type == Obbera350ConnectionType.CASEXL_350_BLUETOOTH) ||
                        (this.Connection.Type == Obbera350ConnectionType.CASEXL_350_COM) ||
                        (this.Connection.Type == Obbera350ConnectionType.CASEXL_350_LAN) ||
                        (this.Connection.Type == Obbera350ConnectionType.CASEXL_350_USB);
            }
        }

        public bool HasAnalogBox
        {
            get
            {
                // True if any stored box is an I2C add-on.
                bool hasAnalogBox = false;
                foreach (Messbox mbox in Messboxes.Values)
                {
                    if (mbox.DeviceType == DeviceType.DEVICETYPE_ASSY_I2C_ADDON)
                    {
                        hasAnalogBox = true;
                        break;
                    }
                }
                return hasAnalogBox;
            }
        }

        public int GetCanIdFromSerialNumber(String strSerialNumber)
        {
            // Only the first eight characters are compared; a null argument fails on Length.
            if (strSerialNumber.Length > 8)
            {
                strSerialNumber = strSerialNumber.Substring(0, 8);
            }
            // 0 means no match, a value outside the 1..MAX_CAN_ID range the CanID setter accepts.
            int returnValue = 0;
            foreach (Messbox mbox in this.Messboxes.Values)
            {
                if (mbox.SerialNumber == strSerialNumber)
                {
                    returnValue = mbox.CanID;
                    break;
                }
            }
            return returnValue;
        }

        public virtual string FirmwareVersion
        {
            get
            {
                lock (this.Device)
                {
                    CheckConnection();
                    ushort firmwareVersion = 0;
                    int iReturn;

                    iReturn = DriverObbera350_2010.OBBERA350SPI_GetFirmwareVersion(DeviceID, ref firmwareVersion);
                    Helper2010.HandleError(iReturn, "GetFirmwareVersion", Device);

                    string firwareVersionString = this.Device.FormatFirmwareVersion(firmwareVersion);

                    this.Device.OnLogMessage(LogType.DEBUG, 0, "Returning firmware version" + firwareVersionString);
                    return firwareVersionString;
                }
            }
        }

        public virtual DateTime FirmwareDate
        {
            get
            {
                lock (this.Device)
                {
                    CheckConnection();
                    TDATE tDate = new TDATE();
                    Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_GetFirmwareDate(DeviceID, ref tDate);
                    Helper2010.HandleError(iReturn, "GetFirmwareDate", Device);
                    // The DateTime constructor rejects zero or out-of-range year, month or day
                    // values with ArgumentOutOfRangeException.
                    return new DateTime((int)tDate.wYear, (int)tDate.byMonth, (int)tDate.byDay);
                }
            }
        }

        public FILEPOSINFO GetActiveMeasPlace()
        {
            // All three numbers start at uint.MaxValue, the "not set" marker; non-measuring device
            // types get these markers back without any driver call.
            FILEPOSINFO activeDevice = new FILEPOSINFO();
            activeDevice.dwFolderNr = uint.MaxValue;
            activeDevice.dwMeasPlaceNr = uint.MaxValue;
            activeDevice.dwProtNr = uint.MaxValue;

            if (IsBoxWithMeasurement(DeviceType))
            {
                lock (this.Device)
                {
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 5000);
                    Int32 iReturn = DriverObbera350_2010.OBBERA350SPI_GetActiveElements(DeviceID, ref activeDevice);
                    DriverObbera350_2010.OBBERA350SPI_SetTimeout(DeviceID, 0);
                    Helper2010.HandleError(iReturn, "GetActiveElements", this.Device);

                    Device.OnLogMessage(LogType.INFORMATION, 0, "Active: measplace " + activeDevice.dwMeasPlaceNr + " at folder " + activeDevice.dwFolderNr);

                    // A marker still present after the read means the device has no active
                    // measuring place or folder; the protocol number is not checked.
                    if (activeDevice.dwMeasPlaceNr == uint.MaxValue)
                    {
                        Device.ThrowError(DeviceError.DEVERR_UNEXPECTED, "no active measplace set");
                    }
                    if (activeDevice.dwFolderNr == uint.MaxValue)
                    {
                        Device.ThrowError(DeviceError.DEVERR_UNEXPECTED, "no active folder set");
                    }
                }
            }
            return activeDevice;
        }
    }
}
