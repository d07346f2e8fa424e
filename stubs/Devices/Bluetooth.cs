// Stand-in for the Bluetooth link through BTManager.exe (named pipe \\.\pipe\TESTOBLUETOOTH, WCL radio): this machine has no
// radio, so opening a link reports Error and nothing is transacted; with the setting OBBERA_STANDIN_INSTRUMENTS naming 338 the
// in-memory obbera 338 (InstrumentLink) is linked.
using ElnoRex;

namespace SydaTia.Communication
{
    public class Bluetooth : ITransactor
    {
        private static readonly Bluetooth s_instance = new Bluetooth();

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

        private InstrumentLink m_link;

        public BtConnectionResult Open(BluetoothInstrument instrument)
        {
            m_link = instrument == BluetoothInstrument.StandLogger && InstrumentLink.IsAttached("338") ? Smoke338Link.Instance : null;
            return m_link != null ? BtConnectionResult.Successful : BtConnectionResult.Error;
        }

        public byte[] Transact(byte[] bytesToSend)
        {
            return m_link != null ? m_link.Transact(bytesToSend) : null;
        }

        public bool IsConnected()
        {
            return m_link != null;
        }

        public void Close()
        {
            m_link = null;
        }

        public void ClearConnectionCache()
        {
        }
    }
}
