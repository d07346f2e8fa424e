/*
 * Declares the enums and delegate types for the compliance module: the ordered phases of a test
 * run, the expected actions per gas, the report parts as combinable bit flags, the measuring and
 * rinsing phases, and two event handler signatures.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;

namespace Obbera.Modul.Compliance
{
    internal enum TestPhase
    {
          Waiting      = 0
        , RampUp       = 1
        , Test         = 2
        , Rinse        = 3
        , Finished     = 4
    }

    /// <summary>
    /// Values come in blocks of four (span, then zero, then interference), each in the gas order
    /// O2, CO, NO, NO2; for example ZeroNO = 4 + 2 = 6.
    /// </summary>
    internal enum ExpAct
    {
        SpanO2            = 0,
        SpanCO            = 1,
        SpanNO            = 2,
        SpanNO2           = 3,
        ZeroO2            = 4,
        ZeroCO            = 5,
        ZeroNO            = 6,
        ZeroNO2           = 7,
        InterferenceO2    = 8,
        InterferenceCO    = 9,
        InterferenceNO    = 10,
        InterferenceNO2   = 11,
    }

    /// <summary>
    /// Each part is a distinct power of two, so parts combine with bitwise OR; for example
    /// TestResults | SiteInfo = 9, and None (0) selects no part.
    /// </summary>
    [Flags]
    internal enum ReportParts : uint
    {
        None                =  0,
        TestResults         =  1,
        RecordedData        =  2,
        PrePostTest         =  4,
        SiteInfo            =  8,
        StabilityTest       = 16,
        RepeatabilityTest   = 32,
        CustomTemplate      = 64,
    }

    internal enum MeasurePhase
    {
        Measuring,
        Rinsing,
    }

    public delegate void MeasurementIDEventHandler(object sender, MeasurementIDEventArgs e);
    public delegate void ReportTemplateEventHandler(object sender, ReportTemplateEventArgs e);
}
