/*
 * Device type codes 0 to 3, with -1 for an unknown type.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_DEVICETYPES : sbyte
    {
        E_TYPE_T350_CU = 0,
        E_TYPE_T350_BOX = 1,
        E_TYPE_T350_ANALOG = 2,
        E_TYPE_T330 = 3,
        E_TYPE_UNKNOWN = -1,
    }
}
