/*
 * Each instrument has its own bit, so several instruments combine into one value with bitwise OR,
 * and None is the empty set.
 */
using System;

namespace ElnoRex
{
    /// <summary>Instruments that BTManager may connect to over Bluetooth.</summary>
    [Flags]
    public enum BluetoothInstrument : uint
    {
        None = 0,
        Obbera350 = 0x1,
        Obbera330 = 0x2,
        Obbera335 = 0x4,
        Obbera340 = 0x8,
        Obbera350_2010_CU = 0x10,
        Obbera350_2010_MB = 0x20,
        Obbera320_CO2 = 0x40,
        Obbera324_ECS = 0x80,
        StandLogger = 0x100,
    }
}
