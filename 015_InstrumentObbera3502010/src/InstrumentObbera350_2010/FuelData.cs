/*
 * Fuel settings record with current and default O2Bezug and CO2Max values; copying the struct
 * copies the Coeff and CoeffName array references, so both copies share the same arrays.
 */
namespace ElnoRex.Obbera350_2010
{
    public struct FuelData350_2010
    {
        public ushort ID;
        public string Name;
        public bool UserFuel;
        public int FuelType;
        public bool IsTestgas;
        public float O2Bezug;
        public float CO2Max;
        public float O2BezugDef;
        public float CO2MaxDef;
        public float[] Coeff;
        public string[] CoeffName;
        public bool Changed;
        public TLossCoeffType LossCoeffType;
        public bool IsActive;
        public bool IsParticleFuel;
    }
}
