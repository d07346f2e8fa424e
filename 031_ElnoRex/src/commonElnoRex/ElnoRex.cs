using System;
using System.Diagnostics.CodeAnalysis;
using wcl;

namespace ElnoRex
{
    /// <summary>
    /// A Bluetooth device together with the radio it was found on
    /// </summary>
    internal struct BTDevice
    {
        /// <summary>
        /// A default BTDevice holds null for both Device and Radio, so check both before use.
        /// </summary>
        public wclBluetoothDevice Device;
        public wclBluetoothRadio Radio;
    }

    /// <summary>
    /// The state a device is in if it is connected over bluetooth radio
    /// </summary>
    public enum BTState
    {
        /// <summary>like disconnectesd</summary>
        None,
        /// <summary>Bluetooth Drop down showing (forget it)</summary>
        Devices,
        /// <summary>In the process of connecting to a device</summary>
        Connection,
        /// <summary>Device is connected and Bluetooth device found is in device dictionsary somehow</summary>
        Connected,
    }

    /// <summary>
    /// Result of opening a Bluetooth connection
    /// </summary>
    public enum BtConnectionResult : byte
    {
        /// <summary>
        /// Stored as a byte. Callers compare against these explicit numbers, so keep them when
        /// adding results.
        /// </summary>
        OK = 0,
        Error = 1,
        AlreadyOpen = 2,
        CONNECTED_TO_OBBERA350 = 3,
        CONNECTED_TO_UNTESTED_DEVICE = 4,
        /// <summary>
        /// Successful and IsRunning only alias OK and AlreadyOpen. Two case labels for the same
        /// value, such as OK and Successful, do not compile.
        /// </summary>
        Successful = OK,
        IsRunning = AlreadyOpen,
    }

    public enum ConnectionToPipeline
    {
        /// <summary>
        /// No member has value 0, so default(ConnectionToPipeline) matches no name. Unset must be
        /// assigned explicitly.
        /// </summary>
        Unset = -1,
        DirettaInParalleloConGas = 1,
        DirettaSerieConGas = 2,
        InDirettaConAria = 3
        , DirectParallel = DirettaInParalleloConGas, DirectSerial = DirettaSerieConGas, InDirectAir = InDirettaConAria,
        /// <summary>
        /// Closed is Unset (-1), Connected is the direct parallel connection (1), and
        /// Connected_To_Air is the indirect one (3). These aliases add no new states.
        /// </summary>
        Closed = Unset, Connected = DirettaInParalleloConGas, Connected_To_Air = InDirettaConAria
    }

    /// <summary>
    /// Country version
    /// </summary>
    public enum CountryVersion
    {
        /// <summary>
        /// Numbers are fixed and run without gaps from 0 to 26. Add new countries at the end with
        /// an explicit value.
        /// </summary>
        Unknown = 0,
        D = 1,
        GB = 2,
        F = 3,
        E = 4,
        NL = 5,
        GUS = 6,
        J = 7,
        I = 8,
        PL = 9,
        A = 10,
        USA = 11,
        S = 12,
        RC = 13,
        B = 14,
        DK = 15,
        TR = 16,
        CH = 17,
        RO = 18,
        FIN = 19,
        SLO = 20,
        CZ = 21,
        H = 22,
        N = 23,
        HR = 24,
        RCH = 25,
        /// <summary>
        /// The aliases that follow reuse existing values. unknown and Unknown differ only by case
        /// and both give 0.
        /// </summary>
        BG = 26 
        , EN = GB, FR = F, germany = D, switzerland = CH, unknown = Unknown
    }

    /// <summary>
    /// Device errors
    /// </summary>
    public enum DeviceError
    {
        /// <summary> no error</summary>
        None = 0,
        /// <summary> device does not implement function</summary>
        NotImplemented,
        /// <summary> port not found</summary>
        PortNotAvailable,
        /// <summary> port is claimed by another application</summary>
        PortInUse,
        /// <summary> device seems off</summary>
        PowerOff,
        /// <summary> no connection to instrument</summary>
        NoConnection,
        /// <summary> instrument is in zeroing and therefore cannot be accessed</summary>
        Zeroing,
        /// <summary> responce from the instrument did not match the expected one</summary>
        InvalidResponse,
        /// <summary> general command error</summary>
        CommandFailed,
        /// <summary> obbera service connected to obbera350 (etc)</summary>
        OtherObberaDevice,
        /// <summary> a function on obbera350(etc) is running</summary>
        ProgramRunning,
        /// <summary> Sensors got implausible values</summary>
        ValuesNotPlausible,
        /// <summary> date/ time not valid and cannot be set</summary>
        InvalidDateTime,
        /// <summary> a paraemter is wrong or has an unknown format</summary>
        InvalidValue,
        /// <summary> a function is not supported by the instrument</summary>
        NotSupportedByDevice,
        /// <summary> the instrument is not in the expected state to perform the requested action</summary>
        InvalidDeviceState,
        /// <summary> maximum amount of folders on device is reached</summary>
        TooMuchFolders,
        /// <summary> maximum amount of locations on device is reached</summary>
        TooMuchLocations,
        /// <summary> cannot remove location, because there is a measure pending</summary>
        CannotRemoveActualMeasurePlace,
        /// <summary> name is not accepted/ ASCII-Control-Characters</summary>
        InvalidIdentifier,
        /// <summary> No Connection with obbera350 Controller</summary>
        Obbera350ControllerNotStarted,
        /// <summary> selected Refrigerant is not available</summary>
        RefrigerantNotAvailable,
        /// <summary> selected Fuel is not available</summary>
        FuelNotAvailable,
        /// <summary> device is Virgin</summary>
        IsVirgin,
        /// <summary> Identifier contains invalid characters</summary>
        InvalidCharactersInIdendifier,
        /// <summary> there is not enough memory left for a storage on instrument</summary>
        OutOfMemory,
        /// <summary> the device is charging, that is online but not yet ready to respond</summary>
        Charging,
        /// <summary>
        /// From here members have no explicit value and keep counting: WrongDeviceType is 27
        /// (Charging is 26), through BurnerboxOnly at 35. Inserting or reordering anything above
        /// shifts every later number.
        /// </summary>
        WrongDeviceType,
        InvalidPassword,
        LocationNotFound,
        NoSerialNumber,
        NoMessboxFound,
        WrongMessboxCount,
        UsbDriver,
        DataBaseCommunication,
        BurnerboxOnly,
        /// <summary>
        /// Everything from here is an alias with an explicit value. A new real error must go before
        /// this line. Placed after an alias without a value, it would take that value plus one and
        /// collide: after NoUpdateDriverConnect it would get 34, the same as DataBaseCommunication.
        /// </summary>
        NONE = None, NoError = None, none = None,
        NotImplementet = NotImplemented, E_NOT_IMPLEMENTED = NotImplemented,
        NotSupported = NotSupportedByDevice, NotSupportedByInstrument = NotSupportedByDevice, DEVERR_NOTSUPPORTET = NotSupportedByDevice,
        UnsupportedOperation = NotSupportedByDevice, function_not_supported = NotSupportedByDevice, NoLocationsSupported = NotSupportedByDevice,
        E_NOCOMMPORT = PortNotAvailable, PortnotAvail = PortNotAvailable, CommunicationNotOpen = PortNotAvailable,
        E_OPENCOMMPORT = PortInUse, CommunicationPortOccupied = PortInUse, PortInMale = PortInUse,
        DEVICE_SWITCHED_OFF = PowerOff, PowerDown = PowerOff,
        /// <summary>
        /// Lost connections, timeouts and missing hardware all collapse into NoConnection (5), so
        /// they cannot be told apart once stored.
        /// </summary>
        E_NOCONNECTION = NoConnection, NotConnected = NoConnection, DEVERR_NOTCONNECTED = NoConnection, ConnectionLost = NoConnection,
        ConnectionFailed = NoConnection, ADAPTER_LOST = NoConnection, NoDevice = NoConnection, NoHardware = NoConnection,
        DeviceNotDetected = NoConnection, E_NO350 = NoConnection, NoResponse = NoConnection, DEVERR_TIMOUT = NoConnection,
        ModuleNotConnected = NoConnection, E_IDCONNECT_MERROR = NoConnection, DEVICENUM_NOT_FOUND = NoConnection,
        E_BT_ZEROING = Zeroing,
        E_BADPROTOCOL = InvalidResponse, E_BADOPCODE = InvalidResponse, InvalidProtocol = InvalidResponse,
        DEVERR_UNEXPECTED = InvalidResponse, MielisseClientCorruptStruct = InvalidResponse,
        CommunicationError = CommandFailed, CommunicationFailed = CommandFailed, WriteError = CommandFailed, ProcotolWritingError = CommandFailed,
        /// <summary>
        /// Unknown and ERROR_UNKNOWN mean CommandFailed (8), not None.
        /// </summary>
        TestFailed = CommandFailed, ERROR_HARDWARE = CommandFailed, OTHER = CommandFailed, Unknown = CommandFailed, ERROR_UNKNOWN = CommandFailed,
        StartingBeforeAfterCatFailed = CommandFailed, UART_TEST = CommandFailed,
        E_ERROR350_PROG_RUNNING = ProgramRunning, MeasurementRunning = ProgramRunning,
        E_PUTTIME = InvalidDateTime,
        InvalidArgument = InvalidValue, E_PARAMETER = InvalidValue, invalid_value = InvalidValue, DEVERR_INVALIDPARAM = InvalidValue,
        ValueOutOfRange = InvalidValue, ProtocolParameterInvalid = InvalidValue, InvalidConfiguration = InvalidValue, ERROR_USAGE = InvalidValue,
        DEVERR_INVALIDSTATEFOR = InvalidDeviceState, INVALID_MEM_STATE = InvalidDeviceState, OperationNotPossible = InvalidDeviceState,
        DeviceBusy = InvalidDeviceState, NotActive = InvalidDeviceState,
        DeleteActiveLocation = CannotRemoveActualMeasurePlace,
        ContainsIllegalCharacters = InvalidCharactersInIdendifier,
        FuelNotFound = FuelNotAvailable, FuelNotAvaliableOnDevice = FuelNotAvailable, UnknownFuel = FuelNotAvailable,
        RefrigArgotGasFailed = RefrigerantNotAvailable,
        E_BT_CHARGING = Charging, RechargingBattery = Charging,
        ERROR_DEVICE_WRONG_TYPE = WrongDeviceType, E_WRONGPROD_350BT = WrongDeviceType, DeviceNotRecognized = WrongDeviceType,
        Nore320Nore335InSystemfolder = WrongDeviceType,
        AccessDenied = InvalidPassword,
        /// <summary>
        /// LocationInvalidID maps to InvalidCharactersInIdendifier (24), not to InvalidIdentifier
        /// (19).
        /// </summary>
        LocationInvalidID = InvalidCharactersInIdendifier, LocationMissingFolder = LocationNotFound, NotFoundInStorage = LocationNotFound,
        E_NO_SERIALNUMBER_BT = NoSerialNumber, NO_MESSBOX_FOUND = NoMessboxFound, WRONG_MESSBOX_COUNT = WrongMessboxCount,
        NoUpdateDriverConnect = UsbDriver,
    }

    /// <summary>
    /// Global unit constants; MUST BE IN SYNC with instrument values
    /// (GlobalUnitName.cs and EquipmentTypeName.cs)
    /// </summary>
    public enum Einheit : uint
    {
        /// <summary>Internal use only! (when device channel is not set)</summary>
        Absolut = 0,
        /// <summary>°C</summary>
        GradC = 1,
        /// <summary>°F</summary>
        GradF = 2,
        /// <summary>g/kg</summary>
        RelFeuchte = 3,
        /// <summary>%rh</summary>
        RelHumidity = 4,
        /// <summary>m/s</summary>
        Velocity = 5,
        /// <summary>m/s</summary>
        VelocityE = 6,
        // <summary>cm²</summary>
        SquareCentiMeter = 10,
        /// <summary>V</summary>
        SpannungV = 11,
        /// <summary>sec</summary>
        Seconds = 14,
        /// <summary>A</summary>
        StromA = 16,
        // <summary>mA</summary>
        StrommA = 17,
        /// <summary>alpha</summary>
        lambda = 22,
        /// <summary>mbar</summary>
        mbar = 23,
        /// <summary>hPa</summary>
        hPa = 24,
        /// <summary>
        /// Values are fixed numbers with gaps. Never renumber them or fill a gap with an implicit
        /// member, because the names must stay in sync with the instrument values.
        /// </summary>
        psi = 25,
        /// <summary>Zoll</summary>
        inch = 26,
        /// <summary>Volumenstrom n. DIN; Intern legacy: l/sec</summary>
        VolStrom = 33,
        /// <summary>Volumenstrom n. ISO; l/sec</summary>
        VolStromE = 34,
        /// <summary>mm²</summary>
        SquareMilliMeter = 57,
        /// <summary>m</summary>
        Meter = 64,
        /// <summary>mm</summary>
        Millimeter = 65,
        /// <summary>micron</summary>
        Micron = 66,
        Russzahl = 67,
        /// <summary>dil. O2 in %vol = Abgasverlust</summary>
        AbgasVerlust = 68,
        minutes = 69,
        hours = 70,
        // <summary> Mass flow</summary>
        massflow = 72,
        /// <summary>l/min</summary>
        LiterPerMin = 73,
        /// <summary>t/d</summary>
        TonsPerDay = 74,
        /// <summary>t/a</summary>
        TonsPerYear = 75,
        /// <summary>m³/min</summary>
        VolStrom3PerMin = 77,
        DruckInW = 79,
        /// <summary>cm</summary>
        Zentimeter = 80,
        /// <summary>ft</summary>
        Foot = 81,
        /// <summary>mmWS</summary>
        DruckmmW = 82,
        Kg = 85,
        VolumeM3 = 86,
        /// <summary>m²</summary>
        SquareMeter = 87,
        lbPerHour = 89,
        /// <summary>m^3/s</summary>
        VolStrom3PerSec = 91,
        /// <summary>mmHg</summary>
        DruckInHG = 93,
        /// <summary>kPa</summary>
        DruckKPa = 94,
        /// <summary>
        /// Invalid is an ordinary value (99). The value for an unset channel is Absolut (0).
        /// </summary>
        Invalid = 99,
        Ft3PerSec = 106,
        Ft3PerHour = 107,
        Ft3PerDay = 108,
        Ft3PerYear = 109,
        GrammPerHorsePower = 110,
        SquareFoot = 111,
        SquareInch = 112,
        PowerkW = 117,
        Liter = 118,
        Gramm = 124,
        Lb = 125,
        Oz = 126,
        VolProz = 130,
        ppm = 131,
        /// <summary>bar</summary>
        bar = 133,
        /// <summary>g/GJ</summary>
        gperGJ = 135,
        /// <summary>mg/kWh</summary>
        mgperkWh = 136,
        /// <summary>Pascal</summary>
        Pa = 137,
        /// <summary>mg/m³</summary>
        mgperm3 = 139,
        /// <summary>
        /// micron (151) differs from Micron (66) only by case but has another value, so
        /// case-insensitive parsing of a unit name may return either one.
        /// </summary>
        micron = 151,
        // <summary>K for thermal probe</summary>
        Kelvin = 155,
        /// <summary>
        /// rppm (167) is declared before LbsPerMBTU (166). Only the explicit values matter, not the
        /// declaration order.
        /// </summary>
        rppm = 167,
        LbsPerMBTU = 166,
        mgPerCubicMeter = 168,
        Fuel = 185,
        VolStromm3PerMin = 186,
        VolStromm3PerHour = 187,
        VolStromm3PerDay = 188,
        VolStromm3PerYear = 189,
        TonsPerHour = 190,
        KgPerHour = 191,
        KgPerDay = 192,
        OilDerivat = 195,
        gPerM3 = 197,
        ppmH = 200,
        LiterPerHour = 208,
        /// <summary>
        /// From 512 the values run consecutively up to 527. Keep the explicit numbers when
        /// inserting.
        /// </summary>
        ScfPerMMBtu = 512,
        BtuPerBhpHr = 513,
        BtuPerGal = 514,
        BtuPerScf = 515,
        ScfPerHr = 516,
        LbPerHr = 517,
        PPM_NOX = 518,
        Verschmutzung = 519,
        buSpezTraGas = 520,
        buSpezVolumen = 521,
        einheitAlkppm = 522,
        g_kWh = 523,
        mg_MJ = 524,
        CFM = 525,
        /// <summary>
        /// Cfm is the same unit as CFM. Prozent is the same as Percent (527), which is distinct
        /// from VolProz (130).
        /// </summary>
        Cfm = CFM,
        CO2_GAS = 526,
        Percent = 527,
        Prozent = Percent,
        /// <summary>
        /// These aliases add names only. PA and Pa, or GRAD_C and GradC, share one value, so a
        /// switch may list only one of each pair.
        /// </summary>
        Centigrade = GradC, CELSIUS = GradC, PA = Pa, DegreeCelsius = GradC, GRAD_C = GradC, GRAD_F = GradF, Farenheit = GradF, DegK = Kelvin,
        DRUCK_KPA = DruckKPa, DRUCK_MM_WS = DruckmmW, EINHEIT_PPM = ppm, PPM = ppm, PPMH = ppmH,
        EINHEIT_PROZENT_VOL = VolProz, Prozent_Vol = VolProz, VOL_PROZ = VolProz, Relative = RelHumidity,
        /// <summary>
        /// NODEF is Absolut (0), the value for an unset channel. ppm_v and PPM are both ppm (131).
        /// </summary>
        lit = Liter, mg_kWh = mgperkWh, mg_m3 = mgperm3, NODEF = Absolut, DEG_C = GradC, Vol_Percent = VolProz, ppm_v = ppm,
        /// <summary>°C td (dew point)</summary>
        DEW_PNT = 1001,
    }

    /// <summary>
    /// Backed by uint, and undefined (0) is the default value.
    /// </summary>
    public enum EquipmentType : uint
    {
        ///<summary>Not specified</summary>
        undefined = 0,
        Boiler = 1,
        /// <summary>
        /// Obsolete with the error flag set, so any use of Heater fails to compile while value 2
        /// stays taken.
        /// </summary>
        [Obsolete("Built-In program. not used anywhere, no need to have it translated",true)]
        Heater = 2,
        Furnance = 3,
        Burner = 4,
        EngineBelow500HPWithoutFuelMeter = 5,
        EngineBelow500HPWithFuelMeter = 6,
        EngineAbove500HPWithoutFuelMeter = 7,
        EngineAbove500HPWithFuelMeter = 8,
        Turbine = 9,
        /// <summary>
        /// These members have no explicit value and count on from Turbine: BoilerFeedwaterPump is
        /// 10, emission350 is 30, and emission455 is 38. Add new types at the end only, or stored
        /// numbers shift.
        /// </summary>
        BoilerFeedwaterPump, CombustionAirFan, GasBoilerIndoor, GasBoilerOutdoor, GasFiredWaterHeater, HotAirGenerator, InducedDraftFan,
        LowTemperatureRadiator, OilBoilerIndoor, OilBoilerOutdoor, OilFiredWaterHeater, OtherFuelBurningDevice, SpecialHeater,
        ImmersionHeater, CirculatingHeater, SafetyValve, ForcedAirWarmer, Dryer, RadiantHeater, BoilerWithIdleLoss,
        emission350, emission340, emission335, emission325, emission350G_Marine, emission340G_Marine, emission335G_Marine, emission450, emission455,
        /// <summary>
        /// Undefined, Unkown, Unknown and unknown all equal undefined (0).
        /// </summary>
        Undefined = undefined, Unkown = undefined, Unknown = undefined, unknown = undefined,
    };

    /// <summary>
    /// error state
    /// </summary>
    public struct ErrorState
    {
        /// <summary>watchword subsystem, where the state comes from</summary>
        public Int32 SubSystemID;
        /// <summary>error number</summary>
        public Int32 Number;
        /// <summary>error description</summary>
        public String Text;
    }

    /// <summary>
    /// interface for diluative measuring
    /// FW 3.xx with diluative o2
    /// </summary>
    public interface IDilutive
    {
        /// <summary>
        /// gibt Auskunft über die verfügbaren Verdünnungen
        /// </summary>
        Int32[] AvailableFactors { get; }

        /// <summary>
        /// gibt die aktuell aktiv eingestellte Verdünnung zurück bzw. setzt sie
        /// </summary>
        Int32 CurrentFactor { get; set; }

        /// <summary>
        /// known constant for CurrentFactor == Automode
        /// </summary>
        Int32 Auto { get; }
        /// <summary>
        /// known constant for CurrentFactor == OverAll (if supported by raph code, "OnlyHasDilutionOverAll" returns true)
        /// </summary>
        Int32 OverAll { get; }

        /// <summary>
        /// When true: Only the first and last entry in the list of available factors are valid
        /// and are CurrentFactor == 0 and 1. This means there is only the "Delusion over all".
        /// This raph code 95 is used in instrument.
        /// </summary>
        Boolean OnlyHasDilutionOverAll { get; }

    }


    /// <summary>
    /// possible CAN functions
    /// should be available from the first 350 FW!
    /// </summary>
    public enum OPCodeCAN : byte
    {
        /// <summary>
        /// DE1: with timestamp
        /// DE2: with timestamp adn utcOffset
        /// </summary>
        SET_SDSCAN = 0x02,
        /// <summary>
        /// same here
        /// </summary>
        GET_SDSCAN = 0x82,
    }

    /// <summary> the type of the pipeline </summary>
    public enum PipelineType
    {
        /// <summary>
        /// Differenzierung bei dp/dt: PipelineType = PipelineType.NotFoundInThisProtocol
        /// </summary>
        NotFoundInThisProtocol = -1,
        /// <summary>
        /// Rücklaufleitung (vormals Rückleitung)
        /// </summary>
        DistributionLine = 0,
        /// <summary>
        /// Vorlaufleitung (vormals Vorleitung)
        /// </summary>
        SupplyLine = 1,
        /// <summary>
        /// Verbundleitung
        /// </summary>
        DistributionAndSupplyLine = 2,
        /// <summary>
        /// Verbrauch, Anschluss and Steig take 3 to 5 explicitly. The default value 0 is
        /// DistributionLine, so an unset field reads as a distribution line, not as
        /// NotFoundInThisProtocol (-1).
        /// </summary>
        Verbrauch = 3, Anschluss = 4, Steig = 5, Consumption = Verbrauch, Distribution_Line = DistributionLine,
        Distribution = DistributionLine, Verteil = DistributionLine, Supply_Line = SupplyLine,
        Supply_And_Distribution_Lines = DistributionAndSupplyLine, VertVerb = DistributionAndSupplyLine,
        /// <summary>
        /// Mixed is the combined line (2), and Not_Defined is -1.
        /// </summary>
        Mixed = DistributionAndSupplyLine, Not_Defined = NotFoundInThisProtocol,
    }

    /// <summary>
    /// Product ID, which is shown on the right before the SN (e.g. obbera330_335)
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "MUF")]
    [SuppressMessage("Microsoft.Interoperability", "CA1417:DoNotUseAutoLayoutTypeStructsForComInteropOrPinvokes")]
    [SuppressMessage("Microsoft.Performance", "CA1027:MarkEnumsWithFlags", Justification = "Enum does not represent a sum of all flags.")]
    public enum ProductID
    {
        /// <summary>
        /// unknown product ( not used in obbera instruments )
        /// </summary>
        unknown = 0,
        /// <summary>
        /// obbera175_176 :This one has to appear before 330 because devices where not handled correctly. Still 330 works for 17x HL.
        /// the entry for 175/ 176 mus be there. these are supported with the service linux update and the official one.
        /// </summary>
        obbera175_177 = 1,
        /// <summary>
        /// obbera 330, 335
        /// </summary>
        obbera330_335 = 2,
        /// <summary>
        /// 435,635,735 -> that is the new legacy UI software /* 'obbera435_650_735' included */
        /// </summary>
        obbera435_635_735 = 3,
        /// <summary>
        /// obbera845
        /// </summary>
        obbera845 = 4,
        /// <summary>
        /// obbera service
        /// </summary>
        obberaService = 5,
        /// <summary>
        /// obbera580
        /// </summary>
        obbera580 = 6,
        /// <summary>
        /// obsolete. same as 175
        /// </summary>
        obbera174 = 7,
        /// <summary>
        /// obbera 105
        /// </summary>
        obbera105 = 8,
        /// <summary>
        /// ventilo
        /// </summary>
        obbera556_560 = 9,
        /// <summary>
        /// obbera MUF usb mini converter
        /// </summary>
        obberaMUFUSBAdapter = 10,
        /// <summary>
        /// Universal Instrument
        /// </summary>
        obbera875_880_881 = 11,
        /// <summary>
        /// Saveris HD2
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "s")]
        Saveris = 12,

        /// <summary> 
        /// @since rev 6049
        /// obbera USB SERIAL ADAPTER 
        /// </summary>
        obberaUSBSerialAdapter = 13,

        /// 
        /// The following products have a new origin in companies product family. So they use a new bunch of numbers
        /// 

        /// <summary>obbera 350 communication unit Dec 2010./// </summary>
        obbera350_2010_CU = 14,

        /// <summary>obbera 350 butterfly box /// </summary>
        obbera350_2010_MB = 15,

        /// <summary>obbera 340 FLUE GAS ANALYSIS KIT   33xx = 2xxx - 1000 + 300 S340 Obbera 340 --> 21E0h - 0FA0h + 0ED8h = 2D38h = 11576d /// </summary>
        obbera340 = 16,
        /// <summary>
        /// @since rev 6840
        /// </summary>
        SaverisTransportFHU = 17,
        /// <summary>
        /// @since rev 6840
        /// </summary>
        SaverisTransportFHU_Update = 18,

        /// <summary>
        /// IDs are fixed and declared out of order: 19, 20 and 24 come before 21, and 33 comes
        /// before 32. The values 22, 23 and 26 to 31 are not used here.
        /// </summary>
        obbera174_2010 = 19, /// obbera generic. not yet used anywhere

        obbera330_2010 = 20, /// obbera generic. not yet used anywhere

        obbera882 = 24,
        /// <summary>
        /// mein button im service link
        /// wird nur im Update-mode gesetzt (ist also nicht mehr nötig, aber darf nicht entfernt werdn
        /// </summary>
        obbera3xx_UpdateMode = 21,

        obbera175_176_2010 = 25,

        obbera570 = 33,

        obbera885_890 = 32,

        /// <summary>
        /// dust box v2
        /// </summary>
        obberaDustBox = 34,

        /// <summary>
        /// dust probe v2
        /// </summary>
        obberaDustProbe = 35,

        /// <summary>
        /// obbera 324
        /// </summary>
        obbera324 = 36,

        /// <summary>
        /// obbera 320
        /// </summary>
        obbera320 = 37,

        /// <summary>
        /// OBBERA1000 (38) is the highest regular ID here. The developer IDs start at 4110.
        /// </summary>
        OBBERA1000 = 38,

        /// <summary>
        /// Here the developer entries are placed. When a device exsits without developer extension, this
        /// device is not able to change from "NonObberaDevice" mode to "ObberaDevice" mode.
        /// </summary>
        obbera350_2010_CU_Dev = 4110,

        /// <summary>
        /// Each developer ID shown is 4096 above a regular entry: 4110 = 4096 + 14, 4111 = 4096 +
        /// 15, 4116 = 4096 + 20, 4132 = 4096 + 36, and 4133 = 4096 + 37.
        /// </summary>
        obbera350_2010_Box_Dev = 4111,

        /// <summary>
        /// Bluetooth 330 2
        /// </summary>
        obbera330_2010_Dev = 4116,

        /// <summary>
        /// Bluetooth 324 2
        /// </summary>
        obbera324_Dev = 4132,

        /// <summary>
        /// Bluetooth 320 2
        /// </summary>
        obbera320_Dev = 4133,

        /// <summary>
        /// not existing
        /// </summary>
        obbera350 = 0x270F, // 0x270F = 9999 reserved, do not use!
    }

    /// <summary>An event handler for progress information. Used for mathods that take long times</summary>
    /// <param name="sender">Calling object</param>
    /// <param name="progressEventArgs">progress value between 0 and 100</param>
    [SuppressMessage("Microsoft.Design", "CA1014:MarkAssembliesWithClsCompliant")]
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs progressEventArgs);

    /// <summary>
    /// delegate for all protocol events
    /// </summary>
    public delegate void ProtocolEventHandler(object sender, ProtocolEventArgs systemChangedEvent);

    /// <summary>Defines what instrument end the task must be done at</summary>
    public enum SearchLocationType
    {
        /// <summary>If the instrument has no name (then use the SN only), the source instrument is chat</summary>
        SaveAsLocation,
        /// <summary>Prompt a selector because there are several instruments present</summary>
        SelectLocation
        , TypeAll, SYSTEM, Location, Normal = TypeAll, Default = TypeAll, Undefined = TypeAll, Heater = SYSTEM,
        /// <summary>
        /// The implicit values are SaveAsLocation 0, SelectLocation 1, TypeAll 2, SYSTEM 3 and
        /// Location 4. Default and Undefined alias TypeAll (2), while default(SearchLocationType)
        /// is SaveAsLocation (0). SearchLocationList equals SelectLocation (1).
        /// </summary>
        SearchLocationList = SelectLocation
    }

    /// <summary>
    /// serviceability of a probe
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1027:MarkEnumsWithFlags", Justification = "No flags. Enum represents a single state.")]
    public enum Serviceability
    {
        /// <summary>
        /// Isn't found in the protocol (means the protocol has no implementation).
        /// The diagram must handle this.
        /// </summary>
        NotFoundInThisProtocol = -1,
        /// <summary> serviceability not tested yet </summary>
        NotTested = 0,
        ///<summary> full operative</summary>
        Full = 1,
        /// <summary> restrictions exists</summary>
        Reduced = 2,
        /// <summary> not operative</summary>
        NotUsable = 3,
        ///<summary> not stable</summary>
        Unstable = 4
        , OnlyMeasurement = 5, WithInMonths = 6, WithInWeeks = 7,
        /// <summary>
        /// None is NotTested (0), whereas Unknown is NotFoundInThisProtocol (-1). No, Ceased and
        /// Unserviceable all mean NotUsable (3). OnlyMeasurement, WithInMonths and WithInWeeks take
        /// 5 to 7.
        /// </summary>
        None = NotTested, Unknown = NotFoundInThisProtocol, Ceased = NotUsable, No = NotUsable, Unserviceable = NotUsable,
        Instabil = Unstable, Lessened = Reduced, Limited = Reduced
    }

    /// <summary>
    /// signal quality
    /// </summary>
    public enum SignalQuality
    {
        /// <summary> quality neither measured or provieded by device</summary>
        NotAvailable = 0,
        ///<summary> very poor signal quality</summary>
        VeryPoor = 1,
        ///<summary> poor signal quality</summary>
        Poor = 2,
        ///<summary> medium signal quality</summary>
        Medium = 3,
        ///<summary> good signal quality</summary>
        Good = 4,
        ///<summary> very good signal quality</summary>
        VeryGood = 5
        , Muted = 6, ConnectionQualityNotAvailable = NotAvailable, Bad = VeryPoor, InacceptableQuality = VeryPoor, PoorQuality = Poor,
        /// <summary>
        /// Muted (6) is numerically above VeryGood, so a check such as quality &gt;= Good also
        /// accepts Muted. All the other aliases map into 0 to 5.
        /// </summary>
        Fair = Medium, FairQuality = Medium, GoodQuality = Good, Excellent = VeryGood, ExcellentQuality = VeryGood, Jesus = VeryGood
    }

    /// <summary>
    /// start condition
    /// </summary>
    public enum StartCondition
    {
        /// <summary> storage starts at given time </summary>
        Time,
        /// <summary> storage starts at user action </summary>
        Manual,
        /// <summary> storage starts at trigger condition </summary>
        Trigger
        , Immediately, TriggerFlank = Trigger, DateTime = Time, START_TIME = Time, IMMEDIATLY = Immediately, STARTIMMIDIATE = Time,
        /// <summary>
        /// The values are Time 0, Manual 1, Trigger 2 and Immediately 3. The immediate-start
        /// spellings differ: IMMEDIATLY is Immediately (3), START_IMMEDIATELY and START_DIRECTLY
        /// are Manual (1), and STARTIMMIDIATE is Time (0).
        /// </summary>
        START_DIRECTLY = Manual, START_IMMEDIATELY = Manual, STARTMANUAL = Manual, START_TRIGGER = Trigger, TRIGGER = Trigger
    }

    /// <summary>
    /// stop condition
    /// </summary>
    public enum StopCondition
    {
        /// <summary> storage stops at given time </summary>
        Time,
        /// <summary> storage stops at given count </summary>
        Counts,
        /// <summary> storage stops when memoryl is full </summary>
        MemoryFull,
        /// <summary> storage stops when trigger conditionis reached </summary>
        Trigger,
        /// <summary> storage stops when given count of cycles is reicheed </summary>
        Cycles
        , CyclesRecord, SameRunTime, Manual = MemoryFull, TriggerFlank = Trigger, DateTime = Time, STOP_TIME = Time, STOPDATETIME = Time,
        /// <summary>
        /// The values are Time 0, Counts 1, MemoryFull 2, Trigger 3, Cycles 4, CyclesRecord 5 and
        /// SameRunTime 6. Manual and INFINITE are MemoryFull. STOP_CYCLES and FullDecision are
        /// CyclesRecord, not Cycles, and CyclesDecision is Counts.
        /// </summary>
        STOPMANUAL = Manual, STOP_MANUAL = Manual, INFINITE = MemoryFull, FullDecision = CyclesRecord, STOPCOUNT = Counts,
        CyclesDecision = Counts, STOP_CYCLES = CyclesRecord, STOP_TRIGGER = Trigger, TRIGGER = Trigger, STOP_SAME_RUN_TIME = SameRunTime
    }

    /// <summary>
    /// types for the temperature loss factor
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1027:MarkEnumsWithFlags", Justification = "No flags. Enum represents a single type.")]
    public enum TLossCoeffType : uint
    {
        ///<summary>Not specified</summary>
        undefined = 0,
        /// <summary>
        /// Value 2 is not used. D is 1, and Standard is an alias of D.
        /// </summary>
        D = 1,
        ///<summary> DIN 60*60 ohne Kaltmessung </summary>
        USA = 3,
        ///<summary> BSD </summary>
        GB = 4
        , A2BC1C2CwdDqi = 5, ABH2OVLmin = 6, AfBCdDqi = 7, BerechnetWargenstein = 8, HelpBrennwNettoAbhH2OmaxVLmin = 9,
        /// <summary>
        /// None is an alias of undefined (0). The coefficient types after GB take 5 to 14
        /// explicitly.
        /// </summary>
        HuKgrKnetQgrQnetH2O = 10, TLC_A1B = 11, TLC_EURGALILEO = 12, TLC_QI = 13, TLC_VCSO = 14, None = undefined, Standard = D
    }

    /// <summary>An event handler for Send / Receive events.</summary>
    ///<param name="sender">Calling object</param>
    ///<param name="e">Throw event arguments</param>
    [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances")]
    [SuppressMessage("Microsoft.Design", "CA1014:MarkAssembliesWithClsCompliant")]
    public delegate void TransceiveEventHandler(object sender, TransceiveEventArgs e);

    /// <summary> visual inspection</summary>
    public enum VisualInspection
    {
        /// <summary>
        /// Isn't found in the protocol (means the protocol has no implementation).
        /// The diagram must handle this.
        /// </summary>
        NotFoundInThisProtocol = -1,
        /// <summary> visual inspection not performed yet</summary>
        NotTested = 0,
        /// <summary>  visual inspection is OK</summary>
        OK = 1,
        ///<summary> visual inspection is not OK</summary>
        NotOK = 2
        , OnlyMeasurement = 3, None = NotTested, Unknown = NotFoundInThisProtocol, Positive = OK, Yes = OK, Negative = NotOK, No = NotOK
    }
}
