using System.IO;

namespace SydaTia
{
    /// <summary>Checks texts against the character sets of the instruments and their printers.</summary>
    public static class CharsetChecker
    {
        /// <summary>
        /// Extra characters, besides ASCII letters and digits, that IsPrintableWithObberaPrinters
        /// accepts. The constant is public, so callers can show users the same list.
        /// </summary>
        public const string PRINTABLE_SPECIAL_CHARS = " !\"#$%&'()*+,-./:;<=>?@_";
        private const string Code93SpecialChars = " -.$/+%";

        /// <summary>True when every character can be written in Code 93 (A-Z, 0-9, - . space $ / + %), lower case letters only when allowed.</summary>
        public static bool IsValidCode93(string text, bool bAllowLowerCase)
        {
            // An empty text has no invalid character and passes. A null text makes foreach throw.
            foreach (char c in text)
            {
                // The ranges are ordinal, so 'Ä' or 'é' fail even though char.IsLetter would
                // accept them.
                bool valid = (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || Code93SpecialChars.IndexOf(c) >= 0
                    || (bAllowLowerCase && c >= 'a' && c <= 'z');
                if (!valid)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike IsValidCode93, this accepts both letter cases. Empty passes; null throws.
        /// </summary>
        public static bool IsPrintableWithObberaPrinters(string text)
        {
            foreach (char c in text)
            {
                bool valid = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || PRINTABLE_SPECIAL_CHARS.IndexOf(c) >= 0;
                if (!valid)
                    return false;
            }
            return true;
        }

        /// <summary>Replaces the characters a file name may not hold by '_'.</summary>
        public static string MakeValidPath(string fileName)
        {
            // The set depends on the platform: Windows bans characters such as ':' and '*', while
            // Unix bans only '/' and '\0'. Separators are replaced too, so pass a bare name:
            // "a/b:c" becomes "a_b_c" on Windows.
            foreach (char c in Path.GetInvalidFileNameChars())
                fileName = fileName.Replace(c, '_');
            return fileName;
        }
    }
}
