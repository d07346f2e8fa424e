namespace Obbera.Modul.Obbera350_2010
{
    /// <summary>Result of a module's Activate: NoAbort (0) means the module is active.</summary>
    internal enum DoCheckAbort
    {
        /// <summary>
        /// The only member. Its value 0 is the default of the enum.
        /// </summary>
        NoAbort = 0
    }
}
