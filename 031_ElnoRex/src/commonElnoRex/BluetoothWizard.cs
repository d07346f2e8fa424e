/*
 * Lists the Bluetooth connection states used in this namespace, numbered 0 to 3 in declaration
 * order.
 */
using SydaTia;
using Infragistics.Win.UltraWinToolbars;
using wcl;
using NValidate;
using Obbera;
using System.Windows.Forms;
using ElnoRex.DataAccess;
using ElnoRex.Base;
using Infragistics.Win;

namespace ElnoRex.BluetoothWizard
{
    internal enum BTConnectionState
    {
        /// <summary>
        /// Value 0, so a default-initialised state field reads as Disconnected.
        /// </summary>
        Disconnected,
        Starting,
        Pairing,
        Connected
    }
}
