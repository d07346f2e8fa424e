/*
 * Builds the read-only view of one stored measurement inside the module panel handed to Activate,
 * and returns 1 if the measurement's details cannot be loaded or 0 otherwise. It loads the
 * measurement record, turns its protocol text into m_dataTable through FillDataTable, then builds
 * an Info tab, a Graphics tab (only for more than one row), a Table tab and, depending on
 * configuration and program type, data-sheet, data-entry, basis-analysis and diagnosis tab pages.
 * The Info tab is filled from many m_ measurement fields that Activate reads but does not assign
 * itself, so they must hold the measurement's values before the Info list is built. Which buttons
 * exist depends on m_programType: TPM drops print and preview and gains a reorder button, and
 * VarioVIP, VarioPlus and VarioPlusDiag gain PDF buttons. Layout is suspended while the controls
 * are built and resumed at the end, and the remark box and the child-measurement list are made
 * visible only after that.
 */
#region Using directives

using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using DB = DalmeRex;
using ElnoRex;
using ElnoRex.UnitConversion;
using BrateVan;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Graph;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Appearance = Infragistics.Win.Appearance;
using DateTime = System.DateTime;
using Localize = SydaTia.Localize;

#endregion

namespace Obbera.Modul.Measurement
{
	using HeatingSystem = DalmeRex.HeatingSystem;
	public partial class ViewMeasurement : Interface
	{
		/// <summary>
		/// Runs top to bottom once per activation and creates every control afresh, replacing the
		/// references held in the m_ control fields. It returns 1 only when GetMeasurementDetails
		/// yields null, before any control is created. It returns 0 both when the protocol is
		/// empty, after showing an error with no tabs built, and after a full build.
		/// </summary>
		public override int Activate ( System.Windows.Forms.Panel panel, DalmeRex.Database database )
		{
			// Every return path shown below sets the cursor back to Cursors.Default before
			// leaving, so a new early return must do the same or the wait cursor stays on.
			Cursor.Current = Cursors.WaitCursor;

			m_database = database;
			m_modulPanel = panel;

			var oConfig = new Config ( m_database );
			// epm is true only for ProgramType.TPM; it picks the first tab's caption, is passed
			// negated to GetMeasurementDetails, and suppresses the print and preview buttons on
			// all three standard tabs.
			var epm = m_programType == ProgramType.TPM;
			// Cleared so that ranges from an earlier activation are not passed to the data list
			// when neither the measurement nor the configuration supplies any.
			m_iRanges = null;
			m_bSetWidth = true;

			m_reportPluginManager = new ReportPluginManager ();

			// Records which measurement this view was built for, copied before any early return so
			// it is set even when loading fails.
			m_strUsedMeasurementID = m_strActualMeasurementID;

			// The measurement accessor is created once and reused on later activations; it is also
			// used later to read the application data for the entry form.
			if ( m_measurement == null )
			{
				m_measurement = new DB.Measurement ( m_database );
			}

			var oMeasurementFields = m_measurement.GetMeasurementDetails ( m_strActualMeasurementID,
																		   oConfig.CheckMeasurementSignature, !epm );
			// Returning here happens before SuspendLayout and before any control is added to the
			// panel, so the panel is left untouched.
			if ( oMeasurementFields == null )
			{
				Cursor.Current = Cursors.Default;
				return 1;
			}

			panel.SuspendLayout ();

			// Besondere Verarbeitung: die interen Werte der Messungen werden in Text umgewandelt, inkl. Testanfang/-ende/Dauer/Anzahl Werte
			m_strSystemID = oMeasurementFields.GetField ( "SystemID" );
			// These display strings are reset because the switch statements further down assign
			// them only for recognised codes; without the reset a code that matches no case would
			// show text left over from an earlier activation.
			m_strCheckPressure = string.Empty;

			m_strCheckPressureUnit = string.Empty;
			m_strGasType = string.Empty;
			m_strPipelineVolume = string.Empty;
			m_strPipelineType = string.Empty;
			m_strVisualInspection = string.Empty;
			m_strServiceability = string.Empty;
			m_strType = string.Empty;

			// A missing or non-numeric Type field is swallowed by the empty catch and leaves
			// m_iType at 0, so the name lookup below then uses the key "0".
			m_iType = 0;
			try
			{
				m_iType = Convert.ToInt32 ( oMeasurementFields.GetField ( "Type" ) );
			}
			catch
			{
			}

			var oNames = MeasureTypes.TranslateNames ( m_database, m_programType );
			// The translated names are keyed by the type number written with the invariant
			// culture, for example type 12 is looked up under "12"; the same oNames list later
			// supplies the type column of the child-measurement list.
			m_strType = oNames.GetField ( m_iType.ToString ( CultureInfo.InvariantCulture ) );

			// Header setzen
			OnModulHeader ( Localize.GetText ( m_rm, "Header.Measurement.Text" ) + " (" + m_strType + ")" );

			//Überprüfen, ob ein Protokoll exisitert
			var strProtocol = oMeasurementFields.GetField ( "Protocol" );
			// With no protocol text there is nothing to parse, so an error with code 18009 is
			// shown and Activate returns 0 before the tab control is created.
			if ( strProtocol.Length == 0 )
			{
				Cursor.Current = Cursors.Default;
				Error.showError ( m_modulPanel, m_rm, 18009 );
				return 0;
			}

			// The tab control starts at VERTRES from the top and is sized from the panel minus
			// fixed margins; OnResize is called and hooked to the panel's Resize event near the
			// end of this method.
			m_tabControlData = new UltraTabControl ();
			m_tabControlData.Top = VERTRES;
			m_tabControlData.Left = 5;
			m_tabControlData.Width = m_modulPanel.Width - 16;
			m_tabControlData.Height = m_modulPanel.Height - 20;
			m_tabControlData.ViewStyle = ViewStyle.Office2007;
			m_tabControlData.TabLayoutStyle = TabLayoutStyle.SingleRowSizeToFit;
			m_modulPanel.Controls.Add ( m_tabControlData );

			string strRegister;

			if ( epm )
			{
				strRegister = Localize.GetText ( m_rm, "Tab.Project.Text" );
			}
			else
			{
				strRegister = Localize.GetText ( m_rm, "Tab.Info.Text" );
			}

			// Reiter: Info
			UltraTab oTab = new UltraTab ();
			oTab.Text = strRegister;
			oTab.Key = "info";
			Bitmap oBitmap = (Bitmap)m_rm.GetObject ( "Tab.Info.Image" );
			// The colour of the top-left pixel is made transparent, so each tab image must use its
			// background colour in that corner.
			oBitmap.MakeTransparent ( oBitmap.GetPixel ( 0, 0 ) );
			Appearance oAppearance = new Appearance ();
			oAppearance.Image = oBitmap;
			oTab.Appearance = oAppearance;
			m_tabControlData.Tabs.Add ( oTab );
			m_tabControlData.SelectedTab = oTab;

			m_panelInfo = new Panel ();
			m_panelInfo.BackColor = Color.Transparent;
			m_panelInfo.AutoScroll = true;
			m_panelInfo.Left = 0;
			m_panelInfo.Top = 0;
			m_panelInfo.Width = 0;
			m_panelInfo.Height = 0;
			oTab.TabPage.Controls.Add ( m_panelInfo );

			TInfoBox oInfoBoxWait = null;
			var bExecuteWait = false;

			// Protocols longer than 100000 characters get a wait box on the Info tab and, through
			// bExecuteWait, progress reports from the graph loop; the box is removed again just
			// before layout resumes.
			if ( strProtocol.Length > 100000 )
			{
				oInfoBoxWait = new TInfoBox ( Localize.GetText ( m_rm, "WaitPrepareData" ), VERTRES, VERTRES,
											  oTab.TabPage.Width - 20, 80 );
				oTab.TabPage.Controls.Add ( oInfoBoxWait );
				bExecuteWait = true;
			}

			m_modulPanel.Refresh ();

			// Falls das Eingabeformular bei der Messung bereits benutzt wurde, zeichne dieses an den gleichen Positionen
			var strInputFields = "InputFields." + m_iType;
			// The config key combines "InputFields." with the type number, for example
			// "InputFields.7", so each measurement type keeps its own entry-form layout.
			var strEntryFieldTemplate = oConfig.getValueLong ( strInputFields, string.Empty );
			if ( strEntryFieldTemplate.Length > 0 )
			{
				// Eingabeformular rekonstruieren
				//
				m_entryInputFields = new TEntryMask ();
				// Bezeichner, Wert, REGEX, Autovervollständigung
				string[] strFields = strEntryFieldTemplate.Split ( '$' );
				// The template is a '$'-separated list in groups of four (label, value, regex,
				// autocompletion); integer division drops an incomplete trailing group, so 9 parts
				// yield 2 fields and the ninth part is ignored.
				for ( var iFieldIndex = 0; iFieldIndex < ( strFields.Length / 4 ); iFieldIndex++ )
				{
					var eFilter = TEntryMaskFilter.None;
					// Only whether the regex part is non-empty is checked here; a non-empty third
					// part switches the field to TEntryMaskFilter.Regex and the autocompletion
					// part is not read.
					if ( strFields[4 * iFieldIndex + 2].Length > 0 )
					{
						eFilter = TEntryMaskFilter.Regex;
					}
					m_entryInputFields.AddLineText ( strFields[4 * iFieldIndex], strFields[4 * iFieldIndex + 1], 150,
													 200, eFilter, false );
				}

				// Eingabeformular ausfüllen
				var oFieldlistApp = new FieldList ();
				// The form built from the template is then filled with the application data stored
				// for this measurement, so saved entries reappear in the same fields.
				m_measurement.GetApplicationData ( m_strActualMeasurementID, oFieldlistApp );
				m_entryInputFields.Fill ( oFieldlistApp );
			}
			else
			{
				m_entryInputFields = null;
			}

			// Must run before the graph, range and table code below, all of which read m_dataTable
			// and its columns.
			FillDataTable ( strProtocol );

			AddAditionalColumns ();

			// Schaltflächen für Tab 1
			m_buttonPrintInfo = new TButtonX ( m_rm, "Print" );
			m_buttonPrintInfo.Click += OnPrint;
			m_buttonPreviewInfo = new TButtonX ( m_rm, "Preview" );
			m_buttonPreviewInfo.Click += OnPreview;
			m_buttonExportInfo = null;

			// The info-tab print and preview buttons are created and wired for every program type,
			// but only placed on the tab outside TPM; the printer check near the end may still
			// disable them.
			if ( !epm )
			{
				oTab.TabPage.Controls.Add ( m_buttonPrintInfo );
				oTab.TabPage.Controls.Add ( m_buttonPreviewInfo );
			}

			// Only the three Vario program types get a PDF button; for the others the field is set
			// to null so later code can test it.
			if ( m_programType == ProgramType.VarioVIP || m_programType == ProgramType.VarioPlus ||
				 m_programType == ProgramType.VarioPlusDiag )
			{
				m_buttonPDFInfo = new TButtonX ( m_rm, "PDFReport" );
				m_buttonPDFInfo.Click += OnSavePDF;
				oTab.TabPage.Controls.Add ( m_buttonPDFInfo );
			}
			else
			{
				m_buttonPDFInfo = null;
			}
			// Reiter: Grafiken
			var oTabGraph = new UltraTab ();
			oTabGraph.Text = Localize.GetText ( m_rm, "Tab.Graphics.Text" );
			oTabGraph.Key = "Graphics";
			// The Graphics tab is added only when there are at least two rows and m_strCycle is
			// not "0"; otherwise m_graph and all graphics buttons are not created by this call.
			if ( ( m_dataTable.Rows.Count > 1 ) && ( m_strCycle != "0" ) )
			{
				Bitmap oBitmap2 = (Bitmap)m_rm.GetObject ( "Tab.Measurement.Image" );
				oBitmap2.MakeTransparent ( oBitmap2.GetPixel ( 0, 0 ) );
				Appearance oAppearance2 = new Appearance ();
				oAppearance2.Image = oBitmap2;
				oTabGraph.Appearance = oAppearance2;
				m_tabControlData.Tabs.Add ( oTabGraph );

				m_graph = new TGraph ();

				// Graph settings are stored per measurement type and per location name, for
				// example "TGraphSettings.7.de-DE", and GetEmonDefaultGraphSettings may replace
				// the stored string before it is applied.
				var strSettings = "TGraphSettings." + m_iType + "." + Localize.Location.Name;
				var strDefaultSettings = oConfig.getValueLong ( strSettings, string.Empty );

				strDefaultSettings = GetEmonDefaultGraphSettings ( strDefaultSettings );

				m_graph.Settings = strDefaultSettings;
				m_graph.ShowXMinutes = true;
				oTabGraph.TabPage.Controls.Add ( m_graph );

				// The x axis runs in minutes from m_timeStart over the span to m_timeEnd; a start
				// at 10:00 and end at 10:45 gives a 45-minute scale.
				var ts = m_timeEnd - m_timeStart;
				m_graph.SetScaleX ( m_timeStart, ts.TotalMinutes );
				m_graph.TicksY = VERTRES; // sehr gut

				// Column 0 holds the timestamp text of each row, so every column from index 1 on
				// becomes one graph item.
				for ( var i = 1 ; i < m_dataTable.Columns.Count ; i++ )
				{
					var minY = double.MaxValue;
					var maxY = double.MinValue;
					var arrayValues = new ArrayList ();
					for ( var iRowIndex = 0 ; iRowIndex < m_dataTable.Rows.Count ; iRowIndex++ )
					{
						var dr = m_dataTable.Rows[iRowIndex];
						try
						{
							// Each point is stored as two entries, minutes since start then value;
							// a row at 10:30 holding "*2.5" adds 30.0 and 2.5, because the leading
							// '*' is cut off. A value of "-" is skipped, and any row whose date or
							// value fails to parse is dropped by the empty catch.
							var dt = DateTime.Parse ( dr[0] as string );
							var span = ( dt - m_timeStart );
							var objectY = (string)dr[i];
							if ( objectY.StartsWith ( "*" ) )
							{
								objectY = objectY.Substring ( 1 );
							}
							if ( objectY != "-" )
							{
								var doubleY = Convert.ToDouble ( objectY );

								if ( doubleY < minY )
								{
									minY = doubleY;
								}
								if ( doubleY > maxY )
								{
									maxY = doubleY;
								}

								arrayValues.Add ( (double)span.TotalMinutes );
								arrayValues.Add ( doubleY );
							}
						}
						catch
						{
						}
					}

					// The item caption is the column caption; if a column had no parsable values,
					// minY and maxY stay at double.MaxValue and double.MinValue and are passed on
					// like that.
					var item = m_graph.Items.Add ( arrayValues, m_dataTable.Columns[i].Caption );
					// The autoscale precision comes from m_fieldPrecision keyed by the column
					// index; when it is missing or not an invariant-culture number the default 1.0
					// is kept.
					var strPrecision = m_fieldPrecision.GetField ( i.ToString ( CultureInfo.InvariantCulture ) );
					var doubleOde = 1.0;
					try
					{
						doubleOde = double.Parse ( strPrecision, NumberFormatInfo.InvariantInfo );
					}
					catch
					{
					}

					item.MinAutoscale = minY;
					item.MaxAutoscale = maxY;
					item.PrecisionAutoscale = doubleOde;
					// The computed range and precision are always stored on the item, but the y
					// scale is applied here only if the item has Autoscale switched on.
					if ( item.Autoscale )
					{
						item.SetYScale ( minY, maxY, doubleOde );
					}

					// Progress is reported per column as index against the number of value
					// columns, and only for protocols large enough to show the wait box.
					if ( bExecuteWait )
					{
						OnProgress ( i, m_dataTable.Columns.Count - 1, true );
					}
				}

				// In TPM the print and preview graphics buttons are not created, so these fields
				// are null and the printer check further down skips them.
				if ( epm ) // Schaltflächen für drucken/im Editor darstellen im TPM nicht nötig
				{
					m_buttonExportGraphics = null;
					m_buttonDirectPrintGraphics = null;
					m_buttonPrintGraphics = null;
					m_buttonPreviewGraphics = null;
				}
				else
				{
					// Schaltflächen für Tab 2 der obbera 330, drucken/im Editor darstellen

					//Drucken-Schaltfläche
					m_buttonPrintGraphics = new TButtonX ( m_rm, "Print" );
					m_buttonPrintGraphics.Click += OnPrint;
					oTabGraph.TabPage.Controls.Add ( m_buttonPrintGraphics );

					// Vorschau-Schaltfläche
					m_buttonPreviewGraphics = new TButtonX ( m_rm, "Preview" );
					m_buttonPreviewGraphics.Click += OnPreview;
					oTabGraph.TabPage.Controls.Add ( m_buttonPreviewGraphics );
				}

				if ( m_programType == ProgramType.VarioVIP || m_programType == ProgramType.VarioPlus ||
				m_programType == ProgramType.VarioPlusDiag  ) 
				{
					m_buttonPDFGraphics = new TButtonX ( m_rm, "PDFReport" );
					m_buttonPDFGraphics.Click += OnSavePDF;
					oTabGraph.TabPage.Controls.Add ( m_buttonPDFGraphics );
				}
				else
				{
					m_buttonPDFGraphics = null;
				}

				// Schaltflächen für Tab 2 der obbera 330, drucken/im Editor darstellen

				// Bitmaps-Drucken-Schaltfläche
				m_buttonDirectPrintGraphics = new TButtonX ( m_rm, "PrintBitmap" );
				m_buttonDirectPrintGraphics.Click += OnButtonPrintBitmap;
				oTabGraph.TabPage.Controls.Add ( m_buttonDirectPrintGraphics );

				// Speichern eines Bitmaps vom Zeitdiagramm
				m_buttonSaveBitmap = new TButtonX ( m_rm, "SaveBitmap" );
				m_buttonSaveBitmap.Click += OnButtonSaveBitmap;
				oTabGraph.TabPage.Controls.Add ( m_buttonSaveBitmap );

				// Graph-Dialog anzeigen
				m_buttonGraphDialog = new TButtonX ( m_rm, "GraphSettings" );
				m_buttonGraphDialog.Click += OnButtonGraphDialog;
				oTabGraph.TabPage.Controls.Add ( m_buttonGraphDialog );
			}

			// Reiter 3: Tabelle Tab
			var oTabTable = new UltraTab ();
			oTabTable.Key = "Table";
			oTabTable.Text = Localize.GetText ( m_rm, "Tab.Table.Text" );
			Bitmap oBitmap3 = (Bitmap)m_rm.GetObject ( "Tab.Table.Image" );
			oBitmap3.MakeTransparent ( oBitmap3.GetPixel ( 0, 0 ) );
			Appearance oAppearance3 = new Appearance ();
			oAppearance3.Image = oBitmap3;
			oTabTable.Appearance = oAppearance3;
			m_tabControlData.Tabs.Add ( oTabTable );

			m_panelData = new Panel ();
			oTabTable.TabPage.Controls.Add ( m_panelData );

			// Messbereiche rekonstruieren
			var strSettingsRanges = "MeasureRanges." + m_iType;
			var strRangesTemplate = oConfig.getValueLong ( strSettingsRanges, string.Empty );
			var strRangesTable = oMeasurementFields.GetField ( "Ranges" );
			if ( strRangesTable.Length == 0 )
			{
				strRangesTable = strRangesTemplate;
			}
			if ( strRangesTable.Length > 0 )
			{
				// The ranges text is a '$'-separated list of integers read as pairs of start row
				// and row count; each entry must parse as an integer for Convert.ToInt32.
				var stMeasureRanges = strRangesTable.Split ( '$' );
				if ( stMeasureRanges != null )
				{
					m_iRanges = new int[( stMeasureRanges.Length )];
					for ( var i = 0; i < stMeasureRanges.Length; i++ )
					{
						if ( i < m_iRanges.Length )
						{
							m_iRanges[i] = Convert.ToInt32 ( stMeasureRanges[i] );
						}
					}
					// Überprüfen, ob sich die Messungswerte verändert haben (kein Eintrag in der Tabelle und trotzdem ein Messbereich in der Datenbank)
					for ( var i = 0; i < ( stMeasureRanges.Length / 2 ); i++ )
					{
						if ( m_iRanges[2 * i] >= m_dataTable.Rows.Count )
						{
							m_iRanges[2 * i] = 0;
							m_iRanges[2 * i + 1] = 0;
						}
						if ( ( m_iRanges[2 * i] + m_iRanges[2 * i + 1] ) > m_dataTable.Rows.Count )
						{
							m_iRanges[2 * i + 1] = m_dataTable.Rows.Count - m_iRanges[2 * i];
						}
					}
				}
			}

			// Liste für die Messungswerte
			m_listData = new TDataList ();
			// Mehrfachselektion erlauben
			m_listData.MultiSelect = true;
			m_listData.HasItalics = true;
			// Range display and editing are offered in the data list for every program type except
			// VarioPlus; range edits come back through OnRangesChanged.
			if ( m_programType != ProgramType.VarioPlus )
			{
				// Messberiche zur Verfügung stellen (anzeigen und setzen)
				m_listData.HasRanges = true;
			}

			// Liste muß von Fensterrand auf Fensterrand bzw. gleiche Breite besitzen
			m_listData.Dock = DockStyle.Top;
			m_listData.RangesChanged += OnRangesChanged;

			// Trennungslinie zur Kalkulationstabelle ziehen
			m_splitterData = new Splitter ();
			m_splitterData.MinSize = 100;
			m_splitterData.MinExtra = 0;
			m_splitterData.Dock = DockStyle.Top;
			m_splitPos = 0;

			// Liste für die Ergebnisse
			m_listResults = new TDataList ();
			// Mehrfachselektion erlauben
			m_listResults.MultiSelect = true;
			m_listResults.HasItalics = false;
			// Liste muß von Fensterrand auf Fensterrand bzw. gleiche Breite besitzen
			m_listResults.Dock = DockStyle.Fill;

			// Both lists receive the same preferences string, stored per measurement type under
			// "TDataList.ViewMeasurement." plus the type number.
			m_listData.Preferences = m_listResults.Preferences = oConfig.getValueLong ( "TDataList.ViewMeasurement." + m_iType, string.Empty );
			// Spalte zum Sortieren
			m_listResults.OrderColumn = string.Empty;

			// Column 0 becomes a date column in the data list and the "Result" label column in the
			// results list; every later column becomes a float column of width 50 in both, bound
			// by the data table's column name.
			for ( var i = 0; i < m_dataTable.Columns.Count; i++ )
			{
				if ( i == 0 )
				{
					m_listData.AddColumn ( m_rm, "DateTime", 120, m_dataTable.Columns[i].ColumnName, TColumnOrder.Date, TDateFormat.DateTime );
					// Ergenisliste
					m_listResults.AddColumn ( m_rm, "Result", 120, m_dataTable.Columns[i].ColumnName,
											  TColumnOrder.String );
				}
				else
				{
					m_listData.AddColumn ( m_rm, m_dataTable.Columns[i].Caption, 50, m_dataTable.Columns[i].ColumnName,
										   TColumnOrder.Float );
					// Ergenisliste
					m_listResults.AddColumn ( m_rm, m_dataTable.Columns[i].Caption, 50, m_dataTable.Columns[i].ColumnName,
											  TColumnOrder.Float );
				}
			}

			// Datentabelle in die Tabellensicht einfügen
			m_dataSet = new DataSet ( "MeasurementDataSet" );
			m_dataSet.Tables.Add ( m_dataTable );
			m_listData.DataSet = m_dataSet;

			// Daten in der Liste anzeigen
			if ( m_iRanges != null )
			{
				m_listData.SetRanges ( m_iRanges ); // Eintrag in der Tabelle vorhanden
			}

			// FillResults runs after the data list holds its data and ranges.
			FillResults ();

			// Fenster, die Teilen des Reiters 1 angezeigt werden
			m_panelData.Controls.Add ( m_listResults );
			m_panelData.Controls.Add ( m_splitterData );
			m_panelData.Controls.Add ( m_listData );

			//Wird nur ein Datensatz angezeigt, dann die Anzeige mit Zeitabhängigen Werten nicht aktivieren
			m_scrollPanel = new Panel ();
			m_scrollPanel.BackColor = Color.Transparent;
			m_scrollPanel.Left = VERTRES;
			m_scrollPanel.Top = VERTRES;
			m_scrollPanel.AutoScroll = true;
			oTabTable.TabPage.Controls.Add ( m_scrollPanel );

			// Anzeigefenster bei einem einzigen Datensatz
			m_listSingle = new TDisplayList ();
			m_listSingle.Left = 0;
			m_listSingle.Top = 0;
			m_scrollPanel.Controls.Add ( m_listSingle );
			// With exactly one row the two lists are hidden and the values are shown instead as a
			// label with the row's timestamp plus one line per column in m_listSingle.
			if ( m_dataTable.Rows.Count == 1 ) // nur ein Datensatz
			{
				m_panelData.Hide ();
				m_buttonReportingTable = null;
				m_buttonReorder = null;

				var dr = m_dataTable.Rows[0];

				var label1 = new TLabel ();
				label1.Text = Localize.GetText ( m_rm, "DateTime.Text" ) + ": " + dr[0];
				label1.Left = VERTRES;
				label1.Top = VERTRES;
				oTabTable.TabPage.Controls.Add ( label1 );

				m_scrollPanel.Left = VERTRES;
				m_scrollPanel.Top = label1.Bottom + 5;

				for ( var i = 1; i < m_dataTable.Columns.Count; i++ )
				{
					var strValue = dr[i] as string;
					// The leading '*' markers are stripped for display, so a stored "*3.2" shows
					// as "3.2"; lines are added in column order starting at column 1.
					m_listSingle.AddLine ( strValue.TrimStart ( '*' ), m_dataTable.Columns[i].Caption );
				}
			}
			else // mehr als ein Datensatz
			{
				m_listSingle.Hide ();
			}

			// Schaltflächen für Tab 3
			// Exportieren
			m_buttonExportExcel = new TButtonX ( m_rm, "ExportExcel" );
			m_buttonExportExcel.Click += OnButtonExportExcel;
			oTabTable.TabPage.Controls.Add ( m_buttonExportExcel );

			// Schaltflächen anlegen
			if ( !epm ) // im Editor darstellen, Testergebnisse drucken am PC im TPM nicht möglich
			{
				// Drucken
				m_buttonPrintTable = new TButtonX ( m_rm, "Print" );
				m_buttonPrintTable.Click += OnPrint;
				oTabTable.TabPage.Controls.Add ( m_buttonPrintTable );

				// Im Editor darstellen
				m_buttonPreviewTable = new TButtonX ( m_rm, "Preview" );
				m_buttonPreviewTable.Click += OnPreview;
				oTabTable.TabPage.Controls.Add ( m_buttonPreviewTable );

				// Schaltflächen anlegen
				// In Zwischenablage kopieren
				m_buttonExportClipboard = new TButtonX ( m_rm, "Clipboard" );
				m_buttonExportClipboard.Click += OnButtonClipboard;
				oTabTable.TabPage.Controls.Add ( m_buttonExportClipboard );

				// Bild vom Tabellenblatt abspeichern
				// war nur für die TPM-Anwendung notwendig
				m_buttonExportTable = null;
			}
			else
			{
				m_buttonExportTable = null;
				m_buttonPrintTable = null;
				m_buttonPreviewTable = null;
				m_buttonExportClipboard = null;
			}

			// Umordnen der Messdaten
			m_buttonReorder = null;
			// An/Aus über Reiter Diagramm
			if ( m_dataTable.Rows.Count == 1 )
			{
				m_buttonReportingTable = null;
			}
			else
			{
				// Mehrere Werte anzeigen
				m_buttonReportingTable = new TButtonX ( m_rm, "Reporting" );
				m_buttonReportingTable.Click += OnButtonReporting;
				oTabTable.TabPage.Controls.Add ( m_buttonReportingTable );
			}

			if ( m_programType == ProgramType.VarioVIP || m_programType == ProgramType.VarioPlus ||
				m_programType == ProgramType.VarioPlusDiag) 
			{
				m_buttonPDFTable = new TButtonX ( m_rm, "PDFReport" );
				m_buttonPDFTable.Click += OnSavePDF;
				oTabTable.TabPage.Controls.Add ( m_buttonPDFTable );
			}
			else
			{
				m_buttonPDFTable = null;
			}

			if ( m_programType == ProgramType.TPM )
			{
				m_buttonReorder = new TButtonX ( m_rm, "Reorder" );
				m_buttonReorder.Click += OnButtonReorder;
				oTabTable.TabPage.Controls.Add ( m_buttonReorder );
			}

			// Infofenster füllen
			// Besonderheit Verarbeitung: die internen Werte der Messungen werden in Text umgewandelt

			switch ( m_iVisualInspection )
			{
				case VisualInspection.OnlyMeasurement: // Nur Messung
					m_strVisualInspection = Localize.GetText ( m_rm, "VisualInspection.None" );
					break;
				case VisualInspection.Positive: // Ja
					m_strVisualInspection = Localize.GetText ( m_rm, "VisualInspection.Yes" );
					break;
				case VisualInspection.Negative: // Nein
					m_strVisualInspection = Localize.GetText ( m_rm, "VisualInspection.No" );
					break;
				case VisualInspection.Unknown:
					break;
			}

			switch ( m_iServiceability )
			{
				case Serviceability.OnlyMeasurement: // Nur Messung
					m_strServiceability = Localize.GetText ( m_rm, "Serviceability.None" );
					break;
				case Serviceability.Full: // Voll betriebsbereit
					m_strServiceability = Localize.GetText ( m_rm, "Serviceability.Full" );
					break;
				case Serviceability.Limited: // Eingeschränkt vollziehbar
					m_strServiceability = Localize.GetText ( m_rm, "Serviceability.Lessened" );
					break;
				case Serviceability.Ceased: // Nicht betriebsbereit
					m_strServiceability = Localize.GetText ( m_rm, "Serviceability.No" );
					break;
				case Serviceability.Unstable: // Testrohr liegt nicht dicht an/Luftundichtigkeit
					m_strServiceability = Localize.GetText ( m_rm, "Serviceability.Instabil" );
					break;
				case Serviceability.Unknown:
					break;
			}

			// Gas type names come straight from the resource manager rather than Localize.GetText;
			// an unlisted code leaves m_strGasType empty.
			var strTmp = m_iGasType;
			switch ( strTmp )
			{
				case GasType.G20: // G20
					m_strGasType = m_rm.GetString ( "GasType.G20" );
					break;
				case GasType.G21: // G21
					m_strGasType = m_rm.GetString ( "GasType.G21" );
					break;
				case GasType.G25: // G25
					m_strGasType = m_rm.GetString ( "GasType.G25" );
					break;
				case GasType.ERDG_L: // Erdgas L
					m_strGasType = m_rm.GetString ( "GasType.ERDG_L" );
					break;
				case GasType.ERDG_H: // Erdgas H
					m_strGasType = m_rm.GetString ( "GasType.ERDG_H" );
					break;
				case GasType.Air: // Luft
					m_strGasType = m_rm.GetString ( "GasType.Air" );
					break;
				case GasType.CO2: // CO2
					m_strGasType = m_rm.GetString ( "GasType.CO2" );
					break;
				case GasType.User1: // Benutzer1
					m_strGasType = m_rm.GetString ( "GasType.User1" );
					break;
				case GasType.CityGas: // Stadtgas (F)
					m_strGasType = m_rm.GetString ( "GasType.CityGas" );
					break;
				case GasType.LPG: // LPG (B/P)
					m_strGasType = m_rm.GetString ( "GasType.LPG" );
					break;
				case GasType.G30:
					m_strGasType = m_rm.GetString("GasType.G30");
					break;
				case GasType.G31:
					m_strGasType = m_rm.GetString("GasType.G31");
					break;
				case GasType.G32:
					m_strGasType = m_rm.GetString("GasType.G32");
					break;
			}

			// When no test medium was recorded, the gas type text, possibly empty, is shown as the
			// test medium instead.
			if ( m_strTestMedium == string.Empty )
				m_strTestMedium = m_strGasType;

			strTmp = m_iPipelineVolume;
			switch ( strTmp )
			{
				case PipelineVolume.Vol50: // 50 l
					m_strPipelineVolume = m_rm.GetString ( "PipelineVolume.50L" );
					break;
				case PipelineVolume.Vol100: // 100 l
					m_strPipelineVolume = m_rm.GetString ( "PipelineVolume.100L" );
					break;
				case PipelineVolume.Vol200: // 200 l
					m_strPipelineVolume = m_rm.GetString ( "PipelineVolume.200L" );
					break;
				case PipelineVolume.Vol300: // 300 l
					m_strPipelineVolume = m_rm.GetString ( "PipelineVolume.300L" );
					break;
				case PipelineVolume.Vol400: // 400 l
					m_strPipelineVolume = m_rm.GetString ( "PipelineVolume.400L" );
					break;
				case PipelineVolume.Vol500: // 500 l
					m_strPipelineVolume = m_rm.GetString ( "PipelineVolume.500L" );
					break;
				case PipelineVolume.VolAbove500: // über 500 l
					m_strPipelineVolume = m_rm.GetString ( "PipelineVolume.Above500L" );
					break;
				case PipelineVolume.Vol25: // 25 l
					m_strPipelineVolume = m_rm.GetString ( "PipelineVolume.25L" );
					break;
				// For any code not in the list a numeric volume is shown if one is above zero, for
				// example 37.5 litres as "37.5" plus the unit name (decimal separator from the
				// current culture); otherwise the pipeline volume line is omitted.
				default: // Leitungsvolumen anzeigen, falls vorhanden
					if ( m_fPipelineVolumeLit > 0 )
					{
						m_strPipelineVolume = m_fPipelineVolumeLit.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " " +
											  Unit.GetUnitName ( Einheit.lit );
					}
					break;
			}

			switch ( m_iPipelineType )
			{
				case PipelineType.Distribution: // Verteilleitung
					m_strPipelineType = m_rm.GetString ( "PipelineType.Verteil" );
					break;
				case PipelineType.Consumption: // Verbrauchsleitung
					m_strPipelineType = m_rm.GetString ( "PipelineType.Verbrauch" );
					break;
				case PipelineType.Mixed: // Vert-/Verbrauchsleitung
					m_strPipelineType = m_rm.GetString ( "PipelineType.VertVerb" );
					break;
			}

			// Besonderheit MessagerätTyp: Seriennummer von 350 benutzen
			if ( IsEmonType () )
			{
				var oNumbers = m_strSerialNumber.Split ( ',' );
				var oDevices = m_strInstrument.Split ( ',' );

				var count = oNumbers.Length;

				if ( oDevices.Length < count )
				{
					count = oDevices.Length;
				}

				for ( var index = 0 ; index < count ; index++ )
				{
					if ( oDevices[index].Trim () == "obbera 350" )
					{
						m_strSerialNumber = oNumbers[index];
						break;
					}
				}
			}

			// Lines are added in a fixed order, and nearly every one is guarded by a sentinel test
			// (empty string, negative number, float.MinValue or DateTime.MinValue) so that values
			// not recorded for this measurement produce no line.
			m_displayInfo = new TDisplayList ();
			m_displayInfo.Location = new Point ( VERTRES, VERTRES );

			// Messungstyp
			if ( m_strType != string.Empty )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.Type.Text" ), m_strType );
			// Messgerät
			m_displayInfo.AddLine ( m_rm.GetString ( "Label.Instrument.Text" ), m_strInstrument );
			// Seriennummer
			m_displayInfo.AddLine ( m_rm.GetString ( "Label.SerialNumber.Text" ), m_strSerialNumber );
			// Firmware Bedienteil
			m_displayInfo.AddLine ( m_rm.GetString ( "Label.FirmwareVersion.Text" ), m_strFirmwareVersion );
			// Tester
			if ( m_strTesterName != string.Empty )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.TesterName.Text" ), m_strTesterName );

			// TimeSpan.MinValue marks a duration that was not recorded; it is then derived from
			// end minus start.
			if ( m_duration == TimeSpan.MinValue )
			{
				m_duration = m_timeEnd - m_timeStart;
			}

			// A positive duration shows start, end, duration and value count; a zero or negative
			// one means a single reading, shown only as its measure time.
			if ( m_duration.TotalSeconds > 0 )
			{
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.Start.Text" ), m_timeStart.ToString ( "G" ) );
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.End.Text" ), m_timeEnd.ToString ( "G" ) );
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.Duration.Text" ), m_duration.ToString () );
				// The required period is multiplied by 10000 ticks, that is one millisecond each,
				// so a value of 90000 gives a TimeSpan of 00:01:30; a negative value means none
				// was recorded.
				if ( m_iRequiredPeriod >= 0 )
				{
					var length = 10000L;
					length *= m_iRequiredPeriod;
					m_requiredPeriod = new TimeSpan ( length );
					m_displayInfo.AddLine ( m_rm.GetString ( "Label.RequiredPeriod.Text" ), m_requiredPeriod.ToString () );
				}
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.Count.Text" ), m_dataTable.Rows.Count.ToString () ); // Messwerte
			}
			else
			{
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.MeasureTime.Text" ), m_timeStart.ToString ( "G" ) );
			}

			if ( m_iPipelineCompressionConnectors >= 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.PipelineCompressionConnectors.Text" ),
										GetPipelineCompressionConnectors () );
			}
			if ( m_strPipelineNominalDiameter != string.Empty )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.PipelineNominalDiameter.Text" ),
										m_strPipelineNominalDiameter );
			}
			if ( m_strPipelineMaterial != string.Empty )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.PipelineMaterial.Text" ), m_strPipelineMaterial );
			}
			if ( m_strTelltaleNumber != string.Empty )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.TelltaleNumber.Text" ), m_strTelltaleNumber );
			}
			if ( m_strTelltaleCount != string.Empty )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.TelltaleCount.Text" ), m_strTelltaleCount );
			}
			if ( m_strTestMedium != string.Empty )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.TestMedium.Text" ), m_strTestMedium );
			}
			if ( m_strTestType != string.Empty )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.TestType.Text" ), m_strTestType );
			}
			if ( m_strConnectionToPipeline != string.Empty )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.ConnectionToPipeline.Text" ),
										m_strConnectionToPipeline );
			}
			// Stabilization times are whole seconds shown as a TimeSpan, so 125 appears as
			// 00:02:05.
			if ( m_iStabilizationTime >= 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.StabilizationTime.Text" ),
										( new TimeSpan ( 0, 0, m_iStabilizationTime ) ).ToString () );
			}
			if ( m_iStabilizationTimeRequired >= 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.StabilizationTimeRequired.Text" ),
										( new TimeSpan ( 0, 0, m_iStabilizationTimeRequired ) ).ToString () );
			}
			if ( m_iMeasureTime > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.MeasureDuration.Text" ),
										m_iMeasureTime + " " + Localize.GetText ( m_rm, "Label.Seconds.Text" ) );
			}
			if ( m_fAbsolutePressure > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.AboslutePressure.Text" ),
										m_fAbsolutePressure.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " " +
										m_strAbsolutePressureUnit );
			}
			if ( m_fReferencePressure > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.ReferencePressure.Text" ),
										m_fReferencePressure.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " " +
										m_strPressureUnit );
			}
			if ( m_fVolume >= 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Volume.Text" ),
										m_fVolume.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " " +
										Localize.GetText ( m_rm, "Label.Liter.Text" ) );
			}
			if ( m_dateStartStab != DateTime.MinValue )
			{
				m_displayInfo.AddLine (
					Localize.GetText ( m_rm, "Label.StartStabilization.Text" ),
					m_dateStartStab.ToString ( "G", DateTimeFormatInfo.CurrentInfo ) );
			}
			if ( m_dateStartMeas != DateTime.MinValue )
			{
				m_displayInfo.AddLine (
					Localize.GetText ( m_rm, "Label.StartMeasurement.Text" ),
					m_dateStartMeas.ToString ( "G", DateTimeFormatInfo.CurrentInfo ) );
			}
			if ( m_dateStopMeas != DateTime.MinValue )
			{
				m_displayInfo.AddLine (
					Localize.GetText ( m_rm, "Label.StopMeasurement.Text" ),
					m_dateStopMeas.ToString ( "G", DateTimeFormatInfo.CurrentInfo ) );
			}

			// The pressure precision text selects the number format: "0.1" gives F1, "0.01" F2,
			// "0.001" F3, and any other text keeps F0, so 12.345 under "0.01" shows as 12.35.
			var strPrecisionPressures = "F0";
			if ( m_strPressurePrecision == "0.1" )
				strPrecisionPressures = "F1";
			if ( m_strPressurePrecision == "0.01" )
				strPrecisionPressures = "F2";
			if ( m_strPressurePrecision == "0.001" )
				strPrecisionPressures = "F3";

			// float.MinValue marks a pressure that was not recorded; zero and negative pressures
			// are still shown.
			if ( m_fPressure1 != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Pressure1.Text" ),
										m_fPressure1.ToString ( strPrecisionPressures, NumberFormatInfo.CurrentInfo ) + " " +
										m_strPressureUnit );
			}
			if ( m_fPressure2 != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Pressure2.Text" ),
										m_fPressure2.ToString ( strPrecisionPressures, NumberFormatInfo.CurrentInfo ) + " " +
										m_strPressureUnit );
			}
			if ( m_fPressureDiff != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.PressureDiff.Text" ),
										m_fPressureDiff.ToString ( strPrecisionPressures, NumberFormatInfo.CurrentInfo ) +
										" " + m_strPressureUnit );
			}
			// Unlike the pressures above, the allowed difference is formatted with the pattern
			// returned by GetPrecision and without an explicit culture argument.
			if ( m_fPressureDiffAllowed >= 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.PressureDiffAllowed.Text" ),
										m_fPressureDiffAllowed.ToString ( GetPrecision ( m_strPressurePrecision ) ) + " " +
										m_strPressureUnit );
			}
			if ( m_fTolerance != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Tolerance.Text" ),
										m_fTolerance.ToString ( strPrecisionPressures, NumberFormatInfo.CurrentInfo ) );
			}
			if ( m_fWorkingPressure != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.WorkingPressure.Text" ),
										m_fWorkingPressure.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " " +
										m_strCheckPressureUnit );
			}
			if ( m_fLeakageRate != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.LeakageRate.Text" ),
										m_fLeakageRate.ToString ( "F2", NumberFormatInfo.CurrentInfo ) + " l/h" );
			}
			// The uncorrected leakage rate is shown only when the current location's LCID is 1040,
			// even when a value was recorded.
			if ( m_fLeakageRateUncorrected != float.MinValue && Localize.Location.LCID == 1040 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.LeakageRateUncorrected.Text" ),
										m_fLeakageRateUncorrected.ToString ( "F2", NumberFormatInfo.CurrentInfo ) +
										" l/h" );
			}
			if ( m_fTemperatureChange != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.TemperatureChange.Text" ),
										m_fTemperatureChange.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " " +
										Unit.GetUnitName ( Einheit.DegK.ToString () ) );
			}

			// The check pressure is also kept as text in m_strCheckPressure, formatted with the
			// default ToString of the current culture.
			if ( m_fCheckPressure >= 0 )
			{
				m_strCheckPressure = m_fCheckPressure.ToString ();
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.CheckPressure.Text" ),
										m_fCheckPressure + " " + m_strCheckPressureUnit );
			}

			if ( m_strPipelineType.Length > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.PipelineType.Text" ), m_strPipelineType );
			}
			if ( m_strPipelineVolume.Length > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.PipelineVolume.Text" ), m_strPipelineVolume );
			}
			if ( m_strVisualInspection.Length > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.VisualInspection.Text" ), m_strVisualInspection );
			}
			if ( m_strServiceability.Length > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Serviceability.Text" ), m_strServiceability );
			}
			// Only 0 and 1 produce a result line; -1 means the field is absent, and other
			// non-negative values are silently skipped.
			if ( m_iTestPassed >= 0 ) // neue Feld je nach Messgerät, wenn -1 dann nicht vorhanden
			{
				switch ( m_iTestPassed ) //CheckResult
				{
					case 0: // Wurde nicht bestanden
						m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.TestResult.Text" ),
												Localize.GetText ( m_rm, "Label.TestWasFailed.Text" ) );
						break;
					case 1: // Wurde bestanden
						m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.TestResult.Text" ),
												Localize.GetText ( m_rm, "Label.TestWasPassed.Text" ) );
						break;
				}
			}

			if ( m_strFuel.Length > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Fuel.Text" ), m_strFuel );
			}

			// 0 and 1 map to the localized "no" and "yes", 2 shows "-", and any other non-negative
			// code adds no line.
			if ( m_iOilDerivate >= 0 )
			{
				switch ( m_iOilDerivate )
				{
					case 0:
						m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.OilDerivate.Text" ),
												Localize.GetText ( m_rm, "no" ) );
						break;
					case 1:
						m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.OilDerivate.Text" ),
												Localize.GetText ( m_rm, "yes" ) );
						break;
					case 2:
						m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.OilDerivate.Text" ), "-" );
						break;
				}
			}

			if ( m_fCO2max >= 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.CO2max.Text" ),
										m_fCO2max.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " %" );
			}

			if ( m_fO2Ref >= 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.O2Base.Text" ),
										m_fO2Ref.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " %" );
			}
		
			// Benutzerbrennstoff
			if ( m_iUserFuel >= 0 )
				m_displayInfo.AddLine (
					Localize.GetText ( m_rm, "Label.UserFuel.Text" ),
					m_iUserFuel == 1 ? Localize.GetText ( m_rm, "yes" ) : Localize.GetText ( m_rm, "no" ) );
			// Brennstoff ist Gas
			if ( m_iFuelIsGas >= 0 )
				m_displayInfo.AddLine (
					Localize.GetText ( m_rm, "Label.FuelIsGas.Text" ),
					m_iFuelIsGas == 1 ? Localize.GetText ( m_rm, "yes" ) : Localize.GetText ( m_rm, "no" ) );

			// Temperatur CHT
			if ( ( m_fHCT > -100000 ) && ( m_fHCT < 10000 ) )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.HCT.Text" ),
										m_fHCT.ToString ( "F1", NumberFormatInfo.CurrentInfo ) + " " + m_strHCTUnit );
			}

			// Litmusprobe
			if ( m_fSmokeNumber1 == -1 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokeNumber1.Text" ), "-" );
			if ( m_fSmokeNumber1 >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokeNumber1.Text" ),
										m_fSmokeNumber1.ToString ( "F1" ) );
			if ( m_fSmokeNumber2 == -1 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokeNumber2.Text" ), "-" );
			if ( m_fSmokeNumber2 >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokeNumber2.Text" ),
										m_fSmokeNumber2.ToString ( "F1" ) );
			if ( m_fSmokeNumber3 == -1 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokeNumber3.Text" ), "-" );
			if ( m_fSmokeNumber3 >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokeNumber3.Text" ),
										m_fSmokeNumber3.ToString ( "F1" ) );
			if ( m_fSmokeNumberMean == -1 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokeNumberMean.Text" ), "-" );
			if ( m_fSmokeNumberMean >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokeNumberMean.Text" ),
										m_fSmokeNumberMean.ToString ( "F1" ) );
			if ( m_strSmokePumpNr.Length > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SmokePumpNumber.Text" ), m_strSmokePumpNr );
			}

			// Brennstoffanteil Wasser
			if ( m_fFuelHumidity >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.FuelHumidity.Text" ),
										m_fFuelHumidity.ToString ( "F2" ) + " %" );

			// Nennleistung
			if ( m_fNominalPower >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.EffectivePower.Text" ),
										m_fNominalPower.ToString ( "F0" ) + " kW" );

			// Rußpartikel
			if ( m_fParticleRaw >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.ParticleRaw.Text" ),
										m_fParticleRaw.ToString ( "F0" ) + " mg/m³" );

			if ( m_fParticleLimit != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.ParticleLimit.Text" ),
										m_fParticleLimit.ToString ( "F3" ) + " g/m³" );
			}
			// Lastbereich des Wandlers
			if ( m_strLoadRange.Length > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.LoadRange.Text" ), m_strLoadRange );
			}
			// Anlagenart
			if ( m_strSystemType != string.Empty )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SystemType.Text" ), m_strSystemType );

			// Umgebungstemperatur
			if ( m_fAmbientTemperature != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.AmbientTemp.Text" ),
										m_fAmbientTemperature.ToString ( "F1" ) + " " + m_strAmbientTemperatureUnit );
			}

			// Umgebungsfeuchtigkeit
			if ( m_fAmbientHumidity != float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.AmbientHumidity.Text" ),
										m_fAmbientHumidity.ToString ( "F1" ) + " %" );
			}

			// Firmware Sonde
			if ( m_strFirmwareVersionProbe != string.Empty )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.FirmwareVersionProbe.Text" ),
										m_strFirmwareVersionProbe );
			// Firmware Box
			if ( m_strFirmwareVersionBox != string.Empty )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.FirmwareVersionBox.Text" ),
										m_strFirmwareVersionBox );
			// Seriennummer Box
			if ( m_strSerialNumberBox != string.Empty )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SerialNumberBox.Text" ), m_strSerialNumberBox );
			// Seriennummer Sonde
			if ( m_strSerialNumberProbe != string.Empty )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.SerialNumberProbe.Text" ),
										m_strSerialNumberProbe );
			// Letzte Wartung Box
			if ( m_dateLastServiceBox > DateTime.MinValue )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.LastServiceBox.Text" ),
										m_dateLastServiceBox.ToShortDateString () );
			// Letzte Wartung Sonde
			if ( m_dateLastServiceProbe > DateTime.MinValue )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.LastServiceProbe.Text" ),
										m_dateLastServiceProbe.ToShortDateString () );

			// Masseunsicherheit (75%)
			var strConfidenceInterval = Localize.GetText ( m_rm, "Label.ConfidenceInterval.Text" );
			// The localized confidence-interval text contains a "#" placeholder that is replaced
			// by the percentage, so the line reads like "4.2 % (...75...)"; both uncertainty
			// values share the same label.
			if ( m_fMassUncertainty75 > float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.MassUncertainty.Text" ),
										m_fMassUncertainty75.ToString ( "F1" ) + " % (" +
										strConfidenceInterval.Replace ( "#", "75" ) + ")" );
			}

			// Masseunsicherheit (95%) alt
			if ( m_fMassUncertainty95 > float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.MassUncertainty.Text" ),
										m_fMassUncertainty95.ToString ( "F1" ) + " % (" +
										strConfidenceInterval.Replace ( "#", "95" ) + ")" );
			}

			// Messunsicherheit CO (95%)
			if ( m_fCOUncertainty95 > float.MinValue )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.COUncertainty.Text" ),
										m_fCOUncertainty95.ToString ( "F1" ) + " % (" +
										strConfidenceInterval.Replace ( "#", "95" ) + ")" );
			}
			// Two lookup lists turn the stored codes 0, 1 and 2 into text: the first into no, yes
			// and not checked, the second into negative, positive and not checked; a code outside
			// 0 to 2 looks up a key that was never added.
			var strNo = Localize.GetText ( m_rm, "Mean.No.Text" );
			var strYes = Localize.GetText ( m_rm, "Mean.Yes.Text" );
			var strNotChecked = Localize.GetText ( m_rm, "Mean.NotChecked.Text" );
			var oListMeanCO = new FieldList ();
			oListMeanCO.AddField ( "0", strNo );
			oListMeanCO.AddField ( "1", strYes );
			oListMeanCO.AddField ( "2", strNotChecked );

			var strNegative = Localize.GetText ( m_rm, "Mean.Negative.Text" );
			var strPositive = Localize.GetText ( m_rm, "Mean.Positive.Text" );
			var oListMeanHolland = new FieldList ();
			oListMeanHolland.AddField ( "0", strNegative );
			oListMeanHolland.AddField ( "1", strPositive );
			oListMeanHolland.AddField ( "2", strNotChecked );

			if ( m_iCOLessThan >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.COLessThan.Text" ),
										oListMeanCO.GetField ( m_iCOLessThan.ToString () ) );
			if ( m_iLegalRegulation >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.LegalRegulation.Text" ),
										oListMeanCO.GetField ( m_iLegalRegulation.ToString () ) );

			if ( m_iIsolation >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Isolation.Text" ),
										oListMeanHolland.GetField ( m_iIsolation.ToString () ) );
			if ( m_iController >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Controller.Text" ),
										oListMeanHolland.GetField ( m_iController.ToString () ) );
			if ( m_iCirculationOfAir >= 0 )
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.CirculationOfAir.Text" ),
										oListMeanHolland.GetField ( m_iCirculationOfAir.ToString () ) );

			if ( m_strBoilerBrand != string.Empty )
			{
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.BoilerBrand.Text" ), m_strBoilerBrand );
			}
			if ( m_strBoilerModel != string.Empty )
			{
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.BoilerModel.Text" ), m_strBoilerModel );
			}

			if ( m_strBurnerBrand != string.Empty )
			{
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.BurnerBrand.Text" ), m_strBurnerBrand );
			}
			if ( m_strBurnerModel != string.Empty )
			{
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.BurnerModel.Text" ), m_strBurnerModel );
			}

			if ( m_strInjectorType != string.Empty )
			{
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.InjectorType.Text" ), m_strInjectorType );
			}
			if ( m_strSerialNumberBoiler != string.Empty )
			{
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.SerialNumberBoiler.Text" ), m_strSerialNumberBoiler );
			}

			if ( m_strBoilerModelType != string.Empty )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.BoilerModelType.Text" ), m_strBoilerModelType );
			if ( m_strSmokeOutletType != string.Empty )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.SmokeOutletType.Text" ), m_strSmokeOutletType );
			if ( m_strBoilerType != string.Empty )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.BoilerType.Text" ), m_strBoilerType );
			if ( m_strNoxEmissionClass != string.Empty )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.NoxEmissionClass.Text" ), m_strNoxEmissionClass );
			if ( m_strNoxEmissionClassGasOther != string.Empty )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.NoxEmissionClassGasOther.Text" ),
										m_strNoxEmissionClassGasOther );
			if ( m_strC3H8 != string.Empty )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.C3H8.Text" ), m_strC3H8 );
			if ( m_strParticleText != string.Empty ) // Emon Allrounder Rußpartikel Text
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.ParticleText.Text" ), m_strParticleText );

			if ( m_dateBoilerInitiation != DateTime.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.BoilerInitiation.Text" ),
										m_dateBoilerInitiation.ToShortDateString () );
			if ( m_dateBurnerInitiation != DateTime.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.BurnerInitiation.Text" ),
										m_dateBurnerInitiation.ToShortDateString () );
			if ( m_dateLastServiceHeatingSystem != DateTime.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.LastServiceHeatingSystem.Text" ),
										m_dateLastServiceHeatingSystem.ToShortDateString () );
			if ( m_dateLastVisitChimneySweeper != DateTime.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.LastVisitChimneySweeper.Text" ),
										m_dateLastVisitChimneySweeper.ToShortDateString () );

			if ( m_fActualPower != float.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.ActualPower.Text" ),
										m_fActualPower.ToString ( "F1" ) + " %" );
			if ( m_fReferencePower != float.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.ReferencePower.Text" ),
										m_fReferencePower.ToString ( "F1" ) + " %" );
			if ( m_fPressureInjection != float.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.PressureInjection.Text" ),
										m_fPressureInjection.ToString ( "F1" ) + " bar" );
			if ( m_fCOAmb != float.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.COAmb.Text" ), m_fCOAmb.ToString ( "F0" ) + " ppm" );
			if ( m_strCOAmbResult != string.Empty )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.COAmbResult.Text" ), m_strCOAmbResult );
			if ( m_fDraft != float.MinValue )
				m_displayInfo.AddLine ( m_rm.GetString ( "Label.Draft.Text" ), m_fDraft.ToString ( strPrecisionPressures ) + " " + m_strPressureUnit );

			if ( m_strRefrigerant.Length > 0 )
			{
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Refrigerant.Text" ), m_strRefrigerant );
			}

			// Luftdruck
			if ( m_fAltitude > -100000 )
			{
				// The stored value is converted to the user's unit, either the altitude unit or
				// millibar when PreferedAltitude is "1"; if the conversion throws, the raw value
				// is shown with the chosen unit's name.
				var oUnit = Units.Altitude;
				if ( oConfig.PreferedAltitude == "1" )
				{
					oUnit = Units.Millibar;
				}

				var fPressureWeather = m_fAltitude;
				try
				{
					fPressureWeather = UnitConv.ISOToUser ( m_fAltitude, oUnit );
				}
				catch
				{
				}

				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.Altitude.Text" ),
										fPressureWeather.ToString ( "F0", NumberFormatInfo.CurrentInfo ) + " " +
										UnitConv.GetName ( oUnit ) );
			}

			// Druckart
			if ( m_iPressureMode >= 0 )
			{
				var strPressureMode = string.Empty;
				// An unrecognised pressure mode still adds the line, with an empty value.
				switch ( m_iPressureMode )
				{
					case PressureMode.PAbs: // Absolutdruck
						strPressureMode = Localize.GetText ( m_rm, "Label.PressureModePAbs.Text" );
						break;
					case PressureMode.PRel: // Differenzdruck
						strPressureMode = Localize.GetText ( m_rm, "Label.PressureModePRel.Text" );
						break;
					default:
						break;
				}
				m_displayInfo.AddLine ( Localize.GetText ( m_rm, "Label.PressureMode.Text" ), strPressureMode );
			}

			m_panelInfo.Controls.Add ( m_displayInfo );

			// Label Bemerkung
			var label2 = new TLabel ( Localize.GetText ( m_rm, "Label.Remark.Text" ), m_displayInfo.Left,
									  m_displayInfo.Bottom + VERTRES );
			label2.Hide ();
			m_panelInfo.Controls.Add ( label2 );

			// TTextbox Bemerkungsfeld
			m_textRemark = new TTextBox ();
			m_textRemark.Multiline = true;
			m_textRemark.WordWrap = true;
			m_textRemark.ScrollBars = ScrollBars.Vertical;
			m_textRemark.Left = label2.Left;
			m_textRemark.Top = label2.Bottom;
			m_textRemark.Width = m_displayInfo.Width;
			m_textRemark.Height = 60;
			// The remark is limited to 250 characters, matching the comment's requirement for
			// SM90.
			m_textRemark.MaxLength = 250; // wichtig, andernfals Plausibilitätsfehler in SM90
			m_textRemark.Text = oMeasurementFields.GetField ( "Remark" );
			// den Cursor ans Ende des Textes im Bemerkungsfeld setzen
			m_textRemark.SelectionStart = m_textRemark.Text.Length;
			m_textRemark.SelectionLength = 0;
			m_textRemark.Hide ();
			m_panelInfo.Controls.Add ( m_textRemark );

			// Anzeige des Eingabeformulars eingeschaltet?
			if ( m_entryInputFields != null )
			{
				m_entryInputFields.Top = VERTRES;
				m_entryInputFields.Left = m_displayInfo.Right + 30;

				GetSummaryFields ();
				ActualizeFields ( this, EventArgs.Empty );
				m_entryInputFields.TextChanged += ActualizeFields;

				m_panelInfo.Controls.Add ( m_entryInputFields );
				m_bActualizingFields = false;
			}

			// Liste der Datensätze
			m_bShowParent = false;

			var label3 = new TLabel ( Localize.GetText ( m_rm, "Label.SingleMeas.Text" ), m_textRemark.Left,
									  m_textRemark.Bottom + 25 );
			label3.Hide ();
			m_panelInfo.Controls.Add ( label3 );

			m_dataParent = new TDataList ();
			m_dataParent.Hide ();
			m_dataParent.MultiSelect = false;
			m_dataParent.HasItalics = false;
			m_dataParent.Top = label3.Bottom + 5;
			m_dataParent.Left = m_textRemark.Left;

			// The column order matters: SubItems[1] is the channels column and SubItems[4] the
			// type column, which the loop below reads and writes by index.
			m_dataParent.AddColumn ( m_rm, "MeasurementID", 0, "MeasurementID", TColumnOrder.Float );
			m_dataParent.AddColumn ( m_rm, "Channels", -30, "SystemIDShown", TColumnOrder.String );
			m_dataParent.AddColumn ( m_rm, "MeasureTime", -30, "MeasureTime", TColumnOrder.Date, TDateFormat.DateTime );
			m_dataParent.AddColumn ( m_rm, "EndTime", -30, "EndTime", TColumnOrder.Date, TDateFormat.DateTime );
			m_dataParent.AddColumn ( m_rm, "MeasureType", 0, "Type", TColumnOrder.String, oNames );

			((TDataList)m_dataParent).viewEvent += OnViewSingleClick;

			m_panelInfo.Controls.Add ( m_dataParent );

			//mit der Diagnose der BUILT-IN Komponenten
			if ( IsEmonType () )
			{
				//Besonderheit zeitlich gruppierte Messungen
				string strSQLGroup = "SELECT Measurement.MeasurementID, System.SystemIDShown, Measurement.MeasureTime, Measurement.EndTime, Measurement.Type FROM System, Measurement WHERE System.SystemID = Measurement.SystemID AND Measurement.ParentID = '" + ( m_strActualMeasurementID ?? string.Empty ).Replace ( "'", "''" ) + "'";

				m_dataParent.DataSet = m_database.FillDataSet ( strSQLGroup );

				if ( m_dataParent.Items.Count > 0 )
				{
					m_bShowParent = true;
					for ( var iCaseIndex = 0; iCaseIndex < m_dataParent.Items.Count; iCaseIndex++ )
					{
						var strTypes = m_dataParent.Items[iCaseIndex].SubItems[4].Text;

						// For children whose translated type equals the name of type "350", the
						// channels column is overwritten with that same name.
						if ( strTypes == oNames.GetField ( "350" ) )
							// hier werden nur FremdmessGeräte benutzt, die im Beiwert und im Protokoll auftauchen
							//um die ursprünglichen MessGeräte mit der Seriennummer unterscheiden zu können
							m_dataParent.Items[iCaseIndex].SubItems[1].Text = oNames.GetField ( "350" );
					}
				}
			}

			// Datenblatt, Eingabefelder, Anlagenbasismessung mit Diagnose
			m_arrayTabPages.Clear ();

			// Datenblatt und leeres Eingabeformular
			// neben dem Datenblatt werden weitere Datenblätter aus der Datenbank (Tabelle) entnommen
			if ( oConfig.IsDataSheet )
			{
				var oForm = new TabPageDataSheet ( m_database, m_rm, m_strSystemID, m_programType );
				m_tabControlData.Tabs.Add ( oForm );
				oForm.Init ();
				oForm.DataEntryChanged += OnDataEntryChanged;
				m_arrayTabPages.Add ( oForm );
			}

			// Eingabeformular Informatiionen zum Eingabeformular: Name, Kundeninformation, Typ, Seriennummer, Software-Version des MessInstrumentes
			if ( IsEmonType () || m_programType == ProgramType.VarioPlus && oConfig.HasDataEntry )
			{
				var oForm = new TabPageDataEntry ( m_database, m_rm, m_programType, m_strActualMeasurementID,
												   m_strSerialNumber, m_timeStart );
				m_tabControlData.Tabs.Add ( oForm );
				oForm.Init ();
				oForm.DataEntryChanged += OnDataEntryChanged;

				// Bericht Drucken und Speichern
				oForm.ButtonPDFReport.Click += OnSavePDF;
				// Bericht ansehen
				oForm.ButtonPreviewReport.Click += OnPreview;
				oForm.ButtonPrintReport.Click += OnPrint;

				m_arrayTabPages.Add ( oForm );

				// Emon types also get the basis-analysis tab, which receives the start and end
				// times before Init and may ask for charts and report progress; the diagnosis tab
				// is skipped when the location's LCID is 1036.
				if ( IsEmonType () ) // Zeitlich gruppierte Messungen
				{
					// Basismessung in der Anlagendiagnose
					var oFormBasis = new TabPageBasisAnalysis ( m_database, m_rm, m_programType,
																m_strActualMeasurementID, m_iType,
																m_strSerialNumber, m_timeStart, m_dataTable );
					m_tabControlData.Tabs.Add ( oFormBasis );
					oFormBasis.TimeStart = m_timeStart;
					oFormBasis.TimeEnd = m_timeEnd;
					oFormBasis.Init ();
					oFormBasis.ChartNeeded += OnChartNeeded;
					oFormBasis.Progress += OnProgress;

					m_arrayTabPages.Add ( oFormBasis );

					// Anlagendiagnose
					if ( Localize.Location.LCID != 1036 )
					{
						var oFormDiagnosis = new TabPageDiagnosis ( m_database, m_rm, m_strActualMeasurementID, m_iType,
																	m_strSerialNumber, m_timeStart );
						m_tabControlData.Tabs.Add ( oFormDiagnosis );
						oFormDiagnosis.Init ();

						m_arrayTabPages.Add ( oFormDiagnosis );
					}
				}
				else // sonst
				{
					// For non-Emon types the data-entry tab is instead given the shown name of the
					// system the measurement belongs to.
					var oHeatingSystem = new HeatingSystem ( m_database );
					var oList = oHeatingSystem.GetSystemDetails ( m_strSystemID, false );
					oForm.HeatingSystemName = oList.GetField ( "SystemIDShown" );
				}
			}

			// Sizing is done once directly and then on every later resize of the module panel.
			OnResize ( this, null );
			m_modulPanel.Resize += OnResize;

			m_tabControlData.SelectedTabChanged += OnSelectedTabChanged;

			m_tabControlData.Show ();

			// With no printer installed, every print and preview button that exists is disabled;
			// the null checks cover the buttons that TPM or a single-row measurement never
			// created.
			if ( PrinterSettings.InstalledPrinters.Count == 0 )
			{
				if ( m_buttonPrintInfo != null )
				{
					m_buttonPrintInfo.Enabled = false;
				}

				if ( m_buttonPrintGraphics != null )
				{
					m_buttonPrintGraphics.Enabled = false;
				}

				if ( m_buttonPrintTable != null )
				{
					m_buttonPrintTable.Enabled = false;
				}
				if ( m_buttonPreviewInfo != null )
				{
					m_buttonPreviewInfo.Enabled = false;
				}

				if ( m_buttonPreviewGraphics != null )
				{
					m_buttonPreviewGraphics.Enabled = false;
				}

				if ( m_buttonPreviewTable != null )
				{
					m_buttonPreviewTable.Enabled = false;
				}
			}

			// The wait box is removed only after all tabs are built, so it stays visible during
			// the whole preparation of large protocols.
			if ( oInfoBoxWait != null )
			{
				oTab.TabPage.Controls.Remove ( oInfoBoxWait );
				oInfoBoxWait = null;
			}

			panel.ResumeLayout ();
			// Called unconditionally with -1 and false after layout resumes, whether or not any
			// progress was reported before.
			OnProgress ( -1, 100, false );

			//erst beim Verlassen von der Schleife sind die Werte gültig
			if ( m_bShowParent )
			{
				label3.Show ();
				m_dataParent.Show ();
			}
			//unabhängig von der Verzweigung alles einblenden
			label2.Show ();
			m_textRemark.Show ();
			m_textRemark.Focus ();

			Cursor.Current = Cursors.Default;

			return 0;
		}
	}
}
