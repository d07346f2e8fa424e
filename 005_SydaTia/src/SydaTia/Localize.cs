using System.Globalization;
using System.Resources;

namespace SydaTia
{
    /// <summary>Language of the texts, location (country) and number/date format of the program.</summary>
    public static class Localize
    {
        /// <summary>
        /// Both values are taken once, when the class is first used; later culture changes reach
        /// them only through the setters.
        /// </summary>
        private static CultureInfo s_language = Specific(CultureInfo.CurrentUICulture);
        private static CultureInfo s_location = Specific(CultureInfo.CurrentCulture);

        // a country's culture: the invariant one (a process without a locale, e.g. LANG=C) counts as en-US
        private static CultureInfo Specific(CultureInfo culture)
        {
            if (culture.Equals(CultureInfo.InvariantCulture))
                return CultureInfo.CreateSpecificCulture("en-US");
            // A neutral (language-only) culture is replaced by its default country culture.
            return culture.IsNeutralCulture ? CultureInfo.CreateSpecificCulture(culture.Name) : culture;
        }

        public static CultureInfo Language
        {
            get { return s_language; }
            set { s_language = value; }
        }

        public static CultureInfo Location
        {
            get { return s_location; }
            set { s_location = value; }
        }

        public static CultureInfo Format
        {
            // Unlike Language and Location, this is read from the current culture on every call.
            get { return Specific(CultureInfo.CurrentCulture); }
        }

        /// <summary>File name prefix of the data entry forms of the current location ("E" + LCID in 6 digits).</summary>
        public static string DataEntryFormPrefix
        {
            // en-US (LCID 1033) gives "E001033".
            get { return "E" + Location.LCID.ToString().PadLeft(6, '0'); }
        }

        public static string GetText(ResourceManager rm, string key)
        {
            string text = null;
            try
            {
                text = rm.GetString(key, Language);
            }
            catch (MissingManifestResourceException)
            {
            }
            // A missing resource set or key yields the key itself, so an untranslated text shows
            // its key.
            return text ?? key;
        }
    }
}
