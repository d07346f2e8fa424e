/*
 * Error kinds a BluetoothException carries, which startup maps to process exit codes.
 */
namespace Obbera.Bluetooth
{
    public enum BluetoothError
    {
        None = 0,
        DialogClosed = 1,
        NotEnoughArguments = 2,
        WrongIdentifier = 3,
        CreateNamedPipeFailed = 4,
        ConnectNamedPipeFailed = 5,
    }
}
