/*
 * Provides the data-entry tab for the building form by reusing TabPageDataEntry; it changes only
 * the tab's Tag and sets the form number to 2000. SetFormular uses that number to pick the XML
 * template, and it also makes the base class store zoom changes in the config. State simply passes
 * through the base value.
 */
using SydaTia;
using DalmeRex;
using System.Resources;
using System;

namespace Obbera.Modul.HeatingSystem
{
    class TabPageBuilding : TabPageDataEntry
    {
        private Database m_database;
        private ResourceManager m_rm;
        private ProgramType m_programType;
        private string m_strSystemID;

        public TabPageBuilding(Database database, ResourceManager rm, string strSystemID, ProgramType programType)
            : base(database, rm, strSystemID, programType)
        {
            m_database = database;
            m_rm = rm;
            m_strSystemID = strSystemID;
            m_programType = programType;
            Tag = "BuildingHeatingcheck";
            // Set after the base constructor has assigned its default of 1000, and before Init
            // triggers SetFormular, which reads it.
            FormularID = 2000;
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
