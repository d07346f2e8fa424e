/*
 * Own and partner before/after categories, given explicit values 0 to 3.
 */
namespace ElnoRex.Obbera350_2010
{
    public enum BeforeAfterCat
    {
        Before = 0,
        After = 1,
        PartnerBefore = 2,
        PartnerAfter = 3,
    }
}
