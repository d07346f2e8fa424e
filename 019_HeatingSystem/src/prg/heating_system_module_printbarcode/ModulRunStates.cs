namespace Obbera.Modul.HeatingSystem
{
    /// <summary>
    /// Return values of Activate: 0 means the module runs.
    /// </summary>
    enum ModulRunStates
    {
        /// <summary>
        /// Keep at 0, since Activate's callers read this value as running.
        /// </summary>
        RunningEntry = 0
    }
}
