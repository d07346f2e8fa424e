/*
 * Three device families, with explicit values 0, 1 and 2.
 */
namespace ElnoRex.Obbera350_2010
{
    public enum DeviceFamily
    {
        obbera350_2010 = 0,
        obbera324 = 1,
        obbera330_2010 = 2,
    }
}
