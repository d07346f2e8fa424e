/*
 * Plain record of one box on the CAN bus. The constructor fills the six identity values.
 * IsUnicode, HasMultiplePrograms and NumOnlineChannels start as false and 0 until set.
 */
namespace ElnoRex.Obbera350
{
    /// <summary>One measuring box (control unit, flue gas box, ...) found on the 350's CAN bus.</summary>
    public class Messbox
    {
        public Messbox(int iCanID, DeviceType deviceType, string strSerialNumber, string strDeviceName, int iCodepage, string strFuel)
        {
            CanID = iCanID;
            DeviceType = deviceType;
            SerialNumber = strSerialNumber;
            DeviceName = strDeviceName;
            Codepage = iCodepage;
            Fuel = strFuel;
        }

        public int CanID { get; set; }
        public DeviceType DeviceType { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceName { get; set; }
        public int Codepage { get; set; }
        public string Fuel { get; set; }
        public bool IsUnicode { get; set; }
        public bool HasMultiplePrograms { get; set; }
        public int NumOnlineChannels { get; set; }
    }
}
