using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350
{
	#region struct defenitions

	/// <summary>
	/// represents the identification info as provided by Ident350/GetIdentInfo
	/// </summary>
	public struct IdentInfo350
	{
		/// <summary>
		/// Holds an Ident350 value narrowed to a byte. This works because every Ident350 member,
		/// AW_INVALID (255) included, fits in a byte.
		/// </summary>
		public byte AW; // AW_LAMBDA usually
		public String strViewIdent;
		/// <summary>
		/// FillUserViews makes one UserView350 per entry here, so this array must not be null. An
		/// empty array adds no views.
		/// </summary>
		public Einheit[] units;
	}
	
	/// <summary>
	/// represents the analog configuration as given by GetAnalogConfig350
	/// theoretical enhancement wndiness
	/// </summary>
	public struct AnalogChannel
	{
		/// <summary>
		/// The fake builds one channel and sets only the four range limits, so CanID and Channel
		/// stay 0.
		/// </summary>
		public int CanID;
		public int Channel;
		public float InMin;
		public float InMax;
		public float OutMin;
		public float OutMax;
	};

	#endregion struct defenitions

	#region enum defenitions

	/// <summary>
	/// OpCodes as used in standard Obbera 350 protocol
	/// </summary>
	internal enum OPCode : byte
	{
		/// <summary>
		/// The underlying type is byte, so every opcode must fit in 0x00..0xFF.
		/// </summary>
		SET_BT_MODE = 0x01,
		SET_SDSCAN = 0x02,
		GET_IDENT = 0x42,
		GET_INFOCANDEV = 0x81,
		GET_SDSCAN = 0x82,
		GET_ACTSTATE = 0x8b
	}

	/// <summary>
	/// OpCodes as used in Testos CAN-Protol
	/// </summary>
	internal enum OPCodeCAN350
	{
		/// <summary>
		/// These codes go up to 0x5050 and so fit in 16 bits. Most SELECT codes are followed
		/// directly by their RESULT code.
		/// </summary>
		ERROR_FIELD			= 0x1003,
		OBBERA_SERIAL		= 0x2100,
		OBBERA_FWVER			= 0x2101,
		OBBERA_HWVER			= 0x2102,
		OBBERA_PRODUCTDATE	= 0x2103,
		OBBERA_MEMINST		= 0x2110,
		OBBERA_MEMAVAIL		= 0x2111,
		OBBERA_AKKUINFO		= 0x2120,
		OBBERA_OCMEASVAL		= 0x2200,
		OBBERA_ALLOCMEASVAL	= 0x2201,
		OBBERA_CHANNELINFO	= 0x2202,
		OBBERA_NUMALLOCMEASVAL = 0x2203,
		OBBERA_COUNTRY		= 0x2400,
		OBBERA_LANGUAGE		= 0x2401,
		OBBERA_OPTION		= 0x2402,
		OBBERA_CODEPAGE_SELECT	= 0x2403,
		OBBERA_CODEPAGE_RESULT	= 0x2404,
		OBBERA_DEVICENAME	= 0x2410,
		OBBERA_CANID			= 0x2420,
		OBBERA_POSANZEIGE	= 0x2500,
		OBBERA_ACTANZEIGE	= 0x2501,
		OBBERA_POSUNIT		= 0x2502,
		OBBERA_SELECTUNIT	= 0x2503,
		OBBERA_AW_BLANK		= 0x2504,
		OBBERA_AW_INFO		= 0x2505,
		OBBERA_ACTIVEDESC	= 0x2600,
		OBBERA_BIND_SELECT	= 0x2601,
		OBBERA_BIND_RESULT	= 0x2602,
		OBBERA_COUNT_SELECT	= 0x2603,
		OBBERA_COUNT_RESULT	= 0x2604,
		OBBERA_ITEM_SELECT	= 0x2605,
		OBBERA_ITEM_RESULT	= 0x2606,
		OBBERA_ADD_SELECT	= 0x2607,
		OBBERA_ADD_RESULT	= 0x2608,
		OBBERA_REMOVE_SELECT	= 0x2609,
		OBBERA_REMOVE_RESULT	= 0x260a,
		OBBERA_CONTENT_SELECT= 0x260b,
		OBBERA_CONTENT_RESULT= 0x260c,
		OBBERA_NEWENUM_SELECT= 0x260d,
		OBBERA_NEWENUM_RESULT= 0x260e,
		OBBERA_RESETENUM_SELECT = 0x260f,
		OBBERA_NEXTENUM_SELECT	= 0x2611,
		OBBERA_NEXTENUM_RESULT	= 0x2612,
		OBBERA_FREEENUM_SELECT	= 0x2613,
		OBBERA_COLLECTION_POS	= 0x2615, // in blue extend!
		OBBERA_GETPROTNUM_SEL	= 0x2616, // used to get specifized number of protocols
		OBBERA_GETPROTNUM_RES	= 0x2617,
		OBBERA_ID_BY_NUM_SEL	= 0x2618, // used to get protocol identifier for spezified number
		OBBERA_ID_BY_NUM_RES	= 0x2619,
		OBBERA_PROGCONF_KLIMA = 0x2800,
		OBBERA_PROGCONF_RGA	= 0x2801,
		OBBERA_PROG_STATE = 0x2802,
		OBBERA_PROG_ACTION = 0x2803,
		OBBERA_PROGCONF_BT = 0x2804,
		OBBERA_PUMPONOFF		= 0x3000,
		OBBERA_PUMPTIME		= 0x3001,
		OBBERA_FUELTYPE		= 0x3002,
		OBBERA_DEVICETEMP	= 0x3003,
		OBBERA_FUELTEXT		= 0x3004,
		OBBERA_ACTFUELTYPE	= 0x3005,
		OBBERA_FUELTYPEDEF	= 0x3006,
		OBBERA_RUSSZOELWTTYPE= 0x3007,
		OBBERA_STATUSBOX		= 0x3011,
		OBBERA_FUELKOEFFTEXT = 0x3012,
		OBBERA_ENABLE_RUSSZ	= 0x3014,
		OBBERA_PRINT_FUELTEXT = 0x3015,
		OBBERA_UNICODE_FUELTEXT = 0x3019,
		OBBERA_UNICODE_PRINT_FUELTEXT = 0x301A,
		OBBERA_UNICODE_FUELKOEFFTEXT = 0x301B,
		OBBERA_CELLTYPES		= 0x3200,
		OBBERA_CELLVAL		= 0x3201,
		OBBERA_CALFACT		= 0x3202,
		OBBERA_CELLCUTOFF	= 0x3203,
		OBBERA_SIGNAL_LOSS	= 0x3204,
		OBBERA_PARAMETERRGA	= 0x3220,
		OBBERA_DELTARGA		= 0x3221,
		OBBERA_PDIFFSTARTSTOP= 0x3230,
		OBBERA_PDIFFVAL		= 0x3232,
		OBBERA_AW_MEMOTEXTS  = 0x3235, // used for userdefine identification names
									  // as used in MAC-350xl 
		OBBERA_HC_ONOFF      = 0x3236,
		OBBERA_NUMALLACTVALS	 = 0x3237,
		OBBERA_ALLACTVALS	 = 0x3238,
		OBBERA_SENSOR_CALINFO = 0x3241,
		OBBERA_PROG_TIME = 0x3243,
		OBBERA_CO2_IR_SENSOR = 0x3244,
		OBBERA_DILUTION_ALL = 0x3249,
		OBBERA_SELECT_MPROG = 0x3601,
		OBBERA_AKTIV_MPROG = 0x3602,
		OBBERA_BLUETOOTH		= 0x3606,
		OBBERA_OCINFO		= 0x4200,
		OBBERA_OCEXT			= 0x4201,
		OBBERA_PARAMETERKL	= 0x4220,
		OBBERA_RAD_MASTERSLAVE = 0x4300,
		OBBERA_RAD_IDCONNECT  = 0x4302,
		OBBERA_RAD_SUBSCRIBE  = 0x4303,
		OBBERA_RAD_DESUBSCRIBE= 0x4304,
		OBBERA_ANA_PDO		= 0x4400,
		OBBERA_ANA_SCALE	    = 0x4401,
		OBBERA_ANA_CHANNEL	= 0x4402,
		OBBERA_DATETIME		= 0x5000,
		OBBERA_PASSWORD		= 0x5013,
		OBBERA_PRINTTEXT		= 0x5023,
		OBBERA_PWD			= 0x5050
	}
 
	/// <summary>
	/// will be used to order ident infos to the 
	/// ident value as used in the Obbera 350 protocol
	/// </summary>
	public enum Ident350 : uint
	{
		/// <summary>
		/// The underlying type is uint, but values are stored as a byte in IdentInfo350.AW and
		/// UserView350.byAW. New members must therefore stay at or below 255.
		/// </summary>
		AW_O2		 =	0 ,
		AW_CO		 =	1  ,
		AW_NO		 =	2  ,
		AW_SO2		 =	3  ,
		AW_NO2		 =	4  ,
		AW_H2S		 =	5  ,
		AW_CXHY		 =	6  ,
		AW_H2		 =	7  ,
		AW_NOX		 =	8  ,
		AW_AT		 =	10 ,
		AW_VT		 =	11 ,
		AW_TDIFF	 =	12 ,
		AW_T1		 =	13 ,
		AW_T2		 =	14 ,
		AW_QA		 =	15 ,	// selten
		AW_CO2		 =	16 ,
		AW_LAMBDA	 =	17 ,
		AW_ETA		 =	18 ,
		AW_UCO		 =	19 ,
		AW_RUSS		 =	20 ,
		AW_OILD		 =	21 ,	// nie Verwendung in der Brennwertanzeige
									// Oeldampf
		AW_WTT		 =	22 ,	// Brennwert Anzeige rel.
		AW_O2BEZUG	 =	23 ,
		AW_CO2M		 =	24 ,
		AW_PDIFF	 =	25 ,
		AW_ZUG		 =	26 ,
		AW_FEINSTZUG =	27 ,
		AW_UAKKU	 =	28 ,	// Firmware Version <= 3.x
									// ? NO-Offset
		AW_GT		 =	29 ,
		AW_BETRH	 =	30 ,
		AW_PUMPE	 =	31 ,
		AW_RNO		 =	32 ,
		AW_RCO		 =	33 ,
		AW_RSO2		 =	34 ,
		AW_RNO2		 =	35 ,
		AW_RNOX		 =	36 ,	// Firmware Version <= 3.x
									// == Uakku, Akkuspannung [mV]
		AW_GESCHW	 =	37 ,
		AW_VOLSTROM	 =	38 ,
		AW_TAUPUMKT	 =	39 ,
		AW_MSTROM_CO =	40 ,
		AW_MSTROM_SO2=	41 ,
		AW_MSTROM_H2S=	42 ,
		AW_MSTROM_COX=	43 ,
		AW_MSTROM_CXHY=	44 ,
		AW_ZUSATZ1	 =	45 ,
		AW_ZUSATZ2	 =	46 ,
		AW_ZUSATZ3	 =	47 ,
		AW_CO2_IR	 =	48 ,
		AW_CXHY_IR	 =	49,
		AW_BRENNSTOFF = 50,
		AW_VERDUENN_FAKTOR  = 51,
		AW_PROG_REST_ZEIT = 52,
		AW_DURCHFLUSS = 53,
		/// <summary>
		/// 255 is the largest value a byte AW field can carry.
		/// </summary>
		AW_INVALID	 =	255,
		/// <summary>
		/// These aliases share values with AW_ members. Enum.ToString on a shared value may return
		/// any of the names that have it, so compare values, not names.
		/// </summary>
		Pressure = AW_ZUG, DifferentialPressure = AW_PDIFF, VolumeFlow = AW_VOLSTROM, CONCENTRATION_CO2 = AW_CO2, COMPUTED_IP_FLUE_GAS_LOSS_SIMPLE = AW_QA,
		COMPUTED_IP_DILUTION_FACTOR = AW_VERDUENN_FAKTOR, COMPUTED_NO_DILUTED = AW_RNO
	}

	/// <summary>
	/// Status Box. Only the states Balancing and Measuring
	/// are allowed to change the Measurement
	/// </summary>
	public enum StatusBox
	{
		/// <summary>
		/// Default(StatusBox) is Initializing (0), which is also the value of STATUS_RESET.
		/// </summary>
		Initializing = 0x00,
		Balancing = 0x01,
		Zeroing = 0x02,
		Measuring = 0x03,
		Charging = 0x04,
		GasCalibration = 0x05,
		FreshAir = 0x06,
		PDiff = 0x07,
		SwitchOff = 0x08,
		MaxPhase = 0x09,
		Rinsing = 0x0A, 
		UndefinedPhase = 0xEE,
		HasNoPhase = 0xFE,
		AusschaltPhaseFinit	= 0xFF,
		/// <summary>
		/// The aliases repeat values, so Messbox1 and Measurement both equal Measuring and cannot
		/// be told apart at run time.
		/// </summary>
		Messbox1 = Measuring, Messbox2 = FreshAir, Measurement = Measuring, DiffZeroing = FreshAir, CompareZeroing = Zeroing, Pitot = PDiff,
		s1Blank = UndefinedPhase, STATUS_RESET = Initializing
	};

	/// <summary>
	/// The underlying type is ushort, so values must lie in 0..0xFFFF. Most values are Windows
	/// locale identifiers, e.g. D = 1031.
	/// </summary>
	public enum Country350 : ushort
	{
		D = 1031, Germany = D,
		GB = 2057,
		F = 1036,
		E = 1034,
		NL = 1043,
		/* GUS stands for russian */
		GUS = 1049,
		J = 1041,
		I = 1040,
		PL = 1045,
		A = 3079,
		USA = 1033,
		S = 1053,
		/* RC stands for Simplified chinese */
		RC = 2052,
		B = 2060,
		DK = 1030,
		TR = 1055,
		CH = 2055,
		RO = 1048,
		FIN = 1035,
		SER = 3098,
		CZ = 1029,
		H = 1038,
		BG = 1026,
		N = 1044,
		RCH = 0x340a,
		KOR = 1042,
		SLO = 1060,
		HR = 1050,
		P = 2070,
		/// <summary>
		/// KRO, LAT, EMON and MARITIME step down by 0x100 from 0xFEFF (0xFEFF, 0xFDFF, 0xFCFF,
		/// 0xFBFF).
		/// </summary>
		KRO = 65279,
		LAT = 65023,
		EMON = 64767,
		MARITIME = 0xfbff
	};

	/// <summary>
	/// This enum describes all known programm actions in relation to the
	/// long term programmming routine
	/// </summary>
	public enum ProgAction350 : byte
	{
		Start = 0x00,
		Stop = 0x01,
		Delete = 0x02
	};

	/// <summary>
	/// Subsystem states as configured in the MEL protocol
	/// </summary>
	public enum ProgramState : int
	{
		/// <summary>
		/// Terminated is 0, so a default ProgramState reads as Terminated, Normal, Idle and
		/// STATE_SLEEPING at once.
		/// </summary>
		Terminated = 0,
		Waiting = 1,
		Running = 2,
		Invalid = 9,
		Normal = Terminated, Idle = Terminated, STATE_SLEEPING = Terminated
	};

	/// <summary>
	/// Phases of the CO2 IR recalibration
	/// </summary>
	public enum CO2IRRecalPhase : byte
	{
		/// <summary>
		/// FinishPhase is 0, so a default phase reads as finished, and Undefined and CO2_IR_NO_KAL
		/// both equal it.
		/// </summary>
		FinishPhase = 0,
		CO2_IR_NO_KAL = FinishPhase,
		ZeropointStabilizationPhase = 1,
		ZeropointMeasurementPhase = 2,
		ZeropointCalculationPhase = 3,
		GradientStabilizationPhase = 4,
		GradientMeasurementPhase = 5,
		GradientCalculationPhase = 6,
		/// <summary>
		/// Aborting and TestGasCheck share the value 7. A switch can test only one of them, and
		/// both take the same branch.
		/// </summary>
		Aborting = 7,
		TestGasCheck = 7,
		TtestGasCheckReady = 100,
		Undefined = FinishPhase, AbortRecal = Aborting, PrepareZeroPointRecal = ZeropointStabilizationPhase, ZeroPointRecal = ZeropointMeasurementPhase,
		PrepareGradientRecal = GradientStabilizationPhase, GradientRecal = GradientMeasurementPhase
	}

	/// <summary>
	/// Cell types as implemented in the MEL protocol
	/// </summary>
	public enum CellTypes : int
	{
		/// <summary>
		/// The underlying type is int, and the values up to 0x1A are fixed codes.
		/// </summary>
		NIL = 0x00,
		O2 = 0x0a,
		COH2 = 0x0b,
		NO = 0x0c,
		NO2 = 0x0D,
		SO2 = 0x0e,
		CO2 = 0x0F, //Blue ASCII protocol
		CO40 = 0x10,
		CO20 = 0x11,
		CXHY_300P = 0x12,
		CXHY_4P = 0x13,
		H2S = 0x14,
		COH2_LOW = 0x15,
		NO_LOW = 0x16,
		CO2_IR = 0x17,
		CXHY_IR = 0x18,
		COH2_LONG = 0x19,
		CO_MONOX = 0x1A,
		/// <summary>
		/// H2 (0xfe) and GESPERRT (0xff) sit above the implicitly numbered block that starts at
		/// 0x20.
		/// </summary>
		H2 = 0xfe,
		GESPERRT = 0xff,
		None = NIL, Co2 = CO2, CoStandard = COH2, CoLow = COH2_LOW, Hc = CXHY_4P, cellTpIR = CO2_IR, CELL_CO = COH2,
		// sensors and channels of the maritime, parallel and engine variants
		CellTemperature = 0x20, CondUnCompensated, ResUnCompensated, CondCompensated, N2, PRESSURE, O2_15, O2_11, CO_21, CO_0_12, CO_22, CO_0_12H2,
		CO_13, NO_0_4D, CO2_LOW, IEE2, HOTWIRE, U16CO_high, U31O2_high, Pitot, DpTube602, Airspeed, NH3, DruckdifferenzEP, SauerstoffNernst, Endwert,
		SensorTemperatur, Ansaugdruck, Abgastemperatur, Abgastemperatur2, Ansaugtemperatur, CELL_O2_BATTERY, CELL_SO2_MARITIEM, CELL_CO_MARITIEM
	}

	/// <summary>
	/// User defined view structure holding a unit, an 
	/// ident value and a string ident value defining 
	/// one view in a measurement set
	/// </summary>
	public struct UserView350
	{
		/// <summary>
		/// Holds an Ident350 value as a byte, the same as IdentInfo350.AW.
		/// </summary>
		public byte	byAW;
		/// <summary>
		/// The fake always fills this with 99.
		/// </summary>
		public byte	byAWBlank;
		public string strViewIdent;
		public Einheit unit;
		public string strUnit;
	}

	/// <summary>
	/// This struct references the smoke, oil and heat data
	/// as used in the configuration of the long term programm
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
	internal struct RUSSZOELWTTYPE
	{
		/// <summary>
		/// Pack = 1 removes padding, so this struct is 5 bytes + float (4) + byte = 10 bytes. Field
		/// order defines the byte layout. There are no string fields, so CharSet does not change
		/// the size.
		/// </summary>
		private byte byRusszahl1;
		private byte byRusszahl2;
		private byte byRusszahl3;
		private byte byRusszahlMittel;
		private byte byOelDerivat;
		/// <summary>
		/// Because of Pack = 1, this float starts at offset 5 rather than an aligned offset 8.
		/// </summary>
		private float fWtt;
		private byte byEinheitWtt;
	}
	
	/// <summary>
	/// This struct references the configuration of the long term programm
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
	internal struct TConfig350
	{
		/// <summary>
		/// Packed size is 4 + 4 + 1 + 1 + 1 + 10 (nested RUSSZOELWTTYPE) = 21 bytes. Changing a
		/// field type or order changes that layout.
		/// </summary>
		private uint lFreshAerCycle;
		private uint lGasCycle;
		public byte byBrennstoff;
		private byte byVerdFaktor;
		private byte byIsMidValActive;
		private RUSSZOELWTTYPE TRussWttOel; 
	}

	/// <summary>
	/// This struct references one measurement to be selected in the 
	/// long term programm
	/// </summary>
	public struct MeasVal
	{
		public float Value;
		public Einheit Unit;
		public int Precision;
	}

	/// <summary>
	/// This struct holds the identification name and its measurement value
	/// </summary>
	public struct MessboxChannel
	{
		public String Name;
		public Ident350 Ident;
		public Einheit Unit;
		public String ActualValue;
	}

	/// <summary>
	/// This struct holds the identification name and its measurement value
	/// in a structured arrangement
	/// </summary>
	public struct OnlineChannel
	{
		public int ID;
		public Einheit Unit;
		public String Name;
		public ArrayList AnalogOuts;
	};

	/// <summary>
	/// This struct holds the parameters used during a Diff Pressure measurement
	/// </summary>
	public struct PDiffSettings
	{
		public int Type; 
		public int StartStop;
	};

	/// <summary>
	/// parameter for rga measurement
	/// </summary>
	public struct ParameterRGA350
	{
		public float PitotTubeFactor;
		public float CorrectionFactor;
		public float Temperature;
		public float Humidity;
		public float Dewpoint;
		public float PressureAbs;
		public float PressureBarom;
		public float PressureDiff;
		public float Height;
		public float DiameterM2;
		public int DiameterType;
		public int DiameterSel1;
		public float DiameterValue1;
		public int DiameterSel2;
		public float DiameterValue2;
		public int NO2Addition;
		
	}

	/// <summary>
	/// smoke and oil measurement data
	/// </summary>
	public struct RusszOelWTT350
	{
		public int SmokeNumber1;
		public int SmokeNumber2;
		public int SmokeNumber3;
		public int SmokeNumberMean;
		public bool OilDerivate;
		public float WTT;
		public String UnitWTT;
	}

	/// <summary>
	/// Sensor types as defined in the MEL descriptor structure
	/// </summary>
	public struct Sensor350
	{
		public int Number;		/* Channel Index */
		public CellTypes CellType; /* Type of the cell (see below) */
		public Einheit Unit;	/* Unit of the measurement quantity */
		public String Name;		/* Name of the cell (ISO-Coding) */
		public float ActualValue;	/* Actual value in current unit */
		public float MaxValue;	/* Maximum measuring value (alway in cm/s for CELL_FLOW !!!!, nur in Anzeige in m/s) */
		public int SerialNumber;	/* serial number of the sensor */
		public float Soll;		/* calibration values for zero point and slope */
		public float Ist;
		public int Precision;
		public DateTime CheckDate; /* CalDate (Led, FG Gas) or ReKalDate (CO H2) */
		public bool NachKalFlag; /* Ist der Q30 Sensor nachkalibriert */
		public int VerdFaktor;
		public float SignalLoss;
		public DateTime DateLastNachKal; 
	}
	
	
	/// <summary>
	/// fuel data as provided by GetFuelInfo
	/// </summary>
	public struct FuelData350
	{
		public String Name;
		public bool UserFuel;
		public float O2Bezug;
		public float CO2Max;
		public float O2BezugDef;
		public float CO2MaxDef;
		/// <summary>
		/// Coeff and CoeffName are parallel arrays that are read index by index. The fake gives 11
		/// of each to the user fuel and leaves both null for the other fuels.
		/// </summary>
		public float[] Coeff;
		public String[] CoeffName;
		public bool Changed;
		public bool IsActive;
	}

	#endregion enum defenitions
}
