// Stand-in for an instrument's own memory, shared by the stand-ins of drivers the tree lacks (312, 330 family, 560):
// it keeps what it is sent (clock offset, print texts, logger programmes, memory image) and holds one stored protocol.
using System;
using System.Collections.Generic;

namespace ElnoRex
{
    public class InstrumentMemory
    {
        public const string StoredProtocolXml = "<?xml version=\"1.0\"?><Protocol><Instrument>{0}</Instrument><SerialNumber>{1}</SerialNumber>"
            + "<Value Name=\"O2\" Unit=\"%\">3.2</Value><Value Name=\"CO\" Unit=\"ppm\">12</Value></Protocol>";

        private TimeSpan m_clockOffset = TimeSpan.Zero;
        private readonly string[] m_astrPrintTexts = new string[4];
        private readonly Dictionary<int, LoggerProgramme> m_loggerPgms = new Dictionary<int, LoggerProgramme>();

        public InstrumentMemory(string strSerialNumber)
        {
            SerialNumber = strSerialNumber;
            for (int i = 0; i < m_astrPrintTexts.Length; i++)
                m_astrPrintTexts[i] = string.Empty;
            Image = new byte[256];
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
            LocationDescr location = new LocationDescr();
            location.strLocation = "Stand-in";
            DateTime end = Clock.Date.AddHours(9);
            protocols.Add(location, end.AddMinutes(-5), end, device.DeviceType, 1, 1, 0, string.Empty);
            return protocols;
        }

        public string ReadProtocol(Device device)
        {
            return string.Format(StoredProtocolXml, device.Name, SerialNumber);
        }
    }
}
