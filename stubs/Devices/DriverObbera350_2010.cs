// Stand-in for the vendor's OBBERA350SPI driver DLL (the managed entry points of the 350 2010 / 324 / 320 instruments):
// no instrument is attached here, so it keeps what it is sent (clock, print texts, country, language, password, fuel, bus velocity,
// Bluetooth, fresh-air valve, negative sensor values, sensor cut-off, display views, folders, measuring places, measuring programmes)
// and gives back two stored protocols (10:00 and 10:05), the box's channels (O2, CO, flue gas temperature; options: Bluetooth) and a set of
// online values (one per display view). Each instrument (by serial number) stays for the life of the process, as a real one keeps its
// memory between connections. Results: 0 = OK.
// OBBERA_STANDIN_350_COMPLIANCE=1: the two protocols are of sub type 21 (measure type 3021, which compliance's Download lists).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ElnoRex.Obbera350_2010
{
    internal static class DriverObbera350_2010
    {
        public const int RES_OK = 0;
        public const int RES_NOT_CONNECTED = -1;
        public const int RES_NO_MORE = -2;

        public enum E_DIRTY : uint
        {
            DIRTY_CO_IRD_COANDCO2 = 0x01,
        }

        /// <summary>The instrument behind one device id: what it was sent and what it holds.</summary>
        internal class Instrument
        {
            public string SerialNumber = "3501000123";
            public string DeviceName = "obbera 350";
            public TimeSpan ClockOffset = TimeSpan.Zero;
            public Dictionary<int, string> PrintTexts = new Dictionary<int, string>();
            public ushort Country = 1;
            public ushort Language = 1;
            public string Password = "0000";
            public string SmokePumpNumber = string.Empty;
            public TMEASVALUE NO2Addition = Value(5.0f, 4, 0);
            public TMEASVALUE O2Ref = Value(3.0f, 4, 1);
            public ushort ActiveFuel = 1;
            public byte SelectedBox = 2; // the analyser box on CAN id 2 (1 is the control unit, which holds no locations)
            public byte ActiveMeasProg = 0xFF;
            public byte FastBusVelocity; // 0: slow (19200 baud), 1: fast (115200)
            public byte BluetoothActive, ValveFreshAir, SensorNegativeValues; // 1: on / to gas / negative values measured
            public Dictionary<uint, float> CutOffs = new Dictionary<uint, float>(); // sensor cut-off level by cell type
            public List<TVIEWVALUE> Views = new List<TVIEWVALUE>(); // the display's lines: ident and unit
            public MEAS_STATUS Status;
            public E_APPLICATION Application = E_APPLICATION.APPLICATION_BURNER;
            public FILEPOSINFO ActivePlace;
            public List<FOLDERINFO> Folders = new List<FOLDERINFO>();
            public int FolderCursor, PlaceCursor; // FIRST/NEXT reading goes on where the last call stopped
            public List<MEASPLACEINFO> Places = new List<MEASPLACEINFO>();
            public List<TMEMPROT> Protocols = new List<TMEMPROT>();
            public Dictionary<byte, TMEASPROGSETTINGS> Programmes = new Dictionary<byte, TMEASPROGSETTINGS>();
        }

        /// <summary>Stored protocol: O2 (%), CO (ppm), flue gas temperature (°C), two readings.</summary>
        public static readonly uint[] ProtocolIdents = { 2305, 2306, 257 };
        public static readonly ushort[] ProtocolUnits = { 130, 131, 1 };
        public static readonly float[] ProtocolValues = { 3.2f, 12f, 180.5f, 3.4f, 14f, 181.0f };
        public static readonly string[] FuelNames = { "Natural gas", "Light oil", "Wood" };

        private static readonly Dictionary<uint, Instrument> s_instruments = new Dictionary<uint, Instrument>();
        /// <summary>The instruments attached, by the family and serial number connected to (a 324 is not a 350-2010; a test unplugs them for fresh ones).</summary>
        internal static readonly Dictionary<string, Instrument> Attached = new Dictionary<string, Instrument>();
        private static uint s_nextDeviceId = 1;

        internal static TMEASVALUE Value(float fValue, ushort wUnit, sbyte byExp)
        {
            TMEASVALUE v = new TMEASVALUE();
            v.Value.fValue = fValue;
            v.wUnit = wUnit;
            v.byExp = byExp;
            return v;
        }

        private static Instrument Get(uint dwDeviceID)
        {
            Instrument instrument;
            s_instruments.TryGetValue(dwDeviceID, out instrument);
            return instrument;
        }

        private static int Do(uint dwDeviceID, Action<Instrument> action)
        {
            Instrument instrument = Get(dwDeviceID);
            if (instrument == null)
                return RES_NOT_CONNECTED;
            action(instrument);
            return RES_OK;
        }

        private static int GetByte(uint dwDeviceID, Func<Instrument, byte> get, ref byte value)
        {
            byte b = 0;
            int iRet = Do(dwDeviceID, i => b = get(i));
            value = b;
            return iRet;
        }

        private static int Ok(uint dwDeviceID) { return Do(dwDeviceID, i => { }); }

        // connection (called by Connection)
        public static int OBBERA350SPI_Connect(DeviceFamily family, int iSerialNumber, ref uint dwDeviceID)
        {
            Instrument instrument;
            if (!Attached.TryGetValue(family + "/" + iSerialNumber, out instrument))
                Attached[family + "/" + iSerialNumber] = instrument = New(family, iSerialNumber);
            dwDeviceID = s_nextDeviceId++;
            s_instruments[dwDeviceID] = instrument;
            return RES_OK;
        }

        private static Instrument New(DeviceFamily family, int iSerialNumber)
        {
            Instrument instrument = new Instrument();
            if (iSerialNumber != 0)
                instrument.SerialNumber = iSerialNumber.ToString("D10");
            if (family == DeviceFamily.obbera324)
            {
                instrument.DeviceName = "obbera 324";
                instrument.SelectedBox = 1; // the 324 is its own box, on CAN id 1
            }
            instrument.Folders.Add(new FOLDERINFO { dwFolderNr = 0, ecFolderName = "Customer", ecContactName = "", ecStreet = "", ecZIPCode = "", ecCity = "" });
            MEASPLACEINFO place = new MEASPLACEINFO();
            place.stMeasPlaceHeader.ecName = "Boiler";
            place.stMeasPlaceHeader.eApplication = E_APPLICATION.APPLICATION_BURNER;
            place.stMeasParams.fuelID = 1;
            instrument.Places.Add(place);
            for (int iMinute = 0; iMinute <= 5; iMinute += 5)
            {
                TMEMPROT prot = new TMEMPROT();
                prot.StartTime = Helper2010.FileTimeFromDateTime(new DateTime(2026, 1, 15, 10, iMinute, 0));
                prot.EndTime = Helper2010.FileTimeFromDateTime(new DateTime(2026, 1, 15, 10, iMinute + 1, 0));
                prot.bySubProtType = (byte)(Environment.GetEnvironmentVariable("OBBERA_STANDIN_350_COMPLIANCE") == "1" ? 21 : (int)E_MEAS_TYPE.MEAS_FLUEGAS);
                prot.byNumChannels = (byte)ProtocolIdents.Length;
                prot.dwNumVal = (uint)(ProtocolValues.Length / ProtocolIdents.Length);
                prot.fuelID = 1;
                instrument.Protocols.Add(prot);
            }
            instrument.Views = Channels();
            instrument.Status.byMeasState = (byte)MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_IDLE;
            instrument.ActivePlace.dwProtNr = uint.MaxValue; // the place "Boiler" is active, no protocol is being written
            return instrument;
        }

        /// <summary>The box's channels (FILTER_MEAS): one per protocol ident, in its unit; the display shows them at first.</summary>
        private static List<TVIEWVALUE> Channels()
        {
            List<TVIEWVALUE> channels = new List<TVIEWVALUE>();
            for (int k = 0; k < ProtocolIdents.Length; k++)
            {
                TVIEWVALUE view = new TVIEWVALUE();
                view.tChannelInfo.dwIdent = ProtocolIdents[k];
                view.tMeasValue.wUnit = ProtocolUnits[k];
                channels.Add(view);
            }
            return channels;
        }

        public static int OBBERA350SPI_Disconnect(uint dwDeviceID)
        {
            return s_instruments.Remove(dwDeviceID) ? RES_OK : RES_NOT_CONNECTED;
        }

        public static int OBBERA350SPI_GetSerialNumber(uint dwDeviceID, StringBuilder sbSerial)
        {
            return Do(dwDeviceID, i => sbSerial.Append(i.SerialNumber));
        }

        public static int OBBERA350SPI_GetDeviceName(uint dwDeviceID, StringBuilder sbName)
        {
            return Do(dwDeviceID, i => sbName.Append(i.DeviceName));
        }

        public static int OBBERA350SPI_SetDeviceName(uint dwDeviceID, string strName)
        {
            return Do(dwDeviceID, i => i.DeviceName = strName);
        }

        // configuration (called by Configuration)
        public static int OBBERA350SPI_GetDateTime(uint dwDeviceID, ref FILETIME tTime)
        {
            FILETIME t = new FILETIME();
            int iRet = Do(dwDeviceID, i => t = Helper2010.FileTimeFromDateTime(DateTime.Now + i.ClockOffset));
            tTime = t;
            return iRet;
        }

        public static int OBBERA350SPI_SetDateTime(uint dwDeviceID, FILETIME tTime)
        {
            return Do(dwDeviceID, i => i.ClockOffset = Helper2010.DateTimeFromFileTime(tTime) - DateTime.Now);
        }

        public static int OBBERA350SPI_GetPassword(uint dwDeviceID, StringBuilder sbPassword)
        {
            return Do(dwDeviceID, i => sbPassword.Append(i.Password));
        }

        public static int OBBERA350SPI_SetPassword(uint dwDeviceID, string strPassword)
        {
            return Do(dwDeviceID, i => i.Password = strPassword);
        }

        public static int OBBERA350SPI_GetCountry(uint dwDeviceID, ref ushort wCountry)
        {
            ushort w = 0;
            int iRet = Do(dwDeviceID, i => w = i.Country);
            wCountry = w;
            return iRet;
        }

        public static int OBBERA350SPI_SetCountry(uint dwDeviceID, ushort wCountry)
        {
            return Do(dwDeviceID, i => i.Country = wCountry);
        }

        public static int OBBERA350SPI_GetLanguage(uint dwDeviceID, ref ushort wLanguage)
        {
            ushort w = 0;
            int iRet = Do(dwDeviceID, i => w = i.Language);
            wLanguage = w;
            return iRet;
        }

        public static int OBBERA350SPI_SetLanguage(uint dwDeviceID, ushort wLanguage)
        {
            return Do(dwDeviceID, i => i.Language = wLanguage);
        }

        public static int OBBERA350SPI_GetFirmwareVersion(uint dwDeviceID, ref ushort wVersion)
        {
            wVersion = 110;
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_GetFirmwareDate(uint dwDeviceID, ref TDATE tDate)
        {
            tDate.wYear = 2025;
            tDate.byMonth = 6;
            tDate.byDay = 1;
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_SetTimeout(uint dwDeviceID, uint dwTimeout) { return RES_OK; }

        public static int OBBERA350SPI_GetApplication(uint dwDeviceID, ref E_APPLICATION eApp)
        {
            E_APPLICATION app = E_APPLICATION.APPLICATION_NONE;
            int iRet = Do(dwDeviceID, i => app = i.Application);
            eApp = app;
            return iRet;
        }

        public static int OBBERA350SPI_GetSelectedBox(uint dwDeviceID, ref byte byCanId) { return GetByte(dwDeviceID, i => i.SelectedBox, ref byCanId); }

        public static int OBBERA350SPI_SetSelectedBox(uint dwDeviceID, byte byCanId)
        {
            return Do(dwDeviceID, i => i.SelectedBox = byCanId);
        }

        public static int OBBERA350SPI_SetDeviceMode(uint dwDeviceID, E_DEVICE_MODE mode) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetShutdown(uint dwDeviceID, byte byRestart) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetDeviceOptions(uint dwDeviceID, ref uint dwOptions) { dwOptions = (uint)Option.BLUETOOTH; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetFastBusVelocity(uint dwDeviceID, ref byte byFast) { return GetByte(dwDeviceID, i => i.FastBusVelocity, ref byFast); }

        public static int OBBERA350SPI_SetFastBusVelocity(uint dwDeviceID, byte byFast)
        {
            return Do(dwDeviceID, i => i.FastBusVelocity = byFast);
        }

        public static int OBBERA350SPI_GetBluetoothActive(uint dwDeviceID, ref byte byActive) { return GetByte(dwDeviceID, i => i.BluetoothActive, ref byActive); }

        public static int OBBERA350SPI_SetBluetoothActive(uint dwDeviceID, byte byActive) { return Do(dwDeviceID, i => i.BluetoothActive = byActive); }

        public static int OBBERA350SPI_GetValveFreshAir(uint dwDeviceID, ref byte byState) { return GetByte(dwDeviceID, i => i.ValveFreshAir, ref byState); }

        public static int OBBERA350SPI_SetValveFreshAir(uint dwDeviceID, byte byState) { return Do(dwDeviceID, i => i.ValveFreshAir = byState); }

        public static int OBBERA350SPI_GetCtrlApp(uint dwDeviceID, ref byte byApp) { byApp = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetSmokePumpNumber(uint dwDeviceID, ref uint dwWriteProtect, StringBuilder sbNumber, uint dwSize)
        {
            return Do(dwDeviceID, i => sbNumber.Append(i.SmokePumpNumber));
        }

        public static int OBBERA350SPI_SetSmokePumpNumber(uint dwDeviceID, uint dwSize, string strNumber)
        {
            return Do(dwDeviceID, i => i.SmokePumpNumber = strNumber);
        }

        public static int OBBERA350SPI_GetLoadPrintText(uint dwDeviceID, E_PRINTTEXT eLine, ref uint dwSize, StringBuilder sbText, uint dwBufferSize)
        {
            string strText = string.Empty;
            int iRet = Do(dwDeviceID, i => i.PrintTexts.TryGetValue((int)eLine, out strText));
            sbText.Append(strText ?? string.Empty);
            dwSize = (uint)sbText.Length + 1;
            return iRet;
        }

        public static int OBBERA350SPI_SetLoadPrintText(uint dwDeviceID, E_PRINTTEXT eLine, uint dwSize, string strText)
        {
            return Do(dwDeviceID, i => i.PrintTexts[(int)eLine] = strText);
        }

        // measuring status and online values
        public static int OBBERA350SPI_GetMeasStatus(uint dwDeviceID, ref MEAS_STATUS status)
        {
            MEAS_STATUS s = new MEAS_STATUS();
            int iRet = Do(dwDeviceID, i => s = i.Status);
            status = s;
            return iRet;
        }

        public static int OBBERA350SPI_SetMeasStatus(uint dwDeviceID, MEAS_STATUS status)
        {
            return Do(dwDeviceID, i => i.Status.byMeasState = status.byMeasState == (byte)E_MEAS_ACTION.MEAS_START ? (byte)MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_RUNNING : (byte)MEAS_VIEW_STATES.E_MEAS_VIEW_STATE_IDLE);
        }

        public static int OBBERA350SPI_SetActMeasState(uint dwDeviceID, E_MEAS_STATES state) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetCurrentMeasurement(uint dwDeviceID, out byte byMeas) { byMeas = (byte)E_MEAS_TYPE.MEAS_FLUEGAS; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetCurrentMeasurement(uint dwDeviceID, byte byMeas) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetNumberOfCurrentViewValues(uint dwDeviceID, E_FILTER eFilter, ref ushort wNumber)
        {
            ushort w = 0;
            int iRet = Do(dwDeviceID, i => w = (ushort)(eFilter == E_FILTER.FILTER_MEAS ? Channels() : i.Views).Count);
            wNumber = w;
            return iRet;
        }

        /// <summary>One value per display view (FILTER_MEAS: per channel of the box): its ident and unit, the value of that ident (0 for a blank line or an ident without a value).</summary>
        public static int OBBERA350SPI_GetCurrentViewValues(uint dwDeviceID, E_FILTER eFilter, ref TVIEWVALUELIST viewInfo, IntPtr pValues, ushort wNumber)
        {
            Instrument instrument = Get(dwDeviceID);
            if (instrument == null)
                return RES_NOT_CONNECTED;
            int iSize = Marshal.SizeOf(typeof(TVIEWVALUE));
            List<TVIEWVALUE> views = eFilter == E_FILTER.FILTER_MEAS ? Channels() : instrument.Views;
            int iCount = Math.Min(wNumber, views.Count);
            for (int k = 0; k < iCount; k++)
            {
                TVIEWVALUE v = views[k];
                int iValue = Array.IndexOf(ProtocolIdents, v.tChannelInfo.dwIdent);
                v.tMeasValue = Value(iValue < 0 ? 0f : ProtocolValues[iValue], v.tMeasValue.wUnit, -1);
                Marshal.StructureToPtr(v, new IntPtr(pValues.ToInt64() + k * iSize), false);
            }
            viewInfo.wNumValues = (ushort)iCount;
            return RES_OK;
        }

        /// <summary>The display's lines, as the Display page sends them (ident and unit per line).</summary>
        public static int OBBERA350SPI_SetUserViews(uint dwDeviceID, IntPtr pViews, ushort wNumber)
        {
            int iSize = Marshal.SizeOf(typeof(TVIEWVALUE));
            return Do(dwDeviceID, i =>
            {
                i.Views.Clear();
                for (int k = 0; k < wNumber; k++)
                    i.Views.Add((TVIEWVALUE)Marshal.PtrToStructure(new IntPtr(pViews.ToInt64() + k * iSize), typeof(TVIEWVALUE)));
            });
        }

        public static int OBBERA350SPI_GetMeasCacheCounter(uint dwDeviceID, ref byte byCount) { byCount = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetMeasCacheNumberOfValues(uint dwDeviceID, byte byCacheIdx, ref byte byCount) { byCount = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetMeasCacheValues(uint dwDeviceID, byte byCacheIdx, ref TMEASCACHE_VALUES tValues, IntPtr pValues, uint dwCount) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetLogEntries(uint dwDeviceID, byte byFilter, ref byte byCount, IntPtr pEntries, uint dwSize) { byCount = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetLogEntry(uint dwDeviceID, ushort wEntry, byte byLength, byte byId) { return Ok(dwDeviceID); }

        // fuels
        public static int OBBERA350SPI_GetActiveFuelID(uint dwDeviceID, ref ushort wFuel)
        {
            ushort w = 0;
            int iRet = Do(dwDeviceID, i => w = i.ActiveFuel);
            wFuel = w;
            return iRet;
        }

        public static int OBBERA350SPI_SetActiveFuelID(uint dwDeviceID, ushort wFuel)
        {
            return Do(dwDeviceID, i => i.ActiveFuel = wFuel);
        }

        public static int OBBERA350SPI_GetNumAppFuels(uint dwDeviceID, E_APPLICATION eApp, ref byte byCount)
        {
            byCount = (byte)FuelNames.Length;
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_GetFuelList(uint dwDeviceID, E_APPLICATION eApp, ref uint dwCount, IntPtr pFuels, ushort wMax)
        {
            dwCount = (uint)Math.Min(wMax, FuelNames.Length);
            for (int k = 0; k < dwCount; k++)
                Marshal.WriteInt16(pFuels, k * 2, (short)(k + 1));
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_GetFuelText(uint dwDeviceID, ushort wFuel, ref uint dwLength, StringBuilder sbText, uint dwSize)
        {
            string strName = wFuel >= 1 && wFuel <= FuelNames.Length ? FuelNames[wFuel - 1] : "Fuel " + wFuel;
            sbText.Append(strName);
            dwLength = (uint)strName.Length + 1;
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_SetFuelText(uint dwDeviceID, ushort wFuel, uint dwLength, IntPtr pText, uint dwSize) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetAppFuelData(uint dwDeviceID, ushort wFuel, ref TFUELFIX tFuel) { tFuel.wFuelID = wFuel; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetDefaultFuelCoeffs(uint dwDeviceID, ushort wFuel, ref TFUELFIX tFuel) { tFuel.wFuelID = wFuel; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetAppFuelData(uint dwDeviceID, TFUELFIX tFuel) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetFuelCoeffO2Ref350(uint dwDeviceID, ref TMEASVALUE tValue)
        {
            TMEASVALUE v = new TMEASVALUE();
            int iRet = Do(dwDeviceID, i => v = i.O2Ref);
            tValue = v;
            return iRet;
        }

        public static int OBBERA350SPI_SetFuelCoeffO2Ref350(uint dwDeviceID, TMEASVALUE tValue) { return Do(dwDeviceID, i => i.O2Ref = tValue); }

        // sensors
        public static int OBBERA350SPI_GetO2Ref(uint dwDeviceID, out TMEASVALUE tValue)
        {
            TMEASVALUE v = new TMEASVALUE();
            int iRet = Do(dwDeviceID, i => v = i.O2Ref);
            tValue = v;
            return iRet;
        }

        public static int OBBERA350SPI_SetO2Ref(uint dwDeviceID, TMEASVALUE tValue) { return Do(dwDeviceID, i => i.O2Ref = tValue); }

        public static int OBBERA350SPI_GetNO2Addition(uint dwDeviceID, out TMEASVALUE tValue)
        {
            TMEASVALUE v = new TMEASVALUE();
            int iRet = Do(dwDeviceID, i => v = i.NO2Addition);
            tValue = v;
            return iRet;
        }

        public static int OBBERA350SPI_SetNO2Addition(uint dwDeviceID, TMEASVALUE tValue) { return Do(dwDeviceID, i => i.NO2Addition = tValue); }

        public static int OBBERA350SPI_GetDirtyBits(uint dwDeviceID, out uint dwDirtyBits) { dwDirtyBits = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetNumConnectedCells(uint dwDeviceID, out byte byCount) { byCount = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetSensorDatabyIndex(uint dwDeviceID, byte byIndex, out TCELLDATA tCell) { tCell = new TCELLDATA(); return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetSensorCutoffLevel(uint dwDeviceID, uint dwCellType, out TCUTOFFLEVELDATA tData)
        {
            TCUTOFFLEVELDATA d = new TCUTOFFLEVELDATA();
            int iRet = Do(dwDeviceID, i => i.CutOffs.TryGetValue(dwCellType, out d.fAct));
            tData = d;
            return iRet;
        }

        public static int OBBERA350SPI_SetSensorCutoffLevel(uint dwDeviceID, uint dwCellType, float fValue) { return Do(dwDeviceID, i => i.CutOffs[dwCellType] = fValue); }

        public static int OBBERA350SPI_GetSensorFilterInfo(uint dwDeviceID, uint dwCellType, out float fLifeTime, out float fRemaining, out byte byResetAllowed)
        {
            fLifeTime = 0;
            fRemaining = 0;
            byResetAllowed = 0;
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_GetSensorNegativeValues(uint dwDeviceID, out byte byStatus) { byStatus = 0; return GetByte(dwDeviceID, i => i.SensorNegativeValues, ref byStatus); }

        public static int OBBERA350SPI_SetSensorNegativeValues(uint dwDeviceID, byte byStatus) { return Do(dwDeviceID, i => i.SensorNegativeValues = byStatus); }

        public static int OBBERA350SPI_GetSensorRecalDatalist(uint dwDeviceID, uint dwCellType, out ushort wCount, IntPtr pData, uint dwMax) { wCount = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetSensorRecalValue(uint dwDeviceID, byte byDilution, uint dwCellType, out TOUTCHANNEL tOut) { tOut = new TOUTCHANNEL(); return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetSensorRecalData(uint dwDeviceID, TSENSORRECALDATA tData) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetSensorPPMHour(uint dwDeviceID, uint dwCellType) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetSensorMemoryContent(uint dwDeviceID, byte byMode, byte byModul, uint dwAddress, uint dwSize, IntPtr pData, uint dwBufferSize) { return Ok(dwDeviceID); }

        // measuring programmes
        public static int OBBERA350SPI_GetMeasprogIDList(uint dwDeviceID, ref byte byCount, IntPtr pIds, uint dwSize)
        {
            byCount = 1;
            Marshal.WriteByte(pIds, 0, 1);
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_GetMeasProgSettings(uint dwDeviceID, byte byId, ref TMEASPROGSETTINGS tSettings)
        {
            Instrument instrument = Get(dwDeviceID);
            if (instrument != null && instrument.Programmes.ContainsKey(byId))
            {
                tSettings = instrument.Programmes[byId];
                return RES_OK;
            }
            tSettings.byProgID = byId;
            tSettings.byProgSubType = (byte)E_MEAS_TYPE.MEAS_FLUEGAS;
            tSettings.szProgName = "Programme " + byId;
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_SetMeasProgSettings(uint dwDeviceID, TMEASPROGSETTINGS tSettings) { return Do(dwDeviceID, i => i.Programmes[tSettings.byProgID] = tSettings); }

        public static int OBBERA350SPI_GetActiveMeasProg(uint dwDeviceID, ref byte byId) { return GetByte(dwDeviceID, i => i.ActiveMeasProg, ref byId); }

        public static int OBBERA350SPI_SetActiveMeasProg(uint dwDeviceID, byte byId) { return Do(dwDeviceID, i => i.ActiveMeasProg = byId); }

        public static int OBBERA350SPI_SetMeasProgUserGoOn(uint dwDeviceID) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetStartMeasProg(uint dwDeviceID) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetStopMeasProg(uint dwDeviceID) { return Ok(dwDeviceID); }

        // storage: folders, measuring places, protocols
        public static int OBBERA350SPI_GetActiveElements(uint dwDeviceID, ref FILEPOSINFO tPos)
        {
            FILEPOSINFO p = new FILEPOSINFO();
            int iRet = Do(dwDeviceID, i => p = i.ActivePlace);
            tPos = p;
            return iRet;
        }

        public static int OBBERA350SPI_SetActiveMeasplace(uint dwDeviceID, uint dwFolderNr, uint dwMeasPlaceNr)
        {
            return Do(dwDeviceID, i => { i.ActivePlace.dwFolderNr = dwFolderNr; i.ActivePlace.dwMeasPlaceNr = dwMeasPlaceNr; });
        }

        public static int OBBERA350SPI_GetLoadFolder(uint dwDeviceID, E_LOADFILE eLoad, ref FOLDERINFO tFolder)
        {
            Instrument instrument = Get(dwDeviceID);
            if (instrument == null)
                return RES_NOT_CONNECTED;
            int iNext = instrument.FolderCursor = eLoad == E_LOADFILE.FIRST ? 0 : instrument.FolderCursor + 1;
            if (iNext >= instrument.Folders.Count)
            {
                tFolder.dwFolderNr = uint.MaxValue;
                return RES_OK;
            }
            tFolder = instrument.Folders[iNext];
            return RES_OK;
        }

        public static int OBBERA350SPI_GetFolder(uint dwDeviceID, uint dwFolderNr, ref FOLDERINFO tFolder)
        {
            FOLDERINFO f = tFolder;
            int iRet = Do(dwDeviceID, i => f = i.Folders.Find(x => x.dwFolderNr == dwFolderNr));
            tFolder = f;
            return iRet;
        }

        public static int OBBERA350SPI_GetCreateFolder(uint dwDeviceID, FOLDERINFO tFolder, ref uint dwFolderNr)
        {
            uint nr = 0;
            int iRet = Do(dwDeviceID, i => { nr = (uint)i.Folders.Count; tFolder.dwFolderNr = nr; i.Folders.Add(tFolder); });
            dwFolderNr = nr;
            return iRet;
        }

        public static int OBBERA350SPI_SetFolder(uint dwDeviceID, FOLDERINFO tFolder)
        {
            return Do(dwDeviceID, i => { int k = i.Folders.FindIndex(x => x.dwFolderNr == tFolder.dwFolderNr); if (k >= 0) i.Folders[k] = tFolder; });
        }

        public static int OBBERA350SPI_SetRemoveFolder(uint dwDeviceID, E_REMOVEOPERATION eOperation, uint dwFolderNr)
        {
            return Do(dwDeviceID, i => { i.Folders.Clear(); i.Places.Clear(); i.Protocols.Clear(); });
        }

        public static int OBBERA350SPI_GetLoadMeasplace(uint dwDeviceID, E_LOADFILE eLoad, uint dwFolderNr, ref MEASPLACEINFO tPlace)
        {
            Instrument instrument = Get(dwDeviceID);
            if (instrument == null)
                return RES_NOT_CONNECTED;
            List<MEASPLACEINFO> places = instrument.Places.FindAll(p => p.stMeasPlaceHeader.dwFolderNr == dwFolderNr);
            int iNext = instrument.PlaceCursor = eLoad == E_LOADFILE.FIRST ? 0 : instrument.PlaceCursor + 1;
            if (iNext >= places.Count)
            {
                tPlace.stMeasPlaceHeader.dwMeasPlaceNr = uint.MaxValue;
                return RES_OK;
            }
            tPlace = places[iNext];
            return RES_OK;
        }

        public static int OBBERA350SPI_GetMeasPlace(uint dwDeviceID, uint dwFolderNr, uint dwMeasPlaceNr, ref MEASPLACEINFO tPlace)
        {
            MEASPLACEINFO m = tPlace;
            int iRet = Do(dwDeviceID, i => m = i.Places.Find(p => p.stMeasPlaceHeader.dwFolderNr == dwFolderNr && p.stMeasPlaceHeader.dwMeasPlaceNr == dwMeasPlaceNr));
            tPlace = m;
            return iRet;
        }

        public static int OBBERA350SPI_GetDefaultMeasPlace(uint dwDeviceID, ref MEASPLACEINFO tPlace)
        {
            tPlace = new MEASPLACEINFO();
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_GetCreateMeasPlace(uint dwDeviceID, MEASPLACEINFO tPlace, ref uint dwMeasPlaceNr)
        {
            uint nr = 0;
            int iRet = Do(dwDeviceID, i => { nr = (uint)i.Places.Count; tPlace.stMeasPlaceHeader.dwMeasPlaceNr = nr; i.Places.Add(tPlace); });
            dwMeasPlaceNr = nr;
            return iRet;
        }

        public static int OBBERA350SPI_SetMeasPlace(uint dwDeviceID, MEASPLACEINFO tPlace)
        {
            return Do(dwDeviceID, i =>
            {
                int k = i.Places.FindIndex(p => p.stMeasPlaceHeader.dwFolderNr == tPlace.stMeasPlaceHeader.dwFolderNr && p.stMeasPlaceHeader.dwMeasPlaceNr == tPlace.stMeasPlaceHeader.dwMeasPlaceNr);
                if (k >= 0) i.Places[k] = tPlace;
            });
        }

        public static int OBBERA350SPI_SetRemoveMeasplace(uint dwDeviceID, E_REMOVEOPERATION eOperation, uint dwFolderNr, uint dwMeasPlaceNr)
        {
            return Do(dwDeviceID, i => i.Places.RemoveAll(p => p.stMeasPlaceHeader.dwFolderNr == dwFolderNr && p.stMeasPlaceHeader.dwMeasPlaceNr == dwMeasPlaceNr));
        }

        public static int OBBERA350SPI_GetMeasplaceBurnerExtras(uint dwDeviceID, MEASPLACEPOS tPos, ref DP_MEASPLACE_EXTRAS_BURNER tExtras) { tExtras.stMeasPlacePos = tPos; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetMeasplaceBurnerExtras(uint dwDeviceID, DP_MEASPLACE_EXTRAS_BURNER tExtras) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetMeasplaceEngineExtras(uint dwDeviceID, MEASPLACEPOS tPos, ref DP_MEASPLACE_EXTRAS_ENGINE tExtras) { tExtras.stMeasPlacePos = tPos; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetMeasplaceEngineExtras(uint dwDeviceID, DP_MEASPLACE_EXTRAS_ENGINE tExtras) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetMeasplaceEquipmentExtras(uint dwDeviceID, MEASPLACEPOS tPos, ref DP_MEASPLACE_EXTRAS_EQUIPMENT tExtras) { tExtras.stMeasPlacePos = tPos; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetMeasplaceEquipmentExtras(uint dwDeviceID, DP_MEASPLACE_EXTRAS_EQUIPMENT tExtras) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetPhysvalBaseunitsInfo(uint dwDeviceID, uint dwIdent, ref ushort wUnit) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetLoadProtHeader(uint dwDeviceID, FILEPOSINFOADD tPos, ref TMEMPROT tProt)
        {
            Instrument instrument = Get(dwDeviceID);
            if (instrument == null)
                return RES_NOT_CONNECTED;
            int iNext = tPos.byType == (byte)E_LOADFILE.FIRST ? 0 : (int)tPos.stFilePosInfo.dwProtNr + 1;
            bool bAtPlace = tPos.stFilePosInfo.dwFolderNr == 0 && tPos.stFilePosInfo.dwMeasPlaceNr == 0;
            if (!bAtPlace || iNext >= instrument.Protocols.Count)
            {
                tProt.stFilePosInfo.dwProtNr = uint.MaxValue;
                return RES_OK;
            }
            tProt = instrument.Protocols[iNext];
            tProt.stFilePosInfo = tPos.stFilePosInfo;
            tProt.stFilePosInfo.dwProtNr = (uint)iNext;
            return RES_OK;
        }

        public static int OBBERA350SPI_GetProtocolHeader(uint dwDeviceID, FILEPOSINFO tPos, ref TMEMPROT tProt)
        {
            Instrument instrument = Get(dwDeviceID);
            if (instrument == null)
                return RES_NOT_CONNECTED;
            if (tPos.dwProtNr >= instrument.Protocols.Count)
                return RES_NO_MORE;
            tProt = instrument.Protocols[(int)tPos.dwProtNr];
            tProt.stFilePosInfo = tPos;
            return RES_OK;
        }

        public static int OBBERA350SPI_GetProtocolMeasVals(uint dwDeviceID, FILEPOSINFO tPos, IntPtr pValues, uint dwBytes)
        {
            if (Get(dwDeviceID) == null)
                return RES_NOT_CONNECTED;
            Marshal.Copy(ProtocolValues, 0, pValues, (int)Math.Min(dwBytes / 4, ProtocolValues.Length));
            return RES_OK;
        }

        public static int OBBERA350SPI_GetProtocolMeasValsSpecial(uint dwDeviceID, TMEASVALSREAD tRead, IntPtr pValues, uint dwCount)
        {
            if (Get(dwDeviceID) == null)
                return RES_NOT_CONNECTED;
            int iStart = (int)tRead.dwOffset * ProtocolIdents.Length;
            Marshal.Copy(ProtocolValues, iStart, pValues, (int)Math.Min(dwCount, ProtocolValues.Length - iStart));
            return RES_OK;
        }

        public static int OBBERA350SPI_GetProtocolChannelInfo(uint dwDeviceID, FILEPOSINFO tPos, byte byChannel, ref TMEMCHAN tChan)
        {
            if (Get(dwDeviceID) == null)
                return RES_NOT_CONNECTED;
            if (byChannel >= ProtocolIdents.Length)
                return RES_NO_MORE;
            tChan.dwIdent = ProtocolIdents[byChannel];
            tChan.wUnit = ProtocolUnits[byChannel];
            tChan.byExp = -1;
            tChan.byFlags = (byte)E_CHAN_FLAGS.DILUTION_OFF;
            return RES_OK;
        }

        /// <summary>The stored protocols carry no extra data blocks.</summary>
        public static int OBBERA350SPI_GetProtocolExtrasList(uint dwDeviceID, FILEPOSINFO tPos, IntPtr pExtras, ref uint dwCount)
        {
            dwCount = 0;
            return Ok(dwDeviceID);
        }

        public static int OBBERA350SPI_GetProtocolExtraData(uint dwDeviceID, FILEPOSINFO tPos, TMEASEXTRAS tExtra, IntPtr pData, uint dwSize)
        {
            return Get(dwDeviceID) == null ? RES_NOT_CONNECTED : RES_NO_MORE;
        }

        public static int OBBERA350SPI_SetRemoveProtocol(uint dwDeviceID, FILEPOSINFO tPos)
        {
            return Do(dwDeviceID, i => { if (tPos.dwProtNr < i.Protocols.Count) i.Protocols.RemoveAt((int)tPos.dwProtNr); });
        }

        public static int OBBERA350SPI_SetBeforeAfterCatExtras(uint dwDeviceID, TMEASEXTRAS tExtras, TPROTOEXTRA_BEFOREAFTERCAT tData) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetNumStoredBoxes(uint dwDeviceID, ref byte byCount) { byCount = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetStoredBoxesList(uint dwDeviceID, IntPtr pBuffer, uint dwSize) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_GetSelectedStoredBox(uint dwDeviceID, ref uint dwSerialNumber) { dwSerialNumber = 0; return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetSelectedStoredBox(uint dwDeviceID, uint dwSerialNumber) { return Ok(dwDeviceID); }

        public static int OBBERA350SPI_SetUSB_MSD(uint dwDeviceID, byte byOn, byte byReserved) { return Ok(dwDeviceID); }
    }
}
