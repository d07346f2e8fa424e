/*
 * View styles, digits, analog or graphics, numbered 0 to 2.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_VIEWTYPE : sbyte
    {
        VIEW_DIGITS = 0,
        VIEW_ANALOG = 1,
        VIEW_GRAPHICS = 2,
    }
}
