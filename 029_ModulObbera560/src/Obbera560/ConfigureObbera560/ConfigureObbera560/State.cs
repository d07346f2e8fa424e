namespace Obbera.Modul.Obbera560
{
    /// <summary>Connection state of the 560 while the configure module polls it.</summary>
    internal enum State
    {
        /// <summary>
        /// first member, so Off is the value of an unset State
        /// </summary>
        Off,
        PowerDown,
        InvalidState,
        Active
    }
}
