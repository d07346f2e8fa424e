/*
 * Guides the user through recalibrating an infrared CO2 sensor on a connected measuring device,
 * either as a zero-point run or as a gradient run against a test gas. FillList rebuilds the page
 * through EmptyThePanel whenever the connection, the messbox or the tab selection changes, and
 * makes the page visible only for IR CO2 device types that report an IR sensor. Each click on the
 * start button moves m_calibrationState forward, and the Proceed methods write the matching
 * CO2IRRecalibration phase to the device. A one-second timer reads the measured value, counts down
 * the stabilization time and polls the device phase to move on by itself. Cancelling, or leaving
 * the tab during a run and confirming, aborts the recalibration, switches the pump off and sets
 * the dilution factor back to 1.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;

using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.UI.Errors;
using SydaTia;
using DalmeRex;

namespace Obbera.Modul.Obbera350.TabPages
{
	/// <summary>
	/// Every device call is preceded by copying the messbox CanID into m_device.CanID, so the
	/// shared device object talks to the box currently shown.
	/// </summary>
	internal class TabPageCalibrationCO2IR :  TabPageConfig
	{
		ResourceManager 	m_rm;
		Database			m_database;

		bool				m_bConnected;
		Messbox				m_messbox;
		TInfoBox			m_infoBox;
		ElnoRex.Obbera350.Obbera350			m_device;

		private TTextBox			m_textSoll;
		private System.Windows.Forms.Label		m_labelSoll;
		private System.Windows.Forms.TextBox	m_textIst;
		private System.Windows.Forms.Label		m_labelIst;
		private System.Windows.Forms.TextBox	m_textDelta;
		private System.Windows.Forms.Label		m_labelDelta;
		private System.Windows.Forms.Label		m_labelHeaderSoll;
		private System.Windows.Forms.Label		m_labelHeaderIst;
		private System.Windows.Forms.Label		m_labelHeaderDelta;
		private TButtonX		m_buttonStart;
		private TButtonX		m_buttonStop;
		private System.Windows.Forms.Timer		m_timer;
		private TRadioButton	m_radioZero;
		private TRadioButton	m_radioGradient;
		/// <summary>
		/// Set only in ProceedToAppliance after a finished run of either mode; EmptyThePanel
		/// enables the gradient option only while this is true.
		/// </summary>
		bool					m_bZeroRecalDone;
		/// <summary>
		/// Seconds left in stabilization: ProceedToStabilization sets it to 300 and each 1000 ms
		/// timer tick takes one off.
		/// </summary>
		int						m_iTimeUntilNext;
		/// <summary>
		/// Set on the first start click; CancelRecal sends device commands only while it is true.
		/// </summary>
		bool					m_bStartet;
		UICalibrationState		m_calibrationState;
		UICalibrationMode		m_calibrationMode;
		/// <summary>
		/// The IR cell picked by FindIRSensor; its Number, Precision and Unit drive the reading,
		/// its display format and the unit labels.
		/// </summary>
		private Sensor350		m_IRSensor;

		/// <summary>
		/// Both arguments are required. Init must run before anything calls FillList, because the
		/// timer and the tab page are created there.
		/// </summary>
		internal TabPageCalibrationCO2IR(ResourceManager rm, Database database)
		{
			if (rm!=null)
			{
				m_rm= rm;
			}
			else
			{
				throw new ArgumentNullException("rm");
			}
			if (database != null)
			{
				m_database = database;
			}
			else
			{
				throw new ArgumentNullException("database");
			}
			m_messbox = null;

			m_bZeroRecalDone = false;

			Text = Localize.GetText(m_rm, @"Label.RecalCO2IR.Text");
		}

		#region properties

		/// <summary>
		/// gets or sets the device
		/// </summary>
		public override ElnoRex.Obbera350.Obbera350 Device
		{
			set
			{
				m_device = value;
			}

			get
			{
				return this.m_device;
			}
		}


		#endregion // properties

		/// <summary>
		/// Init
		/// </summary>
		public override void Init()
		{
			// Keeps a tab page that is already assigned, otherwise creates one; the timer is
			// created disabled and is switched on only by the stabilization and measuring steps.
			if (TabPage == null)
			{
				this.TabPage = new UltraTabPageControl();
			}
			TabPage.AutoScroll = true;
			m_bConnected = false;
			this.TabPage.Resize += new EventHandler(this.OnResizePage);
			if (TabControl != null)
			{
				TabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnSelectedTabChanged);
				TabControl.SelectedTabChanging += new Infragistics.Win.UltraWinTabControl.SelectedTabChangingEventHandler(this.OnTabChanging);
			}

			this.m_timer = new System.Windows.Forms.Timer();
			m_timer.Interval = 1000;
			this.m_timer.Enabled = false;
			this.m_timer.Tick += new EventHandler(OnTimerTick);
		}

		private void OnResizePage(object sender, EventArgs e)
		{
			if (m_infoBox == null)
				return;
			// The info box follows the page width with a 30 px margin; skipped before
			// EmptyThePanel has built it.
			m_infoBox.Width = this.TabPage.Width-30;
		}

		/// <summary>
		/// Only a setter: each assignment rebuilds the page through FillList.
		/// </summary>
		public override bool Connected
		{
			set
			{
				m_bConnected = value;
				FillList();
			}
		} //END SetConnected


		internal UICalibrationState CalibrationState
		{
			get 
			{
				return m_calibrationState;
			}
		}

		/// <summary>
		/// set the messbox and fil the list with the data
		/// </summary>
		/// <param name="messbox"></param>
		public override void SetActualMessbox(Messbox messbox)
		{
			// The new messbox replaces the old one and the page is rebuilt at once, which also
			// discards any run in progress on the UI side.
			m_messbox = messbox;
			FillList();
		} //END SetActualMessbox

		/// <summary>
		/// get the actual data for the list / display the data
		/// </summary>
		private void FillList()
		{
			//Stop the timer because when we start filling it even hits us while we're initializing

			if (m_timer != null)
				m_timer.Enabled = false;


			// Runs on every call, so all earlier controls and any entered value are dropped and
			// the page returns to the mode choice.
			EmptyThePanel();

			// The page is visible only when connected, a messbox is set, its type is one of the
			// four IR CO2 types and FindIRSensor finds an IR cell.
			if ((m_messbox != null)&& m_bConnected)
			{
				switch (m_messbox.DeviceType)
				{
					case DeviceType.IrCO2:
					case DeviceType.IrCO2HC:
					case DeviceType.IrCO2HCGB350:
					case DeviceType.IrCO2HC408M:
						this.Visible = FindIRSensor();
						break;
					default:
						this.Visible = false;
						break;
				}
			}
			else
			{
				this.Visible = false;
			}


			// The rest applies only to the selected page; a hidden or unselected page still gets
			// its controls rebuilt above.
			if (!m_bConnected || m_messbox == null || !this.Selected)
				return;

			if (m_messbox.DeviceType != DeviceType.IrCO2HC
				&& m_messbox.DeviceType != DeviceType.IrCO2
				&& m_messbox.DeviceType != DeviceType.IrCO2HCGB350
				&& m_messbox.DeviceType != DeviceType.IrCO2HC408M)
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
				return;
			}

			// Any device phase other than Undefined is answered with AbortRecal, so a rebuilt page
			// never starts while the sensor is still in a recalibration.
			CO2IRRecalibration CO2IRStatus = this.m_device.CO2IRRecalibration;
			
			if (CO2IRStatus.Phase != CO2IRRecalPhase.Undefined)
			{	//if we left the menu somehow while the sensor is still recalibrating we reset it
				m_device.CO2IRRecalibration = new CO2IRRecalibration(CO2IRRecalPhase.AbortRecal);
			}

			// Back to Beginning so the next start click reads the mode choice; the resize call
			// sizes the info box just created.
			m_calibrationState = UICalibrationState.Beginning;
			this.OnResizePage(this, null);
		} //END FillList

		/// <summary>
		/// The loop does not stop at the first match, so with several IR cells the last one wins;
		/// with none it returns false and m_IRSensor keeps its old value.
		/// </summary>
		private bool FindIRSensor()
		{
			m_device.CanID = m_messbox.CanID;
			Sensor350[] sensors = m_device.GetSensorData();

			bool sensorFound = false;
			for (int i = 0; i < sensors.Length; i++)
			{
				if (sensors[i].CellType == CellTypes.cellTpIR)
				{
					m_IRSensor = sensors[i];
					sensorFound = true;
				}
			}
			return sensorFound;
		}

		private void EmptyThePanel()
		{
			m_textSoll = null;
			m_labelSoll = null;
			m_textIst = null;
			m_labelIst = null;
			m_textDelta = null;
			m_labelDelta = null;
			m_buttonStart = null;
			m_buttonStop = null;
			m_labelHeaderSoll = null;
			m_labelHeaderIst = null;
			m_labelHeaderDelta = null;
			m_infoBox = null;

			//Pane with the two recalibration options


			m_radioZero = new TRadioButton();
			m_radioZero.AutoSize = true;
			m_radioZero.Text = Localize.GetText(m_rm, "Label.ZeropointCal.Text");
			m_radioZero.Left = 10;
			m_radioZero.Top = 10;
			m_radioZero.Name = "radioZero";
			m_radioZero.TabIndex = 0;

			m_radioGradient = new TRadioButton();
			m_radioGradient.AutoSize = true;
			m_radioGradient.Text = Localize.GetText(m_rm, "Label.GradientRecal.Text");
			m_radioGradient.Left = this.m_radioZero.Left;
			m_radioGradient.Top = this.m_radioZero.Bottom + 10;
			m_radioGradient.Name = "radioGradient";
			m_radioGradient.TabIndex = 1;
			if (m_bZeroRecalDone)	
				m_radioGradient.Enabled = true;	//if there wasnt a zero recal we cant do a gradient recal
			else
				m_radioGradient.Enabled = false;



			// Controls are laid out from the bottom: with a page height of 400 the start button
			// sits at 390 minus its height and the 80 px info box ends 10 px above it.
			int bottomOfTabPage =  this.TabPage.Height - 10;


			m_buttonStart = new TButtonX(m_rm, @"Start");
			m_buttonStart.Left=10;
			m_buttonStart.Top = bottomOfTabPage - this.m_buttonStart.Height;
			m_buttonStart.Enabled=true;
			m_buttonStart.Click+=new System.EventHandler(this.OnNextClicked);
			m_buttonStart.Name="buttonStart";
			m_buttonStart.TabIndex = 3;


			// The cancel button is built here but added to the page only on the first start click.
			m_buttonStop = new TButtonX(m_rm, @"Cancel");
			m_buttonStop.Left = this.m_buttonStart.Right+15;
			m_buttonStop.Top = this.m_buttonStart.Top;
			m_buttonStop.Enabled=true;
			m_buttonStop.Click+=new System.EventHandler(this.OnCancelClicked);



			m_infoBox = new TInfoBox();
			m_infoBox.Height = 80;
			m_infoBox.Top = this.m_buttonStart.Top - 10 - m_infoBox.Height;
			m_infoBox.Left = 10;
			m_infoBox.Text = Localize.GetText(m_rm, "Label.CalType.Text");



			// Clearing removes every earlier control, including the set point, actual and delta
			// boxes from a previous run.
			this.TabPage.Controls.Clear();
			this.TabPage.Controls.Add(m_infoBox);
			this.TabPage.Controls.Add(m_buttonStart);
			this.TabPage.Controls.Add(m_radioZero);
			this.TabPage.Controls.Add(m_radioGradient);


			m_infoBox.Show();
			m_radioZero.Show();
			m_radioZero.Checked = true;					//pro vorreingestellte option
			m_radioGradient.Show();
			m_buttonStart.Show();
			m_buttonStart.Focus();
		}

		/// <summary>
		/// Rebuilds only when this tab becomes selected, the box is connected and IsUpdating is
		/// false.
		/// </summary>
		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			UltraTab prev = e.PreviousSelectedTab;
			if (e.Tab == this && m_bConnected && !IsUpdating)
			{
				Cursor.Current = Cursors.WaitCursor;
				FillList();
				Cursor.Current = Cursors.Default;
			}
		}

		private void OnNextClicked(object sender, EventArgs e)
		{
			m_device.CanID = m_messbox.CanID;
			// Any program state other than Normal blocks the step with error 22020 and leaves the
			// calibration state as it is.
			if (m_device.ProgramState != ProgramState.Normal)
			{
				Obbera.UI.Errors.Error.showError(m_rm, 22020);
				return;
			}

			m_bStartet = true;

			switch (m_calibrationState)
			{
				// Zero mode goes to the filter step, which also asks for the password; gradient
				// mode builds the value boxes and waits for a valid test gas value.
				case UICalibrationState.Beginning:

					SetCalibrationMode();

					this.TabPage.Controls.Add(m_buttonStop);

					if (m_calibrationMode == UICalibrationMode.Zero)
					{
						ProceedToWaitForFilterOrGas();
					}
					else
					{
						AddIstSollBoxes();
						ProceedToSettingGas();
					}
					break;

				// Reached only in zero mode; the value boxes appear now and stabilization forces
				// the set point to 0.
				case UICalibrationState.WaitingForFilterOrGas:

					AddIstSollBoxes();
					ProceedToStabilization();
					break;

				case UICalibrationState.SettingGas:

					//expected value is set
					ProceedToStabilization();
					break;

				// The button is enabled here only once fewer than 270 seconds remain, so the user
				// can cut the stabilization short.
				case UICalibrationState.Stabilization:

					ProceedToMeasuring();
					break;

				// The Done click rebuilds the page, which returns to Beginning with the gradient
				// option now enabled.
				case UICalibrationState.Aplliance:

					FillList();
					break;

				default: FillList(); break;
			}
		}

		private void SetCalibrationMode()
		{
			// Gradient is checked first; with neither option checked the page is rebuilt and
			// m_calibrationMode keeps its previous value.
			if (m_radioGradient.Checked)
				m_calibrationMode = UICalibrationMode.Gradient;
			else if (m_radioZero.Checked)
				m_calibrationMode = UICalibrationMode.Zero;
			else
				FillList();



		}

		/// <summary>
		/// An empty device password skips the prompt; otherwise a modal entry of at most 8
		/// characters must match exactly, and a mismatch shows error 22026.
		/// </summary>
		private bool CheckPassword()
		{
			string password = m_device.Password;
			if (password.Length > 0)
			{	//password check
				SimpleEntry entryDlg = new SimpleEntry();
				entryDlg.TextLabel = Localize.GetText(m_rm, "Label.PasswordRequired.Text");
				entryDlg.IsPassword = true;
				entryDlg.MaxLength = 8;
				entryDlg.ShowDialog();
				if (entryDlg.TextEntry != password)
				{
					Error.showError(m_rm, 22026);
					return false;
				}
				else
					return true;
			}
			else
				return true;
		}

		/// <summary>
		/// The recalibration is aborted only if the user confirms question 22032.
		/// </summary>
		private void OnCancelClicked(object sender, EventArgs e)
		{
			//another question if user realy wants to cancel
			if (Error.showQuestion(m_rm, 22032))
			{
				CancelRecal();
			}
		}

		/// <summary>
		/// The rebuild comes first and is done even when no run was started; device exceptions are
		/// swallowed so the UI flags are still reset.
		/// </summary>
		private void CancelRecal()
		{
			FillList();
			if (!m_bStartet)
			{
				return;
			}
			try
			{
				m_device.CanID = m_messbox.CanID;
				m_device.PumpOn(false);
				m_device.DilutionFactor = 1;
				m_device.CO2IRRecalibration = new CO2IRRecalibration(CO2IRRecalPhase.AbortRecal);
			}
			catch {}
			this.m_timer.Enabled = false;
			m_bStartet = false;
		}

		/// <summary>
		/// Called every second while stabilizing or measuring; it refreshes the actual and delta
		/// boxes and then hands the device phase to CheckAndSwitchStatus.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			m_device.CanID = m_messbox.CanID;


			float gemessenerWert = 0;
			float sollWert = 0;

			// If reading or parsing fails, the value that could not be set stays 0 and the display
			// still updates.
			try
			{
				gemessenerWert = m_device.GetCellVal(m_IRSensor.Number);
				sollWert = 0;

				sollWert = Convert.ToSingle(this.m_textSoll.Text);
			}
			catch
			{
				// Massage von Box bei 0ppm
			}

			// Set point minus measured value: 5 and 4.6 give 0.4.
			float deltaWert =  sollWert - gemessenerWert;


			// Precision above 200 gives 256 minus Precision decimals, so 254 gives "F2" and shows
			// 4.6 as "4.60"; other values show whole numbers.
			string format = "F0";
			if (m_IRSensor.Precision > 200)
				format = "F" + (256 - m_IRSensor.Precision).ToString();
			m_textIst.Text		= gemessenerWert.ToString(format);
			m_textDelta.Text	= deltaWert.ToString(format);

			m_iTimeUntilNext--;

			CO2IRRecalibration deviceStatus = m_device.CO2IRRecalibration;
			CheckAndSwitchStatus(deviceStatus);

		}

		/// <summary>
		/// In stabilization the countdown passes below 270 after 31 ticks from 300, which enables
		/// the button; at 0, or when the device already reports a recal phase, measuring starts.
		/// </summary>
		private void CheckAndSwitchStatus(CO2IRRecalibration deviceStatus)
		{
			if (m_calibrationState == UICalibrationState.Stabilization)
			{
				if (m_iTimeUntilNext < 270)
				{
					m_buttonStart.Enabled = true;
					m_buttonStart.Focus();

					if (m_iTimeUntilNext <= 0)
					{
						m_timer.Enabled = false;
						ProceedToMeasuring();
					}
				}

				//if the Sensor is finished for some reason
				if (deviceStatus.Phase == CO2IRRecalPhase.ZeroPointRecal || deviceStatus.Phase == CO2IRRecalPhase.GradientRecal)
				{
					m_timer.Enabled = false;
					ProceedToMeasuring();
				}
			}

			// During measuring the device phase returning to Undefined is taken as completion.
			if (m_calibrationState == UICalibrationState.Measurement)
			{
				if (deviceStatus.Phase == CO2IRRecalPhase.Undefined)
				{	//the measurment is completed
					m_timer.Enabled = false;
					ProceedToAppliance();
				}
			}
		}
		
		
		private void OnExpectedValueChanged(object sender, EventArgs e)
		{
			if (this.CorrectExpectedValueEntered())
			{
				m_buttonStart.Enabled = true;
			}
			else
			{
				m_buttonStart.Enabled = false;
			}
		}

		/// <summary>
		/// A trailing decimal separator is dropped before parsing, so "5." is accepted as 5.
		/// </summary>
		internal bool CorrectExpectedValueEntered()
		{
			try
			{
				string fixedString = this.m_textSoll.Text;
				string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
				if (m_textSoll.Text.EndsWith(decimalSeparator))
				{
					fixedString = fixedString.Substring(0, fixedString.Length - decimalSeparator.Length);
				}
				int decPointPos = fixedString.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				// With more than two decimals the box itself is cut: "12.345" has its separator at
				// 2 and length 6, so it becomes "12.34"; a leading separator is not cut.
				if (decPointPos > 0 && (fixedString.Length - decPointPos > 3))
				{	// if we already have more than 2 decimals cut off the rest
					m_textSoll.Text = m_textSoll.Text.Substring(0, decPointPos + 3);
					m_textSoll.SelectionStart = m_textSoll.Text.Length;
				}

				// Parsed with the current culture, matching the separator used above; values from
				// 1.0 to 50.0 inclusive pass.
				float asd = float.Parse(fixedString);
				if (	//the test gas is out of range
					asd < 1.0 ||
					asd > 50.0)
				{
					this.m_textSoll.ErrorString = Localize.GetText(m_rm, "Label.CO2Limits.Text");
					this.m_textSoll.Focus();

					return false;
				}
			}
			catch
			{
				// An empty or unparsable entry lands here with the no-value message and focus back
				// in the box.
				this.m_textSoll.ErrorString = Localize.GetText(m_rm, "Label.CO2NoValue.Text");
				this.m_textSoll.Focus();
				return false;
			}
			this.m_textSoll.ErrorString = string.Empty;
			return true;
		}



		/// <summary>
		/// Wait for User to connect filter or connect testgas randleitung
		/// </summary>
		internal void ProceedToWaitForFilterOrGas()
		{
			// The state and button text change before the password check; a failed check rebuilds
			// the page back to Beginning.
			this.m_calibrationState = UICalibrationState.WaitingForFilterOrGas;
			this.m_buttonStart.Text = Localize.GetText(m_rm, "Button.Continue.Text");
			this.m_timer.Enabled = false;

			//check password, starting here so we can srtart on the next click again
			if (!this.CheckPassword())
			{
				FillList();
				return;
			}

			// The mode options are locked once the password passes, so the chosen mode cannot
			// change mid-run.
			this.m_radioGradient.Enabled = false;
			this.m_radioZero.Enabled = false;

			m_buttonStart.Focus();

			switch (m_calibrationMode)
			{
				case UICalibrationMode.Zero:
					m_infoBox.Text = Localize.GetText(m_rm, "Label.Absoper.Text");
					break;

				case UICalibrationMode.Gradient:
					m_infoBox.Text = Localize.GetText(m_rm, "Label.Testgas.Text");
					break;

				default:
					throw new NotImplementedException("new strange CalibrationMode found");


			}
		}


		/// <summary>
		/// Needs AddIstSollBoxes first, because the handler is hooked to the set point box that
		/// method creates; start stays disabled until the value validates.
		/// </summary>
		internal void ProceedToSettingGas()
		{
			this.m_buttonStart.Text = Localize.GetText(m_rm, "Button.Continue.Text");
			this.m_textSoll.TextChanged += new EventHandler(this.OnExpectedValueChanged);
			m_infoBox.Text = Localize.GetText(m_rm, "Label.ExpectedValue.Text");
			m_calibrationState = UICalibrationState.SettingGas;

			m_buttonStart.Enabled = false;
			m_textSoll.Focus();
			return;
		}


		/// <summary>
		/// the sensor has to stabilize for 300 seconds = 5 minutes
		/// </summary>
		internal void ProceedToStabilization()
		{
			// 300 seconds at one tick per second is the five-minute stabilization.
			m_iTimeUntilNext = 300;
			this.m_buttonStart.Enabled = false;

			this.m_device.PumpOn(true);

			if (m_radioZero.Checked)
				m_textSoll.Text = "0";	//manchmal ist der wert schon initial auf 0?

			// With an empty set point the state stays where it was and no phase is sent.
			if (m_textSoll.Text != "")
			{
				m_calibrationState = UICalibrationState.Stabilization;


				this.m_timer.Enabled = true;
				m_infoBox.Text = Localize.GetText(m_rm, "Label.Stabilzing.Text");
				m_textSoll.Enabled = false;



				// The prepare phase tells the sensor which run follows; the gradient run also
				// passes the parsed test gas value.
				if (m_calibrationMode == UICalibrationMode.Zero)
				{
					m_device.CO2IRRecalibration = new CO2IRRecalibration(CO2IRRecalPhase.PrepareZeroPointRecal);
				}
				else
				{
					m_device.CO2IRRecalibration = new CO2IRRecalibration(CO2IRRecalPhase.PrepareGradientRecal, float.Parse(m_textSoll.Text));
				}



			}
			return;
		}

		/// <summary>
		/// if stabilization is done we can start the actual measurment
		/// </summary>
		internal void ProceedToMeasuring()
		{
			// Sends the actual recal phase, zero with 0 or gradient with the entered value, then
			// lets the timer wait for the device to report Undefined.
			if (m_calibrationMode == UICalibrationMode.Gradient)
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Label.RecordingGradient.Text");
			}

			else
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Label.RecordingZero.Text");
			}



			this.m_buttonStart.Enabled = false;

			if (m_calibrationMode == UICalibrationMode.Zero)
			{
				m_device.CO2IRRecalibration = new CO2IRRecalibration(CO2IRRecalPhase.ZeroPointRecal, 0);
			}
			else
			{
				m_device.CO2IRRecalibration = new CO2IRRecalibration(CO2IRRecalPhase.GradientRecal, float.Parse(m_textSoll.Text));
			}

			m_calibrationState = UICalibrationState.Measurement;

			m_timer.Enabled = true;

			m_buttonStart.Focus();
		}


		/// <summary>
		/// Shows the result text, turns the start button into Done, hides cancel and switches the
		/// pump off; setting m_bZeroRecalDone unlocks gradient on the next rebuild.
		/// </summary>
		internal void ProceedToAppliance()
		{
			if (m_calibrationMode == UICalibrationMode.Gradient)
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Label.NewCalDataGradient.Text");
			}

			else
			{
				m_infoBox.Text = Localize.GetText(m_rm, "Label.NewCalDataZero.Text");
			}


			this.m_buttonStart.Enabled = true;
			this.m_buttonStart.Text = Localize.GetText(m_rm, "Button.Done.Text");

			m_buttonStop.Hide();

			m_calibrationState = UICalibrationState.Aplliance;

			this.m_bZeroRecalDone = true;


			this.m_device.PumpOn(false);

			this.m_buttonStart.Focus();

		}

		/// <summary>
		/// draws and fills in the Boxes for Ist and Sollwert
		/// </summary>
		internal void AddIstSollBoxes()
		{
			// The radio buttons are only hidden, so their positions still anchor the headers,
			// which are spaced 109 px apart.
			m_radioGradient.Hide();
			m_radioZero.Hide();

			m_labelHeaderSoll = new TLabel();
			m_labelHeaderSoll.Text = Localize.GetText(m_rm, "Label.SetPoint.Text");
			m_labelHeaderSoll.Top = m_radioZero.Top;
			m_labelHeaderSoll.Left = m_radioZero.Left;
			TabPage.Controls.Add(m_labelHeaderSoll);
			m_labelHeaderSoll.Show();

			m_labelHeaderIst = new TLabel();
			m_labelHeaderIst.Text = Localize.GetText(m_rm, "Label.ActualValue.Text");
			m_labelHeaderIst.Top = m_labelHeaderSoll.Top;
			m_labelHeaderIst.Left = m_labelHeaderSoll.Right + 109;
			TabPage.Controls.Add(m_labelHeaderIst);
			m_labelHeaderIst.Show();

			m_labelHeaderIst = new TLabel();
			m_labelHeaderIst.Text = Localize.GetText(m_rm, "Label.ActualValue.Text");
			m_labelHeaderIst.Top = m_labelHeaderSoll.Top;
			m_labelHeaderIst.Left = m_labelHeaderSoll.Right + 109;
			TabPage.Controls.Add(m_labelHeaderIst);
			m_labelHeaderIst.Show();

			m_labelHeaderDelta = new TLabel();
			m_labelHeaderDelta.Text = Localize.GetText(m_rm, "Label.Delta.Text");
			m_labelHeaderDelta.Top = m_labelHeaderSoll.Top;
			m_labelHeaderDelta.Left = m_labelHeaderIst.Right + 109;
			TabPage.Controls.Add(m_labelHeaderDelta);
			m_labelHeaderDelta.Show();


			// Only the set point box is editable and masked to unsigned floats; the actual and
			// delta boxes are disabled and filled by the timer.
			m_textSoll = new TTextBox();
			m_textSoll.TabIndex = 2;
    			m_textSoll.Enabled = true;
			m_textSoll.Left = m_labelHeaderSoll.Left;
			m_textSoll.Top = m_labelHeaderSoll.Bottom + 6;
			m_textSoll.Width = 80;
			m_textSoll.Masked = TTextBox.Mask.UnsignedFloat;
			m_textSoll.Name = "textSoll";
			TabPage.Controls.Add(m_textSoll);

			m_labelSoll = new TLabel();
			// Needs m_IRSensor from FindIRSensor for the unit shown next to each box.
			m_labelSoll.Text = Unit.GetUnitName(m_IRSensor.Unit);
			m_labelSoll.Left = this.m_textSoll.Right + 5;
			m_labelSoll.Top = this.m_textSoll.Top + 2;
			TabPage.Controls.Add(m_labelSoll);

			m_textIst = new TTextBox();
			m_textIst.Left = m_labelHeaderIst.Left;
			m_textIst.Top = this.m_textSoll.Top;
			m_textIst.Width = 80;
			m_textIst.Enabled = false;
			m_textIst.Text = "";
			TabPage.Controls.Add(m_textIst);

			m_labelIst = new TLabel();
            m_labelIst.Text = Unit.GetUnitName(m_IRSensor.Unit);
			m_labelIst.Left = this.m_textIst.Right + 5;
			m_labelIst.Top = this.m_textIst.Top + 2;
			TabPage.Controls.Add(m_labelIst);


			m_textDelta = new TTextBox();
			m_textDelta.Left = m_labelHeaderDelta.Left;
			m_textDelta.Top = this.m_textSoll.Top;
			m_textDelta.Width = 80;
			m_textDelta.Enabled = false;
			m_textDelta.Text = "";
			TabPage.Controls.Add(m_textDelta);

			m_labelDelta = new TLabel();
            m_labelDelta.Text = Unit.GetUnitName(m_IRSensor.Unit);
			m_labelDelta.Left = this.m_textDelta.Right + 5;
			m_labelDelta.Top = this.m_textDelta.Top + 2;
			TabPage.Controls.Add(m_labelDelta);
		}

		private void OnTabChanging(object sender, SelectedTabChangingEventArgs e)
		{
			//if the tabpage that is changing is either this one (then we are already in lockdown and leaving is harmless)
			//or the state is not beginning (because then there is stuff going on we might kill) everything is alright
			if(e.Tab != this && this.m_calibrationState != UICalibrationState.Beginning)
			{
				//another question if user realy wants to cancel
				if(Error.showQuestion(m_rm, 22032))
				{
					CancelRecal();
				}
				else
				{
					// Declining keeps the user on this tab and leaves the run going; confirming
					// aborts it through CancelRecal.
					e.Cancel = true;
				}
			}
		}
	}
}
