/*
 * Shows a modal picker that lists the measurements stored for one system and returns the IDs of
 * the rows the user ticks. The constructor builds the panel, OK and Cancel buttons, info box and
 * checkbox list, and lays them out once through OnResize. It then fills the list from the database
 * through OnFillList, so rows are loaded as soon as the dialog is created. Ticking rows enables OK
 * through OnSelectionChanged. After the form closes with DialogResult.OK, the caller reads
 * MeasurementIDs, which collects the text of each ticked row's MeasurementID column.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using System.Resources;

using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Obbera;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.ToolPackage;
using Obbera.UI.Errors;
using BrateVan;
using ElnoRex;

namespace Obbera.Modul.HeatingSystem
{
    class SelectMeasurementDialog : Form
    {
        /// <summary>
        /// Index of the MeasurementID sub-item in each row; it matches the position of the second
        /// AddColumn call below, so reordering the columns means changing this value too.
        /// </summary>
        private const int m_iColMeasurementID = 1;

        private Panel m_panel;
        private Database m_database;
        private TDataList m_dataList;
        private TInfoBox m_infoBox;
        private TButtonX m_buttonOK;
        private TButtonX m_buttonCancel;
        FieldList m_translateType;
        /// <summary>
        /// Value matched against the SystemID column with LIKE in OnFillList's query.
        /// </summary>
        private string m_strSystemID;

        public SelectMeasurementDialog(ResourceManager rm, Database database,ProgramType programType, string strSystemID)
        {
            m_panel = new Panel();
            m_panel.BackColor = Color.Transparent;
            m_panel.Dock = DockStyle.Fill;
            this.Controls.Add(m_panel);

            m_strSystemID = strSystemID;
            m_database = database;

            SuspendLayout();

            Infragistics.Win.UltraWinToolbars.UltraToolbarsManager UltraToolbarsManagerMain = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager();
            UltraToolbarsManagerMain.Office2007UICompatibility = true;
            UltraToolbarsManagerMain.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedSizable;
            UltraToolbarsManagerMain.DockWithinContainer = this;

            // Starts as Cancel so that closing by the title bar or the Escape key reports no
            // selection; only OnOKButtonClick switches it to OK.
            DialogResult = DialogResult.Cancel;
            Icon = (Icon) rm.GetObject("ObberaIcon");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Text = Localize.GetText(rm, "Header.SelectHeatingcheckMeasurement.Text");
            ShowInTaskbar = false;
            MaximizeBox = false;
            MinimizeBox = false;

            BackColor =  UIDefaults.BackColor;
            StartPosition = FormStartPosition.CenterParent;
            
            Width = 720;
            Height = 600;

            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(rm, "Info.SelectHeatingcheckMeasurement.Text");
            m_panel.Controls.Add(m_infoBox);

            // ok button
            m_buttonOK = new TButtonX(rm, "OK");
            // Disabled until at least one row is ticked; OnSelectionChanged keeps it in step with
            // the checked count.
            m_buttonOK.Enabled = false;
            m_buttonOK.Click += this.OnOKButtonClick;
            m_panel.Controls.Add(m_buttonOK);

            // cancel button
            m_buttonCancel = new TButtonX(rm, "Cancel");
            m_buttonCancel.Click += this.OnCancelButtonClick;
            m_panel.Controls.Add(m_buttonCancel);

            // list
            m_translateType = MeasureTypes.TranslateNames(database, programType);
            // Passed as the SystemID column's translation list, in the same way m_translateType is
            // passed for Type; its single entry pairs NONAME with an empty text.
            FieldList m_translateNoName = new FieldList();
            m_translateNoName.AddField("NONAME", "");
            m_dataList = new TDataList();
            m_dataList.MultiSelect = false;
            m_dataList.CheckBoxes = true;
            m_dataList.AddColumn(rm, "Selection", -20, "LastChange", TColumnOrder.None);
            m_dataList.AddColumn(rm, "MeasurementID", 0, "MeasurementID", TColumnOrder.Text);
            m_dataList.AddColumn(rm, "MeasureTime", -20, "MeasureTime", TColumnOrder.DateTime, TDateFormat.ShortDateTime);
            m_dataList.AddColumn(rm, "EndTime", 0, "EndTime", TColumnOrder.DateTime, TDateFormat.ShortDateTime);
            m_dataList.AddColumn(rm, "Type", -30, "Type", TColumnOrder.None, m_translateType);
            m_dataList.AddColumn(rm, "SystemID", 0, "SystemID", TColumnOrder.None, m_translateNoName);
            m_dataList.AddColumn(rm, "Remark", -30, "Remark", TColumnOrder.None);

            // Rows are ordered by the measurement start time.
            m_dataList.OrderColumn = "MeasureTime";
            m_dataList.ItemChecked += this.OnSelectionChanged;
            m_panel.Controls.Add(m_dataList);
            

            AcceptButton = m_buttonOK;
            CancelButton = m_buttonCancel;

            // The first layout pass runs directly and has to come after every control exists,
            // because OnResize reads each of them.
            OnResize(this, EventArgs.Empty);
            m_panel.Resize += this.OnResize;

            ResumeLayout();
            Refresh();

            // Loading happens inside the constructor, so the list already holds its rows and has
            // focus before the caller shows the dialog.
            OnFillList(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stacks the controls from the bottom up: the buttons sit 10 px above the panel's bottom
        /// edge, the 80 px info box 10 px above them, and the list fills the rest from the top.
        /// Example: a 560 px panel with 30 px buttons puts the buttons at 520 and the info box at
        /// 430, which leaves 420 px for the list.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            m_buttonOK.Left = 10;
            m_buttonOK.Top = m_panel.Height  - m_buttonOK.Height - 10;
            m_buttonCancel.Left = m_buttonOK.Right + 15;
            m_buttonCancel.Top = m_buttonOK.Top;

            m_infoBox.Left = m_buttonOK.Left;
            // Keeps a 16 px margin to the panel's right edge.
            m_infoBox.Width = m_panel.Width - 16 - m_infoBox.Left;
            m_infoBox.Height = 80;
            m_infoBox.Top = m_buttonOK.Top - m_infoBox.Height - 10;

            m_dataList.Left = 0;
            m_dataList.Top = 0;
            m_dataList.Width = m_panel.Width ;
            m_dataList.Height = m_infoBox.Top - 10;
        }
        
        private void OnOKButtonClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnFillList(object sender, EventArgs e)
        {
            string strSQL;

            // Selects only measurements whose Type is one of the three listed codes and whose
            // SystemID matches the given system; single quotes are doubled so a quote in the ID
            // stays inside the SQL string literal.
            strSQL = "SELECT LastChange, SystemID, MeasurementID, MeasureTime, EndTime, Type, Remark FROM Measurement WHERE ( Type = 3011 OR Type = 3012 OR Type = 3013 ) AND ( SystemID LIKE '" + m_strSystemID.Replace("'", "''") + "')";
            m_dataList.DataSet = m_database.FillDataSet(strSQL);
            m_dataList.Focus();
        }

        /// <summary>
        /// Reads the MeasurementID text of every ticked row; the result is an empty list if no row
        /// is ticked.
        /// </summary>
        public List<string> MeasurementIDs
        {
            get
            {
                List<string> list = new List<string>();
                for (int i = 0; i < m_dataList.CheckedItems.Count; i++)
                    list.Add(m_dataList.CheckedItems[i].SubItems[m_iColMeasurementID].Text);
                return list;
            }
        }

        /// <summary>
        /// Runs on each tick and untick, so OK stays enabled only while at least one row is
        /// checked.
        /// </summary>
        private void OnSelectionChanged(object sender, ItemCheckedEventArgs e)
        {
            m_buttonOK.Enabled = m_dataList.CheckedItems.Count > 0;
        }
    }
}
