/*
 * Event data carrying the calibration gas just selected, which one tab raises and Stability
 * forwards to the other.
 */
using System;
using DalmeRex;

namespace Obbera.Modul.Compliance
{
    internal class CalibrationGasChangedEventArgs : EventArgs
    {
        public CalibrationGas SelectedGas { get; private set; }

        public CalibrationGasChangedEventArgs(CalibrationGas calibrationGas)
        {
            SelectedGas = calibrationGas;
        }
    }
}
