namespace Obbera.UI.Controls
{
    /// <summary>How a TDataList date column shows its values (in the current culture).</summary>
    public enum TDateFormat
    {
        /// <summary>
        /// Every other name is an alias of these two values. A switch can only list DateTime and
        /// Date, and ToString of an alias need not return the alias name.
        /// </summary>
        DateTime, Date,
        ShortDateTime = DateTime, DateShortTimeShort = DateTime, Medium = DateTime, DE = DateTime, EN = DateTime, GER = DateTime,
        DD_MM_YYYY = Date,
    }
}
