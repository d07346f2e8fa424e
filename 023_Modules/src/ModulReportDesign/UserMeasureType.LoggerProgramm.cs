using SydaTia;

namespace Obbera.Modul.ReportDesign
{
	public partial class UserMeasureType
	{
		/// <summary>
		/// Shows the logger programme of the actual (user) measure type as the instrument's settings store it in the configuration.
		/// </summary>
		private void UpdateLoggerProgramm()
		{
			// Clearing comes first so an unselected tab or a system measure type shows no stale
			// lines.
			m_displayLoggerProgramm.Clear();
			// The configuration is read only while this tab is selected.
			if (!m_tabPageLoggerProgramm.Tab.Selected)
			{
				return;
			}
			if (m_iMeasureType < 10000)
			{
				// System-Messtypen haben kein Benutzer-Loggerprogramm
				m_panelLoggerProgramm.Hide();
				m_infoLoggerProgramm.Show();
				return;
			}
			m_infoLoggerProgramm.Hide();
			m_panelLoggerProgramm.Show();

			DalmeRex.Config config = new DalmeRex.Config(m_database);
			string strID = m_iMeasureType.ToString();
			// Both instruments may apply; each adds its own section, read under a different key.
			if (config.IsObbera330)
			{
				AddLoggerProgramm("CategoryObbera335", FillFromXML330(config.getValueLongMachine("UserMeasPgm." + strID, string.Empty)));
			}
			if (config.IsObbera350)
			{
				AddLoggerProgramm("CategoryObbera350", FillFromXML350(config.getValueLongMachine("UserMeasPgm.350." + strID, string.Empty)));
			}

			// Online-Phasen (Obbera 350)
			OnlineLoggerPhase[] phases = FillFromXMLOnline(config.getValueLongMachine("UserMeasPgm.Online." + strID, string.Empty));
			// Phases are numbered from 1. A phase without a description is skipped but still
			// counted, so the numbers can have gaps.
			for (int i = 0; i < phases.Length; i++)
			{
				if (phases[i].Description != null)
				{
					m_displayLoggerProgramm.AddLine((i + 1).ToString() + ". " + phases[i].Description,
						phases[i].Duration.ToString(), Localize.GetText(m_rm, "Unit.Seconds.Text"));
				}
			}
		}

		/// <summary>
		/// Shows the programme of one instrument (a tab of DefinePgm each) under the instrument's name.
		/// </summary>
		private void AddLoggerProgramm(string instrument, FieldList list)
		{
			m_displayLoggerProgramm.AddLine(Localize.GetText(m_rm, instrument), string.Empty);
			for (int i = 0; i < list.Count; i++)
			{
				string strName = list.GetFieldName(i);
				// Start, Stop and empty values are left out. Each other label comes from the
				// resource key "Label.<name>.Text".
				if (strName != "Start" && strName != "Stop" && list.GetField(i).Length > 0)
				{
					m_displayLoggerProgramm.AddLine(Localize.GetText(m_rm, "Label." + strName + ".Text"), list.GetField(i));
				}
			}
		}
	}
}
