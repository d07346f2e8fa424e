using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;

namespace ElnoRex
{
#if DUPLICATE_DECLARATION
    public enum SearchLocationType
    {
        SaveAsLocation,
        SelectLocation
    }
#endif

	public class SearchLocationDialog : Form
	{
		private System.Resources.ResourceManager m_rm;
		private DalmeRex.Database m_database;

		private string m_strSelectedSystemID;

		private TDataList m_dataListPC;
		private TTextBox m_textCustomerID;
		private TTextBox m_textCustomerName;
		private TTextBox m_textSystemID;
		private TTextBox m_textSystemName;
		private TInfoBox m_infoBox;
		private TButtonX m_buttonOK;
		private bool m_bAddNoname;
		private bool m_bRemoveNoname;

		private Panel m_panel;
		private ProgramType m_programType;

		public SearchLocationDialog(DalmeRex.Database database, ProgramType programType, bool bAddNoname, SearchLocationType type, bool bRemoveNoname)
		{
			m_rm = new System.Resources.ResourceManager("ElnoRex.ElnoRex", this.GetType().Assembly);
			m_database = database;
			m_programType = programType;

			DalmeRex.Config cfg = new DalmeRex.Config(m_database);

			// Basic parameters
			m_strSelectedSystemID = String.Empty;
			m_bAddNoname = bAddNoname;
			m_bRemoveNoname = bRemoveNoname;

			this.SuspendLayout();

			UltraToolbarsManager manager = new UltraToolbarsManager();
			manager.Office2007UICompatibility = true;
			manager.FormDisplayStyle = FormDisplayStyle.RoundedSizable;
			manager.DockWithinContainer = this;

			FormBorderStyle = FormBorderStyle.FixedDialog;

			switch (type)
			{
			case SearchLocationType.SaveAsLocation:
				Text = Localize.GetText(m_rm, "Header.SaveAsLocation.Text");
				break;
			case SearchLocationType.SelectLocation:
				Text = Localize.GetText(m_rm, "Header.SelectLocation.Text");
				break;
			}

			Icon = (Icon)m_rm.GetObject("ObberaIcon");

			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;

			Location = new Point(0, 0);
			StartPosition = FormStartPosition.CenterParent;

			Width = 780;
			BackColor = UIDefaults.BackColor;

			m_panel = new Panel();
			m_panel.Dock = DockStyle.Fill;
			m_panel.BackColor = Color.Transparent;
			this.Controls.Add(m_panel);

			TButtonX buttonSearch = new TButtonX(m_rm, "Search");
			buttonSearch.Left = 10;
			buttonSearch.Click += new EventHandler(FillLocations);
			m_panel.Controls.Add(buttonSearch);

			TLabel labelCustomerID = new TLabel();
			labelCustomerID.Top = 10;
			labelCustomerID.Left = buttonSearch.Right + 15;
			labelCustomerID.Text = (m_programType==ProgramType.ProgramTypePower)?Localize.GetText(m_rm, "Label.Plant.Text"):Localize.GetText(m_rm, "Label.CustomerID.Text");
			m_panel.Controls.Add(labelCustomerID);

			buttonSearch.Top = labelCustomerID.Bottom + 1;

			m_textCustomerID = new TTextBox();
			m_textCustomerID.Top = buttonSearch.Top;
			m_textCustomerID.Left = buttonSearch.Right + 15;
			m_textCustomerID.Width = buttonSearch.Width;
			m_panel.Controls.Add(m_textCustomerID);

			TLabel labelCustomerName = new TLabel();
			labelCustomerName.Top = labelCustomerID.Top;
			labelCustomerName.Left = m_textCustomerID.Right + 15;
			labelCustomerName.Text = Localize.GetText(m_rm, "Label.CustomerName.Text");
			if(m_programType!=ProgramType.ProgramTypePower)
				m_panel.Controls.Add(labelCustomerName);

			m_textCustomerName = new TTextBox();
			m_textCustomerName.Top = buttonSearch.Top;
			m_textCustomerName.Left = m_textCustomerID.Right + 15;
			m_textCustomerName.Width = buttonSearch.Width;
			m_panel.Controls.Add(m_textCustomerName);

			TLabel labelSystemID = new TLabel();
			labelSystemID.Top = labelCustomerID.Top;
			labelSystemID.Left = m_textCustomerName.Right + 15;
			labelSystemID.Text = Localize.GetText(m_rm, "Label.SystemID.Text");
			if(m_programType!=ProgramType.ProgramTypePower)
				m_panel.Controls.Add(labelSystemID);

			m_textSystemID = new TTextBox();
			m_textSystemID.Top = buttonSearch.Top;
			m_textSystemID.Left = m_textCustomerName.Right + 15;
			m_textSystemID.Width = buttonSearch.Width;
			m_panel.Controls.Add(m_textSystemID);

			TLabel labelSystemName = new TLabel();
			labelSystemName.Top = labelCustomerID.Top;
			labelSystemName.Left = m_textSystemID.Right + 15;
			labelSystemName.Text = Localize.GetText(m_rm, "Label.SystemName.Text");
			m_panel.Controls.Add(labelSystemName);

			m_textSystemName = new TTextBox();
			m_textSystemName.Top = buttonSearch.Top;
			m_textSystemName.Left = m_textSystemID.Right + 15;
			m_textSystemName.Width = buttonSearch.Width;
			m_panel.Controls.Add(m_textSystemName);

			if(m_programType==ProgramType.ProgramTypePower)
			{
				m_textCustomerName.Hide();
				m_textSystemID.Hide();

				labelSystemName.Left = labelCustomerName.Left;
				m_textSystemName.Left = m_textCustomerName.Left;
			}

			m_dataListPC = new TDataList();
			m_dataListPC.CheckBoxes = false;
			m_dataListPC.MultiSelect = false;
			m_dataListPC.Top = buttonSearch.Bottom + 10;
			m_dataListPC.Left = 10;
			m_dataListPC.Width = m_textSystemName.Right - m_dataListPC.Left;
			m_dataListPC.Height = 400;
			m_dataListPC.OrderColumn = (m_programType==ProgramType.ProgramTypePower)?"CustomerIDShown":"SystemIDShown";
			m_dataListPC.Preferences = cfg.getValueLong("TDataList.SearchLocationDialog2", String.Empty);
			m_dataListPC.selectionEvent += new TDataListSelectionEventHandler(OnSelectionLocationsChanged);
			m_dataListPC.viewEvent += new EventHandler(OnOKButtonClick);
			{
				int widthID = -14;
				int widthSystemID = -14;
				int widthRefrigerant = 0;

				string strHolderID = "CustomerID";
				string strHolderIDShown = "CustomerIDShown";

				switch(m_programType)
				{
				case ProgramType.ProgramTypePower:
					widthID = 0;
					widthSystemID = 0;
					strHolderID = "Plant";
					strHolderIDShown = "PlantShown";
					break;
				case ProgramType.ProgramTypeSF6:
					widthRefrigerant = -14;
					break;
				}
				m_dataListPC.AddColumn(m_rm, strHolderID, 0, "CustomerID", TColumnOrder.TColumnOrderDescending);
				m_dataListPC.AddColumn(m_rm, strHolderIDShown, -14, "CustomerIDShown", TColumnOrder.TColumnOrderDescending);
				m_dataListPC.AddColumn(m_rm, "CustomerName", widthID, "LastName", TColumnOrder.TColumnOrderDescending);

				m_dataListPC.AddColumn(m_rm, "SystemID", 0, "SystemID", TColumnOrder.TColumnOrderDescending);
				m_dataListPC.AddColumn(m_rm, "SystemIDShown", widthSystemID, "SystemIDShown", TColumnOrder.TColumnOrderDescending);
				m_dataListPC.AddColumn(m_rm, "Description", -14, "Identifier", TColumnOrder.TColumnOrderDescending);
				m_dataListPC.AddColumn(m_rm, "Refrigerant", widthRefrigerant, "Refrigerant", TColumnOrder.TColumnOrderDescending);

				m_dataListPC.AddColumn(m_rm, "Street", -14, "Street", TColumnOrder.TColumnOrderDescending);
				if (Address.IsZIPBeforeCity())
				{
					m_dataListPC.AddColumn(m_rm, "ZIPCode", -12, "ZIPCode", TColumnOrder.TColumnOrderDescending);
					m_dataListPC.AddColumn(m_rm, "City", -14, "City", TColumnOrder.TColumnOrderDescending);
				}
				else
				{
					m_dataListPC.AddColumn(m_rm, "City", -14, "City", TColumnOrder.TColumnOrderDescending);
					m_dataListPC.AddColumn(m_rm, "ZIPCode", -12, "ZIPCode", TColumnOrder.TColumnOrderDescending);
				}
			}
			m_panel.Controls.Add(m_dataListPC);

			m_infoBox = new TInfoBox();
			if (m_programType == ProgramType.ProgramTypePower)
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Info.SelectFolder.Text");
			}
			else
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Info.SelectCustomer.Text");
			}
			m_infoBox.Left = m_dataListPC.Left;
			m_infoBox.Width = m_dataListPC.Width;
			m_infoBox.Height = 60;
			m_infoBox.Top = m_dataListPC.Bottom + 15;
			m_panel.Controls.Add(m_infoBox);

			m_buttonOK = new TButtonX(m_rm, "OK");
			m_buttonOK.Enabled = false;
			m_buttonOK.Left = m_infoBox.Left;
			m_buttonOK.Top = m_infoBox.Bottom + 15;
			m_buttonOK.Click += new EventHandler(OnOKButtonClick);
			m_panel.Controls.Add(m_buttonOK);

			TButtonX buttonCancel = new TButtonX(m_rm, "Cancel");
			buttonCancel.Location = new Point(m_buttonOK.Right + 15, m_buttonOK.Top);
			buttonCancel.Click += new EventHandler(OnCancelButtonClick);
			m_panel.Controls.Add(buttonCancel);

			AcceptButton = m_buttonOK;
			CancelButton = buttonCancel;

			Height = m_buttonOK.Bottom + (int)(80*UIDefaults.ScaleFactor);
			Width = m_dataListPC.Right + (int)(26 * UIDefaults.ScaleFactor); 

			FillLocations(this, EventArgs.Empty);

			ResumeLayout();

			m_dataListPC.Focus();
		}

		private void OnOKButtonClick(object sender, EventArgs e)
		{
			DalmeRex.Config cfg = new DalmeRex.Config(m_database);
			cfg.setValueLong("TDataList.SearchLocationDialog2", m_dataListPC.Preferences);

			DialogResult = DialogResult.OK;
			Close();
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			DalmeRex.Config cfg = new DalmeRex.Config(m_database);
			cfg.setValueLong("TDataList.SearchLocationDialog2", m_dataListPC.Preferences);

			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void FillLocations(Object sender, EventArgs e)
		{
			// build search string
			FieldList fieldList = new FieldList();
			fieldList.AddField("Customer.CustomerIDShown", m_textCustomerID.Text);
			fieldList.AddField("Customer.LastName", m_textCustomerName.Text);
			fieldList.AddField("System.SystemIDShown", m_textSystemID.Text);
			fieldList.AddField("System.Identifier", m_textSystemName.Text);

			string strCommand = "SELECT System.SystemID, System.SystemIDShown, System.CustomerID, Customer.CustomerIDShown, Customer.LastName, System.Identifier, System.Street, System.ZIPCode, System.City, System.Refrigerant FROM Customer, System ";
			bool bNotEntryYet = true;
			for (int i = 0; i < fieldList.Count; i++)
			{
				if (fieldList.GetField(i).Length > 0)
				{
					if (bNotEntryYet)
					{
						strCommand += " WHERE ";
						bNotEntryYet = false;
					}
					else
					{
						strCommand += " AND ";
					}

					strCommand += fieldList.GetFieldName(i) + " LIKE '" + fieldList.GetField(i).Replace("*", "%").Replace("?", "_").Replace("'", "''") + "%'";
				}
			}

			if (bNotEntryYet)
			{
				strCommand += " WHERE Customer.CustomerID = System.CustomerID";
			}
			else
			{
				strCommand += " AND Customer.CustomerID = System.CustomerID";
			}

			if (m_bRemoveNoname)
			{
				strCommand += " AND Customer.LastName <> 'NONAME'";
			}

			m_dataListPC.DataSet = m_database.FillDataSet(strCommand);

			if (m_dataListPC.Items.Count == 0)
			{
				if (m_bAddNoname == true)
				{
					if (bNotEntryYet)
					{
						// add noname system description
						System.Data.DataSet dataSetAddition = new System.Data.DataSet("DataSetRead");
						System.Data.DataTable dataTableAddition = new System.Data.DataTable("Read");
						dataTableAddition.Columns.Add("CustomerID", System.Type.GetType("System.String"));
						dataTableAddition.Columns.Add("CustomerIDShown", System.Type.GetType("System.String"));
						dataTableAddition.Columns.Add("LastName", System.Type.GetType("System.String"));
						dataTableAddition.Columns.Add("SystemID", System.Type.GetType("System.String"));
						dataTableAddition.Columns.Add("SystemIDShown", System.Type.GetType("System.String"));
						dataTableAddition.Columns.Add("Identifier", System.Type.GetType("System.String"));

						dataSetAddition.Tables.Add(dataTableAddition);

						string strValue = SydaTia.Localize.GetText(m_rm, "Label.Noname.Text");

						System.Data.DataRow newRow = dataTableAddition.NewRow();
						newRow["CustomerID"] = strValue;
						newRow["CustomerIDShown"] = strValue;
						newRow["LastName"] = strValue;
						newRow["SystemID"] = "0";
						newRow["SystemIDShown"] = "0";
						newRow["Identifier"] = strValue;
						dataTableAddition.Rows.Add(newRow);

						m_dataListPC.DataSet = dataSetAddition;
					}
				}
			}

			m_dataListPC.Focus();
		}

		private void OnSelectionLocationsChanged(object sender, TDataListSelectionEventArgs e)
		{
			FieldList fieldList = e.FieldList;
			m_strSelectedSystemID = fieldList.GetField("SystemID");
			m_buttonOK.Enabled = m_strSelectedSystemID.Length > 0;
		}

		public string SelectedSystemID
		{
			get { return m_strSelectedSystemID; }
		}
	}
}
