// Stand-in for the Bluetooth link through BTManager.exe (named pipe \\.\pipe\TESTOBLUETOOTH, WCL radio): this machine has no
// radio, so opening a link reports Error and nothing is transacted.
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

        public BtConnectionResult Open(BluetoothInstrument instrument)
        {
            return BtConnectionResult.Error;
        }

        public byte[] Transact(byte[] bytesToSend)
        {
            return null;
        }

        public bool IsConnected()
        {
            return false;
        }

        public void Close()
        {
        }

        public void ClearConnectionCache()
        {
        }
    }
}
