/*
 * Shows a refrigerant stock ledger inside a panel supplied by the host: the user picks a
 * refrigerant and a date range, and a list shows each booking with the stock before and after it.
 * ShowModul decides visibility, Activate builds the controls and loads the first list, and
 * Deactivate saves list preferences and removes the controls, so Activate must run before any
 * handler. GetDataSet is the shared core that OnFillList and OnPrint both call. It computes
 * running stock over all bookings of the refrigerant before trimming rows to the date range, so
 * balances carry over from earlier bookings. A file button imports refrigerant definitions from a
 * ZIP file and reloads the refrigerant choice.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Vista;
using BrateVan;

namespace Obbera.Modul.Obbera350
{
    /// <summary>
    /// Module plugged into the host through the Interface base; its fields hold the panel controls
    /// and data created in Activate.
    /// </summary>
    public class RefrigerantStockList : Interface
    {
        /// <summary>
        /// Set by Activate; GetDataSet, OnFillList, OnPrint, OnFileClick and Deactivate all use it,
        /// so none of them works before Activate.
        /// </summary>
        private Database m_database;

        private ResourceManager m_rm;
        private ProgramType m_programType;
        private Panel m_modulPanel;
        private TLabel m_labelRefrigerant;
        private TComboBox m_comboRefrigerant;
        private TLabel m_labelStartDate;
        private DateTimePicker m_datePickerStart;
        private TLabel m_labelEndDate;
        private DateTimePicker m_datePickerEnd;
        private TDataList m_dataList;
        private TButtonX m_buttonPrint;
        private TButtonX m_buttonFile;
        /// <summary>
        /// Name of the refrigerant unit chosen in Activate, appended to the amount and stock
        /// columns in the list and in printed rows; empty until Activate runs.
        /// </summary>
        private String m_strUnit;
        /// <summary>
        /// Refrigerant names read from the database, refilled by Activate and OnFileClick; the
        /// combo items mirror this array in the same order.
        /// </summary>
        private string[] m_strRefrigerants;

        public RefrigerantStockList()
        {
            // Supplies the localized texts for labels, columns and header, and the module bitmap,
            // from the named resource set in this assembly.
            m_rm = new ResourceManager("Obbera.Modul.Obbera560.ModulObbera560", GetType().Assembly);
            m_strUnit = String.Empty;
        }

        public override Boolean ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // A user without READ rights never sees the module; after that, any program type other
            // than COLDRET hides it as well.
            if ((userRights & UserRights.READ) == 0)
                return false;

            // Stored even when the check below fails; OnPrint passes it to the report template
            // lookup.
            m_programType = programType;
            if (m_programType != ProgramType.COLDRET)
                return false;

            return true;
        }

        /// <summary>
        /// Gibt die Kategorie des Modules zurück. Muss im Klartext erfolgen !
        /// </summary>
        /// <returns>Kategorie</returns>
        public override String GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryRefrigerant");
        }

        /// <summary>
        /// Gibt den Namen des Modules zurück. Muss im Klartext erfolgen ! (Reihenfolge wichtig)
        /// </summary>
        /// <returns>Name</returns>
        public override String GetName()
        {
            return Localize.GetText(m_rm, "NameRefrigerantStock");
        }

        /// <summary>
        /// Gibt den Index des Modules zurück.
        /// </summary>
        /// <returns>Index</returns>
        public override int GetIndex()
        {
            return 9010;
        }

        /// <summary>
        /// Gibt die zum Modul gehörende Grafik im Format 32x32 Pixel für die Schaltfläche zurück, um das Modul aufzurufen.
        /// </summary>
        /// <returns>Bitmap</returns>
        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("RefrigerantStock32");
        }

        /// <summary>
        /// Aktiviert das Modul. Das Panel wird angezeigt.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            m_database = database;
            // Layout stays suspended while controls are added and is resumed at the end, after
            // OnResize has placed everything.
            panel.SuspendLayout();
            m_modulPanel = panel;
            OnModulHeader(Localize.GetText(m_rm, "HeaderRefrigerantStock"));
            Config configDatabase = new Config(m_database);
            ElnoRex.Refrigerants refrigerants = new ElnoRex.Refrigerants(m_database);
            m_strRefrigerants = refrigerants.GetAllKnownRefrigerants();

            // Unit defaults to REFRIGERANT; a configured preference of "1", "2" or "3" picks the
            // matching variant, and any other value keeps the default.
            ElnoRex.UnitConversion.Units units = ElnoRex.UnitConversion.Units.REFRIGERANT;
            String strUnit = configDatabase.PreferedRefrigerant;
            if (strUnit == "1")
                units = ElnoRex.UnitConversion.Units.REFRIGERANT1;
            if (strUnit == "2")
                units = ElnoRex.UnitConversion.Units.REFRIGERANT2;
            if (strUnit == "3")
                units = ElnoRex.UnitConversion.Units.REFRIGERANT3;
            m_strUnit = ElnoRex.UnitConversion.UnitConv.GetName(units);

            m_labelRefrigerant = new TLabel();
            m_labelRefrigerant.Text = Localize.GetText(m_rm, "Tab.Refrigerant.Text");
            m_modulPanel.Controls.Add(m_labelRefrigerant);

            m_comboRefrigerant = new TComboBox();
            m_comboRefrigerant.DropDownStyle = ComboBoxStyle.DropDownList;
            m_comboRefrigerant.Width = 200;
            m_modulPanel.Controls.Add(m_comboRefrigerant);

            m_labelStartDate = new TLabel();
            m_labelStartDate.Text = Localize.GetText(m_rm, "Label.StartDate.Text");
            m_modulPanel.Controls.Add(m_labelStartDate);

            m_datePickerStart = new DateTimePicker();
            m_datePickerStart.Format = DateTimePickerFormat.Short;
            m_datePickerStart.Width = 200;
            m_modulPanel.Controls.Add(m_datePickerStart);

            m_labelEndDate = new TLabel();
            m_labelEndDate.Text = Localize.GetText(m_rm, "Label.EndDate.Text");
            m_modulPanel.Controls.Add(m_labelEndDate);

            m_datePickerEnd = new DateTimePicker();
            m_datePickerEnd.Format = DateTimePickerFormat.Short;
            m_datePickerEnd.Width = 200;
            m_modulPanel.Controls.Add(m_datePickerEnd);

            m_dataList = new TDataList();
            // Kept hidden while it is built and filled; it is shown at the end of Activate after
            // layout resumes.
            m_dataList.Hide();
            // Restores the column preferences that Deactivate saves under the same key.
            m_dataList.Preferences = configDatabase.getValueLong("TDataList.RefrigerantStockList", "");
            m_dataList.MultiSelect = true;
            m_dataList.OrderColumn = "ExecutionDate";
            // Maps the stored Type codes 1 to 4 to localized labels for the Type column; OnPrint
            // repeats the same mapping for printed rows.
            FieldList fieldsType = new FieldList();
            fieldsType.AddField("1", Localize.GetText(m_rm, "Label.Initial.Text"));
            fieldsType.AddField("2", Localize.GetText(m_rm, "Label.Loading.Text"));
            fieldsType.AddField("3", Localize.GetText(m_rm, "Label.Unloading.Text"));
            fieldsType.AddField("4", Localize.GetText(m_rm, "Label.Correction.Text"));

            m_dataList.AddColumn(m_rm, "ExecutionDate", -10, "ExecutionDate", TColumnOrder.DESCENDING, TDateFormat.DD_MM_YYYY);
            // For a unit name U, the suffix passed for the amount and stock columns is " (U)".
            m_dataList.AddColumn(m_rm, "Amount", -10, "Amount", TColumnOrder.ASCENDING, " (" + m_strUnit + ")");
            // StockBefore and StockAfter are not database columns; GetDataSet adds and fills them.
            m_dataList.AddColumn(m_rm, "StockBefore", -10, "StockBefore", TColumnOrder.ASCENDING, " (" + m_strUnit + ")");
            m_dataList.AddColumn(m_rm, "StockAfter", -10, "StockAfter", TColumnOrder.ASCENDING, " (" + m_strUnit + ")");
            m_dataList.AddColumn(m_rm, "Type", -15, "Type", TColumnOrder.UNORDERED, fieldsType);
            m_dataList.AddColumn(m_rm, "Recipient", -30, "Recipient", TColumnOrder.UNORDERED);
            m_dataList.AddColumn(m_rm, "ShortName", -15, "ShortName", TColumnOrder.UNORDERED);

            m_modulPanel.Controls.Add(m_dataList);

            m_buttonPrint = new TButtonX(m_rm, "Print");
            m_buttonPrint.Hide();
            m_buttonPrint.Click += new EventHandler(OnPrint);
            m_modulPanel.Controls.Add(m_buttonPrint);

            m_buttonFile = new TButtonX(m_rm, "File");
            m_buttonFile.Click += new EventHandler(OnFileClick);
            m_modulPanel.Controls.Add(m_buttonFile);
            m_modulPanel.Refresh();

            // Each known refrigerant becomes a combo item, and the one equal to the stored default
            // is selected; if names repeat, the last match wins, and with no match nothing is
            // selected.
            String strRefrigerantDefault = configDatabase.RefrigerantDefault;
            for (int n = 0; n < m_strRefrigerants.Length; n++)
            {
                m_comboRefrigerant.Items.Add(m_strRefrigerants[n]);
                if (m_strRefrigerants[n] == strRefrigerantDefault)
                    m_comboRefrigerant.SelectedIndex = n;
            }

            // Lege das aktuelle jahr als Startzeitpunkt fest.
            int year = DateTime.Today.Year;
            // Start is 1 January and end is 31 December of the current year, both at midnight.
            m_datePickerStart.Value = new DateTime(year, 1, 1);
            m_datePickerEnd.Value = new DateTime(year, 12, 31);

            // Handlers are attached only after the initial selection and dates are set, so those
            // assignments trigger no queries; the explicit call below loads the list once.
            m_comboRefrigerant.SelectedIndexChanged += new EventHandler(OnFillList);
            m_datePickerStart.ValueChanged += new EventHandler(OnFillList);
            m_datePickerEnd.ValueChanged += new EventHandler(OnFillList);

            OnFillList(this, EventArgs.Empty);

            // Places the controls once before the Resize handler is attached.
            OnResize(this, null);
            m_modulPanel.Refresh();

            m_modulPanel.Resize += new EventHandler(OnResize);

            panel.ResumeLayout();
            m_dataList.Show();
            m_buttonPrint.Show();

            return 0;
        }

        /// <summary>
        /// Beendet das Modul.
        /// </summary>
        public override Boolean Deactivate()
        {
            // Expects the panel to still sit inside a Form; AcceptButton is cleared so the form
            // keeps no default button from this module.
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;
            // Unhooked before the controls are cleared, so later panel resizes no longer reach
            // this module's controls.
            m_modulPanel.Resize -= OnResize;

            Config config = new Config(m_database);
            // Saves the list's column preferences for the next Activate.
            config.setValueLong("TDataList.RefrigerantStockList", m_dataList.Preferences);

            m_modulPanel.Controls.Clear();

            m_buttonPrint.Dispose();
            m_buttonFile.Dispose();

            m_buttonPrint = null;
            m_buttonFile = null;

            return true;
        }

        private void OnResize(Object sender, EventArgs e)
        {
            // Labels start at x=10 and the inputs start 5 pixels right of the wider left label, so
            // both inputs line up; e.g. label rights of 80 and 95 put the combo and the start
            // picker at x=100.
            m_labelRefrigerant.Left = 10;
            m_labelStartDate.Left = m_labelRefrigerant.Left;
            int right = m_labelRefrigerant.Right;
            if (m_labelStartDate.Right > right)
                right = m_labelStartDate.Right;
            right += 5;
            m_labelRefrigerant.Top = 12;
            m_comboRefrigerant.Left = right;
            // Inputs sit 2 pixels higher than their labels.
            m_comboRefrigerant.Top = m_labelRefrigerant.Top - 2;

            m_labelStartDate.Top = m_labelRefrigerant.Bottom + 16;
            m_datePickerStart.Left = right;
            m_datePickerStart.Top = m_labelStartDate.Top - 2;

            m_labelEndDate.Left = m_datePickerStart.Right + 15;
            m_labelEndDate.Top = m_labelStartDate.Top;
            m_datePickerEnd.Left = m_labelEndDate.Right + 5;
            m_datePickerEnd.Top = m_datePickerStart.Top;

            m_dataList.Left = 10;
            // The list fills the width minus 24 pixels and leaves 65 pixels below for the buttons,
            // which sit 45 pixels above the panel bottom; e.g. panel height 500 and list top 60
            // give a 375-pixel list with buttons at y=455.
            m_dataList.Width = m_modulPanel.Width - m_dataList.Left - 24;
            m_dataList.Top = m_labelStartDate.Bottom + 15;
            m_dataList.Height = m_modulPanel.Height - m_dataList.Top - 65;
            
            m_buttonPrint.Left = 10;
            m_buttonPrint.Top = m_modulPanel.Height - 45;

            m_buttonFile.Left = m_buttonPrint.Right + 15;
            m_buttonFile.Top = m_buttonPrint.Top;
        }

        private void OnFillList(Object sender, EventArgs e)
        {
            // Runs on every combo or date change: it requeries all bookings of the refrigerant,
            // then stores the current refrigerant as the default that Activate will preselect next
            // time.
            m_dataList.DataSet = GetDataSet();

            Config configDatabase = new Config(m_database);
            configDatabase.RefrigerantDefault = m_comboRefrigerant.Text;
        }

        private DataSet GetDataSet()
        {
            // Fetches all bookings of the selected refrigerant, with no date limit, ordered by
            // ExecutionDate then BookingDate; the running totals below depend on that order.
            // Single quotes in the name are doubled for the SQL literal.
            String strSql = "SELECT * FROM RefrigerantStock WHERE Refrigerant = '" + m_comboRefrigerant.Text.Replace("'", "''") + "' ORDER BY ExecutionDate, BookingDate";
            DbDataAdapter da = m_database.CreateDbDataAdapter();
            da.SelectCommand = m_database.CreateDbCommand(strSql);

            DataSet dataSet = new DataSet();
            // The SQL text doubles as the table name; the code reads the table back by index 0.
            da.Fill(dataSet, strSql);

            DataTable table = dataSet.Tables[0];
            // Added as string columns because they hold formatted totals, not numbers.
            table.Columns.Add("StockBefore", typeof(String));
            table.Columns.Add("StockAfter", typeof(String));
            int rows = table.Rows.Count;
            // Running stock carried from row to row.
            float fTotalAmount = 0;
            for (int n = 0; n < rows; n++)
            {
                DataRow row = table.Rows[n];
                // Before-value defaults to the total so far; Type 1 overwrites it below.
                row["StockBefore"] = fTotalAmount.ToString("F2");
                String strAmount = row["Amount"].ToString();
                String strType = row["Type"].ToString();
                float fAmount = 0;
                int nType = 0;
                try
                {
                    // An unparseable amount counts as 0, and an unparseable type counts as 0,
                    // which falls into the adding branch.
                    fAmount = Convert.ToSingle(strAmount, System.Globalization.NumberFormatInfo.CurrentInfo);
                }
                catch { }
                try
                {
                    nType = Convert.ToInt32(strType);
                }
                catch { }

                // Type 1 resets the stock to its amount and has no before-value; type 3 subtracts
                // and other types add. E.g. type 1 amount 10, type 2 amount 5, type 3 amount 3
                // give after-values 10.00, 15.00, 12.00 and before-values -, 10.00, 15.00.
                if (nType == 1) // Startwert
                {
                    fTotalAmount = fAmount;
                    row["StockBefore"] = "-";
                    row["StockAfter"] = fTotalAmount.ToString("F2");
                }
                else
                {
                    if (nType == 3) // Rücknahme
                        fAmount = -fAmount;

                    fTotalAmount += fAmount;
                    row["StockAfter"] = fTotalAmount.ToString("F2");
                }
            }

            // Filtering happens after the totals, so rows before the start date still feed the
            // balances shown for rows inside the range.
            DateTime dtStart = m_datePickerStart.Value;
            DateTime dtEnd = m_datePickerEnd.Value;

            // Removing a row shifts the indexes after it, so the scan restarts from the first row
            // after each removal and stops once a full pass removes nothing. The bounds are
            // inclusive: rows equal to dtStart or dtEnd stay.
            while (true)
            {
                Boolean bRemoved = false;
                for (int n = 0; n < table.Rows.Count; n++)
                {
                    DataRow row = table.Rows[n];
                    String strDate = row["ExecutionDate"].ToString();
                    // ExecutionDate is turned into text and parsed back with the current culture.
                    DateTime dt = DateTime.Parse(strDate, System.Globalization.DateTimeFormatInfo.CurrentInfo);
                    if (dt < dtStart || dt > dtEnd)
                    {
                        table.Rows.RemoveAt(n);
                        bRemoved = true;
                        break;
                    }
                }
                if (!bRemoved)
                    break;
            }

            return dataSet;
        }

        private void OnPrint(Object sender, EventArgs e)
        {
            // Einlaufwerte holen
            FieldList[] fields = new FieldList[1];
            // The report takes an array of field lists; one is used here, filled with owner data
            // and the fields below.
            fields[0] = new FieldList();
            Config configDatabase = new Config(m_database);
            configDatabase.FillOwnerData(fields[0]);
            DateTime dtStart = m_datePickerStart.Value;
            DateTime dtEnd = m_datePickerEnd.Value;

            // Direkt zuzuweisende Felder:
            fields[0].AddField("Refrigerant", m_comboRefrigerant.Text);
            fields[0].AddField("DateStart", dtStart.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo));
            fields[0].AddField("DateEnd", dtEnd.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo));
            fields[0].AddField("Print.Phone", Localize.GetText(m_rm, "Print.Phone.Text"));
            fields[0].AddField("Print.Fax", Localize.GetText(m_rm, "Print.Fax.Text"));
            fields[0].AddField("Print.Mobile", Localize.GetText(m_rm, "Print.Mobile.Text"));
            fields[0].AddField("Print.Homepage", Localize.GetText(m_rm, "Print.Homepage.Text"));
            fields[0].AddField("Print.EMail", Localize.GetText(m_rm, "Print.Email.Text"));
            fields[0].AddField("Print.RefrigerantStock", Localize.GetText(m_rm, "Print.RefrigerantStock.Text"));
            fields[0].AddField("Print.Refrigerant", Localize.GetText(m_rm, "Print.Refrigerant.Text"));
            fields[0].AddField("Print.StartDate", Localize.GetText(m_rm, "Print.StartDate.Text"));
            fields[0].AddField("Print.EndDate", Localize.GetText(m_rm, "Print.EndDate.Text"));

            // Same query, totals and date filter as the screen list, using the controls' current
            // values.
            DataSet dataSet = GetDataSet();

            TReport report = new TReport(m_database);

            //report gets template
            //template values get copied to the report
            if (!report.ReadTemplate("MeasureData.5999", ReportType.REFRIGERANT, m_programType))
            {
                // When ReadTemplate reports failure, printing stops after a message box.
                MessageBox.Show("Fehler im Report");
                return;
            }
            report.Ranges = null;

            DataTable table = dataSet.Tables[0];

            // The print table holds only text, with localized headers in the same column order as
            // the rowData indexes below.
            DataTable tableData = new DataTable("RefrigerantStock");

            tableData.Columns.Add(Localize.GetText(m_rm, "Column.ExecutionDate.Text"), typeof(String));
            tableData.Columns.Add(Localize.GetText(m_rm, "Column.Amount.Text"), typeof(String));
            tableData.Columns.Add(Localize.GetText(m_rm, "Label.Before.Text"), typeof(String));
            tableData.Columns.Add(Localize.GetText(m_rm, "Label.After.Text"), typeof(String));
            tableData.Columns.Add(Localize.GetText(m_rm, "Column.Type.Text"), typeof(String));
            // The recipient header carries the "$flexible" suffix as part of its column name for
            // the report.
            tableData.Columns.Add(Localize.GetText(m_rm, "Column.Recipient.Text") + "$flexible", typeof(String));
            tableData.Columns.Add(Localize.GetText(m_rm, "Label.ShortNameShort.Text"), typeof(String));

            for (int n = 0; n < table.Rows.Count; n++)
            {
                DataRow row = table.Rows[n];
                DataRow rowData = tableData.NewRow();

                // The cast expects the provider to return ExecutionDate as a DateTime value.
                DateTime dt = (DateTime)row["ExecutionDate"];
                String strType = row["Type"].ToString();
                rowData[0] = dt.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo);
                // Amount is printed as stored, while before and after are the F2 strings from
                // GetDataSet; all three get the unit name appended.
                rowData[1] = row["Amount"].ToString() + " " + m_strUnit;
                rowData[2] = row["StockBefore"].ToString() + " " + m_strUnit;
                rowData[3] = row["StockAfter"].ToString() + " " + m_strUnit;

                // Type codes outside 1 to 4 print as an empty cell.
                rowData[4] = String.Empty;
                if (strType == "1")
                    rowData[4] = Localize.GetText(m_rm, "Label.Initial.Text");
                if (strType == "2")
                    rowData[4] = Localize.GetText(m_rm, "Label.Loading.Text");
                if (strType == "3")
                    rowData[4] = Localize.GetText(m_rm, "Label.Unloading.Text");
                if (strType == "4")
                    rowData[4] = Localize.GetText(m_rm, "Label.Correction.Text");
                rowData[5] = row["Recipient"].ToString();
                rowData[6] = row["ShortName"].ToString();
                tableData.Rows.Add(rowData);
            }

            report.Print(fields, tableData, false);

            // Print fertig. Neue Felder gefunden?
            if (report.NewFieldsFound)
            { 
                // The template is saved back under the refrigerant report type.
                report.SaveTemplate(ReportType.REFRIGERANT, null);
            }
            
        }

        private void OnFileClick(Object sender, EventArgs e)
        {
            VOpenFileDialog fileDialog = new VOpenFileDialog();
            // The dialog offers only ZIP files.
            fileDialog.Filter = Localize.GetText(m_rm, "ZIPFile") + " (*.zip)|*.zip";


            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;

            ElnoRex.Refrigerants refrigerants = new ElnoRex.Refrigerants(m_database);
            // Imports the chosen file, then reloads the refrigerant names and rebuilds the combo
            // from them.
            refrigerants.ReadRefrigerantFile(fileDialog.FileName);
            m_strRefrigerants = refrigerants.GetAllKnownRefrigerants();
            m_comboRefrigerant.Items.Clear();
            for (int n = 0; n < m_strRefrigerants.Length; n++)
            {
                m_comboRefrigerant.Items.Add(m_strRefrigerants[n]);
                // Selecting the first refrigerant fires OnFillList, which requeries and stores it
                // as the default; with no refrigerants nothing is selected.
                if (n == 0)
                    m_comboRefrigerant.SelectedIndex = 0;
            }
        }
    }
}
