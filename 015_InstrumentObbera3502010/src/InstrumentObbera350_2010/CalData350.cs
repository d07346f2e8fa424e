/*
 * Calibration record with its date and the Soll, Ist and NachKalfaktor floats.
 */
using System;

namespace ElnoRex.Obbera350_2010
{
    public class CalData350
    {
        public DateTime Date;
        public float Soll;
        public float Ist;
        public float NachKalfaktor;
    }
}
