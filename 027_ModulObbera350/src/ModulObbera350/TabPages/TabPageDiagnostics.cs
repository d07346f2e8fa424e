/*
 * Shows the error states read from the selected measure box in a two-column list, or an info box
 * when nothing can be shown. The Connected setter, SetActualMessbox and the Refresh button all
 * lead to FillList. FillList first sets page visibility, then either reads the errors or falls
 * back to the info box. Init must run before any of these, because FillList uses the controls that
 * Init creates.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using DalmeRex;
using SydaTia;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera350;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Obbera350.TabPages
{
	/// <summary>
	/// Diagnostics page of the Obbera 350
	/// </summary>
	internal class TabPageDiagnostics : TabPageConfig
	{
		#region Class Variables

		private ResourceManager m_rm;

		private Database m_database;
		private ElnoRex.Obbera350.Obbera350 m_device;
		private bool m_bConnected;
		private Messbox m_messbox;

		private TDataList m_dataList;
		private TInfoBox m_infoBox;
		private TButtonX m_buttonRefresh;

		#endregion

		#region Constructor

		public TabPageDiagnostics(ResourceManager rm, Database database)
		{
			m_rm = rm;

			m_database = database;

			m_messbox = null;

			Text = Localize.GetText(m_rm, "Tab.Diagnostics.Text");
		}

		/// <summary>
		/// Initializer
		/// </summary>
		public override void Init()
		{
			Config conf = new Config(m_database);

			m_dataList = new TDataList();
			// Column layout preferences are loaded from the config key, with an empty string as
			// the fallback.
			m_dataList.Preferences = conf.getValueLong("TDataList.Diagnostics350", String.Empty);
			m_dataList.Location = new System.Drawing.Point(10, 10);
			m_dataList.MultiSelect = false;
			// This is only the starting size; OnResizePage recalculates the list bounds whenever
			// the page resizes.
			m_dataList.Size = new System.Drawing.Size(this.TabPage.Width - 16, this.TabPage.Height - 110);
			m_dataList.AddColumn(m_rm, "ErrorNumber", -20, "ErrorNumber", TColumnOrder.Ascending);
            m_dataList.AddColumn(m_rm, "ErrorText", -60, "ErrorText", TColumnOrder.None);
            m_dataList.OrderColumn = "ErrorNumber";
			// The list starts hidden and is shown only after a successful read in FillList.
			m_dataList.Hide();
			this.TabPage.Controls.Add(m_dataList);

			m_infoBox = new TInfoBox();
			m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NoErrors.Text");
			this.TabPage.Controls.Add(m_infoBox);

			m_buttonRefresh = new TButtonX(m_rm, "Refresh");
			m_buttonRefresh.Click += new EventHandler(OnRefresh);
			this.TabPage.Controls.Add(m_buttonRefresh);

			this.TabPage.Resize += new EventHandler(OnResizePage);

			m_bConnected = false;
		}

		private void OnResizePage(object sender, EventArgs e)
		{
			m_buttonRefresh.Left = 10;
			m_buttonRefresh.Top = this.TabPage.Height - 10 - m_buttonRefresh.Height;
			m_dataList.Width = this.TabPage.Width - 24;
			m_dataList.Height = this.TabPage.Height - 40 - m_buttonRefresh.Height;
			// The info box takes the same rectangle as the list, so whichever one FillList shows
			// fills the same area.
			m_infoBox.Bounds = m_dataList.Bounds;
		}

		/// <summary>
		/// Connected device
		/// </summary>
		public override ElnoRex.Obbera350.Obbera350 Device
		{
			set { m_device = value; }
			get { return m_device; }
		}

		/// <summary>
		/// Indicates that the device is connected
		/// </summary>
		public override bool Connected
		{
			set
			{
				m_bConnected = value;
				FillList();
			}
		}

		/// <summary>
		/// An actual measure box is connected
		/// </summary>
		/// <param name="messbox"></param>
		public override void SetActualMessbox(Messbox messbox)
		{
			m_messbox = messbox;
			FillList();
		}

		private void FillList()
		{
			// The page is visible only when a measure box is set and the device is connected.
			if ((m_messbox != null) && m_bConnected)
				this.Visible = true;
			else this.Visible = false;

			if (    (!m_bConnected)
				 || (m_messbox == null))
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NoErrors.Text");
				m_infoBox.Show();
				m_dataList.Hide();
				return;
			}

			m_dataList.Items.Clear();
			m_dataList.Enabled = true;

			try
			{
				// The device is addressed through the box's CanID before reading, so the errors
				// come from the selected box.
				m_device.CanID = m_messbox.CanID;

				DataSet DSRead = new DataSet("DataSetRead");
				System.Data.DataTable DTRead = new System.Data.DataTable("Read");
				DTRead.Columns.Add("ErrorText", typeof(String));
                DTRead.Columns.Add("ErrorNumber", typeof(String));
                DSRead.Tables.Add(DTRead);

				ErrorState [] lErrorText = m_device.GetErrorState();
				// A null result leaves the previous DataSet in place, but the list is still shown
				// with its items cleared.
				if (lErrorText != null)
				{
					for (int j = 0; j < lErrorText.Length; j++)
					{
						DataRow row = DTRead.NewRow();
                        row["ErrorNumber"] = lErrorText[j].Number.ToString();
						row["ErrorText"] = lErrorText[j].Text;
						DTRead.Rows.Add(row);
					}
					m_dataList.DataSet = DSRead;
				}
				
				m_infoBox.Hide();
				m_dataList.Show();

			}
			catch (Exception ex)
			{
				// A failed read shows the exception text in the info box in place of the list.
				m_infoBox.Text = ex.Message;
				m_infoBox.Show();
				m_dataList.Hide();
			}
		}

		private void OnRefresh(object sender, EventArgs e)
		{
			FillList();
		}

		#endregion
	}
}
