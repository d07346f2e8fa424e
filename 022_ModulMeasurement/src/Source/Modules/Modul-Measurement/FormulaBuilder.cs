using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using ElnoRex;
using Obbera.UI.Errors;
using DalmeRex;
using DB = DalmeRex;
using Obbera.Module.Measurement.Formula;

namespace Obbera.Modul.Measurement
{
	using UI = Obbera.UI;
	/// <summary>
	/// Modul for calculating user defined additional columns with formulas.
	/// </summary>
	public class FormulaBuilder : Obbera.Modul.Interface
	{
		private const int			ERROR_DELETE_FORMULA_COLUMN	= 18036;
		private const int			ERROR_TEST_FORMULA			= 18037;
		private const int			ERROR_SAVE_ERROR_FORMULA	= 18038;
		private const int			ERROR_MISSING_BRACKET		= 18041;
		private const int			ERROR_UNKNOWN_COLUMN		= 18042;
		private const int			ERROR_ONLY_ONE_COLUMN		= 18043;

		private ResourceManager		m_rm;
        private Panel				m_modulPanel;
        private ProgramType			m_programType;
        private DB.Database			m_database;
        private int					m_iMeasureType = -1;
		private string				m_strType = "";
		private string				m_strColumn = "";

		private Panel				m_panelSelectColumn;
		private Label				m_labelSelectColumn;
		private UI.Controls.TRadioButton		m_radioNewColumn;
		private UI.Controls.TRadioButton		m_radioAvailColumn;
		private UI.Controls.TRadioButton		m_radioDeleteColumn;
		private TextBox				m_textNewColumn;
		private ListBox				m_listAddColumns;
		private UI.Controls.TButtonX			m_buttonNextSelectColumn;
		private UI.Controls.TButtonX			m_buttonCancelSelectColumn;
		private UI.Controls.TButtonX			m_buttonHelpSelectColumn;

		private Panel				m_panelColumns;
		private Label				m_labelColumns;
		private UI.Controls.TRadioButton		m_radioStandardColumns;
		private UI.Controls.TRadioButton		m_radioMeasColumns;
		private UI.Controls.TDataList			m_dataList;
		private UI.Controls.TButtonX			m_buttonNextColumns;
		private UI.Controls.TButtonX			m_buttonCancelColumns;
		private UI.Controls.TButtonX			m_buttonHelpColumns;

		private Panel				m_panelFormula;
		private Label				m_labelFormula;
		private FormulaEditor			m_textFormula;
		private NumericUpDown		m_updownDigits;
		private Label				m_labelFormulaColumns;
		private Label				m_labelAccuracy;
		private Label				m_labelDigits;
		private ListBox				m_listFormulaColumns;
		private UI.Controls.TButtonX			m_buttonTestFormula;
		private UI.Controls.TButtonX			m_buttonSaveFormula;
		private UI.Controls.TButtonX			m_buttonCancelFormula;
		private UI.Controls.TButtonX			m_buttonHelpFormula;

		/// <summary>
		/// Constructor
		/// </summary>
		public FormulaBuilder() : base()
		{
			m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement" , this.GetType().Assembly);
		}

		#region interface implementation

		/// <summary>
		/// this modul shows only if it has rights and the program type is PDA with Obbera350, Obbera330 or Obbera350 2010 instrument.
		/// </summary>
		/// <param name="programType">program type</param>
		/// <param name="userRights">rights of the current user</param>
		/// <param name="config">config</param>
		/// <returns>true: the modul can be shown else false.</returns>
		public override bool ShowModul(ProgramType programType, UserRights userRights, DB.Config config)
		{
			if ((userRights & UserRights.Write) == 0)
			{
				return false;
			}
			m_programType	= programType;
			return ((programType == ProgramType.PDA) &&
					(config.IsObbera350 || config.IsObbera330 || config.IsObbera350_2010));
		}

		/// <summary>
		/// Get name of the modul for category.
		/// For instance: <c>return Localize.GetText(m_rm, "CategoryMeasureTypes");</c>
		/// </summary>
		/// <returns>string with name of the modul.</returns>
		public override string GetCategory()
		{
			return Localize.GetText(m_rm, "CategoryMeasureTypes");
		}
		/// <summary>
		/// Get name of the modul.
		/// For instance: <c>return Localize.GetText(m_rm, "NameFormulaBuilder");</c>
		/// </summary>
		/// <returns>string with name of the modul.</returns>
		public override string GetName()
		{
			return Localize.GetText(m_rm, "NameFormulaBuilder");
		}
		/// <summary>
		/// Get index of the modul for sorting.
		/// It should be between 1000 an 9999.
		/// 1000-1999: Modules for category "System"
		/// 2000-2999: Modules for category "Measurement Types"
		/// 3000-3999: Modules for category "Measurement"
		/// 4000-4999: Modules for category "Report"
		/// 5000-5999: Modules for category "Customer"
		/// 6000-6999: Modules for category "Translation"
		/// </summary>
		/// <returns>index of the modul</returns>
		public override int GetIndex()
		{
			return 2020;
		}
		/// <summary>
		/// Getting a Bitmap for the modul
		/// </summary>
		/// <returns>Bitmap for the modul</returns>
		public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject("FormulaBuilder32");
		}

		/// <summary>
		/// Set the measure type which should be used.
		/// -1: no type selected, the modul should be disabled
		/// -2: multiple types selected, the modul should be disabled
		/// Call OnModulStateChanged function, if enable state was changed!
		/// </summary>
		/// <param name="iMeasureType">actual selected type</param>
		public override void SetActualMeasureType(int iMeasureType)
		{
			bool	bOldEnable	= IsEnabled();
			bool	bEnable		= (iMeasureType >= 0);
						
			m_iMeasureType	= iMeasureType;
				
			if (bOldEnable != bEnable)
			{
				OnModulStateChanged(bEnable);
			}
		}

		/// <summary>
		/// Getting the enable state of the modul
		/// </summary>
		/// <returns>true: modul should be enabled; else false</returns>
		public override bool IsEnabled()
		{
			return (m_iMeasureType >= 0);
		}

		/// <summary>
		/// The modul will be activated if it is selected in the modul navigation
		/// </summary>
		/// <param name="panel">panel, in which the modul shows its contents</param>
		/// <param name="database">database with additional columns</param>
		/// <returns>the linking modul (>0) or an errorcode (generated with MakeModulErrorCode()</returns>
		public override int Activate(Panel panel, Database database)
		{
			m_strType		= "";
			m_strColumn		= "";

			m_database		= database;
			
			// get the measure type name
            FieldList measTypes = MeasureTypes.TranslateNames(m_database, m_programType);
                for (int i = 0; i < measTypes.Count; i++)
                {
                    if (measTypes.GetFieldName(i) == m_iMeasureType.ToString())
                    {
                        m_strType = measTypes.GetField(i);
                        break;
                    }
                }

			// clear the display area
			panel.SuspendLayout();
			m_modulPanel	= panel;

			OnModulHeader(Localize.GetText(m_rm, "HeaderFormulaBuilder") + " (" + m_strType + ")");

			// fill the panel with select column content
			FillPanelSelectColumn();
			// fill the panel with columns content
			FillPanelColumns();
			// fill the panel with formula content
			FillPanelFormula();
			
			// force resizing to display the general content
			OnResize(this, null);

			m_modulPanel.Resize += new EventHandler(OnResize);

			// show panel select column
			m_panelSelectColumn.Show();

			// force activating the NEXT button for the general status
			OnNextTypeClicked(this, EventArgs.Empty);

			panel.ResumeLayout();

			return 0;
		}
		
		/// <summary>
		/// code to deactivate the actual modul, call before activating a other modul.
		/// Use this code to free resources like memory or to save a inputted value in the database.
		/// </summary>
		/// <returns>false: a error occured (for instance enties are missing)</returns>
		public override bool Deactivate()
		{
			m_modulPanel.Resize -= new EventHandler(OnResize);
			m_modulPanel.Controls.Clear();

			m_panelColumns.Dispose();
			m_panelFormula.Dispose();

			m_panelColumns = null;
			m_panelFormula = null;

			return true;
		}

		#endregion

		#region setup panel

		private void OnResize(Object sender, EventArgs e)
		{
			m_panelSelectColumn.Left	= 5;
			m_panelSelectColumn.Top		= 10;
			m_panelSelectColumn.Width	= m_modulPanel.Width - 10;
			m_panelSelectColumn.Height	= m_modulPanel.Height - m_panelSelectColumn.Top - 10;
			// button position
			m_buttonNextSelectColumn.Left	= 5;
			m_buttonNextSelectColumn.Top	= m_panelSelectColumn.Height - m_buttonNextSelectColumn.Height - 8;
			m_buttonCancelSelectColumn.Left	= m_buttonNextSelectColumn.Right  + 15;
			m_buttonCancelSelectColumn.Top	= m_buttonNextSelectColumn.Top;
			m_buttonHelpSelectColumn.Left	= m_buttonCancelSelectColumn.Right + 15;
			m_buttonHelpSelectColumn.Top	= m_buttonNextSelectColumn.Top;

			m_panelColumns.Bounds	= m_panelSelectColumn.Bounds;
			// button position
			m_buttonNextColumns.Bounds   = m_buttonNextSelectColumn.Bounds;
			m_buttonCancelColumns.Bounds = m_buttonCancelSelectColumn.Bounds;
			m_buttonHelpColumns.Bounds   = m_buttonHelpSelectColumn.Bounds;
			// list width
			m_dataList.Width	= m_panelSelectColumn.Width - 16;
			m_dataList.Height	= m_buttonNextSelectColumn.Top - m_dataList.Top - 30;

			m_panelFormula.Bounds			= m_panelSelectColumn.Bounds;
			m_textFormula.Width				= m_panelSelectColumn.Width - 200;
			m_labelFormulaColumns.Left		= m_textFormula.Right + 15;
			m_listFormulaColumns.Left		= m_labelFormulaColumns.Left;
			m_listFormulaColumns.Height		= m_panelFormula.Height - 90;
			m_updownDigits.Top				= m_listFormulaColumns.Bottom - m_updownDigits.Height;
			m_labelDigits.Top				= m_updownDigits.Top + 2;
			m_labelAccuracy.Top				= m_updownDigits.Top - 10 - m_labelAccuracy.Height;
			m_textFormula.Height			= m_labelAccuracy.Top - m_textFormula.Top - 20;
			// button position
			m_buttonTestFormula.Bounds	= m_buttonNextSelectColumn.Bounds;
			m_buttonSaveFormula.Top		= m_buttonTestFormula.Top;
			m_buttonSaveFormula.Left	= m_buttonTestFormula.Right + 15;
			m_buttonCancelFormula.Top	= m_buttonTestFormula.Top;
			m_buttonCancelFormula.Left	= m_buttonSaveFormula.Right + 15;
			m_buttonHelpFormula.Top		= m_buttonTestFormula.Top;
			m_buttonHelpFormula.Left	= m_buttonCancelFormula.Right + 15;
		}

		private void FillPanelSelectColumn()
		{
			m_panelSelectColumn			= new Panel();
			m_panelSelectColumn.Hide();
			// add label
			m_labelSelectColumn			= new UI.Controls.TLabel(Localize.GetText(m_rm, "Label.SelectAddColumn.Text"), 5, 5);
			m_panelSelectColumn.Controls.Add(m_labelSelectColumn);
			// add radio button for new column
			m_radioNewColumn			= new UI.Controls.TRadioButton();
			m_radioNewColumn.Left		= m_labelSelectColumn.Left;
			m_radioNewColumn.Top		= m_labelSelectColumn.Bottom + 15;
			m_radioNewColumn.Width		= 400;
			m_radioNewColumn.Text		= Localize.GetText(m_rm, "Radio.NewColumn.Text");
			m_radioNewColumn.CheckedChanged += new EventHandler(OnRadioColumnChanged);
			m_panelSelectColumn.Controls.Add(m_radioNewColumn);
			// add new column text
			m_textNewColumn				= new UI.Controls.TTextBox();
			m_textNewColumn.Width		= 150;
			m_textNewColumn.Left		= 30;
			m_textNewColumn.Top			= m_radioNewColumn.Bottom + 10;
			m_panelSelectColumn.Controls.Add(m_textNewColumn);
			// add radio button for avel. columns
			m_radioAvailColumn			= new UI.Controls.TRadioButton();
			m_radioAvailColumn.Left		= m_labelSelectColumn.Left;
			m_radioAvailColumn.Top		= m_textNewColumn.Bottom + 10;
			m_radioAvailColumn.Width	= 400;
			m_radioAvailColumn.Text		= Localize.GetText(m_rm, "Radio.AvailColumn.Text");
			m_radioAvailColumn.CheckedChanged += new EventHandler(OnRadioColumnChanged);
			m_panelSelectColumn.Controls.Add(m_radioAvailColumn);
			// add radio buttons for del. columns
			m_radioDeleteColumn			= new UI.Controls.TRadioButton();
			m_radioDeleteColumn.Left	= m_labelSelectColumn.Left;
			m_radioDeleteColumn.Top		= m_radioAvailColumn.Bottom + 10;
			m_radioDeleteColumn.Width	= 400;
			m_radioDeleteColumn.Text	= Localize.GetText(m_rm, "Radio.DeleteColumn.Text");
			m_radioDeleteColumn.CheckedChanged += new EventHandler(OnRadioColumnChanged);
			m_panelSelectColumn.Controls.Add(m_radioDeleteColumn);
			// list for Avail./Del. Columns
			m_listAddColumns			= new ListBox();
			m_listAddColumns.Left		= 30;
			m_listAddColumns.Top		= m_radioDeleteColumn.Bottom + 10;
			m_listAddColumns.Width		= 150;
			m_listAddColumns.Height		= 150;
			m_panelSelectColumn.Controls.Add(m_listAddColumns);

			// add next button
			m_buttonNextSelectColumn	= new UI.Controls.TButtonX(m_rm, "Next");
			m_buttonNextSelectColumn.Click += new EventHandler(OnNextSelectColumnClicked);
			m_panelSelectColumn.Controls.Add(m_buttonNextSelectColumn);
			// add cancel button
			m_buttonCancelSelectColumn	= new UI.Controls.TButtonX(m_rm, "Cancel");
			m_panelSelectColumn.Controls.Add(m_buttonCancelSelectColumn);
			m_buttonCancelSelectColumn.Click += new EventHandler(OnCancelClicked);
			// add help button
			m_buttonHelpSelectColumn	= new UI.Controls.TButtonX(m_rm, "Help");
			m_panelSelectColumn.Controls.Add(m_buttonHelpSelectColumn);
			m_buttonHelpSelectColumn.Click += new EventHandler(OnHelpClicked);

			// set initial values
			m_radioNewColumn.Checked	= true;

			// add event to check if next button is enabled
			m_textNewColumn.TextChanged  += new EventHandler(OnNextSelectColumnEnable);

			m_modulPanel.Controls.Add(m_panelSelectColumn);
		}

		private void FillPanelColumns()
		{
			m_panelColumns			= new Panel();
			m_panelColumns.Hide();

			m_labelColumns			= new UI.Controls.TLabel();
			m_labelColumns.Text		= Localize.GetText(m_rm, "Label.SelectColumns.Text");
			m_labelColumns.Left		= 5;
			m_labelColumns.Top		= 5;
			m_panelColumns.Controls.Add(m_labelColumns);

			// add radio buttons for standard columns
			m_radioStandardColumns			= new UI.Controls.TRadioButton();
			m_radioStandardColumns.Left		= m_labelSelectColumn.Left;
			m_radioStandardColumns.Top		= m_labelColumns.Bottom + 15;
			m_radioStandardColumns.Width	= 400;
			m_radioStandardColumns.Text		= Localize.GetText(m_rm, "Radio.StandardColumns.Text");
			m_radioStandardColumns.Checked	= true;
			m_radioStandardColumns.CheckedChanged += new EventHandler(OnRadioAvailColumnsChanged);
			m_panelColumns.Controls.Add(m_radioStandardColumns);
			// add radio buttons for user defined columns
			m_radioMeasColumns			= new UI.Controls.TRadioButton();
			m_radioMeasColumns.Left		= m_labelSelectColumn.Left;
			m_radioMeasColumns.Top		= m_radioStandardColumns.Bottom + 10;
			m_radioMeasColumns.Width	= 400;
			m_radioMeasColumns.Text		= Localize.GetText(m_rm, "Radio.MeasColumns.Text");
			m_radioMeasColumns.CheckedChanged += new EventHandler(OnRadioAvailColumnsChanged);
			m_panelColumns.Controls.Add(m_radioMeasColumns);

			Config config = new Config(m_database);
			// data list for all measurements
			m_dataList				= new UI.Controls.TDataList();
			m_dataList.Enabled		= false;
			m_dataList.Preferences	= config.getValueLongMachine("TDataList.FormulaBuilder", "");
			m_dataList.Left			= m_labelSelectColumn.Left;
			m_dataList.Top			= m_radioMeasColumns.Bottom + 10;
			m_dataList.AddColumn(m_rm, "MeasurementID", 0, "MeasurementID", UI.Controls.TColumnOrder.Fix);
			m_dataList.AddColumn(m_rm, "CustomerID", 0, "System.CustomerID", UI.Controls.TColumnOrder.Fix);
			m_dataList.AddColumn(m_rm, (m_programType == ProgramType.PDA) ? "Plant" : "LastName", -15, "LastName", UI.Controls.TColumnOrder.Start);
			m_dataList.AddColumn(m_rm, "FirstName", 0, "FirstName", UI.Controls.TColumnOrder.Start);
			if (m_programType == ProgramType.PDA)
			{
				m_dataList.AddColumn(m_rm, "SystemID", 0, "Measurement.SystemID", UI.Controls.TColumnOrder.Start);
				m_dataList.AddColumn(m_rm, "Identifier", -15, "Identifier", UI.Controls.TColumnOrder.Start);
			}
			else
			{
				m_dataList.AddColumn(m_rm, "SystemID", -15, "Measurement.SystemID", UI.Controls.TColumnOrder.Start);
				m_dataList.AddColumn(m_rm, "Identifier", -15, "Identifier", UI.Controls.TColumnOrder.Start);
			}
			m_dataList.AddColumn(m_rm, "Street", 0, "Street", UI.Controls.TColumnOrder.Start);
			if (Address.IsZIPBeforeCity())
			{
				m_dataList.AddColumn(m_rm, "ZIPCode", 0, "ZIPCode", UI.Controls.TColumnOrder.Start);
				m_dataList.AddColumn(m_rm, "City", 0, "City", UI.Controls.TColumnOrder.Start);
			}
			else
			{
				m_dataList.AddColumn(m_rm, "City", 0, "City", UI.Controls.TColumnOrder.Start);
				m_dataList.AddColumn(m_rm, "ZIPCode", 0, "ZIPCode", UI.Controls.TColumnOrder.Start);
			}
			m_dataList.AddColumn(m_rm, "MeasureTime", -20, "MeasureTime", UI.Controls.TColumnOrder.End, UI.Controls.TDateFormat.DateTime);
			m_dataList.AddColumn(m_rm, "Remark", -30, "Remark", UI.Controls.TColumnOrder.Start);
			m_dataList.OrderColumn	 = "MeasureTime";
			m_panelColumns.Controls.Add(m_dataList);

			// add next button
			m_buttonNextColumns		= new UI.Controls.TButtonX(m_rm, "Next");
			m_buttonNextColumns.Click += new EventHandler(OnNextColumnsClicked);
			m_panelColumns.Controls.Add(m_buttonNextColumns);
			// add cancel button
			m_buttonCancelColumns	= new UI.Controls.TButtonX(m_rm, "Cancel");
			m_panelColumns.Controls.Add(m_buttonCancelColumns);
			m_buttonCancelColumns.Click += new EventHandler(OnCancelClicked);
			// add help button
			m_buttonHelpColumns		= new UI.Controls.TButtonX(m_rm, "Help");
			m_panelColumns.Controls.Add(m_buttonHelpColumns);
			m_buttonHelpColumns.Click += new EventHandler(OnHelpClicked);

			m_modulPanel.Controls.Add(m_panelColumns);
		}

		private void FillPanelFormula()
		{
			m_panelFormula			= new Panel();
			m_panelFormula.Hide();

			m_labelFormula			= new UI.Controls.TLabel("",5 ,5);
			m_panelFormula.Controls.Add(m_labelFormula);

			m_textFormula			= new FormulaEditor();
			m_textFormula.Multiline	= true;
			m_textFormula.Top		= m_labelFormula.Bottom + 10;
			m_textFormula.Left		= m_labelFormula.Left;
			m_textFormula.Width		= 400;
			m_textFormula.Height	= 150;
			m_panelFormula.Controls.Add(m_textFormula);

			m_labelAccuracy			= new UI.Controls.TLabel(Localize.GetText(m_rm, "Label.Accuracy.Text"), m_labelFormula.Left, m_textFormula.Bottom + 20);
			m_panelFormula.Controls.Add(m_labelAccuracy);
			
			m_updownDigits			= new UI.Controls.TNumericUpDown();
			m_updownDigits.Top		= m_labelAccuracy.Bottom + 10;
			m_updownDigits.Left		= m_labelFormula.Left;
			m_updownDigits.Width	= 50;
			m_updownDigits.Minimum	= 0;
			m_updownDigits.Maximum	= 9;
			m_panelFormula.Controls.Add(m_updownDigits);

			m_labelDigits			= new UI.Controls.TLabel(Localize.GetText(m_rm, "Label.Digits.Text"), m_updownDigits.Right + 5, m_updownDigits.Top + 2);
			m_panelFormula.Controls.Add(m_labelDigits);

			m_labelFormulaColumns			= new UI.Controls.TLabel(Localize.GetText(m_rm, "Label.AvailableColumns.Text"), m_textFormula.Right + 15, m_labelFormula.Top);
			m_panelFormula.Controls.Add(m_labelFormulaColumns);

			m_listFormulaColumns			= new ListBox();
			m_listFormulaColumns.IntegralHeight	= false;
			m_listFormulaColumns.Top		= m_textFormula.Top;
			m_listFormulaColumns.Width		= 160;
			m_listFormulaColumns.Height		= m_updownDigits.Bottom - m_listFormulaColumns.Top;
			m_listFormulaColumns.DoubleClick += new EventHandler(OnFormulaColumnClicked);
			m_panelFormula.Controls.Add(m_listFormulaColumns);

			// add test button
			m_buttonTestFormula		= new UI.Controls.TButtonX(m_rm, "TestFormula");
			m_buttonTestFormula.Click += new EventHandler(OnTestFormulaClicked);
			m_panelFormula.Controls.Add(m_buttonTestFormula);
			// add save button
			m_buttonSaveFormula		= new UI.Controls.TButtonX(m_rm, "SaveFormula");
			m_buttonSaveFormula.Click += new EventHandler(OnSaveFormulaClicked);
			m_panelFormula.Controls.Add(m_buttonSaveFormula);
			// add cancel button
			m_buttonCancelFormula	= new UI.Controls.TButtonX(m_rm, "Cancel");
			m_buttonCancelFormula.Click += new EventHandler(OnCancelClicked);
			m_panelFormula.Controls.Add(m_buttonCancelFormula);
			// add help button
			m_buttonHelpFormula		= new UI.Controls.TButtonX(m_rm, "Help");
			m_buttonHelpFormula.Click += new EventHandler(OnHelpClicked);
			m_panelFormula.Controls.Add(m_buttonHelpFormula);

			m_modulPanel.Controls.Add(m_panelFormula);
		}
		#endregion

		#region select new Column

		private void OnCancelClicked(Object sender, EventArgs e)
		{
			// modul to link to
			OnLinkModul(ModulIndex.MeasureType);
		}

		private void OnNextTypeClicked(Object sender, EventArgs e)
		{
			// update list of columns for this type
			DB.Config config = new Config(m_database);
			
			string[] addColumns = config.GetAdditionalColumns(m_iMeasureType) ;
			for (int i = 0; i < addColumns.Length; i++)
			{
				m_listAddColumns.Items.Add(addColumns[i]);
			}
			if (m_listAddColumns.Items.Count > 0)
			{
				m_listAddColumns.SelectedIndex	= 0;
			}
			else
			{
				m_radioAvailColumn.Enabled		= false;
				m_radioDeleteColumn.Enabled		= false;
				m_listAddColumns.Enabled		= false;
			}
			// fill query
			m_labelSelectColumn.Text			= Localize.GetText(m_rm, "Label.SelectAddColumn.Text").Replace("#", m_strType);

			// show panel select column
			m_panelSelectColumn.Show();
		}

		private void OnNextSelectColumnClicked(Object sender, EventArgs e)
		{
			// new column?
			if (m_radioNewColumn.Checked)
			{
				m_textFormula.Text	= "";
				m_strColumn			= m_textNewColumn.Text;
			}
			// available column?
			if (m_radioAvailColumn.Checked)
			{
				m_strColumn				= (string)m_listAddColumns.Items[m_listAddColumns.SelectedIndex];
				DB.Config config		= new Config(m_database);
				string key				= "Formula." + m_iMeasureType.ToString() + "." + m_strColumn;
				string formula			= config.getValueLongMachine(key, "");
				string[] parts			= formula.Split(';');
				if (parts.Length == 2)
				{
					m_textFormula.Text	= parts[0];
					int iDigits			= Convert.ToInt32(parts[1]);
					m_updownDigits.Value= iDigits;
				}
			}
			// delete column?
			if (m_radioDeleteColumn.Checked)
			{
				m_strColumn			= (string)m_listAddColumns.Items[m_listAddColumns.SelectedIndex];
				// add key name
				string key			= "Formula." + m_iMeasureType.ToString() + "." + m_strColumn;

				if (!(Error.showQuestionText(m_rm, ERROR_DELETE_FORMULA_COLUMN, m_strColumn))) return;
				// delete with key
				m_database.Delete("ConfigLong", "ConfigKey", key);

				OnLinkModul(ModulIndex.MeasureType);
				return;
			}

			m_labelFormula.Text		= Localize.GetText(m_rm, "Label.EnterFormula.Text").Replace("#", m_strColumn);

			// show panel for available columns
			m_panelSelectColumn.Hide();
			m_panelColumns.Show();
		}

		private void OnNextColumnsClicked(Object sender, EventArgs e)
		{
			// save list settings
			DB.Config config		= new Config(m_database);
			config.setValueLong("TDataList.FormulaBuilder", m_dataList.Preferences);

			if (m_radioStandardColumns.Checked)
			{
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("GradC") + " " + Unit.GetIdentName("AT"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("GradF") + " " + Unit.GetIdentName("AT"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("GradC") + " " + Unit.GetIdentName("VT"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("GradF") + " " + Unit.GetIdentName("VT"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("VolProz") + " " + Unit.GetIdentName("O2"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("VolProz") + " " + Unit.GetIdentName("CO"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("ppm") + " " + Unit.GetIdentName("CO"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("VolProz") + " " + Unit.GetIdentName("CO2"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("ppm") + " " + Unit.GetIdentName("CO2"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("ppm") + " " + Unit.GetIdentName("NO"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("ppm") + " " + Unit.GetIdentName("NO2"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("ppm") + " " + Unit.GetIdentName("NOX"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("ppm") + " " + Unit.GetIdentName("SO2"));
				m_listFormulaColumns.Items.Add(Unit.GetUnitName("ppm") + " " + Unit.GetIdentName("H2S"));
			}
			else
			{
				if (m_dataList.SelectedItems.Count != 1)
				{
					Error.showInfo(m_rm, ERROR_ONLY_ONE_COLUMN);
					return;
				}

				string strMeasurementID	= m_dataList.SelectedItems[0].Text;
				FillAvailableColumns(strMeasurementID);
			}

			// fill variable parameters
			for (int i = 0; i < 10; i++)
			{
				m_listFormulaColumns.Items.Add("VAR" + i.ToString());
			}

			if (m_listFormulaColumns.Items.Count > 0)
			{
				m_listFormulaColumns.SelectedIndex	= 0;
			}
			// choose columns
			string[] channels = new string[m_listFormulaColumns.Items.Count];
			for (int i = 0; i < m_listFormulaColumns.Items.Count; i++)
				channels[i] = "[" + m_listFormulaColumns.Items[i] + "]";
			
			m_textFormula.AvailChannels = channels;

			// show panel for formula
			m_panelColumns.Hide();
			m_panelFormula.Show();
			m_textFormula.Focus();
			m_textFormula.SelectionLength = 0;
		}

		private void OnRadioColumnChanged(Object sender, EventArgs e)
		{
			m_textNewColumn.Enabled	= m_radioNewColumn.Checked;
			OnNextSelectColumnEnable(sender, e);
		}

		private void OnRadioAvailColumnsChanged(Object sender, EventArgs e)
		{
			if (m_radioMeasColumns.Checked)
			{
				m_dataList.Enabled		= true;
				// create query
				string strSql;
				strSql	 = "SELECT Measurement.MeasurementID, Measurement.SystemID, Measurement.MeasureTime, Measurement.Type, Measurement.Remark, System.SystemID, System.Identifier, System.CustomerID, System.Street, System.City, System.ZIPCode, Customer.CustomerID, Customer.LastName, Customer.FirstName FROM Measurement, System, Customer ";
				strSql	+= " WHERE Measurement.SystemID = System.SystemID AND Customer.CustomerID = System.CustomerID";
				strSql	+= " AND Measurement.Type = " + m_iMeasureType.ToString();
				m_dataList.DataSet		= m_database.FillDataSet(strSql);
			}
		}

		private void OnNextSelectColumnEnable(Object sender, EventArgs e)
		{
			if ((m_radioNewColumn.Checked && (m_textNewColumn.Text.Length > 0)) ||
				m_radioAvailColumn.Checked ||
				m_radioDeleteColumn.Checked )
			{
				m_buttonNextSelectColumn.Enabled	= true;
			}
			else
			{
				m_buttonNextSelectColumn.Enabled	= false;
			}
		}
		#endregion

		#region formulabuilder

		private void OnTestFormulaClicked(Object sender, EventArgs e)
		{
			if (!CheckColumns()) return;

			FormulaTranslation formula	= new FormulaTranslation(m_rm, m_textFormula.Text, (int)m_updownDigits.Value);
			if (formula.Compile() != null)
			{
				Error.showInfo(m_rm, ERROR_TEST_FORMULA);
			}
		}

		private void OnSaveFormulaClicked(Object sender, EventArgs e)
		{
			if (!CheckColumns()) return;

			FormulaTranslation formula	= new FormulaTranslation(m_rm, m_textFormula.Text, (int)m_updownDigits.Value);
			if (formula.Compile() == null)
			{
				Error.showError(m_rm, ERROR_SAVE_ERROR_FORMULA);
				return;
			}

			DB.Config config		= new Config(m_database);
			// add key name
			string key, value;
			key		= "Formula." + m_iMeasureType.ToString() + "." + m_strColumn;
			value	= m_textFormula.Text + ";" + m_updownDigits.Value.ToString();
			// add and update is the same code
			config.setValueLong(key, value);

			OnLinkModul(ModulIndex.MeasureType);
		}

		private void OnFormulaColumnClicked(Object sender, EventArgs e)
		{
			string	strText		= m_textFormula.Text;
			string	strColumn	= (string)m_listFormulaColumns.Items[m_listFormulaColumns.SelectedIndex];
			strColumn			= "[" + strColumn + "]";
			int iPos			= m_textFormula.SelectionStart + strColumn.Length;
			m_textFormula.Text	= strText.Insert(m_textFormula.SelectionStart, strColumn);
			m_textFormula.Focus();
			m_textFormula.SelectionStart  = iPos;
			m_textFormula.SelectionLength = 0;
		}
		#endregion

		#region common
		private void OnHelpClicked(Object sender, EventArgs e)
		{
			// show configuration help
			System.IO.FileInfo oFI;
			System.IO.DirectoryInfo oDI;
			
			oFI = new System.IO.FileInfo(this.GetType().Assembly.Location);
			oDI = new System.IO.DirectoryInfo(oFI.DirectoryName);
			
			string	strFile;
			strFile	= oDI.FullName + "\\" + GetHelpFileName();
			// show the help
			Help.ShowHelp(m_modulPanel, strFile);
		}

		/// <summary>
		/// Get the filename of the online-help
		/// </summary>
		/// <returns>file name of the www file</returns>
		public string GetHelpFileName()
		{
			return Localize.GetText(m_rm, "File.FormulaBuilder.Help");
		}
		#endregion

		// check that all columns are given!
		private bool CheckColumns()
		{
			string	strText		= m_textFormula.Text;
			int		iIndex,iEnd;
			string	strColumn;

			for (int i = 0; i < strText.Length - 1; i = iEnd)
			{
				iIndex			= strText.IndexOf('[', i);
				if (iIndex < 0) return true;
				iEnd			= strText.IndexOf(']', iIndex);
				if (iEnd < 0)
				{
					Error.showError(m_rm, ERROR_MISSING_BRACKET);
					return false;
				}
				// get column
				strColumn		= strText.Substring(iIndex + 1, iEnd - iIndex - 1);
				// check in the list of columns
				bool	bExist	= false;
				for (int j = 0; j < m_listFormulaColumns.Items.Count; j++)
				{
					if ((string)m_listFormulaColumns.Items[j] == strColumn)
					{
						bExist	= true;
						break;
					}
				}
				if (!bExist)
				{
					if (! (Error.showQuestionText(m_rm, ERROR_UNKNOWN_COLUMN, "[" + strColumn + "]")))
						return false;
				}
			}
			return true;
		}

		// fill the available columns from the protocol of the measurement
		private void FillAvailableColumns(string strMeasurementID)
		{
			DB.Measurement	measurement = new DB.Measurement(m_database);
			Config		config		= new Config(m_database);
			FieldList	measurement_details = measurement.GetMeasurementDetails(strMeasurementID, config.CheckMeasurementSignature, false);
			
			// get the XML protocol
            string strProtocol		= measurement_details.GetField("Protocol");
			System.IO.StringReader strReader = new System.IO.StringReader(strProtocol);

			// read all names and units from XML
			string	strValue		= "";
			string	strUnit			= "";
			string	strName			= "";
			int		iChannel		= 1;
			string	strChannelName	= "ChannelInfo1";
		
			try
			{
				System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strReader);
				reader.XmlResolver = null;
				while(reader.Read()) 
				{
					switch (reader.NodeType) 
					{
						case System.Xml.XmlNodeType.Element:
							break;
						case System.Xml.XmlNodeType.Attribute:
							break;
						case System.Xml.XmlNodeType.Text:
							strValue		= reader.Value;
							break;
						case System.Xml.XmlNodeType.EndElement:
							if (reader.Name.Equals("Unit"))
							{
								strUnit	= strValue;
								break;
							}
							if (reader.Name.Equals("Name"))
							{
								strName	= strValue;
								break;
							}
							if (reader.Name.Equals(strChannelName))
							{
								// add channel
								string	strColumn	= strUnit + " " + strName;
								strColumn			= strColumn.Trim();
								if (!m_listFormulaColumns.Items.Contains(strColumn))
								{
									m_listFormulaColumns.Items.Add(strColumn);
								}
								// reset values
								strUnit				= "";
								strName				= "";
								++iChannel;
								strChannelName		= "ChannelInfo" + iChannel.ToString();
							}
							break;
					}
				}
                // finished reading
				reader.Close();
			}
			catch
			{
			}
		}
	}

} // end of namespace
