// Stand-in for the obbera 330/335/340 and 320 drivers that the factories create and the tree lacks: keeps clock and print
// texts in an InstrumentMemory, holds its two stored protocols and keeps the fuel list it is sent (gas and oil at first).
using System;

namespace ElnoRex.Obbera330General
{
    public class Obbera330StandIn : Obbera330General
    {
        private readonly InstrumentMemory m_memory;
        private readonly string m_strConnection;
        private bool m_bConnected;

        public Obbera330StandIn(DeviceType deviceType, string strConnection, bool bLogCommunication)
        {
            DeviceType = deviceType;
            m_strConnection = strConnection;
            m_memory = new InstrumentMemory(((int)deviceType).ToString() + "00001");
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
        public override int MaxAllowedLocations { get { return 100; } }
        public override FuelData[] FuelList { get; set; } = { new FuelData { Name = "Natural gas" }, new FuelData { Name = "Light oil" } };
    }
}
