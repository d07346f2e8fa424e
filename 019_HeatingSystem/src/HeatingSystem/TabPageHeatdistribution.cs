/*
 * Provides the data-entry tab for the heat distribution form by reusing TabPageDataEntry; it
 * changes only the tab's Tag and sets the form number to 2011. SetFormular uses that number to
 * pick the XML template. Because the number is neither 2000 nor 2020, zoom changes on this tab are
 * not stored in config and no automatic note is added. State passes through the base value.
 */
using SydaTia;
using DalmeRex;
using System.Resources;
using System;

namespace Obbera.Modul.HeatingSystem
{
    class TabPageHeatdistribution : TabPageDataEntry
    {
        private Database m_database;
        private ResourceManager m_rm;
        private ProgramType m_programType;
        private string m_strSystemID;

        public TabPageHeatdistribution(Database database, ResourceManager rm, string strSystemID, ProgramType programType)
            : base(database, rm, strSystemID, programType)
        {
            m_database = database;
            m_rm = rm;
            m_strSystemID = strSystemID;
            m_programType = programType;
            Tag = "HeatdistributionHeatingcheck";
            // Set after the base constructor has assigned its default of 1000, and before Init
            // triggers SetFormular, which reads it.
            FormularID = 2011;
        }

        public override void Init()
        {
            base.Init();

            // Form resizing
            TabPage.Resize += this.OnResizePage;
            OnResizePage(this, EventArgs.Empty);
        }

        private void OnResizePage(object sender, EventArgs e)
        {
        }

        public override HeatingcheckState State
        {
            get { return base.State; }
        }
    }
}
