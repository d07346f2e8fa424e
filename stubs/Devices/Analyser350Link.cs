// Stand-in for an obbera 350 control unit on the USB cable (see InstrumentLink), or an obbera 314 when the setting names
// 314 instead of 350: ident and one box (CAN id 1); CAN objects are kept as they are written (serial number, firmware,
// device name, codepage, clock preset, four printout header lines) and read back; its memory enumeration ends at once
// (no folders, locations or protocols).
using System;
using System.Collections.Generic;
using System.Text;

namespace SydaTia.Communication
{
    internal class Analyser350Link : InstrumentLink
    {
        public static readonly Analyser350Link Instance = new Analyser350Link();
        public const string SerialNumber = "3500000000001";
        private readonly Dictionary<long, byte[]> m_objects = new Dictionary<long, byte[]>();

        private Analyser350Link()
        {
            m_objects[Key(1, 0x2100, 0)] = BitConverter.GetBytes(35012345u);
            m_objects[Key(1, 0x2101, 0)] = new byte[] { 0x40, 0x01 };
            m_objects[Key(1, 0x2404, 0)] = BitConverter.GetBytes(1252);
            m_objects[Key(1, 0x2410, 0)] = Encoding.ASCII.GetBytes("obbera 350");
            m_objects[Key(1, 0x5023, 0)] = new byte[] { 4 };
            m_objects[Key(1, 0x260e, 0)] = new byte[] { 0xff, 0xff };
            m_objects[Key(1, 0x2612, 0)] = new byte[] { 0xff, 0xff };
            DateTime now = DateTime.Now;
            m_objects[Key(1, 0x5000, 0)] = BitConverter.GetBytes(now.Second | now.Minute << 6 | now.Hour << 12 | (now.DayOfYear - 1) << 17 | (now.Year - 1990) << 26);
        }

        private static long Key(int iCanID, int iCommand, int iSubIndex) { return (long)iCanID << 32 | (long)iCommand << 16 | (uint)iSubIndex; }

        protected override byte[] Answer(byte[] request)
        {
            if (request[0] == 0x42)
                return Ok(Encoding.ASCII.GetBytes(IsAttached("314") ? "obbera 314" : "Obbera t350/t454 CU"));
            if (request[0] == 0x81)
                return Ok(1, 0, 1, 0, 0x13, 0x04);
            if (request.Length < 11 || (request[0] & 0x7F) != 2)
                return Ok();
            long lKey = Key(request[1], request[3] | request[4] << 8, request[5] | request[6] << 8);
            int iLength = BitConverter.ToInt32(request, 7);
            if (request[0] == 2)
            {
                byte[] value = new byte[iLength];
                Array.Copy(request, 11, value, 0, iLength);
                m_objects[lKey] = value;
                return Ok();
            }
            byte[] data = new byte[4 + iLength];
            byte[] stored;
            if (m_objects.TryGetValue(lKey, out stored))
                Array.Copy(stored, 0, data, 4, Math.Min(stored.Length, iLength));
            return Ok(data);
        }
    }
}
