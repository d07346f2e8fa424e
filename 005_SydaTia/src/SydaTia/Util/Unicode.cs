using System.Globalization;
using System.Text;

namespace SydaTia
{
    /// <summary>Makes texts of the instruments (units, idents, channels) displayable.</summary>
    public static class Unicode
    {
        /// <summary>
        /// Position equals digit. ¹ ² ³ are Latin-1 code points (U+00B9, U+00B2, U+00B3) and the
        /// rest sit in the U+2070 block, so lookup uses the index, not arithmetic on code points.
        /// </summary>
        private const string Superscripts = "\u2070\u00b9\u00b2\u00b3\u2074\u2075\u2076\u2077\u2078\u2079";
        private const string Subscripts = "\u2080\u2081\u2082\u2083\u2084\u2085\u2086\u2087\u2088\u2089";

        /// <summary>Removes control and formatting characters that are not shown.</summary>
        public static string VisibleChars(string text)
        {
            if (text == null)
                return string.Empty;
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (!char.IsControl(c) && char.GetUnicodeCategory(c) != UnicodeCategory.Format)
                    result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>As VisibleChars, and also writes super- and subscript digits as plain digits (for files and column captions).</summary>
        public static string VisibleCharsAlways(string text)
        {
            StringBuilder result = new StringBuilder(VisibleChars(text));
            for (int i = 0; i < result.Length; i++)
            {
                // For example, "m³" becomes "m3" and "CO₂" becomes "CO2". A null text already
                // became empty in VisibleChars.
                int digit = Superscripts.IndexOf(result[i]);
                if (digit < 0)
                    digit = Subscripts.IndexOf(result[i]);
                if (digit >= 0)
                    result[i] = (char)('0' + digit);
            }
            return result.ToString();
        }
    }
}
