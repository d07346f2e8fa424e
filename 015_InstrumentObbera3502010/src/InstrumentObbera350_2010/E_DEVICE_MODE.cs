/*
 * Device operating modes, normal, test or slave, as sbyte 0 to 2.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_DEVICE_MODE : sbyte
    {
        NORMAL = 0,
        TEST = 1,
        SLAVE = 2,
    }
}
