namespace Obbera.Mobile
{
    /// <summary>Direction of a synchronisation.</summary>
    public enum Mode
    {
        /// <summary>
        /// Carried in ProgressEventArgs, so one handler can tell fetching from sending.
        /// </summary>
        Get,
        Send
    }
}
