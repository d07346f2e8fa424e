/*
 * Heating system kinds: fan burner, two atmospheric burner variants, condensing boiler.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_HEATING_SYSTEM : sbyte
    {
        FAN_BURNER = 0,
        ATMOSPHERIC_BURNER_ROOM_INDEPENDENT = 1,
        ATMOSPHERIC_BURNER_ROOM_DEPENDENT = 2,
        CONDENSING_BOILER = 3,
    }
}
