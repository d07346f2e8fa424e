// Stand-in for FTDI's D2XX driver (FTD2XX.dll) behind SydaTia.Communication.FTDIUSB: no FTDI USB instrument is attached here,
// so enumeration finds none (null) and opening answers FT_DEVICE_NOT_FOUND, as the real driver does without a device; with the
// setting OBBERA_STANDIN_INSTRUMENTS naming 175 (logger cable), 350 or 314 (analyser) the in-memory instrument is on the cable.
using System;

namespace SydaTia.Communication
{
    public class FTDIUSB : ITransactor, IDisposable
    {
        public const int FT_OK = 0;
        public const int FT_DEVICE_NOT_FOUND = 2;

        private InstrumentLink m_link;

        public FTDIUSB(bool bLog)
        {
        }

        public int InitialTimeout { get; set; }
        public int ReceiveTimeout { get; set; }

        public string[] GetSerialNumbers(int iLength, uint uBaudrate)
        {
            return InstrumentLink.IsAttached("350") || InstrumentLink.IsAttached("314") ? new[] { Analyser350Link.SerialNumber } : null;
        }

        public int OpenSingle(int iDevice, int iBaudrate)
        {
            m_link = InstrumentLink.IsAttached("175") ? Logger175Link.Instance : null;
            return m_link != null ? FT_OK : FT_DEVICE_NOT_FOUND;
        }

        public int OpenBySerialNumber(string strSerialNumber)
        {
            m_link = (InstrumentLink.IsAttached("350") || InstrumentLink.IsAttached("314")) && strSerialNumber == Analyser350Link.SerialNumber ? Analyser350Link.Instance : null;
            return m_link != null ? FT_OK : FT_DEVICE_NOT_FOUND;
        }

        public byte[] Transact(byte[] bytesToSend)
        {
            return m_link != null ? m_link.Transact(bytesToSend) : null;
        }

        public void Dispose()
        {
            m_link = null;
        }
    }
}
