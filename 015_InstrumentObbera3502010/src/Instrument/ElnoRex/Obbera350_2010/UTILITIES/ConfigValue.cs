/*
 * Pairs a float value with its Einheit; the constructor sets both together.
 */
namespace ElnoRex.Obbera350_2010
{
    public struct ConfigValue
    {
        public float fValue;
        public Einheit Unit;

        public ConfigValue(float pValue, Einheit pUnit)
        {
            fValue = pValue;
            Unit = pUnit;
        }
    }
}
