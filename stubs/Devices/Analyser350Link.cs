// Stand-in for an obbera 350 control unit on the USB cable (see InstrumentLink), or an obbera 314 when the setting names
// 314 instead of 350: ident and one box (CAN id 1; an energy-monitor box, type 351, when the setting also names 351); CAN objects are kept as they are written (serial number, firmware,
// device name, codepage, clock preset, four printout header lines) and read back; its channel info names the two online channels of the box and its fuel, its actual values vary a little per reading; its memory holds one location in the
// root folder (locations added by the program join it) with two stored protocols started together (two channels, three readings each), read through the enumeration,
// item and content objects as the 350 driver selects them. With "parallel" in the setting two measuring boxes (CAN ids 2 and 3, one O2 sensor each) hang on it (also as a box's channel list and values); a box ends zeroing at once.
// As a 314 it answers two online measured values (OC objects: p in mbar, T in °C, named in OCEXT), each reading a tenth above the last, in five steps, and its location
// holds two tightness tests in the 314's protocol layout (59-byte header with the check pressure; p in mbar and T in °C, three readings each).
// With "configure" the bus holds one box of each kind the 350's configure pages serve (CAN ids 4 to 15; the CO2-IR box, CAN 7, has an IR cell and goes through a recalibration phase per reading); each box answers its CAN id as bus address
// until another is written, then it answers (and the bus list names it) at the new one; the flue gas boxes (type 350) give the channel list and values of the 350's box.
// The 350's box and each flue gas box keep a fuel table (Natural gas, the current fuel until another is written, and Light oil: O2 reference, CO2max and
// coefficients, their defaults, the coefficients' names), kept as written.
using System;
using System.Collections.Generic;
using System.Text;

namespace SydaTia.Communication
{
    internal class Analyser350Link : InstrumentLink
    {
        private static readonly int[] s_flueGasBoxes = { 5, 9, 11, 13, 14 };
        public static Analyser350Link Instance { get; private set; } = new Analyser350Link();
        public static void Replace() { Instance = new Analyser350Link(); }
        public const string SerialNumber = "3500000000001";
        private const int LocationAddress = 0x100, ProtocolAddress = 0x200, SecondProtocolAddress = 0x260, Protocol314Address = 0x900, Header314Length = 59;
        private static readonly byte[] s_noItem = { 0xff, 0xff };
        private readonly Dictionary<long, byte[]> m_objects = new Dictionary<long, byte[]>();
        private readonly byte[] m_memory = new byte[0xa00];
        private readonly List<int> m_locations = new List<int> { LocationAddress };
        private int m_iEnumerated;
        private int m_iReading314;
        private readonly Random m_random = new Random();

        private Analyser350Link()
        {
            m_objects[Key(1, 0x2100, 0)] = BitConverter.GetBytes(35012345u);
            m_objects[Key(1, 0x2101, 0)] = new byte[] { 0x40, 0x01 };
            m_objects[Key(1, 0x2404, 0)] = BitConverter.GetBytes(1252);
            m_objects[Key(1, 0x2410, 0)] = Encoding.ASCII.GetBytes("obbera 350");
            m_objects[Key(1, 0x5023, 0)] = new byte[] { 4 };
            m_objects[Key(1, 0x5000, 0)] = Long(DateTime.Now);
            m_objects[Key(1, 0x2202, 0)] = new byte[] { 2 };
            m_objects[Key(1, 0x2202, 3)] = Encoding.ASCII.GetBytes("Fuel");   // last channel of the box: its fuel
            FuelTable(1);
            m_memory[LocationAddress + 4] = 3;
            m_memory[LocationAddress + 5] = 1;
            BitConverter.GetBytes(ProtocolAddress).CopyTo(m_memory, LocationAddress + 11);
            Encoding.ASCII.GetBytes("Boiler room").CopyTo(m_memory, LocationAddress + 36);
            DateTime start = new DateTime(2026, 1, 15, 8, 0, 0);
            Long(start).CopyTo(m_memory, ProtocolAddress + 20);
            Long(start.AddMinutes(2)).CopyTo(m_memory, ProtocolAddress + 24);
            BitConverter.GetBytes(60000).CopyTo(m_memory, ProtocolAddress + 28);
            m_memory[ProtocolAddress + 32] = 2;
            m_memory[ProtocolAddress + 34] = 3;
            string[] names = { "TGas", "CO" };
            byte[] units = { 1, 131 };
            for (int i = 0; i < 2; i++)
            {
                m_memory[ProtocolAddress + 46 + 8 * i] = (byte)(i + 1);
                m_memory[ProtocolAddress + 47 + 8 * i] = units[i];
                m_memory[ProtocolAddress + 48 + 8 * i] = (byte)(i == 0 ? 255 : 0);
                m_objects[Key(1, 0x3235, i + 2)] = Encoding.ASCII.GetBytes(names[i]);
                byte[] channel = new byte[7];
                Encoding.ASCII.GetBytes(names[i]).CopyTo(channel, 0);
                channel[5] = (byte)(i + 1);
                channel[6] = units[i];
                m_objects[Key(1, 0x2202, i + 1)] = channel;
            }
            Array.Copy(m_memory, ProtocolAddress, m_memory, SecondProtocolAddress, 62);
            BitConverter.GetBytes(SecondProtocolAddress).CopyTo(m_memory, ProtocolAddress);
            float[] values = { 180.4f, 12, 181.2f, 15, 182.6f, 14 };
            for (int i = 0; i < values.Length; i++)
            {
                BitConverter.GetBytes(values[i]).CopyTo(m_memory, ProtocolAddress + 62 + 4 * i);
                BitConverter.GetBytes(values[i] + 1).CopyTo(m_memory, SecondProtocolAddress + 62 + 4 * i);
            }
            for (int iAddress = Protocol314Address, p = 0; p < 2; iAddress += 0x80, p++)
            {
                if (p == 0)
                    BitConverter.GetBytes(iAddress + 0x80).CopyTo(m_memory, iAddress);
                Long(start.AddDays(1).AddMinutes(10 * p)).CopyTo(m_memory, iAddress + 20);
                Long(start.AddDays(1).AddMinutes(10 * p + 2)).CopyTo(m_memory, iAddress + 24);
                BitConverter.GetBytes(60000).CopyTo(m_memory, iAddress + 28);
                m_memory[iAddress + 32] = 2;
                m_memory[iAddress + 34] = 3;
                BitConverter.GetBytes(150f).CopyTo(m_memory, iAddress + 46);   // check pressure; byte 11 = 0: tightness test
                for (int i = 0; i < 2; i++)
                {
                    m_memory[iAddress + Header314Length + 8 * i] = (byte)(i + 1);
                    m_memory[iAddress + Header314Length + 1 + 8 * i] = (byte)(i == 0 ? 21 : 1);
                    m_memory[iAddress + Header314Length + 2 + 8 * i] = 255;
                }
                float[] values314 = { 150.2f, 21.5f, 150.1f, 21.6f, 150.0f, 21.6f };
                for (int i = 0; i < values314.Length; i++)
                    BitConverter.GetBytes(values314[i] - p).CopyTo(m_memory, iAddress + Header314Length + 16 + 4 * i);
            }
            m_objects[Key(1, 0x4201, 1)] = Encoding.ASCII.GetBytes("p");   // the 314's online channel names
            m_objects[Key(1, 0x4201, 2)] = Encoding.ASCII.GetBytes("T");
            m_objects[Key(7, 0x3200, 0)] = new byte[] { 1 };   // the CO2-IR box (with "configure"): its IR cell
            m_objects[Key(7, 0x3200, 1)] = new byte[] { 0x17, 130, (byte)'C', (byte)'O', (byte)'2', 0, 0, 0, 0 };
            foreach (int iBox in s_flueGasBoxes)   // the flue gas boxes (with "configure"): a CO cell, cut-off 4000 of 10000 ppm
            {
                m_objects[Key(iBox, 0x3200, 0)] = new byte[] { 1 };
                m_objects[Key(iBox, 0x3200, 1)] = new byte[] { 0x0b, 131, (byte)'C', (byte)'O', 0, 0, 0, 0, 0 };
                m_objects[Key(iBox, 0x3203, 1)] = new byte[8];
                BitConverter.GetBytes(4000f).CopyTo(m_objects[Key(iBox, 0x3203, 1)], 0);
                BitConverter.GetBytes(10000f).CopyTo(m_objects[Key(iBox, 0x3203, 1)], 4);
                FuelTable(iBox);
            }
            for (int iBox = 2; iBox <= 3; iBox++)
            {
                m_objects[Key(iBox, 0x3200, 0)] = new byte[] { 1 };
                m_objects[Key(iBox, 0x3200, 1)] = new byte[] { 0x38, 0, (byte)'O', (byte)'2', 0, 0, 0, 0, 0 };
                m_objects[Key(iBox, 0x3201, 1)] = BitConverter.GetBytes(iBox == 2 ? 20.9f : 18.0f);
                m_objects[Key(iBox, 0x2202, 1)] = new byte[] { (byte)'O', (byte)'2', 0, 0, 0, 0, 130 };   // the box's own channel list (Maritime): O2 in %vol
                m_objects[Key(iBox, 0x2201, 0)] = new byte[7];
                BitConverter.GetBytes(iBox == 2 ? 20.9f : 18.0f).CopyTo(m_objects[Key(iBox, 0x2201, 0)], 0);
                m_objects[Key(iBox, 0x2201, 0)][6] = 0xff;   // one decimal
            }
        }

        /// <summary>A box's fuel table: the coefficients' names (FUELKOEFFTEXT), the fuels (FUELTYPE: O2 reference and CO2max in tenths of %, then the
        /// coefficients) with their defaults (FUELTYPEDEF) and names (PRINT_FUELTEXT); the current fuel (ACTFUELTYPE) is the first until another is written.</summary>
        private void FuelTable(int iBox)
        {
            string[] coeffNames = { "FBr", "A2", "B", "H2Omax", "VLmin" };
            m_objects[Key(iBox, 0x3012, 0)] = new[] { (byte)coeffNames.Length };
            for (int i = 0; i < coeffNames.Length; i++)
                m_objects[Key(iBox, 0x3012, i + 1)] = Encoding.ASCII.GetBytes(coeffNames[i]);
            string[] fuels = { "Natural gas", "Light oil" };
            byte[] co2max = { 117, 154 };
            float[][] coeffs = { new[] { 0.24f, 0.66f, 0.009f, 23.5f, 9.5f }, new[] { 0.248f, 0.68f, 0.007f, 13.5f, 11.1f } };
            m_objects[Key(iBox, 0x3002, 0)] = new[] { (byte)fuels.Length };
            for (int i = 0; i < fuels.Length; i++)
            {
                byte[] fuel = new byte[46];
                fuel[0] = 30;   // O2 reference 3 %
                fuel[1] = co2max[i];
                for (int j = 0; j < coeffs[i].Length; j++)
                    BitConverter.GetBytes(coeffs[i][j]).CopyTo(fuel, 2 + 4 * j);
                m_objects[Key(iBox, 0x3002, i + 1)] = fuel;
                m_objects[Key(iBox, 0x3006, i + 1)] = (byte[])fuel.Clone();
                m_objects[Key(iBox, 0x3015, i + 1)] = Encoding.ASCII.GetBytes(fuels[i]);
            }
        }

        /// <summary>The box's actual values (TGas with one decimal, CO, fuel slot), varying a little per reading.</summary>
        private byte[] Values()
        {
            byte[] values = new byte[21];
            BitConverter.GetBytes(180.4f + (float)m_random.NextDouble()).CopyTo(values, 0);
            values[6] = 0xff;
            BitConverter.GetBytes(12f + m_random.Next(3)).CopyTo(values, 7);
            return values;
        }

        /// <summary>The 314's online measured value (OC object): count, or value, unit (314 ids: mbar, °C) and one decimal; each reading a tenth above the last, in five steps.</summary>
        private byte[] Value314(int iSubIndex)
        {
            if (iSubIndex == 0)
                return BitConverter.GetBytes((short)2);
            byte[] value = new byte[7];
            BitConverter.GetBytes((iSubIndex == 1 ? 21.5f : 19.8f) + (iSubIndex == 1 ? m_iReading314++ % 5 : m_iReading314 % 5) / 10f).CopyTo(value, 0);
            value[4] = (byte)(iSubIndex == 1 ? 21 : 1);
            value[6] = 0xff;
            return value;
        }

        /// <summary>The bus with "configure": the control unit and one box of each kind the configure pages serve (CAN ids 4 on).</summary>
        private byte[] Boxes()
        {
            int[] types = { 1008, 1059, 350, 1065, 1049, 1088, 350, 1102, 350, 1093, 350, 350, 1000 };   // CAN 1 the control unit; 350 the flue gas box (the driver's INSTOCK_350)
            byte[] boxes = new byte[2 + 4 * types.Length];
            BitConverter.GetBytes((short)types.Length).CopyTo(boxes, 0);
            for (int i = 0; i < types.Length; i++)
            {
                byte[] address;
                BitConverter.GetBytes((short)(m_objects.TryGetValue(Key(i == 0 ? 1 : i + 3, 0x2420, 0), out address) ? address[0] : i == 0 ? 1 : i + 3)).CopyTo(boxes, 2 + 4 * i);
                BitConverter.GetBytes((short)types[i]).CopyTo(boxes, 4 + 4 * i);
            }
            return boxes;
        }

        private static byte[] Long(DateTime time)
        {
            return BitConverter.GetBytes(time.Second | time.Minute << 6 | time.Hour << 12 | (time.DayOfYear - 1) << 17 | (time.Year - 1990) << 26);
        }

        /// <summary>Select objects of the memory set their result objects: enumerations (the root folder lists the locations), items, contents;
        /// an added location description goes into the memory.</summary>
        private void Select(int iCanID, int iCommand, byte[] value)
        {
            if (iCommand == 0x260d)
            {
                m_objects[Key(iCanID, 0x260e, 0)] = value[0] == 0xff ? new byte[] { 1, 0 } : s_noItem;
                m_iEnumerated = 0;
            }
            else if (iCommand == 0x2611)
                m_objects[Key(iCanID, 0x2612, 0)] = m_iEnumerated < m_locations.Count ? new byte[] { (byte)++m_iEnumerated, 0 } : s_noItem;
            else if (iCommand == 0x2605)
                m_objects[Key(iCanID, 0x2606, 0)] = BitConverter.GetBytes(m_locations[value[0] - 1]);
            else if (iCommand == 0x2608 && value.Length >= 183 && m_locations.Count < 8)
            {
                Array.Copy(value, 0, m_memory, 0x300 + 0xc0 * (m_locations.Count - 1), 183);
                m_locations.Add(0x300 + 0xc0 * (m_locations.Count - 1));
            }
            else if (iCommand == 0x3011 && value[0] == 2)
                m_objects[Key(iCanID, 0x3011, 0)] = new byte[] { 3, 0, 0, 0 };
            else if (iCommand == 0x260b)
            {
                byte[] content = new byte[BitConverter.ToInt32(value, 8)];
                Array.Copy(m_memory, BitConverter.ToInt32(value, 0), content, 0, content.Length);
                m_objects[Key(iCanID, 0x260c, 0)] = content;
            }
        }

        private static long Key(int iCanID, int iCommand, int iSubIndex) { return (long)iCanID << 32 | (long)iCommand << 16 | (uint)iSubIndex; }

        /// <summary>The box that answers at a CAN id: the one whose bus address was changed to it, else the box of that id; with "configure" a
        /// flue gas box's channel list and values are those of the 350's box (CAN 1).</summary>
        private int BoxAt(int iCanID, int iCommand)
        {
            foreach (KeyValuePair<long, byte[]> entry in m_objects)
                if ((entry.Key >> 16 & 0xffff) == 0x2420 && entry.Value[0] == iCanID && entry.Value.Length == 1)
                    iCanID = (int)(entry.Key >> 32);
            return IsAttached("configure") && Array.IndexOf(s_flueGasBoxes, iCanID) >= 0 && Array.IndexOf(new[] { 0x2201, 0x2202 }, iCommand) >= 0 ? 1 : iCanID;
        }

        protected override byte[] Answer(byte[] request)
        {
            if (request[0] == 0x42)
            {
                BitConverter.GetBytes(IsAttached("314") ? Protocol314Address : ProtocolAddress).CopyTo(m_memory, LocationAddress + 11);   // the location's first protocol
                return Ok(Encoding.ASCII.GetBytes(IsAttached("314") ? "obbera 314" : "Obbera t350/t454 CU"));
            }
            if (request[0] == 0x81 && IsAttached("configure"))
                return Ok(Boxes());
            if (request[0] == 0x81)
                return IsAttached("351") ? Ok(1, 0, 1, 0, 0x5f, 0x01) : IsAttached("parallel") ? Ok(3, 0, 1, 0, 0x5e, 0x01, 2, 0, 0x14, 0x04, 3, 0, 0x14, 0x04) : Ok(1, 0, 1, 0, 0x5e, 0x01);
            if (request.Length < 11 || (request[0] & 0x7F) != 2)
                return Ok();
            int iCanID = BoxAt(request[1], request[3] | request[4] << 8);
            long lKey = Key(iCanID, request[3] | request[4] << 8, request[5] | request[6] << 8);
            int iLength = BitConverter.ToInt32(request, 7);
            if (request[0] == 2)
            {
                byte[] value = new byte[iLength];
                Array.Copy(request, 11, value, 0, iLength);
                m_objects[lKey] = value;
                Select(iCanID, request[3] | request[4] << 8, value);
                return Ok();
            }
            if ((request[3] | request[4] << 8) == 0x2420 && !m_objects.ContainsKey(lKey))
                m_objects[lKey] = new[] { (byte)iCanID };
            byte[] phase;
            if ((request[3] | request[4] << 8) == 0x3244 && m_objects.TryGetValue(lKey, out phase) && phase[0] != 0)
                phase[0] = (byte)(phase[0] == 1 || phase[0] == 4 ? phase[0] + 1 : 0);   // CO2-IR recalibration: stabilized, then measured
            if (IsAttached("314") && (request[3] | request[4] << 8) == 0x2200)
                m_objects[lKey] = Value314(request[5]);
            if (lKey == Key(1, 0x2201, 0))
                m_objects[lKey] = Values();
            byte[] data = new byte[4 + iLength];
            byte[] stored;
            if (m_objects.TryGetValue(lKey, out stored))
                Array.Copy(stored, 0, data, 4, Math.Min(stored.Length, iLength));
            return Ok(data);
        }
    }
}
