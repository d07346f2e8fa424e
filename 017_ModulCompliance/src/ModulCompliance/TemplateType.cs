namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Report template types of the compliance modul
    /// </summary>
    internal enum TemplateType
    {
        /// <summary>
        /// The value is the template type number itself, so it must not be changed.
        /// </summary>
        TestReportCombustion = 3030,
    }
}
