/*
 * Declares the enums the heating-check module shares: bit-flag sets for ribbon groups and
 * page-navigation buttons, which can be OR-combined, a three-value check state, and the list of
 * user actions.
 */
using Infragistics.Win;
using Infragistics.Win.Printing;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Messages;

namespace Obbera.Modul.HeatingSystem
{
    [Flags]
    enum HeatingcheckRibbonGroup : uint
    {
        /// <summary>
        /// None is the empty combination, so test members with a bitwise AND rather than equality.
        /// </summary>
        None = 0x0,
        Data = 0x1,
        Page = 0x2,
        ZoomDataEntry = 0x4,
        ZoomReport = 0x80,
        Output = 0x10,
        Hints = 0x20
    }

    [Flags]
    enum HeatingcheckPages : uint
    {
        None = 0x0,
        PrevPage = 0x1,
        NextPage = 0x2
    }

    enum HeatingcheckState
    {
        Empty = 0,
        Error = 1,
        OK = 2
    }

    enum HeatingcheckAction
    {
        PrevPage,
        NextPage,
        Print,
        PDF,
        ZoomInReport,
        ZoomOutReport,
        ReadMeasurement,
        ReadDevice
    }
}
