/*
 * Builds the online tab, with a scrolling 500 by 500 panel at (10, 100) that holds six display
 * fields. Each field starts with the value "-" and a fixed unit. By index these are O2 percent,
 * CO, NO and NO2 in ppm, cell temperature in °F and flow in l/min. The constructor only stores the
 * resource manager, database and program type, and Init then creates the controls and sets the tab
 * text.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;

using Infragistics.Win.UltraWinTabControl;

using Obbera;
using DalmeRex;
using SydaTia;
using Obbera.UI.Controls;

namespace Obbera.Modul.Compliance
{
    class TabPageOnline : UltraTab
    {
        #region Fields

        private ResourceManager _rm;
        private Database _database;
        private ProgramType _programType;

        private System.Windows.Forms.Panel _panelDisplay;
        private TDisplayField[] _displayFields;

        #endregion // Fields

        #region Interface

        public TabPageOnline(MeasureData measureData, Database database, ProgramType programtype)
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", this.GetType().Assembly);
            _database = database;
            _programType = programtype;
        }

        public void Init()
        {
            Text = Localize.GetText(_rm, "Tab.Online.Text");

            _panelDisplay = new Panel();
            _panelDisplay.AutoScroll = true;
            _panelDisplay.BackColor = Color.Transparent;
            _panelDisplay.Top = 100;
            _panelDisplay.Left = 10;
            _panelDisplay.Width = 500;
            _panelDisplay.Height = 500;
            TabPage.Controls.Add(_panelDisplay);

            // The array length fixes the number of fields, and the index order below sets which
            // unit each field shows.
            _displayFields = new TDisplayField[6];

            for (int i=0; i<_displayFields.Length; i++)
            {
                // Fields are added to the panel in index order; no positions are assigned here.
                _displayFields[i] = new TDisplayField();
                _panelDisplay.Controls.Add(_displayFields[i]);
            }

            _displayFields[0].Unit = "% O2";
            _displayFields[0].Value = "-";
            _displayFields[1].Unit = "ppm CO";
            _displayFields[1].Value = "-";
            _displayFields[2].Unit = "ppm NO";
            _displayFields[2].Value = "-";
            _displayFields[3].Unit = "ppm NO2";
            _displayFields[3].Value = "-";
            _displayFields[4].Unit = "°F CellTemp";
            _displayFields[4].Value = "-";
            _displayFields[5].Unit = "l/min Flow";
            _displayFields[5].Value = "-";

        }
        #endregion // Interface
    }
}
