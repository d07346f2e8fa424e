namespace Obbera.UI
{
    /// <summary>Colour scheme of the program (Office 2007 blue, silver, black, or the user's window colours).</summary>
    public enum ColorSchemeType
    {
        /// <summary>
        /// User takes the system colours in ColorScheme.
        /// </summary>
        Blue, Silver, Black, User,
    }
}
