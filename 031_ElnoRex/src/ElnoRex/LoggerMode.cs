namespace ElnoRex
{
    /// <summary>State of a data logger (175/176 2010).</summary>
    public enum LoggerMode
    {
        WAIT,
        RECORD,
        THERMOMETER,
        END,
        LOW_BATTERY,
        RESET,
        /// <summary>
        /// Aliases share values: Start equals WAIT, but Wait equals END.
        /// </summary>
        Start = WAIT,
        Measure = RECORD,
        Wait = END,
        Battery = LOW_BATTERY,
    }
}
