/*
 * Builds a calibration tab that runs the same calibration on two measurement boxes at once. Init
 * lays out one row per cell type: a checkbox, a target field, and a measured-value field and a
 * difference field for each box, plus a dilution combo and Start, Stop and Apply buttons.
 * SetConnection enables a row only when both boxes together report exactly two sensors of that
 * type. Start validates the targets and switches on both pumps, which starts a one-second timer
 * that shows the readings. Apply writes calibration factors and then stops. The same m_device is
 * pointed at one box or the other by setting CanID, so each device call must follow the matching
 * CanID assignment.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using BrateVan;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Admin;
using Obbera.UI.Errors;

using ElnoRex;
using ElnoRex.Obbera350;

namespace Obbera.Modul.Obbera350.TabPages350Parallel    {
	class TabPageCalibration : TabPageObbera350Parallel {

		private ResourceManager m_rm;
		private ConfigObbera350Parallel m_configObbera350Parallel;

		/// <summary>
		/// One row per entry; every per-row control array below is indexed in step with this array.
		/// </summary>
		private CellTypes[] m_cellTypes;
		private TCheckBox[] m_checkSensor;
		private TTextBox[] m_textSoll;
		private TLabel[] m_labelUnitSoll;
		private TTextBox[] m_textIst1;
		private TLabel[] m_labelUnitIst1;
		private TTextBox[] m_textDelta1;
		private TLabel[] m_labelUnitDelta1;
		private TTextBox[] m_textIst2;
		private TLabel[] m_labelUnitIst2;
		private TTextBox[] m_textDelta2;
		private TLabel[] m_labelUnitDelta2;
		private TComboBox m_comboDilution;

		/// <summary>
		/// Sensor lists cached for the timer; null means the next tick reads them again from the
		/// box.
		/// </summary>
		private Sensor350[] m_sensors1;
		private Sensor350[] m_sensors2;

		private TButtonX m_buttonStart;
		private TButtonX m_buttonStop;
		private TButtonX m_buttonApply;

		/// <summary>
		/// Set while a tick is running so an overlapping tick returns at once.
		/// </summary>
		private bool m_bInTimer;
		private System.Windows.Forms.Timer m_timer;

		public TabPageCalibration(ResourceManager rm, CellTypes[] cellTypes)    {

			m_bInTimer = false;

			m_cellTypes = cellTypes;
			m_rm = rm;
			Tag = "CalibrationParallel";

		}

		public override void Init(ConfigObbera350Parallel configObbera350Parallel)    {

			m_configObbera350Parallel = configObbera350Parallel;

			this.TabPage.AutoScroll = true;

			// ********************************************************************

			m_checkSensor = new TCheckBox[m_cellTypes.Length];

            // Vertical cursor for the rows; starting at 40 leaves room for the column headers
            // placed at Top 10.
            int iPos = 40;
        
            // Top of the O2 row, where the dilution combo is placed; it stays 0 when there is no
            // O2 row.
            int iLastTop = 0;

            // Grows to the right edge of the widest checkbox, so the target column starts 20
            // pixels past it.
            int iWidth = 10;
            for (int i = 0; i < m_checkSensor.Length; i++) {

                m_checkSensor[i] = new TCheckBox();
                m_checkSensor[i].Left = 10;
                m_checkSensor[i].Top = iPos;
                // The spacing is taken before AutoSize is switched on, so each row advances by the
                // checkbox's default height plus 8 pixels.
                iPos = m_checkSensor[i].Bottom + 8;

				m_checkSensor[i].AutoSize = true;
                m_checkSensor[i].Text = Localize.GetText(m_rm, "Sensor." + m_cellTypes[i].ToString() + ".Text"); 
				// The row index is stored here so the shared handler can find its row.
				m_checkSensor[i].Tag = i;
				// Rows stay disabled until SetConnection finds matching sensors.
				m_checkSensor[i].Enabled = false;
            
				// The handler uses m_comboDilution and m_buttonStart, which are created later in
				// Init, so no Checked change may happen before Init finishes.
				m_checkSensor[i].CheckedChanged += new EventHandler(delegate(object sender, EventArgs e)    {

					// Disabled first, then re-enabled below if any enabled, checked row is O2 or
					// NH3.
					m_comboDilution.Enabled = false;

					int iIndex = (int)((CheckBox)sender).Tag;
					m_textSoll[iIndex].Enabled = m_checkSensor[iIndex].Checked;

					bool bEnabled = false;
					// Start is allowed as soon as one enabled row is checked.
					for (int j = 0; j < m_checkSensor.Length; j++)    {
						if (m_checkSensor[j].Enabled && m_checkSensor[j].Checked)    {
							
							bEnabled = true;

							if (m_cellTypes[j] == CellTypes.O2 || m_cellTypes[j] == CellTypes.NH3)    {
								m_comboDilution.Enabled = true;
							}

						}
					}

					m_buttonStart.Enabled = bEnabled;


				});

				TabPage.Controls.Add(m_checkSensor[i]);

                if (m_checkSensor[i].Right > iWidth) {
                    iWidth = m_checkSensor[i].Right;
                }

				// If there are several O2 rows, the last one sets the combo position.
				if (m_cellTypes[i] == CellTypes.O2)    {
					iLastTop = m_checkSensor[i].Top;
				}

			}

            TLabel label;
            label = new TLabel();
            label.Left = iWidth + 20;
            label.Top = 10;
            label.Text = Localize.GetText(m_rm, "Column.Soll.Text"); 
            TabPage.Controls.Add(label);
            TLabel labelSoll = label;

            m_textSoll = new TTextBox[m_cellTypes.Length];
            m_labelUnitSoll = new TLabel[m_cellTypes.Length];
            int iWidthSoll = 0;
            for (int i = 0; i < m_textSoll.Length; i++) {

				m_textSoll[i] = new TTextBox();
				m_textSoll[i].Left = iWidth + 20;
				m_textSoll[i].Top = m_checkSensor[i].Top;
				m_textSoll[i].Width = 80;
                m_textSoll[i].Enabled = false;
                // The mask accepts decimals and negatives, but OnStartClicked parses the value as
                // an integer and rejects anything below 1.
                m_textSoll[i].Masked = TTextBox.Mask.DecimalNegative;
                TabPage.Controls.Add(m_textSoll[i]);

                m_labelUnitSoll[i] = new TLabel();
				m_labelUnitSoll[i].Left = m_textSoll[i].Right + 10;
				m_labelUnitSoll[i].Top = m_textSoll[i].Top + 2;
				// The same unit text is used in all five columns of a row.
				m_labelUnitSoll[i].Text = this.GetUnit(m_cellTypes[i]);
				TabPage.Controls.Add(m_labelUnitSoll[i]);

				if (m_labelUnitSoll[i].Right > iWidthSoll)    {
					iWidthSoll = m_labelUnitSoll[i].Right;
				}

			}

			// Each later column starts 20 pixels past the widest unit label of the column before
			// it.
			label = new TLabel();
			label.Left = iWidthSoll + 20;
			label.Top = labelSoll.Top;
			label.Text = Localize.GetText(m_rm, "Column.IstBox1.Text"); 
            TabPage.Controls.Add(label);

            m_textIst1 = new TTextBox[m_cellTypes.Length];
            m_labelUnitIst1 = new TLabel[m_cellTypes.Length];
            int iWidthIst = 0;
            for (int i = 0; i < m_textIst1.Length; i++) {

				m_textIst1[i] = new TTextBox();
				m_textIst1[i].Left = iWidthSoll + 20;
				m_textIst1[i].Top = m_checkSensor[i].Top;
				m_textIst1[i].Width = 80;
                m_textIst1[i].Enabled = false;
                TabPage.Controls.Add(m_textIst1[i]);

                m_labelUnitIst1[i] = new TLabel();
				m_labelUnitIst1[i].Left = m_textIst1[i].Right + 10;
				m_labelUnitIst1[i].Top = m_textSoll[i].Top + 2;
				m_labelUnitIst1[i].Text = this.GetUnit(m_cellTypes[i]);
				TabPage.Controls.Add(m_labelUnitIst1[i]);

				if (m_labelUnitIst1[i].Right > iWidthIst)    {
					iWidthIst = m_labelUnitIst1[i].Right;
				}

			}

			label = new TLabel();
			label.Left = iWidthIst + 20;
			label.Top = labelSoll.Top;
			label.Text = Localize.GetText(m_rm, "Column.DeltaBox1.Text"); 
            TabPage.Controls.Add(label);

			m_textDelta1 = new TTextBox[m_cellTypes.Length];
			m_labelUnitDelta1 = new TLabel[m_cellTypes.Length];
			int iWidthDelta = 0;
			// m_textSoll.Length equals m_cellTypes.Length, so these loops cover the same rows.
			for (int i = 0; i < m_textSoll.Length; i++) {

				m_textDelta1[i] = new TTextBox();
				m_textDelta1[i].Left = iWidthIst + 20;
				m_textDelta1[i].Top = m_checkSensor[i].Top;
				m_textDelta1[i].Width = 80;
                m_textDelta1[i].Enabled = false;
                TabPage.Controls.Add(m_textDelta1[i]);

                m_labelUnitDelta1[i] = new TLabel();
				m_labelUnitDelta1[i].Left = m_textDelta1[i].Right + 10;
				m_labelUnitDelta1[i].Top = m_textSoll[i].Top + 2;
				m_labelUnitDelta1[i].Text = this.GetUnit(m_cellTypes[i]);
				TabPage.Controls.Add(m_labelUnitDelta1[i]);

				if (m_labelUnitDelta1[i].Right > iWidthDelta)    {
					iWidthDelta = m_labelUnitDelta1[i].Right;
				}

			}

			label = new TLabel();
			label.Left = iWidthDelta + 20;
			label.Top = labelSoll.Top;
			label.Text = Localize.GetText(m_rm, "Column.IstBox2.Text"); 
			TabPage.Controls.Add(label);

			m_textIst2 = new TTextBox[m_cellTypes.Length];
			m_labelUnitIst2 = new TLabel[m_cellTypes.Length];
			int iWidthIst2 = 0;
			for (int i = 0; i < m_textSoll.Length; i++) {

				m_textIst2[i] = new TTextBox();
				m_textIst2[i].Left = iWidthDelta + 20;
				m_textIst2[i].Top = m_checkSensor[i].Top;
				m_textIst2[i].Width = 80;
				m_textIst2[i].Enabled = false;
				TabPage.Controls.Add(m_textIst2[i]);

				m_labelUnitIst2[i] = new TLabel();
				m_labelUnitIst2[i].Left = m_textIst2[i].Right + 10;
				m_labelUnitIst2[i].Top = m_textSoll[i].Top + 2;
				m_labelUnitIst2[i].Text = this.GetUnit(m_cellTypes[i]);
				TabPage.Controls.Add(m_labelUnitIst2[i]);

				if (m_labelUnitIst2[i].Right > iWidthIst2)    {
					iWidthIst2 = m_labelUnitIst2[i].Right;
				}

			}

			label = new TLabel();
			label.Left = iWidthIst2 + 20;
			label.Top = labelSoll.Top;
			label.Text = Localize.GetText(m_rm, "Column.DeltaBox2.Text");
			TabPage.Controls.Add(label);

			m_textDelta2 = new TTextBox[m_cellTypes.Length];
			m_labelUnitDelta2 = new TLabel[m_cellTypes.Length];
			int iWidthDelta2 = 0;
			for (int i = 0; i < m_textSoll.Length; i++) {

				m_textDelta2[i] = new TTextBox();
				m_textDelta2[i].Left = iWidthIst2 + 20;
				m_textDelta2[i].Top = m_checkSensor[i].Top;
				m_textDelta2[i].Width = 80;
				m_textDelta2[i].Enabled = false;
				TabPage.Controls.Add(m_textDelta2[i]);

				m_labelUnitDelta2[i] = new TLabel();
				m_labelUnitDelta2[i].Left = m_textDelta2[i].Right + 10;
				m_labelUnitDelta2[i].Top = m_textSoll[i].Top + 2;
				m_labelUnitDelta2[i].Text = this.GetUnit(m_cellTypes[i]);
				TabPage.Controls.Add(m_labelUnitDelta2[i]);

				if (m_labelUnitDelta2[i].Right > iWidthDelta2)    {
					iWidthDelta2 = m_labelUnitDelta2[i].Right;
				}

			}

			TLabel labelDilution = new TLabel();
			labelDilution.Text = Localize.GetText(m_rm, "Label.Dilution.Text");
			labelDilution.Left = iWidthDelta2 + 10;
			labelDilution.Top = labelSoll.Top;
			this.TabPage.Controls.Add(labelDilution);

			m_comboDilution = new TComboBox();
			m_comboDilution.Width = 80;
			m_comboDilution.Left = iWidthDelta2 + 10;
			// Aligned with the O2 row, because O2 and NH3 rows are the ones that enable it.
			m_comboDilution.Top = iLastTop;
			// OnStartClicked parses the selected text as an integer; index 0 makes "1" the
			// default.
			m_comboDilution.Items.Add("1");
			m_comboDilution.Items.Add("2");
			m_comboDilution.Items.Add("5");
			m_comboDilution.Items.Add("10");
			m_comboDilution.Items.Add("20");
			m_comboDilution.Items.Add("40");
			m_comboDilution.SelectedIndex = 0;

			m_comboDilution.Enabled = false;
			TabPage.Controls.Add(m_comboDilution);
			
			// ****************************************************************************************

			m_buttonStart = new TButtonX(m_rm, "Start");
			m_buttonStart.Enabled = false;
			m_buttonStart.Click += new EventHandler(OnStartClicked);
			TabPage.Controls.Add(m_buttonStart);

			m_buttonStop = new TButtonX(m_rm, "Stop");
			m_buttonStop.Enabled = false;
			m_buttonStop.Click += new EventHandler(OnStopClicked);
			TabPage.Controls.Add(m_buttonStop);

			m_buttonApply = new TButtonX(m_rm, "Apply");
			m_buttonApply.Enabled = false;
			m_buttonApply.Click += new EventHandler(OnApplyClicked);
			TabPage.Controls.Add(m_buttonApply);

			// Runs only between Start and Stop and refreshes the readings once per second.
			m_timer = new System.Windows.Forms.Timer();
			m_timer.Interval = 1000;
			m_timer.Enabled = false;
			m_timer.Tick += new EventHandler(OnTimerTick);

			TabPage.Resize += new EventHandler(OnResize);
			// Called once directly so the buttons are placed before the first real resize.
			OnResize(this, EventArgs.Empty);

		}

		private void OnResize(object sender, EventArgs e)    {

			// Keeps the buttons 15 pixels above the bottom edge; for example, a page 400 high with
			// 30-high buttons gives Top 355.
			m_buttonStart.Top = this.TabPage.Height - m_buttonStart.Height - 15;
			m_buttonStart.Left = 10;
			m_buttonStop.Top = m_buttonStart.Top;
			m_buttonStop.Left = m_buttonStart.Right + 15;

			m_buttonApply.Top = m_buttonStart.Top;
			m_buttonApply.Left = m_buttonStop.Right + 15;

		}

		public override void SetConnection(bool bConnected) {

			base.SetConnection(bConnected);
			// The whole page is usable only while connected.
			Enabled = bConnected;

			if (bConnected)    {

				// Welche Sensoren sind für Kalibrierung freigeschaltet?

				m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
				// CanID was set to box 1 just above, so this reads box 1's sensors; the next read
				// is for box 2.
				Sensor350[] sensors = m_device.GetSensorData();

				m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
				Sensor350[] sensors2 = m_device.GetSensorData();

				for (int i = 0; i < m_checkSensor.Length; i++)    {
					CellTypes cellType = m_cellTypes[i];

					int iCount = 0;
					switch (cellType)    {
					// These types keep a count of 0, so their rows can never be enabled.
					case CellTypes.Pitot:
					case CellTypes.DpTube602:
						break;
					default:
						// Counts matching sensors across both boxes without noting which box they
						// came from.
						for (int j = 0; j < sensors.Length; j++)    {
							if (sensors[j].CellType == cellType)    {
								iCount = iCount + 1;
							}
						}
						for (int j = 0; j < sensors2.Length; j++)    {
							if (sensors2[j].CellType == cellType)    {
								iCount = iCount + 1;
							}
						}
						break;
					}

				
					m_checkSensor[i].Checked = false;
					// Exactly two are needed. One O2 in each box gives 2 and enables the row; an
					// O2 in box 1 only gives 1 and disables it.
					m_checkSensor[i].Enabled = (iCount == 2);

				}

				// Every row was just unchecked, so Start waits for a new selection.
				m_buttonStart.Enabled = false;

			}
			else    {

				for (int i = 0; i < m_checkSensor.Length; i++)    {
					m_checkSensor[i].Enabled = false;
 					m_checkSensor[i].Checked = false;
				}
				m_buttonStart.Enabled = false;
		
			}



		}

		public override void StopMeasurement()    {

			Enabled = true;

		}

		public override void StartMeasurement()    {


			Enabled = false;

		}

		/// <summary>
		/// Airspeed, Pitot and DpTube602 rows show one pressure unit name and all other types show
		/// another.
		/// </summary>
		private string GetUnit(CellTypes cellType)    {

			switch (cellType)    {
				case CellTypes.Airspeed:
				case CellTypes.Pitot:
				case CellTypes.DpTube602:
					return Unit.GetUnitName(Einheit.DRUCK_MM_WS.ToString());
				default:
					return Unit.GetUnitName(Einheit.DRUCK_KPA.ToString());
			}

		}

		private void OnStartClicked(object sender, EventArgs e)    {

			bool bError = false;
			// Clearing the caches makes the first timer tick reread both boxes' sensor lists.
			m_sensors1 = null;
			m_sensors2 = null;
			
			for (int i = 0; i < m_cellTypes.Length; i++)    {

				if (m_checkSensor[i].Checked)    {

					int iSoll = 0;
					try    {
						// A failed parse leaves 0, so empty or non-integer text such as "2.5"
						// fails the check below.
						iSoll = int.Parse(m_textSoll[i].Text);
					}
					catch    {
					}

					// Every checked row is validated before returning, so all invalid fields are
					// marked at once.
					if (iSoll < 1)    {
						bError = true;
						m_textSoll[i].ErrorString = Localize.GetText(m_rm, "Label.InvalidSollValue.Text"); 
					}
					else    {
						m_textSoll[i].ErrorString = String.Empty;
					}
				}

			}

			if (bError)    {

				Error.showInfo(m_rm, 22030); //22030 
				return;

			}

			int iDilution = int.Parse(m_comboDilution.Text);

			// Disabled to block a second start; each failure path below turns it back on.
			m_buttonStart.Enabled = false;

			m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
			// Box 1 is started only if it is idle; otherwise nothing has been changed yet, so
			// returning is enough.
			if (m_device.ProgramState == ProgramState.Idle)    {

				m_device.DilutionFactor = iDilution;
				m_device.StatusBox = StatusBox.Pitot; 
				m_device.PumpOn(true);
			}
			else    {
				Error.showError(m_rm, 22020);
				m_buttonStart.Enabled = true;
				return;    

			}

			m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
			if (m_device.ProgramState == ProgramState.Idle)    {

				m_device.DilutionFactor = iDilution;
				m_device.StatusBox = StatusBox.Pitot; 
				m_device.PumpOn(true);
			}
			else    {
				// Box 2 is busy, so box 1's pump and dilution, already set, are reset; any
				// exception is swallowed so the button is still re-enabled.
				Error.showError(m_rm, 22020);
				try    {
					m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
					m_device.PumpOn(false);
					m_device.DilutionFactor = 1;
				}
				catch    {
				}
				m_buttonStart.Enabled = true;
				return;    

			}

			// Stop and Apply become available only after both pumps are running.
			m_buttonStop.Enabled = true;
			m_buttonApply.Enabled = true;

			m_timer.Enabled = true;

		}


		private void OnStopClicked(object sender, EventArgs e)    {

			// Each box is stopped in its own try block, so a failure on box 1 still lets box 2 be
			// stopped.
			try    {
				m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
				m_device.PumpOn(false);
				m_device.DilutionFactor = 1;
			}
			catch    {
			}

			try    {
				m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
				m_device.PumpOn(false);
				m_device.DilutionFactor = 1;
			}
			catch    {
			}


			m_timer.Enabled = false;

			if (m_buttonStart != null)    {
				m_buttonStart.Enabled = true;
			}
			if (m_buttonStop != null)    {
				m_buttonStop.Enabled = false;
			}
			if (m_buttonApply != null)    {
				m_buttonApply.Enabled = false;
			}


		}

		private void OnApplyClicked(object sender, EventArgs e)    {

			// Apply reads fresh sensor lists instead of using the timer's cache.
			m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
			Sensor350[] sensors = m_device.GetSensorData();

			m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
			Sensor350[] sensors2 = m_device.GetSensorData();

			for (int i = 0; i < m_cellTypes.Length; i++)    {
				if (m_checkSensor[i].Checked)    {
					
					m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
					
					for (int j = 0; j < sensors.Length; j++)    {

						if (sensors[j].CellType == m_cellTypes[i])    {

							// The reading taken now is passed to PutCalFact as the measured value,
							// together with the target.
							float fFlueGasLin = m_device.GetCellVal(sensors[j].Number);
							float fSoll = 0;
							try    {
								fSoll = Convert.ToSingle(m_textSoll[i].Text);
							}
							catch    {
							}
							// A target that is empty, cannot be parsed, or is zero or less skips
							// the sensor without a message.
							if (fSoll > 0)    {
								m_device.PutCalFact(sensors[j].Number, m_cellTypes[i], fSoll, fFlueGasLin, 1);
							}

						}
					}

					m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;

					for (int j = 0; j < sensors2.Length; j++)    {

						if (sensors2[j].CellType == m_cellTypes[i])    {

							float fFlueGasLin = m_device.GetCellVal(sensors2[j].Number);
							float fSoll = 0;
							try    {
								fSoll = Convert.ToSingle(m_textSoll[i].Text);
							}
							catch    {
							}
							if (fSoll > 0)    {
								m_device.PutCalFact(sensors2[j].Number, m_cellTypes[i], fSoll, fFlueGasLin, 1);
							}

						}
					}


				}

			}

			// Reuses the Stop handler to switch off both pumps, reset dilution and reset the
			// buttons before the confirmation.
			OnStopClicked(sender, e);

			Error.showInfo(m_rm, 22021);

		}


		private void OnTimerTick(object sender, EventArgs e)    {

			// A tick that arrives while the previous one is still running is skipped.
			if (m_bInTimer == true) return;

			m_bInTimer = true;

			// Each list is read once per Start and then reused by later ticks.
			if (m_sensors1 == null)
			{
				m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
				m_sensors1 = m_device.GetSensorData();
			}

			if (m_sensors2 == null)
			{
				m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
				m_sensors2 = m_device.GetSensorData();
			}

			for (int i = 0; i < m_cellTypes.Length; i++)
			{

				if (m_checkSensor[i].Checked)
				{

					m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;

					for (int j = 0; j < m_sensors1.Length; j++)
					{

						if (m_sensors1[j].CellType == m_cellTypes[i])
						{

							float fIst = m_device.GetCellVal(m_sensors1[j].Number);

							// If the target cannot be parsed, it stays 0, so the difference shows
							// the reading with its sign flipped.
							float fSoll = 0;
							try
							{
								fSoll = Convert.ToSingle(m_textSoll[i].Text);
							}
							catch { }

							// Target 100 and reading 97.6 give 2.4, which is shown as "98" and "2"
							// after rounding to whole numbers.
							float fDelta = fSoll - fIst;

							// If a box has several sensors of this type, the last one found is the
							// one shown.
							m_textIst1[i].Text = fIst.ToString("F0");
							m_textDelta1[i].Text = fDelta.ToString("F0");

						}


					}

					m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;

					for (int j = 0; j < m_sensors2.Length; j++)
					{

						if (m_sensors2[j].CellType == m_cellTypes[i])
						{

							float fIst = m_device.GetCellVal(m_sensors2[j].Number);

							float fSoll = 0;
							try
							{
								fSoll = Convert.ToSingle(m_textSoll[i].Text);
							}
							catch { }

							float fDelta = fSoll - fIst;

							m_textIst2[i].Text = fIst.ToString("F0");
							m_textDelta2[i].Text = fDelta.ToString("F0");

						}


					}


				}

			}

			m_bInTimer = false;

		}


	}
}
