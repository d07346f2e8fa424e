/*
 * Declares value types that carry device data between calls: ident descriptions, measurement
 * values as display strings, per-cell sensor limits and per-sensor calibration histories.
 */
using System;

namespace ElnoRex.Obbera330General
{
    public struct IdentInfo
    {
        public ViewIdent viewIdent;
        public String strViewIdent;
        public byte byIdent;
        /// <summary>
        /// Array field: copying an IdentInfo copies only the reference, so both copies share one
        /// units array; it is null in a default instance.
        /// </summary>
        public Einheit[] units;
    }


    public struct ActualMeasurementValue
    {
        public String Name;
        public String NameZIV;
        public String Unit;
        public String UnitZIV;
        public String ValueAsString;
        public String Error;
        public String Average;
    }


    public struct SensorData
    {
        public CellTypes cellType;
        public Int32 iOutIdent;
        public float fMin;
        public float fActual;
        public float fMax;
    }


    public struct CalData
    {
        public DateTime Date;
        public float Ist;
        public float Soll;
        public float NachKalfaktor;
        public Int32 Count;
    }


    public struct SensorCalData
    {
        public CellTypes CellType;
        public DateTime OriginalCalibrationDate;
        public UInt32 SerialNumber;
        public float fPPMHoursMax;
        public float fPPMHoursActual;
        public UInt32 CountRecal;
        /// <summary>
        /// Shared on copy in the same way as IdentInfo.units; the DateTime fields of a default
        /// instance are DateTime.MinValue.
        /// </summary>
        public CalData[] Calibrations;
    }
}
