using System;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win;
using BrateVan;
using DalmeRex;
using SydaTia;

namespace Obbera.Modul.HeatingSystem 
{
	/// <summary>
	/// Represents the remark tab page within the heating system check dialog.
	/// </summary>
	internal class TabPageRemarks : TabPageDataEntry
	{
		// Internal members
		private Database					m_database;
		private ResourceManager				m_rm;
		private ProgramType					m_programType;
		private string						m_strSystemDataID;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="database">Database object</param>
		/// <param name="rm">ResourceManager object</param>
		/// <param name="strSystemID">System ID</param>
		/// <param name="programType">Program type</param>
		public TabPageRemarks(Database database, ResourceManager rm, string strSystemID, ProgramType programType) : base(database, rm, strSystemID, programType)
		{
			m_database = database;
			m_rm = rm;
			// Stays empty until the SystemDataID setter is called.
			m_strSystemDataID = String.Empty;
			m_programType = programType;

			// Set tag
			this.Tag = "RemarksHeatingcheck";

			this.FormularID = 2020;
		}
		/// <summary> 
		/// Initialize tab page.
		/// </summary>
		public override void	Init()
		{
			// Basic init
			base.Init();

			// Get event when buttons pressed
			m_formEditControl.FormButtonClicked += new FormButtonEventHandler(OnFormButtonClicked);

			// Get event whenever page resizes
			TabPage.Resize += new EventHandler(OnResizePage);

			// Initial resize
			OnResizePage(this, EventArgs.Empty);
		}

		/// <summary>
		/// Occurs when the page is being resized.
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Eventargs</param>
		private void OnResizePage(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// Get the state of the page.
		/// </summary>
        public override HeatingcheckState State
		{
			get
			{
				return base.State;
			}
		}

		/// <summary>
		/// Set the system data ID.
		/// </summary>
        public override string SystemDataID
		{
			set
			{
				// The base class gets the value too, so its own form handling works on the same
				// record.
				base.SystemDataID = value;
				m_strSystemDataID = value; 
			}
		}
		
		/// <summary>
		/// Occurs when buttons are clicked.
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Eventargs</param>
		private void OnFormButtonClicked(object sender, BrateVan.FormButtonEventArgs e)
		{
			// SaveConfig runs first so the current form entries are stored before the record is
			// read, changed and written back. TagInspektion is then set to today's date in the
			// current culture's short date format, and SetFormular and ShowState reload the
			// display from the stored data.
			if (e.ButtonID == "ButtonHeute")
			{
				// Save data first
				SaveConfig();
				
				// Get old list
				SystemData sysData = new SystemData(m_database);
				FieldList addAttrs = new FieldList();
				sysData.GetSystemData(m_strSystemDataID, addAttrs);

				// Set tag without asking
				addAttrs.SetField("TagInspektion", DateTime.Today.ToString("d")); 

				// Save in database
				sysData.SetSystemData(m_strSystemDataID, addAttrs);

				// OK, everything worked well - we have to refresh
				SetFormular();
				ShowState();
			}
		}
	}
}
