// Stand-in for an obbera instrument at the far end of the FTDI USB cable: an in-memory instrument that speaks ObberaProtokoll
// block frames (one frame per answer, CRC as the instrument makes it). It is attached only when the setting
// OBBERA_STANDIN_INSTRUMENTS (environment, e.g. "175,350") names its family; the drivers are not changed.
using System;
using System.Collections.Generic;
using ElnoRex;

namespace SydaTia.Communication
{
    internal abstract class InstrumentLink
    {
        private readonly List<byte> m_request = new List<byte>();
        protected TimeSpan ClockOffset = TimeSpan.Zero;

        public static bool IsAttached(string strFamily)
        {
            string strFamilies = Environment.GetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS");
            return strFamilies != null && Array.IndexOf(strFamilies.Split(','), strFamily) >= 0;
        }

        protected DateTime Clock { get { return DateTime.Now + ClockOffset; } set { ClockOffset = value - DateTime.Now; } }

        /// <summary>One block frame of the PC: inner blocks are acknowledged, the last one gets the answer frame.</summary>
        public byte[] Transact(byte[] frame)
        {
            byte byAnswerID = (byte)(frame[0] >> 4 | frame[0] << 4);
            for (int i = 0; i < frame[5]; i++)
                m_request.Add(frame[6 + i]);
            if ((frame[1] << 8 | frame[2]) < (frame[3] << 8 | frame[4]) - 1)
                return new byte[] { byAnswerID, 0x80, 0 };
            byte[] request = m_request.ToArray();
            m_request.Clear();
            byte[] answer = Answer(request);
            return new ObberaProtokoll { ID = byAnswerID }.SendCommand(answer, answer.Length);
        }

        protected abstract byte[] Answer(byte[] request);

        /// <summary>Answer with the status header (4 bytes, 0 = OK) and data.</summary>
        protected static byte[] Ok(params byte[] data)
        {
            byte[] answer = new byte[4 + data.Length];
            data.CopyTo(answer, 4);
            return answer;
        }
    }
}
