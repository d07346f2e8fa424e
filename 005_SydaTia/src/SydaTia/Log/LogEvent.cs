/*
 * Handler signature for log entries; it receives the sender and a LogEventArgs.
 */
namespace SydaTia.Log
{
    public delegate void LogEvent(object sender, LogEventArgs e);
}
