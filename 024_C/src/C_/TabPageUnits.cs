/*
 * Builds a tab page for choosing the preferred temperature, length and pressure units, loaded from
 * and written back to the database configuration. Init needs TabPage already set; edits set a
 * dirty flag and raise Dirty, and Apply writes only while that flag is set.
 */
using System;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using ElnoRex;

namespace Obbera.Modul.Service
{
	class TabPageUnits : TabPageConfigure
	{
		private Database m_database;
		private ResourceManager m_rm;

		private TEntryMask m_entryUnits;
		private TInfoBox m_infoBox;
		/// <summary>
		/// Set by any edit in the entry mask and cleared once Apply has written the values, so an
		/// unchanged page writes nothing.
		/// </summary>
		private bool m_bDirty;

		public TabPageUnits(ResourceManager rm, Database database)
		{
			m_bDirty = false;
			m_rm = rm;
			m_database = database;
			Text = Localize.GetText(m_rm, "Tab.Units.Text");
		}

		public override void Init()
		{
			TabPage.AutoScroll = true;
			// Each list pairs a code string with a unit name for one combo; the pressure list, for
			// example, pairs "6" with MPa.
			FieldList unitList1 = new FieldList();
			unitList1.AddField("0", Unit.GetUnitName("GradC"));
			unitList1.AddField("1", Unit.GetUnitName("GradF"));
			FieldList unitList2 = new FieldList();
			unitList2.AddField("0", Unit.GetUnitName("Meter"));
			unitList2.AddField("1", Unit.GetUnitName("Inch"));
			unitList2.AddField("2", Unit.GetUnitName("Feet"));
			FieldList unitList5 = new FieldList();
			unitList5.AddField("0", Unit.GetUnitName("hPa"));
			unitList5.AddField("1", Unit.GetUnitName("mbar"));
			unitList5.AddField("2", Unit.GetUnitName("DruckInHG"));
			unitList5.AddField("3", Unit.GetUnitName("DruckInW"));
			unitList5.AddField("4", Unit.GetUnitName("psi"));
			unitList5.AddField("5", Unit.GetUnitName("kPa"));
			unitList5.AddField("6", Unit.GetUnitName("MPa"));

			m_entryUnits = new TEntryMask();
			m_entryUnits.Left = 10;
			m_entryUnits.Top = 10;
			m_entryUnits.AddLineComboTranslate(Localize.GetText(m_rm, "Label.Temperature.Text"), "Temperature", 100, 64, unitList1);
			m_entryUnits.AddLineComboTranslate(Localize.GetText(m_rm, "Label.Length.Text"), "Length", 100, 64, unitList2);
			m_entryUnits.AddLineComboTranslate(Localize.GetText(m_rm, "Label.Pressure.Text"), "Pressure", 100, 64, unitList5);

			DalmeRex.Config dbConfig = new DalmeRex.Config(m_database);
			FieldList filler = new FieldList();
			// Uses the same names as the combo lines above, so each stored preference goes into
			// its own combo.
			filler.AddField("Temperature", dbConfig.PreferedTemperature);
			filler.AddField("Length", dbConfig.PreferedLength);
			filler.AddField("Pressure", dbConfig.PreferedPressure);
			m_entryUnits.Fill(filler);

			TabPage.Controls.Add(m_entryUnits);

			m_infoBox = new TInfoBox(Localize.GetText(m_rm, "Infobox.Units.Text"), 10, 20, 500, 80);
			TabPage.Controls.Add(m_infoBox);

			// Hooked only after Fill, so loading the initial values does not reach OnTextChanged.
			m_entryUnits.TextChanged += new EventHandler(OnTextChanged);
			TabPage.Resize += new EventHandler(OnResize);
			// Called once directly so the info box is placed before the first real resize.
			OnResize(this, EventArgs.Empty);
		}

		private void OnResize(object sender, EventArgs e)
		{
			int top1 = m_entryUnits.Bottom + 20;
			if (TabPage.Height - 90 > top1)
			{
				top1 = (TabPage.Height - 90);
			}
			top1 = TabPage.Height - 90;

			// The info box ends up with its top 90 pixels above the page's bottom edge (at 310 on
			// a page 400 high) and 30 pixels narrower than the page.
			m_infoBox.Top = top1;
			m_infoBox.Width = TabPage.Width - 30;
		}

		private void OnTextChanged(Object sender, EventArgs e)
		{
			m_bDirty = true;
			OnDirty();
		}

		public override ApplyResult Apply()
		{
			// nur wenn das InputArea geändert wurde, gibt es etwas zu tun
			if (m_bDirty)
			{
				FieldList entries = new FieldList();
				m_entryUnits.Read(entries);
				DalmeRex.Config db = new DalmeRex.Config(m_database);

				db.PreferedTemperature = entries.GetField("Temperature");
				db.PreferedLength = entries.GetField("Length");
				db.PreferedPressure = entries.GetField("Pressure");
				m_bDirty = false;
			}

			// Returns OK whether or not anything was written; this page never reports Failed or
			// RestartRequired.
			return ApplyResult.OK;
		}
	}}
