/*
 * Lets the user choose preferred units for refrigerant amount, altitude, oil amount and pressure,
 * read from and written to Config. Init builds one TEntryMask with four translated combo lines
 * whose values are string codes counting up from 0. It fills them from Config by line name, and
 * Apply reads the mask back and stores the four codes under the same names. Changes only mark the
 * page dirty, and Apply always returns OK.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	internal class TabPageUnitRefrigerant : TabPageConfigure
	{
		Database m_database;
		ResourceManager m_rm;
		TEntryMask m_entryUnits;
		TInfoBox m_infoBox;

		bool m_bDirty;

		public TabPageUnitRefrigerant(ResourceManager rm, Database database)
		{
			m_bDirty = false;
			m_rm = rm;
			m_database = database;

			Text = Localize.GetText(m_rm, "Tab.Units.Text");
		}

		public override void Init()
		{
			TabPage.AutoScroll = true;

			FieldList list = new FieldList();
			// The combo values are the codes stored in Config, and the unit names are only display
			// text, so the position of each entry fixes what a saved code means.
			list.AddField("0",	Unit.GetUnitName("Meter"));
			list.AddField("1",	Unit.GetUnitName("Feet"));

			FieldList refrigerantList = new FieldList();
			refrigerantList.AddField("0",	Unit.GetUnitName("Kg"));
			refrigerantList.AddField("1",	Unit.GetUnitName("Lb"));
			refrigerantList.AddField("2",	Unit.GetUnitName("Ounce"));
			refrigerantList.AddField("3",	Unit.GetUnitName("Gramm"));

			FieldList oilList = new FieldList();
			oilList.AddField("0",	Unit.GetUnitName("Liter"));
			oilList.AddField("1",	Unit.GetUnitName("Gallon"));

			FieldList pressureList = new FieldList();
			pressureList.AddField("0",	Unit.GetUnitName("hPa"));
			pressureList.AddField("1",	Unit.GetUnitName("mbar"));
			pressureList.AddField("2",	Unit.GetUnitName("DruckInHG"));
			pressureList.AddField("3",	Unit.GetUnitName("DruckInW"));
			pressureList.AddField("4",	Unit.GetUnitName("psi"));
			pressureList.AddField("5",	Unit.GetUnitName("kPa"));
			pressureList.AddField("6",	Unit.GetUnitName("MPa"));
			pressureList.AddField("7",	Unit.GetUnitName("bar"));

			m_entryUnits = new TEntryMask();
			m_entryUnits.Left = 10;
			m_entryUnits.Top = 10;

			// The refrigerant line gets ShowCurrent only when the refrigerant stock has entries
			// and DontShowCurrent when it is empty; the other lines are added without a filter
			// argument.
			TEntryMaskFilter filter = TEntryMaskFilter.DontShowCurrent;
			RefrigerantStock refrigerantStock = new RefrigerantStock(m_database);
			if (!refrigerantStock.IsEmpty())
				filter = TEntryMaskFilter.ShowCurrent;

			m_entryUnits.AddLineComboTranslate(Localize.GetText(m_rm, "Label.UnitRefrigerant.Text"), "Refrigerant", 100, 64, refrigerantList, filter);
			m_entryUnits.AddLineComboTranslate(Localize.GetText(m_rm, "Label.Altitude.Text"), "Altitude", 100, 64, list);
			m_entryUnits.AddLineComboTranslate(Localize.GetText(m_rm, "Label.OilAmount.Text"), "OilAmount", 100, 64, oilList);
			m_entryUnits.AddLineComboTranslate(Localize.GetText(m_rm, "Label.Pressure.Text"), "Pressure", 100, 64, pressureList);

			Config config = new Config(m_database);
            FieldList fields = new FieldList();
            // These field names must match the line names given to AddLineComboTranslate so that
            // Fill and Read pair each value with its combo.
            fields.AddField("Refrigerant", config.PreferedRefrigerant);
            fields.AddField("Altitude", config.PreferedAltitude); 
            fields.AddField("OilAmount", config.PreferedOilAmount);
            fields.AddField("Pressure", config.PreferedPressure);
            m_entryUnits.Fill(fields);

			TabPage.Controls.Add(m_entryUnits);

			m_infoBox = new TInfoBox(Localize.GetText(m_rm, "Infobox.UnitRefrigerant.Text"), 10, 20, 500, 80);
			TabPage.Controls.Add(m_infoBox);

			// Attached after Fill, so loading the saved units does not mark the page dirty.
			m_entryUnits.TextChanged += new EventHandler(this.OnTextChanged);
			TabPage.Resize += new EventHandler(this.OnResize);

			OnResize(this, EventArgs.Empty);
		}

		void OnResize(object sender, EventArgs e)
		{
			// Pins the info box 90 px above the bottom edge, with no minimum top on this page.
			m_infoBox.Top = TabPage.Height - 90;			
			m_infoBox.Width = TabPage.Width - 30;
		}

		void OnTextChanged(object sender, EventArgs e)
		{
			m_bDirty = true;
			OnDirty();
		}

		public override ApplyResult Apply()
		{
			if (m_bDirty)
			{
				FieldList fields = new FieldList();
				// Read fills the list with the current codes keyed by line name, the same names
				// Init used for Fill.
				m_entryUnits.Read(fields);
				
				Config config = new Config(m_database);
				config.PreferedAltitude = fields.GetField("Altitude");
				config.PreferedRefrigerant = fields.GetField("Refrigerant");
                config.PreferedPressure = fields.GetField("Pressure");
                config.PreferedOilAmount = fields.GetField("OilAmount");
                m_bDirty = false;
			}
			return ApplyResult.OK;
		}
	}
}
