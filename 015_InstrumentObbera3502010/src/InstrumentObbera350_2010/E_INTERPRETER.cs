/*
 * Byte, Word, DWord and Text choices, int-backed and numbered 0 to 3 by default.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_INTERPRETER
    {
        Byte,
        Word,
        DWord,
        Text,
    }
}
