/*
 * Kinds of change-list entry, stored as sbyte values 0 to 4.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_CHANGELIST_CHANGES : sbyte
    {
        MODIFIED = 0,
        ADDED = 1,
        REMOVED = 2,
        CLEANED = 3,
        PRE_POST_CAT = 4,
    }
}
