/*
 * Lists the display modes of a view, stored as signed bytes.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum VIEWTYPE : sbyte
    {
        VIEW_DIGITS = 0x0,
        VIEW_ANALOG = 0x1,
        VIEW_GRAPHICS = 0x2
    }
}
