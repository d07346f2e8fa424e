/*
 * Shows log entries in a grid on a tab page, with a PDF button below it. Init must run before
 * anything else, because it builds the grid and its backing DataTable, which OnResize and
 * AddNewLog both use. AddNewLog turns each log into three text values and appends them as a row to
 * the table, and the grid shows the row through its data binding. Each resize places the grid at
 * the top of the page and the button in a strip below it.
 */
#region Using Directives

using System;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using ModulInterface = Obbera.Modul;

using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.Misc;

#endregion

namespace Obbera.Modul.Obbera350.TabPages350Parallel {
	/// <summary>
	/// The Protocol Page
	/// </summary>
	internal class TabPageProtocol : TabPageObbera350Parallel {

		#region defines

		/// <summary>
		/// Positions of the columns in the order CreateProtocolGrid adds them. They index both
		/// DataRow values and grid band columns, so they must follow that order.
		/// </summary>
		const int m_iColDateTime = 0;
		const int m_iColType = 1;
		const int m_iColText = 2;

		#endregion
		
		#region private member

		/// <summary>
		/// Supplies the localized column headers and the PDF button's resources.
		/// </summary>
		private ResourceManager	m_rm;										// stores Instance of the Resource manager for the derived user control
		private ProgramType m_programType;									// stores the type of the program
		private Database m_database;										// Instance of the database with all database tables and functions

		private UltraGrid m_ultraGridProtocol;
		private DataTable m_dataTableProtocol;
		TButtonX m_buttonPDF;

		#endregion

		/// <summary>
		/// Constructor TabPageProtocol
		/// </summary>
		/// <param name="rm"></param>
		/// <param name="programType"></param>
		/// <param name="database"></param>
		public TabPageProtocol(ResourceManager rm, ProgramType programType, Database database) {
			m_rm = rm;
			this.m_programType = programType;
			this.m_database = database;
			Tag = "Protocol";
		}

		/// <summary>
		/// Inits the tabpage
		/// </summary>
		/// <param name="configObbera350Parallel"></param>
		public override void Init(ConfigObbera350Parallel configObbera350Parallel) {
			// Add Controls
			TabPage.AutoScroll = true;
			// The grid and table are created before the resize handler first runs, since OnResize
			// reads the grid's size and position.
			CreateProtocolGrid();

			m_buttonPDF				= new TButtonX(m_rm, "PDF");
			m_buttonPDF.Click		+= new EventHandler(OnButtonPDFClicked);
			TabPage.Controls.Add(m_buttonPDF);
			
			// The handler is attached for later size changes and then called once, so the controls
			// are placed at the page's current size.
			TabPage.Resize			+= new EventHandler(this.OnResize);
			OnResize(this, EventArgs.Empty);
		}

		private void OnResize(object sender, EventArgs e) {

			m_ultraGridProtocol.Left = 0;
			m_ultraGridProtocol.Top = 0;
			m_ultraGridProtocol.Width = TabPage.Width;
			// A 50 px strip is left for the button. For example, a 400 px high page gives a 350 px
			// grid and puts the button at Top 360.
			m_ultraGridProtocol.Height = TabPage.Height - 50;

			m_buttonPDF.Left = 10;
			m_buttonPDF.Top = m_ultraGridProtocol.Bottom + 10;
		}

		public override void SetConnection(bool bConnected) {
			base.SetConnection(bConnected);
		}

		#region public functions

		/// <summary>
		/// Adds a new Row to the Protocol Grid
		/// </summary>
		/// <param name="log"></param>
		public override void AddNewLog(Log log) {
			// Every value is stored as a string because all three columns are typed string.
			// Sorting by a header click therefore compares text, not times.
			DataRow row = m_dataTableProtocol.NewRow();
			// "G" is the general date/long time pattern of the current culture, so the shown text
			// depends on the user's regional settings.
			row[m_iColDateTime] = log.Time.ToString("G");
			row[m_iColType] = log.LogState.ToString();
			row[m_iColText] = log.Message;
			// Adding the row to the bound table makes it appear in the grid at once.
			m_dataTableProtocol.Rows.Add(row);
		}

		#endregion

		#region private functions

		/// <summary>
		/// Creates the grid with the protocol
		/// </summary>
		private void CreateProtocolGrid() {
			m_ultraGridProtocol = new UltraGrid();
			// The last column, the message text, stretches over the width left after the two fixed
			// 150 px columns.
			m_ultraGridProtocol.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;
			m_ultraGridProtocol.DisplayLayout.Appearance.BackColor = Color.Transparent;
			m_ultraGridProtocol.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2010;
			m_ultraGridProtocol.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
			m_ultraGridProtocol.DisplayLayout.BorderStyle = UIElementBorderStyle.None;
			m_ultraGridProtocol.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
			m_ultraGridProtocol.DisplayLayout.MaxColScrollRegions = 1;
			m_ultraGridProtocol.DisplayLayout.MaxRowScrollRegions = 1;
			m_ultraGridProtocol.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
			m_ultraGridProtocol.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
			m_ultraGridProtocol.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;
			
			Infragistics.Win.Appearance appearanceCellStandard = new Infragistics.Win.Appearance();
			appearanceCellStandard.BorderColor = Color.Silver;
			appearanceCellStandard.TextTrimming = TextTrimming.EllipsisCharacter;
			m_ultraGridProtocol.DisplayLayout.Override.CellAppearance = appearanceCellStandard;
			m_ultraGridProtocol.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
			m_ultraGridProtocol.DisplayLayout.Override.CellPadding = 0;

			ColorScheme cs = ColorScheme.Instance;
			Infragistics.Win.Appearance appearanceHeader = new Infragistics.Win.Appearance();
			appearanceHeader.BackColor = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			appearanceHeader.BackColor2 = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
			appearanceHeader.BackGradientAlignment = GradientAlignment.Element;
			appearanceHeader.BackGradientStyle = GradientStyle.VerticalWithGlassTop50;
			appearanceHeader.ForeColor = Color.Black;
			appearanceHeader.TextHAlign = HAlign.Left;
			appearanceHeader.ThemedElementAlpha = Alpha.Transparent;
			m_ultraGridProtocol.DisplayLayout.Override.HeaderAppearance = appearanceHeader;
			m_ultraGridProtocol.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
			
			m_ultraGridProtocol.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
			// Every row deletion started from the grid is cancelled, so rows are only ever
			// appended through AddNewLog.
			m_ultraGridProtocol.BeforeRowsDeleted += delegate(object sender, BeforeRowsDeletedEventArgs e) {
				e.Cancel = true;
			};
		
			
			// DataTable
			m_dataTableProtocol = new DataTable("Protocol");
			// Header names come from resources and change with the language, so code reaches the
			// columns by index rather than by name.
			m_dataTableProtocol.Columns.Add(Localize.GetText(m_rm, "Column.DateTime.Text"), typeof(string));
			m_dataTableProtocol.Columns.Add(Localize.GetText(m_rm, "Column.LogType.Text"), typeof(string));
			m_dataTableProtocol.Columns.Add(Localize.GetText(m_rm, "Column.LogText.Text"), typeof(string));
			m_ultraGridProtocol.DataSource = m_dataTableProtocol;
			TabPage.Controls.Add(m_ultraGridProtocol);

			// The band columns exist only after DataSource has been set, so the widths must be
			// assigned after the binding.
			m_ultraGridProtocol.DisplayLayout.Bands[0].Columns[m_iColDateTime].Width = 150;
			m_ultraGridProtocol.DisplayLayout.Bands[0].Columns[m_iColType].Width = 150;

		}

		/// <summary>
		/// The Event Handler for Button PDF clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnButtonPDFClicked(object sender, EventArgs e) {
		}

		#endregion
	}
}
