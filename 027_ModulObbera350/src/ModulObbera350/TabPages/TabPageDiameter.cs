/*
 * Edits the device's cross-section as a circle, square, rectangle or direct area value, and shows
 * the resulting area. FillList reads the diameter parameters from the device selected by the box's
 * CanID, and SetData writes them into the controls. GetData parses the text boxes back into meter
 * and square-meter values, and ComputeArea derives the area from them. Apply writes the values to
 * the device only when m_bDirty is set. m_bTextChanging blocks re-entry from control events raised
 * by code, and m_bValueChanging keeps the user's typed text from being overwritten. The editors
 * appear only when connected, a box is set, this tab is selected, and the box type is not
 * ObberaSmokeTemp or ObberaZRF.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using DalmeRex;
using SydaTia;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera350;
using ElnoRex.UnitConversion;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Obbera350.TabPages
{
	/// <summary>
	/// Diameter page of the Obbera 350
	/// </summary>
	internal class TabPageDiameter : TabPageConfig
	{
		#region Class Variables

		private ResourceManager m_rm;

		private Database m_database;
		private ElnoRex.Obbera350.Obbera350 m_device;
		private bool m_bConnected;
		private Messbox m_messbox;

		private TInfoBox m_infoBox;

		/// <summary>
		/// True while edits are pending that Apply must write; the first user edit sets it and
		/// raises OnValuesChanged once.
		/// </summary>
		private bool m_bDirty;

		private TRadioButton m_radioCircle;
		private TRadioButton m_radioSquare;
		private TRadioButton m_radioRectangle;
		private TRadioButton m_radioArea;

		private Label m_labelDiameter1;
		private Label m_labelDiameter2;
		private Label m_labelArea;

		private TTextBox m_textDiameter1;
		private TTextBox m_textDiameter2;
		private TTextBox m_textArea;

		private ComboBox m_unitDiameter1;
		private ComboBox m_unitDiameter2;
		private ComboBox m_unitArea;

		/// <summary>
		/// Shape selector used by every switch: 0 circle, 1 square, 2 rectangle, 3 area entered
		/// directly.
		/// </summary>
		private int m_iDiameterType;
		/// <summary>
		/// The dimension and area fields hold meter and square-meter values; conversion to feet
		/// happens only for display in SetData and input in GetData.
		/// </summary>
		private float m_fDiameter1;
		private float m_fDiameter2;
		private float m_fArea;

		/// <summary>
		/// True while m_unitDiameter1 lists area units (shape 3) rather than length units, so
		/// SetData rebuilds that list only when the shape crosses this boundary.
		/// </summary>
		private bool m_bUnit1Square;

		/// <summary>
		/// Set during a user edit so that SetData refreshes labels and area without rewriting the
		/// text boxes being typed in.
		/// </summary>
		private bool m_bValueChanging;
		/// <summary>
		/// Re-entry guard: while set, OnTextChanged and OnUnitChanged return at once, so control
		/// events raised by SetData do not loop back into GetData.
		/// </summary>
		private bool m_bTextChanging;
		#endregion

		#region Constructor

		public TabPageDiameter(ResourceManager rm, Database database)
		{
			m_rm = rm;

			m_database = database;

			m_messbox = null;

			m_bDirty = false;
			m_bTextChanging = false;
			m_bValueChanging = false;

			Text = Localize.GetText(m_rm, "Tab.Diameter.Text");
		}

		/// <summary>
		/// Initializer
		/// </summary>
		public override void Init()
		{
			this.TabPage.AutoScroll = true;

			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
			this.TabPage.Controls.Add(m_infoBox);
			
			m_radioCircle = new TRadioButton();
			m_radioCircle.Text = Localize.GetText(m_rm, "Radio.Circle.Text");
			m_radioCircle.Left = 10;
			m_radioCircle.Top = 10;
			m_radioCircle.Width = 200;
            // Every radio button is routed to OnTextChanged, so switching the shape re-parses the
            // inputs and recomputes the area.
            m_radioCircle.CheckedChanged += new EventHandler(OnTextChanged);
			this.TabPage.Controls.Add(m_radioCircle);

			m_radioSquare = new TRadioButton();
			m_radioSquare.Text = Localize.GetText(m_rm, "Radio.Square.Text");
			m_radioSquare.Left = 10;
			m_radioSquare.Top = m_radioCircle.Bottom + 4;
			m_radioSquare.Width = 200;
            m_radioSquare.CheckedChanged += new EventHandler(OnTextChanged);
			this.TabPage.Controls.Add(m_radioSquare);

			m_radioRectangle = new TRadioButton();
			m_radioRectangle.Text = Localize.GetText(m_rm, "Radio.Rectangle.Text");
			m_radioRectangle.Left = 10;
			m_radioRectangle.Top = m_radioSquare.Bottom + 4;
			m_radioRectangle.Width = 200;
            m_radioRectangle.CheckedChanged += new EventHandler(OnTextChanged);
			this.TabPage.Controls.Add(m_radioRectangle);

			m_radioArea = new TRadioButton();
			m_radioArea.Text = Localize.GetText(m_rm, "Radio.Area.Text");
			m_radioArea.Left = 10;
			m_radioArea.Top = m_radioRectangle.Bottom + 4;
			m_radioArea.Width = 200;
            m_radioArea.CheckedChanged += new EventHandler(OnTextChanged);
			this.TabPage.Controls.Add(m_radioArea);

			m_labelDiameter1 = new TLabel();
			m_labelDiameter1.TextAlign = ContentAlignment.MiddleLeft;
			m_labelDiameter1.Text = Localize.GetText(m_rm, "Label.SideLength.Text");
			m_labelDiameter1.Left = 10;
			m_labelDiameter1.Top = m_radioArea.Bottom + 20;
			this.TabPage.Controls.Add(m_labelDiameter1);

			m_labelDiameter2 = new TLabel();
			m_labelDiameter2.TextAlign = ContentAlignment.MiddleLeft;
			m_labelDiameter2.Text = Localize.GetText(m_rm, "Label.Diameter.Text");
			m_labelDiameter2.Left = 10;
			m_labelDiameter2.Top = m_labelDiameter1.Bottom + 10;
			this.TabPage.Controls.Add(m_labelDiameter2);

			m_labelArea = new TLabel();
			m_labelArea.Text = Localize.GetText(m_rm, "Label.Area.Text");
			m_labelArea.Left = 10;
			m_labelArea.Top = m_labelDiameter2.Bottom + 10;
			this.TabPage.Controls.Add(m_labelArea);

			// pos becomes the right edge of the widest label, taken across every label text
			// including Side1 and Side2, which are measured by temporarily assigning them to
			// m_labelDiameter1; the text boxes are aligned 10 pixels past it. SetData later sets
			// the real label text.
			int pos = m_labelDiameter1.Right;
			if (m_labelDiameter2.Right > pos)
				pos = m_labelDiameter2.Right;
			if (m_labelArea.Right > pos)
				pos = m_labelArea.Right;

			m_labelDiameter1.Text = Localize.GetText(m_rm, "Label.Side1.Text");
			if (m_labelDiameter1.Right > pos)
				pos = m_labelDiameter1.Right;
			m_labelDiameter1.Text = Localize.GetText(m_rm, "Label.Side2.Text");
			if (m_labelDiameter1.Right > pos)
				pos = m_labelDiameter1.Right;
			pos += 10;

			m_textDiameter1 = new TTextBox();
			m_textDiameter1.Left = pos;
			m_textDiameter1.Top = m_labelDiameter1.Top - 2;
			m_textDiameter1.Width = 80;
			m_textDiameter1.Masked = TTextBox.Mask.Float;
            m_textDiameter1.TextChanged += new EventHandler(OnTextChanged);
			this.TabPage.Controls.Add(m_textDiameter1);
			
			m_textDiameter2 = new TTextBox();
			m_textDiameter2.Left = pos;
			m_textDiameter2.Top = m_labelDiameter2.Top - 2;
			m_textDiameter2.Width = 80;
			m_textDiameter2.Masked = TTextBox.Mask.Float;
            m_textDiameter2.TextChanged += new EventHandler(OnTextChanged);
			this.TabPage.Controls.Add(m_textDiameter2);

			m_textArea = new TTextBox();
			// Disabled because the area is always derived by ComputeArea, never typed.
			m_textArea.Enabled = false;
			m_textArea.Left = pos;
			m_textArea.Top = m_labelArea.Top - 2;
			m_textArea.Width = 80;
			m_textArea.Masked = TTextBox.Mask.Float;
			this.TabPage.Controls.Add(m_textArea);
			
			pos = m_textDiameter1.Right + 10;

			m_unitDiameter1 = new TComboBox();
            m_unitDiameter1.DropDownStyle = ComboBoxStyle.DropDownList;
			m_unitDiameter1.Left = pos;
			m_unitDiameter1.Top = m_textDiameter1.Top;
			m_unitDiameter1.Width = 80;
			m_unitDiameter1.Items.Add(Unit.GetUnitName("Meter"));
			m_unitDiameter1.Items.Add(Unit.GetUnitName("Feet"));
			// Index 0 is the meter unit the values are stored in; index 1 triggers UnitConv
			// conversion in SetData and GetData.
			m_unitDiameter1.SelectedIndex = 0;
			m_unitDiameter1.SelectedIndexChanged += new EventHandler(OnUnitChanged);
			this.TabPage.Controls.Add(m_unitDiameter1);
			// Matches the length units just added to the first unit list.
			m_bUnit1Square = false;

			m_unitDiameter2 = new TComboBox();
            m_unitDiameter2.DropDownStyle = ComboBoxStyle.DropDownList;
			m_unitDiameter2.Left = pos;
			m_unitDiameter2.Top = m_textDiameter2.Top;
			m_unitDiameter2.Width = 80;
			m_unitDiameter2.Items.Add(Unit.GetUnitName("Meter"));
			m_unitDiameter2.Items.Add(Unit.GetUnitName("Feet"));
			m_unitDiameter2.SelectedIndex = 0;
			m_unitDiameter2.SelectedIndexChanged += new EventHandler(OnUnitChanged);
			this.TabPage.Controls.Add(m_unitDiameter2);

			m_unitArea = new TComboBox();
            m_unitArea.DropDownStyle = ComboBoxStyle.DropDownList;
			m_unitArea.Left = pos;
			m_unitArea.Top = m_labelArea.Top - 2;
			m_unitArea.Width = 80;
			m_unitArea.Items.Add(Unit.GetUnitName("SquareMeter"));
			m_unitArea.Items.Add(Unit.GetUnitName("SquareFeet"));
			m_unitArea.SelectedIndex = 0;
			m_unitArea.SelectedIndexChanged += new EventHandler(OnUnitChanged);
			this.TabPage.Controls.Add(m_unitArea);

			m_bConnected = false;

			this.TabPage.Resize += new EventHandler(OnResizePage);
			// Data is reloaded from the device each time this tab becomes the selected one.
			this.TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
		}		

		private void OnResizePage(object sender, EventArgs e)
		{
			m_infoBox.Width = this.TabPage.Width - 30;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Connected device
		/// </summary>
		public override ElnoRex.Obbera350.Obbera350 Device
		{
			set { m_device = value; }
			get { return m_device; }
		}

		/// <summary>
		/// USB is connected
		/// </summary>
		public override bool Connected
		{
			set
			{ 
				m_bConnected = value;
				FillList();
			}
		}

		/// <summary>
		/// An actual measure box is connected
		/// </summary>
		/// <param name="messbox"></param>
		public override void SetActualMessbox(Messbox messbox)
		{
			m_messbox = messbox;
			FillList();
		}

		#endregion

		#region Private Methodes

		/// <summary>
		/// Fill the controls with the diameter data of the current device
		/// </summary>
		private void FillList()
		{
			// Clears the guard in case an earlier pass left it set, so user edits are handled
			// again after a reload.
			m_bTextChanging = false;

			if ((m_messbox != null) && m_bConnected)
			{
				// Only the listed Obbera350 variants make the page visible; any other box type
				// hides it.
				switch (m_messbox.DeviceType)
				{
					case DeviceType.Obbera350:
					case DeviceType.Obbera350M:
					case DeviceType.Obbera350XL:
					case DeviceType.Obbera350M2:
					case DeviceType.Obbera350XLS:
						this.Visible = true;
						break;
					default:
						this.Visible = false;
						break;
				}
			}
			else this.Visible = false;

			// The device is read only while this tab is selected; otherwise every editor is hidden
			// and the info box is shown.
			if (    (!m_bConnected) 
				 || (m_messbox == null) 
				 || (!this.Selected)
				 || (m_messbox.DeviceType == DeviceType.ObberaSmokeTemp)
				 || (m_messbox.DeviceType == DeviceType.ObberaZRF)
				 )
			{
				m_radioCircle.Hide();
				m_radioRectangle.Hide();
				m_radioSquare.Hide();
				m_radioArea.Hide();

				m_labelDiameter1.Hide();
				m_labelDiameter2.Hide();
				m_labelArea.Hide();

				m_textDiameter1.Hide();
				m_textDiameter2.Hide();
				m_textArea.Hide();

				m_unitDiameter1.Hide();
				m_unitDiameter2.Hide();
				m_unitArea.Hide();

				m_infoBox.Show();

				return;
			}

			try
			{
				// Cleared again after loading, so filling the controls never leaves edits pending
				// for Apply.
				m_bDirty = true;

				m_device.CanID = m_messbox.CanID;
				ParameterRGA350 parameter = m_device.ParameterRGA;

				m_iDiameterType = parameter.DiameterType;
				m_fDiameter1 = parameter.DiameterValue1;
				m_fDiameter2 = parameter.DiameterValue2;
				m_fArea = parameter.DiameterM2;

				// Guards against the radio, text and unit events raised by SetData, which would
				// otherwise call GetData on half-filled controls.
				m_bTextChanging = true;
				this.SetData();
				m_bTextChanging = false;

				m_bDirty = false;

				m_infoBox.Hide();

				// The second-dimension controls are left to SetData, which shows them only for a
				// rectangle.
				m_radioCircle.Show();
				m_radioRectangle.Show();
				m_radioSquare.Show();
				m_radioArea.Show();
				m_labelDiameter1.Show();
				m_labelArea.Show();
				m_textDiameter1.Show();
				m_textArea.Show();
				m_unitDiameter1.Show();
				m_unitArea.Show();
			}
			catch
			{
				// Any failure while reading the parameters hides every editor and shows the info
				// box with its current text.
				m_bDirty = false;
				m_radioCircle.Hide();
				m_radioRectangle.Hide();
				m_radioSquare.Hide();
				m_radioArea.Hide();

				m_labelDiameter1.Hide();
				m_labelDiameter2.Hide();
				m_labelArea.Hide();

				m_textDiameter1.Hide();
				m_textDiameter2.Hide();
				m_textArea.Hide();

				m_unitDiameter1.Hide();
				m_unitDiameter2.Hide();
				m_unitArea.Hide();

				m_infoBox.Show();
			}
		}

		private void SetData()
		{
			// The area is recomputed from the current shape and dimensions before display, so the
			// stored area is not trusted.
			this.ComputeArea();

			float fValue1 = m_fDiameter1;
			float fValue2 = m_fDiameter2;
			float fValue3 = m_fArea;

			// When the shape moves into or out of 3, the first unit list is swapped between length
			// and area units and reset to index 0.
			switch (m_iDiameterType)
			{
				case 0:
				case 1:
				case 2:
					if (m_bUnit1Square)
					{
						m_unitDiameter1.Items.Clear();
						m_unitDiameter1.Items.Add(Unit.GetUnitName("Meter"));
						m_unitDiameter1.Items.Add(Unit.GetUnitName("Feet"));
						m_unitDiameter1.SelectedIndex = 0;
					}
					m_bUnit1Square = false;
					break;
				case 3:
					if (!m_bUnit1Square)
					{
						m_unitDiameter1.Items.Clear();
						m_unitDiameter1.Items.Add(Unit.GetUnitName("SquareMeter"));
						m_unitDiameter1.Items.Add(Unit.GetUnitName("SquareFeet"));
						m_unitDiameter1.SelectedIndex = 0;
					}
					m_bUnit1Square = true;
					break;
			}
				
			switch (m_iDiameterType)
			{				
				case 0:
					m_radioCircle.Checked = true;
					m_labelDiameter1.Text = Localize.GetText(m_rm, "Label.Diameter.Text");
					m_labelDiameter2.Hide();
					m_textDiameter2.Hide();
					m_unitDiameter2.Hide();

					// For a circle or square only the first value is shown; it is converted from
					// meters only when the second unit is selected.
					if (m_unitDiameter1.SelectedIndex == 1)
						fValue1 = UnitConv.ISOToUser(fValue1, Units.Metri);
					break;
				case 1:
					m_radioSquare.Checked = true;
					m_labelDiameter1.Text = Localize.GetText(m_rm, "Label.SideLength.Text");
					m_labelDiameter2.Hide();
					m_textDiameter2.Hide();
					m_unitDiameter2.Hide();

					if (m_unitDiameter1.SelectedIndex == 1)
						fValue1 = UnitConv.ISOToUser(fValue1, Units.Metri);
					break;
				case 2:
					m_radioRectangle.Checked = true;
					m_labelDiameter1.Text = Localize.GetText(m_rm, "Label.Side1.Text");
					m_labelDiameter2.Text = Localize.GetText(m_rm, "Label.Side2.Text");
					m_labelDiameter2.Show();
					m_textDiameter2.Show();
					m_unitDiameter2.Show();

					// A rectangle is the only shape that converts and shows the second dimension,
					// each with its own unit box.
					if (m_unitDiameter1.SelectedIndex == 1)
						fValue1 = UnitConv.ISOToUser(fValue1, Units.Metri);
					if (m_unitDiameter2.SelectedIndex == 1)
						fValue2 = UnitConv.ISOToUser(fValue2, Units.Metri);
					break;
				case 3:
					m_radioArea.Checked = true;
					m_labelDiameter1.Text = Localize.GetText(m_rm, "Label.Area.Text");
					m_labelDiameter2.Hide();
					m_textDiameter2.Hide();
					m_unitDiameter2.Hide();

					// For shape 3 the first field holds an area, so it converts with the square
					// unit.
					if (m_unitDiameter1.SelectedIndex == 1)
						fValue1 = UnitConv.ISOToUser(fValue1, Units.SquareMetri);
					break;
			}

			// During a user edit the typed text is kept; only the labels, unit lists and area box
			// are refreshed.
			if (!m_bValueChanging)
			{
				// Values are shown with two decimals, e.g. 0.5 becomes "0.50".
				m_textDiameter1.Text = fValue1.ToString("F2");
				m_textDiameter2.Text = fValue2.ToString("F2");
			}

			// The area unit box is independent of the dimension units, so the area converts on its
			// own selection.
			if (m_unitArea.SelectedIndex == 1)
				fValue3 = UnitConv.ISOToUser(fValue3, Units.SquareMetri);
			m_textArea.Text = fValue3.ToString("F2");
		}

		private void GetData()
		{
			// NaN marks a text box whose content Convert.ToSingle could not parse; the exception
			// is swallowed.
			float fValue1 = float.NaN;
			float fValue2 = float.NaN;

			try
			{
				fValue1 = Convert.ToSingle(m_textDiameter1.Text);
			}
			catch
			{
			}

			try
			{
				fValue2 = Convert.ToSingle(m_textDiameter2.Text);
			}
			catch
			{
			}

			// If the first value cannot be parsed, nothing is changed: the shape and the stored
			// values stay as they were.
			if (Single.IsNaN(fValue1))
				return;

			if (m_radioCircle.Checked)
			{
				m_iDiameterType = 0;

				if (m_unitDiameter1.SelectedIndex == 1)
					fValue1 = UnitConv.UserToISO(fValue1, Units.Metri);

				// Shapes with one dimension store zero as the second value.
				fValue2 = 0.0f;
			}
			else if (m_radioSquare.Checked)
			{
				m_iDiameterType = 1;

				if (m_unitDiameter1.SelectedIndex == 1)
					fValue1 = UnitConv.UserToISO(fValue1, Units.Metri);

				fValue2 = 0.0f;
			}
			else if (m_radioRectangle.Checked)
			{
				// A rectangle needs both values, so an unparsable second value leaves all state
				// unchanged.
				if (Single.IsNaN(fValue2))
					return;

				if (m_unitDiameter1.SelectedIndex == 1)
					fValue1 = UnitConv.UserToISO(fValue1, Units.Metri);

				if (m_unitDiameter2.SelectedIndex == 1)
					fValue2 = UnitConv.UserToISO(fValue2, Units.Metri);

				m_iDiameterType = 2;
			}
			else if (m_radioArea.Checked)
			{
				m_iDiameterType = 3;

				if (m_unitDiameter1.SelectedIndex == 1)
					fValue1 = UnitConv.UserToISO(fValue1, Units.SquareMetri);

				fValue2 = 0.0f;
			}

			m_fDiameter1 = fValue1;
			m_fDiameter2 = fValue2;
			// Example: a circle with diameter 0.2 m gives an area of π × 0.04 / 4 ≈ 0.0314 m².
			this.ComputeArea();
		}

		#endregion

		#region Events

		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			// The reload runs only when this tab becomes selected while connected and while the
			// base class is not updating.
			if ((e.Tab == this) && m_bConnected && !IsUpdating)
			{
				Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				m_infoBox.Text = Localize.GetText(m_rm, "Infobox.WaitReading.Text");
				// The page is repainted so the wait text shows before the blocking device read in
				// FillList.
				this.TabPage.Refresh();
				FillList();
				Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
            if (m_bTextChanging)
                return;
            m_bTextChanging = true;

            // GetData stores the parsed values, then SetData updates labels, unit lists and area
            // without rewriting the text the user is typing.
            m_bValueChanging = true;
			this.GetData();
			this.SetData();
            m_bValueChanging = false;
            // OnValuesChanged is raised only for the first edit since the last load or Apply.
            if (!m_bDirty)
            {
                this.OnValuesChanged();
                m_bDirty = true;
            }

			m_bTextChanging = false;
		}

		public override bool Apply()
		{
			if (m_bDirty)
			{
				// The text boxes are parsed again so Apply writes what is currently on screen.
				this.GetData();

				m_device.CanID = m_messbox.CanID;
				// The parameter set is read from the device, its diameter fields are overwritten,
				// and the whole set is assigned back.
				ParameterRGA350 parameter = m_device.ParameterRGA;
				parameter.DiameterValue1 = m_fDiameter1;
				parameter.DiameterValue2 = m_fDiameter2;
				parameter.DiameterM2 = m_fArea;
				parameter.DiameterType = m_iDiameterType;
				m_device.ParameterRGA = parameter;
			}
			m_bDirty = false;

			// Always reports success; exceptions from the device calls are not caught here.
			return true;
		}

		private void OnUnitChanged(object sender, EventArgs e)
		{
            if (m_bTextChanging)
                return;
            m_bTextChanging = true;
            // A unit change only re-renders the values in the new unit, so the previous dirty
            // state is restored afterwards.
            bool bDirty = m_bDirty;
            m_bDirty = true;

            this.SetData();

            m_bDirty = bDirty;
            m_bTextChanging = false;
		}

		/// <summary>
		/// Example: a square with side 2 gives 4, and a 2 × 3 rectangle gives 6. For shape 3 the
		/// area is the entered value; any other type leaves m_fArea unchanged.
		/// </summary>
		private void ComputeArea()
		{
			switch (m_iDiameterType)
			{
				case 0:
					m_fArea = (float)(Math.PI * m_fDiameter1 * m_fDiameter1 / 4.0);
					break;
				case 1:
					m_fArea = m_fDiameter1 * m_fDiameter1;
					break;
				case 2:
					m_fArea = m_fDiameter1 * m_fDiameter2;
					break;
				case 3:
					m_fArea = m_fDiameter1;
					break;
			}
		}
		#endregion
	}
}
