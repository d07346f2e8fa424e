// Stand-in for the obbera 330/335/340 and 320 drivers that the factories create and the tree lacks: one instrument per type
// for the life of the process (each connection reaches the same one); keeps clock and print texts in an InstrumentMemory, holds its two stored protocols and keeps the fuel list it is sent (gas, oil and one user fuel
// at first); keeps the display views, the clock lock, particle switch, NO2 addition, O2 reference and sensor cut-offs it is sent, and gives
// fixed identity data (firmware, accu, service date), two sensors (O2, CO) with their calibration history, and online values.
using System;
using System.Linq;

namespace ElnoRex.Obbera330General
{
    public class Obbera330StandIn : Obbera330General
    {
        private readonly Memory330 m_memory;
        private readonly string m_strConnection;
        private bool m_bConnected;

        public Obbera330StandIn(DeviceType deviceType, string strConnection, bool bLogCommunication)
        {
            DeviceType = deviceType;
            m_strConnection = strConnection;
            m_memory = InstrumentMemory.Of<Memory330>(((int)deviceType).ToString() + "00001");
        }

        /// <summary>What the instrument keeps beside its InstrumentMemory.</summary>
        private class Memory330 : InstrumentMemory
        {
            public Memory330(string strSerialNumber) : base(strSerialNumber) { }
            public FuelData[] FuelList = { Fuel("Natural gas", false, 11.7f), Fuel("Light oil", false, 15.4f), Fuel("User fuel 1", true, 12.0f) };
            public UserView[] UserView = s_idents.Select(i => new UserView { viewIdent = i.viewIdent, strViewIdent = i.strViewIdent, unit = i.units[0] })
                .Concat(new[] { new UserView { viewIdent = ViewIdent.VI_NODEF } }).ToArray();
            public bool DateTimeLock, ParticleMeasurement;
            public float NO2Add = 5, O2Reference = 3;
            public readonly SensorData[] Sensors =
            {
                new SensorData { cellType = CellTypes.O2, iOutIdent = 0, fMin = 0, fActual = 21, fMax = 25 },
                new SensorData { cellType = CellTypes.COH2, iOutIdent = 1, fMin = 0, fActual = 4000, fMax = 8000 },
            };
        }

        public override bool Connected { get { return m_bConnected; } }
        public override string Name { get { return "obbera " + (int)DeviceType; } }
        public override string SerialNumber { get { return m_memory.SerialNumber; } }
        public override CountryVersion CountryVersion { get { return CountryVersion.D; } }
        public override DateTime DateTime { get { return m_memory.Clock; } set { m_memory.Clock = value; } }
        public override void Connect() { m_bConnected = true; OnLogMessage(SydaTia.Log.LogType.Info, 100, "Connect " + Name + " " + m_strConnection); }
        public override void Disconnect() { m_bConnected = false; }
        public override int GetPrintTextNumber() { return m_memory.PrintTextNumber; }
        public override string GetPrintText(int iLine) { return m_memory.GetPrintText(iLine); }
        public override void SetPrintText(int iLine, string strText) { m_memory.SetPrintText(iLine, strText); }
        public override Protocols Protocols { get { return m_memory.Protocols(this); } }
        public override string ReadProtocol(Protocol protocol) { return m_memory.ReadProtocol(this, protocol); }
        public override void DeleteProtocol(Protocol protocol) { m_memory.DeleteProtocol(protocol); }
        public override LocationDescr[] GetAllLocations() { return m_memory.GetAllLocations(); }
        public override void LoadLocations(LocationDescr[] locations) { m_memory.LoadLocations(locations); }
        public override void ChangeLocation(LocationDescr location) { m_memory.ChangeLocation(location); }
        public override void RemoveLocations(string[] strLocations) { m_memory.RemoveLocations(strLocations); }
        public override void StartOnline() { }
        public override bool IsOnlineReady() { return true; }
        public override string[] ReadOnlineConfiguration() { return m_memory.OnlineConfiguration; }
        public override string[] ReadOnlineValues() { return m_memory.ReadOnlineValues(); }
        public override int MaxAllowedLocations { get { return 100; } }
        public override FuelData[] FuelList { get { return m_memory.FuelList; } set { m_memory.FuelList = value; } }

        private static FuelData Fuel(string strName, bool bUserFuel, float fCO2max)
        {
            return new FuelData { Name = strName, UserFuel = bUserFuel, FuelType = bUserFuel ? 0 : 1, fCO2max = fCO2max, strCO2max = "CO2max", fO2Bezug = 3,
                strO2Bezug = "O2 reference", strVAG = "VAG", strHu = "Hu", strVLmin = "VLmin", strH2O = "H2O", strQA1 = "A2", strQA2 = "B",
                strQA3 = "", strQA4 = "", strQA5 = "", strQA6 = "", strQA7 = "", strQA8 = "", strQA9 = "", strQA10 = "", fQA1 = 0.68f, fQA2 = 0.007f };
        }

        // identity and state
        public override string OrderNumber { get { return "0632 " + (int)DeviceType; } }
        public override string FirmwareVersion { get { return "1.10"; } }
        public override DateTime FirmwareDate { get { return new DateTime(2025, 3, 1); } }
        public override int GetAccuCapacity() { return 80; }
        public override int GetAccuCycles() { return 12; }
        public override DateTime LastServiceDate { get { return new DateTime(2026, 1, 10); } }
        public override string qAVersion { get { return "2.0"; } }
        public override DateTime qADate { get { return new DateTime(2025, 3, 1); } }
        public override float OperatingHours { get { return 125.5f; } }
        public override bool DateTimeLock { get { return m_memory.DateTimeLock; } set { m_memory.DateTimeLock = value; } }
        public bool ParticleMeasurement { get { return m_memory.ParticleMeasurement; } }
        public override void SetUseParticleMeasurement(bool bIsParticleUsed) { m_memory.ParticleMeasurement = bIsParticleUsed; }
        public override void DeleteMemory() { foreach (Protocol protocol in Protocols) m_memory.DeleteProtocol(protocol); }

        // display views: O2, CO, flue gas temperature and one empty line
        private static readonly IdentInfo[] s_idents =
        {
            new IdentInfo { viewIdent = ViewIdent.O2, strViewIdent = "O2", units = new[] { Einheit.VolProz } },
            new IdentInfo { viewIdent = ViewIdent.CO, strViewIdent = "CO", units = new[] { Einheit.ppm, Einheit.mgperm3 } },
            new IdentInfo { viewIdent = ViewIdent.AT, strViewIdent = "FT", units = new[] { Einheit.GradC, Einheit.GradF } },
        };
        public override UserView[] UserView { get { return m_memory.UserView; } set { m_memory.UserView = value; } }
        public override IdentInfo[] GetIdentInfo() { return s_idents.Select(i => new IdentInfo { viewIdent = i.viewIdent, strViewIdent = i.strViewIdent }).ToArray(); }
        public override Einheit[] GetViewUnits(ViewIdent viewIdent) { return s_idents.First(i => i.viewIdent == viewIdent).units; }
        public override uint[] GetRelatedIdents(uint iIdent) { return new uint[0]; }
        public override string GetUnitName330(int uUnit) { return GetUnitName((Einheit)uUnit); }

        // sensors: O2 and CO with their cut-off (kept) and calibration history
        public override float NO2Add { get { return m_memory.NO2Add; } set { m_memory.NO2Add = value; } }
        public override float O2Reference { get { return m_memory.O2Reference; } set { m_memory.O2Reference = value; } }
        public override SensorData[] GetSensorData() { return (SensorData[])m_memory.Sensors.Clone(); }
        public override void SetSensorCutOff(int iCell, CellTypes cellType, int iOutIdent, float fNewValue) { m_memory.Sensors[iCell].fActual = fNewValue; }
        public override SensorCalData[] GetCalibrationData()
        {
            return m_memory.Sensors.Select((s, i) => new SensorCalData { CellType = s.cellType, SerialNumber = (uint)(1001 + i), OriginalCalibrationDate = new DateTime(2025, 3, 1),
                fPPMHoursMax = i == 1 ? 200000 : 0, fPPMHoursActual = i == 1 ? 3500 : 0, CountRecal = 2, Calibrations = new[]
                {
                    new CalData { Date = new DateTime(2025, 9, 1), Soll = 500, Ist = 490, NachKalfaktor = 98, Count = 1 },
                    new CalData { Date = new DateTime(2026, 3, 1), Soll = 500, Ist = 480, NachKalfaktor = 96, Count = 2 },
                } }).ToArray();
        }
    }
}
