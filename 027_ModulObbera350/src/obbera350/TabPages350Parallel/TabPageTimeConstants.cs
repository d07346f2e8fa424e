/*
 * Builds a tab page that edits three timing values of a ConfigObbera350Parallel object through a
 * TEntryMask of numeric up-down lines. Init must run before SetConnection or SaveConstants, since
 * both use the config it stores. Init fills the mask from the config through a FieldList keyed by
 * field names and hooks SaveConstants to the mask's TextChanged. SaveConstants reads the mask back
 * and writes each parsed value to the config.
 */
using System;
using System.Windows.Forms;
using System.Resources;


using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
    using ElnoRex;
    using ModulInterface = Obbera.Modul;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
	/// <summary>
	/// Klasse für die Reiterkarte (Zeitkonstanten).
	/// </summary>
	internal class TabPageTimeConstants : TabPageObbera350Parallel
	{
		#region private Members
		
		private System.Resources.ResourceManager m_rm = null;
		private ProgramType m_programType;
		private Database m_database = null;
		
		private ConfigObbera350Parallel m_configObbera350Parallel = null;

		/// <summary>
		/// Created in Init and null until then.
		/// </summary>
		TEntryMask			m_entryConstants = null;
		
		#endregion

		#region public Members

		#endregion
				
		#region Constructor/Destructor

		public TabPageTimeConstants(ResourceManager rm, ProgramType programType, Database database)
		{
			m_rm = rm;
			m_programType = programType;
			m_database = database;
			Tag = "TimeConstants";
		}
		
		#endregion
		
		#region public methods

		public override void Init(ConfigObbera350Parallel configObbera350Parallel)
		{
			m_configObbera350Parallel = configObbera350Parallel;

			TabPage.AutoScroll = true;
			//---------------
			m_entryConstants = new TEntryMask();
			m_entryConstants.Left = 10;
			m_entryConstants.Top = 20;
			//---------------
            m_entryConstants.AddLineNumericUpDownLabel(
				Localize.GetText(m_rm, "Label.TimeFreshAir.Text"), "TimeFreshAir",
				80, 120, 3600, "UnitSec", 100);
			// The key given here must match the FieldList keys filled below and read in
			// SaveConstants.
			m_entryConstants.AddLineNumericUpDownLabel(
				Localize.GetText(m_rm, "Label.TimeRestartPump.Text"), "TimeRestartPump",
				80, 5, 600, "UnitSec", 100);
			m_entryConstants.AddLineNumericUpDownLabel(
				Localize.GetText(m_rm, "Label.TimeCompare.Text"), "TimeCompare",
				80, 5, 600, "UnitSec", 100);
			//---------------
			//---
			FieldList mask = new FieldList();
			//---
			mask.AddField("TimeFreshAir", m_configObbera350Parallel.TimeFreshAir.ToString());
			mask.AddField("TimeRestartPump", m_configObbera350Parallel.TimeRestartPump.ToString());
			mask.AddField("TimeCompare", m_configObbera350Parallel.TimeCompare.ToString());
			//---
			mask.AddField("UnitSec", Unit.GetUnitName("Seconds"));
			//---
			//---------------
			m_entryConstants.Fill(mask);
			// Subscribed after Fill, so text changes raised while filling do not reach
			// SaveConstants.
			m_entryConstants.TextChanged +=new EventHandler(SaveConstants);
			//---------------
			TabPage.Controls.Add(m_entryConstants);
		}
		
		public override void SetConnection(bool bConnected)
		{
			// Checked before the connection state, so outside expert mode the page stays hidden
			// whatever bConnected is.
			if (!m_configObbera350Parallel.ExpertMode)
			{
				Visible = false;
				return;
			}
			this.Enabled = bConnected;
		}

		#endregion

		#region privat methods
		private void SaveConstants(object sender, EventArgs e)
		{
            FieldList mask = new FieldList();
			m_entryConstants.Read(mask);

			// Each value is parsed in its own try block, so an empty or non-numeric entry such as
			// "abc" for TimeRestartPump leaves only that config value unchanged while the others
			// still update.
			try
			{m_configObbera350Parallel.TimeFreshAir = int.Parse(mask.GetField("TimeFreshAir"));}
			catch
			{}
			try
			{m_configObbera350Parallel.TimeRestartPump = int.Parse(mask.GetField("TimeRestartPump"));}
			catch
			{}
			try
			{m_configObbera350Parallel.TimeCompare = int.Parse(mask.GetField("TimeCompare"));}
			catch
			{}
		}
		#endregion
	}
}
