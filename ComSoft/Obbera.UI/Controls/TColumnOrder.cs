/*
 * Defines six sort kinds; every other name is an alias with the same value as one of them, so
 * aliases compare equal and ToString on such a value may give any name that shares it. Latest has
 * no alias.
 */
namespace Obbera.UI.Controls
{
    /// <summary>How a TDataList column sorts (several spellings from different versions are aliases).</summary>
    public enum TColumnOrder
    {
        None, Ascending, Descending, Numeric, Date, Latest,
        loNone = None, UNORDERED = None, Fix = None, osOrdinary = None,
        ASCENDING = Ascending, Asc = Ascending, Start = Ascending, Alphabet = Ascending, Text = Ascending, String = Ascending, STRING = Ascending,
        TypeString = Ascending, TEXT_COLUMN = Ascending, LIST_COLUMN = Ascending, Normal = Ascending, Custom = Ascending, osLeftJustified = Ascending,
        DESCENDING = Descending, Desc = Descending, End = Descending, TColumnOrderDescending = Descending,
        Number = Numeric, Integer = Numeric, INTEGER = Numeric, LONG = Numeric, TypeLong = Numeric, loNumber = Numeric, Float = Numeric,
        OrderAscendant_Number = Numeric,
        /// <summary>
        /// A member added after loDate without an explicit value would take Date + 1, which is
        /// Latest's value.
        /// </summary>
        DateTime = Date, DATE_COLUMN = Date, loDate = Date,
    }
}
