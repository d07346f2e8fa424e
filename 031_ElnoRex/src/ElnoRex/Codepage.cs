/*
 * Converts between strings and the instruments' fixed-size byte fields. Decoding stops at the
 * first zero byte, and an unusable code page number falls back to code page 28591 instead of
 * throwing.
 */
using System.Text;

namespace ElnoRex
{
    /// <summary>Text conversion between the instruments' zero-padded code page byte fields and strings.</summary>
    public static class Codepage
    {
        private static Encoding GetEncoding(int iCodepage)
        {
            try { return Encoding.GetEncoding(iCodepage); }
            catch (System.Exception) { return Encoding.GetEncoding(28591); }
        }

        public static string AsciiToString(byte[] abyText, int iCodepage)
        {
            // Example: the bytes 41 42 00 43 decode to "AB". When there is no zero byte, the whole
            // array is decoded.
            int iLength = System.Array.IndexOf(abyText, (byte)0);
            return GetEncoding(iCodepage).GetString(abyText, 0, iLength < 0 ? abyText.Length : iLength);
        }

        public static byte[] StringToAscii(string strText, int iCodepage)
        {
            return GetEncoding(iCodepage).GetBytes(strText);
        }

        public static string CP437ToString(byte[] abyText)
        {
            return AsciiToString(abyText, 437);
        }

        public static byte[] StringToCP437(string strText)
        {
            return StringToAscii(strText, 437);
        }

        public static string UnicodeToString(byte[] abyText)
        {
            string strText = Encoding.Unicode.GetString(abyText);
            // The whole array is first decoded as UTF-16, and the text is then cut at the first
            // null character.
            int iEnd = strText.IndexOf('\0');
            return iEnd < 0 ? strText : strText.Substring(0, iEnd);
        }
    }
}
