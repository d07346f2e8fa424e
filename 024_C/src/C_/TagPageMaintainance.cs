/*
 * Builds a maintenance tab page of logging, online and MSD settings, loaded from and written to
 * the database configuration. Init decides whether the page is visible, adds checkbox lines plus
 * variant-specific online lines, fills them from stored values and raises Dirty on any edit. Apply
 * reads every line back and writes each setting, skipping online values that come back empty and
 * failing on a splitter value that is not an integer.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Configuration;
using System.Drawing;

using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using ElnoRex;
using ModulInterface = Obbera.Modul;

namespace Obbera.Modul.Service
{
	internal class TagPageMaintainance : TabPageConfigure
	{
		private Database m_database;
		private ResourceManager m_rm;

		private TEntryMask m_entryProgram;

		public TagPageMaintainance(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			Text = Localize.GetText(m_rm, "Tab.Maintenance.Text");
		}

		public override void Init()
		{
			DalmeRex.Config dbConfig = new DalmeRex.Config(m_database);

			// The page is shown only when the stored owner fax equals this exact string.
			this.Visible = dbConfig.OwnerFax.Equals("0123456789");

			m_entryProgram = new TEntryMask();
			m_entryProgram.Location = new Point(10, 10);
			TabPage.Controls.Add(m_entryProgram);

			m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.LogCommunication.Text"), "LogCommunication", 200, null, false);
			m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.LogApplication.Text"), "LogApplication", 200, null, false);

			// Which online line appears depends on the device variant flags; a variant with none
			// of them gets no online line.
			if ((dbConfig.IsObbera324) || (dbConfig.IsObbera314))
			{
				m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Online.Text"), "Online", 200, null, false);
			}
			if (dbConfig.IsObbera330_380)
			{
				m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Online380.Text"), "Online380", 200, null, false);
			}
			if (dbConfig.IsObbera350_2010)
			{
				m_entryProgram.AddLineText(Localize.GetText(m_rm, "Label.OnlineSplit.Text"), "OnlineSplitter", 200, 200, TEntryMaskFilter.Integer, false);
			}
			m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.EnableMSD.Text"), "EnableMSD", 200, null, false);
			m_entryProgram.TextChanged += new EventHandler(m_entryProgram_TextChanged);

			// Values are added for every line, including lines not created above for this variant.
			FieldList entryField = new FieldList();
			entryField.AddField("LogCommunication", (dbConfig.LogCommunication ? "1" : "0"));
			entryField.AddField("Online", (dbConfig.IsOnline314 ? "1" : "0"));
			// The checkbox shows checked if the app setting Log is "1" or the database flag is
			// set, so with Log "1" and the flag off it shows checked and a later Apply stores
			// true.
			bool bAppLogging = "1".Equals(ConfigurationManager.AppSettings.Get("Log"));
			bAppLogging |= dbConfig.LogApplication;
			entryField.AddField("LogApplication", (bAppLogging ? "1" : "0"));
			entryField.AddField("OnlineSplitter", dbConfig.OnlineSplitter.ToString());
			entryField.AddField("Online380", (dbConfig.IsObbera330_380_Online ? "1" : "0"));


			entryField.AddField("EnableMSD", (dbConfig.IsEnablingMSDAllowed ? "1" : "0"));

			m_entryProgram.Fill(entryField);
		}

		private void m_entryProgram_TextChanged(object sender, EventArgs e)
		{
			OnDirty();
		}

		public override ApplyResult Apply()
		{
			DalmeRex.Config dbConfig = new DalmeRex.Config(m_database);
			FieldList entryField = new FieldList();
			m_entryProgram.Read(entryField);

			String instValue = entryField.GetField("Online");
			// An empty value leaves IsOnline314 unchanged.
			if (instValue.Length > 0) 
			{
				dbConfig.IsOnline314 = instValue.Equals("1");
			}
			dbConfig.LogCommunication = entryField.GetField("LogCommunication").Equals("1");
			dbConfig.LogApplication = entryField.GetField("LogApplication").Equals("1");
			dbConfig.IsEnablingMSDAllowed = entryField.GetField("EnableMSD").Equals("1");

			instValue = entryField.GetField("Online380");
			if (instValue.Length > 0)
			{
				dbConfig.IsObbera330_380_Online = instValue.Equals("1");
			}

			instValue = entryField.GetField("OnlineSplitter");
			if (instValue.Length > 0)
			{
				int value=0;
				// A non-integer such as "12a" returns Failed, but the settings above have already
				// been written by then.
				if (!int.TryParse(instValue, out value))
				{
					return ApplyResult.Failed;
				}
				else
				{
					dbConfig.OnlineSplitter = value;
				}
			}

			return ApplyResult.OK;
		}
	}
}
