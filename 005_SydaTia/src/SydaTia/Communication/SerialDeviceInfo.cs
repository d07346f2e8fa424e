using System;
using System.IO.Ports;

namespace SydaTia.Communication
{
    /// <summary>Names of the serial ports (COM n) present on this computer.</summary>
    public class SerialDeviceInfo
    {
        /// <summary>
        /// Taken once at construction, so ports added later are not seen by this instance.
        /// </summary>
        private readonly string[] m_portNames = SerialPort.GetPortNames();

        /// <summary>Name of port COM n, empty when the port is not present.</summary>
        public string GetFriendlyName(int iPort)
        {
            string name = "COM" + iPort;
            return Array.IndexOf(m_portNames, name) >= 0 ? name : string.Empty;
        }

        /// <summary>Number of the first COM port present, -1 when there is none.</summary>
        public int GetFirstNormalCOMPort()
        {
            // Tries COM1 to COM256 in order; the lowest port present wins.
            for (int i = 1; i <= 256; i++)
            {
                if (GetFriendlyName(i).Length > 0)
                    return i;
            }
            return -1;
        }
    }
}
