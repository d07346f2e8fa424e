namespace Obbera.UI.Controls
{
    /// <summary>The module progress (Value of Maximum, ShowPercent) under the name some tab pages use.</summary>
    public class ProgressEventArgs : Obbera.Modul.ProgressEventArgs
    {
    }
}
