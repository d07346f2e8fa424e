/*
 * Serves the Obbera350_2010 device members from in-memory fields instead of a live connection: the
 * constructor calls InitFakeDevice1, which fills locations, fuels, sensors, messboxes, protocols,
 * logger programmes and other preset data, and most overrides then just return or store the
 * matching field. Public Return... properties let calling code change what those overrides report,
 * such as the connect result, firmware version, program state, or the Excel and XML files used for
 * online values and protocols. Online measurement works as a small state machine. StartOnline
 * resets zeroing progress, and repeated PassedPercentageOfZeroing calls raise it by 10 until
 * IsOnlineReady holds. When a values file is set, ReadOnlineConfiguration must run before
 * ReadOnlineValues, because it loads the worksheet and rewinds the row cursor. Sensor values are
 * redrawn at random on every read of the sensor data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Infragistics.Documents.Excel;
using SydaTia.Log;
using DalmeRex;
using ElnoRex;
using System.Windows.Forms;
using NValidate.Framework;
using ElnoRex.Obbera350_2010;
using System.Collections;

namespace ElnoRex.Obbera350_2010
{
    public class TestFakeObbera350_2010 : Obbera350_2010
    {
        /// <summary>
        /// Sizes only the initial print text array; InitFakeDevice1 replaces it with its own four
        /// lines, and ReturnPrintTextNumber reports the length of whatever array is current.
        /// </summary>
        private const int mPrintTextRowCount = 4;
        /// <summary>
        /// Zero-based worksheet row read by the next ReadRowFromOnlineValueFile call;
        /// ReadOnlineConfiguration resets it to 0, and hitting a row with an empty first cell sets
        /// it back to 1.
        /// </summary>
        private int miOnlineFileRow;
        /// <summary>
        /// First worksheet of the online values workbook; only ReadOnlineConfiguration sets it and
        /// StopOnline clears it, so row reads in between depend on it.
        /// </summary>
        private Worksheet mOnlineWorkSheet;
        /// <summary>
        /// Shared by every RandomValueForSensor call; the constructor creates it before
        /// InitFakeDevice1 because that method already draws sensor values from it.
        /// </summary>
        private Random mRandom;

        /// <summary>
        /// Messbox that DeviceType and DeviceName act on; it starts as the entry at
        /// Messboxes.Values[0] and is replaced whenever CanID is set.
        /// </summary>
        private Messbox mCurrentMessbox;
        /// <summary>
        /// Cursor into FuelList for the fuel GetCurrentFuelInfo returns next.
        /// </summary>
        private int miFuelToReturn;


    //----------------------- bw INTERFACE PROPERTIES ------------------------

        #region bw INTERFACE PROPERTIES

        private Messboxes m_Messboxes;
        /// <summary>
        /// Built once by InitFakeDevice1 with four entries, and there is no setter, so that
        /// collection stays for the object's life.
        /// </summary>
        public override Messboxes Messboxes
        {
            get { return m_Messboxes; }
        }

        public override string FirmwareVersion
        {
            get { return ReturnFirmwareVersion; }
        }

        public override string SerialNumber
        {
            get { return "serialno"; }
        }

        public override DeviceType DeviceType
        {
            get
            {
                // Without a current messbox the type falls back to unknown instead of throwing.
                if (mCurrentMessbox != null)
                {
                    return mCurrentMessbox.DeviceType;
                }
                return DeviceType.unknown;
            }
        }

        private AnalogChannel[] mAnalogChannels;
        public override AnalogChannel[] AnalogChannels
        {
            get { return mAnalogChannels; }
            set { mAnalogChannels = value; }
        }

        private string mPassword;
        public override string Password
        {
            get { return mPassword; }
            set { mPassword = value; }
        }

        private DateTime mDateTime;
        public override DateTime DateTime
        {
            get{return mDateTime;}
            set {mDateTime = value;}
        }

        /// <summary>
        /// Returns whatever is stored through ReturnProgramState; InitFakeDevice1 starts it at
        /// Terminated.
        /// </summary>
        public override ProgramState ProgramState
        {
            get { return mReturnProgramState; }
        }

        private int mBusAddress;
        public override int BusAddress
        {
            get
            {
                // A zero field counts as unset and is filled from CanID on first read.
                if (mBusAddress == 0)
                {
                    mBusAddress = CanID;
                }
                return CanID;
            }
            set { mBusAddress = value; }
        }

        /// <summary>
        /// Set only by InitFakeDevice1 to three fuels; GetCurrentFuelInfo and ReturnFuelNames both
        /// read this array.
        /// </summary>
        private FuelData350_2010[] mFuelList;
        public override FuelData350_2010[] FuelList
        {
            get { return mFuelList; }
        }

        private Country350_2010 mCountry;
        public override Country350_2010 Country
        {
            get { return mCountry; }
            set { mCountry = value; }
        }

        public override bool IsMaritime
        {
            get { return false; }
        }

        private int mDilutionFactor;
        public override int DilutionFactor
        {
            get { return mDilutionFactor; }
            set { mDilutionFactor = value; }
        }

        public override string DeviceName
        {
            // Reads and writes the name on the current messbox, so setting CanID changes which
            // name is seen; with no current messbox this throws NullReferenceException.
            get { return mCurrentMessbox.DeviceName; }
            set { mCurrentMessbox.DeviceName = value; }
        }

        public override string Name
        {
            get { return "readonly Name of device"; }
        }

        private int mCanID;
        public override int CanID
        {
            get
            {
                OnLogMessage(LogType.Debug, 0, "Getting CanID=");
                return mCanID;
            }
            set
            {
                mCanID = value;
                // Looks the new id up through the Messboxes indexer, so DeviceType and DeviceName
                // follow the selected entry; behaviour for an id not in the collection is up to
                // that indexer.
                mCurrentMessbox = Messboxes[CanID];
            }
        }

        private ProgAction350 m_ProgAction;
        public override ProgAction350 ProgAction
        {
            set
            {
                // The new value is logged at debug level before it is stored.
                OnLogMessage(LogType.Debug, 0, "Setting ProgAction=" + value);
                m_ProgAction = value;
            }
        }

        private UserView350[] mUserViews;
        public override UserView350[] UserView
        {
            get { return mUserViews; }
            set { mUserViews = value; }
        }

        private StatusBox mStatusBox = default(StatusBox);

        public override StatusBox StatusBox
        {
            get { return mStatusBox; }
            set { mStatusBox = value; }
        }

        public override bool Connected
        {
            // Uses the same flag as ReturnIsAlive, so Connect, Disconnect, IsAlive and this
            // property all see one state.
            get { return mReturnIsAlive; }
        }

        /// <summary>
        /// Created in InitFakeDevice1 and filled there with three protocol entries.
        /// </summary>
        private Protocols mProtocols = null;
        public override Protocols Protocols
        {
            get
            {
                return mProtocols;
            }
        }

        public LoggerProgramme[] LoggerProgrammes
        {
            get { return mloggerProgrammes; }
            set { mloggerProgrammes = value; }
        }

        #endregion

        /// <summary>
        /// Three LoggerProgramme2010 entries from InitFakeDevice1; the array length is the upper
        /// bound checked by GetLoggerPgm and SetLoggerPgm.
        /// </summary>
        private LoggerProgramme[] mloggerProgrammes;

        //----------------------- eof INTERFACE PROPERTIES -----------------------

        #region  Constructors

        public TestFakeObbera350_2010( DalmeRex.Obbera350Connection connection350_2010, bool bLogCommunication) : base(connection350_2010, bLogCommunication)
        {
            // Must exist before InitFakeDevice1 runs, since that method calls RandomValueForSensor
            // for each sensor.
            mRandom = new Random();
            this.InitFakeDevice1();
        }

        #endregion

        // ------------------------- bw INFRASTRUCTURE ------------------------------

        #region bw INFRASTRUCTURE

        #region bw Connect & Disconnect

        public override void Connect()
        {
            // Any preset connect result other than NoError makes connecting fail; the alive flag
            // is set only when this check passes.
            if (mReturnConnect != DeviceError.NoError)
            {
                base.ThrowError(ReturnConnect);
                throw new DeviceException(DeviceError.CommunicationError, "wusste net wie");
            }
            mReturnIsAlive = true;
        }

        public override void ThrowError(DeviceError deviceError, string strDescription)
        {
            // Shows a modal message box naming the error and a calling method found by
            // Helper2010.GetCallingMethodName(4), then hands the error on to the base class;
            // execution waits until the box is closed.
            MessageBox.Show(deviceError.ToString() + "caused by " + Helper2010.GetCallingMethodName(4));
            base.ThrowError(deviceError, strDescription);
        }
        
        public override void Disconnect()
        {
            // After this, IsAlive reports a communication error and Connected returns false until
            // Connect succeeds again.
            ReturnIsAlive = false;
        }

        public override SignalQuality ConnectionQuality
        {
            get { return SignalQuality.Jesus; }
        }

        #endregion

        #endregion

        #region bw DEVICE - TEST_IN_SOFTWIZARD_MEASUREMENT - Commands

        public override DateTime FirmwareDate
        {
            get { return new DateTime(2011, 11, 11); }
        }

        /// <summary>
        /// Set by StartOnline and cleared by StopOnline.
        /// </summary>
        private bool mReturnIsPerformingAnyMeasurements = false;
        
        public override bool IsPerformingAnyMeasurements()
        {
            return mReturnIsPerformingAnyMeasurements;
        }

        public override bool IsNO2AdditionUsefull()
        {
            return true;
        }

        private bool mReturnIsAlive = false;
        public bool ReturnIsAlive
        {
            get { return mReturnIsAlive; }
            set { mReturnIsAlive = value; }
        }

        public override void IsAlive()
        {
            // A cleared alive flag turns this check into a CommunicationError raised through the
            // base class.
            if (!mReturnIsAlive)
            {
                base.ThrowError(DeviceError.CommunicationError);
            }
        }

        public override void SynchronizeTime()
        {
            // Takes the local clock, so the DateTime property afterwards reflects the time of this
            // call.
            mDateTime = DateTime.Now;
        }

        /// <summary>
        /// Indexed directly by GetPrintText and SetPrintText, so a line outside 0 to Length-1
        /// throws IndexOutOfRangeException.
        /// </summary>
        private string[] mReturnPrintTexts = new string[mPrintTextRowCount];
        public int ReturnPrintTextNumber
        {
            get { return mReturnPrintTexts.Length; }
        }
        public string[] ReturnPrintTexts
        {
            get { return mReturnPrintTexts; }
            set { mReturnPrintTexts = value; }
        }

        public override int GetPrintTextNumber()
        {
            return ReturnPrintTextNumber;
        }
        
        public override string GetPrintText(int iLine)
        {
            return ReturnPrintTexts[iLine];
        }

        public override void SetPrintText(int iLine, string strText)
        {
            ReturnPrintTexts[iLine] = strText;
        }

        private int mReturnAdditionalOnlineDigits;

        /// <summary>
        /// InitFakeDevice1 presets this to 2; the value is only stored and returned.
        /// </summary>
        public override int AdditionalOnlineDigits
        {
            get
            {
                return mReturnAdditionalOnlineDigits;
            }
            set
            {
                mReturnAdditionalOnlineDigits = value;
            }
        }

        public override void StartOnline()
        {
            // Resets zeroing progress so IsOnlineReady stays false until PassedPercentageOfZeroing
            // has been called ten times after this.
            mReturnIsPerformingAnyMeasurements = true;
            mReturnPassedPercentageOfZeroing = 0;
            mTriesPercentageZeroing = 0;

            mReturnIsOnlineRunning = true;
        }

        public override void StopOnline()
        {
            // Dropping the worksheet means ReadOnlineConfiguration has to run again before
            // ReadOnlineValues can read rows from the values file.
            mOnlineWorkSheet = null;
            mReturnIsPerformingAnyMeasurements = false;
            mReturnIsOnlineRunning = false;
        }

        private int mTriesPercentageZeroing;
        private int mReturnPassedPercentageOfZeroing;

        /// <summary>
        /// Each call counts one try. Tries 1 to 10 store 10, 20 and so on up to 100 percent, and
        /// later calls keep returning 100 because the value is no longer changed. Example: after
        /// StartOnline the third call returns 30 and the tenth returns 100, which makes
        /// IsOnlineReady true.
        /// </summary>
        public override int PassedPercentageOfZeroing()
        {
            mTriesPercentageZeroing++;
            if (mTriesPercentageZeroing <= 10)
            {
                mReturnPassedPercentageOfZeroing = mTriesPercentageZeroing * 10;
            }
            return mReturnPassedPercentageOfZeroing;
        }


        /// <summary>
        /// Source of GetIdentInfo and of the user views built by FillUserViews.
        /// </summary>
        private IdentInfo350_2010[] mReturnIdentInfo;
        public IdentInfo350_2010[] ReturnIdentInfo
        {
            get { return mReturnIdentInfo; }
            set { mReturnIdentInfo = value; }
        }

        public override IdentInfo350_2010[] GetIdentInfo()
        {
            return mReturnIdentInfo;
        }

        public override string[] ReadOnlineConfiguration()
        {
            // With a values file set, the file's first row serves as the header. Without one, each
            // sensor gets a header made of its unit name followed by its sensor name. A path that
            // does not exist throws FileNotFoundException before the worksheet or row cursor
            // changes.
            if (mReturnOnlineValuesFile != null && mReturnOnlineValuesFile.Length > 0)
            {
                if (File.Exists(mReturnOnlineValuesFile))
                {
                    Workbook book = Workbook.Load(mReturnOnlineValuesFile);
                    mOnlineWorkSheet = book.Worksheets[0];
                }
                else
                {
                    throw new System.IO.FileNotFoundException("Excel file " + mReturnOnlineValuesFile + " given in ReturnOnlineValuesFile does not exist");
                }
                // Row 0 holds the headers, so after this read the following ReadOnlineValues calls
                // start at row 1.
                miOnlineFileRow = 0;
                return ReadRowFromOnlineValueFile();
            }
            // Reading sensor data also redraws every ActualValue, although only names and units
            // are used here.
            Sensor350_2010[] sensors = GetSensorData();
            string[] strNames = new string[sensors.Length];
            for (int iSensorIndex = 0; iSensorIndex < sensors.Length; iSensorIndex++)
            {
                strNames[iSensorIndex] = base.GetUnitName(sensors[iSensorIndex].Unit) + sensors[iSensorIndex].Name;
            }
            return strNames;
        }

        private bool m_ReturnOnlineValuesFreshAir;

        public override bool OnlineValuesFreshAir
        {
            get { return m_ReturnOnlineValuesFreshAir; }
            set { m_ReturnOnlineValuesFreshAir = value; }
        }

        public override bool HasFreshAirValve
        {
            get { return true; }
        }

        /// <summary>
        /// Starts switched to gas; only the setter changes it.
        /// </summary>
        private bool mReturnFreshAirValveSwitchedToGas = true;
        public override bool IsFreshAirValveSwitchedToGas
        {
            get
            {
                return mReturnFreshAirValveSwitchedToGas;
            }
            set
            {
                mReturnFreshAirValveSwitchedToGas = value;
            }
        }

        private bool mReturnIsOnlineRunning = false;
        public override bool IsOnlineRunning()
        {
            return mReturnIsOnlineRunning;
        }

        public override int GetMinOnlineCycle()
        {
            return 1;
        }


        public override bool HasOnlineOptions()
        {
            return true;
        }

        public override string[] ReadOnlineValues()
        {
            // Uses the same file test as ReadOnlineConfiguration. With a file it returns the next
            // worksheet row. Otherwise it returns each sensor's freshly drawn ActualValue as text,
            // in the order of the sensor array.
            if (mReturnOnlineValuesFile != null && mReturnOnlineValuesFile.Length > 0)
            {
                return ReadRowFromOnlineValueFile();
            }
            else
            {
                Sensor350_2010[] sensors = GetSensorData();
                string[] strValues = new string[sensors.Length];
                for (int iValues = 0; iValues < sensors.Length; iValues++)
                {
                    strValues[iValues] = sensors[iValues].ActualValue.ToString();
                }
                return strValues;
            }
        }

        private string mReturnOnlineValuesFile;
        public string ReturnOnlineValuesFile
        {
            get { return mReturnOnlineValuesFile; }
            set { mReturnOnlineValuesFile = value; }
        }

        /// <summary>
        /// Collects cells from column 0 rightwards until the first null or empty cell, then moves
        /// to the next row. A row whose first cell is null ends the data: the call returns an empty
        /// array and jumps back to row 1. Example: with rows 0 to 2 filled and row 3 empty,
        /// successive calls give the headers, row 1, row 2, an empty array, then row 1 again. It
        /// needs the worksheet loaded, otherwise it throws NullReferenceException.
        /// </summary>
        private string[] ReadRowFromOnlineValueFile()
        {
            List<string> lstRow = new List<string>();
            int iColumn = 0;
            object cellValue = mOnlineWorkSheet.Rows[miOnlineFileRow].Cells[iColumn].Value;
            if (cellValue == null)
            {
                miOnlineFileRow = 1;
            }
            else
            {
                String strCell = cellValue.ToString();
                // A cell whose text is empty ends the row just like a null cell.
                while (strCell != null && strCell.Length > 0)
                {
                    lstRow.Add(strCell);
                    iColumn++;
                    if (mOnlineWorkSheet.Rows[miOnlineFileRow].Cells[iColumn].Value != null)
                    {
                        strCell = mOnlineWorkSheet.Rows[miOnlineFileRow].Cells[iColumn].Value.ToString();
                    }
                    else
                    {
                        strCell = null;
                    }
                }
                miOnlineFileRow++;
            }
            return lstRow.ToArray();
        }

        private float[] mReturnCellVal;
        public float[] ReturnCellVal
        {
            get { return mReturnCellVal; }
            set { mReturnCellVal = value; }
        }

        private int mReturnFreeMemory;
        public int ReturnFreeMemory
        {
            get { return mReturnFreeMemory; }
            set { mReturnFreeMemory = value; }
        }
        /// <summary>
        /// True only once zeroing has reached 100 percent, which needs at least ten
        /// PassedPercentageOfZeroing calls since StartOnline.
        /// </summary>
        public override bool IsOnlineReady()
        {
            return mReturnPassedPercentageOfZeroing >= 100;
        }

        #endregion

        #region bw DEVICE - TEST_IN_SOFTWIZARD_MEASUREMENT - Locations

        /// <summary>
        /// InitFakeDevice1 presets 15; LoadLocations checks the combined count against it.
        /// </summary>
        private int mReturnMaxAllowedLocations;
        public int ReturnMaxAllowedLocations
        {
            get { return mReturnMaxAllowedLocations; }
            set { mReturnMaxAllowedLocations = value; }
        }

        public override int MaxAllowedLocations
        {
            get { return mReturnMaxAllowedLocations; }
        }

        /// <summary>
        /// GetAllLocations hands out this array itself, so a caller's edits to its elements change
        /// the stored list until LoadLocations or RemoveLocations swaps in a new array.
        /// </summary>
        private LocationDescr[] mReturnGetAllLocations;

        public override LocationDescr[] GetAllLocations()
        {
            return mReturnGetAllLocations;
        }

        public override void ChangeLocation(LocationDescr location)
        {
            // Matches on folder and location text and replaces every matching entry with the
            // passed description; when nothing matches, the list is left as it was.
            for (int iDevice = 0; iDevice < mReturnGetAllLocations.Length; iDevice++)
            {
                if ((mReturnGetAllLocations[iDevice].strFolder == location.strFolder) &&
                    (mReturnGetAllLocations[iDevice].strLocation == location.strLocation))
                {
                    mReturnGetAllLocations[iDevice] = location;
                }
            }
        }

        public override void LoadLocations(LocationDescr[] locations)
        {
            // Appends the given locations after the stored ones in a new array. Example: 3 stored
            // plus 5 new gives 8, which passes the IsLessThan check against the preset limit of
            // 15.
            int loadedLocations = mReturnGetAllLocations.Length + locations.Length;
            LocationDescr[] descr = new LocationDescr[loadedLocations];
            Demand.That(loadedLocations, "new array size").IsLessThan(mReturnMaxAllowedLocations);
            for (int j = 0; j < locations.Length; j++)
            {
                // A fuel named 'missing' is reported as UnknownFuel through the ThrowError
                // override, which also shows its message box.
                if (locations[j].Fuel.Equals("missing"))
                {
                    ThrowError(DeviceError.UnknownFuel, "fuel named 'missing' is not supported");
                }
            }

            int iLoc;
            for (iLoc = 0; iLoc < mReturnGetAllLocations.Length; iLoc++)
            {
                descr[iLoc] = mReturnGetAllLocations[iLoc];
            }

            int k = 0;
            // iLoc keeps its value from the copy loop above, so the new locations land directly
            // after the stored ones.
            for (; k < locations.Length; k++, iLoc++)
            {
                descr[iLoc] = locations[k];
            }

			// Swapping the field keeps the old array untouched for anyone still holding it from
			// GetAllLocations.
			mReturnGetAllLocations = descr;
        }

        public override void RemoveLocations(string[] strLocations)
        {
            Demand.That(strLocations, "strLocations").IsNotNull();
            IList<LocationDescr> devicesRemaining = new List<LocationDescr>(0);

            for (int iDevice = 0; iDevice < mReturnGetAllLocations.Length; iDevice++)
            {
                // Builds the key folder, backslash, location in upper case; for example "Folder 1"
                // and "Location 1" give "FOLDER 1\LOCATION 1".
                string strLocationRemaining = mReturnGetAllLocations[iDevice].strFolder +
                                              "\\" + mReturnGetAllLocations[iDevice].strLocation;
                strLocationRemaining = strLocationRemaining.ToUpperInvariant();
                bool bRemove = false;
                foreach (string sLocToRemove in strLocations)
                {
                    // string.Equals compares ordinally and case-sensitively, so only keys passed
                    // in upper case can match.
                    if (strLocationRemaining.Equals(sLocToRemove))
                    {
                        bRemove = true;
                    }
                }
                if (!bRemove)
                {
                    devicesRemaining.Add(mReturnGetAllLocations[iDevice]);
                }
            }
            // Entries whose key matched none of the given strings are kept, in their original
            // order.
            mReturnGetAllLocations = new LocationDescr[devicesRemaining.Count];
            devicesRemaining.CopyTo(mReturnGetAllLocations, 0);
        }

        private string mReturnReadProtocolFileName;
        public string ReturnReadProtocolFileName
        {
            get { return mReturnReadProtocolFileName; }
            set { mReturnReadProtocolFileName = value; }
        }
        public override string ReadProtocol(Protocol protocol)
        {
            string xml;
            // With a protocol file name set, the file's text is returned unchanged. Otherwise an
            // XmlProtocol is generated from the sensors, with one channel per sensor and rows of
            // random values.
            if (mReturnReadProtocolFileName != null && mReturnReadProtocolFileName.Length > 0)
            {
                if (File.Exists(mReturnReadProtocolFileName))
                {
                    xml = File.ReadAllText(mReturnReadProtocolFileName);
                }
                else
                {
                    throw new FileNotFoundException("The file " + mReturnReadProtocolFileName + " in ReturnReadProtocolFileName does not exist");
                }
            }
            else
            {
                GetSensorData();
                XmlProtocol xmlprot = new XmlProtocol(Name, new DateTime(2003, 12, 24), new DateTime(2003, 12, 31), null);
                Sensor350_2010[] sensors = GetSensorData();
                for (int iSensor = 0; iSensor < sensors.Length; iSensor++)
                {
                    xmlprot.AddChannel(sensors[iSensor].Name, sensors[iSensor].Unit.ToString(), sensors[iSensor].Precision);
                }

                // iLoop runs from 1 to 14, giving 14 rows whose timestamps are now plus iLoop
                // seconds.
                for (int iLoop = 1; iLoop < 15; iLoop++)
                {
                    float[] values = new float[sensors.Length];
                    for (int iSensor = 0; iSensor < sensors.Length; iSensor++)
                    {
                        values[iSensor] = this.RandomValueForSensor(sensors[iSensor]);
                    }
                    xmlprot.AddValues(DateTime.Now.AddSeconds(iLoop), values);
                }
                xml = xmlprot.FinalizeString();
            }
            return xml;
        }

        public override int GetNumberOfLoggerPgms()
        {
            return mloggerProgrammes.Length;
        }

        public override void SetLoggerPgm(int iPgm, LoggerProgramme loggerPgm)
        {
            // Demand checks only the upper bound, so a negative index reaches the array and throws
            // IndexOutOfRangeException.
            Demand.That(iPgm, "iPgm").IsLessThan(mloggerProgrammes.Length);
            // The array created by InitFakeDevice1 is a LoggerProgramme2010 array, so storing any
            // other LoggerProgramme type here throws ArrayTypeMismatchException.
            mloggerProgrammes[iPgm] = loggerPgm;
        }

        public override LoggerProgramme GetLoggerPgm(int iPgm)
        {
            Demand.That(iPgm, "iPgm").IsLessThan(mloggerProgrammes.Length);
            return mloggerProgrammes[iPgm];
        }

        private ErrorState[] mReturnErrorStates;
        public ErrorState[] ReturnErrorStates
        {
            get { return mReturnErrorStates; }
            set { mReturnErrorStates = value; }
        }
        public override ErrorState[] GetErrorState()
        {
            return mReturnErrorStates;
        }

        #endregion

        #region bw MODI

        /// <summary>
        /// Every read, including the one through GetSensorData, overwrites each sensor's
        /// ActualValue with a new random draw and returns the same stored array, so values seen
        /// earlier through that array change too.
        /// </summary>
        private Sensor350_2010[] mReturnSensorData;
        public Sensor350_2010[] ReturnSensorData
        {
            get
            {
                // get change of values between call
                for (int iSensor = 0; iSensor < mReturnSensorData.Length; iSensor++)
                {
                    mReturnSensorData[iSensor].ActualValue = this.RandomValueForSensor(mReturnSensorData[iSensor]);
                }
                return mReturnSensorData;
            }
            set { mReturnSensorData = value; }
        }

        /// <summary>
        /// Names come in FuelList order; with InitFakeDevice1's data that gives three names.
        /// </summary>
        public string[] ReturnFuelNames
        {
            get
            {
                string[] strNames = new string[mFuelList.Length];
                int i = 0;
                foreach (FuelData350_2010 fuelData in mFuelList)
                {
                    strNames[i] = fuelData.Name;
                    i++;
                }
                return strNames;
            }
        }
        public override string[] GetFuelTexts()
        {
            return ReturnFuelNames;
        }

        public override Sensor350_2010[] GetSensorData()
        {
            return ReturnSensorData;
        }

        public override FuelData350_2010 GetCurrentFuelInfo()
        {
            // Cycles through FuelList: each call returns the entry at the cursor and advances the
            // cursor, wrapping to 0 once it passes the end. With three fuels, calls return indexes
            // 0, 1, 2, 0 and so on. An empty list still throws on the index access.
            if (miFuelToReturn >= FuelList.Length)
            {
                miFuelToReturn = 0;
            }
            int iFuelToReturn = miFuelToReturn;
            miFuelToReturn++;
            return FuelList[iFuelToReturn];
        }

        private ProgramState mReturnProgramState;
        public  ProgramState ReturnProgramState
        {
            get { return mReturnProgramState; }
            set { mReturnProgramState = value; }
        }

        /// <summary>
        /// Connect fails unless this holds NoError.
        /// </summary>
        private DeviceError mReturnConnect;
        public DeviceError ReturnConnect
        {
            get { return mReturnConnect; }
            set { mReturnConnect = value; }
        }

        private string mReturnFirmwareVersion;
        public string ReturnFirmwareVersion
        {
            get { return mReturnFirmwareVersion; }
            set { mReturnFirmwareVersion = value; }
        }

        /// <summary>
        /// Flattens ReturnIdentInfo into one UserView350 per unit. The first pass counts units to
        /// size the array, and the second pass copies the ident number and view ident onto each
        /// unit's view. With InitFakeDevice1's data, 2 plus 3 units give 5 views. Later changes to
        /// ReturnIdentInfo do not reach UserView unless this runs again.
        /// </summary>
        private void FillUserViews()
        {
            int iSumUnits = 0;
            foreach (IdentInfo350_2010 info in mReturnIdentInfo)
            {
                iSumUnits += info.units.Length;
            }
            mUserViews = new UserView350[iSumUnits];
            int index = 0;
            foreach (IdentInfo350_2010 info in mReturnIdentInfo)
            {
                foreach (Einheit unit in info.units)
                {
                    UserView350 userView = new UserView350();
                    userView.unit = unit;
                    userView.strUnit = Unit.GetUnitName(unit);
                    userView.dwIdent = info.dwIdent;
                    userView.strViewIdent = info.strViewIdent;
                    mUserViews[index] = userView;
                    index++;
                }
            }
        }

        #endregion

        #region bw fake device

        /// <summary>
        /// creates a fake device with a few Locations - these
        /// can be used for Online Tests
        /// </summary>
        private void InitFakeDevice1()
        {
            // Relative paths resolve against the process working directory, and because both names
            // are set, ReadProtocol and the online reads use the files by default.
            mReturnReadProtocolFileName = "TestData\\Protocol.xml";
            mReturnOnlineValuesFile = "TestData\\OnlineValues1.xls";

            // Four lines, matching mPrintTextRowCount.
            mReturnPrintTexts = new string[] { "Dies ist", "mein Text", "der gedruckt wird", "auf vier Zeilen" };

            ReturnIsAlive = true;
            ReturnConnect = DeviceError.NoError;
            mDateTime = DateTime.Now;
            ReturnFirmwareVersion = "2.234";
            mReturnFreeMemory = 30;
            mPassword = "";
            mCountry = new Country350_2010();
            mCountry.ID = 1;
            mCountry.strLongName = "Germany";
            mCountry.strShortName = "DE";
            mDilutionFactor = 1;

            FuelData350_2010 fuel1 = new FuelData350_2010();
            fuel1.Name = "Zunder";
            fuel1.O2Bezug = 3.4f;
            fuel1.O2BezugDef = 5f;
            fuel1.CO2Max = 15.4f;
            fuel1.CO2MaxDef = 20f;
            
            FuelData350_2010 fuel2 = new FuelData350_2010();
            fuel2.Name = "Holzkohle";
            fuel2.O2Bezug = 3.0f;
            fuel2.O2BezugDef = 2.5f;
            fuel2.CO2Max = 15.4f;
            fuel2.CO2MaxDef = 10f;

            FuelData350_2010 fuel3 = new FuelData350_2010();
            fuel3.Name = "to be defined";
            fuel3.O2Bezug = 1.0f;
            fuel3.O2BezugDef = 2.5f;
            fuel3.CO2Max = 12.3f;
            fuel3.CO2MaxDef = 10f;

            fuel3.Coeff = new float[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
            fuel3.CoeffName = new string[] {"c1","c1","c1","c1","c1","c1","c1","c1","c1","c1","c1"};
            fuel3.UserFuel = true;

            // This order is the order GetCurrentFuelInfo cycles through.
            mFuelList = new FuelData350_2010[] {fuel1, fuel2,fuel3};

            ErrorState state1 = new ErrorState();
            state1.Number = 4711;
            state1.SubSystemID = 2;
            state1.Text = "boah, keine Ahnung .. 4711 halt";

            ErrorState state2 = new ErrorState();
            state2.Number = 4712;
            state2.SubSystemID = 2;
            state2.Text = "boah, keine Ahnung .. 4712 halt";

            mReturnErrorStates = new ErrorState[] {state1, state2 };

            Sensor350_2010 o2 = new Sensor350_2010();
            o2.CellType = CellTypes.O2;
            o2.Name = "O2 can do";
            o2.Unit = Einheit.ppm;
            o2.MaxValue = 100f;
            // MaxValue has to be set before this draw, since it bounds the random value.
            o2.ActualValue = this.RandomValueForSensor(o2);

            Sensor350_2010 co2ir = new Sensor350_2010();
            co2ir.CellType = CellTypes.CO2_IR;
            co2ir.Name = "CO2 IR";
            co2ir.MaxValue = 100f;
            co2ir.Unit = Einheit.Prozent_Vol;
            co2ir.ActualValue = this.RandomValueForSensor(co2ir);
            co2ir.Ist = 90f;
            co2ir.Precision = 0;
            co2ir.VerdFaktor = 5;

            Sensor350_2010 no = new Sensor350_2010();
            no.CellType = CellTypes.NO;
            no.Name = "NO";
            no.MaxValue = 100f;
            no.Unit = Einheit.ppm;
            no.ActualValue = this.RandomValueForSensor(no);
            no.Ist = 1100;
            no.Precision = 0;
            no.VerdFaktor = 1;

            Sensor350_2010 no2 = new Sensor350_2010();
            no2.CellType = CellTypes.NO2;
            no2.Name = "NO2";
            no2.MaxValue = 100f;
            no2.Unit = Einheit.ppm;
            no2.ActualValue = this.RandomValueForSensor(no2);
            no2.Ist = 1100;
            no2.Precision = 0;
            no2.VerdFaktor = 1;

            // This order sets the column order of online headers, online values and protocol
            // channels.
            this.mReturnSensorData = new Sensor350_2010[] { o2, co2ir, no, no2 };

            mReturnCellVal = new float[] { 2.5f, 3.8f };

            ReturnProgramState = ProgramState.Terminated; 

            IdentInfo350_2010 identInfo1 = new IdentInfo350_2010();
            identInfo1.units = new Einheit[]{Einheit.mg_m3,Einheit.g_kWh};
            identInfo1.dwIdent = 12;
            identInfo1.strViewIdent = "AT";

            IdentInfo350_2010 identInfo2 = new IdentInfo350_2010();
            identInfo2.units = new Einheit[] { Einheit.ppm, Einheit.mg_kWh, Einheit.mg_MJ, };
            identInfo2.dwIdent = 17;
            identInfo2.strViewIdent = "CO";

            ReturnIdentInfo = new IdentInfo350_2010[] { identInfo1, identInfo2 };
            // Must follow the ReturnIdentInfo assignment above, since the views are built from it.
            this.FillUserViews();
            AnalogChannel channel1 = new AnalogChannel();
            channel1.InMin = 2.5f;
            channel1.InMax = 3.0f;
            this.mAnalogChannels = new AnalogChannel[] { channel1 };

            m_Messboxes = new Messboxes(this);
            m_Messboxes.Add(11, DeviceType.instrument_300_Plus, instrumentNo: "12345", deviceName: "Karl-Heinz");
            m_Messboxes.Add(8, DeviceType.instrument_350, instrumentNo: "12345", deviceName: "Karl-Gustav 350BT");
            m_Messboxes.Add(15, DeviceType.instrument_350_XL, instrumentNo: "350xl", deviceName: "Karl-Otto");
            m_Messboxes.Add(1, DeviceType.instrument_350_XL, instrumentNo: "4949494", deviceName: "Karl, der Große 350SBT");
            // The entry at Values[0] is current until CanID is set.
            mCurrentMessbox = this.Messboxes.Values[0];

            mReturnAdditionalOnlineDigits = 2;
            ReturnMaxAllowedLocations = 15;

            // Three locations whose names, locations and folders carry suffixes 1 to 3.
            mReturnGetAllLocations = new LocationDescr[3];
            for (int iLocation = 0; iLocation < mReturnGetAllLocations.Length; iLocation++)
            {
                mReturnGetAllLocations[iLocation] = new LocationDescr();
                mReturnGetAllLocations[iLocation].strName = "Name " + (iLocation + 1);
                mReturnGetAllLocations[iLocation].strLocation = "Location " + (iLocation + 1);
                mReturnGetAllLocations[iLocation].strFolder = "Folder " + (iLocation + 1);
            }
            this.mProtocols = new Protocols(this);
            // The first location and the DateTime set earlier in this method become the protocol's
            // location and start time.
            Protocol protocol = new Protocol(mReturnGetAllLocations[0], this.DateTime, DateTime.Now);
            protocol.Type = 666;
            // The same protocol instance is added three times, so all three entries refer to one
            // object.
            this.Protocols.Add(protocol);
            this.Protocols.Add(protocol);
            this.Protocols.Add(protocol);

            mloggerProgrammes = new LoggerProgramme2010[3];
            mloggerProgrammes[0] = new LoggerProgramme2010();
            mloggerProgrammes[0].startTime = DateTime.Now;
            mloggerProgrammes[0].strName = "Prog0";

            mloggerProgrammes[1] = new LoggerProgramme2010();
            mloggerProgrammes[1].startTime = DateTime.Now;
            mloggerProgrammes[1].strName = "Prog1";

            mloggerProgrammes[2] = new LoggerProgramme2010();
            mloggerProgrammes[2].startTime = DateTime.Now;
            mloggerProgrammes[2].strName = "Prog2";

        }

        /// <summary>
        /// Draws a whole number from 0 up to but not including MaxValue truncated to int, so a
        /// MaxValue of 100 gives 0 to 99. A MaxValue below 1 truncates to 0, for which Random.Next
        /// returns 0, and a negative one throws ArgumentOutOfRangeException.
        /// </summary>
        private float RandomValueForSensor(Sensor350_2010 sensor)
        {
            return mRandom.Next((int)sensor.MaxValue); ;
        }

        #endregion
    }
}
