/*
 * Defines the exception thrown when Bluetooth setup fails, carrying a BluetoothError code
 * alongside its message.
 */
using System;

namespace Obbera.Bluetooth
{
    class BluetoothException : System.ApplicationException
    {
        public BluetoothException (BluetoothError bluetoothError, string strText) : base (strText)
        {
            this.BluetoothError = bluetoothError;
        }
        public BluetoothError BluetoothError { get; set; }
    }
}
