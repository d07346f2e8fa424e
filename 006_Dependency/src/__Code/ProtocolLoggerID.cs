namespace ElnoRex.Obbera330Factory
{
    /// <summary>Which caller's communication log a 330-family driver writes to.</summary>
    public enum ProtocolLoggerID
    {
        /// <summary>
        /// The value the three-argument CreateInstance overloads pass.
        /// </summary>
        Default,
        StateMachineView,
    }
}
