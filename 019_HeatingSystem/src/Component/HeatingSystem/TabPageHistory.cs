/*
 * Lists the stored check records for the current system and lets the user choose between a new
 * check and an existing one. Setting SystemID fills the list from the database and selects the
 * newest entry by date. OnSelectionChanged then updates the radios and delete button, and raises
 * SystsmDataIDChanged when the selected record ID differs from the stored one. Leaving the page
 * forward with "new" checked, or entering it while it is disabled, creates a record, optionally
 * copies the newest-numbered previous one, and refills the list. The tab icon shows whether a
 * system ID is set.
 */
using System;
using Infragistics.Win.UltraWinTabControl;
using Obbera.UI.Controls;
using System.Resources;
using System.Drawing;
using SydaTia;
using System.Windows.Forms;
using DalmeRex;
using Obbera.UI.Errors;
using System.Data;

namespace Obbera.Modul.HeatingSystem
{
	class TabPageHistory : TabPageHeatingcheck
	{
		/// <summary>
		/// Sub-item indices within a list row: the record ID is in column 0 and the date in column
		/// 1.
		/// </summary>
		const int m_iColSystemDataID = 0;
		const int m_iColDate = 1;

		Database m_database;
		ResourceManager m_rm;
		ProgramType m_programType;
		string m_strSystemID;

		TRadioButton m_radioNewReport;
		TRadioButton m_radioExistingReport;

		TButtonX m_buttonDelete;

		/// <summary>
		/// Raised only when the selected record ID actually changes, including when it becomes
		/// empty.
		/// </summary>
		public event EventHandler SystsmDataIDChanged;
		public event EventHandler EmptyHistory;
		public event EventHandler DoubleClicked;

		string m_strSystemDataID;

		TDataList m_dataList;
		DataSet m_dataSet;

		TInfoBox m_infoBox;

		public TabPageHistory(Database database, ResourceManager rm, string strSystemID, ProgramType programType) 
		{
			m_database	= database;
			m_rm		= rm;
			m_strSystemID		= strSystemID;
			m_strSystemDataID	= string.Empty;
			m_programType = programType;
			Tag				= "HistoryHeatingcheck";

			// The page starts with the error icon; the colour of the top-left pixel is made
			// transparent.
			Bitmap bitmap = (Bitmap)m_rm.GetObject("Error.Bitmap16");
			bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
			Appearance.Image = bitmap;
		}

		public override void Init()
		{
			base.Init();

			//Neuen Heizungscheckt erstellen
			m_radioNewReport			= new TRadioButton();
			m_radioNewReport.AutoSize	= true;
			m_radioNewReport.Left		= 10;
			m_radioNewReport.Top		= 10;
			m_radioNewReport.Text		= Localize.GetText( m_rm, "Radio.NewHeatingCheck.Text" );
			this.TabPage.Controls.Add(m_radioNewReport);
			//Bestehender Heizungscheckt
			m_radioExistingReport			= new TRadioButton();
			m_radioExistingReport.AutoSize	= true;
			m_radioExistingReport.Left		= m_radioNewReport.Left;
			m_radioExistingReport.Top		= m_radioNewReport.Bottom+8;
			m_radioExistingReport.Text		= Localize.GetText( m_rm, "Radio.ExistingHeatingCheck.Text" );
			this.TabPage.Controls.Add(m_radioExistingReport);

			//Button Löschen
			m_buttonDelete			= new TButtonX(m_rm, "DeleteHeatingCheck" );
			m_buttonDelete.Click		+= new EventHandler(OnDeleteList);
			this.TabPage.Controls.Add(m_buttonDelete);

			//Liste mit Heizungschecks
			m_dataList				= new TDataList();
			m_dataList.MultiSelect	= false;
			m_dataList.CheckBoxes	= false;

			m_dataList.AddColumn(m_rm, "SystemDataID", m_iColSystemDataID,		"SystemDataID",TColumnOrder.String );
			m_dataList.AddColumn(m_rm, "Datum", -100,							"Datum", TColumnOrder.Date );

			m_dataList.OrderColumn						= "Datum";
			m_dataList.SelectedIndexChanged				+= new EventHandler(OnSelectionChanged);
			m_dataList.DoubleClick						+= new EventHandler(OnDoubleClickedList);
			m_dataList.deleteEvent						+= new EventHandler(OnDeleteList);
			this.TabPage.Controls.Add(m_dataList);
			
			// Placeholder table for the list; OnFillList replaces it with the query result.
			m_dataSet				= new DataSet("DataSetRead");
			DataTable datatable = new DataTable("Read");
			datatable.Columns.Add("Selected",	typeof(string));
			datatable.Columns.Add("SystemDataID",	typeof(string));
			datatable.Columns.Add("Datum",		typeof(string));
			m_dataSet.Tables.Add(datatable);
			m_dataList.DataSet		= m_dataSet;

			// Goes through the property so the icon is set and the list filled; the radios, button
			// and list must already exist because filling updates them.
			SystemID				= m_strSystemID;

			//Infobox
			m_infoBox				= new TInfoBox();
			m_infoBox.Text			= Localize.GetText( m_rm, "Info.History.Text" );
			this.TabPage.Controls.Add(m_infoBox);

			// Applies the radio and delete-button state for the initial selection; with nothing
			// selected, "new" is checked and delete is disabled.
			OnSelectionChanged( this, EventArgs.Empty );

			//Event vom TabControl
			TabControl.SelectedTabChanged	+= new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(OnSelectedTabChanged);

			TabPage.Resize		+= new EventHandler(OnResizePage);
			OnResizePage( this, EventArgs.Empty );
		}

		private void OnResizePage(object sender, EventArgs e)
		{
			m_dataList.Left		= 30;
			m_dataList.Top		= m_radioExistingReport.Bottom+8;
			m_dataList.Width	= 150;
			m_dataList.Height	= 200;

			m_buttonDelete.Left = m_dataList.Right + 15;
			m_buttonDelete.Top = m_dataList.Bottom - m_buttonDelete.Height;

			m_infoBox.Left		= 10;
			m_infoBox.Height	= 80;
			// The info box spans the page width minus 174, e.g. 426 on a 600-pixel page, and sits
			// 10 pixels above the bottom edge.
			m_infoBox.Width		= TabPage.Width - 44 - 130;
			m_infoBox.Top = TabPage.Height - m_infoBox.Height - 10;
		}


		/// <summary>
		/// ID der Anlage
		/// </summary>
		public override string SystemID
		{
			get
			{
				// Always returns empty; the ID is only kept internally.
				return string.Empty;
			}
			set
			{
				m_strSystemID = value;
				// A non-empty ID switches to the OK icon and refills the list; an empty ID shows
				// the error icon and leaves the list as it is.
				if (m_strSystemID.Length > 0)
				{
					Bitmap bitmap = (Bitmap)m_rm.GetObject("OK.Bitmap16");
					bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
					Appearance.Image = bitmap;
					OnFillList(this, EventArgs.Empty);
				}
				else
				{
					Bitmap bitmap = (Bitmap)m_rm.GetObject("Error.Bitmap16");
					bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
					Appearance.Image = bitmap;
				}
			}
		}

		void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			// Only leaving this page toward a tab with a higher index creates a new check, and
			// only when "new" is checked.
			if ( (e.PreviousSelectedTab == this) && (e.Tab.Index > e.PreviousSelectedTab.Index) )
			{
				//Prüfen ob neuer Kesselkktest erwünscht ist
				if (m_radioNewReport.Checked)
				{
					CreateNewHeatingReport();
				}
			}

			//Bei Seitencheck Tag prüfen
			if ( (e.Tab == this) && (!Enabled) )
			{
				CreateNewHeatingReport();
				if (DoubleClicked != null)
					//neuer Report wird angegeben
					DoubleClicked(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// ID des zu ladenen Anlagenchecks
		/// </summary>
		public override string SystemDataID
		{
			get
			{
				return m_strSystemDataID;
			}
			set 
			{
				m_strSystemDataID = value;
			}
		}


		void CreateNewHeatingReport()
		{
			SystemData systemData	= new SystemData(m_database);
			// The list has not been refilled yet, so the new record is not among the items
			// searched below.
			m_strSystemDataID = systemData.Create(m_strSystemID, DateTime.Now);

			if (m_dataList.Items.Count > 0)
			{
				if (Error.showQuestion(m_rm, 11074))
				{
					//Letzter Anlagenscheck holen
					int iPrevSystemDataID = 0;
					// Takes the highest numeric record ID, not the latest date; IDs are parsed
					// with int.Parse, and the search starts from 0.
					for (int i = 0; i < m_dataList.Items.Count; i++)
					{
						int iTemp = int.Parse(m_dataList.Items[i].SubItems[m_iColSystemDataID].Text);
						if (iTemp > iPrevSystemDataID)
						{
							iPrevSystemDataID = iTemp;
						}
					}
					FieldList fieldsData = new FieldList();
					systemData.GetSystemData(iPrevSystemDataID.ToString(), fieldsData );
					systemData.SetSystemData( m_strSystemDataID, fieldsData );
				}
			}

			m_strSystemDataID = string.Empty; // the list selects the new entry and so hands it to the pages
			// The refill selects the newest entry, and because the stored ID was just cleared, the
			// selection change raises SystsmDataIDChanged.
			OnFillList(this, EventArgs.Empty);
		}

		void OnSelectionChanged(object sender, EventArgs e)
		{
			string strSystemDataID = string.Empty;
			// Exactly one selected row means "existing" is checked; otherwise "new" is checked and
			// the ID becomes empty.
			if (m_dataList.SelectedItems.Count ==1)
			{
				m_radioExistingReport.Enabled	= true;
				m_radioExistingReport.Checked	= true;
				m_buttonDelete.Enabled			= true;
				strSystemDataID	= m_dataList.SelectedItems[0].SubItems[m_iColSystemDataID].Text;
			}
			else
			{
				m_radioExistingReport.Enabled	= false;
				m_buttonDelete.Enabled			= false;
				m_radioNewReport.Checked		= true;
			}

			// E.g. reselecting the row already stored raises no event.
			if (strSystemDataID != m_strSystemDataID)
			{
				m_strSystemDataID = strSystemDataID;
				if (this.SystsmDataIDChanged != null)
				{
					this.SystsmDataIDChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Füllt die Liste mit den Daten
		/// </summary>
		void OnFillList(object sender, EventArgs e)
		{
			// Without a system, the list is cleared, the selection state is reset, and the page is
			// disabled.
			if (m_strSystemID.Length == 0)
			{
				//Listeneinträge entfernen
				m_dataList.Items.Clear();
				OnSelectionChanged(this, EventArgs.Empty);
				Enabled = false;
				return;
			}

			try
			{
				//Jüngsten Abgabetest finden
				DateTime dateLatest = DateTime.MinValue;
				int iIndexLatest = int.MinValue;

				
				//SystemDataID, SystemID, Datum
				string strCommand = "SELECT SystemDataID, Datum FROM SystemData WHERE SystemID LIKE '" + m_strSystemID.Replace("'", "''") + "'";
				m_dataList.DataSet = m_database.FillDataSet(strCommand);
				for (int i = 0; i < m_dataList.Items.Count; i++)
				{
                    string strDate = m_dataList.Items[i].SubItems[1].Text;
					DateTime date = DateTime.Parse(strDate);
					// Because the comparison uses >=, among entries with equal dates the later row
					// wins; each date is rewritten in place as a short date.
					if (date >= dateLatest)
					{
						dateLatest = date;
						iIndexLatest = i;
					}
					m_dataList.Items[i].SubItems[1].Text = date.ToString("d");
				}

				//Wenn es Einträge gibt, dann den Letzten Abgabetest auswählen
				if (iIndexLatest >= 0)
				{
					m_dataList.Items[iIndexLatest].Selected = true;
				}
				else
				{
					// With no rows nothing gets selected, so the handler is called directly to
					// clear the ID and reset the radios.
					OnSelectionChanged(this, EventArgs.Empty);
				}
				Enabled = (m_dataList.Items.Count > 0);
				m_dataList.Focus();
			}
			catch(Exception ex)
			{
                // Any failure while querying or parsing dates is only shown; the list keeps
                // whatever state it had reached.
                MessageBox.Show(ex.Message);
			}
		}

		void OnDoubleClickedList(object sender, EventArgs e)
		{
			if ((m_dataList.SelectedItems.Count == 1) && (DoubleClicked != null))
			{
				DoubleClicked(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Reached from both the delete button and the list's delete event. It asks for
		/// confirmation (11073) showing the entry's date, deletes the record, refills the list, and
		/// raises EmptyHistory if no entries remain.
		/// </summary>
		void OnDeleteList(object sender, EventArgs e)
		{
			if (m_dataList.SelectedItems.Count == 1)
			{
				string strSystemDataID	= m_dataList.SelectedItems[0].SubItems[m_iColSystemDataID].Text;
				string strDate			= m_dataList.SelectedItems[0].SubItems[m_iColDate].Text;
				if (Error.showQuestionText(m_rm, 11073, strDate))
				{
					SystemData systemData = new SystemData(m_database);
					systemData.Delete(strSystemDataID);
					OnFillList(this, EventArgs.Empty);
					if ((m_dataList.Items.Count == 0) && (EmptyHistory != null))
					{
						EmptyHistory(this, EventArgs.Empty);
					}
				}
			}
		}
	}
}
