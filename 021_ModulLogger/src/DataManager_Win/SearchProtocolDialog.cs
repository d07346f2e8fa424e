/*
 * Shows a modal dialog that lists measurement protocol records from the database and lets the user
 * select one or more of them. The constructor builds the layout, binds the list columns and calls
 * OnFillList once. Toggling the hide-connect checkbox reruns the query. Once the dialog closes,
 * the caller reads SelectedItems for the count and passes an index below it to the Get methods,
 * which read cells of the current selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI;
using Obbera.UI.Controls;

namespace Obbera.Modul.Logger
{
	public class SearchProtocolDialog : System.Windows.Forms.Form
	{
		private Database		m_database;
		private TDataList		m_dataList;
		private TButtonX		m_buttonOK;
		/// <summary>
		/// Maps measurement type values to display names. It renders the Device column and, in
		/// GetMeasureType, maps a shown name back to its value.
		/// </summary>
		private FieldList		m_translateType;
		private TCheckBox		m_checkHideConnect;
		private Panel			m_panel;
		
		public SearchProtocolDialog(ResourceManager rm, Database database, ProgramType programType)
		{
			m_database = database;

			this.SuspendLayout();

			// Docking the toolbar manager into the form gives it the rounded Office 2007 frame;
			// the manager is held only in this local.
			Infragistics.Win.UltraWinToolbars.UltraToolbarsManager manager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager();
			manager.Office2007UICompatibility = true;
			manager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedSizable;
			manager.DockWithinContainer = this;

			// Eigenschaften für das Fenster festlegen
			this.DialogResult = DialogResult.Cancel;
			this.Icon = (System.Drawing.Icon)rm.GetObject("ObberaIcon");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Text = Localize.GetText(rm, "SearchProtocol.Header");
			this.ShowInTaskbar = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.BackColor = UIDefaults.BackColor;
			this.Location = new Point(0, 0);
			this.StartPosition = FormStartPosition.CenterParent;
			this.Width = 720;
			this.Height = 480;
			// Panel
			m_panel = new Panel();
			m_panel.Dock = DockStyle.Fill;
			m_panel.BackColor = Color.Transparent;
			this.Controls.Add(m_panel);


			// Eigenschaften für die OK-Schaltfläche festlegen
			m_buttonOK = new TButtonX(rm, "OK");
			m_buttonOK.Left = 10;
			// Puts the buttons near the bottom of the fixed 480 pixel form. With a scale factor of
			// 1 and a 30 pixel button, the top is 480 - 40 - 40 - 30 = 370.
			m_buttonOK.Top = this.Height - 40 - (int)(40 * UIDefaults.ScaleFactor) - m_buttonOK.Height;
			m_buttonOK.Click += new EventHandler(OnOKButtonClick);
			m_panel.Controls.Add(m_buttonOK);


			// Eigenschaften für die Abbrechen-Schaltfläche festlegen
			TButtonX shortcutControl = new TButtonX(rm, "Cancel");
			shortcutControl.Left = m_buttonOK.Right + 15;
			shortcutControl.Top = m_buttonOK.Top;
			shortcutControl.Click += new EventHandler(OnCancelButtonClick);
			m_panel.Controls.Add(shortcutControl);

			
			// Checkbox Hide Connect
			m_checkHideConnect = new TCheckBox();
			m_checkHideConnect.Left = shortcutControl.Right + 15;
			m_checkHideConnect.Text = Localize.GetText(rm, "Check.HideConnect.Text");
			m_checkHideConnect.Checked = true;
			m_checkHideConnect.AutoSize = true;
			// Each toggle reloads the list with the query for the new state.
			m_checkHideConnect.CheckedChanged += new EventHandler(OnFillList);
			m_checkHideConnect.Top = shortcutControl.Top;
			m_panel.Controls.Add(m_checkHideConnect);

			// Eigenschaften für die Protokoll-Datensatzliste festlegen
			m_translateType = MeasureTypes.TranslateNames(database, programType);
			FieldList fields = new FieldList();
			fields.AddField("NONAME", String.Empty);

			m_dataList = new TDataList();
			m_dataList.MultiSelect = true;
			m_dataList.Top = 5;
			m_dataList.Left = 5;
			m_dataList.Width = this.Width - 24;
			// The list fills the space above the buttons, leaving a 10 pixel gap. In the example
			// above its height is 370 - 10 - 5 = 355.
			m_dataList.Height = m_buttonOK.Top - 10 - m_dataList.Top;
			m_dataList.AddColumn(rm, "MeasurementID", 0, "MeasurementID", TColumnOrder.Asc);
			m_dataList.AddColumn(rm, "MeasureTime", -25, "MeasureTime", TColumnOrder.Desc, TDateFormat.DateShortTimeShort);
			m_dataList.AddColumn(rm, "EndTime", 0, "EndTime", TColumnOrder.Desc, TDateFormat.DateShortTimeShort);
			m_dataList.AddColumn(rm, "Device", -25, "Type", TColumnOrder.Normal, m_translateType);
			m_dataList.AddColumn(rm, "Measurand", -25, "SystemIDShown", TColumnOrder.Normal, fields);
			m_dataList.AddColumn(rm, "Remark", -25, "Remark", TColumnOrder.Normal);
			m_dataList.OrderColumn = "MeasureTime";
			m_dataList.selectionEvent += new TDataListSelectionEventHandler(OnSelectionChanged);
			m_panel.Controls.Add(m_dataList);
			
			this.AcceptButton = m_buttonOK;
			this.CancelButton = shortcutControl;
			
			this.ResumeLayout();
			this.Refresh();

			// The first load runs last, after every control the handler touches has been created.
			OnFillList(this, EventArgs.Empty);
		}

		private void OnOKButtonClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			Close();
		}
		
		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Runs the query for the checkbox state and replaces the list's data set with the result.
		/// It then selects only the last row, scrolls it into view and focuses the list. When there
		/// are no rows, nothing is selected.
		/// </summary>
		private void OnFillList(object sender, EventArgs e)
		{
			String strSQL = String.Empty;
			if (m_checkHideConnect.Checked == true)
			{
				// Both queries join System to Measurement on SystemID and filter on the same Type
				// values. The checked variant adds the ParentID condition.
				strSQL = "SELECT System.SystemIDShown, Measurement.MeasurementID, Measurement.MeasureTime, Measurement.EndTime, Measurement.Type, Measurement.Remark FROM System, Measurement WHERE ( Type = 350 OR Type = 351 OR Type = 175 OR TYPE = 199 ) AND NOT ( ParentID LIKE '%') AND ( System.SystemID = Measurement.SystemID )";
			}
			else
			{
				strSQL = "SELECT System.SystemIDShown, Measurement.MeasurementID, Measurement.MeasureTime, Measurement.EndTime, Measurement.Type, Measurement.Remark FROM System, Measurement WHERE ( Type = 350 OR Type = 351 OR Type = 175 OR TYPE = 199 ) AND ( System.SystemID = Measurement.SystemID )";
			}
			m_dataList.DataSet = m_database.FillDataSet(strSQL);
			int count = m_dataList.Items.Count;
			if (count > 0)
			{
				for (int i = 0; i < m_dataList.Items.Count; ++i)
				{
					m_dataList.Items[i].Selected = false;
				}
				m_dataList.Items[count - 1].Selected = true;
				m_dataList.EnsureVisible(count - 1);
			}
			m_dataList.Focus();
		}
		
		/// <summary>
		/// Valid indexes for the Get methods run from 0 to this count minus 1.
		/// </summary>
		public int SelectedItems
		{
			get { return m_dataList.SelectedItems.Count; }
		}

		public String GetMeasurementID(int iIndex)
		{
			return m_dataList.SelectedItems[iIndex].SubItems[0].Text;
		}

		public String GetMeasureType(int iIndex)
		{
			String strText = m_dataList.SelectedItems[iIndex].SubItems[3].Text;
			// Compares the shown text with each translated value and takes the matching field
			// name. The loop never stops early, so with duplicate values the last match wins. Text
			// with no match is returned unchanged.
			for (int i = 0, c = m_translateType.Count; i < c; ++i)
			{
				if (m_translateType.GetField(i) == strText)
				{
					strText = m_translateType.GetFieldName(i);
				}
			}
			return strText;
		}

		public String GetMeasurand(int iIndex)
		{
			return m_dataList.SelectedItems[iIndex].SubItems[4].Text;
		}

		public String GetStartTime(int iIndex)
		{
			return m_dataList.SelectedItems[iIndex].SubItems[1].Text;
		}

		public String GetEndTime(int iIndex)
		{
			return m_dataList.SelectedItems[iIndex].SubItems[2].Text;
		}
	
		private void OnSelectionChanged(object sender, TDataListSelectionEventArgs e)
		{
			// OK is enabled only while at least one row is selected.
			m_buttonOK.Enabled = (m_dataList.SelectedItems.Count > 0);
		}
	}
}
