// Stand-in for the WCL Bluetooth library (wcl.dll): the types the project names; this machine has no Bluetooth radio.
namespace wcl
{
    public class wclBluetoothRadio
    {
    }

    public class wclBluetoothDevice
    {
    }
}
