/*
 * Holds three fixed integer sizes, inlined into callers when compiled.
 */
namespace ElnoRex.Obbera560
{
    public class Const560
    {
        public const int CollectionSize = 4;
        public const int SizeOfHItem = 2;
        public const int SizeOneRefrigerant = 129;
    }
}
