// Stand-in for FTDI's D2XX driver (FTD2XX.dll) behind SydaTia.Communication.FTDIUSB: no FTDI USB instrument is attached here,
// so enumeration finds none and opening answers FT_DEVICE_NOT_FOUND, as the real driver does without a device.
using System;

namespace SydaTia.Communication
{
    public class FTDIUSB : ITransactor, IDisposable
    {
        public const int FT_OK = 0;
        public const int FT_DEVICE_NOT_FOUND = 2;

        public FTDIUSB(bool bLog)
        {
        }

        public int InitialTimeout { get; set; }
        public int ReceiveTimeout { get; set; }

        public string[] GetSerialNumbers(int iLength, uint uBaudrate)
        {
            return new string[0];
        }

        public int OpenSingle(int iDevice, int iBaudrate)
        {
            return FT_DEVICE_NOT_FOUND;
        }

        public int OpenBySerialNumber(string strSerialNumber)
        {
            return FT_DEVICE_NOT_FOUND;
        }

        public byte[] Transact(byte[] bytesToSend)
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
