/*
 * Removal scope, single entry, content, all, or box data, as 0 to 3.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_REMOVEOPERATION : sbyte
    {
        REMOVE_SINGLE = 0,
        REMOVE_CONTENT = 1,
        REMOVE_ALL = 2,
        REMOVE_BOX_DATA = 3,
    }
}
