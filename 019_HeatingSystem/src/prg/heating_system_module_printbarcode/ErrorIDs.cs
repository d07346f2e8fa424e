namespace Obbera.Modul.HeatingSystem
{
    /// <summary>
    /// Message numbers of the barcode printing (texts Error.NNNNN in the module's resources).
    /// </summary>
    enum ErrorIDs
    {
        /// <summary>
        /// Numbers are consecutive; changing one detaches it from its resource text.
        /// </summary>
        ErrorFilterNothingFound = 11080,
        ErrorCreatingPrintPage = 11081,
        CancelPrintPage = 11082
    }
}
