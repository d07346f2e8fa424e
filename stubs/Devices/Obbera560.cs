// Stand-in for the obbera 560 driver (ElnoRex.Obbera560, protocol v2.1), which the tree lacks: keeps clock, print texts and
// the memory image it is sent; gives online values from its InstrumentMemory.
using System;

namespace ElnoRex.Obbera560
{
    public class Obbera560 : Device
    {
        private readonly InstrumentMemory m_memory = InstrumentMemory.Of<InstrumentMemory>("56000001");
        private bool m_bConnected;

        public Obbera560(int iComPort, uint iBaudrate)
        {
            Port = iComPort;
            Baudrate = iBaudrate;
        }

        public int Port { get; private set; }
        public uint Baudrate { get; private set; }
        public override bool Connected { get { return m_bConnected; } }
        public override string Name { get { return "obbera 560"; } }
        public override string SerialNumber { get { return m_memory.SerialNumber; } }
        public override string FirmwareVersion { get { return "2.11"; } }
        public DateTime FirmwareDate { get { return new DateTime(2011, 7, 28); } }
        public byte[] DeviceMemory { get { return m_memory.Image; } set { m_memory.Image = value; } }
        public override DateTime DateTime { get { return m_memory.Clock; } set { m_memory.Clock = value; } }
        public override void Connect() { m_bConnected = true; }
        public override void Disconnect() { m_bConnected = false; }
        public override void IsAlive() { if (!m_bConnected) ThrowError(DeviceError.NotConnected); }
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
    }
}
