/*
 * Lists every messbox of the connected device with CAN ID, type, serial number and name, and
 * reports the chosen one through MessboxChanged. Setting Connected either fills the list from
 * Device and selects this tab, or clears and disables it, so Device must be set before Connected
 * becomes true. A row's CAN ID text is the key linking it back to a messbox in
 * OnMessboxSelectionChanged and to ChangeDeviceName, so the CANID column has to stay first.
 */
using System;

using ObberaUI = Obbera.UI;

namespace Obbera.Modul.Obbera350.TabPages
{
	/// <summary>
	/// Verwaltung der Seite zur Anzeige des Geräteaufbaus.
	/// </summary>
	internal class TabPageBus : TabPageConfig
	{
		#region Attribute
		
		/// <summary>
		/// Resource-Manager
		/// </summary>
		private System.Resources.ResourceManager m_rm;

		/// <summary>
		/// Datenbank
		/// </summary>
		private DalmeRex.Database m_database;

		/// <summary>
		/// Messstellenliste
		/// </summary>
		private ObberaUI.Controls.TDataList m_dataList;
		
		/// <summary>
		/// Gerät
		/// </summary>
		private ElnoRex.Obbera350.Obbera350 m_device;

		/// <summary>
		/// Hilfetext
		/// </summary>
		private ObberaUI.Controls.TInfoBox m_infoBox;

		#endregion

		#region Konstruktor
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public TabPageBus (
			System.Resources.ResourceManager rm, 
			DalmeRex.Database					database
			)
			: base ()
		{
			m_rm		= rm;
			m_database	= database;
			this.Text = SydaTia.Localize.GetText (m_rm, "Tab.Bus.Text");
		}

		#endregion

		#region Öffentliche Methoden

		/// <summary>
		/// Seite initialisieren
		/// </summary>
		public override void Init ()
		{
			// Gestaltung der Liste
			DalmeRex.Config dbConfig = new DalmeRex.Config (m_database);
			SydaTia.FieldList fieldList = new SydaTia.FieldList ();
			// Pairs each type code, as FillList writes it from DeviceType.ToString(), with a
			// localized label; the list is handed to the Type column below.
			fieldList.AddField ("T350_BT", SydaTia.Localize.GetText (m_rm, "Device.T350_BT"));
			fieldList.AddField ("T350S_BT", SydaTia.Localize.GetText (m_rm, "Device.T350S_BT"));
			fieldList.AddField ("T350_M", SydaTia.Localize.GetText (m_rm, "Device.T350_M"));
			fieldList.AddField ("T350_XL", SydaTia.Localize.GetText (m_rm, "Device.T350_XL"));
			fieldList.AddField ("T350_MAR", SydaTia.Localize.GetText (m_rm, "Device.T350_MAR"));
			fieldList.AddField ("T350_S", SydaTia.Localize.GetText (m_rm, "Device.T350_S"));
			fieldList.AddField ("T454_MB", SydaTia.Localize.GetText (m_rm, "Device.T454_MB"));
			fieldList.AddField ("ANALOG", SydaTia.Localize.GetText (m_rm, "Device.ANALOG"));
			fieldList.AddField ("POWER", SydaTia.Localize.GetText (m_rm, "Device.POWER"));

			// Liste erstellen
			m_dataList = new ObberaUI.Controls.TDataList ();
			// Column layout preferences come from the database config under this key, with an
			// empty default.
			m_dataList.Preferences = dbConfig.getValueLong ("TDataList.Config350Bus", string.Empty);
			m_dataList.Location = new System.Drawing.Point (10, 10);
			m_dataList.MultiSelect = false;
			m_dataList.Size = new System.Drawing.Size (this.TabPage.Width - 16, this.TabPage.Height - 110);
			// The column order fixes the sub-item indexes that ChangeDeviceName relies on: 0 is
			// CANID, 3 is Name.
			m_dataList.AddColumn (m_rm, "CANID", -20, "CANID", ObberaUI.Controls.TColumnOrder.TypeLong);
			m_dataList.AddColumn (m_rm, "Type", -20, "Type", ObberaUI.Controls.TColumnOrder.TypeString, fieldList);
			m_dataList.AddColumn (m_rm, "SerialNumber", -20, "SerialNumber", ObberaUI.Controls.TColumnOrder.TypeString);
			m_dataList.AddColumn (m_rm, "Name", -35, "Name", ObberaUI.Controls.TColumnOrder.TypeString);
			// Sorting by CANID uses the long type given for that column, though FillList stores
			// the IDs as strings.
			m_dataList.OrderColumn = "CANID";
			m_dataList.SelectedIndexChanged += new EventHandler (this.OnMessboxSelectionChanged);
			this.TabPage.Controls.Add (m_dataList);

			//Anweisungsfeld
			m_infoBox = new ObberaUI.Controls.TInfoBox ();
			m_infoBox.Text = SydaTia.Localize.GetText (m_rm, "Infobox.SelectDevice.Text");
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			
            this.TabPage.Resize += new EventHandler (this.OnResizePage);
			// Called once directly to lay out the controls at the current page size; it must run
			// after m_infoBox exists, since the handler uses it.
			this.OnResizePage (this, EventArgs.Empty);
		}

		/// <summary>
		/// Größe des Tabs ändern
		/// </summary>
		private void OnResizePage (object sender, EventArgs e)
		{
			// InfoBox für Mitteilungen
			m_infoBox.Top = this.TabPage.Height - 90;
			m_infoBox.Width = this.TabPage.Width - 24;
			
			m_dataList.Width = this.TabPage.Width - 24;
			// The list fills the page down to a 15-pixel margin, e.g. a 400-high page with the
			// list at top 10 gives a height of 375.
			m_dataList.Height = this.TabPage.Height - m_dataList.Top - 15;
		}
		
		#endregion

		#region Öffentliche Eigenschaften
		
		/// <summary>
		/// Zugriff auf das Gerät
		/// </summary>
		public override ElnoRex.Obbera350.Obbera350 Device
		{
			get { return m_device; }
			set { m_device = value; }
		}
		
		/// <summary>
		/// Gibt an, ob die Seite ein Gerät darstellt oder nicht 
		/// </summary>
		public override bool IsDevice
		{
			// Overrides the base value so callers can tell this page presents the device.
			get { return true; }
		}

		/// <summary>
		/// Gibt an, ob das Gerät verbunden ist.
		/// </summary>
		public override bool Connected
		{
			set
			{
				// The page is visible only while connected.
				this.Visible = value;
				if (value)
				{
					// Verbunden
					this.FillList ();
					// Selecting this tab brings the freshly filled list to the front after
					// connecting.
					this.Selected = true;
				}
				else
				{
					// Nicht verbunden
					m_dataList.Items.Clear();
					// When disconnected, the emptied list is disabled until the next FillList
					// enables it again.
					m_dataList.Enabled = false;
				}
			}
		}

		#endregion

		#region Öffentliche Methoden

		/// <summary>
		/// Messstellenliste füllen
		/// </summary>
		private void FillList ()
		{
			// Liste löschen
			m_dataList.Items.Clear ();
			m_dataList.Enabled = true;

			// Liste zusammestellen
			System.Data.DataSet dataSet = new System.Data.DataSet ("DataSetRead");
			System.Data.DataTable dataTable = new System.Data.DataTable ("Read");
			// All columns are strings; the CAN ID text here must match the comparisons in
			// OnMessboxSelectionChanged and ChangeDeviceName.
			dataTable.Columns.Add ("CANID", typeof (System.String));
			dataTable.Columns.Add ("Type", typeof (System.String));
			dataTable.Columns.Add ("SerialNumber", typeof (System.String));
			dataTable.Columns.Add ("Name", typeof (System.String));

			dataSet.Tables.Add (dataTable);

			// Liste der Messstellen holen...
			ElnoRex.Obbera350.Messboxes messboxes = m_device.Messboxes;
			for (int i = 0; i < messboxes.Count; i++)
			{
				ElnoRex.Obbera350.Messbox messbox = messboxes.GetByIndex (i) as ElnoRex.Obbera350.Messbox;

				// ... und Liste zusammenstellen
				System.Data.DataRow dataRow = dataTable.NewRow ();
				int iCanID = messbox.CanID;
				dataRow ["CANID"]         = iCanID.ToString ();
				dataRow ["Type"]          = messbox.DeviceType.ToString ();
				// Serial numbers are zero-padded to eight digits, e.g. 1234 becomes "00001234".
				dataRow ["SerialNumber"]  = messbox.SerialNumber.ToString ().PadLeft (8, '0');
				dataRow ["Name"]          = messbox.DeviceName;
				dataTable.Rows.Add (dataRow);
			}
			m_dataList.DataSet = dataSet;
			if (dataTable.Rows.Count > 0)
			{
				// The first row is preselected so a messbox is chosen as soon as the list is
				// filled.
				m_dataList.Items [0].Selected = true;
			}
		}
		
		/// <summary>
		/// Änderung der ausgewählten Messstelle
		/// </summary>
		private void OnMessboxSelectionChanged (object sender, EventArgs e)
		{
			// Keine Messstelle ausgewählt
			if (m_dataList.SelectedItems.Count != 1)
			{
				// Anything other than exactly one selected row reports null, so listeners drop the
				// current messbox.
				this.OnMessboxChanged (null);
				return;
			}

			// Relies on the first column, CANID, being the item text.
			string messbox = m_dataList.SelectedItems [0].Text;

			ElnoRex.Obbera350.Messboxes messboxes = m_device.Messboxes;
			for (int i = 0; i < messboxes.Count; i++)
			{
				ElnoRex.Obbera350.Messbox messboxActual = messboxes.GetByIndex (i) as ElnoRex.Obbera350.Messbox;
				// Matched by string, as the list stores it; with no match no event is raised.
				if (messboxActual.CanID.ToString () == messbox)
				{
					this.OnMessboxChanged (messboxActual);
					break;
				}
			}
		}

		/// <summary>
		/// Änderung des Gerätenamens anzeigen
		/// </summary>
		/// <param name="CanID">Messstelle</param>
		/// <param name="Name">Gerätename</param>
		public override void ChangeDeviceName (int CanID, string Name)
		{
			for (int i = 0; i < m_dataList.Items.Count; i++)
			{
				// Only the displayed name in column 3 of the first matching row changes; the
				// device is not written here.
				if (m_dataList.Items [i].SubItems [0].Text == CanID.ToString ())
				{
					m_dataList.Items [i].SubItems [3].Text = Name;
					break;
				}
			}
		}
		
		#endregion
	}
}
