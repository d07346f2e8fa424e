// Stand-in for the Bluetooth link (the client side of BTManager.exe): Open starts BTManager.exe as ElnoRex.BtManagerProcess does and
// connects to its pipe \\.\pipe\TESTOBLUETOOTH (under Mono a Unix socket, which BTManager's pipe stand-in opens); Transact sends a
// frame and returns BTManager's reply (0xFE: resend once, 0xFF: the link failed); a 1-byte message closes BTManager.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using ElnoRex;

namespace SydaTia.Communication
{
    public class Bluetooth : ITransactor
    {
        public const string PipeName = "TESTOBLUETOOTH";
        private const byte RESEND = 0xFE;
        private const byte FAILED = 0xFF;

        private static readonly Bluetooth s_instance = new Bluetooth();
        private NamedPipeClientStream m_pipe;
        private Process m_process;

        public static Bluetooth Instance
        {
            get { return s_instance; }
        }

        public static bool LoggingEnabled { get; set; }

        public static int ProcessId { get; private set; }
        public int InitialTimeout { get; set; }
        public int ReceiveTimeout { get; set; }
        public ProductID ProductID { get; set; }
        public string SerialNumber { get; set; }

        public bool IsConnected()
        {
            return m_pipe != null && m_pipe.IsConnected;
        }

        /// <summary>Starts BTManager for the instrument and waits until it serves the pipe (or exits: cancelled, no link).</summary>
        public BtConnectionResult Open(BluetoothInstrument instrument)
        {
            if (IsConnected())
                return BtConnectionResult.AlreadyOpen;
            m_process = BtManagerProcess.Start(instrument);
            ProcessId = m_process.Id;
            while (true)
            {
                var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut);
                try
                {
                    pipe.Connect(500);
                    m_pipe = pipe;
                    return instrument == BluetoothInstrument.Obbera350 ? BtConnectionResult.CONNECTED_TO_OBBERA350 : BtConnectionResult.Successful;
                }
                catch (Exception ex) when (ex is TimeoutException || ex is IOException)
                {
                    pipe.Dispose();
                    if (m_process.WaitForExit(200))
                        return BtConnectionResult.Error;
                }
            }
        }

        public byte[] Transact(byte[] bytesToSend)
        {
            if (!IsConnected())
                return null;
            for (int attempt = 0; attempt < 2; attempt++)
            {
                m_pipe.Write(bytesToSend, 0, bytesToSend.Length);
                m_pipe.Flush();
                byte[] buffer = new byte[4096];
                int count = m_pipe.Read(buffer, 0, buffer.Length);
                if (count == 1 && buffer[0] == RESEND)
                    continue;
                if (count == 0 || (count == 1 && buffer[0] == FAILED))
                    break;
                Array.Resize(ref buffer, count);
                return buffer;
            }
            Close();
            return null;
        }

        /// <summary>Asks BTManager to unpair, disconnect and exit (a 1-byte message), then drops the pipe.</summary>
        public void Close()
        {
            if (m_pipe == null)
                return;
            try
            {
                if (m_pipe.IsConnected)
                {
                    m_pipe.Write(new byte[] { 0 }, 0, 1);
                    m_pipe.Flush();
                }
            }
            catch (IOException)
            {
            }
            m_pipe.Dispose();
            m_pipe = null;
            if (m_process != null)
                m_process.WaitForExit(5000);
        }

        public void ClearConnectionCache()
        {
            BtManagerProcess.DeleteConnectionFile();
        }
    }
}
