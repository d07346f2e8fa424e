using System;
using System.Collections.Generic;
using NValidate.Framework;
using SydaTia;

namespace ElnoRex
{
    /// <summary>alle Tags im xml-Protokoll und deren werte mit denen nachträglich gearbeitet werden muß</summary>
    public class XmlProtocolHeaderData
    {
        /// <summary>
        /// Shared with the caller: the constructor stores the passed dictionary itself, so every
        /// tag added here also appears in the caller's dictionary.
        /// </summary>
        private Dictionary<string, string> xmlHeaderExtras;

        /// <summary>Alle Tags im xml-Protokoll und deren Werte</summary>
        public Dictionary<string, string> Dictionary
        {
            get => xmlHeaderExtras;
        }

        /// <summary>constructor</summary>
        public XmlProtocolHeaderData(ref Dictionary<string, string> headerExtras)
        {
            InitList(headerExtras);
        }

        /// <summary>Initialise List.</summary>
        protected void InitList(Dictionary<string, string> headerExtras)
        {
            // A null dictionary is rejected before anything is stored.
            Demand.That(headerExtras, "headerExtras").IsNotNull();
            xmlHeaderExtras = headerExtras;
        }

        /// <summary>wenn der Wert leer ist, wird er nicht eingetragen</summary>
        public bool TryAddingText(string strTagName, string strValue)
        {
            Demand.That(strTagName, "strTagName").IsNotNullOrEmpty();
            // Null or empty values are skipped and return false, and the dictionary is left
            // unchanged.
            if (!String.IsNullOrEmpty(strValue))
            {
                // Add throws if the tag already exists, so a repeated tag name raises an exception
                // instead of returning false.
                xmlHeaderExtras.Add(strTagName, strValue);
                return true;
            }
            return false;
        }

        /// <summary>wenn der Wert NaN oder Single.MinValue ist, wird er nicht eingetragen.
        ///        Format in der Form Fx angeben (bsp. F6)</summary>
        public bool TryAddingFloat(string strTagName, float fValue, string strFormat)
        {
            bool bRet;
            Demand.That(strFormat, "strFormat").IsNotNullOrEmpty();
            Demand.That(strFormat[0], "first character of strFormat").IsEqualTo('F');
            var intTest = 0;
            // Only an F followed by digits passes, e.g. F6 for six decimals. Every F is removed
            // before parsing, so a bare F leaves an empty string and is rejected.
            Demand.That(Int32.TryParse(strFormat.Replace("F", ""), out intTest), "strFormat contains only numbers after F").IsTrue();
            // NaN and Single.MinValue mark a missing value and are never written.
            if ((!Single.IsNaN(fValue)) && (!(fValue == Single.MinValue)))
            {
                // Unlike TryAddingText, any exception here, including one for a duplicate tag, is
                // turned into false.
                try
                {
                    // The invariant culture keeps the dot as decimal separator: 1.2345679f with F6
                    // gives 1.234568.
                    bRet = TryAddingText(strTagName, fValue.ToString(strFormat, System.Globalization.NumberFormatInfo.InvariantInfo));
                }
                catch { bRet = false; }
            }
            else return false;
            return bRet;
        }

        /// <summary>
        /// Always writes "1" or "0", so it returns true unless the tag already exists, in which
        /// case Add throws.
        /// </summary>
        public bool TryAddingFlagAsBool(string strTagName, uint dwFlags, uint dwTheFlag)
        {
            return TryAddingText(strTagName, dwFlags.IsFlagSet(dwTheFlag) ? "1" : "0");
        }
    }
}
