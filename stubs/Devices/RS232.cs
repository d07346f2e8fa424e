// Stand-in for the serial-port transport SydaTia.Communication.RS232 (COMn to an obbera 175/177 or 350): no instrument sits on
// a serial port here, so the port opens but no answer comes (Transact returns null, as the real class does on a timeout).
namespace SydaTia.Communication
{
    public class RS232 : ITransactor
    {
        public enum ErrorCode
        {
            None = 0,
            ComPortInUse = 1,
            SystemPortInMale = 2,
        }

        private static readonly RS232 s_instance = new RS232();

        public static RS232 Instance
        {
            get { return s_instance; }
        }

        public int Port { get; set; }
        public int InitialTimeout { get; set; }
        public int ReceiveTimeout { get; set; }

        public int Open()
        {
            return (int)ErrorCode.None;
        }

        public void Close()
        {
        }

        public void WriteCache(byte[] bytesToSend)
        {
        }

        public byte[] Transact(byte[] bytesToSend)
        {
            return null;
        }
    }
}
