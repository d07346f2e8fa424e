/*
 * Singleton serial link. Open (re)opens COM Port at 19200 8N1, Transact clears stale input, writes
 * a request and polls for the answer, and Close releases the port.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace SydaTia.Communication
{
    /// <summary>The serial port (COM n, 19200 8N1) to an instrument: one instance for the program.</summary>
    public class RS232 : ITransactor
    {
        /// <summary>
        /// Open returns these values as int; IOException and ArgumentException both map to
        /// SystemPortInMale.
        /// </summary>
        public enum ErrorCode
        {
            OK = 0,
            ComPortInUse = 1,
            SystemPortInMale = 2,
        }

        private static readonly RS232 s_instance = new RS232();
        private SerialPort m_port;

        /// <summary>
        /// By default the port waits up to 500 ms for the first byte, then ends the answer after 50
        /// ms without new bytes.
        /// </summary>
        private RS232()
        {
            InitialTimeout = 500;
            ReceiveTimeout = 50;
        }

        public static RS232 Instance
        {
            get { return s_instance; }
        }

        public int Port { get; set; }
        public int InitialTimeout { get; set; }
        public int ReceiveTimeout { get; set; }

        /// <summary>Opens COM Port; returns an ErrorCode value.</summary>
        public int Open()
        {
            // Any open port is closed first, so a second Open with another Port replaces the old
            // one.
            Close();
            m_port = new SerialPort("COM" + Port, 19200, Parity.None, 8, StopBits.One);
            try
            {
                m_port.Open();
            }
            catch (UnauthorizedAccessException)
            {
                // On failure m_port stays null, so Transact returns null and WriteCache does
                // nothing.
                m_port = null;
                return (int)ErrorCode.ComPortInUse;
            }
            catch (IOException)
            {
                m_port = null;
                return (int)ErrorCode.SystemPortInMale;
            }
            catch (ArgumentException)
            {
                m_port = null;
                return (int)ErrorCode.SystemPortInMale;
            }
            return (int)ErrorCode.OK;
        }

        public void Close()
        {
            if (m_port != null)
                m_port.Close();
            m_port = null;
        }

        /// <summary>Sends bytes without waiting for an answer.</summary>
        public void WriteCache(byte[] bytesToSend)
        {
            if (m_port != null && bytesToSend != null)
                m_port.Write(bytesToSend, 0, bytesToSend.Length);
        }

        /// <summary>Sends the bytes and returns what arrives until the line is quiet for ReceiveTimeout ms (null when nothing came within InitialTimeout ms).</summary>
        public byte[] Transact(byte[] bytesToSend)
        {
            if (m_port == null)
                return null;
            // Bytes left over from earlier traffic are dropped so they are not taken as part of
            // this answer.
            m_port.DiscardInBuffer();
            WriteCache(bytesToSend);
            MemoryStream answer = new MemoryStream();
            int timeout = InitialTimeout;
            DateTime last = DateTime.Now;
            // The clock restarts at every chunk, and after the first chunk the limit falls from
            // InitialTimeout to ReceiveTimeout: with the first byte at 120 ms and chunks 10 ms
            // apart, the loop ends 50 ms after the last chunk.
            while ((DateTime.Now - last).TotalMilliseconds < timeout)
            {
                int count = m_port.BytesToRead;
                if (count > 0)
                {
                    byte[] chunk = new byte[count];
                    // Read may return fewer bytes than asked for; only the count it returns is
                    // kept.
                    answer.Write(chunk, 0, m_port.Read(chunk, 0, count));
                    last = DateTime.Now;
                    timeout = ReceiveTimeout;
                }
                else
                {
                    Thread.Sleep(5);
                }
            }
            return answer.Length == 0 ? null : answer.ToArray();
        }
    }
}
