namespace ElnoRex.Obbera350_2010
{
    /// <summary>Maps the instrument's measurement types to the program's global measure type numbers (report templates
    /// "MeasureData.&lt;type&gt;"): 3000 + measurement type, 3300 + programme print id, 3400 + fuel type, 3500 + particle text.</summary>
    internal class MeasTypeTranslator
    {
        public int GetGlobalMeasTypeId(E_MEAS_TYPE measType)
        {
            // Negative types wrap into 128..255, e.g. -1 gives 3255, so these ids stay within
            // 3000..3255.
            return 3000 + unchecked((byte)measType);
        }

        public int GetGlobalMeasTypeId(E_MEASPROG_PRINT_ID printId)
        {
            return 3300 + unchecked((byte)printId);
        }

        public int GetGlobalMeasTypeId(FuelType fuelType)
        {
            // An undefined fuel falls back to the id of MEAS_HZG_CHK_FRANCE, 3000 plus that type's
            // byte.
            return fuelType == FuelType.Undefined ? GetGlobalMeasTypeId(E_MEAS_TYPE.MEAS_HZG_CHK_FRANCE) : 3400 + (int)fuelType;
        }

        public int GetGlobalMeasTypeId(NoFloat particleText)
        {
            return 3500 + unchecked((byte)particleText.AssociateText);
        }
    }
}
