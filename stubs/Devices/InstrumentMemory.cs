// Stand-in for an instrument's own memory, shared by the stand-ins of drivers the tree lacks (312, 330 family, 560): one
// instrument per serial number for the life of the process (each connection reaches the same one); it keeps what it is sent (clock offset, print texts, logger programmes, memory image, locations) and holds two stored
// protocols (MeasProtocol: O2 and CO, one reading) until they are deleted; online it gives O2, CO and flue gas temperature, a little different on each read
// (the 560, a refrigerant gauge, reads its stored protocols and online values itself).
using System;
using System.Collections.Generic;

namespace ElnoRex
{
    public class InstrumentMemory
    {
        private static readonly Dictionary<string, InstrumentMemory> s_instruments = new Dictionary<string, InstrumentMemory>();
        private TimeSpan m_clockOffset = TimeSpan.Zero;
        private readonly string[] m_astrPrintTexts = new string[4];
        private readonly Dictionary<int, LoggerProgramme> m_loggerPgms = new Dictionary<int, LoggerProgramme>();
        private readonly List<int> m_protocolIds = new List<int> { 1, 2 };
        private readonly List<LocationDescr> m_locations = new List<LocationDescr>();
        private int m_iOnlineReads;

        public InstrumentMemory(string strSerialNumber)
        {
            SerialNumber = strSerialNumber;
            for (int i = 0; i < m_astrPrintTexts.Length; i++)
                m_astrPrintTexts[i] = string.Empty;
            Image = new byte[256];
            foreach (string strLocation in new[] { "Boiler", "Stand-in" })
                m_locations.Add(new LocationDescr { strFolder = "Customer", strLocation = strLocation });
        }

        /// <summary>The instrument with this serial number, created (as T) at its first connection.</summary>
        public static T Of<T>(string strSerialNumber) where T : InstrumentMemory
        {
            lock (s_instruments)
            {
                InstrumentMemory memory;
                if (!s_instruments.TryGetValue(strSerialNumber, out memory))
                    s_instruments[strSerialNumber] = memory = (T)Activator.CreateInstance(typeof(T), strSerialNumber);
                return (T)memory;
            }
        }

        /// <summary>Every in-memory instrument (also the 350/314 and the 175 on the USB cable) exchanged for one as delivered (a test's fresh start).</summary>
        public static void ReplaceAll()
        {
            lock (s_instruments)
                s_instruments.Clear();
            SydaTia.Communication.Analyser350Link.Replace();
            SydaTia.Communication.Logger175Link.Replace();
        }

        public string SerialNumber { get; private set; }
        public byte[] Image { get; set; }
        public DateTime Clock { get { return DateTime.Now + m_clockOffset; } set { m_clockOffset = value - DateTime.Now; } }
        public int PrintTextNumber { get { return m_astrPrintTexts.Length; } }
        public string GetPrintText(int iLine) { return m_astrPrintTexts[iLine]; }
        public void SetPrintText(int iLine, string strText) { m_astrPrintTexts[iLine] = strText; }

        public LoggerProgramme GetLoggerPgm(int iPgm)
        {
            LoggerProgramme pgm;
            return m_loggerPgms.TryGetValue(iPgm, out pgm) ? pgm : new LoggerProgramme();
        }

        public void SetLoggerPgm(int iPgm, LoggerProgramme loggerPgm) { m_loggerPgms[iPgm] = loggerPgm; }

        public Protocols Protocols(Device device)
        {
            Protocols protocols = new Protocols(device);
            foreach (int iId in m_protocolIds)
            {
                DateTime end = new DateTime(2026, 1, 15, 9, 0, 0).AddDays(iId);
                protocols.Add(m_locations.Count > 0 ? m_locations[0] : new LocationDescr(), end.AddMinutes(-5), end, device.DeviceType, 1, iId, 0, string.Empty);
            }
            return protocols;
        }

        public string ReadProtocol(Device device, Protocol protocol)
        {
            XmlProtocol xml = new XmlProtocol(device.Name, protocol.StartTime, protocol.EndTime, new Dictionary<string, string> { { "SerialNumber", SerialNumber } });
            xml.AddChannel("O2", "%", -1);
            xml.AddChannel("CO", "ppm", 0);
            xml.AddValues(protocol.EndTime, new[] { 3.2f, 12f });
            return xml.FinalizeString();
        }

        public string[] OnlineConfiguration { get { return new[] { "% O2", "ppm CO", "°C FT" }; } }

        public string[] ReadOnlineValues()
        {
            int i = m_iOnlineReads++ % 5;
            return new[] { (3.2 + 0.1 * i).ToString("F1"), (12 + i).ToString(), (180.5 + 0.5 * i).ToString("F1") };
        }

        public void DeleteProtocol(Protocol protocol) { m_protocolIds.Remove((int)protocol.ID); }
        public LocationDescr[] GetAllLocations() { return m_locations.ToArray(); }
        /// <summary>Adds the locations; one with the same folder and name is replaced.</summary>
        public void LoadLocations(LocationDescr[] locations) { foreach (LocationDescr location in locations) ChangeLocation(location); }
        public void ChangeLocation(LocationDescr location) { m_locations.RemoveAll(l => l.strFolder == location.strFolder && l.strLocation == location.strLocation); m_locations.Add(location); }

        /// <summary>Removes by "FOLDER\LOCATION" or the bare name, both upper-cased as LoadDevice passes them.</summary>
        public void RemoveLocations(string[] strLocations)
        {
            m_locations.RemoveAll(l => Array.IndexOf(strLocations, (l.strFolder + "\\" + l.strLocation).ToUpperInvariant()) >= 0
                || Array.IndexOf(strLocations, l.strLocation.ToUpperInvariant()) >= 0);
        }
    }
}
