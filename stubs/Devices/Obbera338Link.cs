// Stand-in for an obbera 338 at the far end of the Bluetooth radio (see InstrumentLink; the WCL stand-in hands it the frames when
// OBBERA_STANDIN_INSTRUMENTS names 338): ident, serial number, clock, and two stored measurements (engine 1, power levels 1 and 2).
using System;

namespace SydaTia.Communication
{
    internal class Obbera338Link : InstrumentLink
    {
        public static readonly Obbera338Link Instance = new Obbera338Link();

        protected override byte[] Answer(byte[] request)
        {
            if (request[0] == 0x42)
                return Ok(0x52, 0x01);
            if (request[0] == 0x40)
                return Ok(BitConverter.GetBytes(33812345u));
            if (request.Length < 10 || request[0] != 0x4f)
                return Ok();
            DateTime clock = Clock;
            if (request[7] == 0xf0 && request[9] == 0x25)
                Clock = new DateTime(request[14] | request[15] << 8, request[16], request[17], request[10], request[11], request[12]);
            else if (request[7] == 0xf0 && request[9] == 0x26)
                return Ok((byte)clock.Hour, (byte)clock.Minute, (byte)clock.Second, 0, (byte)clock.Year, (byte)(clock.Year >> 8), (byte)clock.Month, (byte)clock.Day);
            else if (request[7] == 0x4b && request[9] == 1)
            {
                byte[] data = new byte[2 + 2 * 21];
                data[0] = 2;
                data[1] = 1;
                for (int i = 0; i < 2; i++)
                {
                    new byte[] { (byte)(i + 1), 10, (byte)(30 + 15 * i), 0, 0, 0xea, 0x07, 1, 15 }.CopyTo(data, 2 + 21 * i);
                    BitConverter.GetBytes(0.25f + i).CopyTo(data, 11 + 21 * i);
                    BitConverter.GetBytes(1.5f + i).CopyTo(data, 15 + 21 * i);
                    BitConverter.GetBytes(12.75f + i).CopyTo(data, 19 + 21 * i);
                }
                return Ok(data);
            }
            else if (request[7] == 0x4b)
                return Ok(0, request[9]);
            return Ok();
        }
    }
}
