/*
 * Provides a display-order tab that keeps only the resource manager from its constructor and sets
 * its caption from a localized resource when Init is called; its event handlers do nothing and are
 * not wired.
 */
using System;
using System.Windows.Forms;
using System.Resources;

using Infragistics.Win.UltraWinTabControl;

using ObberaD = DalmeRex;
using SydaTia;

namespace Obbera.Modul.Compliance.TabPages
{
    public class TabPageCalibrationOrder : UltraTab
    {
        private ResourceManager _rm;

        public TabPageCalibrationOrder(ObberaD.Database database, ResourceManager rm)
        {
            _rm = rm;
        }

        public void Init()
        {
            this.Text = Localize.GetText(_rm, "Tab.DisplayOrder.Text");
        }
        #region EVENTS

        private void OnResizePage(object sender, EventArgs e)
        {
        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
        }
        #endregion
    }
}
