/*
 * Defines the records that describe what a device view shows. UserView pairs a ViewIdent with its
 * display strings, an Einheit and a byte ident. ViewIdent numbers every measured, calculated and
 * user-entered quantity. Its values are grouped by their second byte, matching the section
 * headers: 0x01 temperatures, 0x03 pressures, 0x09 gas readings, 0x0B calculated values, 0x1A
 * particle values and 0xFF hardcoded user inputs. The low byte counts within each group, and
 * several names are aliases that share one value.
 */
using System;

namespace ElnoRex.Obbera330General
{
    /// <summary>
    /// A plain value type, so default(UserView) has viewIdent equal to ViewIdent.Invalid, because
    /// that member is zero, and its strings are null.
    /// </summary>
    public struct UserView
    {
        public ViewIdent viewIdent;
        public String strViewIdent;
        public Einheit unit;
        public String strUnit;
        public byte byIdent;
    }

    /// <summary>
    /// Backed by uint, so casting any uint to ViewIdent succeeds even when no member has that
    /// value; a cast alone does not show that the value is named here.
    /// </summary>
    public enum ViewIdent : uint
    {
        /// <summary>
        /// Zero, so an unset ViewIdent field holds this, including one in a default UserView or
        /// IdentInfo.
        /// </summary>
        Invalid = 0x00000,
        /// <summary>
        /// Alias of Invalid: both names have value 0, and converting 0 to text may yield either
        /// name.
        /// </summary>
        VI_NODEF = Invalid,

        //
        // HARDCODED VALUES:
        //
        UserHCT = 0x0000FF01,
        /// <summary>
        /// UserSmokeNr1 to UserSmokeNrAV take four consecutive values, 0xFF02 to 0xFF05, directly
        /// after UserHCT at 0xFF01.
        /// </summary>
        UserSmokeNr1 = 0x0000FF02,
        UserSmokeNr2 = 0x0000FF03,
        UserSmokeNr3 = 0x0000FF04,
        UserSmokeNrAV = 0x0000FF05,
        UserOilDerivat = 0x0000FF06,
        UserGasFlow = 0x0000FF07,
        UserO2Ref = 0x0000FF08,
        UserOperatingHours = 0x0000FF09,
        UserPabsInput = 0x0000FF0A,
        UserStrain = 0x0000FF0B,
        OilFlowrate = 0x0000FF0C,
        OilPressure = 0x0000FF0D,
        GasPower = 0x0000FF0E,
        OilPower = 0x0000FF0F,
        BarPressure = 0x0000FF10,
        HeightAboveSeaLevel = 0x0000FF11,

        /// <summary>
        /// The user block jumps from 0xFF11 to 0xFF2E here, so values 0xFF12 to 0xFF2D have no name
        /// in this enum.
        /// </summary>
        FnstQaPoints = 0x0000FF2E,
        FnstSurfacePoints = 0x0000FF2F,
        FnstVentilationPoints = 0x0000FF30,
        FnstHeatcheckResult = 0x0000FF31,
        FnstSurfHeight = 0x0000FF32,
        FnstSurfWidth = 0x0000FF33,
        FnstSurfDepth = 0x0000FF34,
        FnstSurfAmbientTemp = 0x0000FF35,
        /// <summary>
        /// The eight areas take 0xFF36 to 0xFF3D and their temperatures take 0xFF3F to 0xFF46, so
        /// each area's temperature is its value plus 9; for example, FnstSurfArea3 is 0xFF38 and
        /// FnstSurfArea3Temp is 0xFF41.
        /// </summary>
        FnstSurfArea1 = 0x0000FF36,
        FnstSurfArea2 = 0x0000FF37,
        FnstSurfArea3 = 0x0000FF38,
        FnstSurfArea4 = 0x0000FF39,
        FnstSurfArea5 = 0x0000FF3A,
        FnstSurfArea6 = 0x0000FF3B,
        FnstSurfArea7 = 0x0000FF3C,
        FnstSurfArea8 = 0x0000FF3D,
        FnstSurfResult = 0x0000FF3E,
        FnstSurfArea1Temp = 0x0000FF3F,
        FnstSurfArea2Temp = 0x0000FF40,
        FnstSurfArea3Temp = 0x0000FF41,
        FnstSurfArea4Temp = 0x0000FF42,
        FnstSurfArea5Temp = 0x0000FF43,
        FnstSurfArea6Temp = 0x0000FF44,
        FnstSurfArea7Temp = 0x0000FF45,
        FnstSurfArea8Temp = 0x0000FF46,
        FnstSurfPower = 0x0000FF47,
        FnstVentRefAT = 0x0000FF48,
        FnstAirDensity = 0x0000FF49,
        FnstPipeDiameter = 0x0000FF4A,
        FnstVentOutdoorTemp = 0x0000FF4B,
        FnstVentQls = 0x0000FF4C,


        // ---------------------------------------------------
        //
        // MESSGROESSEN
        //
        // ---------------------------------------------------

        AT = 0x00000101,
        // Verbrennungsluft Temp 	VT	
        VT = 0x00000102,
        GT = 0x00000103,
        //Zusatztemperatur	    ZT	
        ZT = 0x00000104,
        //
        // PDiff Temperatur
        //
        PDiffTemp = 0x00000105,
        // PAbs Temperatur
        PAbsTemp = 0x00000106,
        // Akku Temperatur
        AkkuTemp = 0x00000107,
        // HCT Temperatur
        HCT = 0x00000108,
        // TP Temperatur
        TP = 0x00000109,
        // O2 Sensor Temperatur
        O2Temp = 0x0000010A,
        // T1 Temperatur
        T1 = 0x0000010B,
        // T2 Temperatur
        T2 = 0x0000010C,
        /// <summary>
        /// These continue the temperature group at 0x010D and 0x010E, and 0x010F to 0x0112 stay
        /// unnamed before VT_Mean at 0x0113.
        /// </summary>
        DTTemp = 0x0000010D,
        ZFTemp = 0x0000010E,
        //
        // HERE STARTS THE MULTIMESSUNG
        //
        // Mittelwert Verbrennungsluft	VT_Mean	
        VT_Mean = 0x00000113,
        // Mittelwert Abgas	        AT_Mean	
        AT_Mean = 0x00000114,
        //
        // AP532 Value
        //
        Humidity_Fluegas = 0x00000201,

        //
        // KANAL DRUCK
        //
        // Kanal Filter DDruck	    Draught	
        Draught = 0x00000301,
        // Geraet DDruck	        PDiff	
        PDiff = 0x00000302,
        // Geraet Absolutdruck	    Pabs	
        Pabs = 0x00000303,
        // Feiner Kanaldruck	    FineDraught	

        FineDraught = 0x00000304,

        //
        // Vol-Strom
        //
        PumpFlow = 0x501,

        //
        // Spannungen
        //
        // Akku Spannung            AkkuVoltage
        AkkuVoltage = 0x00000601,
        // Pabs Spannung            PabsVoltage	
        PabsVoltage = 0x00000602,

        // --------------------------------------------
        //
        // Das sind die echten Messwerte aus den Sensoren
        //
        // --------------------------------------------
        O2 = 0x00000901,       // Sauerstoff
        /// <summary>
        /// Gas readings run without gaps from O2 at 0x0901 to COUncert at 0x0921, which makes 33
        /// values.
        /// </summary>
        CO = 0x00000902,
        COAmb = 0x00000903,       // Raumgas CO  (Raumgas)
        COUnv = 0x00000904,       // CO unverduennt
        H2 = 0x00000905,
        NO = 0x00000906,       // Stickstoffmonoxid
        NO2 = 0x00000907,       // Stickstoffdioxid
        SO2 = 0x00000908,       // Schwefeldioxid
        CO2 = 0x00000909,
        CXHY = 0x0000090A,
        H2S = 0x0000090B,
        Lambda = 0x0000090C,
        COUndil = 0x0000090D,
        NOX = 0x0000090E,
        O2Ref = 0x0000090F,       // Bezugssauerstoff in %
        CO2Max = 0x00000910,       // CO2-Max-Wert des Brennstoffes
        NOred = 0x00000911,
        COred = 0x00000912,
        NO2red = 0x00000913,
        SO2red = 0x00000914,
        NOXred = 0x00000915,
        GI = 0x00000916,
        O2N = 0x00000917,
        Ratio = 0x00000918,
        CO2amb = 0x00000919,
        O2add = 0x0000091A,
        CO2meas = 0x0000091B,
        CXHYamb = 0x0000091C,
        COmax = 0x0000091D,
        EXA = 0x0000091E,
        O2_Mean = 0x0000091F,
        O2Dry = 0x00000920,
        COUncert = 0x00000921,       // Messunsicherheit CO


        // ------------------------------------------- 
        //
        // RECHNENWERTE
        //
        // -------------------------------------------
        qA = 0x00000B01,
        /// <summary>
        /// Calculated values form group 0x0B; qA at 0x0B01 and qA25 at 0x0B02 are also reachable
        /// below as Effective and Gross.
        /// </summary>
        qA25 = 0x00000B02,
        qR = 0x00000B03,
        Eff = 0x00000B04,
        EffNet = 0x00000B05,
        EffGross = 0x00000B06,
        eta = 0x00000B07,
        qAMean = 0x00000B08,       // Mittelwert qA
        qA1 = 0x00000B09,
        qA2 = 0x00000B0A,
        qA3 = 0x00000B0B,
        // heat check (Feuerstaettenschau) names of the heating system module
        Effective = qA, Gross = qA25, Hand = 0x0000FF4D, Einzelverlust = FnstSurfResult, RESIDUAL_HEIGHT = FnstSurfHeight,
        /// <summary>
        /// Every heat check name on these lines equals an existing member except Hand, which takes
        /// 0xFF4D, the value after FnstVentQls at 0xFF4C. A switch over ViewIdent cannot have case
        /// labels for both a name and its alias, and Enum.ToString on a shared value may return
        /// either name. For example, TEMP_BOILER shares 0xFF47 with FnstSurfPower.
        /// </summary>
        RESIDUAL_LENGTH = FnstSurfDepth, RESIDUAL_WIDTH = FnstSurfWidth, ROOM_TEMP = FnstSurfAmbientTemp, TEMP_LEFT = FnstSurfArea1Temp,
        TEMP_FRONT_UP = FnstSurfArea2Temp, TEMP_FRONT_DOWN = FnstSurfArea3Temp, TEMP_RIGHT = FnstSurfArea4Temp, TEMP_BACK_UP = FnstSurfArea5Temp,
        TEMP_BACK_DOWN = FnstSurfArea6Temp, TEMP_LID = FnstSurfArea7Temp, TEMP_GROUND = FnstSurfArea8Temp, TEMP_BOILER = FnstSurfPower,
        POWERTYPE_KAP = FnstVentQls,

        // ----------------------------------------------
        //
        // BETRIEBSSTUNDEN
        //
        // ---------------------------------------------- 
        OpHours = 0x00000C01,    // = 3073 (operation hours)

        // ---------------------------------------
        //
        // PARTICLE VALUES
        //
        // ---------------------------------------
        ParticleMassRaw = 0x00001A01,	// particle-mass raw
        /// <summary>
        /// Particle values run without gaps from 0x1A01 to 0x1A07.
        /// </summary>
        ParticleMass = 0x00001A02,	// particle-mass
        ParticlCarryError = 0x00001A03,	// particle carry error
        ParticleFrequencyDrift = 0x00001A04,	// particle frequency drift
        ParticleDilutionSpeed = 0x00001A05,	// particle dilution speed
        ParticleMassUncert = 0x00001A06,	// particle-mass uncertainty
        ParticleAct = 0x00001A07	// particle-act
    }
}
