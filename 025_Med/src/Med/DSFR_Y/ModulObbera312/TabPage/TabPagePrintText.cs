/*
 * Reads up to four print-text lines from the device into an entry mask and writes them back when
 * Apply is called. A read happens when Connected is set and when this tab becomes the selected
 * one, but only while the page is both connected and selected. The m_bIsReadingText flag
 * suppresses change notifications while the mask is being filled, so only user edits reach
 * OnValuesChanged. Init must run before Connected is set, because the setter uses the mask.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera312;
using Infragistics.Win.UltraWinTabControl;
using Interface = Obbera.Modul.Interface;

namespace Obbera.Modul.Obbera312.TabPagesConfig
{
	internal class TabPagePrintText : TabPageConfig
	{

		#region Membervariables

		private ResourceManager m_rm;
		private Database m_database;
		private ElnoRex.Obbera312.Obbera312 m_obbera312;

		bool m_bConnected;

		private TEntryMask m_entryPrint;

		/// <summary>
		/// True only while ReadActualData fills the mask; OnTextChanged ignores text changes during
		/// that time.
		/// </summary>
		private bool		m_bIsReadingText;


		#endregion

		#region Constructor
		public TabPagePrintText(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;

			m_bIsReadingText = false;

			Text = Localize.GetText(m_rm, "Tab.PrintText.Text");
		}

		#endregion

		#region Public Functions
		public override void Init(ElnoRex.Obbera312.Obbera312 obbera312)
		{
			m_obbera312 = obbera312;
			this.TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);

            this.TabPage.AutoScroll = true;

			m_entryPrint = new TEntryMask();

			m_entryPrint.Left = 10;
			m_entryPrint.Top = 20;
			m_entryPrint.TextChanged += new EventHandler(OnTextChanged);
			TabPage.Controls.Add(m_entryPrint);

			TabPage.Resize += new EventHandler(OnResizePage);

			Connected = false;
		}


		private void OnResizePage(object sender, EventArgs e)
		{
		}


		public override bool Connected
		{
			set
			{
				m_bConnected = value;
				Visible = value;

				ReadActualData();
			}
		}


		private void ReadActualData()
		{
			// Clearing first means a disconnected or unselected page shows no rows, and rows are
			// not added twice when the data is read again.
			m_entryPrint.Clear();

			if (   m_bConnected == false
				|| Selected == false)
			{
				return;
			}

			m_bIsReadingText = true;

			try
			{
				int iPrintTextNumber = m_obbera312.GetPrintTextNumber();
                // A count above four leaves the mask empty.
                if (iPrintTextNumber > 4) return;
				FieldList fieldList = new FieldList();
				for (int i=0; i<iPrintTextNumber; i++)
				{
					fieldList.AddField("PrintLine" + i.ToString(), m_obbera312.GetPrintText(i));
              
                    // Indices 0 to 2 are labelled as print lines numbered from 1 (i = 1 gives "...
                    // 2"); index 3 is labelled as the footer. Each row uses the field name
                    // "PrintLine" plus its index.
                    if (i < 3)
                    {
					    m_entryPrint.AddLineText(Localize.GetText(m_rm, "Label.PrintLine.Text") + " " + (i + 1).ToString(), "PrintLine" + i.ToString(), 200, 24);
                    }
                    else
                    {
                        m_entryPrint.AddLineText(Localize.GetText(m_rm, "Label.Footer.Text"), "PrintLine" + i.ToString(), 200, 24);
                    }
				}
				// Filled only after every row exists, so each field name from the loop has a
				// matching row.
				m_entryPrint.Fill(fieldList);
			}
			catch (DeviceException de)
			{
				UI.Errors.Error.showErrorText(m_rm, 26003, de.Message);
			}

			// Reset so that later TextChanged events count as user edits.
			m_bIsReadingText = false;
		}


		private void OnTextChanged(object sender, EventArgs e)
		{
			if (m_bIsReadingText == false)
			{
				OnValuesChanged();
			}
		}


		public override bool Apply()
		{
			bool bResult = true;

			FieldList fieldList = new FieldList();
			// Collects the edited values keyed by PrintLine0 to PrintLine3.
			m_entryPrint.Read(fieldList);
			
			try
			{
				// Lines are written in order; the first DeviceException stops the remaining
				// writes, shows error 26004 and makes Apply return false.
				m_obbera312.SetPrintText(0, fieldList.GetField("PrintLine0"));
                m_obbera312.SetPrintText(1, fieldList.GetField("PrintLine1"));
				m_obbera312.SetPrintText(2, fieldList.GetField("PrintLine2"));
                m_obbera312.SetPrintText(3, fieldList.GetField("PrintLine3"));
            }
			catch (DeviceException de)
			{
				bResult = false;
				UI.Errors.Error.showErrorText(m_rm, 26004, de.Message);
			}

			return bResult;
		}

		/// <summary>
		/// Reaktion auf Umschalten Tab-Page.
		/// </summary>
		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			// Tab switches are ignored while EnableSelect is false.
			if (EnableSelect == false)
			{
				return;
			}

			// Re-reads the device text when this tab becomes the selected one while connected.
			if (   (e.Tab == this)
				&& m_bConnected == true)
			{
				ReadActualData();
			}
		}
		#endregion

		
	}
}
