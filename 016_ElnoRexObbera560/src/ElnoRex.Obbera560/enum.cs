using System;
using System.Collections.Generic;

namespace ElnoRex.Obbera560
{		
	// Obbera 560 Protocol v2.1

	/// <summary>
	/// Procedure ID value
	/// </summary>
	enum ProcID560 : ushort
	{
		/// <summary>
		/// Members are grouped by name prefix, not sorted by value. The numbers themselves identify
		/// each procedure, so changing one changes which procedure is requested. Every value is
		/// distinct and fits the ushort base type.
		/// </summary>
		GET_SYSTEM_SYSCLOCK = 0x4001,
		GET_MEASVALUE_BATTINFO = 0x4002,
		GET_MEASVALUE_VIEWCHANCOUNT = 0x4008,
		GET_DEVICE_TYPE = 0x400F,
		GET_FIRMWARE_VERSION = 0x400A,
		GET_MEM_MEMINFO = 0x4014,
		GET_MEM_MEMINFOEXTENDED = 0x4015,
		GET_MEM_MEASPROGSTATE = 0x4016,
		GET_MEM_MEASPROGSTGS = 0x4017,
		GET_MEM_NEWENUM = 0x4018,
		GET_MEM_ENUMNEXT = 0x4019,
		GET_MEM_ITEMATTRIBUTE = 0x401A,
		GET_MEM_ACTIVEMEASUREPLACE = 0x401B,
		GET_MEM_MEASLOGCHANNEL = 0x401C,
		GET_MEM_ITEMCOUNT = 0x401D,
		GET_STGS_MAXNUMBERREFRIGERANTS = 0x4020,
		GET_STGS_REFRIGERANTS = 0x4021,
		GET_MEM_FOLDER = 0x4022,
		GET_MEM_MEASPLACE = 0x4023,
		GET_MEM_MEASLOGHEAD = 0x4024,
		GET_MEM_ACTUALREFRIGERANT = 0x402B,
		GET_FIRMWARE_DATE = 0x402C,
		GET_PABS_PREL = 0x402E,
		GET_REFRIGERANT_STATE = 0x402F,
		/// <summary>
		/// This GET member uses a 0xA0xx value rather than 0x40xx, like the three GET members
		/// further down.
		/// </summary>
		GET_MEM_MEASLOGDATA = 0xA025,

		SET_SYSTEM_SYSCLOCK = 0x8001,
		SET_PRN_ADDITIONAL_LINE = 0x8023,
		SET_STGS_SINGLEREFRIGERANTS = 0x8024, // Settings
		SETL_STGS_REFRIGERANTS = 0x880F, // Limits
		/// <summary>
		/// These three GET members sit in the SET block and share the 0xA0xx range with
		/// GET_MEM_MEASLOGDATA.
		/// </summary>
		GET_MEM_STORDEVIMG = 0xA026,
		GET_MEM_ITEMATTRDATA = 0xA027,
		GET_PRN_ADDITIONAL_LINE = 0xA02A,

		MTD_EEP_READ_ADR = 0xC005,
		MTD_GETDEVICE_TEMPERATURE = 0xC00A,
		MTD_GETMEASVALUE_VIEWCHANNELS = 0xC012,
		MTD_SO_DETECTSENSORS = 0xC018,
		MTD_MEM_REMOVEALLPROTOCOLS = 0xC019,
		MTD_MEM_ENUMRELEASE = 0xC01B,
		MTD_MEM_ENUMRESET = 0xC01C,
		/// <summary>
		/// MTD_MEM_ACTIVATEMEASUREPLACE (0xC01A), MTD_MEM_ACTIVEMEASUREPLACE (0xC01F) and
		/// GET_MEM_ACTIVEMEASUREPLACE (0x401B) differ by only a few letters, so check the value
		/// when choosing one.
		/// </summary>
		MTD_MEM_ACTIVATEMEASUREPLACE = 0xC01A,
		MTD_MEM_ITEMREMOVE = 0xC01D,
		MTD_MEM_GETHITEM = 0xC01E,
		MTD_MEM_ACTIVEMEASUREPLACE = 0xC01F,
		MTD_MEM_CREATE_FOLDER = 0xC020,
		MTD_MEM_CREATE_MEASPLACE = 0xC021,
		MTD_SO_SLAVEMODE = 0xC022,
		MTD_TXT_GET_UNICSTR_BY_IDS = 0xC024,
		MTD_MEM_WRITE_STOREDEVIMG = 0xC80F,

		MTDL_MEM_SET_ITEMATTRDATA = 0xC810
	}

	/// <summary>
	/// Enum Operation codes 0x0040- 0x00FF.
	/// </summary>
	enum OPCode560 : byte
	{
		/// <summary>
		/// New codes must stay within the byte base type and the 0x40 to 0xFF range stated above.
		/// </summary>
		GET_SERIALNUMBER = 0x40,
		GET_IDENT 	= 0x42
	}

	/// <summary>
	/// List of extras which can be overwritten in the MessageHeader
	/// </summary>
	enum ExtraID560 : uint
	{
		/// <summary>
		/// Folderaddress is used in GET_MEM_FOLDER procedure.
		/// </summary>
		ObjectAddress = 0x00000006,
		/// <summary>
		/// In the STAT_flags area the type can be used to specify the type of
		/// device zone to be monitored.
		/// Folder = 0,
		/// Folder with measurement point = 1,
		/// Protocol = 2
		/// </summary>
		FolderType = 0x0082,
		/// <summary>
		/// Refrigerant type which is used for OPCode 0x24.
		/// </summary>
		Refrigerant = 0x0083,
		/// <summary>
		/// Installation height Altitude used in OPCode 0x23.
		/// </summary>
		Altitude = 0x0084,
		LogCommonXData = 0x0086
	}

	/// <summary>
	/// This enum is public, unlike the others in this file, so renaming or renumbering a member
	/// affects callers outside this assembly.
	/// </summary>
	public enum ViewIdent560: uint
	{
		/// <summary>
		///  temperature t2
		/// </summary>
        Temperature = 0x100,
		/// <summary>
		/// measured temperature difference
		/// </summary>
		GT = 0x103,
		/// <summary>
		///  dewpoint from relative humidity
		/// </summary>
        Dewpoint = 0x109,
        /// <summary>
        /// bubble point
        /// </summary>
		BubblePoint = 0x10E,
        /// <summary>
        /// superheat
        /// </summary>
		SuperHeating = 0x10F,
		/// <summary>
		/// Superkuehlung supercooling
		/// </summary>
		SuperCooling = 0x110,
		/// <summary>
		/// Verdampfungstemperatur  evaporation temperature
		/// </summary>
		VaporizationTemperature = 0x111,
		/// <summary>
		/// liquefaction temperature Verfluessigungstemperatur
		/// tcond, condensation temperature
		/// </summary>
		LiquefactionTemperature = 0x112,
		/// <summary>
		/// converted dewpoint pressure dewpoint calculated with refrigerant table
		/// </summary>
		PressureDewpoint = 0x115,
        MixedDewpoint = 0x116,
		/// <summary>
		/// a. Unterdruck
		/// </summary>
        Draught = 0x301,
		/// <summary>
		/// Differenzdruck
		/// </summary>
        PDiff = 0x302,
        /// <summary>
        /// absolute Pressure Absolutdruck
        /// </summary>
		Pabs = 0x303,
        FineDraught = 0x304,
        VaporizationPressure = 0x311,
        LiquefactionPressure = 0x312,
        EvacuationPressure = 0x314,
        PartialPressure = 0x315,
		/// <summary>
		/// Current Strom 4..20 mA 
		/// </summary>
		Current = 0x700,
		/// <summary>
		/// external mass stromextern ext. Gewichtsmassen  
		/// </summary>
		ExternalMass = 0x1700
	}
}
