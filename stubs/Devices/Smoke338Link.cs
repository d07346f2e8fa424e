// Stand-in for an obbera 338 smoke meter on Bluetooth (see InstrumentLink): ident, serial number, clock, and one stored
// measurement (engine 1, power level 1) until it is deleted.
using System;

namespace SydaTia.Communication
{
    internal class Smoke338Link : InstrumentLink
    {
        public static readonly Smoke338Link Instance = new Smoke338Link();
        private bool m_bStored = true;

        protected override byte[] Answer(byte[] request)
        {
            if (request[0] == 0x42)
                return Ok(BitConverter.GetBytes((ushort)0x152));
            if (request[0] == 0x40)
                return Ok(BitConverter.GetBytes(33800042u));
            if (request[0] != 0x4f || request.Length < 10)
                return Ok();
            if (request[7] == 0xf0 && request[9] == 0x26)
                return Ok(Time(Clock));
            if (request[7] == 0xf0 && request[9] == 0x25)
            {
                Clock = new DateTime(request[14] | request[15] << 8, request[16], request[17], request[10], request[11], request[12]);
                return Ok();
            }
            if (request[7] == 0x4f)
                m_bStored = false;
            if (request[7] != 0x4B || request[9] != 1 || !m_bStored)
                return Ok(0, request[9]);
            byte[] entry = new byte[23];
            entry[0] = 1;
            entry[1] = 1;
            entry[2] = 1;
            Time(new DateTime(2026, 1, 15, 11, 30, 0)).CopyTo(entry, 3);
            BitConverter.GetBytes(1.25f).CopyTo(entry, 11);
            BitConverter.GetBytes(3.5f).CopyTo(entry, 15);
            BitConverter.GetBytes(42.75f).CopyTo(entry, 19);
            return Ok(entry);
        }

        /// <summary>hour, minute, second, 1/100 s, year (2 bytes), month, day</summary>
        private static byte[] Time(DateTime time)
        {
            return new byte[] { (byte)time.Hour, (byte)time.Minute, (byte)time.Second, 0, (byte)time.Year, (byte)(time.Year >> 8), (byte)time.Month, (byte)time.Day };
        }
    }
}
