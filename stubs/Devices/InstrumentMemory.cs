// Stand-in for an instrument's own memory, shared by the stand-ins of drivers the tree lacks (312, 330 family, 560):
// it keeps what it is sent (clock offset, print texts, logger programmes, memory image, locations) and holds two stored
// protocols until they are deleted; online it gives O2, CO and flue gas temperature, a little different on each read.
using System;
using System.Collections.Generic;

namespace ElnoRex
{
    public class InstrumentMemory
    {
        public const string StoredProtocolXml = "<?xml version=\"1.0\"?><Protocol><Instrument>{0}</Instrument><SerialNumber>{1}</SerialNumber><Start>{2:s}</Start>"
            + "<Value Name=\"O2\" Unit=\"%\">3.2</Value><Value Name=\"CO\" Unit=\"ppm\">12</Value></Protocol>";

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
            return string.Format(StoredProtocolXml, device.Name, SerialNumber, protocol.StartTime);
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
