// Stand-in for an obbera 175-H2 logger (temperature and humidity) on the USB cable (see InstrumentLink): logger headers, one stored protocol of two
// channels and three readings, the clock it is sent, headers it is sent.
using System;
using System.Collections.Generic;
using System.Text;

namespace SydaTia.Communication
{
    internal class Logger175Link : InstrumentLink
    {
        private const int StartAddress = 0x1000;
        private static readonly DateTime s_reference = new DateTime(1980, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static Logger175Link Instance { get; private set; } = new Logger175Link();
        public static void Replace() { Instance = new Logger175Link(); }
        private readonly byte[] m_header1 = new byte[28], m_header2 = new byte[24], m_protocolHeader = new byte[40];
        private readonly List<byte[]> m_channels = new List<byte[]>();
        private readonly short[] m_values = { 215, 450, 218, 452, 221, 449 };
        private byte[] m_pendingSet;

        private Logger175Link()
        {
            m_header1[1] = 1;
            m_header1[2] = 5;
            BitConverter.GetBytes(12345).CopyTo(m_header1, 4);
            BitConverter.GetBytes(0x8000).CopyTo(m_header1, 20);
            BitConverter.GetBytes(StartAddress).CopyTo(m_header1, 24);
            m_header2[22] = 80;
            BitConverter.GetBytes((int)(new DateTime(2026, 1, 15, 8, 0, 0, DateTimeKind.Utc) - s_reference).TotalSeconds).CopyTo(m_protocolHeader, 0);
            BitConverter.GetBytes(60).CopyTo(m_protocolHeader, 4);
            m_protocolHeader[14] = 2;
            BitConverter.GetBytes(StartAddress + 2 * m_values.Length).CopyTo(m_protocolHeader, 18);
            foreach (string strName in new[] { "Temperature", "Humidity" })
            {
                byte[] channel = new byte[22];
                Encoding.ASCII.GetBytes(strName).CopyTo(channel, 0);
                channel[20] = (byte)(m_channels.Count == 0 ? 1 : 4);
                channel[21] = 255;
                m_channels.Add(channel);
            }
        }

        protected override byte[] Answer(byte[] request)
        {
            if (m_pendingSet != null)
            {
                Array.Copy(request, m_pendingSet, Math.Min(request.Length, m_pendingSet.Length));
                m_pendingSet = null;
                return Ok();
            }
            switch (request[0])
            {
                case 66: return Ok(BitConverter.GetBytes((short)175));
                case 75: Clock = (s_reference + TimeSpan.FromSeconds(BitConverter.ToInt32(request, 2))).ToLocalTime(); return Ok();
                case 149: m_pendingSet = m_header2; return Ok();
                case 150: return m_header1;
                case 151: return (byte[])m_header2.Clone();
                case 152: m_pendingSet = m_protocolHeader; return Ok();
                case 153: return (byte[])m_protocolHeader.Clone();
                case 154: m_pendingSet = m_channels[request[1]]; return Ok();
                case 155: return (byte[])m_channels[request[1]].Clone();
                case 156:
                    byte[] data = new byte[BitConverter.ToInt32(request, 6)];
                    for (int i = 0; i < data.Length / 2; i++)
                        BitConverter.GetBytes(m_values[(BitConverter.ToInt32(request, 2) - StartAddress) / 2 + i]).CopyTo(data, 2 * i);
                    return data;
                default: return Ok();
            }
        }
    }
}
