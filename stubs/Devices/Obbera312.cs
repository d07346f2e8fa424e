// Stand-in for the obbera 312 driver (ElnoRex.Obbera312), which the tree lacks: an instrument on a serial port that keeps
// its clock, print texts and logger programme in an InstrumentMemory, which also gives its online values.
using System;

namespace ElnoRex.Obbera312
{
    public class Obbera312 : Device
    {
        private readonly InstrumentMemory m_memory = InstrumentMemory.Of<InstrumentMemory>("31200001");
        private bool m_bConnected;

        public Obbera312(int iPort)
        {
            Port = iPort;
            DeviceType = DeviceType.Obbera310T4;
        }

        public int Port { get; set; }
        public float FreeMemory { get { return 100.0f; } }
        public override bool Connected { get { return m_bConnected; } }
        public override string Name { get { return "obbera 312"; } }
        public override string SerialNumber { get { return m_memory.SerialNumber; } }
        public override string FirmwareVersion { get { return "1.10"; } }
        public override DateTime DateTime { get { return m_memory.Clock; } set { m_memory.Clock = value; } }
        public override void Connect() { m_bConnected = true; OnLogMessage(SydaTia.Log.LogType.Info, 100, "Connect obbera 312 COM" + Port); }
        public override void Disconnect() { m_bConnected = false; }
        public override void IsAlive() { if (!m_bConnected) ThrowError(DeviceError.NotConnected); }
        public void ClearMemory() { }
        public override int GetPrintTextNumber() { return m_memory.PrintTextNumber; }
        public override string GetPrintText(int iLine) { return m_memory.GetPrintText(iLine); }
        public override void SetPrintText(int iLine, string strText) { m_memory.SetPrintText(iLine, strText); }
        public override int GetNumberOfLoggerPgms() { return 1; }
        public override LoggerProgramme GetLoggerPgm(int iPgm) { return m_memory.GetLoggerPgm(iPgm); }
        public override void SetLoggerPgm(int iPgm, LoggerProgramme loggerPgm) { m_memory.SetLoggerPgm(iPgm, loggerPgm); }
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
    }
}
