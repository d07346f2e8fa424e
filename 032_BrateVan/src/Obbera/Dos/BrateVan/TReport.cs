/*
 * Loads, holds, previews, prints and saves positioned report layouts kept as XML, which come from
 * database rows, data sheet files or entry-form files in the database directory. ReadTemplateFrom
 * parses the XML into m_reportFields, the page settings and the data and entry field name lists,
 * and SaveTemplateAs writes that same state back in the element order the reader relies on.
 * PrintPreview, PreviewDialog, Print and PrintTemplate each set up the shared print state before
 * handing a PrintDocument to a control or dialog. That state is the page cursor, the template
 * flag, the colour flag, an optional DataTablePrinter and the value lists. The PrintPage callback
 * then draws one page per call, advancing m_iFirstPage towards m_iLastPage and using m_fTopMargin
 * to carry a table past the last laid-out page. Charts are pulled from the host through the
 * ChartNeeded event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Base = SydaTia;

namespace BrateVan
{

	/// <summary>
	/// Erzeugt einen Report und gibt diesen in Druckform aus.
	/// </summary>
	public class TReport
	{
		/// <summary>
		/// Index passed to GetDeviceCaps in PrintPage; the X and Y offsets read with these two
		/// indices are subtracted from every field position, so layout coordinates are measured
		/// from the paper edge rather than from the printable area.
		/// </summary>
		private const int PHYSICALOFFSETX= 112;
		private const int PHYSICALOFFSETY= 113;

		/// <summary>
		/// Resource lookups for localized field labels, data sheet captions, the chart placeholder
		/// bitmap and every error message shown by this class.
		/// </summary>
		private System.Resources.ResourceManager	m_rm;
		/// <summary>
		/// Name of the loaded layout: a database template name for print reports, a bare form name
		/// for entry reports, a full file path for data sheets. It is empty until a Read method
		/// sets it, and SaveTemplateAs refuses to run while it is empty.
		/// </summary>
		private string							m_strTemplate;
		private DalmeRex.Database				m_database;
		/// <summary>
		/// Data field names mapped to their display labels. It is filled from DataField elements
		/// when reading and written back as DatabaseFields when saving, and it also serves as the
		/// value source when the bare template is previewed or printed.
		/// </summary>
		private SydaTia.FieldList			m_dataFieldList;
		/// <summary>
		/// IDs of entry and checkbox fields met while reading; cleared on each read that does not
		/// append.
		/// </summary>
		private SydaTia.FieldList			m_dataEntryFieldList;
		private TReportFields					m_reportFields;
		/// <summary>
		/// One-based page shown by PrintPreview; the ActualPage and Pages setters keep it within
		/// 1..m_iPages.
		/// </summary>
		private int								m_iActualPage;
		private int								m_iPages;
		private int								m_iPageGrid;
		private int								m_iPageHeight;
		private int								m_iPageWidth;
		private int								m_iZoom;
		/// <summary>
		/// Set by SearchForNewFields when printed data carries a filled field name that
		/// m_dataFieldList does not know yet.
		/// </summary>
		private bool							m_bNewFieldsFound;
		/// <summary>
		/// Value lists handed in for printing; PrintPage reads only element 0.
		/// </summary>
		private SydaTia.FieldList[]			m_dataFieldPages;
		/// <summary>
		/// Zero-based page cursor for the current print run: PrintPage draws the fields whose Page
		/// equals m_iFirstPage + 1, then increments it until it passes m_iLastPage.
		/// </summary>
		private int								m_iFirstPage;
		private int								m_iLastPage;
		/// <summary>
		/// True while printing the bare layout: data fields show their labels in angle brackets,
		/// charts show a placeholder and entry fields show only an underline.
		/// </summary>
		private bool							m_bPrintTemplate;
		/// <summary>
		/// Passed along with chart requests; taken from the default printer for the preview dialog
		/// and from the chosen printer for direct printing.
		/// </summary>
		private bool							m_bColor;
		private string							m_strFontName;
		private int								m_iFontSize;
		private bool							m_bBold;
		private bool							m_bUnderline;
		private bool							m_bItalics;
		private bool							m_bStrikeout;
		/// <summary>
		/// Created only when the layout has a table field and a DataTable is supplied; while it is
		/// null, table fields draw nothing.
		/// </summary>
		private BrateVan.Printing.DataTablePrinter m_dataTablePrinter;
		/// <summary>
		/// Top position, in pixels, at which a table without a fixed area continues after the last
		/// layout page; -1 means no continuation is pending.
		/// </summary>
		private float							m_fTopMargin;
		/// <summary>
		/// Entered values, looked up by field ID, for entry and checkbox fields when the filled
		/// form is printed.
		/// </summary>
		private SydaTia.FieldList			m_fieldsFormular;
		/// <summary>
		/// Handed unchanged to each new DataTablePrinter.
		/// </summary>
		private Int32[]							m_iRanges;
		
		/// <summary>
		/// Ereignis mit dem nach einem Diagramm angefragt wird.
		/// </summary>
		public event	TChartEventHandler		ChartNeeded;

		/// <summary>
		/// Declared with an int device handle, so PrintPage narrows the HDC with ToInt32 before
		/// each call.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(int hdc, int capindex);

		/// <summary>
		/// Erzeugt eine Instanz der Klasse TReport.
		/// </summary>
		public TReport(DalmeRex.Database database)
		{
			// Resource names are resolved against the assembly that holds this type.
			m_rm = new ResourceManager("BrateVan.BrateVan", this.GetType().Assembly);
			m_strTemplate = String.Empty;
			m_database = database;
			m_dataFieldList = new SydaTia.FieldList();
			m_dataEntryFieldList = new SydaTia.FieldList();
			m_fieldsFormular = new SydaTia.FieldList();
			m_reportFields = new TReportFields();
			m_iActualPage = 1;
			m_iPages = 1;
			// Default page of 2100 by 2970 layout units, portrait, the same size
			// WriteNewXMLTemplate writes into new templates.
			m_iPageWidth = 2100;
			m_iPageHeight = 2970;
			m_iPageGrid = 40;
			m_iZoom = 100;
			// -1 marks that no table continuation is pending.
			m_fTopMargin = -1;
			m_iRanges = null;
			m_bNewFieldsFound = false;
			m_bPrintTemplate = false;
			m_strFontName = "Arial";
			m_iFontSize = 10;
			m_bBold= false;
			m_bItalics = false;
			m_bUnderline = false;
			m_bStrikeout = false;
			m_bColor = false;
		}

		/// <summary>
		/// Datenbank des Berichtgenerators.
		/// </summary>
		public DalmeRex.Database Database
		{
			get
			{
				return m_database;
			}
		}

		/// <summary>
		/// Aufzählt alle verfügbaren Vorlagen.
		/// </summary>
		/// <returns>Liste der verfügbaren Vorlagen.</returns>
		public SydaTia.FieldList AvailableTemplates()
		{
			// Template listing is delegated to a fresh database report wrapper made for each call.
			DalmeRex.Report rep = new DalmeRex.Report(m_database);

			return rep.AvailableTemplates();
		}

        /// <summary>
        /// Listet die verfügbaren Datenerfassungsformen auf.
        /// </summary>
        /// <returns>Liste der verfügbaren Datenerfassungsformen.</returns>
        public SydaTia.FieldList AvailableEntryTemplates()
        {
            SydaTia.FieldList list = new SydaTia.FieldList();

            DirectoryInfo dir = new DirectoryInfo(m_database.Directory);                 // DataBaseDirectory auflisten
            string strFilter = SydaTia.Localize.DataEntryFormPrefix + "*.xml";

            FileInfo[] fileInfos = dir.GetFiles(strFilter);                              // alle passenden Files in der DataBaseDirectory ermitteln

            foreach (FileInfo fileInfo in fileInfos)
            {
                // The display name is made by cutting off the directory, every occurrence of the
                // extension and then 8 more characters, which are the path separator plus a
                // 7-character prefix. With directory C:\db and file C:\db\E000123Visit.xml this
                // gives \E000123Visit and then Visit. A prefix of another length would cut too
                // much or too little.
                string strTemplateName = fileInfo.FullName.Remove(0, fileInfo.DirectoryName.Length).Replace(fileInfo.Extension, string.Empty).Remove(0, 8);

                if (strTemplateName.ToLowerInvariant().EndsWith(")"))
                {
                    bool bAlreadyTaken = false;
                    foreach (FileInfo takenFileInfo in fileInfos)
                    {
                        if (fileInfo.FullName.Contains(takenFileInfo.FullName))
                        {
                            bAlreadyTaken = true;
                            break;
                        }
                    }
                    if (!bAlreadyTaken)
                    {
                        list.AddField(strTemplateName, strTemplateName);
                    }
                }
                else
                {
                    // Key and value are both the display name; ReadTemplateFrom and SaveTemplateAs
                    // rebuild the file path from that name through GetDataEntryFormFileNameLocal.
                    list.AddField(strTemplateName, strTemplateName);
                }
            }

            return list;
        }

        /// <summary>
        /// Listet die verfügbaren Datenerfassungsformen auf.
        /// </summary>
        /// <returns>Liste der verfügbaren Datenerfassungsformen.</returns>
        public SydaTia.FieldList AvailableDataSheets()
        {
            SydaTia.FieldList list = new SydaTia.FieldList();

            DirectoryInfo dir = new DirectoryInfo(m_database.Directory);                 // DataBaseDirectory auflisten
            // Locale-specific sheets are listed first; with LCID 42 the filter becomes
            // D000042*.xml, the number padded to six digits.
            int iLCID = SydaTia.Localize.Location.LCID;
            string strFilter = "D" + Convert.ToString(iLCID).PadLeft(6, '0') + "*.xml";

            FileInfo[] fileInfos = dir.GetFiles(strFilter);                              // alle passenden Files in der DataBaseDirectory ermitteln

            foreach (FileInfo fileInfo in fileInfos)
            {
				string strFileName = fileInfo.FullName;
				string strDirectoryName = fileInfo.DirectoryName;
				string strExtension = fileInfo.Extension;
				// Same cut as for entry forms. The directory and extension go first, then the
				// separator plus D and six digits, 8 characters in all, so C:\db\D000042Boiler.xml
				// yields Boiler before the resource lookup.
				string strTemplateName = strFileName.Remove(0, strDirectoryName.Length).Replace(strExtension, string.Empty);
				strTemplateName = strTemplateName.Remove(0, 8);
				strTemplateName = this.GetDataSheetName(strTemplateName);          // gegebenenfalls Ressource-String holen

				// Key is the caption and value the full path, which ReadTemplateFrom later opens
				// for DataSheet reports.
				list.AddField(strTemplateName, strFileName);
            }

			// Second pass over the language-neutral sheets named D000000*.xml.
			iLCID = 0;

            strFilter = "D" + Convert.ToString(iLCID).PadLeft(6, '0') + "*.xml";

            fileInfos = dir.GetFiles(strFilter);                                  // alle passenden Files in der DataBaseDirectory ermitteln

            foreach (FileInfo fileInfo in fileInfos)
            {
				string strFileName = fileInfo.FullName;
				string strDirectoryName = fileInfo.DirectoryName;
				string strExtension = fileInfo.Extension;
				string strTemplateName = strFileName.Remove(0, strDirectoryName.Length).Replace(strExtension, string.Empty);
				strTemplateName = strTemplateName.Remove(0, 8);
				strTemplateName = this.GetDataSheetName(strTemplateName);          // gegebenenfalls Ressource-String holen

				// A neutral sheet is added only when no locale-specific sheet produced the same
				// caption. A localized copy, such as the one SaveTemplateAs writes, therefore
				// hides its neutral original. An empty value from GetField is taken as absent.
				if (list.GetField(strTemplateName).Length == 0)
				{
					list.AddField(strTemplateName, strFileName);
				}
			}

            return list;
        }

		/// <summary>
		/// Besorgt ggf. aus der Resource den String für einen Bericht aus einem Datenblatt.
		/// </summary>
		/// <param name="strShortName">Name des Datenblatts.</param>
		/// <returns>Beschriftungstext für Datenblatt.</returns>
		private string GetDataSheetName(string strShortName)
		{
			// The resource key is DataSheet.<name>; with no resource entry the key itself is
			// returned, so Boiler without a translation is shown as DataSheet.Boiler.
			string strInput = "DataSheet." + strShortName;
			string strResult = m_rm.GetString(strInput);
			if (strResult != null)
			{
				strInput = strResult;
			}
			return strInput;
		}

		/// <summary>
		/// Alle verfügbaren Datenfelder die beim Drucken eingesetzt werden können.
		/// </summary>
		public SydaTia.FieldList DataFields
		{
			set 
			{
				m_dataFieldList = value;
			}
			get 
			{
				return m_dataFieldList;
			}
		}

        /// <summary>
        /// Alle verfügbaren Datenerfassungsfelder die beim Drucken eingesetzt werden können.
        /// </summary>
        public SydaTia.FieldList DataEntryFields
        {
            set
            {
                m_dataEntryFieldList = value;
            }
            get
            {
                return m_dataEntryFieldList;
            }
        }

		/// <summary>
		/// Alle verfügbaren Formularfelder, die beim Drucken eingesetzt werden können.
		/// </summary>
		public SydaTia.FieldList FieldsFormular
		{
			set
			{
				m_fieldsFormular = value;
			}
			get
			{
				return m_fieldsFormular;
			}
		}

		/// <summary>
		/// Aktueller Report.
		/// </summary>
		public TReportFields ReportFields
		{
			set
			{
				m_reportFields = value;
			}
			get
			{
				return m_reportFields;
			}
		}

		/// <summary>
		/// Bestimmt bzw. liefert den aktuellen Preview-Page.
		/// </summary>
		public	int ActualPage
		{
			set
			{
				// Values outside 1..m_iPages are ignored, not clamped, so the previous page stays
				// selected.
				if (value > 0 && value <= m_iPages)
				{
					m_iActualPage = value;
				}
			}
			get
			{
				return m_iActualPage;
			}
		}

		/// <summary>
		/// Anzahl aller Seiten.
		/// </summary>
		public	int Pages
		{
			set
			{
				// Zero and negative counts are ignored; shrinking the count pulls the preview page
				// back, e.g. from 5 to 3 when Pages becomes 3.
				if (value > 0)
				{
					m_iPages = value;
					if (m_iActualPage > m_iPages)
					{
						m_iActualPage = m_iPages;
					}
				}
			}
			get
			{
				return m_iPages;
			}
		}
    
		/// <summary>
		/// Seitenbreite in 0.01 mm.
		/// </summary>
		public int PageWidth
		{
			set 
			{
				// Values outside 1..99999 are silently rejected and the old width stays.
				if (value > 0 && value < 100000)
				{
					m_iPageWidth = value;
				}
			}
			get 
			{
				return m_iPageWidth;
			}
		}

		/// <summary>
		/// Seitenhöhe in 0.01 mm.
		/// </summary>
		public int PageHeight
		{
			set 
			{
				// Same silent rejection as PageWidth, for values outside 1..99999.
				if (value > 0 && value < 100000)
				{
					m_iPageHeight = value;
				}
			}
			get 
			{
				return m_iPageHeight;
			}
		}

		/// <summary>
		/// Page-Gitter in 0.01 mm.
		/// </summary>
		public	int PageGrid
		{
			set
			{
				// Only 1..9999 is accepted; anything else keeps the previous grid.
				if (value > 0 && value < 10000)
				{
					m_iPageGrid = value;
				}
			}
			get 
			{
				return m_iPageGrid;
			}
		}

		/// <summary>
		/// Page-Zoom 20-500 %
		/// </summary>
		public	int Zoom
		{
			set
			{
				// Clamped rather than ignored: 10 becomes 20 and 800 becomes 500.
				if (value < 20)
				{
					m_iZoom = 20;
				}
				else if (value > 500)
				{
					m_iZoom = 500;
				}
				else
				{
					m_iZoom = value;
				}
			}
			get 
			{
				return m_iZoom;
			}
		}

		/// <summary>
		/// Fontname.
		/// </summary>
		public	string FontName
		{
			set 
			{
				m_strFontName = value;
			}
			get 
			{
				return m_strFontName;
			}
		}

		/// <summary>
		/// Font-Grösse.
		/// </summary>
		public	int FontSize
		{
			set 
			{
				m_iFontSize = value;
			}
			get 
			{
				return m_iFontSize;
			}
		}

		/// <summary>
		/// Fett.
		/// </summary>
		public	bool Bold
		{
			set 
			{
				m_bBold = value;
			}
			get 
			{
				return m_bBold;
			}
		}

		/// <summary>
		/// Kursiv.
		/// </summary>
		public	bool Italics
		{
			set 
			{
				m_bItalics = value;
			}
			get 
			{
				return m_bItalics;
			}
		}

		/// <summary>
		/// Unterstrichen.
		/// </summary>
		public	bool Underline
		{
			set 
			{
				m_bUnderline= value;
			}
			get 
			{
				return m_bUnderline;
			}
		}

		/// <summary>
		/// Durchgestrichen.
		/// </summary>
		public	bool Strikeout
		{
			set 
			{
				m_bStrikeout= value;
			}
			get 
			{
				return m_bStrikeout;
			}
		}

		/// <summary>
		/// Bereich in Tabelle.
		/// </summary>
		public Int32[] Ranges
		{
			// The array is handed on unchanged to each DataTablePrinter made in Print or
			// PreviewDialog.
			set { m_iRanges = value; }
			get { return m_iRanges; }
		}

		/// <summary>
		/// Bestimmt bzw. liefert ob ein Variablenname im Template beim Öffnen noch nicht definiert war
		/// und deshalb das Template mehr gespeichert werden soll, damit diese Variable an die
		/// das Programm übergeben wird.
		/// </summary>
		public bool NewFieldsFound
		{
			set 
			{ 
				// Cleared at the start of each PreviewDialog and print run; SearchForNewFields
				// sets it during PrintPage.
				m_bNewFieldsFound = value;
			}
			get 
			{ 
				return m_bNewFieldsFound;
			}
		}

		/// <summary>
		/// Erzeugt die Druckvorschau auf dem angegebenen Control.
		/// </summary>
		/// <param name="previewControl">Instanz der Klasse PrintPreviewControl der Standard-Systembibliothek.</param>
		public void PrintPreview(System.Windows.Forms.PrintPreviewControl previewControl)
		{
			// Template preview never draws tables, and any pending continuation from an earlier
			// run is dropped.
			m_dataTablePrinter = null;
			m_fTopMargin = -1;

			int iCountInstalledPrinters = System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count;			// sind Drucker installiert?
			// Without any installed printer an error is shown and the control is left untouched.
			if (iCountInstalledPrinters == 0)
			{
				Obbera.UI.Errors.Error.showError(m_rm, (int)Obbera.UI.Errors.Types.NoPrinterInstalled);
				return;
			}

			// The field labels serve as values, so each data field previews as its own label.
			m_dataFieldPages = new SydaTia.FieldList[ 1 ];
			m_dataFieldPages[ 0 ] = m_dataFieldList;

			m_bPrintTemplate = true;

			// Only the page shown in the editor is rendered: ActualPage 3 sets both the first and
			// the last cursor to 2.
			m_iFirstPage = m_iActualPage - 1;
			m_iLastPage = m_iFirstPage;

			previewControl.AutoZoom = true;
			previewControl.Rows = 1;
			previewControl.Columns = 1;
			previewControl.UseAntiAlias = true;

			System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
			doc.DocumentName = string.Empty;
			// Layout units divided by 2.54 give the hundredths of an inch PaperSize expects: 2100
			// by 2970 becomes 826 by 1169, about 8.27 by 11.7 inches. Unlike PrintInternal, no
			// landscape swap is made here.
			doc.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Report", (int)(m_iPageWidth / 2.54), (int)(m_iPageHeight / 2.54));		// default values, can be altered in print
			doc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintPage);

			previewControl.Document = doc;

			// Makes the control run PrintPage again for the newly assigned document.
			previewControl.InvalidatePreview();
		}

		/// <summary>
		/// Druckt eine Instanz der Klasse TReports aus.
		/// </summary>
		public void PrintTemplate()
		{
			// Template print has no table data, so table fields stay empty.
			m_dataTablePrinter = null;

			// The field labels act as values, as in PrintPreview.
			SydaTia.FieldList[] toPrintDataFieldPages = new SydaTia.FieldList[ 1 ];
			toPrintDataFieldPages[ 0 ] = m_dataFieldList;

			m_bPrintTemplate = true;

			PrintInternal(toPrintDataFieldPages);
		}
		
		/// <summary>
		/// Zeigt das aktuelle Report-Objekt im PreviewDialog dieser Klasse TReport an.
		/// </summary>
		/// <param name="dataFieldPages">Werte der Datenfelder für den Report.</param>
		/// <param name="dataTable">Nutzdatentabelle für Tabellen mit automatischer Datensatz-Ermittlung.</param>
		public void PreviewDialog(SydaTia.FieldList[] dataFieldPages, System.Data.DataTable dataTable)
		{
			m_fTopMargin = -1;

			bool bTableWithDataTable = false;
			m_dataTablePrinter = null;
			// Only whether at least one table field exists matters here; each field's own table
			// settings are applied in PrintPage.
			foreach(TReportField reportField in m_reportFields)
			{
				if (reportField.Type == TReportFieldType.tableField)
				{
					bTableWithDataTable = true;
				}
			}
			if (bTableWithDataTable && dataTable != null)
			{
				// The preview always passes true for the row option that Print takes as a
				// parameter.
				m_dataTablePrinter = new BrateVan.Printing.DataTablePrinter(dataTable, true);
				m_dataTablePrinter.Ranges = m_iRanges;
			}

			m_bPrintTemplate = false;

			m_fTopMargin = -1;

			m_bNewFieldsFound = false;
			m_dataFieldPages = dataFieldPages;

			// Colour defaults to true and is replaced by the capability of the default printer,
			// once a valid one is found; the loop stops at that printer.
			m_bColor = true;
			foreach(string strPrinterName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
			{
				System.Drawing.Printing.PrinterSettings ps = new System.Drawing.Printing.PrinterSettings();
				ps.PrinterName = strPrinterName;
				if (ps.IsValid)
				{
					if (ps.IsDefaultPrinter)
					{
						m_bColor = ps.SupportsColor;
						break;
					}
				}
			}

			// The preview covers all pages. The reset at the end of each PrintPage run lets a
			// later pass over the same document, such as printing from the dialog, start again at
			// page 1.
			m_iFirstPage = 0;						// alle Seiten drucken
			m_iLastPage = m_iPages - 1;

			System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
			doc.DocumentName = "obbera easysoft report";
			doc.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Report", (int)(m_iPageWidth / 2.54), (int)(m_iPageHeight / 2.54));		// default values, can be altered in print
			doc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintPage);

			System.Windows.Forms.PrintPreviewDialog printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
			printPreviewDialog.Document = doc;
			printPreviewDialog.UseAntiAlias = true;
			// Sized to the maximized window area less 10 pixels each way and shown modally; the
			// method returns only after the dialog closes.
			printPreviewDialog.Width = System.Windows.Forms.SystemInformation.PrimaryMonitorMaximizedWindowSize.Width - 10;
			printPreviewDialog.Height = System.Windows.Forms.SystemInformation.PrimaryMonitorMaximizedWindowSize.Height - 10;
			printPreviewDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			printPreviewDialog.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			printPreviewDialog.ShowDialog();

			return;
		}

		/// <summary>
		/// Druckt das aktuelle Report-Objektdes BrateVan.Printing.TReports.
		/// </summary>
		/// <param name="dataFieldPages">Werte der Datenfelder für den Report.</param>
		/// <param name="dataTable">Nutzdatentabelle für Tabellen mit automatischer Datensatz-Ermittlung.</param>
		/// <param name="bOptimizeOneRow">Bestimmt ob mehrere Datensätze nebeneinander gedruckt werden sollen.</param>
		public void Print(SydaTia.FieldList[] dataFieldPages, System.Data.DataTable dataTable, bool bOptimizeOneRow)
		{
			m_fTopMargin = -1;

			bool bTableWithDataTable = false;
			m_dataTablePrinter = null;
			foreach(TReportField reportField in m_reportFields)
			{
				if (reportField.Type == TReportFieldType.tableField)
				{
					bTableWithDataTable = true;
				}
			}
			if (bTableWithDataTable && dataTable != null)
			{
				// Unlike the preview dialog, the caller chooses the row option.
				m_dataTablePrinter = new BrateVan.Printing.DataTablePrinter(dataTable, bOptimizeOneRow);
				m_dataTablePrinter.Ranges = m_iRanges;
			}

			m_bPrintTemplate = false;

			PrintInternal(dataFieldPages);
		}

		/// <summary>
		/// Hilfsfunktion zum Drucken.
		/// </summary>
		/// <param name="dataFieldPages">Werte der Datenfelder für den Report.</param>
		private void PrintInternal(SydaTia.FieldList[] dataFieldPages)
		{
			m_fTopMargin = -1;

			m_bNewFieldsFound = false;
			m_dataFieldPages = dataFieldPages;

			System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
			doc.DocumentName = "obbera easysoft";
			
			// Width and height are turned into hundredths of an inch. A layout wider than tall,
			// e.g. 2970 by 2100 giving 1169 by 826, is sent as landscape with the paper given in
			// portrait order, 826 by 1169.
			int iPageWidth = (int)(m_iPageWidth / 2.54);
			int iPageHeight = (int)(m_iPageHeight / 2.54);

			if (iPageWidth > iPageHeight)
			{
				doc.DefaultPageSettings.Landscape = true;
				doc.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Report", iPageHeight, iPageWidth);
			}
			else
			{
				doc.DefaultPageSettings.Landscape = false;
				doc.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Report", iPageWidth, iPageHeight);
			}

			doc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintPage);

			System.Windows.Forms.PrintDialog printDlg = new System.Windows.Forms.PrintDialog();
			printDlg.Document = doc;
			// The page range choice starts at the whole report, 1..m_iPages.
			printDlg.AllowSomePages = true;
			printDlg.PrinterSettings.FromPage = 1;
			printDlg.PrinterSettings.ToPage = m_iPages;

			// Cancelling prints nothing; the state set above stays until the next run.
			if (printDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			// Colour for chart requests follows the printer picked in the dialog.
			m_bColor = printDlg.PrinterSettings.SupportsColor;

			if (printDlg.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages)
			{
				// The entered range is clamped to the report before becoming zero-based cursor
				// values: from 0 to 9 on a 3-page report becomes 1..3, and from 5 to 3 becomes
				// 3..3.
				int iFromPage = printDlg.PrinterSettings.FromPage;
				int iToPage = printDlg.PrinterSettings.ToPage;

				if (iFromPage < 1)
				{
					iFromPage = 1;
				}

				if (iToPage > m_iPages)
				{
					iToPage = m_iPages;
				}

				if (iFromPage > iToPage)
				{
					iFromPage = iToPage;
				}

				m_iFirstPage = iFromPage - 1;	// Bereich drucken
				m_iLastPage = iToPage - 1;
			}
			else
			{
				m_iFirstPage = 0;				// alle Seiten drucken
				m_iLastPage = m_iPages - 1;
			}

			try
			{
				// Printing errors are shown to the user rather than thrown to the caller.
				doc.Print();
			}
			catch (Exception ex)
			{
				Obbera.UI.Errors.Error.showErrorText(m_rm, (int)Obbera.UI.Errors.Types.Print, ex.Message);
			}
		}

		/// <summary>
		/// Hilfsfunktion zum Finden des Fontstyles.
		/// </summary>
		public static System.Drawing.FontStyle GetFontStyle(bool bBold, bool bItalics, bool bUnderline, bool bStrikeout)
		{
			// Regular is the zero flag, so the result is the bitwise OR of the chosen styles: bold
			// plus underline gives Bold | Underline, and no flags give Regular. The bFormatIsSet
			// branches choose between assigning and OR-ing, with the same result either way.
			System.Drawing.FontStyle newFontStyle = System.Drawing.FontStyle.Regular;

			bool bFormatIsSet = false;
			if (bBold)
			{
				newFontStyle = System.Drawing.FontStyle.Bold;
				bFormatIsSet = true;
			}
			if (bItalics)
			{
				if (bFormatIsSet)
				{
					newFontStyle |= System.Drawing.FontStyle.Italic;
				}
				else
				{
					newFontStyle = System.Drawing.FontStyle.Italic;
				}
				bFormatIsSet = true;
			}
			if (bUnderline)
			{
				if (bFormatIsSet)
				{
					newFontStyle |= System.Drawing.FontStyle.Underline;
				}
				else
				{
					newFontStyle = System.Drawing.FontStyle.Underline;
				}
				bFormatIsSet = true;
			}
			if (bStrikeout)
			{
				if (bFormatIsSet)
				{
					newFontStyle |= System.Drawing.FontStyle.Strikeout;
				}
				else
				{
					newFontStyle = System.Drawing.FontStyle.Strikeout;
				}
				bFormatIsSet = true;
			}

			return newFontStyle;
		}

		/// <summary>
		/// Draws one page per call for the PrintDocument, taking fields from m_reportFields by the
		/// cursor m_iFirstPage and values from m_dataFieldPages[0]. After drawing, the cursor
		/// advances and HasMorePages tells the framework whether to call again. A pending table
		/// continuation, m_fTopMargin &gt;= 0, takes over the following calls until the
		/// DataTablePrinter reports no more rows. The end of a run restores the full cursor range
		/// and clears the continuation, so the same document can be printed again.
		/// </summary>
		private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
		{
			System.Drawing.Graphics graphics = ev.Graphics;

			SydaTia.FieldList dataFieldList = m_dataFieldPages[ 0 ];

			// Any filled value whose name the layout lacks is added to m_dataFieldList and flagged
			// through NewFieldsFound.
			SearchForNewFields(dataFieldList);

			// The device context is held only to read the physical offsets and is released before
			// any GDI+ drawing on the same Graphics.
			System.IntPtr intPtrDC = graphics.GetHdc();
			int	iPhysicalOffsetX = GetDeviceCaps(intPtrDC.ToInt32(), PHYSICALOFFSETX);
			int	iPhysicalOffsetY = GetDeviceCaps(intPtrDC.ToInt32(), PHYSICALOFFSETY);
			graphics.ReleaseHdc(intPtrDC);

			// All positions below are in device pixels. A layout value v becomes v × Dpi / 254, so
			// 254 units make one inch; X 254 at 600 dpi is 600 pixels before the physical offset
			// is subtracted.
			graphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;

			// geht diese Seite nur für Tabelle?
			if (m_fTopMargin >= 0)
			{
				// Continuation page: only the table is drawn, from the top of the page, and the
				// DataTablePrinter decides whether another page follows.
				ev.HasMorePages = m_dataTablePrinter.Print(graphics, 0);
				if (!ev.HasMorePages)
				{
					m_fTopMargin = -1;
					m_iFirstPage = 0;
					m_iLastPage = m_iPages -1;
				}
				return;
			}

			System.Drawing.Font defaultFont;
			try
			{
				// Default font from the page settings. If it cannot be created, the run ends here
				// after the same cursor and continuation reset as at the normal end.
				defaultFont = new System.Drawing.Font(m_strFontName, m_iFontSize, GetFontStyle(m_bBold, m_bItalics, m_bUnderline, m_bStrikeout), GraphicsUnit.Point);
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show("Cannot create font " + m_strFontName + " " + m_iFontSize.ToString());
				ev.HasMorePages = false;
				m_fTopMargin = -1;
				m_iFirstPage = 0;
				m_iLastPage = m_iPages -1;
				return;
			}

			// Black brush used for the filled entry values.
			Brush brush = Brushes.Black;

			foreach(TReportField reportField in m_reportFields)
			{
				// Only fields on the current page are drawn; Page is one-based while the cursor is
				// zero-based.
				if (reportField.Page == m_iFirstPage + 1)
				{
					// Layout rectangle converted to pixels and shifted by the printer's physical
					// offset.
					System.Drawing.RectangleF rec = new System.Drawing.RectangleF(reportField.Rectangle.X * graphics.DpiX / 254 - iPhysicalOffsetX, reportField.Rectangle.Y * graphics.DpiY / 254 - iPhysicalOffsetY, reportField.Rectangle.Width * graphics.DpiX / 254, reportField.Rectangle.Height * graphics.DpiX / 254);

					if (reportField.RoundedRectangle)
					{
						// A rounded field with a non-white background fills only a band 120 layout
						// units high along its top, across the full width, before the outline is
						// drawn over it.
						if (reportField.BackColor != System.Drawing.Color.White)
						{
							System.Drawing.RectangleF recTopArea = new System.Drawing.RectangleF(reportField.Rectangle.X * graphics.DpiX / 254 - iPhysicalOffsetX, reportField.Rectangle.Y * graphics.DpiY / 254 - iPhysicalOffsetY, reportField.Rectangle.Width * graphics.DpiX / 254, 120 * graphics.DpiX / 254);
							using (Brush backBrush = new SolidBrush(reportField.BackColor))
							{
								graphics.FillRectangle(backBrush, recTopArea);
							}
						}

                        // The same value, 15 layout units in pixels, serves as both the pen width
                        // and the corner radius.
                        float fRadius = 15 * graphics.DpiX / 254;
						Obbera.UI.RoundedRectangle roundedRectangle = new Obbera.UI.RoundedRectangle(graphics);
						using (Pen p = new Pen(reportField.Color, fRadius))
						{
                            roundedRectangle.DrawRoundRectangle(p, rec.X, rec.Y, rec.Width, rec.Height, fRadius);
						}
					}
					else if (reportField.BackColor != System.Drawing.Color.White)
					{
						// A plain field with a non-white background is filled in full; white means
						// no fill.
						using (Brush backBrush = new SolidBrush(reportField.BackColor))
						{
							graphics.FillRectangle(backBrush, rec);
						}
					}

					string strText = string.Empty;
					// The StringFormat is used only by the DrawString calls below, since
					// TextDrawing.Write takes the field alignment directly. VerticalCenter aligns
					// left and centres vertically.
					System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
					switch (reportField.Alignment)
					{
						case Obbera.UI.TextDrawAlign.Left:
							strFormat.Alignment = System.Drawing.StringAlignment.Near;
							break;
						case Obbera.UI.TextDrawAlign.Center:
							strFormat.Alignment = System.Drawing.StringAlignment.Center;
							break;
						case Obbera.UI.TextDrawAlign.Right:
							strFormat.Alignment = System.Drawing.StringAlignment.Far;
							break;
						case Obbera.UI.TextDrawAlign.VerticalCenter:
							strFormat.Alignment = System.Drawing.StringAlignment.Near;
							strFormat.LineAlignment = System.Drawing.StringAlignment.Center;
							break;
					}

					// Standard fields use the page font. A special field tries its own font and,
					// on failure, keeps the page font after a message. fFontSize follows whichever
					// font is in use and is later handed to the table printer.
					System.Drawing.Font font = defaultFont;
				    float fFontSize = m_iFontSize;
					if (reportField.FontType == TReportFieldFont.special)
					{
						try
						{
							font = new System.Drawing.Font(reportField.FontName, reportField.FontSize, GetFontStyle(reportField.Bold, reportField.Italics, reportField.Underline, reportField.Strikeout), GraphicsUnit.Point);
							fFontSize = reportField.FontSize;
						}
						catch 
						{
							System.Windows.Forms.MessageBox.Show("Cannot create font " + reportField.FontName + " " + reportField.FontSize.ToString());
						}
					}
					
					switch (reportField.Type)
					{
						case TReportFieldType.staticField:
							// Static text is drawn as is, or as a barcode when the field's font
							// type asks for one.
							strText = reportField.Text;
							if (reportField.FontType == TReportFieldFont.barcode)
							{
								SydaTia.Barcode.PrintBarcode39(graphics, rec, strText, string.Empty, false, 10);
							}
							else
							{
                                Obbera.UI.TextDrawing.Write(graphics, strText, reportField.Color, font, Rectangle.Round(rec), reportField.Alignment);
							}
							break;
						case TReportFieldType.dataField:
							// For data fields, Text holds a field name, and its value comes from
							// the first value list.
							strText = dataFieldList.GetField(reportField.Text);
							if (m_bPrintTemplate)
							{
								// Template mode shows the value, here the label, in angle brackets
								// and in blue.
								strText = "<" + strText + ">";
								if (reportField.FontType == TReportFieldFont.barcode)
								{
									SydaTia.Barcode.PrintBarcode39(graphics, rec, strText, string.Empty, false, 10);
								}
								else
								{
									graphics.DrawString(strText, font, Brushes.Blue, rec, strFormat);
								}
							}
							else
							{
								switch (reportField.FontType)
								{
									case TReportFieldFont.barcode:
										SydaTia.Barcode.PrintBarcode39(graphics, rec, strText, string.Empty, false, 10);
										break;
									case TReportFieldFont.crossbox:
										// Crossbox: a frame inset by 5 layout units on each side,
										// plus a diagonal cross when the value is non-empty and
										// not "0".
										using (Pen p = new Pen(reportField.Color))
										{
											float fCrossBorder = 5 * graphics.DpiX / 254;
											float fCrossBorderY = 5 * graphics.DpiY / 254;
											graphics.DrawLine(p, rec.Left + fCrossBorder, rec.Top + fCrossBorderY, rec.Left + rec.Width - fCrossBorder, rec.Top + fCrossBorderY);
											graphics.DrawLine(p, rec.Left + fCrossBorder, rec.Top + fCrossBorderY, rec.Left + fCrossBorder, rec.Top + rec.Height - fCrossBorderY);
											graphics.DrawLine(p, rec.Left + fCrossBorder, rec.Top + rec.Height - fCrossBorderY, rec.Left + rec.Width - fCrossBorder, rec.Top + rec.Height - fCrossBorderY);
											graphics.DrawLine(p, rec.Left + rec.Width - fCrossBorder, rec.Top + fCrossBorderY, rec.Left + rec.Width - fCrossBorder, rec.Top + rec.Height - fCrossBorderY);
											if (strText.Length > 0 && strText != "0")
											{
												graphics.DrawLine(p, rec.Left + fCrossBorder, rec.Top + fCrossBorderY, rec.Left + rec.Width - fCrossBorder, rec.Top + rec.Height - fCrossBorderY);
												graphics.DrawLine(p, rec.Left + fCrossBorder, rec.Top + rec.Height - fCrossBorderY, rec.Left + rec.Width - fCrossBorder, rec.Top + fCrossBorderY);
											}
										}
										break;
									default:
                                        Obbera.UI.TextDrawing.Write(graphics, strText, reportField.Color, font, Rectangle.Round(rec), reportField.Alignment);
										break;
								}
							}
							break;
						case TReportFieldType.graphicsField:
							{
								Image image = reportField.Bitmap;
								if (image != null)
								{
									// The image fits inside the field keeping its proportions, and
									// the larger of the two shrink factors wins. A 400×200 image
									// in a 100×100 field gives factors 4 and 2, so it is drawn
									// 100×50 at the field's top-left corner.
									float fScaleBase = image.Width / rec.Width;
									float fScaleHeight = image.Height / rec.Height;

									if (fScaleHeight > fScaleBase)
									{
										fScaleBase = fScaleHeight;
									}
									System.Drawing.RectangleF recImage = new System.Drawing.RectangleF(rec.X, rec.Y, image.Width / fScaleBase, image.Height / fScaleBase);
									graphics.DrawImage(image, recImage);
								}
							}
							break;
						case TReportFieldType.chartField:
							// A chart field whose text is LOGO in any letter case shows the user
							// logo from the database, fitted the same way as images.
							if (reportField.Text.ToUpper() == "LOGO")
							{
								DalmeRex.Logo logo = new DalmeRex.Logo(m_database);
								Bitmap bitmapChart = logo.UserLogo;
								float fScaleBase = bitmapChart.Width / rec.Width;
								float fScaleHeight = bitmapChart.Height / rec.Height;

								if (fScaleHeight > fScaleBase)
								{
									fScaleBase = fScaleHeight;
								}

								System.Drawing.RectangleF recImage = new System.Drawing.RectangleF(rec.X, rec.Y, bitmapChart.Width / fScaleBase, bitmapChart.Height / fScaleBase);
								graphics.DrawImage(bitmapChart, recImage);
							}
							else
							{
								if (m_bPrintTemplate == true)
								{
									// Template mode shows a grey box with the resource chart
									// bitmap drawn unscaled, its top-left pixel colour made
									// transparent.
									System.Drawing.Rectangle newRec = new System.Drawing.Rectangle((int)rec.X, (int)rec.Y, (int)rec.Width, (int)rec.Height);
									graphics.FillRectangle(Brushes.LightGray, newRec);
									Bitmap bitmapChart = (Bitmap)m_rm.GetObject("ChartBitmap");
									bitmapChart.MakeTransparent(bitmapChart.GetPixel(0, 0));
									graphics.DrawImageUnscaled(bitmapChart, (int)rec.X, (int)rec.Y);
								}
								else
								{
									// Without a ChartNeeded handler, or when the handler returns
									// no chart, the field stays empty; the request carries the
									// colour flag and the field text.
									if (ChartNeeded != null)
									{
										TChartEventArgs newChartEventArgsP = new TChartEventArgs(m_bColor, reportField.Text);
										ChartNeeded(this, newChartEventArgsP);
										if (newChartEventArgsP.Chart != null)
										{
											Bitmap bitmapChart = newChartEventArgsP.Chart;
											float fScaleBase = bitmapChart.Width / rec.Width;
											float fScaleHeight = bitmapChart.Height / rec.Height;

											if (fScaleHeight > fScaleBase)
											{
												// When height limits the fit, the chart is centred
												// horizontally, with fMissed equal to (field width −
												// drawn width) / 2. A 300×300 chart in a 200×100
												// field has factors 1.5 and 3, is drawn 100×100 and
												// shifted 50 pixels right.
												float fMissed = (bitmapChart.Width / fScaleBase - bitmapChart.Width / fScaleHeight) / 2;

												System.Drawing.RectangleF recImage = new System.Drawing.RectangleF(rec.X + fMissed, rec.Y, bitmapChart.Width / fScaleHeight, bitmapChart.Height / fScaleHeight);
												graphics.DrawImage(bitmapChart, recImage);
											}
											else
											{
												// Otherwise it is centred vertically: a 400×100
												// chart in a 200×100 field has factors 2 and 1, is
												// drawn 200×50 and shifted 25 pixels down.
												float fMissed = (bitmapChart.Height / fScaleHeight - bitmapChart.Height / fScaleBase) / 2;

												System.Drawing.RectangleF recImage = new System.Drawing.RectangleF(rec.X, rec.Y + fMissed, bitmapChart.Width / fScaleBase, bitmapChart.Height / fScaleBase);
												graphics.DrawImage(bitmapChart, recImage);
											}
										}
									}
								}
							}
							break;
						case TReportFieldType.tableField:
							// Tables need the DataTablePrinter, so template runs and runs without
							// a DataTable draw nothing here.
							if (m_dataTablePrinter != null)
							{
								m_dataTablePrinter.FontHeight = fFontSize;

								// A non-zero table area is drawn at once inside the field's
								// rectangle.
								if (reportField.TableArea != 0)
								{
									m_dataTablePrinter.TableArea = reportField.TableArea;
									m_dataTablePrinter.TableRange = reportField.TableRange;
									m_dataTablePrinter.TableType = reportField.TableType;

									m_dataTablePrinter.Bounds = rec;

									m_dataTablePrinter.Print(graphics, 0);
								}
								else
								{
									// Area 0 sets up the printer but defers drawing. The field's
									// top becomes m_fTopMargin, and the table is drawn from that
									// height after the last layout page and then on further pages
									// as needed.
									m_dataTablePrinter.TableArea = reportField.TableArea;
									m_dataTablePrinter.TableRange = reportField.TableRange;
									m_dataTablePrinter.TableType = reportField.TableType;

									m_fTopMargin = rec.Top;
								}
							}
							break;
						case TReportFieldType.entryField:
							// Rahmen zeichnen falls Template beim Drucken
							if (m_bPrintTemplate)
							{
								// Template print marks an entry field with a dotted line, border
								// type 2, along its bottom edge.
								PrintBorder(graphics, reportField.Color, 2, rec.X, rec.Y + rec.Height, rec.X + rec.Width, rec.Y + rec.Height);
							}
							// ausgefüllte Eingabefeldtexte drucken falls Print
							else
							{
								string strFieldID = reportField.FieldID;
								// A filled form prints the stored value for the field ID in black.
								string strFieldContent = m_fieldsFormular.GetField(strFieldID);
								graphics.DrawString(strFieldContent, font, brush, rec, strFormat);
							}
							break;
						case TReportFieldType.checkBoxField:
							{
								string strFieldID = reportField.FieldID;
								string strFieldContent = m_fieldsFormular.GetField(strFieldID);

								// The checkbox area is inset by 5 layout units on each side, and
								// rec is replaced so the borders below frame the smaller box too.
								System.Drawing.RectangleF smallerRec = new System.Drawing.RectangleF(reportField.Rectangle.X * graphics.DpiX / 254 - iPhysicalOffsetX + 5 * graphics.DpiX / 254, reportField.Rectangle.Y * graphics.DpiY / 254 - iPhysicalOffsetY + 5 * graphics.DpiY / 254, (reportField.Rectangle.Width - 10) * graphics.DpiX / 254, (reportField.Rectangle.Height - 10) * graphics.DpiX / 254);
								rec = smallerRec;

								// Only the exact value "1" draws the cross; the pen is one
								// hundredth of an inch wide, e.g. 6 pixels at 600 dpi.
								if (strFieldContent == "1")
								{
									Pen p = new Pen(System.Drawing.Color.Black);
									p.Width = graphics.DpiX / 100.0f;
									graphics.DrawLine(p, smallerRec.Left, smallerRec.Top, smallerRec.Left + smallerRec.Width, smallerRec.Top + smallerRec.Height);
									graphics.DrawLine(p, smallerRec.Left, smallerRec.Top + smallerRec.Height, smallerRec.Left + smallerRec.Width, smallerRec.Top);
									p.Dispose();
								}
							}
							break;
					}

					// Rahmen zeichnen
					PrintBorder(graphics, reportField.Color, reportField.BorderLeft, rec.X, rec.Y, rec.X, rec.Y + rec.Height);
					// Each side uses its own border type, where 0 means no line.
					PrintBorder(graphics, reportField.Color, reportField.BorderRight, rec.X + rec.Width, rec.Y, rec.X + rec.Width, rec.Y + rec.Height);
					PrintBorder(graphics, reportField.Color, reportField.BorderTop, rec.X, rec.Y, rec.X + rec.Width, rec.Y);
					PrintBorder(graphics, reportField.Color, reportField.BorderBottom, rec.X, rec.Y + rec.Height, rec.X + rec.Width, rec.Y + rec.Height);
				}
			}

			// Advance the cursor; while it stays within m_iLastPage another layout page follows.
			m_iFirstPage++;
			if (m_iFirstPage <= m_iLastPage)
			{
				ev.HasMorePages = true;
			}
			else
			{
				if (m_fTopMargin >= 0)
				{
					// After the last layout page, a deferred table is drawn on this same page from
					// its stored top, and its printer decides whether continuation pages follow.
					ev.HasMorePages = m_dataTablePrinter.Print(graphics, m_fTopMargin);
				}
				else
				{
					ev.HasMorePages = false;
				}
			}
			if (!ev.HasMorePages)
			{
				// End of run: the cursor goes back to the full range and any continuation is
				// cleared, so another pass over the same document starts afresh.
				m_fTopMargin = -1;
				m_iFirstPage = 0;
				m_iLastPage = m_iPages -1;
			}
			defaultFont.Dispose();
		}

		/// <summary>
		/// Fragt ggf. nach Diagramm.
		/// </summary>
		/// <param name="strParameter">Auskunft welches Diagramm benötigt wird.</param>
		/// <returns>Bitmap des geforderten Diagramms oder <see>null</see>.</returns>
		public Bitmap GetRequiredChart(string strParameter)
		{
			// Always asks for a colour chart. It returns null when no handler is attached or when
			// the handler leaves Chart unset.
			TChartEventArgs newChartEventArgsP = new TChartEventArgs(true, strParameter);

			if (ChartNeeded != null)
			{
				ChartNeeded(this, newChartEventArgsP);
				return newChartEventArgsP.Chart;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Draws one edge of a field. Type 0 draws nothing, 1 solid, 2 dotted and 3 dashed, while
		/// any other non-zero type keeps the pen's default style. The width is one hundredth of an
		/// inch in pixels.
		/// </summary>
		private void PrintBorder(Graphics g, System.Drawing.Color color, int iType, float iCol1, float iLine1, float iCol2, float iLine2)
		{
			if (iType == 0)
			{
				return;
			}

			using (Pen p = new Pen(color))
			{
				switch (iType)
				{
					case 1:
						p.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
						break;
					case 2:
						p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						break;
					case 3:
						p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
						break;
				}
				p.Width = g.DpiX / 100.0f;
				g.DrawLine(p, iCol1, iLine1, iCol2, iLine2);
			}
		}

		/// <summary>
		/// Only names with a non-empty value are considered; each unknown one is added with its own
		/// name as label.
		/// </summary>
		private void SearchForNewFields(SydaTia.FieldList fieldList)
		{
			for (int i = 0; i < fieldList.Count; i++)
			{
				if (fieldList.GetField(i).Length > 0)
				{
					string strFieldName = fieldList.GetFieldName(i);

					if (m_dataFieldList.IsAvailable(strFieldName) == false)
					{
						m_dataFieldList.AddField(strFieldName, strFieldName);
						m_bNewFieldsFound = true;
					}
				}
			}
		}

		/// <summary>
		/// Eine benannte Vorlage aus der Datenbank lesen.
		/// </summary>
		/// <param name="strTemplate">Name der Vorlage.</param>
		/// <param name="reportType">Typ des Reports.</param>
		/// <param name="programType">Aktueller Programmtyp.</param>
		/// <returns><see>true</see>, falls bei der Prozedur keinen Fehler erkannt wird, sonst <see>false</see>.</returns>
		public bool ReadTemplate(string strTemplate, ReportType reportType, SydaTia.ProgramType programType)
		{
			// Reads and replaces the current layout, using the same name for source and target.
			return this.ReadTemplateFrom(strTemplate, strTemplate, reportType, programType, false);
		}

		/// <summary>
		/// Mehrere benannte Vorlagen aus der Datenbank lesen.
		/// </summary>
		/// <param name="strTemplates">Namen der Vorlagen.</param>
		/// <param name="reportType">Typ des Reports.</param>
		/// <param name="programType">Aktueller Programmtyp.</param>
		public void ReadTemplates(string[] strTemplates, ReportType reportType, SydaTia.ProgramType programType)
		{
			// The lists are cleared once up front. The first template then replaces the layout,
			// and each later one is appended with its pages numbered after the previous ones.
			m_reportFields.Clear();
			m_dataFieldList.Clear();
			m_dataEntryFieldList.Clear();
			for (int i = 0; i < strTemplates.Length; i++)
			{
				this.ReadTemplateFrom(strTemplates[i], strTemplates[i], reportType, programType, i > 0);
			}
		}

		/// <summary>
		/// Eine benannte Vorlage aus der Datenbank lesen.
		/// </summary>
		/// <param name="strFromTemplate">Name der Ursprungsvorlage.</param>
		/// <param name="strTemplate">Name der Zielvorlage.</param>
		/// <param name="reportType">Typ des Reports.</param>
		/// <param name="programType">Aktueller Programmtyp.</param>
		/// <param name="bAppend">Ob gelesene Daten ursprüngliche Daten ersetzen (<see>false</see>) oder hinzugefügt werden sollen (<see>true</see>).</param>
		/// <returns><see>true</see>, falls bei der Prozedur keinen Fehler erkannt wird, sonst <see>false</see>.</returns>
		public bool ReadTemplateFrom(string strFromTemplate, string strTemplate, ReportType reportType, SydaTia.ProgramType programType, bool bAppend)
		{
			DalmeRex.Report report= new DalmeRex.Report(m_database);
			string			strXML = String.Empty;

			DalmeRex.Config config = new DalmeRex.Config(m_database);

			switch (reportType)
			{
				case ReportType.DataSheet:
					// For data sheets strTemplate is a file path. A missing file is not an error:
					// the name is kept and all lists are cleared, even when appending, giving an
					// empty layout that a later SaveTemplate writes to that path.
					if (System.IO.File.Exists(strTemplate) == false)					// wenn einfache filename nicht existiert, dann ist der name aus 0,D${LCID} gebildet
					{
						m_strTemplate = strTemplate;

						m_reportFields.Clear();
						m_dataFieldList.Clear();
						m_dataEntryFieldList.Clear();

						return true;
					}

					// A read error is shown and ends the method with false before any layout state
					// changes.
					try
					{
						StreamReader sr = new StreamReader(strTemplate);
						strXML = sr.ReadToEnd();
						sr.Close();
					}
					catch (Exception ex)
					{
						Obbera.UI.Errors.Error.showErrorText(m_rm, (int)Obbera.UI.Errors.Types.TemplateRead, ex.Message);
						return false;
					}
					break;

				case ReportType.EntryReport:
					try
					{
                        // Entry reports live in local files whose name is built from the database
                        // directory, the current LCID and the template name.
                        string strFilename = GetDataEntryFormFileNameLocal(strTemplate);
						StreamReader sr = new StreamReader(strFilename);
						strXML = sr.ReadToEnd();
						sr.Close();
					}
					catch (Exception ex)
					{
						Obbera.UI.Errors.Error.showErrorText(m_rm, (int)Obbera.UI.Errors.Types.TemplateRead, ex.Message);
						return false;
					}
					break;

				case ReportType.PrintReport:
					// Print reports come from the database. While the source is missing, the user
					// is asked whether to create a default one; declining or a failed creation
					// returns false, otherwise the source is read again.
					strXML = report.GetTemplate(strFromTemplate);
					while (strXML == null)
					{
                        if (strTemplate == null)
                        {
                            return false;
                        }
                        if (Obbera.UI.Errors.Error.showQuestion(m_rm, (int)Obbera.UI.Errors.Types.TemplateMissing) == false)
                        {
                            return false;
                        }
                        if (GenerateNewTemplate(strTemplate, String.Empty, programType) == false)
                        {
                            return false;
                        }
						strXML = report.GetTemplate(strFromTemplate);
					}
					break;
			}

			// The name is taken before parsing, so a parse failure leaves it set with a partly
			// loaded layout.
			m_strTemplate = strTemplate;

			StringReader stringReader = new StringReader(strXML);

			// Parser state for the field or page being read: each value is reset at the start of
			// its element and consumed at the matching end element.
			int	iField_X = 0;
			int	iField_Y = 0;
			int	iField_Width = 0;
			int	iField_Height = 0;

			int iPage_Grid = 0;
			int iPage_Zoom = 0;
			int iPage_Pages = 1;

			int iField_Page = 1;
			string strText = String.Empty;

			TReportFieldType	reportType_Type = TReportFieldType.staticField;
			string strFieldText = String.Empty;
			string strFieldID = String.Empty;
			string strFieldHint = String.Empty;
			string strSetOtherCheckboxes = String.Empty;
			System.Drawing.Bitmap fieldBitmap = null;
			string strCheckBoxGroup = String.Empty;
			int iFieldBorderLeft = 0;
			int iFieldBorderRight = 0;
			int iFieldBorderTop = 0;
			int iFieldBorderBottom = 0;
			bool bFieldRoundedRectangle = false;
			TReportFieldFont reportFieldFontType = TReportFieldFont.standard;
			TReportEntryType reportFieldEntryType = TReportEntryType.alphanumeric;
			Obbera.UI.TextDrawAlign reportFieldAlignment = Obbera.UI.TextDrawAlign.Left;
			string strFieldFontName = "Arial";
			int iFieldFontSize = 10;
			bool bFieldBold = false;
			bool bFieldItalics = false;
			bool bFieldUnderline = false;
			bool bFieldStrikeout = false;
			Color fieldColor = Color.Black;
			Color fieldBackColor = Color.White;
			bool bFieldRequired = false;
			string strFieldConditionRequired = String.Empty;
			float fFieldMinValue = float.NaN;
			float fFieldMaxValue = float.NaN;
			int iFieldTableArea = 0;
			int iFieldTableRange= 0;
			int iFieldTableType= 0;
			bool bFieldCopy = true;

			// Page offset for appended templates: with a 2-page layout loaded, an appended 3-page
			// template puts its fields on pages 3..5 and sets m_iPages to 5.
			int	iPageNumber = 0;

			if (bAppend == true)
			{
				iPageNumber = m_iPages;
			}
			else
			{
				m_reportFields.Clear();
				m_dataFieldList.Clear();
				m_dataEntryFieldList.Clear();
			}

			try
			{
				System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(stringReader);
				// With no resolver, external references inside the template XML are not fetched.
				xmlTextReader.XmlResolver = null;

				// Streaming state machine. Text nodes are kept in strText, each known end element
				// copies it into the matching variable, and the Field end element then creates the
				// report field.
				while (xmlTextReader.Read())
				{
					switch (xmlTextReader.NodeType)
					{
						case System.Xml.XmlNodeType.Element:				// Anfangselement gefunden
							// A new Field starts from the same defaults that SaveTemplateAs leaves
							// out when writing, so omitted elements read back as the same values.
							// Its font starts from the page font read so far, since saved
							// templates put Page before the fields.
							if (xmlTextReader.Name.Equals("Field"))
							{
								// Defaultwerte
								iField_X = 0;
								iField_Y = 0;
								iField_Width = 0;
								iField_Height = 0;

								reportType_Type = TReportFieldType.staticField;
								reportFieldEntryType = TReportEntryType.alphanumeric;
								strFieldText = String.Empty;
								strFieldID = String.Empty;
								strFieldHint = String.Empty;
								strSetOtherCheckboxes = String.Empty;
								fieldBitmap = null;
								strCheckBoxGroup = String.Empty;

								iField_Page = 1;

								iFieldBorderLeft = 0;
								iFieldBorderRight = 0;
								iFieldBorderTop = 0;
								iFieldBorderBottom = 0;
								bFieldRoundedRectangle = false;

								reportFieldFontType = TReportFieldFont.standard;
								reportFieldAlignment = Obbera.UI.TextDrawAlign.Left;
								strFieldFontName = m_strFontName;
								iFieldFontSize = m_iFontSize;
								bFieldBold = false;
								bFieldUnderline = false;
								bFieldItalics = false;
								bFieldStrikeout = false;
								fieldColor = Color.Black;
								fieldBackColor = Color.White;

								bFieldRequired = false;
								strFieldConditionRequired = String.Empty;
								fFieldMinValue = float.NaN;
								fFieldMaxValue = float.NaN;

								iFieldTableArea = 0;
								iFieldTableRange = 0;
								iFieldTableType = 0;

								bFieldCopy = true;
							}

							// Page start resets the page variables; a Page without a Pages element
							// counts as one page.
							if (xmlTextReader.Name.Equals("Page"))
							{
								// Defaultwerte
								iField_Width = 0;
								iField_Height = 0;
								iPage_Grid = 0;
								iPage_Zoom = 0;
								iPage_Pages = 1;

								strFieldFontName = "Arial";
								iFieldFontSize = 10;
								bFieldBold = false;
								bFieldUnderline= false;
								bFieldStrikeout = false;
							}

							// Image content is bin-hex decoded in 100-byte chunks until a short
							// chunk arrives: 250 bytes come as 100, 100 and 50. A length that is a
							// multiple of 100 ends with a call returning 0.
							if (xmlTextReader.Name.Equals("Image"))
							{
								System.IO.MemoryStream stream= new System.IO.MemoryStream();
								byte[]	data = new byte[100];
								while (true)
								{
									int retlen = xmlTextReader.ReadBinHex(data, 0, 100);

									stream.Write(data, 0, retlen);

									if (retlen < 100)
									{
										break;
									}
								}

								fieldBitmap = new Bitmap(stream);
							}

							break;

						case System.Xml.XmlNodeType.EndElement:			// Endeelement gefunden
							if (xmlTextReader.Name.Equals("Field"))
							{
								// In one named template, the field at this exact position is
								// rebound to a different data field name.
								if (iField_X == 1200 && iField_Y == 920 && strTemplate == "MeasureData.3010")			// Sonderfall dieser Vorlage
								{
									strFieldText = "SystemCityComplete";
								}

								// The field is created on its raw page, and Page is then set again
								// with the append offset added.
								TReportField currentField = m_reportFields.Add(iField_Page, iField_X, iField_Y, iField_Width, iField_Height);
								currentField.Type = reportType_Type;
								currentField.Text = strFieldText;
								switch (reportType_Type)								// Lokalisierte Version ermitteln, falls sie existiert
								{
									case TReportFieldType.dataField:
										// Data fields get a localized caption from resource
										// Field.<name>.Text, or the name itself when no resource
										// exists.
										string strResult = m_rm.GetString("Field." + strFieldText + ".Text");
										if (strResult == null)
										{
											strResult = strFieldText;
										}
										currentField.LocalizedText = strResult;
										break;
									case TReportFieldType.graphicsField:
										currentField.Bitmap = fieldBitmap;
										break;
								}
								currentField.FieldID = strFieldID;
								currentField.Hint = strFieldHint;
								currentField.SetOtherCheckbox = strSetOtherCheckboxes;
								currentField.Page = iField_Page + iPageNumber;

								currentField.EntryType = reportFieldEntryType;
								currentField.BorderLeft = iFieldBorderLeft;
								currentField.BorderRight = iFieldBorderRight;
								currentField.BorderTop = iFieldBorderTop;
								currentField.BorderBottom = iFieldBorderBottom;
								currentField.RoundedRectangle = bFieldRoundedRectangle;
								currentField.FontType = reportFieldFontType;
								currentField.Alignment = reportFieldAlignment;
								currentField.Color = fieldColor;
								currentField.BackColor = fieldBackColor;
								currentField.CheckBoxGroup = strCheckBoxGroup;
								currentField.Required = bFieldRequired;
								currentField.ConditionRequired = strFieldConditionRequired;
								currentField.MinValue = fFieldMinValue;
								currentField.MaxValue = fFieldMaxValue;
								currentField.TableArea = iFieldTableArea;
								currentField.TableRange = iFieldTableRange;
								currentField.TableType = iFieldTableType;
								currentField.Copy = bFieldCopy;

								if (reportFieldFontType == TReportFieldFont.special)
								{
									currentField.FontName = strFieldFontName;
									currentField.FontSize = iFieldFontSize;
									currentField.Bold = bFieldBold;
									currentField.Italics = bFieldItalics;
									currentField.Underline = bFieldUnderline;
									currentField.Strikeout = bFieldStrikeout;
								}
							}
							else if (xmlTextReader.Name.Equals("X"))
							{
								// Convert.ToInt32 throws on non-numeric text, and the catch below
								// then aborts the whole read.
								iField_X = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("Y"))
							{
								iField_Y = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("Width"))
							{
								iField_Width = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("Height"))
							{
								iField_Height = Convert.ToInt32(strText);
							}

							else if (xmlTextReader.Name.Equals("Grid"))
							{
								iPage_Grid = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("Zoom"))
							{
								iPage_Zoom = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("BorderLeft"))
							{
								iFieldBorderLeft = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("BorderRight"))
							{
								iFieldBorderRight = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("BorderTop"))
							{
								iFieldBorderTop = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("BorderBottom"))
							{
								iFieldBorderBottom = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("RoundedRectangle"))
							{
								bFieldRoundedRectangle = (strText == "1");
							}
							else if (xmlTextReader.Name.Equals("FontType"))
							{
								// Unknown font type text, including the word standard that
								// SaveTemplateAs writes, leaves the standard default set at the
								// Field start.
								if (strText.Equals("default"))
								{
									reportFieldFontType = TReportFieldFont.standard;
								}
								if (strText.Equals("special"))
								{
									reportFieldFontType = TReportFieldFont.special;
								}
								if (strText.Equals("barcode"))
								{
									reportFieldFontType = TReportFieldFont.barcode;
								}
								if (strText.Equals("crossbox"))
								{
									reportFieldFontType = TReportFieldFont.crossbox;
								}
							}
							else if (xmlTextReader.Name.Equals("Alignment"))
							{
								// Alignment is stored as the enum's integer value, which the
								// writer produces with an int cast.
								reportFieldAlignment = (Obbera.UI.TextDrawAlign)Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("FontName"))
							{
								strFieldFontName = strText;
							}
							else if (xmlTextReader.Name.Equals("FontSize"))
							{
								iFieldFontSize = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("PageNumber"))
							{
								iField_Page = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("Pages"))
							{
								iPage_Pages = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("Page"))
							{
								// The page end copies its values straight into the fields, so the
								// range checks and clamping in the PageWidth, PageHeight, PageGrid
								// and Zoom setters do not apply here.
								m_iPageHeight = iField_Height;
								m_iPageWidth = iField_Width;
								m_iPageGrid = iPage_Grid;
								m_iZoom = iPage_Zoom;
								// The page count includes the append offset, so appended templates
								// grow the total.
								m_iPages = iPage_Pages + iPageNumber;
								m_strFontName = strFieldFontName;
								m_iFontSize = iFieldFontSize;
								m_bBold = bFieldBold;
								m_bUnderline = bFieldUnderline;
								m_bItalics = bFieldItalics;
								m_bStrikeout = bFieldStrikeout;
							}

							else if (xmlTextReader.Name.Equals("Type"))
							{
								// Unknown type text leaves staticField, the default set at the
								// Field start.
								if (strText.Equals("static"))
								{
									reportType_Type = TReportFieldType.staticField;
								}
								if (strText.Equals("data"))
								{
									reportType_Type = TReportFieldType.dataField;
								}
								if (strText.Equals("graphic"))
								{
									reportType_Type = TReportFieldType.graphicsField;
								}
								if (strText.Equals("chart"))
								{
									reportType_Type = TReportFieldType.chartField;
								}
								if (strText.Equals("table"))
								{
									reportType_Type = TReportFieldType.tableField;
								}
								if (strText.Equals("entry"))
								{
									reportType_Type = TReportFieldType.entryField;          // XML-Eintrag für Datenerfassung gefunden
								}
								if (strText.Equals("checkbox"))
								{
									reportType_Type = TReportFieldType.checkBoxField;       // XML-Eintrag für Datenerfassung gefunden
								}
								if (strText.Equals("button"))
								{
									reportType_Type = TReportFieldType.button;              // XML-Eintrag für Datenerfassung gefunden
								}
							}
							else if (xmlTextReader.Name.Equals("Text"))
							{
								strFieldText = strText;
							}
							else if (xmlTextReader.Name.Equals("ID"))
							{
								// The ID is consumed and strText cleared, so a following element
								// without a text node, such as an empty Hint, does not pick up the
								// ID. Entry and checkbox IDs also go into m_dataEntryFieldList,
								// which needs Type to come before ID, as SaveTemplateAs writes it.
								strFieldID = strText;
								strText = String.Empty;
								if (reportType_Type == TReportFieldType.entryField || reportType_Type == TReportFieldType.checkBoxField)   // Datenfeldname für Datenerfassung
								{
                                    m_dataEntryFieldList.AddField(strFieldID, strFieldID);  // in Liste einfügen
								}
							}
							else if (xmlTextReader.Name.Equals("Hint"))
							{
								strFieldHint = strText;
								strText = String.Empty;
							}
							else if (xmlTextReader.Name.Equals("SetOtherCheckbox"))
							{
								strSetOtherCheckboxes = strText;
								strText = String.Empty;
							}
							else if (xmlTextReader.Name.Equals("EntryType"))
							{
								// Compared against the enum names, the same text SaveTemplateAs
								// writes with ToString.
								if (strText.Equals(TReportEntryType.alphanumeric.ToString()))
								{
									reportFieldEntryType = TReportEntryType.alphanumeric;
								}
								if (strText.Equals(TReportEntryType.digits.ToString()))
								{
									reportFieldEntryType = TReportEntryType.digits;
								}
								if (strText.Equals(TReportEntryType.numeric.ToString()))
								{
									reportFieldEntryType = TReportEntryType.numeric;
								}
								if (strText.Equals(TReportEntryType.time.ToString()))
								{
									reportFieldEntryType = TReportEntryType.time;
								}
							}
							else if (xmlTextReader.Name.Equals("DataField"))
							{
								// DatabaseFields entries map each data field name to its localized
								// label, or to the name when no resource exists.
								string strResult = m_rm.GetString("Field." + strText + ".Text");
								if (strResult == null)
								{
									strResult = strText;
								}
                                m_dataFieldList.AddField(strText, strResult);      // in Datenfeldliste einfügen falls noch nicht vorhanden
							}
							else if (xmlTextReader.Name.Equals("CheckBoxGroup"))
							{
								strCheckBoxGroup = strText;
							}
							else if (xmlTextReader.Name.Equals("Bold"))
							{
								// Only the exact text true sets a flag, and nothing inside a field
								// clears it; this matches the writer, which leaves false values
								// out.
								if (strText.Equals("true"))
								{
									bFieldBold = true;
								}
							}
							else if (xmlTextReader.Name.Equals("Italics"))
							{
								if (strText.Equals("true"))
								{
									bFieldItalics = true;
								}
							}
							else if (xmlTextReader.Name.Equals("Underline"))
							{
								if (strText.Equals("true"))
								{
									bFieldUnderline= true;
								}
							}
							else if (xmlTextReader.Name.Equals("Strikeout"))
							{
								if (strText.Equals("true"))
								{
									bFieldStrikeout = true;
								}
							}
							else if (xmlTextReader.Name.Equals("Color"))
							{
								// Colours are stored as signed ARGB integers, e.g. -16777216 for
								// opaque black.
								fieldColor = Color.FromArgb(Convert.ToInt32(strText));
							}
							else if (xmlTextReader.Name.Equals("BackColor"))
							{
								fieldBackColor = Color.FromArgb(Convert.ToInt32(strText));
							}
							else if (xmlTextReader.Name.Equals("Required"))
							{
								if (strText.Equals("true"))
								{
									bFieldRequired = true;
								}
							}
							else if (xmlTextReader.Name.Equals("RequiredCondition"))
							{
								strFieldConditionRequired = strText;
							}
							else if (xmlTextReader.Name.Equals("MinValue"))
							{
								// The invariant culture makes a decimal point read the same under
								// every locale, matching the writer.
								fFieldMinValue = float.Parse(strText, NumberFormatInfo.InvariantInfo);
							}
							else if (xmlTextReader.Name.Equals("MaxValue"))
							{
								fFieldMaxValue = float.Parse(strText, NumberFormatInfo.InvariantInfo);
							}
							else if (xmlTextReader.Name.Equals("TableArea"))
							{
								iFieldTableArea = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("TableRange"))
							{
								iFieldTableRange = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("TableType"))
							{
								iFieldTableType = Convert.ToInt32(strText);
							}
							else if (xmlTextReader.Name.Equals("Copy"))
							{
								// Copy becomes false for any text other than 1; a field without a
								// Copy element keeps the default true.
								bFieldCopy = strText.Equals("1");
							}
							break;

						case System.Xml.XmlNodeType.Text:					// Text unterhalb eines Elements
							strText = xmlTextReader.Value;
							break;

						case System.Xml.XmlNodeType.Attribute:				// Attribute enfernt
							break;
					}
				}			// end while
				xmlTextReader.Close();
				stringReader.Close();
			}				// end try

			catch (Exception ex)
			{
				// Any parse or conversion error is shown and false returned, and fields added
				// before the error stay in m_reportFields.
				Obbera.UI.Errors.Error.showErrorText(m_rm, (int)Obbera.UI.Errors.Types.TemplateRead, ex.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Generiert neue Templates.
		/// </summary>
		/// <param name="strTemplate">Zieltemplatename.</param>
		/// <param name="strDescription">Beschreibung des Templates.</param>
		/// <param name="programType">Programmtyp.</param>
		/// <returns><see>false</see>, falls ein Fehler aufgetreten ist.</returns>
		public bool GenerateNewTemplate(string strTemplate, string strDescription, SydaTia.ProgramType programType)
		{
			string[] strDefaultFields = null;
			string strXML = null;

			// The default field list depends on the program type. The emission list switches to a
			// larger one when the database configuration reports compliance tests, and unlisted
			// types share the default case.
			switch (programType)
			{
				case Base.ProgramType.easyKool:
					strDefaultFields = GetDefaultFieldsEasyKool(strDefaultFields);
					strXML = WriteNewXMLTemplate(strDefaultFields, "Report");
					break;
				case Base.ProgramType.easyEmission:
                    DalmeRex.Config dbConfigCompliance = new DalmeRex.Config(m_database);
                    if (dbConfigCompliance.HasComplianceTest == true)
					{
						strDefaultFields = GetDefaultFieldsEasyEmissionCompliance(strDefaultFields);
					}
					else
					{
						strDefaultFields = GetDefaultFieldsEasyEmission(strDefaultFields);
					}
					strXML = WriteNewXMLTemplate(strDefaultFields, "Report");
					break;
				case Base.ProgramType.easyHeat:
				default:
					strDefaultFields = GetDefaultFieldsEasyHeat(strDefaultFields);
					strXML = WriteNewXMLTemplate(strDefaultFields, "Report");
					break;
			}

			// An empty description asks the user; cancelling or entering nothing ends without
			// storing anything.
			if (strDescription.Length == 0)
			{
				if (GetTemplateNameFromUser(ref strDescription) == false)
				{
					return false;
				}
			}

			// The new template carries only page settings and the data field list, no positioned
			// fields.
			return this.InsertTemplateIntoDatabase(strTemplate, strDescription, strXML);
		}

		/// <summary>
		/// Fragt den Nutzer ob er überhaupt einen Namen eingeben will und ggf. wie die Beschreibung des
		/// Templates lauten soll.
		/// </summary>
		/// <param name="strDescription">Beschreibung des Templates falls <see>true</see> angeklickt wird.</param>
		/// <returns><see>true</see>, falls der Nutzer den Namen eingegeben hat.</returns>
		private bool GetTemplateNameFromUser(ref string strDescription)
		{
			// Returns false on cancel and, after an error message, on an empty entry; only a
			// non-empty entry changes strDescription.
			Obbera.UI.Controls.SimpleEntry formSimpleEntry = new Obbera.UI.Controls.SimpleEntry();
			formSimpleEntry.TextLabel = m_rm.GetString("DescriptionReport");

			if (formSimpleEntry.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return false;
			}

			if (formSimpleEntry.TextEntry.Length == 0)
			{
				Obbera.UI.Errors.Error.showError(m_rm, (int)Obbera.UI.Errors.Types.DescriptionMissing);
				return false;
			}

			strDescription = formSimpleEntry.TextEntry;

			return true;
		}

		/// <summary>
		/// Erzeugt einen identifizierten neuen Eintrag in der Datenbank.
		/// </summary>
		/// <param name="strTemplate">Zieltemplatename.</param>
		/// <param name="strDescription">Beschreibung des Templates.</param>
		/// <param name="strXmlTemplate">XML-Beschreibung des neuen Templates.</param>
		/// <returns><see>false</see>, falls ein Fehler aufgetreten ist.</returns>
		public bool InsertTemplateIntoDatabase(string strTemplate, string strDescription, string strXmlTemplate)
		{
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			DalmeRex.Report report = new DalmeRex.Report(m_database);
			// Stored with the current LCID as culture, together with name, description and XML.
			string strCulture = SydaTia.Localize.Location.LCID.ToString();
			SydaTia.FieldList insList = new SydaTia.FieldList();
			insList.AddField("TemplateName", strTemplate);
			insList.AddField("Description", strDescription);
			insList.AddField("Culture", strCulture);
			insList.AddField("TemplateXML", strXmlTemplate);

			// Any database error gets the generic save message.
			if (report.InsertUpdate(insList) != DalmeRex.DatabaseError.NoError)
			{
                Obbera.UI.Errors.Error.showError(m_rm, (int)Obbera.UI.Errors.Types.Save);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes a skeleton template: a root element named by strType, a Page element with default
		/// size, grid, zoom and font, and a DatabaseFields list only when names are given. No Pages
		/// element is written, so reading it back yields one page.
		/// </summary>
		private static string WriteNewXMLTemplate(string[] strDefaultFields, string strType)
		{
			StringWriter stringWriter = new StringWriter();
			System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(stringWriter);
			xmlTextWriter.Formatting = System.Xml.Formatting.Indented;

            xmlTextWriter.WriteStartDocument();

            xmlTextWriter.WriteStartElement(strType);

			xmlTextWriter.WriteStartElement("Page");
			xmlTextWriter.WriteElementString("Height", "2970");
			xmlTextWriter.WriteElementString("Width", "2100");
			xmlTextWriter.WriteElementString("Grid", "40");
			xmlTextWriter.WriteElementString("Zoom", "100");
			xmlTextWriter.WriteElementString("FontName", "Arial");
			xmlTextWriter.WriteElementString("FontSize", "9");
			xmlTextWriter.WriteEndElement();

            if (strDefaultFields.Length > 0)
            {
                xmlTextWriter.WriteStartElement("DatabaseFields");
                for (int i = 0; i < strDefaultFields.Length; i++)
                {
                    xmlTextWriter.WriteElementString("DataField", strDefaultFields[i]);
                }
                xmlTextWriter.WriteEndElement();
            }

            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndDocument();
            xmlTextWriter.Close();

			return stringWriter.ToString();
		}

		private static string[] GetDefaultFieldsEasyHeat(string[] strDefaultFields)
		{
			// Returns a fresh array of 110 names with every slot from 0 to 109 assigned, so no
			// null reaches the XML writer.
			strDefaultFields = new string[ 110 ];

			strDefaultFields[ 0 ] = "OwnerCompany";
			strDefaultFields[ 1 ] = "OwnerStreet";
			strDefaultFields[ 2 ] = "OwnerCity";
			strDefaultFields[ 3 ] = "OwnerPhone";
			strDefaultFields[ 4 ] = "OwnerFax";
			strDefaultFields[ 5 ] = "OwnerMobile";
			strDefaultFields[ 6 ] = "OwnerEmail";
			strDefaultFields[ 7 ] = "OwnerHomepage";

			strDefaultFields[ 8 ] = "CustomerCustomerID";
			strDefaultFields[ 9 ] = "CustomerLastName";
			strDefaultFields[ 10 ] = "CustomerTitle";
			strDefaultFields[ 11 ] = "CustomerFirstName";
			strDefaultFields[ 12 ] = "CustomerAddName";
			strDefaultFields[ 13 ] = "CustomerStreet";
			strDefaultFields[ 14 ] = "CustomerCity";
			strDefaultFields[ 15 ] = "CustomerZIPCode";
			strDefaultFields[ 16 ] = "CustomerPostBox";
			strDefaultFields[ 17 ] = "CustomerPBZIPCode";
			strDefaultFields[ 18 ] = "CustomerPBCity";
			strDefaultFields[ 19 ] = "CustomerCountry";
			strDefaultFields[ 20 ] = "CustomerPhone";
			strDefaultFields[ 21 ] = "CustomerPhone2";
			strDefaultFields[ 22 ] = "CustomerMobile";
			strDefaultFields[ 23 ] = "CustomerFax";
			strDefaultFields[ 24 ] = "CustomerEmail";
			strDefaultFields[ 25 ] = "CustomerRemark";
			strDefaultFields[ 26 ] = "CustomerNameComplete";
			strDefaultFields[ 27 ] = "CustomerCityComplete";

			strDefaultFields[ 28 ] = "SystemSystemID";
			strDefaultFields[ 29 ] = "SystemCustomerID";
			strDefaultFields[ 30] = "SystemOwnerAddress";
			strDefaultFields[ 31 ] = "SystemStreet";
			strDefaultFields[ 32 ] = "SystemCity";
			strDefaultFields[ 33 ] = "SystemCityComplete";
			strDefaultFields[ 34 ] = "SystemZIPCode";
			strDefaultFields[ 35 ] = "SystemContactPerson";
			strDefaultFields[ 36 ] = "SystemPhone";
			strDefaultFields[ 37 ] = "SystemMobile";
			strDefaultFields[ 38 ] = "SystemFax";
			strDefaultFields[ 39 ] = "SystemEMail";
			strDefaultFields[ 40 ] = "SystemBoilerManufacturer";
			strDefaultFields[ 41 ] = "SystemBoilerType";
			strDefaultFields[ 42 ] = "SystemBoilerPowerText";
			strDefaultFields[ 43 ] = "SystemBoilerYear";
			strDefaultFields[ 44 ] = "SystemFurnaceYear";
			strDefaultFields[ 45 ] = "SystemOperatingPressure";
			strDefaultFields[ 46 ] = "SystemPipeType";
			strDefaultFields[ 47 ] = "SystemPipeLength";
			strDefaultFields[ 48 ] = "SystemPipeWidth";
			strDefaultFields[ 49 ] = "SystemPipeVolume";
			strDefaultFields[ 50 ] = "SystemTelltaleNumber";
			strDefaultFields[ 51 ] = "SystemInstallDate";
			strDefaultFields[ 52 ] = "SystemMaintenanceInterval";
			strDefaultFields[ 53 ] = "SystemLastMaintenance";
			strDefaultFields[ 54 ] = "SystemNextMaintenance";
			strDefaultFields[ 55 ] = "SystemSelection";
			strDefaultFields[ 56 ] = "SystemFurnaceManufacturer";
			strDefaultFields[ 57 ] = "SystemFurnaceType";
			strDefaultFields[ 58 ] = "SystemFurnacePowerText";
			strDefaultFields[ 59 ] = "SystemFurnaceSerialNumber";
			strDefaultFields[ 60 ] = "SystemFurnaceOrderNumber";
			strDefaultFields[ 61 ] = "SystemFurnaceFuel";
			strDefaultFields[ 62 ] = "SystemNozzleSize";
			strDefaultFields[ 63 ] = "SystemSprayAngle";
			strDefaultFields[ 64 ] = "SystemOilPressure";
			strDefaultFields[ 65 ] = "SystemRemark";
			strDefaultFields[ 66 ] = "SystemIdentifier";
			strDefaultFields[ 67 ] = "SystemCrossSectionType";
			strDefaultFields[ 68 ] = "SystemCrossDimA";
			strDefaultFields[ 69 ] = "SystemCrossDimB";
			strDefaultFields[ 70 ] = "SystemPitotFactor";
			strDefaultFields[ 71 ] = "SystemOffsetFactor";
			strDefaultFields[ 72 ] = "SystemTempAmbAir";
			strDefaultFields[ 73 ] = "SystemHumAmbAir";
			strDefaultFields[ 74 ] = "SystemDewpAmbAir";
			strDefaultFields[ 75 ] = "SystemAbsPressure";

			strDefaultFields[ 76 ] = "MeasurementStartTime";
			strDefaultFields[ 77 ] = "MeasurementEndTime";
			strDefaultFields[ 78 ] = "MeasurementInstrument";
			strDefaultFields[ 79 ] = "MeasurementSerialNumber";
			strDefaultFields[ 80 ] = "MeasurementID";
			strDefaultFields[ 81 ] = "MeasurementCheckPressure";
            strDefaultFields[ 82 ] = "MeasurementGasType";
            strDefaultFields[83] = "MeasurementPipelineVolume";
            strDefaultFields[84] = "MeasurementPipelineType";

			strDefaultFields[ 85 ] = "MeasurementVisualInspection";
			strDefaultFields[ 86 ] = "MeasurementServiceability";
			strDefaultFields[ 87 ] = "MeasurementRemark";
			strDefaultFields[ 88 ] = "MeasurementFuel";
			strDefaultFields[ 89 ] = "MeasurementOilDerivat";
			strDefaultFields[ 90 ] = "MeasurementSmokeNumber1";
			strDefaultFields[ 91 ] = "MeasurementSmokeNumber2";
			strDefaultFields[ 92 ] = "MeasurementSmokeNumber3";
			strDefaultFields[ 93 ] = "MeasurementSmokeNumberMean";
			strDefaultFields[ 94 ] = "MeasurementHCT";
            strDefaultFields[95] = "MeasurementCOLessThan";
			strDefaultFields[ 96 ] = "MeasurementCOLegalRegulation";
			strDefaultFields[ 97 ] = "MeasurementIsolation";
			strDefaultFields[ 98 ] = "MeasurementController";
			strDefaultFields[ 99 ] = "MeasurementCirculationOfAir";

			strDefaultFields[ 100 ] = "VAR0";
			strDefaultFields[ 101 ] = "VAR1";
			strDefaultFields[ 102 ] = "VAR2";
			strDefaultFields[ 103 ] = "VAR3";
			strDefaultFields[ 104 ] = "VAR4";
			strDefaultFields[ 105 ] = "VAR5";
			strDefaultFields[ 106 ] = "VAR6";
			strDefaultFields[ 107 ] = "VAR7";
			strDefaultFields[ 108 ] = "VAR8";
			strDefaultFields[ 109 ] = "VAR9";

			return strDefaultFields;
		}

		private static string[] GetDefaultFieldsEasyEmission(string[] strDefaultFields)
		{
			// Fresh array of 74 names, slots 0..73 all assigned.
			strDefaultFields = new string[ 74 ];

			strDefaultFields[ 0 ] = "OwnerCompany";
			strDefaultFields[ 1 ] = "OwnerStreet";
			strDefaultFields[ 2 ] = "OwnerCity";
			strDefaultFields[ 3 ] = "OwnerPhone";
			strDefaultFields[ 4 ] = "OwnerFax";
			strDefaultFields[ 5 ] = "OwnerMobile";
			strDefaultFields[ 6 ] = "OwnerEmail";
			strDefaultFields[ 7 ] = "OwnerHomepage";

			strDefaultFields[ 8 ] = "CustomerCustomerID";
			strDefaultFields[ 9 ] = "CustomerLastName";
			strDefaultFields[ 10 ] = "CustomerTitle";
			strDefaultFields[ 11 ] = "CustomerFirstName";
			strDefaultFields[ 12 ] = "CustomerAddName";
			strDefaultFields[ 13 ] = "CustomerStreet";
			strDefaultFields[ 14 ] = "CustomerCity";
			strDefaultFields[ 15 ] = "CustomerZIPCode";
			strDefaultFields[ 16 ] = "CustomerPostBox";
			strDefaultFields[ 17 ] = "CustomerPBZIPCode";
			strDefaultFields[ 18 ] = "CustomerPBCity";
			strDefaultFields[ 19 ] = "CustomerCountry";
			strDefaultFields[ 20 ] = "CustomerPhone";
			strDefaultFields[ 21 ] = "CustomerPhone2";
			strDefaultFields[ 22 ] = "CustomerMobile";
			strDefaultFields[ 23 ] = "CustomerFax";
			strDefaultFields[ 24 ] = "CustomerEmail";
			strDefaultFields[ 25 ] = "CustomerRemark";
			strDefaultFields[ 26 ] = "CustomerNameComplete";
			strDefaultFields[ 27 ] = "CustomerCityComplete";

			strDefaultFields[ 28 ] = "SystemSystemID";
			strDefaultFields[ 29 ] = "SystemCustomerID";
			strDefaultFields[ 30 ] = "SystemOwnerAddress";
			strDefaultFields[ 31 ] = "SystemStreet";
			strDefaultFields[ 32 ] = "SystemCity";
			strDefaultFields[ 33 ] = "SystemCityComplete";
			strDefaultFields[ 34 ] = "SystemZIPCode";
			strDefaultFields[ 35 ] = "SystemContactPerson";
			strDefaultFields[ 36 ] = "SystemPhone";
			strDefaultFields[ 37 ] = "SystemMobile";
			strDefaultFields[ 38 ] = "SystemFax";
			strDefaultFields[ 39 ] = "SystemEMail";

			strDefaultFields[ 40 ] = "SystemTelltaleNumber";
			strDefaultFields[ 41 ] = "SystemRemark";
			strDefaultFields[ 42 ] = "SystemIdentifier";
			strDefaultFields[ 43 ] = "SystemCrossSectionType";
			strDefaultFields[ 44 ] = "SystemCrossDimA";
			strDefaultFields[ 45 ] = "SystemCrossDimB";
			strDefaultFields[ 46 ] = "SystemPitotFactor";
			strDefaultFields[ 47 ] = "SystemOffsetFactor";
			strDefaultFields[ 48 ] = "SystemTempAmbAir";
			strDefaultFields[ 49 ] = "SystemHumAmbAir";
			strDefaultFields[ 50 ] = "SystemDewpAmbAir";
			strDefaultFields[ 51 ] = "SystemAbsPressure";

			strDefaultFields[ 52 ] = "MeasurementStartTime";
			strDefaultFields[ 53 ] = "MeasurementEndTime";
			strDefaultFields[ 54 ] = "MeasurementInstrument";
			strDefaultFields[ 55 ] = "MeasurementSerialNumber";
			strDefaultFields[ 56 ] = "MeasurementID";
			strDefaultFields[ 57 ] = "MeasurementRemark";
			strDefaultFields[ 58 ] = "MeasurementFuel";
			strDefaultFields[ 59 ] = "MeasurementOilDerivat";
			strDefaultFields[ 60 ] = "MeasurementSmokeNumber1";
			strDefaultFields[ 61 ] = "MeasurementSmokeNumber2";
			strDefaultFields[ 62 ] = "MeasurementSmokeNumber3";
			strDefaultFields[ 63 ] = "MeasurementSmokeNumberMean";

			strDefaultFields[ 64 ] = "VAR0";
			strDefaultFields[ 65 ] = "VAR1";
			strDefaultFields[ 66 ] = "VAR2";
			strDefaultFields[ 67 ] = "VAR3";
			strDefaultFields[ 68 ] = "VAR4";
			strDefaultFields[ 69 ] = "VAR5";
			strDefaultFields[ 70 ] = "VAR6";
			strDefaultFields[ 71 ] = "VAR7";
			strDefaultFields[ 72 ] = "VAR8";
			strDefaultFields[ 73 ] = "VAR9";

			return strDefaultFields;
		}

		private static string[] GetDefaultFieldsEasyEmissionCompliance(string[] strDefaultFields)
		{
			// Fresh array of 97 names, including the third-party compliance fields, with slots
			// 0..96 all assigned.
			strDefaultFields = new string[ 97 ];

			strDefaultFields[ 0 ] = "OwnerCompany";
			strDefaultFields[ 1 ] = "OwnerStreet";
			strDefaultFields[ 2 ] = "OwnerCity";
			strDefaultFields[ 3 ] = "OwnerPhone";
			strDefaultFields[ 4 ] = "OwnerFax";
			strDefaultFields[ 5 ] = "OwnerMobile";
			strDefaultFields[ 6 ] = "OwnerEmail";
			strDefaultFields[ 7 ] = "OwnerHomepage";

			strDefaultFields[ 8 ] = "CustomerCustomerID";
			strDefaultFields[ 9 ] = "CustomerLastName";
			strDefaultFields[ 10 ] = "CustomerTitle";
			strDefaultFields[ 11 ] = "CustomerFirstName";
			strDefaultFields[ 12 ] = "CustomerAddName";
			strDefaultFields[ 13 ] = "CustomerStreet";
			strDefaultFields[ 14 ] = "CustomerCity";
			strDefaultFields[ 15 ] = "CustomerZIPCode";
			strDefaultFields[ 16 ] = "CustomerPostBox";
			strDefaultFields[ 17 ] = "CustomerPBZIPCode";
			strDefaultFields[ 18 ] = "CustomerPBCity";
			strDefaultFields[ 19 ] = "CustomerCountry";
			strDefaultFields[ 20 ] = "CustomerPhone";
			strDefaultFields[ 21 ] = "CustomerPhone2";
			strDefaultFields[ 22 ] = "CustomerMobile";
			strDefaultFields[ 23 ] = "CustomerFax";
			strDefaultFields[ 24 ] = "CustomerEmail";
			strDefaultFields[ 25 ] = "CustomerRemark";
			strDefaultFields[ 26 ] = "CustomerNameComplete";
			strDefaultFields[ 27 ] = "CustomerCityComplete";
			strDefaultFields[ 28 ] = "CustomerComplThirdPCompanyName";
			strDefaultFields[ 29 ] = "CustomerComplThirdPPerson";
			strDefaultFields[ 30 ] = "CustomerComplThirdPStreet";
			strDefaultFields[ 31 ] = "CustomerComplThirdPCity";
			strDefaultFields[ 32 ] = "CustomerComplThirdPZipcode";
			strDefaultFields[ 33 ] = "CustomerComplThirdPPoBox";
			strDefaultFields[ 34 ] = "CustomerComplThirdPPoZipCode";
			strDefaultFields[ 35 ] = "CustomerComplThirdPPhone";
			strDefaultFields[ 36 ] = "CustomerComplThirdPEmail";
			strDefaultFields[ 37 ] = "CustomerComplThirdPPoCity";

			strDefaultFields[ 38 ] = "SystemComplThirdPCompanyName";
			strDefaultFields[ 39 ] = "SystemComplThirdPPerson";
			strDefaultFields[ 40 ] = "SystemComplThirdPStreet";
			strDefaultFields[ 41 ] = "SystemComplThirdPCity";
			strDefaultFields[ 42 ] = "SystemComplThirdPZipcode";
			strDefaultFields[ 43 ] = "SystemComplThirdPPoBox";
			strDefaultFields[ 44 ] = "SystemComplThirdPPoZipCode";
			strDefaultFields[ 45 ] = "SystemComplThirdPPhone";
			strDefaultFields[ 46 ] = "SystemComplThirdPEmail";
			strDefaultFields[ 47 ] = "SystemComplThirdPPoCity";
			strDefaultFields[ 48 ] = "SystemComplThirdPRemark";

			strDefaultFields[ 49 ] = "SystemComplDescription";
			strDefaultFields[ 50 ] = "SystemComplSicNaics";

			strDefaultFields[ 51 ] = "SystemSystemID";
			strDefaultFields[ 52 ] = "SystemCustomerID";
			strDefaultFields[ 53 ] = "SystemOwnerAddress";
			strDefaultFields[ 54 ] = "SystemStreet";
			strDefaultFields[ 55 ] = "SystemCity";
			strDefaultFields[ 56 ] = "SystemCityComplete";
			strDefaultFields[ 57 ] = "SystemZIPCode";
			strDefaultFields[ 58 ] = "SystemContactPerson";
			strDefaultFields[ 59 ] = "SystemPhone";
			strDefaultFields[ 60 ] = "SystemMobile";
			strDefaultFields[ 61 ] = "SystemFax";
			strDefaultFields[ 62 ] = "SystemEMail";

			strDefaultFields[ 63 ] = "SystemTelltaleNumber";
			strDefaultFields[ 64 ] = "SystemRemark";
			strDefaultFields[ 65 ] = "SystemIdentifier";
			strDefaultFields[ 66 ] = "SystemCrossSectionType";
			strDefaultFields[ 67 ] = "SystemCrossDimA";
			strDefaultFields[ 68 ] = "SystemCrossDimB";
			strDefaultFields[ 69 ] = "SystemPitotFactor";
			strDefaultFields[ 70 ] = "SystemOffsetFactor";
			strDefaultFields[ 71 ] = "SystemTempAmbAir";
			strDefaultFields[ 72 ] = "SystemHumAmbAir";
			strDefaultFields[ 73 ] = "SystemDewpAmbAir";
			strDefaultFields[ 74 ] = "SystemAbsPressure";

			strDefaultFields[ 75 ] = "MeasurementStartTime";
			strDefaultFields[ 76 ] = "MeasurementEndTime";
			strDefaultFields[ 77 ] = "MeasurementInstrument";
			strDefaultFields[ 78 ] = "MeasurementSerialNumber";
			strDefaultFields[ 79 ] = "MeasurementID";
			strDefaultFields[ 80 ] = "MeasurementRemark";
			strDefaultFields[ 81 ] = "MeasurementFuel";
			strDefaultFields[ 82 ] = "MeasurementOilDerivat";
			strDefaultFields[ 83 ] = "MeasurementSmokeNumber1";
			strDefaultFields[ 84 ] = "MeasurementSmokeNumber2";
			strDefaultFields[ 85 ] = "MeasurementSmokeNumber3";
			strDefaultFields[ 86 ] = "MeasurementSmokeNumberMean";

			strDefaultFields[ 87 ] = "VAR0";
			strDefaultFields[ 88 ] = "VAR1";
			strDefaultFields[ 89 ] = "VAR2";
			strDefaultFields[ 90 ] = "VAR3";
			strDefaultFields[ 91 ] = "VAR4";
			strDefaultFields[ 92 ] = "VAR5";
			strDefaultFields[ 93 ] = "VAR6";
			strDefaultFields[ 94 ] = "VAR7";
			strDefaultFields[ 95 ] = "VAR8";
			strDefaultFields[ 96 ] = "VAR9";

			return strDefaultFields;
		}

		private static string[] GetDefaultFieldsEasyKool(string[] strDefaultFields)
		{
			// Fresh array of 73 names, slots 0..72 all assigned.
			strDefaultFields = new string[ 73 ];

			strDefaultFields[ 0 ] = "OwnerCompany";
			strDefaultFields[ 1 ] = "OwnerStreet";
			strDefaultFields[ 2 ] = "OwnerCity";
			strDefaultFields[ 3 ] = "OwnerPhone";
			strDefaultFields[ 4 ] = "OwnerFax";
			strDefaultFields[ 5 ] = "OwnerMobile";
			strDefaultFields[ 6 ] = "OwnerEmail";
			strDefaultFields[ 7 ] = "OwnerHomepage";

			strDefaultFields[ 8 ] = "SystemSystemID";
			strDefaultFields[ 9 ] = "SystemCustomerID";
			strDefaultFields[ 10 ] = "SystemIdentifier";
			strDefaultFields[ 11 ] = "SystemOwnerAddress";
			strDefaultFields[ 12 ] = "SystemStreet";
			strDefaultFields[ 13 ] = "SystemCity";
			strDefaultFields[ 14 ] = "SystemZIPCode";
			strDefaultFields[ 15 ] = "SystemContactPerson";
			strDefaultFields[ 16 ] = "SystemPhone";
			strDefaultFields[ 17 ] = "SystemMobile";
			strDefaultFields[ 18 ] = "SystemFax";
			strDefaultFields[ 19 ] = "SystemEMail";
			strDefaultFields[ 20 ] = "SystemBoilerManufacturer";
			strDefaultFields[ 21 ] = "SystemBoilerType";
			strDefaultFields[ 22 ] = "SystemBoilerYear";
			strDefaultFields[ 23 ] = "SystemTelltaleNumber";
			strDefaultFields[ 24 ] = "SystemSelection";
			strDefaultFields[ 25 ] = "SystemRemark";
			strDefaultFields[ 26 ] = "SystemRefrigerant";
			strDefaultFields[ 27 ] = "SystemFillUpRefrigerant";
			strDefaultFields[ 28 ] = "SystemFillupOil";
			strDefaultFields[ 29 ] = "SystemMaxPressLow";
			strDefaultFields[ 30 ] = "SystemMaxPressHigh";
			strDefaultFields[ 31 ] = "SystemAltitude";
			strDefaultFields[ 32 ] = "SystemCityComplete";

			strDefaultFields[ 33 ] = "CustomerCustomerID";
			strDefaultFields[ 34 ] = "CustomerTitle";
			strDefaultFields[ 35 ] = "CustomerFirstName";
			strDefaultFields[ 36 ] = "CustomerLastName";
			strDefaultFields[ 37 ] = "CustomerAddName";
			strDefaultFields[ 38 ] = "CustomerStreet";
			strDefaultFields[ 39 ] = "CustomerCity";
			strDefaultFields[ 40 ] = "CustomerZIPCode";
			strDefaultFields[ 41 ] = "CustomerPostBox";
			strDefaultFields[ 42 ] = "CustomerPBZIPCode";
			strDefaultFields[ 43 ] = "CustomerPBCity";
			strDefaultFields[ 44 ] = "CustomerCountry";
			strDefaultFields[ 45 ] = "CustomerPhone";
			strDefaultFields[ 46 ] = "CustomerPhone2";
			strDefaultFields[ 47 ] = "CustomerMobile";
			strDefaultFields[ 48 ] = "CustomerFax";
			strDefaultFields[ 49 ] = "CustomerEmail";
			strDefaultFields[ 50 ] = "CustomerRemark";
			strDefaultFields[ 51 ] = "CustomerNameComplete";
			strDefaultFields[ 52 ] = "CustomerCityComplete";

			strDefaultFields[ 53 ] = "MeasurementStartTime";
			strDefaultFields[ 54 ] = "MeasurementEndTime";
			strDefaultFields[ 55 ] = "MeasurementInstrument";
			strDefaultFields[ 56 ] = "MeasurementSerialNumber";
			strDefaultFields[ 57 ] = "MeasurementID";
			strDefaultFields[ 58 ] = "MeasurementCheckPressure";
			strDefaultFields[ 59 ] = "MeasurementGasType";
			strDefaultFields[ 60 ] = "MeasurementStabilizationTime";
			strDefaultFields[ 61 ] = "MeasurementMeasureTime";
			strDefaultFields[ 62 ] = "MeasurementAbsolutePressure";
			strDefaultFields[ 63 ] = "MeasurementStartMeasurement";
			strDefaultFields[ 64 ] = "MeasurementStopMeasurement";
			strDefaultFields[ 65 ] = "MeasurementPressure1";
			strDefaultFields[ 66 ] = "MeasurementPressure2";
			strDefaultFields[ 67 ] = "MeasurementPressureDiff";
			strDefaultFields[ 68 ] = "MeasurementTolerance";
			strDefaultFields[ 69 ] = "MeasurementRemark";
            strDefaultFields[ 70 ] = "MeasurementFuel";
            strDefaultFields[ 71 ] = "MeasurementRefrigerant";
            strDefaultFields[72] = "MeasurementPressureMode";

			return strDefaultFields;
		}

        /// <summary>
        /// Generiert neue Vorlage für Dateneingabe.
        /// </summary>
        /// <param name="strTemplateName">Zieltemplatename.</param>
        /// <returns><see>false</see>, falls ein Fehler aufgetreten ist.</returns>
        public bool GenerateNewEntryTemplate(string strTemplateName)
        {
            // Entry templates start with no data fields and the root name EntryReport; the reader
            // does not check the root name.
            string strXML = WriteNewXMLTemplate(new string[0], "EntryReport");

            string strFilename = GetDataEntryFormFileNameLocal(strTemplateName);

            try
            {
                // Any write error, such as a missing directory, yields false without a message.
                StreamWriter streamWriter= new StreamWriter(strFilename);
                streamWriter.Write(strXML);
                streamWriter.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Findet Dateinamen der Vorlage in der Datenbank die durch GenerateNewEntryTemplate() generiert worden ist.
        /// </summary>
        /// <param name="strTemplateName">Templatename.</param>
        /// <returns>Dateiname und Pfad der Vorlage.</returns>
        public string GetDataEntryFormFileNameLocal(string strTemplateName)
        {
            // Example: directory C:\db, LCID 42 and name Visit give C:\db\E000042Visit.xml, with
            // the LCID padded to six digits.
            return m_database.Directory + Path.DirectorySeparatorChar + "E" + SydaTia.Localize.Location.LCID.ToString().PadLeft(6, '0') + strTemplateName + ".xml";
        }

		/// <summary>
		/// Speichert das gerade aktive Template.
		/// </summary>
		/// <param name="reportType">Typ des Reports.</param>
		/// <param name="strDescription">Beschreibung des Reports.</param>
		/// <returns><see>true</see>, falls das Template gespeichert wurde, sonst <see>false</see>.</returns>
		public bool SaveTemplate(ReportType reportType, string strDescription)
		{
			// Entry, checkbox and button fields need an ID that starts with a letter and continues
			// with letters, digits or underscores. Temp_1 passes, while 1Temp and Temp-1 are
			// rejected with a message naming the ID. The first bad field stops the save.
			for (int i = m_reportFields.Count, actualIndex = 0; actualIndex < i; actualIndex++)
			{
				if (m_reportFields[actualIndex].Type == TReportFieldType.entryField || m_reportFields[actualIndex].Type == TReportFieldType.checkBoxField || m_reportFields[actualIndex].Type == TReportFieldType.button)
				{
					string strFieldID = m_reportFields[actualIndex].FieldID;
					if (strFieldID.Length == 0)
					{
						Obbera.UI.Errors.Error.showError(m_rm, (int)Obbera.UI.Errors.Types.FieldIDMissing);
						return false;
					}

					if (Char.IsLetter(strFieldID, 0) == false)
					{
						Obbera.UI.Errors.Error.showErrorText(m_rm, (int)Obbera.UI.Errors.Types.FieldIDInvalidNoLetter, Environment.NewLine + strFieldID + Environment.NewLine);
						return false;
					}

					for (int j = 1; j < strFieldID.Length; j++)
					{
						if (Char.IsLetterOrDigit(strFieldID, j) == false && (strFieldID[j] != '_'))
						{
							Obbera.UI.Errors.Error.showErrorText(m_rm, (int)Obbera.UI.Errors.Types.FieldIDInvalid, Environment.NewLine + strFieldID + Environment.NewLine);
							return false;
						}
					}
				}
			}

			switch (reportType)
			{
				// Entry forms and data sheets are written back under the loaded name, which is
				// also passed as their description.
				case ReportType.EntryReport:                                // Dateneingabeberichte immer unter demselben Namen übersichern
				case ReportType.DataSheet:                                  // Alle Datenblätter unter demselben Namen zwischenspeichern
					return SaveTemplateAs(m_strTemplate, m_strTemplate, reportType);
				case ReportType.PrintReport:
					DalmeRex.Report report = new DalmeRex.Report(m_database);
					// The description falls back from the argument to the stored database
					// description, then to the part after the dot of a two-part name, e.g.
					// Report.Visit gives Visit. A name with no dot or several dots and no stored
					// description makes the save return false without a message.
					string strLocalDescription = strDescription;
					if (strLocalDescription == null)
					{
						strLocalDescription = report.GetDescription(m_strTemplate);
					}
					if (strLocalDescription == null)
					{
						string[] strValues = m_strTemplate.Split('.');
						if (strValues.Length == 2)
						{
							strLocalDescription = strValues[1];
						}
					}
					if (strLocalDescription == null)
					{
						return false;
					}
					return SaveTemplateAs(m_strTemplate, strLocalDescription, reportType);
                default:
                    return false;
			}
		}

		/// <summary>
		/// Speichert das gerade aktive Template unter einem neuen Namen.
		/// </summary>
		/// <param name="strTemplateName">Templatename.</param>
		/// <param name="strDescription">Beschreibung des Reports.</param>
		/// <param name="reportType">Typ des Reports.</param>
		/// <returns><see>true</see>, falls das Template gespeichert wurde, sonst <see>false</see>.</returns>
		public bool SaveTemplateAs(string strTemplateName, string strDescription, ReportType reportType)
		{
			if (strTemplateName == null || strDescription == null)
			{
				Obbera.UI.Errors.Error.showError(m_rm, (int)Obbera.UI.Errors.Types.TemplateNameMissing);
				return false;
			}

			// A template must be loaded, even though the target name is passed separately.
			if (m_strTemplate.Length == 0)
			{
				return false;
			}

			StringWriter stringWriter = new StringWriter();
			System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(stringWriter);
			xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
			xmlTextWriter.WriteStartDocument();

			// Element order matters to ReadTemplateFrom: Page first so field fonts default from
			// it, then DatabaseFields, and within each Field, Type before ID.
			xmlTextWriter.WriteStartElement("Report");

			xmlTextWriter.WriteStartElement("Page");
			// Pages is written here, unlike in WriteNewXMLTemplate.
			xmlTextWriter.WriteElementString("Pages", m_iPages.ToString());
			xmlTextWriter.WriteElementString("Height", m_iPageHeight.ToString());
			xmlTextWriter.WriteElementString("Width", m_iPageWidth.ToString());
			xmlTextWriter.WriteElementString("Grid", m_iPageGrid.ToString());
			xmlTextWriter.WriteElementString("Zoom", m_iZoom.ToString());
			xmlTextWriter.WriteElementString("FontName", m_strFontName);
			xmlTextWriter.WriteElementString("FontSize", m_iFontSize.ToString());
			if (m_bBold)
			{
				xmlTextWriter.WriteElementString("Bold", "true");
			}
			if (m_bItalics)
			{
				xmlTextWriter.WriteElementString("Italics", "true");
			}
			if (m_bUnderline)
			{
				xmlTextWriter.WriteElementString("Underline", "true");
			}
			if (m_bStrikeout)
			{
				xmlTextWriter.WriteElementString("Strikeout", "true");
			}
			xmlTextWriter.WriteEndElement();

			xmlTextWriter.WriteStartElement("DatabaseFields");
			for (int i = 0; i < m_dataFieldList.Count; i++)
			{
				xmlTextWriter.WriteElementString("DataField", m_dataFieldList.GetFieldName(i));
			}
			xmlTextWriter.WriteEndElement();

			// Fields are walked through GetNextReportField, starting at -1 and continuing from
			// each field's Index until null.
			TReportField currentReportField = m_reportFields.GetNextReportField(-1);
			while (currentReportField != null)
			{
				xmlTextWriter.WriteStartElement("Field");

				xmlTextWriter.WriteElementString("X", currentReportField.Rectangle.X.ToString());
				xmlTextWriter.WriteElementString("Y", currentReportField.Rectangle.Y.ToString());
				xmlTextWriter.WriteElementString("Width", currentReportField.Rectangle.Width.ToString());
				xmlTextWriter.WriteElementString("Height", currentReportField.Rectangle.Height.ToString());
				switch (currentReportField.Type)
				{
					case TReportFieldType.staticField:
						xmlTextWriter.WriteElementString("Type", "static");
						// Empty static text is left out; the reader then keeps the empty default.
						if (currentReportField.Text.Length > 0)
						{
							xmlTextWriter.WriteElementString("Text", currentReportField.Text);
						}
						break;
					case TReportFieldType.dataField:
						xmlTextWriter.WriteElementString("Type", "data");
						xmlTextWriter.WriteElementString("Text", currentReportField.Text);
						break;
					case TReportFieldType.graphicsField:
						xmlTextWriter.WriteElementString("Type", "graphic");
						Bitmap bitmap = currentReportField.Bitmap;
						if (bitmap != null)
						{
							MemoryStream memoryStream = new System.IO.MemoryStream();
							// Images are stored as BMP bytes in bin-hex, which the reader's Image
							// branch decodes in 100-byte chunks.
							bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
							byte[] data = memoryStream.ToArray();

							xmlTextWriter.WriteStartElement("Image");
							xmlTextWriter.WriteBinHex(data, 0, data.Length);
							xmlTextWriter.WriteEndElement();
						}
						break;
					case TReportFieldType.chartField:
						// Chart writes Text before Type; the order does not matter here, because
						// the reader's Text branch ignores the type.
						xmlTextWriter.WriteElementString("Text", currentReportField.Text);
						xmlTextWriter.WriteElementString("Type", "chart");
						break;
					case TReportFieldType.tableField:
						xmlTextWriter.WriteElementString("Type", "table");
						xmlTextWriter.WriteElementString("TableArea", currentReportField.TableArea.ToString());
						xmlTextWriter.WriteElementString("TableRange", currentReportField.TableRange.ToString());
						xmlTextWriter.WriteElementString("TableType", currentReportField.TableType.ToString());
						break;
					case TReportFieldType.entryField:
						xmlTextWriter.WriteElementString("Type", "entry");
						if (currentReportField.Required == true)
						{
							xmlTextWriter.WriteElementString("Required", "true");
						}
						if (currentReportField.ConditionRequired.Length > 0)
						{
							xmlTextWriter.WriteElementString("RequiredCondition", currentReportField.ConditionRequired);
						}
						// NaN marks an unset limit and is not written; the reader's default is NaN
						// as well.
						if (float.IsNaN(currentReportField.MinValue) == false)
						{
							xmlTextWriter.WriteElementString("MinValue", currentReportField.MinValue.ToString(NumberFormatInfo.InvariantInfo));
						}
						if (float.IsNaN(currentReportField.MaxValue) == false)
						{
							xmlTextWriter.WriteElementString("MaxValue", currentReportField.MaxValue.ToString(NumberFormatInfo.InvariantInfo));
						}
						xmlTextWriter.WriteElementString("Copy", currentReportField.Copy ? "1" : "0");
						xmlTextWriter.WriteElementString("ID", currentReportField.FieldID);
						xmlTextWriter.WriteElementString("Hint", currentReportField.Hint);
						xmlTextWriter.WriteElementString("EntryType", currentReportField.EntryType.ToString());
						break;
					case TReportFieldType.checkBoxField:
						xmlTextWriter.WriteElementString("Type", "checkbox");
						xmlTextWriter.WriteElementString("Copy", currentReportField.Copy ? "1" : "0");
						xmlTextWriter.WriteElementString("ID", currentReportField.FieldID);
						xmlTextWriter.WriteElementString("Hint", currentReportField.Hint);
						xmlTextWriter.WriteElementString("SetOtherCheckbox", currentReportField.SetOtherCheckbox);
						xmlTextWriter.WriteElementString("EntryType", currentReportField.EntryType.ToString());
						xmlTextWriter.WriteElementString("CheckBoxGroup", currentReportField.CheckBoxGroup);
						if (currentReportField.Required == true)
						{
							xmlTextWriter.WriteElementString("Required", "true");
						}
						if (currentReportField.ConditionRequired.Length > 0)
						{
							xmlTextWriter.WriteElementString("RequiredCondition", currentReportField.ConditionRequired);
						}
						break;
					case TReportFieldType.button:
						xmlTextWriter.WriteElementString("Type", "button");
						xmlTextWriter.WriteElementString("Copy", currentReportField.Copy ? "1" : "0");
						xmlTextWriter.WriteElementString("ID", currentReportField.FieldID);
						xmlTextWriter.WriteElementString("Hint", currentReportField.Hint);
						break;
				}
				xmlTextWriter.WriteElementString("PageNumber", currentReportField.Page.ToString());

				// Zero borders are the reader default and are left out.
				if (currentReportField.BorderLeft != 0)					// Default
				{
					xmlTextWriter.WriteElementString("BorderLeft", currentReportField.BorderLeft.ToString());
				}
				if (currentReportField.BorderRight != 0)				// Default
				{
					xmlTextWriter.WriteElementString("BorderRight", currentReportField.BorderRight.ToString());
				}
				if (currentReportField.BorderTop != 0)					// Default
				{
					xmlTextWriter.WriteElementString("BorderTop", currentReportField.BorderTop.ToString());
				}
				if (currentReportField.BorderBottom != 0)				// Default
				{
					xmlTextWriter.WriteElementString("BorderBottom", currentReportField.BorderBottom.ToString());
				}

				if (currentReportField.RoundedRectangle == true)		// Default
				{
					xmlTextWriter.WriteElementString("RoundedRectangle", "1");
				}

				switch (currentReportField.FontType)
				{
					case TReportFieldFont.standard:
						// Written as standard, which the reader's FontType branch does not match;
						// the field still reads back as standard through the default.
						xmlTextWriter.WriteElementString("FontType", "standard");
						break;
					case TReportFieldFont.special:
						xmlTextWriter.WriteElementString("FontType", "special");
						break;
					case TReportFieldFont.barcode:
						xmlTextWriter.WriteElementString("FontType", "barcode");
						break;
					case TReportFieldFont.crossbox:
						xmlTextWriter.WriteElementString("FontType", "crossbox");
						break;
				}

				// Left alignment is the default and is omitted; other values are written as
				// integers.
				if (currentReportField.Alignment != Obbera.UI.TextDrawAlign.Left)			// Default
				{
					int iValue = (int)currentReportField.Alignment;
					xmlTextWriter.WriteElementString("Alignment", iValue.ToString());
				}
				if (currentReportField.FontType == TReportFieldFont.special)
				{
					xmlTextWriter.WriteElementString("FontName", currentReportField.FontName);
					xmlTextWriter.WriteElementString("FontSize", currentReportField.FontSize.ToString());
					if (currentReportField.Bold)
					{
						xmlTextWriter.WriteElementString("Bold", "true");
					}
					if (currentReportField.Italics)
					{
						xmlTextWriter.WriteElementString("Italics", "true");
					}
					if (currentReportField.Underline)
					{
						xmlTextWriter.WriteElementString("Underline", "true");
					}
					if (currentReportField.Strikeout)
					{
						xmlTextWriter.WriteElementString("Strikeout", "true");
					}
				}
				// Colours are compared by ARGB, so a named black and an ARGB black count as equal
				// and are both omitted.
				if (currentReportField.Color.ToArgb() != Color.Black.ToArgb())						// Textfarbe
				{
					xmlTextWriter.WriteElementString("Color", currentReportField.Color.ToArgb().ToString());
				}
				if (currentReportField.BackColor.ToArgb() != Color.White.ToArgb())					// Hintergrundfarbe
				{
					xmlTextWriter.WriteElementString("BackColor", currentReportField.BackColor.ToArgb().ToString());
				}

				xmlTextWriter.WriteEndElement();

				currentReportField = m_reportFields.GetNextReportField(currentReportField.Index);
			}

			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteEndDocument();

			xmlTextWriter.Close();

			switch (reportType)
			{
				case ReportType.EntryReport:
					{
						// Entry forms go to the local file for the template name, e.g.
						// E000042Visit.xml in the database directory.
						string strFilename = GetDataEntryFormFileNameLocal(strTemplateName);

						try
						{
							StreamWriter streamWriter= new StreamWriter(strFilename);
							streamWriter.Write(stringWriter.ToString());
							streamWriter.Close();
						}
						catch
						{
							Obbera.UI.Errors.Error.showErrorText(m_rm, (int)Obbera.UI.Errors.Types.TemplateWrite, strFilename);
							return false;
						}
					}
					break;
				case ReportType.DataSheet:
                    {
                        try
                        {
                            FileInfo fileInfo = new System.IO.FileInfo(strTemplateName);
                            string strDirectoryName = fileInfo.Directory.ToString();
                            string strFilename = fileInfo.Name;

                            // Saving a language-neutral sheet writes a locale-specific copy beside
                            // it, e.g. D000000Boiler.xml becomes D000042Boiler.xml for LCID 42,
                            // which AvailableDataSheets then lists in place of the neutral one.
                            if (strFilename.StartsWith("D000000"))
                            {
                                int iLCID = SydaTia.Localize.Location.LCID;
                                strFilename = strFilename.Replace("D000000", "D" + Convert.ToString(iLCID).PadLeft(6, '0'));
                            }

                            try
                            {
                                StreamWriter streamWriter = new StreamWriter(Path.Combine(strDirectoryName, strFilename));
                                streamWriter.Write(stringWriter.ToString());
                                streamWriter.Close();
                            }
                            catch
                            {
                                Obbera.UI.Errors.Error.showErrorText(m_rm, (int)Obbera.UI.Errors.Types.TemplateWrite, strDirectoryName + "\\" + strFilename);
                                return false;
                            }
                        }
                        catch
                        {
                            // Errors from FileInfo or the directory lookup end the save with false
                            // and no message.
                            return false;
                        }
                    }
					break;
				case ReportType.PrintReport:
					{
						DalmeRex.Config config = new DalmeRex.Config(m_database);
						DalmeRex.Report report = new DalmeRex.Report(m_database);
						string strCulture = SydaTia.Localize.Location.LCID.ToString();
						SydaTia.FieldList insList = new SydaTia.FieldList();
						insList.AddField("TemplateName", strTemplateName);
						insList.AddField("Description", strDescription);
						insList.AddField("Culture", strCulture);
						insList.AddField("TemplateXML", stringWriter.ToString());

						// Print reports are stored in the database with the current LCID as
						// culture; missing admin rights get their own message, and every other
						// error the generic save message.
						DalmeRex.DatabaseError dbError = report.InsertUpdate(insList);
						switch (dbError)
						{
							case DalmeRex.DatabaseError.NoError:
								break;
							case DalmeRex.DatabaseError.NoAdminRights:
								Obbera.UI.Errors.Error.showError(m_rm, (int)Obbera.UI.Errors.Types.NoAdminRightsOnDatabase);
								return false;
							default:
								Obbera.UI.Errors.Error.showError(m_rm, (int)Obbera.UI.Errors.Types.Save);
								return false;
						}
					}
					break;
			}
			return true;
		}
	}
}
