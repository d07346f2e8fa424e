/*
 * Byte-sized section codes: 0 for NO_ERROR and 12 for BUFFER_FUNCTION.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_SECTION : byte
    {
        NO_ERROR = 0,
        BUFFER_FUNCTION = 12,
    }
}
