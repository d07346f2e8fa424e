/*
 * Wraps the driver's device handle, which is kept in the shared Settings. Connect opens the link,
 * stores the returned device id in Settings and rebuilds the box list with the one box that the
 * link reaches. Disconnect closes the link and clears both the id and the box list. The properties
 * read or write instrument values through the driver under that id, and most driver calls pass
 * their result to Helper2010.HandleError, which throws a device error on a negative result.
 * Connect must come first, because the name and serial number reads use the stored id.
 */
using System.Text;
using DalmeRex;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>The link to the instrument through the driver: opens it, finds its measuring boxes, names it.</summary>
    internal class Connection
    {
        private readonly Settings m_settings;

        public Connection(Settings settings)
        {
            m_settings = settings;
        }

        public bool FastBusVelocity
        {
            get
            {
                byte byFast = 0;
                Helper2010.HandleError(DriverObbera350_2010.OBBERA350SPI_GetFastBusVelocity(m_settings.DeviceID, ref byFast), "GetFastBusVelocity", m_settings.Device);
                return byFast != 0;
            }
            set
            {
                Helper2010.HandleError(DriverObbera350_2010.OBBERA350SPI_SetFastBusVelocity(m_settings.DeviceID, (byte)(value ? 1 : 0)), "SetFastBusVelocity", m_settings.Device);
            }
        }

        public void Connect(DeviceFamily family, int iSerialNumber, int iReserved)
        {
            // Returns at once while the stored id is valid and the driver still answers
            // GetSelectedBox, so a second Connect keeps the existing id and box list.
            if (IsConnected())
                return;
            uint dwDeviceId = Constants350.INVALID_DEVICEID;
            // A Device that is an Obbera324 forces the obbera324 family, whatever family was
            // passed; the driver writes the new id into dwDeviceId.
            int iResult = DriverObbera350_2010.OBBERA350SPI_Connect(m_settings.Device is Obbera324 ? DeviceFamily.obbera324 : family, iSerialNumber, ref dwDeviceId);
            // HandleError throws before the id is assigned, so a failed connect leaves the
            // previous DeviceID in Settings.
            Helper2010.HandleError(iResult, "Connect " + m_settings.Connection.Type, m_settings.Device);
            // Stored before the box list is built, because ActualSerialNumber and DeviceName read
            // the id from Settings rather than from dwDeviceId.
            m_settings.DeviceID = dwDeviceId;
            byte byCanId = 1;
            // The result of this query is not checked, so if it fails, byCanId keeps whatever it
            // holds, starting at 1.
            DriverObbera350_2010.OBBERA350SPI_GetSelectedBox(dwDeviceId, ref byCanId); // the box the link reaches
            m_settings.Messboxes.Clear();
            // The 324 box type is chosen when either the passed family or the Device is a 324;
            // otherwise the 350 USB type is used. The name and serial number are read here, so a
            // failure in either throws after DeviceID is already set.
            m_settings.Messboxes.Add(byCanId, family == DeviceFamily.obbera324 || m_settings.Device is Obbera324 ? DeviceType.DT_obbera324_MULTI_1000 : DeviceType.DT_obbera350_M_USB, ActualSerialNumber, DeviceName);
            m_settings.CanID = byCanId;
        }

        public void Disconnect()
        {
            // The driver is told to disconnect only for a valid id, but the id is reset and the
            // boxes are cleared in every case, so a second call only resets them again.
            if (m_settings.HasValidDeviceId())
                DriverObbera350_2010.OBBERA350SPI_Disconnect(m_settings.DeviceID);
            m_settings.DeviceID = Constants350.INVALID_DEVICEID;
            m_settings.Messboxes.Clear();
        }

        public bool IsConnected()
        {
            byte byCanId = 0;
            // A negative GetSelectedBox result counts as a lost link; the box id read here is
            // discarded.
            return m_settings.HasValidDeviceId() && DriverObbera350_2010.OBBERA350SPI_GetSelectedBox(m_settings.DeviceID, ref byCanId) >= 0;
        }

        public string DeviceName
        {
            get
            {
                // Capacity is one more than MAX_NAME_LENGTH, which leaves room for the terminator
                // after a full-length name.
                StringBuilder sbName = new StringBuilder(Constants350.MAX_NAME_LENGTH + 1);
                Helper2010.HandleError(DriverObbera350_2010.OBBERA350SPI_GetDeviceName(m_settings.DeviceID, sbName), "GetDeviceName", m_settings.Device);
                return sbName.ToString();
            }
            set
            {
                Helper2010.HandleError(DriverObbera350_2010.OBBERA350SPI_SetDeviceName(m_settings.DeviceID, value), "SetDeviceName", m_settings.Device);
            }
        }

        public int BusAddress
        {
            // Write-only; all the work, including any waiting, is delegated to
            // Settings.SetAndWaitForCanId.
            set { m_settings.SetAndWaitForCanId(value); }
        }

        public string ActualSerialNumber
        {
            get
            {
                // Fixed 16-character buffer for the serial number text.
                StringBuilder sbSerial = new StringBuilder(16);
                Helper2010.HandleError(DriverObbera350_2010.OBBERA350SPI_GetSerialNumber(m_settings.DeviceID, sbSerial), "GetSerialNumber", m_settings.Device);
                return sbSerial.ToString();
            }
        }

        public void ClearBluetoothConnectionCache()
        {
            // Acts on the shared Bluetooth singleton, not on this connection's device id.
            SydaTia.Communication.Bluetooth.Instance.ClearConnectionCache();
        }
    }
}
