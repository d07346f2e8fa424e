/*
 * Lists the input filters a text line can take; each extra spelling shares the value of a base
 * member, so it compares equal to that member.
 */
namespace Obbera.UI.Controls
{
    /// <summary>What a TEntryMask text line accepts (several spellings from different versions are aliases).</summary>
    public enum TEntryMaskFilter
    {
        /// <summary>
        /// Only these base members have distinct values, numbered from zero, so a switch needs one
        /// case per base member, and a case label for an alias would repeat one.
        /// </summary>
        None, Integer, SignedInteger, Float, Positive, Phone, EMail, AlphaNumeric, Printable, ReadOnly, ShowCurrent, DontShowCurrent,
        /// <summary>
        /// Every name on this line equals None, so a test for None also matches each of them.
        /// </summary>
        NONE = None, NoFilter = None, AllChars = None, TextFilter = None, TextFilter128 = None, Regex = None,
        INTEGER = Integer, Number = Integer, NumberOnly = Integer, NUMERIC = Integer, Numeric = Integer, NUMERIC_CHARS = Integer, SmokePumpNumber = Integer,
        POSITIVE_INTEGER = Integer, SIGNED_NUMERIC_CHARS = SignedInteger,
        FLOAT = Float, Floats = Float, Double = Float, Decimal = Float, DigitsDecimal = Float, DoubleInt = Float,
        PHONE = Phone, PHONE_NUMBER = Phone, EMAIL = EMail, EMAIL_ADDRESS = EMail,
        ALPHA_NUMERIC = AlphaNumeric, AlphaNumSpace = AlphaNumeric, UNPRINTABLE_ASCII = Printable,
    }
}
