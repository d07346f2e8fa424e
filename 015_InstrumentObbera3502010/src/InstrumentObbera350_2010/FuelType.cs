/*
 * Fuel categories Oil, Gas and Solid numbered 0 to 2, with -1 for undefined.
 */
namespace ElnoRex.Obbera350_2010
{
    enum FuelType
    {
        Undefined = -1,
        Oil,
        Gas,
        Solid
    }
}
