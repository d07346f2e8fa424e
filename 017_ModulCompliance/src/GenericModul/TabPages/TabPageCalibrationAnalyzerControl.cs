/*
 * Provides a tab page whose only set-up is its localized caption. The constructor keeps the
 * resource manager, and Init sets the tab text from "Tab.DeviceControl.Text", so the caption is
 * set only when Init is called.
 */
using System;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using ElnoRex;
using BrateVan;
using Obbera.UI.Controls;
using Obbera.UI.Dialogs;
using Obbera.UI.Errors;
using Obbera.UI.Graph;
namespace Obbera.Modul.Compliance.TabPages
{
    /// <summary>
    /// Summary description for TabPageCalibrationAnalyzerControl.
    /// </summary>
    public class TabPageCalibrationAnalyzerControl : UltraTab
    {
        /// <summary>
        /// Resource manager for text translation.
        /// </summary>
        private System.Resources.ResourceManager _rm;


        public TabPageCalibrationAnalyzerControl(Database database, ResourceManager rm)
        {
            _rm = rm;
        }
        public void Init()
        {
            Text = Localize.GetText(_rm, "Tab.DeviceControl.Text");
        }


        private void OnResizePage(object sender, EventArgs e)
        {

        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
        }

    }
}
