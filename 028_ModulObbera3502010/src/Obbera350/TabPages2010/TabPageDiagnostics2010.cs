/*
 * Shows the device's error list on a tab page and lets the user confirm all errors. Init builds
 * the data list and the Refresh and ConfirmAll buttons. Both buttons lead to FillList, which reads
 * the error states from the device into a two-column DataSet and shows it. The page stays hidden
 * when no measuring box is connected, and for the obbera805 device type.
 */
using System;
using Log = SydaTia.Log;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using ElnoRex;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;


namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
	internal class TabPageDiagnostics2010 : TabPageConfig2010
	{
		#region Instanzvariablen

		private ResourceManager m_rm;
		private Database m_database;
		private TDataList m_dataList;
		private TButtonX m_buttonConfirm;

		#endregion

		#region Konstruktoren

		public TabPageDiagnostics2010(ResourceManager rm,
									  Database database)
		{
			m_rm = rm;
			m_database = database;

			Text = Localize.GetText(m_rm, "Tab.Diagnostics.Text");
		}

		#endregion

		#region Methoden

		#region Event-Handler

		/// <summary>
		/// Confirms all log messages on the device, then reloads the list. A DeviceException is
		/// swallowed, which also skips the reload.
		/// </summary>
		private void OnConfirm(
								object	sender,
								EventArgs e)
		{
			try
			{
				Device.ConfirmLogMessages();
				OnRefresh(this, EventArgs.Empty);
			}
			catch (DeviceException)
			{
			}
		}

		private void OnResizePage(
								object	sender, 
								EventArgs e)
		{
			// The list takes the full user-area width and reaches down to the bottom of the user
			// area.
			Resize();

			m_dataList.Width = WidthUserArea;
			m_dataList.Height = BottomUserArea - m_dataList.Top;
		}

		private void OnRefresh(
								object	sender,
								EventArgs e)
		{
			FillList();
		}

		#endregion

		public override void Init()
		{
			base.Init();
			Visible = false;

			Config config = new Config(m_database);

			// The list starts hidden and only becomes visible once FillList has loaded data into
			// it.
			m_dataList = new TDataList();
			m_dataList.Preferences = config.getValueLong("TDataList.Diagnostics350", String.Empty);
			m_dataList.Location = new Point(10, 10);
			m_dataList.MultiSelect = false;
			m_dataList.Size = new Size(TabPage.Width - 16, TabPage.Height - 110);
			// ErrorNumber is sorted as an integer even though FillList stores it as a string.
			m_dataList.AddColumn(m_rm, "ErrorNumber", -20, "ErrorNumber", TColumnOrder.INTEGER);
			m_dataList.AddColumn(m_rm, "ErrorText", -60, "ErrorText", TColumnOrder.STRING);
			m_dataList.OrderColumn = "ErrorNumber";
			m_dataList.Hide();
			TabPage.Controls.Add(m_dataList);

			TButtonX btnRead = new TButtonX(m_rm, "Refresh");
			Buttons.Add(btnRead);
			TabPage.Controls.Add(btnRead);
			btnRead.Click += new EventHandler(OnRefresh);

			m_buttonConfirm = new TButtonX(m_rm, "ConfirmAll");
			Buttons.Add(m_buttonConfirm);
			TabPage.Controls.Add(m_buttonConfirm);
			m_buttonConfirm.Click += new EventHandler(OnConfirm);

			TabPage.Resize += new EventHandler(OnResizePage);

			InfoBox.Text = Localize.GetText(m_rm, "Infobox.Diagnostics.Text");
			IsDirty = false;
		}

		protected override void FillList()
		{
			// The page is visible only while a box is present and connected; the device-type check
			// below can still override this to hidden.
			if(Messbox != null && Connected)
			{
				Visible = true;
			}
			else
			{
				Visible = false;
			}
			if(this.Device.DeviceType == ElnoRex.DeviceType.obbera805)
			{
				Visible = false;
				return;
			}
			if ((!Connected) || (Messbox == null))
			{
				m_dataList.Hide();
				return;
			}


			m_dataList.Items.Clear();
			m_dataList.Enabled = true;

			try
			{
				this.m_device.CanID = this.Messbox.CanID;


				System.Data.DataSet dt = new System.Data.DataSet("DataSetRead");
				System.Data.DataTable dtTable = new System.Data.DataTable("Read");
				
				dtTable.Columns.Add("ErrorText", typeof(string));
				dtTable.Columns.Add("ErrorNumber", typeof(string));
				dt.Tables.Add(dtTable);

				

				ErrorState[] errorState = this.m_device.GetErrorState();
				if (errorState != null)
				{
                    // ConfirmAll is enabled only when at least one error is present.
                    m_buttonConfirm.Enabled = (errorState.Length > 0);
					for (int n = 0; n < errorState.Length; n++)
					{
						System.Data.DataRow dtRow = dtTable.NewRow();
						dtRow["ErrorNumber"] = errorState[n].Number.ToString();
                        // A text containing "Err_" goes into the localized template at "#", and
                        // every "Err_" is then stripped. For example, with the template "Unknown
                        // #", the text "Err_42" becomes "Unknown 42".
                        if ((errorState[n].Text != null) && errorState[n].Text.Contains("Err_"))
                        {
                            // Fehlermeldung ist nicht lokalisiert
                            dtRow["ErrorText"] = Localize.GetText(m_rm, "UnknownError.Text").Replace("#", errorState[n].Text).Replace("Err_","");
                        }
                        else
                        {
                            // A null text becomes empty, and every backslash-hyphen pair is
                            // removed.
                            dtRow["ErrorText"] = (errorState[n].Text ?? string.Empty).Replace("\\-", string.Empty);
                        }
						dtTable.Rows.Add(dtRow);
					}
						this.m_dataList.DataSet = dt;
				}

				m_dataList.Show();
				Visible = true;
			}
			catch (Exception ex)
			{
				// Any failure is logged as Fatal through the device, and the page is hidden.
				Device.OnLogMessage(Log.LogType.Fatal, 0, Format.Exception(ex));
				Visible = false;
			}
		}

		
		
		
		#endregion

	}
}
