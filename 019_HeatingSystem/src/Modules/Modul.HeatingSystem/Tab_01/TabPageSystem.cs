/*
 * Declares the handler signature for a system-finished event: the sender plus
 * SystemFinishedEventArgs.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.Modul.HeatingSystem
{
    delegate void SystemFinishedEventHandler(object sender, SystemFinishedEventArgs finishEvent);
}
