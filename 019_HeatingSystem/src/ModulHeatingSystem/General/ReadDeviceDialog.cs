/*
 * Shows a dialog that lists heating-check protocols held by a connected device and stores the
 * checked ones as measurements of one system. The constructor builds the list and a backing
 * DataTable. A one-shot 250 ms timer then fetches the device protocols, adds a row for each
 * matching type and starts a 10 s timer that polls the device. OK reads each checked protocol,
 * inserts it under a new measurement id and collects the ids in MeasurementIDs; the result is OK
 * only if at least one id was collected. Cancel and closing stop the polling timer, and a failed
 * poll closes the dialog.
 */
using System;
using System.Resources;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Infragistics.Win.UltraWinToolbars;
using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera330General;
using Obbera.UI;
using Obbera.UI.Controls;

namespace Obbera.Modul.HeatingSystem
{
	using Measurement = DalmeRex.Measurement;
	/// <summary>
	/// Read locations from device
	/// </summary>
	class ReadDeviceDialog : Form
	{
		#region Datamember
		/// <summary>
		/// Sub-item index read in OnOKButtonClick; by the order of the AddColumn calls it is the
		/// second column, DeviceID, which holds the protocol's position in m_protocols.
		/// </summary>
		private const int m_iColMeasurementID = 1;
		private ResourceManager m_rm;							// resource manager
		private Panel m_panel;									// main panel
		private Database m_database;							// database
		private TDataList m_dataList;							// list
		private TInfoBox m_infoBox;								// info box
		private TButtonX m_buttonOK;							// Ok button
		private TButtonX m_buttonCancel;						// cancel button
		private FieldList m_translateType;						// translate field list
		private string m_strSystemID;							// system id
		private DataSet m_dataSet;								// data set
		private Obbera330General m_obbera330;					// obbera 330 general
		private System.Windows.Forms.Timer m_timer;				// timer
		/// <summary>
		/// Set by the read timer; the positions stored in the list index into this collection.
		/// </summary>
		private Protocols m_protocols;							// protocols
		/// <summary>
		/// Filled by OnOKButtonClick and exposed through MeasurementIDs; its count also decides the
		/// dialog result.
		/// </summary>
		private List<string> m_strMeasurementIDs;				// measurement ids
		#endregion

		#region Construction / destruction
		public ReadDeviceDialog(ResourceManager rm, Database database, ProgramType programType, string strSystemID, Obbera330General obbera330)
		{
			// The wait cursor stays until the read timer has listed the protocols.
			Cursor.Current = Cursors.WaitCursor;
			m_rm = rm;
			m_obbera330 = obbera330;
			m_strMeasurementIDs = new List<string>();

			//
			// Main panel
			m_panel = new Panel();
			m_panel.BackColor = System.Drawing.Color.Transparent;
			m_panel.Dock = DockStyle.Fill;
			this.Controls.Add(m_panel);

			m_strSystemID = strSystemID;
			m_database = database;

			this.SuspendLayout();
			UltraToolbarsManager toolbarsManager = new UltraToolbarsManager();
			toolbarsManager.Office2007UICompatibility = true;
			toolbarsManager.FormDisplayStyle = FormDisplayStyle.RoundedFixed;
			toolbarsManager.DockWithinContainer = this;
			// Starts as Cancel; only OnOKButtonClick can set OK.
			DialogResult = DialogResult.Cancel;

			//
			// Form
			this.Icon = (Icon)rm.GetObject("ObberaIcon");
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Text = Localize.GetText(rm, "Header.ReadDeviceHeatingcheckMeasurement.Text");
			this.ShowInTaskbar = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.BackColor = UIDefaults.BackColor;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Width = 720;
			this.Height = 600;

			// info box
			m_infoBox = new TInfoBox();
			m_infoBox.Icon = (Icon)m_rm.GetObject("Wait.Icon");
			m_infoBox.Text = Localize.GetText(rm, "Label.WaitOpenDevice.Text");
			m_panel.Controls.Add(m_infoBox);

			// OK Button
			m_buttonOK = new TButtonX(rm, "OK");
			// OK stays disabled until at least one row is checked, and Cancel until the protocols
			// have been listed.
			m_buttonOK.Enabled = false;
			m_buttonOK.Click += new EventHandler(OnOKButtonClick);
			m_panel.Controls.Add(m_buttonOK);

			// cancel button
			m_buttonCancel = new TButtonX(rm, "Cancel");
			m_buttonCancel.Enabled = false;
			m_buttonCancel.Click += new EventHandler(OnCancelButtonClick);
			m_panel.Controls.Add(m_buttonCancel);

			//
			// List
			m_translateType = MeasureTypes.TranslateNames(database, programType);

			// data list
			m_dataList = new TDataList();
			m_dataList.MultiSelect = false;
			m_dataList.CheckBoxes = true;
			// Each column's fourth argument matches a column name of the Read table built below.
			m_dataList.AddColumn(m_rm, "Selection", -20, "Selected", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "DeviceID", 0, "DeviceID", TColumnOrder.Integer);
			m_dataList.AddColumn(m_rm, "OrderID", 0, "OrderID", TColumnOrder.Integer);
			m_dataList.AddColumn(m_rm, "MeasurementID", 0, "MeasurementID", TColumnOrder.Integer);
			m_dataList.AddColumn(m_rm, "CanID", 0, "CanID", TColumnOrder.Integer);
			m_dataList.AddColumn(m_rm, "FolderDevice", 0, "Folder", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "Identifier", -20, "SystemID", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "FolderSave", 0, "FolderSave", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "SystemIDSave", 0, "SystemIDSave", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "PlantSave", 0, "PlantSave", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "MeasureTime", -20, "MeasureTime", TColumnOrder.DateTime);
			m_dataList.AddColumn(m_rm, "Type", -40, "Type", TColumnOrder.Text, m_translateType);
			m_dataList.AddColumn(m_rm, "StateRead", 0, "State", TColumnOrder.Text);
			m_dataList.ItemChecked += new ItemCheckedEventHandler(OnSelectionChanged);
			m_panel.Controls.Add(m_dataList);

			// data set
			m_dataSet = new DataSet("DataSetRead");
			{

				// Every column is a string, so ids and times are stored as text and
				// OnOKButtonClick parses the position back with int.Parse.
				DataTable dt = new DataTable("Read");
				dt.Columns.Add("Selected", typeof(string));
				dt.Columns.Add("DeviceID", typeof(string));
				dt.Columns.Add("OrderID", typeof(string));
				dt.Columns.Add("MeasurementID", typeof(string));
				dt.Columns.Add("CanID", typeof(string));
				dt.Columns.Add("Folder", typeof(string));
				dt.Columns.Add("SystemID", typeof(string));
				dt.Columns.Add("FolderSave", typeof(string));
				dt.Columns.Add("SystemIDSave", typeof(string));
				dt.Columns.Add("PlantSave", typeof(string));
				dt.Columns.Add("MeasureTime", typeof(string));
				dt.Columns.Add("Type", typeof(string));
				dt.Columns.Add("State", typeof(string));
				m_dataSet.Tables.Add(dt);
				m_dataList.DataSet = m_dataSet;

				// start timer
				m_timer = new Timer();
				m_timer.Enabled = false;
				// Device liveness is polled every 10 s, but only after the protocol list has been
				// loaded.
				m_timer.Interval = 10000;
				m_timer.Tick += new EventHandler(OnTimer);

				Timer timerRead = new Timer();
				timerRead.Interval = 250;
				// One-shot timer: its first tick lists the protocols and disables itself, so the
				// listing runs from the message loop after construction.
				timerRead.Enabled = true;
				timerRead.Tick += delegate(object sender, EventArgs e)
				{
					int count = 0;

					m_protocols = m_obbera330.Protocols;
					foreach (Protocol protocol in m_protocols)
					{
						if (protocol.Type == 3011 ||
							 protocol.Type == 3012 ||
							 protocol.Type == 3013)
						{
							DataRow dr = dt.NewRow();
							// count is the protocol's position in m_protocols, not a row number,
							// because it advances for every protocol. Example: types 3011, 500,
							// 3013 give rows with DeviceID 0 and 2.
							dr["DeviceID"] = count.ToString();
							dr["OrderID"] = count.ToString();
							dr["MeasurementID"] = string.Empty;
							dr["Folder"] = protocol.Location.strFolder;
							dr["SystemID"] = protocol.Location.strLocation;
							dr["FolderSave"] = "-";
							dr["SystemIDSave"] = "-";
							dr["PlantSave"] = "-";
							dr["MeasureTime"] = protocol.StartTime.ToString("G");
							dr["CanID"] = protocol.CanID.ToString();
							dr["Type"] = protocol.Type.ToString();
							dr["State"] = "unknown";
							dt.Rows.Add(dr);
						}
						count++;
					}

					m_dataList.DataSet = m_dataSet;
					// Once the list is filled, polling starts, the read timer stops and Cancel
					// becomes usable.
					m_timer.Enabled = true;
					timerRead.Enabled = false;
					m_buttonCancel.Enabled = true;
					m_infoBox.Icon = (Icon)m_rm.GetObject("Info.Icon");
					m_infoBox.Text = Localize.GetText(m_rm, "Info.ReadDeviceHeatingcheckMeasurement.Text");
					Cursor.Current = Cursors.Default;
				};

				this.AcceptButton = m_buttonOK;
				this.CancelButton = m_buttonCancel;

				OnResize(this, EventArgs.Empty);
				m_panel.Resize += new EventHandler(OnResize);

				this.ResumeLayout();
				this.Refresh();
			}
		}
		#endregion

		#region Eventhandler
		/// <summary>
		/// Check device
		/// </summary>
		private void OnTimer(object sender, EventArgs e)
		{
			try
			{
				// Any exception from the liveness call is treated as a lost device and closes the
				// dialog with Cancel.
				m_obbera330.IsAlive();
			}
			catch
			{
				// device is unplugged, get out of here
				Obbera.UI.Errors.Error.showError(m_rm, 11071);
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		private void OnResize(object sender, EventArgs e)
		{
			// ok button
			m_buttonOK.Left = 10;
			// The buttons sit bottom-left, 10 px from the edges, with the 80 px info box above
			// them, and the list fills the rest. Example: a 704 × 561 panel with 30 px buttons
			// gives OK Top 521, info box Top 431 and Width 678, and list Height 421.
			m_buttonOK.Top = m_panel.Height - m_buttonOK.Height - 10;

			//cancel button
			m_buttonCancel.Left = m_buttonOK.Right + 15;
			m_buttonCancel.Top = m_buttonOK.Top;

			// info box
			m_infoBox.Left = m_buttonOK.Left;
			m_infoBox.Width = m_panel.Width - 16 - m_infoBox.Left;
			m_infoBox.Height = 80;
			m_infoBox.Top = m_buttonOK.Top - m_infoBox.Height - 10;

			// list
			m_dataList.Left = 0;
			m_dataList.Top = 0;
			m_dataList.Width = m_panel.Width;
			m_dataList.Height = m_infoBox.Top - 10;
		}

		/// <summary>
		/// Click on OK button
		/// </summary>
		private void OnOKButtonClick(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// Polling and both buttons are switched off first, so the device is not polled and OK
			// cannot be pressed again while protocols are read.
			m_timer.Enabled = false;
			m_infoBox.Icon = (Icon)m_rm.GetObject("Wait.Icon");
			m_infoBox.Text = Localize.GetText(m_rm, "Label.WaitReadDevice.Text");
			m_buttonOK.Enabled = false;
			m_buttonCancel.Enabled = false;
			Refresh();

			for (int i = 0; i < m_dataList.CheckedItems.Count; i++)
			{
				// The stored position picks the protocol back out of m_protocols; a checked row
				// with DeviceID 2 reads the third protocol.
				int id = int.Parse(m_dataList.CheckedItems[i].SubItems[m_iColMeasurementID].Text);
				string strXML = m_obbera330.ReadProtocol(m_protocols[id]);

				// save in database
				Measurement measurement = new Measurement(m_database);
				FieldList fieldList = new FieldList();

				// get next measurement id
				string strMeasurementID = measurement.GetNextMeasurementID();
				fieldList.AddField("MeasurementID", strMeasurementID);
				fieldList.AddField("SystemID", m_strSystemID);
				fieldList.AddField("MeasureTime", m_protocols[id].StartTime.ToString("G"));
				fieldList.AddField("EndTime", m_protocols[id].EndTime.ToString("G"));
				fieldList.AddField("Type", m_protocols[id].Type.ToString());

				// insert new record
				DatabaseError dbError = measurement.Insert(fieldList, strXML);
				// Successful and ForeignKey both add the id to the result list; any other error is
				// only shown, and the loop goes on with the next row.
				if (dbError == DatabaseError.Successful)
				{
					m_strMeasurementIDs.Add(strMeasurementID);
				}
				else if (dbError == DatabaseError.ForeignKey)
				{
					// invalid systemID
					m_strMeasurementIDs.Add(fieldList.GetField("MeasurementID"));
				}
				else
				{
					MessageBox.Show(this, dbError.ToString(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			// If every insert fails with another error, no id is collected and the result is
			// Cancel.
			DialogResult = m_strMeasurementIDs.Count > 0 ? DialogResult.OK : DialogResult.Cancel;
			Close();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Click on cancel button
		/// </summary>
		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			m_timer.Enabled = false;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Get list of measurement ids
		/// </summary>
		public List<string> MeasurementIDs
		{
			get
			{
				return m_strMeasurementIDs;
			}
		}

		/// <summary>
		/// Check selection changed
		/// </summary>
		private void OnSelectionChanged(object sender, ItemCheckedEventArgs e)
		{
			// Runs on every check or uncheck, so OK tracks whether any row is checked.
			m_buttonOK.Enabled = m_dataList.CheckedItems.Count > 0;
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// stop timer
			m_timer.Enabled = false;
			// Stopping the timer here covers every exit path, including the Close called from
			// OnTimer.
			base.OnClosing(e);
		}
		#endregion
	}
}
