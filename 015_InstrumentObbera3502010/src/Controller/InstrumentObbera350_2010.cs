/*
 * Declares the shared data shapes for this instrument's code: enums that give names to raw numeric
 * identifiers, states and modes; plain structs that carry readings, channels, sensors and
 * parameters; and interop structs whose byte layout is fixed for marshaling. Several enums define
 * alias members that reuse another member's value. The const-only structs split one integer into
 * separate bit fields through non-overlapping masks. TMEASPROGSETTINGS embeds TMEASPROGSTART and
 * TMEASPROGEND, so the nested layouts and the field order in all interop structs must match the
 * binary data they map.
 */
namespace ElnoRex.Obbera350_2010
{
  /// <summary>
  /// The interface fixes only the shape of a printout: text lines are addressed by an int index and
  /// a count is exposed. Index bounds and behaviour on invalid lines are left to each implementer.
  /// </summary>
  public interface IPrinter
  {
    string GetPrintText(int iLine);

    int GetPrintTextNumber();

    void SetPrintText(int iLine, string strText);
  }
    /// <summary>
    /// The underlying type is uint because several codes exceed int.MaxValue (UserSmokeNr1 is
    /// 2147490561). Casting such a member to int would therefore yield a negative number.
    /// </summary>
    public enum Ident350_2010 : uint
    {
        O2 = 2305,
        O2Ref = 2319,
        O2add = 2320,
        _2PDiff = 33555202,
        AkkuVoltage = 1537,
        AT = 257,
        UserSmokeNr1 = 2147490561,
        UserSmokeNr2 = 2164267777,
        UserSmokeNr3 = 2181044993,
        UserSmokeNrAV = 2197822209,
        CO = 2306,
        COAmb = 2307,
        COFlueGas = 2324,
        COred = 6658,
        COUndil = 2308,
        CO2 = 2313,
        CO2amb = 2328,
        CO2Max = 2323,
        CXHY = 2314,
        CXHYamb = 2331,
        DTTemp = 33554688,
        Draught = 769,
        EffGross = 2820,
        EffNet = 2819,
        EXA = 4738,
        GI = 4736,
        GT = 259,
        H2 = 2309,
        H2S = 2315,
        HCT = 2147483912,
        HotSpot = 275,
        Lambda = 4738,
        MeasurementType = 2214920192,
        NO = 2310,
        NO2 = 2311,
        NOx = 133397,
        O2Temp = 266,
        OilDerivative308_probably_obsolete = 2147490562,
        OilDerivative = 2147818242,
        Pabs = 771,
        PDiff = 770,
        PDiffTemp = 261,
        PumpFlow = 1281,
        qAgross = 2818,
        qAnet = 2817,
        qA25gross = 2822,
        qA25net = 2821,
        Ratio = 4739,
        Rating = 2181365760,
        SO2 = 2312,
        Status = 50593792,
        T1 = 256,
        T2 = 16777472,
        TP = 265,
        TUAkku = 263,
        PabsVoltage = 1538,
        TelltaleCount = 2197880832,
        TelltaleNumber = 2181103616,
        VT = 258,
        UserHCT = 16777474,
        ZT = 260,
    }
  public struct IdentInfo350_2010
  {
    /// <summary>
    /// This field is a uint, the same width as the base type of Ident350_2010, so casting between
    /// the field and the enum keeps every code unchanged.
    /// </summary>
    public uint dwIdent;
    public string strViewIdent;
    public Einheit[] units;
  }
  /// <summary>
  /// The members carry implicit values 0 to 3 in declaration order, stored as a byte, so reordering
  /// them changes the numbers they stand for.
  /// </summary>
  internal enum LoadProtocolType : byte
        {
            PROTOCOL_HEADER,
            MEAS_VALUE,
            CHANNEL_HEADER,
            EXTRA_DATA,
        }
  /// <summary>
  /// The members are numbered from 0 in declaration order, so MEASCTRL_NUMSTATES equals 11, the
  /// count of real states. It stays a correct count only while new states are inserted above it.
  /// </summary>
  internal enum MEASCTRL_STATES : sbyte
        {
            MEASCTRL_STATE_RESET,
            MEASCTRL_STATE_UNDEF,
            MEASCTRL_STATE_STANDBY,
            MEASCTRL_STATE_PREHEAT,
            MEASCTRL_STATE_HEATUP,
            MEASCTRL_STATE_SETTLING,
            MEASCTRL_STATE_AWAITSTART,
            MEASCTRL_STATE_MEASURING,
            MEASCTRL_STATE_RINSING,
            MEASCTRL_STATE_LEAKTEST,
            MEASCTRL_STATE_TESTING,
            MEASCTRL_NUMSTATES,
        }
  /// <summary>
  /// With implicit numbering from 0, E_MEAS_MAX_VIEW_STATES comes out as 13, the number of view
  /// states declared before it.
  /// </summary>
  internal enum MEAS_VIEW_STATES : sbyte
        {
            E_MEAS_VIEW_STATE_STARTUP,
            E_MEAS_VIEW_STATE_IDLE,
            E_MEAS_VIEW_STATE_RUNNING,
            E_MEAS_VIEW_STATE_ZERO,
            E_MEAS_VIEW_STATE_RINSE,
            E_APP_STATE_ZERO_WANTS_START,
            E_MEAS_VIEW_STATE_DEADTIME,
            E_MEAS_VIEW_STATE_STABILZATION,
            E_MEAS_VIEW_STATE_WAIT_ZERO,
            E_MEAS_VIEW_STATE_WAIT_RAMP,
            E_MEAS_VIEW_STATE_WAIT_TEST,
            E_MEAS_VIEW_STATE_WAIT_RINSE,
            E_MEAS_VIEW_STATE_WAIT_EXIT,
            E_MEAS_MAX_VIEW_STATES,
        }
    /// <summary>
    /// Every member takes an implicit value, so CATBeforeAfter is 6 and BeforeCatFuel is 7.
    /// Inserting a member earlier in the list would shift both values.
    /// </summary>
    public enum MeasMode : byte
        {
            PressureDiff,
            FineDraught,
            Fluegas,
            SmokeNumber,
            HCT,
            Other,
            CATBeforeAfter, BeforeCatFuel,
        }
  public struct MeasVal
  {
    public float Value;
    public Einheit Unit;
    public int Precision;
  }
  public struct MessboxChannel
  {
    public string Name;
    public Ident350_2010 Ident;
    public Einheit Unit;
    public string ActualValue;
  }
  public struct OnlineChannel
  {
    public uint dwIdent;
    public Einheit Unit;
    public string Name;
    /// <summary>
    /// A List is a reference type, so copying this struct shares one list between the copies. A
    /// default-constructed OnlineChannel has this field set to null.
    /// </summary>
    public System.Collections.Generic.List<int> AnalogChannelIndexes;
  }
    /// <summary>
    /// Each value is a single distinct bit (1, 4, 4096), so several options can be OR-ed into one
    /// uint and each can be tested with a bitwise AND.
    /// </summary>
    public enum Option : uint
        {
            BLUETOOTH = 1,
            FRESH_AIR_VALVE = 4,
            IS_355 = 4096,
        }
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
    public enum ProgAction350 : byte
        {
            Start,
            Stop,
            Delete,
            CLOSE_MESSBOX, INTERRUPT_MESSBOX,
        }
    /// <summary>
    /// Alias members such as PROGRAMSTATE_RUNNING and Measurement share Running's value 2. A switch
    /// cannot list both an alias and its target as separate cases, because the compiler rejects
    /// duplicate labels. The values 7 and 8 are not declared.
    /// </summary>
    public enum ProgramState
        {
            Terminated = 0,
            Waiting = 1,
            Running = 2,
            WaitingForRampUp = 3,
            WaitingForRinse = 4,
            WaitingForTestData = 5,
            WaitingForZeroing = 6,
            Invalid = 9,
            PROGRAMSTATE_WAITING_ON_START = 10, PROGRAMSTATE_WAITING_ON_TRIGGER = 11, PROGRAMSTATE_WAITING_ON_USER_OK = 12,
            PROGRAMSTATE_WAITING_ON_TRIGGER_WITH_LAT_REMAINING = 13, PROGRAMSTATE_WAITING = Waiting, PROGRAMSTATE_RUNNING = Running,
            PROGRAMSTATE_FINISHED = Terminated, Measurement = Running,
        }
  public struct RusszOelWTT350
  {
    public int SmokeNumber1;
    public int SmokeNumber2;
    public int SmokeNumber3;
    public int SmokeNumberMean;
    /// <summary>
    /// The global:: prefix resolves OilDerivatives from the global namespace, so a type with the
    /// same name inside this namespace cannot shadow it.
    /// </summary>
    public global::OilDerivatives OilDerivate;
    public float WTT;
    public string UnitWTT;
  }
  /// <summary>
  /// Each value is a multiple of 8192 (1 to 4 times 8192) and falls inside MASK, which is 0xE000
  /// (bits 13 to 15). For example, (value &amp; MASK) == DUMP checks for 3 × 8192.
  /// </summary>
  public struct SensAcqu
  {
    public const int SMART = 8192;
    public const int SEMISMART = 16384;
    public const int DUMP = 24576;
    public const int RF = 32768;
    public const int MASK = 57344;
  }
  /// <summary>
  /// Each gas code is k × 65536, with k running from 1 to 13, so the codes occupy bits 16 to 23
  /// covered by MASK (0xFF0000). For example, NO2 is 5 × 65536 = 327680.
  /// </summary>
  public struct SensSubClassGas
  {
    public const int O2 = 65536;
    public const int CO = 131072;
    public const int COH2 = 196608;
    public const int NO = 262144;
    public const int NO2 = 327680;
    public const int SO2 = 393216;
    public const int CO2 = 458752;
    public const int CXHY = 524288;
    public const int H2S = 589824;
    public const int NO2_NO = 655360;
    public const int COH2_Low = 720896;
    public const int NO_Low = 786432;
    public const int SO2_Low = 851968;
    public const int MASK = 16711680;
  }
  /// <summary>
  /// GAS_SENSOR is 10 shifted left by 24 bits, and MASK is 0x7F000000 (bits 24 to 30). This mask
  /// does not overlap the masks in SensAcqu or SensSubClassGas, so all three fields can sit in one
  /// int side by side.
  /// </summary>
  public struct SensTypeClass
  {
    public const int GAS_SENSOR = 167772160;
    public const int MASK = 2130706432;
  }
  public struct Sensor350_2010
  {
    public int Number;
    public CellTypes CellType;
    public SensorType2010 SensorType;
    /// <summary>
    /// Copying a Sensor350_2010 copies this list reference rather than the list itself, so a change
    /// made through one copy is visible through the others.
    /// </summary>
    public System.Collections.Generic.List<SensorType2010> CrossGasses;
    public Einheit Unit;
    public string Name;
    public float ActualValue;
    public float MaxValue;
    public float MinValue;
    public int SerialNumber;
    public float Soll;
    public float Ist;
    public int Precision;
    public System.DateTime CheckDate;
    public bool NachKalFlag;
    public int VerdFaktor;
    public float SignalLoss;
    public System.DateTime DateLastNachKal;
    public bool HasCutOffLevel;
    public bool HasFilterTimeToBeReset;
    public float FilterLifeTime;
    public float FilterRemaining;
  }
  public struct SensorCalData350
  {
    public uint CountRecal;
    public CalData350[] Calibrations;
  }
  public struct SensorRecalValue
  {
    public float fOutChannel;
    public float fViewValue;
  }
    /// <summary>
    /// The real sensor types run from 0 to 13 without gaps, and NONE uses -1 as a sentinel outside
    /// that range. CO2_Infra is an alias that shares the value 13 with CO2_IR.
    /// </summary>
    public enum SensorType2010 : int
        {
            O2 = 0,
            CO = 1,
            COH2 = 2,
            COH2_LOW = 3,
            NO = 4,
            NO_LOW = 5,
            NO2 = 6,
            SO2 = 7,
            SO2_LOW = 8,
            CO2 = 9,
            CXHY = 10,
            H2S = 11,
            NO_NO2 = 12,
            NONE = -1,
            CO2_IR = 13, CO2_Infra = CO2_IR,
        }
    /// <summary>
    /// The codes run from 0 to 19, followed by 238, 254 and 255. Several members are aliases of
    /// Idle (10). Because the base type is int, casting any number produces a StatusBox value, so
    /// only Enum.IsDefined can tell whether that number is one of the listed codes.
    /// </summary>
    public enum StatusBox : int
        {
            Initializing = 0,
            Balancing = 1,
            Zeroing = 2,
            Measuring = 3, InMeasurement = Measuring,
            Charging = 4,
            GasCalibration = 5,
            FreshAir = 6,
            PDiff = 7,
            SwitchOff = 8,
            MaxPhase = 9,
            Idle = 10,
            Deadtime = 11,
            Stabilization = 12,
            WaitZero = 13,
            WaitRamp = 14,
            WaitTest = 15,
            WaitRinse = 16,
            WaitExit = 17,
            UndefinedPhase = 238,
            HasNoPhase = 254,
            AusschaltPhaseFinit = 255,
            MathesSonde = 18, SC = 19, STATBOX_STANDBY = Idle, MainMenu = Idle, Ready = Idle, ReadyToMeasure = Idle,
        }
    /// <summary>
    /// Every field sits at offset 0, so this struct acts as a union: its size is that of its
    /// largest member, and writing one field overwrites the bytes of the others. For example,
    /// byMaxCycles shares the first byte of EndTime.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    internal struct TMEASPROGEND
        {
            [System.Runtime.InteropServices.FieldOffset(0)]
            public TTRIGGERINFO tTriggerInfo;
            [System.Runtime.InteropServices.FieldOffset(0)]
            public FILETIME EndTime;
            [System.Runtime.InteropServices.FieldOffset(0)]
            public byte byMaxCycles;
        }
    /// <summary>
    /// Pack = 1 removes all padding, so the offsets follow directly from the field sizes. The first
    /// three bytes occupy offsets 0 to 2, szProgName takes the 42 bytes from offset 3, and
    /// byStartType lands at offset 45. Changing the type or order of any field shifts everything
    /// after it.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    internal struct TMEASPROGSETTINGS
        {
            public byte byProgType;
            public byte byProgSubType;
            public byte byProgID;
            /// <summary>
            /// With CharSet.Unicode and ByValTStr, this field is 21 UTF-16 characters (42 bytes)
            /// stored inline. The last slot holds the terminator, so at most 20 characters of the
            /// name are kept.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
            public string szProgName;
            public byte byStartType;
            public byte byEndType;
            public TMEASPROGSTART tStart;
            public TMEASPROGEND tEnd;
            public uint dwRampUpPhase;
            public uint dwRampUpDataRate;
            public uint dwTestDataPhase;
            public uint dwTestDataRate;
            public uint dwRinsePhase;
            public uint dwRinseDataRate;
            public ushort wAverageSamples;
            public uint dwMeanValueCycle;
            public byte byNumCycles;
            public byte bAverage;
            public byte bZeroAfterProgram;
            public byte bPellistor;
            public uint dwFlags;
        }
    /// <summary>
    /// Both fields start at offset 0 and share the same bytes, so only one of them holds meaningful
    /// data at a time.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    internal struct TMEASPROGSTART
        {
            [System.Runtime.InteropServices.FieldOffset(0)]
            public TTRIGGERINFO tTriggerInfo;
            [System.Runtime.InteropServices.FieldOffset(0)]
            public FILETIME StartTime;
        }
    /// <summary>
    /// Each of the six strings takes 21 UTF-16 characters, or 42 bytes, for 252 bytes in total. The
    /// eight single bytes follow, which places fPower at offset 260 because Pack = 1 adds no
    /// padding.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    internal struct TPROTOEXTRA_FRENCH_MPL
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
            public string ecBoilerBrand;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
            public string ecBoilerModel;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
            public string ecBurnerBrand;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
            public string ecBurnerModel;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
            public string ecInjectorType;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 21)]
            public string ecSerialNumber;
            public byte byBoilerType;
            public byte bySmokeOutletType;
            public byte byAdditionalData1;
            public byte byAdditionalData2;
            public byte byAdditionalData3;
            public byte byAdditionalData4;
            public byte byAdditionalData5;
            public byte byAdditionalData6;
            public float fPower;
            public TDATE tStartUpBoiler;
            public TDATE tStartUpBurner;
            public TDATE tLastService;
            public TDATE tLastChimneyVisit;
        }
    /// <summary>
    /// The four strings each take 13 UTF-16 characters (26 bytes), giving 104 bytes in total, and
    /// each keeps at most 12 characters of text before its terminator.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    internal struct TPROTOEXTRA_LEAKVOLUME
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 13)]
            public string ecInspector;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 13)]
            public string ecFacility;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 13)]
            public string ecNumber;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 13)]
            public string ecCounter;
        }
}
