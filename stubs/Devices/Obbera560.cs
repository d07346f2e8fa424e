// Stand-in for the obbera 560 driver (ElnoRex.Obbera560, protocol v2.1), which the tree lacks: keeps clock, print texts and
// the memory image it is sent; a refrigerant gauge: online and in its stored protocols it gives vaporization, liquefaction and
// evacuation pressure (bar), dew and bubble point from those pressures (R134a), vaporizer and liquefier temperature, superheating
// and subcooling from them (K) and probe t1 (°C), named by the driver's channel idents (ViewIdent560) through GetChannelIdent;
// its refrigerant is R134a, its pressures absolute.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ElnoRex.Obbera560
{
    public class Obbera560 : Device
    {
        private readonly Memory560 m_memory = InstrumentMemory.Of<Memory560>("56000001");
        private bool m_bConnected;

        public Obbera560(int iComPort, uint iBaudrate)
        {
            Port = iComPort;
            Baudrate = iBaudrate;
        }

        /// <summary>What the instrument keeps beside its InstrumentMemory: its online readings so far.</summary>
        private class Memory560 : InstrumentMemory
        {
            public Memory560(string strSerialNumber) : base(strSerialNumber) { }
            public int OnlineReads;
        }

        /// <summary>Unit, ident and decimals of each channel.</summary>
        private static readonly string[][] s_astrChannels =
        {
            new[] { "bar", "VaporizationPressure", "2" }, new[] { "bar", "LiquefactionPressure", "2" }, new[] { "bar", "EvacuationPressure", "4" },
            new[] { "°C", "Dewpoint", "1" }, new[] { "°C", "BubblePoint", "1" }, new[] { "°C", "VaporizationTemperature", "1" },
            new[] { "°C", "LiquefactionTemperature", "1" }, new[] { "K", "SuperHeating", "1" }, new[] { "K", "SuperCooling", "1" }, new[] { "°C", "t1", "1" },
        };

        /// <summary>Saturation temperature (°C) of R134a at the absolute pressure (bar).</summary>
        private static double Saturation(double dPressure) { return 2714.4 / (10.987 - Math.Log(dPressure)) - 273.15; }

        /// <summary>The values of the channels at a reading (in five steps), online in the current format, stored invariant.</summary>
        private static string[] Reading(int iReading, IFormatProvider format)
        {
            int i = iReading % 5;
            double dVaporization = 3.0 + 0.1 * i, dLiquefaction = 12.0 + 0.2 * i, dVaporizer = 8.0 + 0.3 * i, dLiquefier = 41.0 - 0.2 * i;
            double dDewpoint = Saturation(dVaporization), dBubblePoint = Saturation(dLiquefaction);
            double[] adValues = { dVaporization, dLiquefaction, 0.005 / (i + 1), dDewpoint, dBubblePoint, dVaporizer, dLiquefier,
                dVaporizer - dDewpoint, dBubblePoint - dLiquefier, 21.0 + 0.1 * i };
            string[] astrValues = new string[adValues.Length];
            for (int iChannel = 0; iChannel < adValues.Length; iChannel++)
                astrValues[iChannel] = adValues[iChannel].ToString("F" + s_astrChannels[iChannel][2], format);
            return astrValues;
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
        public override string ReadProtocol(Protocol protocol)
        {
            XmlProtocol xml = new XmlProtocol(Name, protocol.StartTime, protocol.EndTime, new Dictionary<string, string> { { "SerialNumber", SerialNumber } });
            foreach (string[] astrChannel in s_astrChannels)
                xml.AddChannel(GetChannelIdent(astrChannel[1]), astrChannel[0], -int.Parse(astrChannel[2]));
            xml.AddValues(protocol.EndTime, Reading(Convert.ToInt32(protocol.ID), NumberFormatInfo.InvariantInfo), null);
            return xml.FinalizeString();
        }
        public override void DeleteProtocol(Protocol protocol) { m_memory.DeleteProtocol(protocol); }
        public override LocationDescr[] GetAllLocations() { return m_memory.GetAllLocations(); }
        public override void LoadLocations(LocationDescr[] locations) { m_memory.LoadLocations(locations); }
        public override void ChangeLocation(LocationDescr location) { m_memory.ChangeLocation(location); }
        public override void RemoveLocations(string[] strLocations) { m_memory.RemoveLocations(strLocations); }
        public override void StartOnline() { }
        public override bool IsOnlineReady() { return true; }
        public override string[] ReadOnlineConfiguration() { return Array.ConvertAll(s_astrChannels, c => c[0] + " " + GetChannelIdent(c[1])); }
        public override string[] ReadOnlineValues() { return Reading(m_memory.OnlineReads++, NumberFormatInfo.CurrentInfo); }
        public override int MaxAllowedLocations { get { return 100; } }
        public override string ActualRefrigerant { get { return "R134a"; } }
        public override int PressureMode { get { return ElnoRex.PressureMode.PAbs; } }
    }
}
