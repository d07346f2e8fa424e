/*
 * Builds the customer settings page: a TEntryMask of checkboxes for numeric customer and system
 * IDs, number proposals and data sheet use, filled from Config in Init. The two numeric-ID lines
 * are added only when Customer.AllCustomerIDNumeric or HeatingSystem.AllSystemIDNumeric returns
 * true. Edits set a dirty flag and call OnDirty, and Apply copies the checkbox states back to
 * Config only while that flag is set.
 */
using System;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using System.Windows.Forms;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	class TabPageCustomer : TabPageConfigure
	{
		private Database			m_database;
		private ResourceManager		m_rm;
		private bool				m_bDirty;
		private TEntryMask			m_entryCustomer;
		private TInfoBox			m_infoBox;

		public TabPageCustomer(ResourceManager rm, Database database, SydaTia.ProgramType programType)
		{
			m_bDirty		= false;
			m_rm			= rm;
			m_database		= database;
			Text			= SydaTia.Localize.GetText(m_rm, "Tab.Customer.Text");
		}

		public override void Init()
		{
			// The info box is added first, but its top and width are set by OnResize once the
			// entry mask exists.
			m_infoBox = new TInfoBox();
			m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.Customer.Text");
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			TabPage.Controls.Add(m_infoBox);

			m_entryCustomer = new TEntryMask();
			m_entryCustomer.Left = 10;
			m_entryCustomer.Top = 10;
			TabPage.Controls.Add(m_entryCustomer);

			Config config = new Config(m_database);

			DalmeRex.Customer customer = new DalmeRex.Customer(m_database);

			if (customer.AllCustomerIDNumeric())
				m_entryCustomer.AddLineCheckBox(m_rm.GetString("Label.IsCustomerNumeric.Text"),	"IsCustomerNumeric",	200, null, false);

			m_entryCustomer.AddLineCheckBox(	m_rm.GetString("Label.ShowCustomerProposal.Text"),	"ShowCustomerProposal",	200, null, false);

			DalmeRex.HeatingSystem system = new DalmeRex.HeatingSystem(m_database);

			if (system.AllSystemIDNumeric())
				m_entryCustomer.AddLineCheckBox(m_rm.GetString("Label.IsSystemNumeric.Text"),	"IsSystemNumeric",		200, null, false);

			m_entryCustomer.AddLineCheckBox(	m_rm.GetString("Label.ShowSystemProposal.Text"),	"ShowSystemProposal",	200, null, false);
			m_entryCustomer.AddLineCheckBox(	m_rm.GetString("Label.UseDataSheet.Text"),	"UseDataSheet",				200, null, false);
			
			// Values are passed as "1" or "0", and Apply reads them back by comparing with "1".
			// All five fields are filled even when a numeric-ID line was not added.
			SydaTia.FieldList fieldList = new SydaTia.FieldList();

			fieldList.AddField("IsCustomerNumeric",		config.IsCustomerIDNumeric		? "1" : "0");
			fieldList.AddField("ShowCustomerProposal",	config.CustomerShowProposal		? "1" : "0");
			fieldList.AddField("IsSystemNumeric",		config.IsSystemIDNumeric		? "1" : "0");
			fieldList.AddField("ShowSystemProposal",	config.SystemShowProposal		? "1" : "0");
			fieldList.AddField("UseDataSheet",			config.IsDataSheet				? "1" : "0");

			m_entryCustomer.Fill(fieldList);

			// The handler is attached after Fill, so loading the stored values does not mark the
			// page dirty.
			m_entryCustomer.TextChanged += new System.EventHandler(this.OnTextChanged);

			TabPage.Resize += new EventHandler(OnResize);
			OnResize(this, EventArgs.Empty);
			m_bDirty = false;
		}

		/// <summary>
		/// The info box sits 90 px above the page bottom unless that is less than 20 px below the
		/// entry mask. For example, a mask bottom of 150 and a page height of 200 give top 170.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			int top = m_entryCustomer.Bottom + 20;
			if (TabPage.Height-90 > top) top = TabPage.Height-90;
			m_infoBox.Top = top;
			m_infoBox.Width = TabPage.Width-30;
		}

		void OnTextChanged(object sender, EventArgs e)
		{
			m_bDirty = true;
			OnDirty();
		}
		
		public override ApplyResult Apply()
		{
			// Writing is skipped when nothing has changed since Init or the last Apply, and the
			// flag is cleared after a write.
			if (m_bDirty)
			{
				Config config = new Config(m_database);

				SydaTia.FieldList fieldList = new SydaTia.FieldList();

				m_entryCustomer.Read(fieldList);

				config.IsCustomerIDNumeric	= fieldList.GetField("IsCustomerNumeric")	.Equals("1");
				config.CustomerShowProposal	= fieldList.GetField("ShowCustomerProposal").Equals("1");

				config.IsSystemIDNumeric	= fieldList.GetField("IsSystemNumeric").Equals("1");
				config.SystemShowProposal	= fieldList.GetField("ShowSystemProposal").Equals("1");
				config.IsDataSheet			= fieldList.GetField("UseDataSheet").Equals("1");

				m_bDirty = false;
			}

			return ApplyResult.OK;
		}
	}
}
