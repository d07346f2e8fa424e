using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections;
using System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Vista;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Infragistics.Win.Layout;
using Infragistics.Win.UltraWinTabControl;


namespace Obbera.Modul.Customer
{
	/// <summary>
	/// ImportCustomer dient zum Import von Kunden in das Kundenbuch.
	/// Es implementiert die Schnittstelle zum Modul.									
	/// </summary>
	public class ImportCustomer : Interface
	{
		private Database			m_database;			// Zugriffsklasse auf die Datenbank
		private Config				m_config;			// Konfiguration
		private System.Resources.ResourceManager m_rm;			// Resource-Datei
		private ProgramType			m_programType;		// Programm-Typ
		private System.Windows.Forms.Panel m_modulPanel;			// Modul-Panel

		private TRadioButton		m_radioTextFile;	// Radio-Button Text-Datei
		private TRadioButton		m_radioAccess;		// Radio-Button Access
		private TRadioButton		m_radioExcel;		// Radio-Button Excel
		private TLabel			m_labelFile;		// Label Datei
		private TLabel			m_labelUserId;		// Label UserID
		private TLabel			m_labelPassword;	// Label Passwort
		private TTextBox			m_textBoxFile;		// TextBox Dateiname
		private TTextBox			m_textBoxUserId;	// TextBox UserID
		private TTextBox			m_textBoxPassword;	// TextBox Passwort
		private TButtonX			m_buttonSearch;		// Button "Suchen"

		private TLabel			m_labelTables;		// Label Datenbank-Tabellen
		private System.Windows.Forms.ListBox		m_listBoxTables;	// ListBox Datenbank-Tabellen
		private TButtonX			m_buttonNext;		// Button "Weiter"

		private System.Windows.Forms.DataGrid		m_dataGridImport;	// DataGrid des Imports
		private System.Windows.Forms.DataGrid		m_dataGridPreview;	// DataGrid der Vorschau
		
		private FieldList			m_listColumns;		// Liste der Spalten

		private TCheckBox			m_checkFirstLine;	// Checkbox erste Zeile ignorieren
		private UltraTabControl		m_tabControl;		// Registerkarten
		private TEntryMask			m_entryColumns;		// Import-Spalten

		private System.Windows.Forms.Panel			m_panelEntry;		// Panel f?r die ?bersicht der Eintr?ge
		private TButtonX			m_buttonApply;		// Button zum ?bernehmen der Daten
		private TButtonX			m_buttonCancel;		// Button zum Abbrechen
		private bool				m_bDuplicateColumn;	// Zwei gleichlautende Spalten?

		private int m_iCodepage;				// Codepage f?r Text-Dateien
		/// <summary>
		/// Der Konstruktor ist der Anfang von allem.
		/// </summary>
		public ImportCustomer()
		{
			m_iCodepage = 1252;	// Lateinische (#1) Symbolumgruppe (ANSI)

			m_rm = new System.Resources.ResourceManager("Obbera.Modul.Customer.ModulCustomer", GetType().Assembly);
		}

		/// <summary>
		/// ShowModul gibt an, ob das Modul angezeigt werden soll.
		/// </summary>
		/// <param name="programType">Typ des Programms</param>
		/// <param name="userRights">Benutzerrechte</param>
		/// <param name="config">Konfiguration</param>
		/// <returns>false: das Modul wird ausgeblendet</returns>
		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// Rights are checked before the program type is stored, so for other users
			// m_programType is left unchanged.
			if ((userRights & UserRights.ADMIN) == 0)
				return false;	// nur Administratoren d?rfen importieren

			m_programType = programType;

			if (config.IsCustomerManagement == false)
				return false;

			if (config.HasFolder == false)
				return false;

			return true;
		}

		/// <summary>
		/// GetCategory gibt ein Hilfsmittel zur Gruppierung von Modulen an.
		/// </summary>
		/// <returns>Name der Kategorie</returns>
		public override string GetCategory()
		{
			return Localize.GetText(m_rm, m_programType == ProgramType.PROG_SS ? "CategoryCustomerSS" : "CategoryCustomer");
		}

		/// <summary>
		/// GetName gibt den einblendbaren Namen an.
		/// </summary>
		/// <returns>Name des Moduls</returns>
		public override string GetName()
		{
			return Localize.GetText(m_rm, m_programType == ProgramType.PROG_SS ? "NameImportCustomerSS" : "NameImportCustomer");
		}

		/// <summary>
		/// GetNameHelp gibt den internen Namen f?r die Hilfe an.
		/// </summary>
		/// <returns>Name des Moduls in der Hilfe</returns>
		public override string GetNameHelp()
		{
			return Localize.GetText(m_rm, m_programType == ProgramType.PROG_SS ? "NameImportCustomerSS.Help" : "NameImportCustomer.Help");
		}

		/// <summary>
		/// GetIndex gibt den Index innerhalb des Programms an.
		/// </summary>
		/// <returns>Index</returns>
		public override int GetIndex()
		{
			return ((int)ModulIndex.IMPORTCUSTOMER);
		}

		/// <summary>
		/// GetBitmap gibt ein Symbol zum Modul an.
		/// </summary>
		/// <returns>Symbol</returns>
		public override System.Drawing.Bitmap GetBitmap()
		{
			if (m_programType == ProgramType.PROG_SS)
				return (System.Drawing.Bitmap)(m_rm.GetObject("ImportCustomerBitmapSS"));
			return (System.Drawing.Bitmap)(m_rm.GetObject("ImportCustomerBitmap"));
		}

		/// <summary>
		/// Activate aktiviert das Modul.
		/// </summary>
		/// <param name="panel">Panel, wo hinein das Modul aktiviert wird.</param>
		/// <param name="database">Zugriff auf die Datenbank</param>
		/// <returns>&lt; 0: Fehler beim Aktivieren des Moduls.</returns>
		public override int Activate(System.Windows.Forms.Panel panel, Database database)
		{
			// GetListColumns depends on m_programType, which ShowModul sets, so ShowModul must run
			// before Activate.
			m_listColumns = GetListColumns();
			m_bDuplicateColumn = false;
			m_database = database;
			m_config = new Config(m_database);

			panel.SuspendLayout();

			m_modulPanel = panel;

			// den Header des Moduls erstellen
			base.OnModulHeader(Localize.GetText(m_rm, m_programType == ProgramType.PROG_SS ? "ImportCustomerSS" : "ImportCustomer"));

			m_radioTextFile = new TRadioButton();
			m_radioTextFile.Location = new Point(10, 10);
			m_radioTextFile.Width = 400;
			m_radioTextFile.Text = m_rm.GetString("Radio.TextFile.Text");
			m_radioTextFile.Click += new EventHandler(OnRadioTextFileClicked);
			m_modulPanel.Controls.Add(m_radioTextFile);

			m_radioAccess = new TRadioButton();
			m_radioAccess.Location = new Point(10, m_radioTextFile.Bottom + 8);
			m_radioAccess.Width = 400;
			m_radioAccess.Text = m_rm.GetString("Radio.Access.Text");
			m_radioAccess.Click += new EventHandler(OnRadioAccessClicked);
			m_modulPanel.Controls.Add(m_radioAccess);

			m_radioExcel = new TRadioButton();
			m_radioExcel.Location = new Point(10, m_radioAccess.Bottom + 8);
			m_radioExcel.Width = 400;
			m_radioExcel.Text = m_rm.GetString("Radio.Excel.Text");
			m_radioExcel.Click += new EventHandler(OnRadioExcelClicked);
			m_modulPanel.Controls.Add(m_radioExcel);

			int iTop = m_radioExcel.Bottom + 16;

			// die Text-Datei-Labels erstellen
			m_labelFile = new TLabel(m_rm.GetString("Label.File.Text"), 10, iTop);
			m_modulPanel.Controls.Add(m_labelFile);

			m_labelUserId = new TLabel(m_rm.GetString("Label.UserId.Text"), 10, iTop + 30);
			m_modulPanel.Controls.Add(m_labelUserId);

			m_labelPassword = new TLabel(m_rm.GetString("Label.Password.Text"), 10, iTop + 60);
			m_modulPanel.Controls.Add(m_labelPassword);

			// ermittle die gr??te Breite
			int iLeft = Math.Max(m_labelFile.Right, Math.Max(m_labelUserId.Right, m_labelPassword.Right)) + 10;

			// die Text-Datei-TextBoxen erstellen
			m_textBoxFile = new TTextBox();
			m_textBoxFile.Location = new Point(iLeft, iTop);
			m_textBoxFile.Width = 300;
			m_textBoxFile.Text = m_config.ImportFile;
			m_textBoxFile.TextChanged += new EventHandler(OnTextBoxFileTextChanged);
			m_modulPanel.Controls.Add(m_textBoxFile);

			m_textBoxUserId = new TTextBox();
			m_textBoxUserId.Location = new Point(iLeft, iTop + 30);
			m_textBoxUserId.Width = 300;
			m_modulPanel.Controls.Add(m_textBoxUserId);

			m_textBoxPassword = new TTextBox();
			m_textBoxPassword.Location = new Point(iLeft, iTop + 60);
			m_textBoxPassword.Width = 300;
			m_textBoxPassword.PasswordChar = '*';
			m_modulPanel.Controls.Add(m_textBoxPassword);

			m_buttonSearch = new TButtonX(m_rm, "SearchFile");
			m_buttonSearch.Location = new Point(m_textBoxFile.Right + 10, iTop);
			m_buttonSearch.Click += new EventHandler(OnButtonSearchClicked);
			m_modulPanel.Controls.Add(m_buttonSearch);

			// welchen Import-Typ brauchen wir?
			switch (m_config.ImportType)
			{
				// An unknown stored import type falls back to the text file.
				default:
				case 0: m_radioTextFile.Checked = true; m_textBoxUserId.Enabled = false; m_textBoxPassword.Enabled = false; break;
				case 1: m_radioAccess.Checked	= true; m_textBoxUserId.Enabled = true; m_textBoxPassword.Enabled = true; break;
				case 2: m_radioExcel.Checked	= true; m_textBoxUserId.Enabled = false; m_textBoxPassword.Enabled = false; break;
			}

			// den TABLES-Label erstellen
			m_labelTables = new TLabel(m_rm.GetString("Label.Tables.Text"), 10, iTop + 100);
			m_labelTables.Hide();
			m_modulPanel.Controls.Add(m_labelTables);

			m_listBoxTables = new System.Windows.Forms.ListBox();
			m_listBoxTables.Location = new Point(100, iTop + 100);
			m_listBoxTables.Size = new Size(300, 200);
			m_listBoxTables.Hide();
			m_modulPanel.Controls.Add(m_listBoxTables);

			// das ImportDataGrid erstellen
			m_dataGridImport = new System.Windows.Forms.DataGrid();
			m_dataGridImport.AllowNavigation	= false;
			m_dataGridImport.AllowSorting		= false;
			m_dataGridImport.ReadOnly			= true;
			m_dataGridImport.RowHeadersVisible	= false;
			m_dataGridImport.Hide();
			m_modulPanel.Controls.Add(m_dataGridImport);

			// das PreviewDataGrid erstellen
			m_dataGridPreview = new System.Windows.Forms.DataGrid();
			m_dataGridPreview.AllowNavigation	= false;
			m_dataGridPreview.AllowSorting		= false;
			m_dataGridPreview.ReadOnly			= true;
			m_dataGridPreview.RowHeadersVisible	= false;
			m_dataGridPreview.Hide();
			m_dataGridPreview.CaptionText		= m_rm.GetString("Caption.Preview.Text");
			m_modulPanel.Controls.Add(m_dataGridPreview);

			// erstelle die Spalten f?r das Preview-DataGrid
			System.Data.DataSet dataSet = new System.Data.DataSet("Read");
			DataTable dataTable = dataSet.Tables.Add("Preview");
			for (int i = 0; i < m_listColumns.Count; i++)
			{
				// Preview columns are named with the display texts. OnConnectionChanged matches
				// captions against the same list, so the two stay in step.
				dataTable.Columns.Add(m_listColumns.GetField(i), typeof(string));
			}
			m_dataGridPreview.DataSource = dataTable;

			// die Registerkarten erstellen.
			m_tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowCompressed;
			m_modulPanel.Controls.Add(m_tabControl);
			m_tabControl.Hide();
			UltraTabPageControl pc = UTTabPage.AddPage(m_rm, m_tabControl, "Group.Connection.Text", String.Empty);

			m_checkFirstLine = new TCheckBox();
			m_checkFirstLine.Text	= m_rm.GetString("Column.IgnoreLine1.Text");
			m_checkFirstLine.Location = new Point(10, 20);
			m_checkFirstLine.Width	= 200;
			m_checkFirstLine.Hide();
			m_checkFirstLine.Checked= m_config.IsFirstImportLineIgnored;
			m_checkFirstLine.CheckedChanged += new EventHandler(OnConnectionChanged);
			pc.Controls.Add(m_checkFirstLine);

			m_panelEntry = new Panel();
			m_panelEntry.BackColor= Color.Transparent;
			m_panelEntry.AutoScroll = true;
			m_panelEntry.Hide();
			pc.Controls.Add(m_panelEntry);

			// die Spaltenzuordnung erstellen
			m_entryColumns = new TEntryMask();
			m_entryColumns.Hide();
			m_panelEntry.Controls.Add(m_entryColumns);
			
			// den Weiter-Button erstellen
			m_buttonNext = new TButtonX(m_rm, "Next");
			// Next is enabled only while a file name is entered. OnTextBoxFileTextChanged keeps
			// this in step.
			m_buttonNext.Enabled = m_textBoxFile.Text.Length > 0;
			m_buttonNext.Click += new EventHandler(OnButtonNextClicked);
			m_modulPanel.Controls.Add(m_buttonNext);

			// den Speichern-Button erstellen
			m_buttonApply = new TButtonX(m_rm, "Apply");
			m_buttonApply.Hide();
			m_buttonApply.Click += new EventHandler(OnButtonApplyClicked);
			m_modulPanel.Controls.Add(m_buttonApply);

			// den Abbrechen-Button erstellen
			m_buttonCancel = new TButtonX(m_rm, "Cancel");
			m_buttonCancel.Click += new EventHandler(OnButtonCancelClicked);
			m_modulPanel.Controls.Add(m_buttonCancel);

			// sorge f?rs korrekte ausrichten der Komponenten
			OnResize(this, EventArgs.Empty);
			m_modulPanel.Resize += new EventHandler(OnResize);
			panel.ResumeLayout();

			return 0;
		}

		/// <summary>
		/// GetListColumns erzeugt die Liste der Spalten.
		/// </summary>
		/// <returns>Liste der Spalten</returns>
		public FieldList GetListColumns()
		{
			FieldList listColumns = new FieldList();

			if (m_programType == ProgramType.PROG_SS)
			{
				listColumns.AddField("CustomerID", m_rm.GetString("Label.CustomerIDSS.Text"));
			}
			else
			{
				listColumns.AddField("Title", m_rm.GetString("Label.Title.Text"));
				listColumns.AddField("CustomerID", m_rm.GetString("Label.CustomerID.Text"));
				listColumns.AddField("LastName", m_rm.GetString("Label.LastName.Text"));
				listColumns.AddField("FirstName", m_rm.GetString("Label.FirstName.Text"));
			}
			listColumns.AddField("AddName", m_rm.GetString("Label.AddName.Text"));
			listColumns.AddField("Street", m_rm.GetString("Label.Street.Text"));
			// The order follows the local address convention. It fixes the preview column order
			// that Apply reads by position.
			if (Address.IsZIPBeforeCity())
			{
				listColumns.AddField("ZIPCode", m_rm.GetString("Label.ZIPCodeOnly.Text"));
				listColumns.AddField("City", m_rm.GetString("Label.CityOnly.Text"));
				listColumns.AddField("PostBox", m_rm.GetString("Label.PostBox.Text"));
				listColumns.AddField("PBZIPCode", m_rm.GetString("Label.PBZIPCodeOnly.Text"));
				listColumns.AddField("PBCity", m_rm.GetString("Label.PBCityOnly.Text"));
			}
			else
			{
				listColumns.AddField("City", m_rm.GetString("Label.CityOnly.Text"));
				listColumns.AddField("ZIPCode", m_rm.GetString("Label.ZIPCodeOnly.Text"));
				listColumns.AddField("PostBox", m_rm.GetString("Label.PostBox.Text"));
				listColumns.AddField("PBCity", m_rm.GetString("Label.PBCityOnly.Text"));
				listColumns.AddField("PBZIPCode", m_rm.GetString("Label.PBZIPCodeOnly.Text"));
			}
			listColumns.AddField("Region", m_rm.GetString("Label.Region.Text"));
			listColumns.AddField("Country", m_rm.GetString("Label.Country.Text"));
			listColumns.AddField("Phone", m_rm.GetString("Label.Phone.Text"));
			listColumns.AddField("Phone2", m_rm.GetString("Label.Phone2.Text"));
			listColumns.AddField("Mobile", m_rm.GetString("Label.Mobile.Text"));
			listColumns.AddField("Fax", m_rm.GetString("Label.Fax.Text"));
			listColumns.AddField("Email", m_rm.GetString("Label.Email.Text"));
			listColumns.AddField("Remark", m_rm.GetString("Label.Remark.Text"));

			return listColumns;
		}

		/// <summary>
		/// Deactivate deaktiviert das Modul.
		/// </summary>
		/// <returns>false: Fehler beim Deaktivieren des Moduls.</returns>
		public override bool Deactivate()
		{
			// Resize is unsubscribed first, because OnResize would touch the fields set to null
			// below.
			m_modulPanel.Resize -= new EventHandler(OnResize);
			m_panelEntry = null;
			m_tabControl = null;
			m_checkFirstLine = null;
			m_entryColumns = null;
			m_dataGridImport = null;
			m_dataGridPreview = null;
			m_buttonApply = null;
			m_modulPanel.Controls.Clear();
			m_buttonSearch.Dispose();
			m_buttonNext.Dispose();
			m_buttonCancel.Dispose();
			m_buttonSearch = null;
			m_buttonNext = null;
			m_buttonCancel = null;

			return true;
		}

		/// <summary>
		/// OnResize sorgt f?rs korrekte ausrichten der Komponenten.
		/// </summary>
		/// <param name="sender">Objekt auf dem der Event ausgef?hrt wurde</param>
		/// <param name="e">Daten des Events</param>
		private void OnResize(object sender, System.EventArgs e)
		{
			m_buttonNext.Location			= new Point(10, m_modulPanel.Height - 45);
			m_buttonApply.Location			= new Point(10, m_modulPanel.Height - 45);
			m_buttonCancel.Location			= new Point(m_buttonApply.Right + 15, m_modulPanel.Height - 45);

			// Example: a panel height of 600 gives iHeight 275. The import grid starts at 10 with
			// height 255, and the preview starts at 275 with height 265.
			int iHeight = m_modulPanel.Height / 2 - 25;
			int iWidth = m_entryColumns.Width + 60;

			// Tab-Control
			m_tabControl.Left		= 5;
			m_tabControl.Top		= 10;
			m_tabControl.Width		= iWidth - 20;
			m_tabControl.Height		= m_modulPanel.Height - 70;
			// Entry
			if (m_radioTextFile.Checked)
				m_panelEntry.Top	= m_checkFirstLine.Bottom + 8;
			else
				m_panelEntry.Top	= 10;
			m_panelEntry.Left		= 10;
			m_panelEntry.Size		= new Size(m_entryColumns.Width + 18, m_modulPanel.Height - 140);
			m_entryColumns.Left		= 0;
			m_entryColumns.Top		= 0;

			// DataGrid des Imports
			m_dataGridImport.Location	= new Point(iWidth, 10);
			m_dataGridImport.Width		= m_modulPanel.Width - iWidth - 16;
			m_dataGridImport.Height		= iHeight - 20;
			// DataGrid der Vorschau
			m_dataGridPreview.Location	= new Point(iWidth, iHeight);
			m_dataGridPreview.Width		= m_modulPanel.Width - iWidth - 16;
			m_dataGridPreview.Height	= iHeight - 10;
		}

		/// <summary>
		/// OnRadioTextFileClicked wird ausgef?hrt wenn auf den Radio-Button Text-Datei geklick wird.
		/// </summary>
		/// <param name="sender">Zeigt auf das Objekt, das den Event ausgel?st hat.</param>
		/// <param name="e">Evt-Argumente die an die Methode ?bergeben werden.</param>
		private void OnRadioTextFileClicked(object sender, System.EventArgs e)
		{
			m_textBoxUserId.Enabled		= false;
			m_textBoxPassword.Enabled	= false;
			m_config.ImportType			= 0;
		}

		/// <summary>
		/// OnRadioAccessClicked wird ausgef?hrt wenn auf den Radio-Button Access geklick wird.
		/// </summary>
		/// <param name="sender">Zeigt auf das Objekt, das den Event ausgel?st hat.</param>
		/// <param name="e">Evt-Argumente die an die Methode ?bergeben werden.</param>
		private void OnRadioAccessClicked(object sender, System.EventArgs e)
		{
			m_textBoxUserId.Enabled		= true;
			m_textBoxPassword.Enabled	= true;
			m_config.ImportType			= 1;
		}

		/// <summary>
		/// OnRadioExcelClicked wird ausgef?hrt wenn auf den Radio-Button Excel geklick wird.
		/// </summary>
		/// <param name="sender">Zeigt auf das Objekt, das den Event ausgel?st hat.</param>
		/// <param name="e">Evt-Argumente die an die Methode ?bergeben werden.</param>
		private void OnRadioExcelClicked(object sender, System.EventArgs e)
		{
			m_textBoxUserId.Enabled		= false;
			m_textBoxPassword.Enabled	= false;
			m_config.ImportType			= 2;
		}

		/// <summary>
		/// OnButtonSearchClicked wird ausgef?hrt wenn auf den Suchen-Button geklick wird.
		/// </summary>
		/// <param name="sender">Zeigt auf das Objekt, das den Event ausgel?st hat.</param>
		/// <param name="e">Evt-Argumente die an die Methode ?bergeben werden.</param>
		private void OnButtonSearchClicked(object sender, System.EventArgs e)
		{
			VOpenFileDialog	fileDialog = new VOpenFileDialog();
			fileDialog.CheckFileExists = true;
			if (m_radioTextFile.Checked)
				fileDialog.Filter = m_rm.GetString("TextFiles") + "|*.txt;*.csv|" + m_rm.GetString("AllFiles") + "|*.*";
			if (m_radioAccess.Checked)
				fileDialog.Filter = m_rm.GetString("AccessDB") + "|*.mdb|" + m_rm.GetString("AllFiles") + "|*.*";
			if (m_radioExcel.Checked)
				{
					string strExcel = "|*.xls;*.xlsx|";
					fileDialog.Filter = m_rm.GetString("ExcelSheet") + strExcel + Localize.GetText(m_rm, "AllFiles") + "|*.*";
				}
            
			if (fileDialog.ShowDialog() == DialogResult.OK)
				m_textBoxFile.Text = fileDialog.FileName;
		}

		/// <summary>
		/// OnButtonNextClicked wird ausgef?hrt wenn auf den Weiter-Button geklick wird.
		/// </summary>
		/// <param name="sender">Zeigt auf das Objekt, das den Event ausgel?st hat.</param>
		/// <param name="e">Evt-Argumente die an die Methode ?bergeben werden.</param>
		private void OnButtonNextClicked(object sender, System.EventArgs e)
		{
			bool				bFirstLineIgnored = true;

			// The grid is cleared first, so an earlier successful read is not taken for this one.
			m_dataGridImport.DataSource = null;

			// welchen Import-Type haben wir denn?
			if (m_radioTextFile.Checked)
				ReadTextFile();
			if (m_radioAccess.Checked)
			{
				OpenAccessDB();
				// Access tables and Excel sheets give their column names themselves, so there is
				// no header line to skip, and the stored setting is cleared below.
				bFirstLineIgnored = false;
			}
			if (m_radioExcel.Checked)
			{
				OpenExcel(ExcelExporter.GetExcelVersionFromRegistry());
				bFirstLineIgnored = false;
			}
			// Success is known only from the import grid being bound. Each reader shows its own
			// error and returns without binding, so the first page stays visible.
			if (m_dataGridImport.DataSource != null)
			{
				m_radioTextFile.Hide();
				m_radioAccess.Hide();
				m_radioExcel.Hide();
				m_textBoxFile.Hide();
				m_textBoxUserId.Hide();
				m_textBoxPassword.Hide();
				m_labelFile.Hide();
				m_labelUserId.Hide();
				m_labelPassword.Hide();
				m_labelTables.Hide();
				m_listBoxTables.Hide();
				m_buttonSearch.Hide();
				m_buttonNext.Hide();
				OnResize(this, EventArgs.Empty);
				m_panelEntry.Show();
				m_tabControl.Show();
				if (bFirstLineIgnored)
					m_checkFirstLine.Show();
                else
                {
                    m_checkFirstLine.Checked = false;
                    m_config.IsFirstImportLineIgnored = false;
                }
				m_entryColumns.Show();
				m_dataGridImport.Show();
				m_dataGridPreview.Show();
				m_buttonApply.Show();
				// Next is hidden in this branch, so the handler is attached only once. It is
				// attached only after the grid has data, because OnConnectionChanged reads it.
				m_entryColumns.TextChanged +=new EventHandler(OnConnectionChanged);
			}
			OnResize(this, EventArgs.Empty);
		}

		/// <summary>
		/// OnButtonApplyClicked wird ausgef?hrt wenn auf den Speichern-Button geklick wird.
		/// </summary>
		/// <param name="sender">Zeigt auf das Objekt, das den Event ausgel?st hat.</param>
		/// <param name="e">Evt-Argumente die an die Methode ?bergeben werden.</param>
		private void OnButtonApplyClicked(object sender, System.EventArgs e)
		{
			int					iNotAdded = 0;
			int					iAdded = 0;
			int					iUpdated = 0;
			int					iNotUpdated = 0;
			bool				bMissingFirstName = false;

			DataTable			dataTable = m_dataGridPreview.DataSource as DataTable;
			DalmeRex.Customer	customer = new DalmeRex.Customer(m_database);

			if (m_bDuplicateColumn)
			{
				Error.showError(m_modulPanel, m_rm, 10040);
				return;
			}
			if (dataTable.Rows.Count == 0)
			{
				Error.showError(m_modulPanel, m_rm, 10032);
				return;
			}
			// More than 5000 rows need a confirmation before anything happens.
			if ((dataTable.Rows.Count > 5000) && (!Error.showQuestion(m_rm, 10046)))
				return;

			// The buttons stay disabled during the import. Every early return enables them again,
			// and success leaves the module instead.
			m_buttonApply.Enabled = false;
			m_buttonCancel.Enabled = false;
			Cursor.Current = Cursors.WaitCursor;

			// pr?fe ob alle Pflichtangaben vorhanden sind
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				DataRow dataRow = dataTable.Rows[i];
				FieldList	fieldList = new FieldList();
				for (int j = 0; j < m_listColumns.Count; j++)
				{
					// Preview cells are read by position. This relies on the preview columns being
					// in m_listColumns order, as Activate creates them.
					fieldList.AddField(m_listColumns.GetFieldName(j), dataRow[j] as string);
				}
				if (m_programType == ProgramType.PROG_SS)
				{
					// ist die Kunden-ID angegeben
					if (fieldList.GetField("CustomerID").Length == 0)
					{
						m_dataGridPreview.RowHeadersVisible = true;
						dataRow.RowError = m_rm.GetString("MissingFolder");
						Error.showError(m_modulPanel, m_rm, 10045);
						m_buttonApply.Enabled = true;
						m_buttonCancel.Enabled = true;
						return;
					}
				}
				else
				{
					// ist der Nachname vorhanden
					if (fieldList.GetField("LastName").Length == 0)
					{
						bMissingFirstName = true;
						m_dataGridPreview.RowHeadersVisible = true;
						dataRow.RowError = m_rm.GetString("MissingName");
					}
					else
						dataRow.RowError = string.Empty;
				}
			}

			// wenn der Nachname fehlt, nachfragen ob trotzdem weitergemacht wird
			if (bMissingFirstName)
			{
				Cursor.Current = Cursors.Default;
				if (!Error.showQuestion(m_rm, 10038))	// warnung das der Eintrag ignoriert wird
				{
					m_buttonApply.Enabled = true;
					m_buttonCancel.Enabled = true;
					return;
				}
				Cursor.Current = Cursors.WaitCursor;
			}

			// f?ge die Kunden nun in die Datenbank ein
			OnProgress(0, dataTable.Rows.Count - 1, true);
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				OnProgress(i, dataTable.Rows.Count - 1, true);
				DataRow dataRow = dataTable.Rows[i];
				FieldList	fieldList = new FieldList();
				for (int j = 0; j < m_listColumns.Count; j++)
				{
					fieldList.AddField(m_listColumns.GetFieldName(j), dataRow[j] as string);
				}
				if (m_programType == ProgramType.PROG_SS)
				{
					// CustomerIDShown keeps the ID as entered. On ALREADY_EXISTS it is used to
					// look up the stored CustomerID for the update.
					fieldList.AddField("CustomerIDShown", fieldList.GetField("CustomerID"));
				}
				else
				{
					// wenn der Nachname fehlt nicht eintragen
					if (fieldList.GetField("LastName").Length == 0)
					{
						iNotAdded++;
						continue;
					}
				}
				// wenn keine Kunden-ID angegeben, dann Kunden-ID automatisch erstelen
				if (fieldList.GetField("CustomerID").Length == 0)
				{
					fieldList.SetField("CustomerID", customer.GetNextCustomerID());
				}
				switch (customer.Insert(m_programType, fieldList))
				{
					case DatabaseError.NO_ERROR:
						iAdded++;
						break;
					case DatabaseError.ALREADY_EXISTS:
						fieldList.SetField("CustomerID", customer.GetCustomerID(fieldList.GetField("CustomerIDShown")));
						if (customer.Update(fieldList))
							iUpdated++;
						else
							iNotUpdated++;
						break;
					// Any other insert result counts as not updated and is reported as an error
					// row.
					default:
						iNotUpdated++;
						break;
				}
			}
			Cursor.Current = Cursors.Default;
			OnProgress(-1, 100, false);

			// gebe die Statistik aus
			string strMessage = Localize.GetText(m_rm, "Result") + Environment.NewLine;
			// Each count gets its own line, with the singular text only for exactly 1.
			if (iNotAdded > 0)
			{
				if (iNotAdded == 1)
					strMessage += System.Environment.NewLine + "1 " + m_rm.GetString("RowSingular") + " " + m_rm.GetString("RowIgnored");
				else
					strMessage += System.Environment.NewLine + iNotAdded.ToString() + " " + m_rm.GetString("RowPlural") + " " + m_rm.GetString("RowIgnored");
			}
			if (iAdded > 0)
			{
				if (iAdded == 1)
					strMessage += System.Environment.NewLine + "1 " + m_rm.GetString("RowSingular") + " " + m_rm.GetString("RowAdded");
				else
					strMessage += System.Environment.NewLine + iAdded.ToString() + " " + m_rm.GetString("RowPlural") + " " + m_rm.GetString("RowAdded");
			}
			if (iUpdated > 0)
			{
				if (iUpdated == 1)
					strMessage += System.Environment.NewLine + "1 " + m_rm.GetString("RowSingular") + " " + m_rm.GetString("RowChanged");
				else
					strMessage += System.Environment.NewLine + iUpdated.ToString() + " " + m_rm.GetString("RowPlural") + " " + m_rm.GetString("RowChanged");
			}
			if (iNotUpdated > 0)
			{
				if (iNotUpdated == 1)
					strMessage += System.Environment.NewLine + "1 " + m_rm.GetString("RowSingular") + " " + m_rm.GetString("RowError");
				else
					strMessage += System.Environment.NewLine + iNotUpdated.ToString() + " " + m_rm.GetString("RowPlural") + " " + m_rm.GetString("RowError");
			}
			TMessageBox.Show(strMessage, m_rm.GetString("ImportCustomer"), MessageBoxButtons.OK, MessageBoxIcon.Information);

			// gehe nach der Meldung zu einem anderen Modul
			OnLinkModul(ModulIndex.WORKSPACE);
		}

		/// <summary>
		/// OnButtonCancelClicked wird ausgef?hrt wenn auf den Abbruch-Button geklick wird.
		/// </summary>
		/// <param name="sender">Zeigt auf das Objekt, das den Event ausgel?st hat.</param>
		/// <param name="e">Evt-Argumente die an die Methode ?bergeben werden.</param>
		private void OnButtonCancelClicked(object sender, System.EventArgs e)
		{
			OnLinkModul(ModulIndex.WORKSPACE);
		}

		/// <summary>
		/// OnTextBoxFileTextChanged wird ausgef?hrt wenn der Import-Dateiname ver?ndert wird.
		/// </summary>
		/// <param name="sender">Zeigt auf das Objekt, das den Event ausgel?st hat.</param>
		/// <param name="e">Evt-Argumente die an die Methode ?bergeben werden.</param>
		private void OnTextBoxFileTextChanged(object sender, System.EventArgs e)
		{
			m_config.ImportFile = m_textBoxFile.Text;
			m_buttonNext.Enabled = m_textBoxFile.Text.Length > 0;
		}

		/// <summary>
		/// ReadTextFile ?ffnet die Text-Datei.
		/// </summary>
		/// <returns>true: erfolgreich</returns>
		private bool ReadTextFile()
		{
			// pr?fen ob Datei vorhanden
			string strTextFile = m_textBoxFile.Text;
			if (!(File.Exists(strTextFile)))
			{
				Error.showError(m_modulPanel, m_rm, 10030);
				return false;
			}

			// ok Datei ist vorhanden
			int iDelimiter = DetectTextDelimiter(strTextFile);
			if (iDelimiter == 0)
				return false;

			try
			{
				StreamReader file = new StreamReader(m_textBoxFile.Text, Encoding.GetEncoding(m_iCodepage));
				System.Data.DataSet dataSet = new System.Data.DataSet("Read");
				DataTable dataTable = dataSet.Tables.Add("Import");

				// wir brauchen noch eine Feldliste
				FieldList	columnsList = new FieldList();
				// The first entry " " is the "not assigned" choice in every column combo box.
				columnsList.AddField(" ", " ");
				for (int i = 0; i < m_listColumns.Count; i++)
				{
					columnsList.AddField(m_listColumns.GetFieldName(i), m_listColumns.GetField(i));

				}

				// einlesen der ersten Zeile f?r die Tabellenkopfbeschriftung
				ArrayList firstLine = GetNextLine(file, iDelimiter);
				FieldList	config = new FieldList();
				if (firstLine.Count > 0)
				{
					for (int i = 1; i <= firstLine.Count; i++)
					{
						string strColumn = m_rm.GetString("Column") + " " + i.ToString();
						m_entryColumns.AddLineComboTranslate(strColumn, strColumn, 120, 100, columnsList);
						config.AddField(strColumn, m_config.GetImportColumn(i - 1));

						dataTable.Columns.Add(strColumn, typeof(string));
					}
				}
				int iColumns = firstLine.Count;

				while (firstLine.Count > 0)
				{
					DataRow	row = dataTable.NewRow();
					int j = 0;
					foreach (string item in firstLine)
					{
						row[j] = item;
						j++;
					}
					// Shorter lines are padded with empty strings. A later line with more fields
					// than the first makes row[j] throw. The catch reports it, and the import grid
					// stays unbound.
					for (; j < iColumns; j++)
					{
						row[j] = string.Empty;
					}
					dataTable.Rows.Add(row);
					firstLine = GetNextLine(file, iDelimiter);
				}
				file.Close();
				// Order matters here: the grid is bound and the mask filled before
				// OnConnectionChanged, which reads both.
				m_dataGridImport.DataSource = dataTable;
				m_dataGridImport.CaptionText = strTextFile;
				m_entryColumns.Fill(config);
				OnConnectionChanged(this, null);
			}
			catch (Exception exc)
			{
				Error.showErrorText(m_modulPanel, m_rm, 10041, exc.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// GetNextLine liest die n?chste Zeile aus der Text-Datei.
		/// </summary>
		/// <param name="stream">Abzuarbeitende Datei</param>
		/// <param name="iDelimiter">wird benutzt weil die Inhalte von "" ?bergangen werden</param>
		/// <returns>die n?chste Zeile aus der Datei</returns>
		private ArrayList GetNextLine(StreamReader stream, int iDelimiter)
		{
			// GetNextLine reads one record character by character. A field that starts with a
			// quote runs to the next quote, so delimiters and line breaks inside the quotes stay
			// in the value. Anything between the closing quote and the next delimiter is dropped.
			// A CR is skipped, and LF or end of file ends the record. Example with ';': a;"x;y";b
			// followed by CR LF gives a, x;y and b.
			ArrayList	line = new ArrayList();

			while (true)
			{
				string word = string.Empty;
				int c = stream.Read();
				if (c == '"')
				{
					// die Zeichenkette in Anf?hrungszeichen einlesen
					c = stream.Read();
					while (c != -1 && c != '"')
					{
						word += (char)c;
						c = stream.Read();
					}
					line.Add(word);
					// End of file inside quotes returns the record read so far, including the open
					// field.
					if (c == -1)
						return line;

					// die Zeichenkette in Anf?hrungszeichen mit der n?chsten Komma-Position beenden
					c = stream.Read();
					while (c != iDelimiter)
					{
						// The CR is discarded by reading the next character. If that character is
						// LF, the record ends below.
						if (c == 13)
							c = stream.Read();	// \r
						if (c == 10 || c == -1)
							return line;
						c = stream.Read();
					}
				}
				else
				{
					while (c != iDelimiter)
					{
						if (c == 13)
							c = stream.Read();	// \r
						if (c == 10 || c == -1)
						{
							// An empty last field is not added, so a;b; gives two entries and
							// ReadTextFile pads the row. At end of file, and also on an empty
							// line, the list comes back empty, and ReadTextFile takes that as the
							// end of the data.
							if (word.Length > 0)
								line.Add(word);
							return line;
						}
						word += (char)c;
						c = stream.Read();
					}
					line.Add(word);
				}
			}
		}

		/// <summary>
		/// DetectTextDelimiter ermittelt das Trennzeichen der CSV-Datei.
		/// </summary>
		/// <param name="strTextFile">Text-Datei</param>
		/// <returns>Trennzeichen</returns>
		private int DetectTextDelimiter(string strTextFile)
		{
			int iDelimiter = 9;	// vorbelegt mit dem Tabulator
			int iCommaLine = 0;	// Komma
			int iSemiColonLine = 0;
			int iTabLine = 0;

			try
			{
				// ?ffne die Datei
				StreamReader stream = new StreamReader(m_textBoxFile.Text, Encoding.GetEncoding(m_iCodepage));
				int c = stream.Read();

				// ermitle anhand der 1. Zeile wie das Trennzeichen aussieht
				while (c != 10 && c != 13 && c != -1)
				{
					if (c == ',')
						iCommaLine++;
					if (c == ';')
						iSemiColonLine++;
					if (c == 9)
						iTabLine++;
					c = stream.Read();
				}
				// The ties are settled in pairs. Comma beats semicolon on a tie, and comma beats
				// tab on a tie. The assignments below run in order, so a later non-zero count
				// overrides an earlier one. Example: a;b;c counts semicolon 2 and gives ';'.
				// a,b;c,d counts comma 2 and semicolon 1 and gives ','. If the first line holds
				// none of the three, the tab default stays and the file is read as one column.
				if (iCommaLine >= iSemiColonLine)
					iSemiColonLine = 0;
				else
					iCommaLine = 0;
				if (iCommaLine >= iTabLine)
					iTabLine = 0;
				else
					iCommaLine = 0;
				if (iSemiColonLine >= iTabLine)
					iTabLine = 0;
				if (iTabLine > 0)
					iDelimiter = 9;
				if (iCommaLine > 0)
					iDelimiter = ',';
				if (iSemiColonLine > 0)
					iDelimiter = ';';

				// schlie?e die Datei
				stream.Close();
			}
			catch (Exception exc)
			{
				Error.showErrorText(m_modulPanel, m_rm, 10041, exc.Message);
				// 0 is the failure value that ReadTextFile checks for.
				return 0;
			}
			return iDelimiter;
		}

		/// <summary>
		/// OpenAccessDB ?ffnet die angegebene Access-Datenbank.
		/// </summary>
		private void OpenAccessDB()
		{
			// pr?fen ob Datei vorhanden
			string strAccessDB = m_textBoxFile.Text;
			if (!(File.Exists(strAccessDB)))
			{
				Error.showError(m_modulPanel, m_rm, 10043);
				return;
			}

			// ok Datei ist vorhanden
			string strConnection = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source= " + strAccessDB;
			// User ID and password go into the connection string only when they were entered.
			if (m_textBoxUserId.Text.Length > 0)
				strConnection = strConnection + " ; User ID=" + m_textBoxUserId.Text;
			if (m_textBoxPassword.Text.Length > 0)
				strConnection = strConnection + " ; Jet OLEDB:Database Password=" + m_textBoxPassword.Text;
			OleDbConnection connection = new OleDbConnection(strConnection);

			try
			{
				// versuche eine Verbindung herzustellen
				connection.Open();
			}
			catch
			{
				Error.showError(m_modulPanel, m_rm, 10033);
				return;
			}

			// With more than one table, the first Next only fills and shows the list, then
			// returns. The user picks a table and presses Next again. The list is then no longer
			// empty, so this block is skipped and SelectedItem is used. A single table is taken
			// directly.
			if (m_listBoxTables.Items.Count == 0)
			{
				// dann m?ssen wir die Tabellen in der Datenbank anzeigen
				DataTable	dataTable = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					DataRow dataRow = dataTable.Rows[i];
					string strTableType = dataRow["TABLE_TYPE"] as string;
					if (strTableType.Equals("TABLE"))
					{
						m_listBoxTables.Items.Add(dataRow["TABLE_NAME"]);
					}
				}

				// listBoxTables f?llen und Datenbanklabel und Datenbanktabellen anzeigen
				switch (m_listBoxTables.Items.Count)
				{
					case 0:
						connection.Close();
						Error.showError(m_modulPanel, m_rm, 10037);
						return;
					case 1:
						// direkt anzeigen
						m_listBoxTables.SelectedIndex = 0;
						break;
					default:
						m_listBoxTables.SelectedIndex = 0;
						m_listBoxTables.Show();
						m_labelTables.Show();
						m_radioTextFile.Enabled = false;
						m_radioAccess.Enabled = false;
						m_textBoxFile.Enabled = false;
						m_textBoxUserId.Enabled = false;
						m_textBoxPassword.Enabled = false;
						m_buttonSearch.Enabled = false;
						connection.Close();
						return;
				}
			}
			// einlesen der Datenbank
			string strTableName = m_listBoxTables.SelectedItem as string;
			// Brackets allow table names that contain spaces.
			string strSelect = "SELECT * FROM [" + strTableName + "]";

			FillImport(strSelect, connection);
			connection.Close();
		}

		/// <summary>
		/// OpenExcel ?ffnet die angegebene Excel-Datei.
		/// </summary>
		private void OpenExcel(int iVersion)
		{
			// pr?fen ob Datei vorhanden
			string strExcelFile = m_textBoxFile.Text;

			// pr?fen ob Version von Excel ausreicht
			if (strExcelFile.EndsWith(".xlsx"))
			{
				// dann muss die Excel Version min. auf 12 stehen
				if (iVersion < 12)
				{
					Error.showErrorText(m_modulPanel, m_rm, 10048, "2007");
					return;
				}
			}
			else
			{
				// dann muss die Excel Version min. auf 8 stehen
				if (iVersion < 8)
				{
					Error.showErrorText(m_modulPanel, m_rm, 10048, "97");
					return;
				}
			}
			if (!(File.Exists(strExcelFile)))
			{
				Error.showError(m_modulPanel, m_rm, 10042);
				return;
			}

			// ok Datei ist vorhanden
			string strConnection = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strExcelFile  + ";Extended Properties=Excel 8.0";

			// .xlsx files use the ACE provider with HDR=YES, so the first sheet row becomes the
			// column names. Other files use Jet with Excel 8.0.
			if (strExcelFile.ToLower().EndsWith(".xlsx"))
				strConnection = "Provider=Microsoft.ACE.OLEDB.12.0;Password=\"\";User ID=Admin;Data Source=" + strExcelFile +";Mode=Share Deny Write;Extended Properties=\"HDR=YES;\";Jet OLEDB:Engine Type=37";

			OleDbConnection connection = new OleDbConnection(strConnection);

			try
			{
				// versuche eine Verbindung herzustellen
				connection.Open();
			}
			catch
			{
				Error.showError(m_modulPanel, m_rm, 10036);
				return;
			}

			// Same two-step table choice as in OpenAccessDB, with the label changed to worksheets.
			if (m_listBoxTables.Items.Count == 0)
			{
				m_labelTables.Text = m_rm.GetString("Label.Worksheet.Text");
				// dann m?ssen wir die Tabellen in der Datenbank anzeigen
				DataTable	dataTable = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					DataRow dataRow = dataTable.Rows[i];
					string strTableType = dataRow["TABLE_TYPE"] as string;
					if (strTableType.Equals("TABLE"))
					{
						string strSheetName = dataRow["TABLE_NAME"] as string;
						// Only names ending in '$' are worksheets. The '$' is trimmed for the list
						// and added again in the SELECT below.
						if (strSheetName.EndsWith("$"))
							m_listBoxTables.Items.Add(strSheetName.TrimEnd('$'));
					}
				}

				// listBoxTables f?llen und Datenbanklabel und Datenbanktabellen anzeigen
				switch (m_listBoxTables.Items.Count)
				{
					case 0:
						connection.Close();
						Error.showError(m_modulPanel, m_rm, 10034);
						return;
					case 1:
						// direkt anzeigen
						m_listBoxTables.SelectedIndex = 0;
						break;
					default:
						m_listBoxTables.SelectedIndex = 0;
						m_listBoxTables.Show();
						m_labelTables.Show();
						m_radioTextFile.Enabled = false;
						m_radioAccess.Enabled = false;
						m_textBoxFile.Enabled = false;
						m_textBoxUserId.Enabled = false;
						m_textBoxPassword.Enabled = false;
						m_buttonSearch.Enabled = false;
						connection.Close();
						return;
				}
			}
			// einlesen der Datenbank
			string strTableName = m_listBoxTables.SelectedItem as string;
			string strSelect = "SELECT * FROM [" + strTableName + "$]";

			FillImport(strSelect, connection);
			connection.Close();
		}

		/// <summary>
		/// FillImport f?llt das DataGrid des Imports.
		/// </summary>
		/// <remarks>
		/// Damit auf der NET CF-Plattform die Daten auch im DataGrid angezeigt werden k?nnen,
		/// m?ssen diese vom System.String-Datentyp sein. Es ist auch auf 
		/// die Gro?schreibung der Spalten- und Tabellennamen zu achten.
		/// </remarks>
		/// <param name="strSelect">Sql-Sting f?r den Select</param>
		/// <param name="connection">geoffnete Verbindung</param>
		private void FillImport(string strSelect, OleDbConnection connection)
		{
			// DataSet und DataTable holwn und an den SQL-String binden
			DataTable	dataOriginal = new DataTable("Original");
			DataTable	dataTable = new DataTable("Import");
			OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
			dataAdapter.SelectCommand = new OleDbCommand(strSelect, connection);

			// hole die Eintr?ge aus der Datenbank
			dataAdapter.Fill(dataOriginal);
			m_dataGridImport.CaptionText = m_textBoxFile.Text;

			// wir brauchen noch eine Feldliste
			FieldList	columnsList = new FieldList();
			columnsList.AddField(" ", " ");
			for (int i = 0; i < m_listColumns.Count; i++)
			{
				columnsList.AddField(m_listColumns.GetFieldName(i), m_listColumns.GetField(i));
			}

			FieldList	config = new FieldList();
			// Source column names become the mask labels. The stored assignment is looked up by
			// position i, so it matches only if the columns come in the same order as in the last
			// import.
			for (int i = 0; i < dataOriginal.Columns.Count; i++)
			{
				string strColumn = dataOriginal.Columns[i].ColumnName;
				m_entryColumns.AddLineComboTranslate(strColumn, strColumn, 120, 100, columnsList);
				config.AddField(strColumn, m_config.GetImportColumn(i));
			}
			m_entryColumns.Fill(config);

			// Tabellenspalten erstellen
			for (int i = 0; i < dataOriginal.Columns.Count; i++)
			{
				dataTable.Columns.Add(dataOriginal.Columns[i].ColumnName, typeof(string));
			}

			// Zeilen ?bertragen
			for (int i = 0; i < dataOriginal.Rows.Count; i++)
			{
				DataRow	dataRowOriginal = dataOriginal.Rows[i];
				DataRow	dataRow = dataTable.NewRow();
				// Every value is turned into a string, because the preview and OnConnectionChanged
				// treat cells as strings. DBNull.ToString() gives an empty string.
				for (int j = 0; j < dataOriginal.Columns.Count; j++)
				{
					if (dataRowOriginal[j] != null)
						dataRow[j] = dataRowOriginal[j].ToString();
					else
						dataRow[j] = string.Empty;
				}
				dataTable.Rows.Add(dataRow);
			}

			// f?ge die DataTable ins DataGrid ein
			m_dataGridImport.DataSource = dataTable;
			OnConnectionChanged(this, null);
		}

		/// <summary>
		/// OnConnectionChanged baut das Import-DataGrid neu auf.
		/// </summary>
		/// <param name="sender">Objekt das den Event ausgelöst hat</param>
		/// <param name="e">Daten f?r dieses Ereignis.</param>
		private void OnConnectionChanged(object sender, System.EventArgs e)
		{
			// Both grids must already be bound. ReadTextFile or FillImport binds the import grid
			// before calling this, and Activate binds the preview.
			DataTable	dataOriginal = m_dataGridImport.DataSource as DataTable;
			DataTable	dataTable = m_dataGridPreview.DataSource as DataTable;
			// The preview is unbound while its rows are rebuilt. It is bound again at the end, and
			// also in the duplicate branch.
			m_dataGridPreview.DataSource = null;

			// die Feldliste zum Zuweisen der einzelnen Spalten
			FieldList	config = new FieldList();
			m_entryColumns.Read(config);

			// bevor weitergemacht wird erstmal pr?fen ob die gleiche Spalte doppelt zugewiesen ist
			m_bDuplicateColumn = false;
			// Each pair of assignments is compared once. Empty entries and " ", the "not assigned"
			// choice, may repeat. An error is shown for every duplicate pair found. The preview is
			// then emptied, and Apply refuses because of m_bDuplicateColumn.
			for (int i = 0; i < (config.Count - 1); i++)
			{
				string strColumnOne = config.GetField(i);
				if ((strColumnOne.Length > 0) && (!strColumnOne.Equals(" ")))
				{
					for (int j = i + 1; j < config.Count; j++)
					{
						if (strColumnOne.Equals(config.GetField(j)))
						{
							m_bDuplicateColumn = true;
							Error.showErrorText(m_modulPanel, m_rm, 10039, m_listColumns.GetField(strColumnOne));
						}
					}
				}
			}
			if (m_bDuplicateColumn)
			{
				dataTable.Rows.Clear();
				m_dataGridPreview.DataSource = dataTable;
				return;
			}

			// zun?chst die Konfiguration ?ndern
			int iZuweisung = 0;
			// The assignment is stored by source column index before the preview is built, so
			// GetImportColumn(i) offers it again on the next import.
			for (int i = 0; i < config.Count; i++)
			{
				m_config.SetImportColumn(config.GetField(i), i);
				iZuweisung++;
			}
			m_config.IsFirstImportLineIgnored = m_checkFirstLine.Checked;

			// jetzt brauchen wir ein Array mit den Zuordnungen
			int[]		zuordnung = new int[dataTable.Columns.Count];
			// zuordnung maps each preview column to the source column that holds its data. Preview
			// captions are the display texts of m_listColumns. They are turned back into field
			// names, then looked up among the values of config, whose entries are in source column
			// order. Example: if source column 3 is assigned LastName, the preview column
			// captioned with the LastName label gets index 2. Target columns with no assignment
			// keep -1 and stay empty.
			for (int i = 0; i < dataTable.Columns.Count; i++)
			{
				string strName = string.Empty;
				for (int j = 0; j < m_listColumns.Count; j++)
				{
					if (m_listColumns.GetField(j).Equals(dataTable.Columns[i].Caption))
					{
						strName = m_listColumns.GetFieldName(j);
						break;
					}
				}
				zuordnung[i] = -1;	// mit -1 f?llen - falls was nicht zusammenpasst
				for (int j = 0; j < config.Count; j++)
				{
					if (config.GetField(j).Equals(strName))
					{
						zuordnung[i] = j;
						break;
					}
				}
			}

			// zun?chst die evtl. alten Daten entfernen
			dataTable.Rows.Clear();

			// ,m?ssen wir die erste Zeile ignorieren
			int iBeginn = 0;
			// The header line is skipped only here. ReadTextFile keeps it as the first data row,
			// so unticking the box brings it back without reading the file again.
			if (m_checkFirstLine.Checked)
				iBeginn = 1;

			// f?lle die importierten Daten ins DataGrid
			for (int i = iBeginn; i < dataOriginal.Rows.Count; i++)
			{
				DataRow dataRow = dataTable.NewRow();
				DataRow dataRowOriginal = dataOriginal.Rows[i];
				for (int j = 0; j < dataTable.Columns.Count; j++)
				{
					dataRow[j] = string.Empty;
					// If a source value is missing or is not a string, the lookup or Equals
					// throws. The empty catch then leaves the cell empty. The literal text (Null)
					// is also treated as empty.
					try
					{
						if (zuordnung[j] >= 0)
						{
							string strData = dataRowOriginal[zuordnung[j]] as string;
							if (!strData.Equals("(Null)"))
								dataRow[j] = strData;
						}
					}
					catch
					{}
				}
				dataTable.Rows.Add(dataRow);
			}

			m_dataGridPreview.DataSource = dataTable;
		}
	}
}
