/*
 * Stands in for an Obbera 350 device by serving canned, in-memory data through the same overridden
 * members as the real device class, with no hardware involved. Connect checks the preset connect
 * result, marks the fake as connected and fills all data through InitFakeDevice1. Most overridden
 * members first call OnlyIfConnected, so Connect must come before them and Disconnect makes them
 * throw again. The public Return* properties let a test preset, or read back, the values the
 * overrides serve. The CO2 IR recalibration phase advances on its own after a set number of reads,
 * and the CanID setter picks the current measuring box that SerialNumber and DeviceName read from.
 */
using System;
using System.Windows.Forms;
using SydaTia.Log;

namespace ElnoRex.Obbera350
{
	/// <summary>
	/// This class provides a fake simulation of the generic
	/// instrument interface. 
	/// It is intended as a fake obbera350 at any given Com-Port
	/// with the ability of connecting a device at any desired
	/// CAN-Address.
	/// </summary>
	public class TestFakeObbera350 : Obbera350
	{
		#region private members

		/// <summary>
		/// Defines the number of text lines to print
		/// </summary>
		private const int mPrintTextRowCount = 4;
		/// <summary>
		/// Source for GetCellVal's simulated readings.
		/// </summary>
		private System.Random mRandom;
		/// <summary>
		/// Set only by the CanID setter, so SerialNumber and DeviceName need CanID to be set after
		/// Connect; DeviceType checks it for null, but those two do not.
		/// </summary>
		private Messbox mCurrentMessbox;

		#endregion private members

		#region public properties

		public DeviceError ReturnConnect
		{
			set { mReturnConnect = value; }
			get { return mReturnConnect; }
		}
		public bool ReturnIsAlive
		{
			set { mReturnIsAlive = value; }
			get { return mReturnIsAlive; }
		}
		public string ReturnFirmwareVersion
		{
			set { mReturnFirmwareVersion = value; }
			get { return mReturnFirmwareVersion; }
		}
		/// <summary>
		/// Serves whatever ReturnFirmwareVersion holds; InitFakeDevice1 sets it on Connect.
		/// </summary>
		public override string FirmwareVersion
		{
			get
			{
				OnlyIfConnected();
				return ReturnFirmwareVersion; 
			}
		}

		/// <summary>
		///	If not connected, report a connection error and throw exception
		/// </summary>
		private void OnlyIfConnected()
		{
			// Frame 1 of the stack trace is the member that called this guard, so the message
			// shows that member's name (for properties this is the accessor name, e.g.
			// get_SerialNumber). MessageBox.Show is modal, so the exception is thrown only after
			// the dialog has been dismissed.
			if (!mConnected)
			{
				System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
				System.Diagnostics.StackFrame sf = st.GetFrame(1);
				System.Reflection.MethodBase mb = sf.GetMethod();
				System.Windows.Forms.MessageBox.Show("no connection found when trying to run method: " + mb.Name);
				this.OnLogMessage(LogType.Error, 0, "method not implemented: " + mb.Name);
				throw new DeviceException(DeviceError.NoHardware, 
					"no connection found when trying to ");
			}
		}

		public override string SerialNumber
		{
			get 
			{
				OnlyIfConnected();

				return mCurrentMessbox.SerialNumber; 
			}
		}
		public override DeviceType DeviceType
		{
			get 
			{
				OnlyIfConnected();

				// With no box chosen yet through CanID, the fake reports no instrument instead of
				// failing.
				if (mCurrentMessbox != null)
					return mCurrentMessbox.DeviceType; 
				else
					return DeviceType.eMessInstrNone;
			}
		}

		public override AnalogChannel[] AnalogChannels
		{
			get 
			{
				OnlyIfConnected();

				return mAnalogChannels; 
			}
			set 
			{
				OnlyIfConnected();

				mAnalogChannels = value; 
			}
		}
		
		public override string Password
		{
			get 
			{
				OnlyIfConnected();

				return mPassword; 
			}
			set 
			{
				OnlyIfConnected();

				mPassword = value; 
			}
		}

		public ErrorState[] ReturnErrorStates
		{
			set { mReturnErrorStates = value; }
			get { return mReturnErrorStates; }
		}

		public IdentInfo350[] ReturnIdentInfo
		{
			set { mReturnIdentInfo = value; }
			get { return mReturnIdentInfo; }
		}
		public override DateTime DateTime
		{
			get 
			{ 
				OnlyIfConnected();

				return mDateTime; 
			}
			set 
			{
				OnlyIfConnected();

				mDateTime = value; 
			}
		}

		public int TimerInterval
		{
			set { mTimerInterval = value; }
			get { return mTimerInterval; }
		}
		public ProgramState ReturnProgramState
		{
			set { mReturnProgramState = value; }
			get { return mReturnProgramState; }
		}
		public override ProgramState ProgramState
		{
			get 
			{
				OnlyIfConnected();
				
				return mReturnProgramState; 
			}
		}

		// CO2IRRecalibration property getter and setter

		public override CO2IRRecalibration CO2IRRecalibration
		{
			get 
			{ 
				OnlyIfConnected();

				// Each read counts as one poll; the phase moves on only when the counter goes past
				// mTimerInterval. With the default of 2, every third read advances it and resets
				// the counter.
				mGetRecalStateCounter++;

				if (mGetRecalStateCounter > mTimerInterval)
				{
					this.mGetRecalStateCounter = 0;

					// Zero-point and gradient runs each go from stabilization to measurement to
					// calculation to FinishPhase. FinishPhase, Aborting and the other phases have
					// no case and stay as they are. Starting from the ZeropointStabilizationPhase
					// set on Connect, reads 3, 6 and 9 reach measurement, calculation and finish.
					switch (mCO2IRRecalibration.Phase)
					{

						case (CO2IRRecalPhase.ZeropointStabilizationPhase):
							this.mCO2IRRecalibration.Phase = (CO2IRRecalPhase.ZeropointMeasurementPhase);
							break;

						case (CO2IRRecalPhase.GradientStabilizationPhase):
							this.mCO2IRRecalibration.Phase = (CO2IRRecalPhase.GradientMeasurementPhase);
							break;

						case (CO2IRRecalPhase.ZeropointMeasurementPhase):
							this.mCO2IRRecalibration.Phase = (CO2IRRecalPhase.ZeropointCalculationPhase);
							break;

						case (CO2IRRecalPhase.GradientMeasurementPhase):
							this.mCO2IRRecalibration.Phase = (CO2IRRecalPhase.GradientCalculationPhase);
							break;

						case (CO2IRRecalPhase.ZeropointCalculationPhase):
							this.mCO2IRRecalibration.Phase = (CO2IRRecalPhase.FinishPhase);
							break;

						case (CO2IRRecalPhase.GradientCalculationPhase):
							this.mCO2IRRecalibration.Phase = (CO2IRRecalPhase.FinishPhase);
							break;
					}
				}
				return this.mCO2IRRecalibration; 
			}

			set
			{
				OnlyIfConnected();
				
				// The setter does not reset mGetRecalStateCounter, so a newly set phase may
				// advance after fewer reads than a full interval.
				this.mCO2IRRecalibration = value;
			}
		}  
        
		public override Int32 BusAddress
		{
			get 
			{
				OnlyIfConnected();

				// A zero address is filled from CanID, but the getter returns CanID in both cases,
				// so the value written by the setter is not what is read back.
				if (mBusAddress == 0)
				{
					mBusAddress = this.CanID;

				}
				return CanID;
			}
			set
			{
				OnlyIfConnected();
				
				mBusAddress = value;
			}
		}

		public Sensor350[] ReturnSensorData
		{
			set { mReturnSensorData = value; }
			get { return mReturnSensorData; }
		}
		public int ReturnPrintTextNumber
		{
			// Follows the current array length: 4 after Connect, but whatever length a test passes
			// to ReturnPrintTexts.
			get { return mReturnPrintTexts.Length; }
		}
		public string[] ReturnPrintTexts
		{
			set { mReturnPrintTexts = value; }
			get { return mReturnPrintTexts; }
		}
		public override ParameterRGA350 ParameterRGA
		{
			set 
			{
				OnlyIfConnected();
				
				mParameterRGA350 = value; 
			}
			get 
			{
				OnlyIfConnected();
				
				return mParameterRGA350; 
			}
		}
		public override FuelData350[] FuelList
		{
			set 
			{
				OnlyIfConnected();
				
				mFuelList = value; 
			}
			get 
			{ 
				OnlyIfConnected();

				return mFuelList; 
			}
		}
		public override Country350 Country
		{
			set 
			{
				OnlyIfConnected();
				
				mCountry = value; 
			}
			get 
			{
				OnlyIfConnected();

				return mCountry; 
			}
		}
		public override bool IsMaritime
		{
			get 
			{ 
				OnlyIfConnected(); 

				// Fixed answer; the fake never reports itself as a maritime variant.
				return false; 
			}
		}

		/// <summary>
		/// Write-only; tests read the stored value through ReturnDilutionFactor.
		/// </summary>
		public override int DilutionFactor
		{
			set 
			{ 
				OnlyIfConnected();

				mDilutionFactor = value; 
			}
		}
		public int ReturnDilutionFactor
		{
			get 
			{ 
				OnlyIfConnected(); 

				return mDilutionFactor; 
			}
		}
		public bool PumpRunning
		{
			get 
			{ 
				OnlyIfConnected(); 

				return mPumpRunning; 
			}
		}
		public override string DeviceName
		{
			get 
			{ 
				OnlyIfConnected(); 

				return mCurrentMessbox.DeviceName; 
			}
			set 
			{ 
				OnlyIfConnected(); 

				mCurrentMessbox.DeviceName = value; 
			}
		}
		public override int CanID
		{
			set 
			{ 
				OnlyIfConnected();

				mCanID = value;
				// Switches the current box on every change of CanID; the index is read back
				// through the CanID getter, which runs the guard and logs again.
				mCurrentMessbox = Messboxes[CanID];
			}
			get 
			{
				OnlyIfConnected();

				OnLogMessage(SydaTia.Log.LogType.Debug, 0, "Getting CanID=");
				return mCanID; 
			}
		}


		/// <summary>
		/// Write-only; the value is kept in m_ProgAction and is read back through ReturnProgAction.
		/// </summary>
		public override ProgAction350 ProgAction
		{
			set 
			{ 
				OnlyIfConnected(); 

				OnLogMessage(SydaTia.Log.LogType.Debug, 0, "Setting ProgAction=" + value);
				m_ProgAction = value; 
			}
		}

		public ProgAction350 ReturnProgAction
		{
			get 
			{ 
				OnlyIfConnected();

				return m_ProgAction; 
			}
			set 
			{ 
				OnlyIfConnected(); 

				m_ProgAction = value; 
			}
		}

		public float[] ReturnCellVal
		{
			get 
			{ 
				OnlyIfConnected(); 
				
				return mReturnCellVal; 
			}
			set 
			{ 
				OnlyIfConnected();

				mReturnCellVal = value; 
			}
		}
		public int ReturnFreeMemory
		{
			get 
			{
				OnlyIfConnected(); 

				return mReturnFreeMemory; 
			}
			set 
			{ 
				OnlyIfConnected(); 

				mReturnFreeMemory = value; 
			}
		}

		public override int FreeMemory
		{
			get 
			{ 
				OnlyIfConnected();

				// Goes through ReturnFreeMemory, so the connection guard runs twice; both pass or
				// the first throws.
				return ReturnFreeMemory; 
			}
		}
		public override UserView350[] UserView
		{
			set 
			{ 
				OnlyIfConnected();

				mUserViews = value; 
			}
			get 
			{
				OnlyIfConnected();

				return mUserViews; 
			}
		}

		public override Messboxes Messboxes
		{
			get 
			{ 
				OnlyIfConnected();

				return mMessboxes; 
			}
		}

		public override StatusBox StatusBox
		{
			get 
			{ 
				OnlyIfConnected();

				return mStatusBox; 
			}
			set 
			{ 
				OnlyIfConnected(); 

				mStatusBox = value; 
			}
		}
		#endregion public properties

		#region return values

		private DeviceError mReturnConnect;
		private bool mReturnIsAlive;
		private string mReturnFirmwareVersion;
		private AnalogChannel[] mAnalogChannels;
		private string mPassword;
		private ErrorState[] mReturnErrorStates;
		private IdentInfo350[] mReturnIdentInfo;
		private DateTime mDateTime;
		private int mTimerInterval;
		private ProgramState mReturnProgramState;
		private CO2IRRecalibration mCO2IRRecalibration;
		private int mGetRecalStateCounter;
		private int mBusAddress;
		private Sensor350[] mReturnSensorData;
		/// <summary>
		/// Sized by mPrintTextRowCount until InitFakeDevice1 replaces it with its own four lines.
		/// </summary>
		private string[] mReturnPrintTexts = new string[mPrintTextRowCount];
		private ParameterRGA350 mParameterRGA350;
		private FuelData350[] mFuelList;
		private Country350 mCountry;
		private int mDilutionFactor;
		private bool mPumpRunning;
		private int mCanID;
		private ProgAction350 m_ProgAction; // nur lokal gesichert
		private float[] mReturnCellVal;
		private int mReturnFreeMemory;
		private UserView350[] mUserViews;
		private Messboxes mMessboxes;
		private StatusBox mStatusBox;
		private bool mConnected;

		#endregion return values

		#region constructors

		public TestFakeObbera350()
		{
			// A box collection exists before Connect, but Messboxes throws until then and
			// InitFakeDevice1 replaces it with a filled one.
			mMessboxes = new Messboxes(this);
			mRandom = new Random();
			mTimerInterval = 2; // present client waits twice as long as fake timerinterval
			// Until Connect succeeds, every member that calls OnlyIfConnected throws.
			mConnected = false;
		}
		#endregion constructors

		#region public methods

		/// <summary>
		/// Connect to the faked device and init the device data
		/// </summary>
		public override void  Connect()
		{
			// A test makes Connect fail by setting ReturnConnect to anything other than NoError
			// beforehand; the flags then stay unchanged.
			if (mReturnConnect != DeviceError.NoError)
			{
				ThrowError(ReturnConnect);
				throw new DeviceException(DeviceError.NotActive, "wusste net wie");
			}

			// Must come before InitFakeDevice1, because that method sets the CO2IRRecalibration
			// property, whose setter runs the connection guard and would throw.
			mConnected = true;
			this.InitFakeDevice1();
			// Set after InitFakeDevice1, which clears this flag; in the other order IsAlive would
			// fail right after Connect.
			mReturnIsAlive = true;
		}

		/// <summary>
		/// UnConnect to the faked device
		/// </summary>
		public override void  Disconnect()
		{
			// Leaves all canned data in place; a later Connect rebuilds it through
			// InitFakeDevice1.
			mReturnIsAlive = false;
            this.mConnected = false;
		}

		/// <summary>
		/// Checks if fake device is still connected
		/// </summary>
		public override void  IsAlive()
		{
			// Depends only on the flag, so a test can simulate a lost device by setting
			// ReturnIsAlive to false while still connected.
			if (!mReturnIsAlive)
			{
				ThrowError(DeviceError.NotActive);
			}
		}

		/// <summary>
		/// Simulates testos time synchronization
		/// </summary>
		public override void  SynchronizeTime()
		{
			OnlyIfConnected();
			
			// Uses the local clock of the machine running the fake.
			mDateTime = DateTime.Now;
		}

		/// <summary>
		/// return an array of fuel name strings
		/// </summary>
		public string[] ReturnFuelNames
		{
			get
			{
				OnlyIfConnected();

				// Names are copied in list order, so index i matches FuelList[i]; after Connect
				// this gives "Zunder", "Holzkohle", "to be defined".
				string[] tReturnFuelNames = new string[mFuelList.Length];
				int i = 0;

				foreach (FuelData350 tFuel in mFuelList)
				{
					tReturnFuelNames[i] = tFuel.Name;
					i++;
				}
				return tReturnFuelNames;
			}
		}

		/// <summary>
		/// return the fakes fuel names
		/// </summary>
		/// <returns></returns>
		public override string[] GetFuelTexts()
		{
			OnlyIfConnected();
			return ReturnFuelNames;
		}

		/// <summary>
		/// returns the fakes error state
		/// </summary>
		/// <returns></returns>
		public override ErrorState[] GetErrorState()
		{
			OnlyIfConnected();
			return ReturnErrorStates;
		}

		/// <summary>
		/// returns fake sensor data
		/// </summary>
		/// <returns></returns>
		public override Sensor350[] GetSensorData()
		{
			OnlyIfConnected();
			return mReturnSensorData;
		}

		/// <summary>
		/// return the number of print text lines
		/// </summary>
		/// <returns></returns>
		public override int GetPrintTextNumber()
		{
			OnlyIfConnected();
			return this.ReturnPrintTextNumber;
		}

		/// <summary>
		/// return the text at the valid line as configured before
		/// </summary> 
		public override string GetPrintText(int iLine)
		{
			OnlyIfConnected();
			// iLine must be a valid index into the current text array, 0 to 3 after Connect; other
			// values throw IndexOutOfRangeException.
			return mReturnPrintTexts[iLine];
		}

		/// <summary>
		/// used to set a fake print text
		/// </summary>
		public override void SetPrintText(int iLine, string strText)
		{
			OnlyIfConnected();
			mReturnPrintTexts[iLine] = strText;
		}

		/// <summary>
		/// simulate a pump function by accessing a state flag
		/// </summary>
		public override void PumpOn(bool bOn)
		{
			OnlyIfConnected();
			// Only stores the state; PumpRunning reports it back.
			mPumpRunning = bOn;
		}

		/// <summary>
		/// get a random value of the cell below its max value
		/// </summary>
		public override float GetCellVal(int iCell)
		{
			OnlyIfConnected();
			
			// generate some odd value referring to the specific cell
			// the value should always be smaler then max cell value
			double dRet = ((mRandom.NextDouble() * 33.7) % mReturnSensorData[iCell].MaxValue);
			return (float)dRet;
		}

		/// <summary>
		/// align a fake calibration
		/// </summary>
		public override void PutCalFact(int iCell, CellTypes cellType, float fSoll, float fIst, int iDilution)
		{
			OnlyIfConnected();

			// Indexing a struct array gives the stored element itself, so these writes change the
			// sensor data that GetSensorData returns.
			mReturnSensorData[iCell].CellType = cellType;
			mReturnSensorData[iCell].Soll = fSoll;
			mReturnSensorData[iCell].Ist = fIst;

		}

		/// <summary>
		/// return fake identification info
		/// </summary>
		/// <returns></returns>
		public override IdentInfo350[] GetIdentInfo()
		{
			OnlyIfConnected();
			return mReturnIdentInfo;
		}

		/// <summary>
		/// Set up the fake user view structure from given properties
		/// </summary>
		private void  FillUserViews()
		{
			// First pass counts one view per unit of each ident, so the array can be sized
			// exactly. After Connect this is 2 + 3 = 5 views.
			int iViewCount = 0;
			foreach (IdentInfo350 identInfo in mReturnIdentInfo)
			{
				iViewCount += identInfo.units.Length;
			}

			mUserViews = new UserView350[iViewCount];

			int iView = 0;
			foreach (IdentInfo350 identInfo in mReturnIdentInfo)
			{
				// Views are laid out ident by ident, with units in their listed order, each view
				// carrying its ident's AW value and view text.
				foreach (Einheit unit in identInfo.units)
				{
					UserView350 tOneUserView = new UserView350();
				
					tOneUserView.unit = unit;
					tOneUserView.strUnit = Unit.GetUnitName(unit);
					tOneUserView.byAW = identInfo.AW;
					// Fixed value for every view.
					tOneUserView.byAWBlank = 99;
					tOneUserView.strViewIdent = identInfo.strViewIdent;

					mUserViews[iView] = tOneUserView;
					iView++;				
				}
			}
		}

		/// <summary>
		/// internal function used to initialize a fake device (ie before connection via MEL is implemented)
		/// </summary>
		internal void InitFakeDevice1()
		{
			// Four lines, matching mPrintTextRowCount.
			mReturnPrintTexts = new string[]	{"Dies ist",
													 "mein Text",
													 "der gedruckt wird",
													 "auf vier Zeilen"};
			// Cleared here and set again by Connect once initialization has finished.
			mReturnIsAlive = false;
			mReturnConnect = DeviceError.NoError;
			mDateTime = DateTime.Now;
			mReturnFirmwareVersion = "2.234";
			mReturnFreeMemory = 30;
			mPassword = "";
			mCountry = Country350.D;
			mDilutionFactor = 1;

			// Initialize a fuel set of three fuels
			FuelData350 fuelData1 = new FuelData350();
			
			fuelData1.Name = "Zunder";
			fuelData1.O2Bezug = 3.0f;
			fuelData1.O2BezugDef = 5.0f;
			fuelData1.CO2Max = 15.4f;
			fuelData1.CO2MaxDef = 20.0f;

			FuelData350 fuelData2 = new FuelData350();

			fuelData2.Name = "Holzkohle";
			fuelData2.O2Bezug = 2.0f;
			fuelData2.O2BezugDef = 2.5f;
			fuelData2.CO2Max = 12.8f;
			fuelData2.CO2MaxDef = 10.0f;

			FuelData350 fuelData3 = new FuelData350();

			fuelData3.Name = "to be defined";
			fuelData3.O2Bezug = 2.0f;
			fuelData3.O2BezugDef = 2.5f;
			fuelData3.CO2Max = 12.8f;
			fuelData3.CO2MaxDef = 10.0f;
			// Eleven coefficients and eleven names; only this fuel is marked as user-defined, and
			// the other two leave Coeff and CoeffName null.
			fuelData3.Coeff = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
			fuelData3.CoeffName = new string[] { "c1", "c1", "c1", "c1", "c1", "c1", "c1", "c1", "c1", "c1", "c1" };
			fuelData3.UserFuel = true;

			mFuelList = new FuelData350[] { fuelData1, fuelData2, fuelData3 };
			
			// Initialize an error set of two errors
			ErrorState errorState1 = new ErrorState(); 

			errorState1.Number = 4711;
			errorState1.SubSystemID = 2;		// this is actually the housing position
												// we assume we are running a MDL housing
			errorState1.Text = "boah, keine Ahnung .. 4711 halt";

			ErrorState errorState2 = new ErrorState();

			errorState2.Number = 4712;
			errorState2.SubSystemID = 2;		// this is actually the housing position
												// we assume we are running a MDL housing
			errorState2.Text = "boah, keine Ahnung .. 4712 halt";
			mReturnErrorStates = new ErrorState[] {errorState1, errorState2};

			Sensor350 sensor350 = new Sensor350();
			sensor350.CellType = CellTypes.O2;
			sensor350.Name = "O2 can do"; 
			sensor350.Unit = Einheit.VOL_PROZ; 
			sensor350.MaxValue = 300; 
			sensor350.Precision = 254; 

			Sensor350 sensor350IR = new Sensor350();
			sensor350IR.CellType = CellTypes.CO2_IR;
			sensor350IR.Name = "CO2 IR"; 
			sensor350IR.MaxValue = 100.0f;
			sensor350IR.Unit = Einheit.VOL_PROZ; 
			sensor350IR.ActualValue = 50.0f;
			sensor350IR.Ist = 90.0f;
			sensor350IR.Precision = 254; 
			sensor350IR.VerdFaktor = 5;

			Sensor350 sensor350NO = new Sensor350();
			sensor350NO.CellType = CellTypes.NO;
			sensor350NO.Name = "NO"; 
			sensor350NO.MaxValue = 1000.0f;
			sensor350NO.Unit = Einheit.PPM; 
			sensor350NO.ActualValue = 500.0f;
			sensor350NO.Ist = 1100.0f;
			sensor350NO.Precision = 255; 
			sensor350NO.VerdFaktor = 1;

			Sensor350 sensor350NO2 = new Sensor350();
			sensor350NO2.CellType = CellTypes.NO2;
			sensor350NO2.Name = "NO2"; 
			sensor350NO2.MaxValue = 1000.0f;
			sensor350NO2.Unit = Einheit.PPM; 
			sensor350NO2.ActualValue = 500.0f;
			sensor350NO2.Ist = 1100.0f;
			sensor350NO2.Precision = 255; 
			sensor350NO2.VerdFaktor = 1;

			// The order fixes the cell indexes used by GetCellVal and PutCalFact: 0 O2, 1 CO2 IR,
			// 2 NO, 3 NO2.
			mReturnSensorData = new Sensor350[] {sensor350, sensor350IR, sensor350NO, sensor350NO2};
			
			mReturnCellVal = new float[] {2.5f, 3.8f};

			// Goes through the unguarded Return property, so this runs without the connection
			// check.
			ReturnProgramState = ProgramState.Terminated;

			mParameterRGA350 = new ParameterRGA350();
			mParameterRGA350.NO2Addition = 5;
			mParameterRGA350.PitotTubeFactor = 1.0f;
			mParameterRGA350.CorrectionFactor = 1.0f;
			mParameterRGA350.Height = 998.0f;
			mParameterRGA350.PressureBarom = 920.0f;
			mParameterRGA350.PressureDiff = 0.0f;
			mParameterRGA350.PressureAbs = 1013.0f;
			mParameterRGA350.DiameterType = 0;
			
			IdentInfo350 identInfo1 = new IdentInfo350();
			identInfo1.units = new Einheit[] {Einheit.GRAD_C, Einheit.GRAD_F};
			identInfo1.AW = 	(byte) Ident350.AW_TDIFF;
			identInfo1.strViewIdent = "AT";

			IdentInfo350 identInfo2 = new IdentInfo350();
			identInfo2.units = new Einheit[] {Einheit.PPM, Einheit.PPM_NOX, Einheit.CO2_GAS};
			identInfo2.AW = (byte) Ident350.AW_LAMBDA;
			identInfo2.strViewIdent = "CO";
			mReturnIdentInfo = new IdentInfo350[] {identInfo1, identInfo2};

			// Must run after mReturnIdentInfo is assigned, because the views are built from it.
			FillUserViews();

			AnalogChannel Channel = new AnalogChannel();
			Channel.InMin = 2.5f;
			Channel.InMax = 3.0f;
			Channel.OutMin = 10.0f;
			Channel.OutMax = 20.0f;

			mAnalogChannels = new AnalogChannel[] {Channel};
			
			// Replaces the collection made in the constructor, so boxes added before Connect do
			// not survive it.
			mMessboxes = new Messboxes(this);

			// Four boxes are registered, with first arguments 11, 8, 15 and 1; the CanID setter
			// looks up the current box in this collection.
			mMessboxes.Add(11, DeviceType.eMessInstrTTA_METRO350, "12345", "Karl-Heinz", 437, "Benzin");
			mMessboxes.Add(8, DeviceType.eMessInstrTTA_METRO350BT, "12345", "Karl-Gustav 350BT", 437, "Benzin");
			mMessboxes.Add(15, DeviceType.eMessInstrTTA_MELDEVICE, "350xl", "Karl-Otto", 437, "Benzin");
			mMessboxes.Add(1, DeviceType.eMessInstrTTA_METRO350SBT, "4949494", "Karl, der Große 350SBT", 437, "Holzkohle");

			// Set through the property, which needs mConnected to be true already; the phase chain
			// then starts at zero-point stabilization.
			CO2IRRecalibration = new CO2IRRecalibration(CO2IRRecalPhase.ZeropointStabilizationPhase, 0);

		}
		#endregion public methods
	}
}
