/*
 * Signed-byte application kind. The value -1 means none, and APPLICATION_NUM_OF counts the three
 * real kinds.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_APPLICATION : sbyte
    {
        APPLICATION_NONE = -1,
        APPLICATION_BURNER = 0,
        APPLICATION_ENGINE_1 = 1,
        APPLICATION_ENGINE_2 = 2,
        APPLICATION_NUM_OF = 3,
    }
}
