/*
 * Carries one fuel's description. Each numeric parameter is held twice, as a float and as a String
 * beside it, and nothing in the struct keeps the two in step.
 */
using System;

namespace ElnoRex.Obbera330General
{
    public struct FuelData
    {
        public String Name;
        public bool UserFuel;
        public bool IsParticleFuel;
        public Int32 FuelType;
        public bool IsTestgas;
        public float fCO2max;
        public String strCO2max;
        public float fO2Bezug;
        public String strO2Bezug;
        public float fVAG;
        public String strVAG;
        public float fHu;
        public String strHu;
        public float fVLmin;
        public String strVLmin;
        public float fH2O;
        public String strH2O;
        public float fQA1;
        public String strQA1;
        public float fQA2;
        public String strQA2;
        public float fQA3;
        public String strQA3;
        public float fQA4;
        public String strQA4;
        public float fQA5;
        public String strQA5;
        public float fQA6;
        public String strQA6;
        public float fQA7;
        public String strQA7;
        public float fQA8;
        public String strQA8;
        public float fQA9;
        public String strQA9;
        public float fQA10;
        public String strQA10;
        /// <summary>
        /// FuelID and FuelType are separate Int32 fields; default(FuelData), which
        /// Obbera330General.GetActualFuelData returns as its placeholder, has both at zero and
        /// every string null.
        /// </summary>
        public Int32 FuelID;
        public bool Changed;
    }
}
