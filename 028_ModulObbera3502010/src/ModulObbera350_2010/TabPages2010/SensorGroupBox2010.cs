/*
 * Builds and maintains one tab showing a single sensor slot of the device: identity, check and
 * recalibration dates, filter usage, an editable cut-off level, an optional NO2 addition, a table
 * of past recalibrations and a calibration graph. Init must run first to create and lay out every
 * control, and only then may Sensor be assigned, because its setter calls Fill, which writes into
 * those controls. Fill shows or hides rows for the current sensor, reflows the rows below any it
 * hides, and finally calls FillRecalData and OnResize. User edits are reported through
 * CutOffValueChanged and ButtonResetClicked, and the owner reads back IsCutOffDirty,
 * NewCutOffValue and NO2Addition.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Drawing;
using System.Globalization;

using ElnoRex.Obbera350_2010;
using SydaTia;
using ElnoRex;

using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinProgressBar;

using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using System.Windows.Forms;

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    public class SensorGroupBox : UltraTab
    {
        private Sensor350_2010 m_sensor;
        private ResourceManager m_rm;
        /// <summary>
        /// Zero-based slot index; it is used only for the tab caption, which shows it one-based.
        /// </summary>
        private int m_iSlot;
        /// <summary>
        /// Set by OnCutOffValueChanged after a user edit; this class never clears it, so the owner
        /// resets it through IsCutOffDirty.
        /// </summary>
        private bool m_bIsCutOffDirty;
        private TLabel m_labelSerialNumberValue;
        private TLabel m_labelLastCheckValue;
        private TLabel m_labelLastRecalValue;
        private TLabel m_labelFilter;
        private TLabel m_labelCutOffLimits;
        private TLabel m_labelCutOffLevels;
        private TLabel m_labelNO2Addition;
        private TTextBox m_textNO2Addition;
        private TLabel m_labelNO2AdditionUnit;
        private UltraProgressBar m_ProgressFilter;
        private TButtonX m_buttonRecal;
        private TButtonX m_buttonResetFilter;
        private TNumericUpDown m_upDownCutOffLevel;
        private ListView m_listViewRecals;
        private CalibrationGraph m_calGraph;
        /// <summary>
        /// False while Fill is writing values into the controls, so that the change events those
        /// writes raise are not taken as user edits.
        /// </summary>
        private bool m_bIsFilled;
        private Panel m_panel;
        private ElnoRex.Obbera350_2010.Obbera350_2010 m_obbera350_2010;
        private List<SensorType2010> m_sensorTypes;
        /// <summary>
        /// True only when the sensor is a CO2 type and the device reports the NO2 addition as
        /// useful; it decides both the row's visibility and whether NO2Addition returns a number.
        /// </summary>
        private bool m_bHasNO2Addition;

        public delegate void ValueChangedEventHandler(object sender, EventArgs eventArgs);
        public virtual event ValueChangedEventHandler CutOffValueChanged;

        public delegate void ButtonResetClickedHander(SensorGroupBox sender, EventArgs eventArgs);
        public virtual event ButtonResetClickedHander ButtonResetClicked;
        
        public Sensor350_2010 Sensor
        {
            get
            {
                return m_sensor;
            }
            set
            {
                // Numbers greater than NUMBER_OF_SENSOR_SLOTS are rejected before anything is
                // stored. The -1 used for an empty slot passes this check, and Fill then hides the
                // tab.
                NValidate.Framework.Demand
                  .That(value.Number, "value.Number").IsLessThanOrEqualTo(Constants350.NUMBER_OF_SENSOR_SLOTS);

                m_sensor = value;
                // Fill uses the controls created by Init, so Init must already have run on this
                // instance.
                Fill();
            }
        }

        public bool IsCutOffDirty
        {
            get
            {
                return m_bIsCutOffDirty;
            }
            set
            {
                m_bIsCutOffDirty = value;
            }
        }

        public int NewCutOffValue
        {
            get
            {
                // The decimal is truncated toward zero by the cast, so 12.9 would be read as 12.
                return (int)m_upDownCutOffLevel.Value;
            }
        }

        public SensorGroupBox(int iSlot, ResourceManager rm, ElnoRex.Obbera350_2010.Obbera350_2010 obbera350_2010)
        {
            m_obbera350_2010 = obbera350_2010;
            // -1 marks the slot as empty. Fill tests for exactly this value and keeps the tab
            // hidden until a real sensor is assigned.
            m_sensor.Number = -1;
            m_iSlot = iSlot;
            m_rm = rm;
            m_bHasNO2Addition = false;
            m_sensorTypes = new List<SensorType2010>();
            // The "#" in the localized caption becomes the one-based slot, so slot 0 is shown as
            // 1.
            this.Text = Localize.GetText(m_rm, "Group.Slot.Text").Replace("#", (iSlot + 1).ToString());
        }

        public void Init()
        {
            m_panel = new Panel();
            m_panel.BackColor = System.Drawing.Color.Transparent;
            m_panel.AutoScroll = true;
            // Scrollable content goes into this panel. The two buttons are added to the tab page
            // itself so that they stay below the panel, whose height OnResize reduces to leave
            // room for them.
            this.TabPage.Controls.Add(m_panel);

            // Serial Number
            int iDistanceTop = 4;
            int iLeftContent = 10;
            int iDistanceTopLabels = 8;

            TLabel labelSerialNumber = new TLabel();
            labelSerialNumber.Left = iLeftContent;
            labelSerialNumber.Top = iDistanceTop;
            labelSerialNumber.Text = Localize.GetText(m_rm, "Label.SerialNumber.Text");
            m_panel.Controls.Add(labelSerialNumber);

            m_labelSerialNumberValue = new TLabel();
            m_labelSerialNumberValue.Top = labelSerialNumber.Top;
            m_panel.Controls.Add(m_labelSerialNumberValue);

            // Last check
            TLabel labelLastCheck = new TLabel(Localize.GetText(m_rm, "Label.LastCheck.Text"),
                iLeftContent, labelSerialNumber.Bottom + iDistanceTopLabels);

            m_labelLastCheckValue = new TLabel("-",
                labelLastCheck.Right + iDistanceTopLabels, labelLastCheck.Top);

            m_panel.Controls.Add(labelLastCheck);
            m_panel.Controls.Add(m_labelLastCheckValue);

            // Last Recal
            TLabel labelLastRecal = new TLabel(Localize.GetText(m_rm, "Label.LastRecal.Text"),
                iLeftContent, labelLastCheck.Bottom + iDistanceTopLabels);

            m_labelLastRecalValue = new TLabel("-",
                labelLastRecal.Right + iDistanceTopLabels, labelLastRecal.Top);

            m_panel.Controls.Add(labelLastRecal);
            m_panel.Controls.Add(m_labelLastRecalValue);

            // Filter
            m_labelFilter = new TLabel(Localize.GetText(m_rm, "Label.ppmhCounter.Text"),
                iLeftContent, labelLastRecal.Bottom + iDistanceTopLabels);
            m_labelFilter.Hide();
            m_panel.Controls.Add(m_labelFilter);

            m_ProgressFilter = new UltraProgressBar();
            m_ProgressFilter.Style = Infragistics.Win.UltraWinProgressBar.ProgressBarStyle.Continuous;
            m_ProgressFilter.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            m_ProgressFilter.Width = 200;
            // Placeholder maximum; Fill replaces it with the sensor's filter lifetime before
            // setting a value.
            m_ProgressFilter.Maximum = 1;
            m_ProgressFilter.Left = m_labelFilter.Right + iDistanceTopLabels;
            m_ProgressFilter.Top = m_labelFilter.Top - 2;
            m_ProgressFilter.TextVisible = true;
            m_ProgressFilter.FillAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.HorizontalWithGlassLeft50;
            m_ProgressFilter.FillAppearance.BackColor = System.Drawing.Color.Green;
            m_ProgressFilter.FillAppearance.BackColor2 = System.Drawing.Color.Red;
            // Sized to the label's text height plus 4 so that the bar's own text fits inside it.
            m_ProgressFilter.Height = TextRenderer.MeasureText(m_labelFilter.Text, TabPage.Font).Height + 4;

            m_ProgressFilter.Hide();
            m_panel.Controls.Add(m_ProgressFilter);

            m_buttonRecal = new TButtonX(m_rm, "Recal");
            m_buttonRecal.Hide();
            m_buttonRecal.Click += new System.EventHandler(this.OnRecal);
            // Like the reset button below, this button is shown or hidden by Fill and positioned
            // by OnResize; it is not placed here.
            this.TabPage.Controls.Add(m_buttonRecal);

            m_buttonResetFilter = new TButtonX(m_rm, "ResetFilterTime");
            m_buttonResetFilter.Click += new EventHandler(ResetFilter_Click);
            m_buttonResetFilter.Hide();
            this.TabPage.Controls.Add(m_buttonResetFilter);

            m_labelCutOffLevels = new TLabel(Localize.GetText(m_rm, "Label.CutOff.Text"),
                iLeftContent, m_labelFilter.Bottom + iDistanceTopLabels);
            m_labelCutOffLevels.Hide();
            m_panel.Controls.Add(m_labelCutOffLevels);

            m_upDownCutOffLevel = new TNumericUpDown();

            m_upDownCutOffLevel.Width = 70;
            // These bounds come from the sensor held at the time Init runs. Fill sets them again
            // for each sensor that has a cut-off level.
            m_upDownCutOffLevel.Minimum = (decimal)(int)m_sensor.MinValue;
            m_upDownCutOffLevel.Maximum = (decimal)(int)m_sensor.MaxValue;
            m_upDownCutOffLevel.Value = (decimal)(int)m_sensor.ActualValue;
            m_upDownCutOffLevel.Left = m_labelCutOffLevels.Right + iDistanceTopLabels;
            m_upDownCutOffLevel.Top = m_labelCutOffLevels.Top - 2;

            // Both the value change and each key press route to the same handler. Typed input
            // counts as an edit before the control commits its value.
            this.m_upDownCutOffLevel.ValueChanged += new EventHandler(this.OnCutOffValueChanged);

            m_upDownCutOffLevel.KeyPress += new KeyPressEventHandler(this.OnCutOffValueChanged);

            this.m_upDownCutOffLevel.Hide();

            m_panel.Controls.Add(m_upDownCutOffLevel);

            m_labelCutOffLimits = new TLabel();
            m_labelCutOffLimits.Hide();

            m_labelCutOffLimits.Left = m_upDownCutOffLevel.Right + 5;
            m_labelCutOffLimits.Top = m_labelCutOffLevels.Top;

            m_panel.Controls.Add(m_labelCutOffLimits);

            m_labelNO2Addition = new TLabel();
            m_labelNO2Addition.Left = iLeftContent;
            m_labelNO2Addition.Top = m_labelCutOffLimits.Bottom + iDistanceTopLabels;
            m_labelNO2Addition.Text = Localize.GetText(m_rm, "Label.NO2Addition.Text");
            m_panel.Controls.Add(m_labelNO2Addition);

            m_textNO2Addition = new TTextBox();
            m_textNO2Addition.Masked = TTextBox.Mask.Mask_Signed_Float;
            m_textNO2Addition.Width = m_upDownCutOffLevel.Width;
            m_textNO2Addition.Top = m_labelNO2Addition.Top - 2;
            // Editing the NO2 addition raises the same cut-off change path, so the owner sees one
            // dirty flag for both inputs.
            m_textNO2Addition.TextChanged += new EventHandler(this.OnCutOffValueChanged);
            m_panel.Controls.Add(m_textNO2Addition);

            m_labelNO2AdditionUnit = new TLabel();
            m_labelNO2AdditionUnit.Text = "%";
            m_labelNO2AdditionUnit.Top = m_labelNO2Addition.Top;
            m_panel.Controls.Add(m_labelNO2AdditionUnit);

            m_listViewRecals = new System.Windows.Forms.ListView();
            m_listViewRecals.View = View.Details;
            m_listViewRecals.FullRowSelect = true;
            m_listViewRecals.GridLines = true;
            m_listViewRecals.HideSelection = false;
            m_listViewRecals.Activation = ItemActivation.Standard;
            m_listViewRecals.LabelEdit = false;
            m_listViewRecals.MultiSelect = false;

            m_listViewRecals.Left = m_ProgressFilter.Right + 20;
            m_listViewRecals.Top = 10;
            m_listViewRecals.Width = 300;
            m_listViewRecals.Height = 196;

            m_listViewRecals.Columns.Add(m_rm.GetString("Column.Date.Text"), 70, HorizontalAlignment.Left);
            m_listViewRecals.Columns.Add(m_rm.GetString("Column.Reference.Text"), 70, HorizontalAlignment.Left);
            m_listViewRecals.Columns.Add(m_rm.GetString("Column.Actual.Text"), 70, HorizontalAlignment.Left);
            // A width of -2 makes the last column size itself from its header and fill the space
            // left in the list.
            m_listViewRecals.Columns.Add(m_rm.GetString("Column.CalFactor.Text"), -2, HorizontalAlignment.Left);

            m_panel.Controls.Add(m_listViewRecals);

            m_calGraph = new CalibrationGraph();
            m_calGraph.Left = m_listViewRecals.Right + 15;
            m_calGraph.Top = m_listViewRecals.Top;
            m_calGraph.Height = m_listViewRecals.Height;
            m_calGraph.Width = 300;
            m_panel.Controls.Add(m_calGraph);

            // Takes the rightmost edge of all row labels, so every value control lines up in one
            // column. Example: label right edges 90, 120 and 110 put the values at 125 after the 5
            // pixel gap.
            int iRight = iLeftContent;

            if (iRight < labelSerialNumber.Right)
                iRight = labelSerialNumber.Right;
            if (iRight < labelLastCheck.Right)
                iRight = labelLastCheck.Right;
            if (iRight < labelLastRecal.Right)
                iRight = labelLastRecal.Right;
            if (iRight < m_labelFilter.Right)
                iRight = m_labelFilter.Right;
            if (iRight < m_labelCutOffLevels.Right)
                iRight = m_labelCutOffLevels.Right;
            if (iRight < m_labelNO2Addition.Right)
                iRight = m_labelNO2Addition.Right;

            iRight += 5;

            m_labelSerialNumberValue.Left = iRight;
            m_labelLastRecalValue.Left = iRight;
            m_labelLastCheckValue.Left = iRight;
            m_upDownCutOffLevel.Left = iRight;
            m_ProgressFilter.Left = iRight;
            m_textNO2Addition.Left = iRight;

            // The limits label and the unit label are moved again because the controls they follow
            // have just been shifted to the new column.
            m_labelCutOffLimits.Left = m_upDownCutOffLevel.Right + 5;
            m_labelNO2AdditionUnit.Left = m_textNO2Addition.Right + 5;

            Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.GlassTop37;

            // Resizing is subscribed only after all controls exist, and OnResize additionally
            // returns early while the reset button is still null.
            TabPage.Resize += OnResize;

            // The tab stays hidden until Fill finds a sensor with a number other than -1.
            this.Visible = false;
        }

        public void Fill()
        {
            // Cleared first so that the control writes below do not set IsCutOffDirty or raise
            // CutOffValueChanged; it is set back to true only after FillRecalData has finished.
            m_bIsFilled = false;
            if (m_sensor.Number == -1)
            {
                this.Visible = false;
                return;
            }

            SetColors();

            // the combined COH2 cell is shown as CO
            if (m_sensor.Name.ToUpperInvariant() == "COH2")
            {
                this.Text = "CO";
            }
            else
            {
                this.Text = m_sensor.Name;
            }
            this.Visible = true;
            m_labelSerialNumberValue.Text = m_sensor.SerialNumber.ToString();
            // Dates on or before 1 Jan 2010 are skipped, and the label keeps its current text,
            // which is "-" from Init. Any exception while the date is read or formatted is
            // swallowed for the same effect.
            try
            {
                if (m_sensor.CheckDate > new DateTime(2010, 1, 1))
                {
                    m_labelLastCheckValue.Text = m_sensor.CheckDate.ToString("G", DateTimeFormatInfo.CurrentInfo);
                }
            }
            catch
            {
                // Nichts
            }

            try
            {
                if (m_sensor.DateLastNachKal > new DateTime(2010, 1, 1))
                {
                    m_labelLastRecalValue.Text = m_sensor.DateLastNachKal.ToString("G", DateTimeFormatInfo.CurrentInfo);
                }
            }
            catch
            {
                // Nichts
            }

            if (m_sensor.HasFilterTimeToBeReset)
            {
                m_ProgressFilter.Maximum = (int)m_sensor.FilterLifeTime;
                // Usage is lifetime minus remaining. Example: lifetime 10000 and remaining 2500
                // give 7500, and the text shows 7500 and 10000 with group separators under
                // "#,##0".
                int iActual = (int)(m_sensor.FilterLifeTime - m_sensor.FilterRemaining);

                // If setting Value throws, the exception is swallowed and the bar keeps its
                // previous value, while the text below still shows the computed numbers.
                try
                {
                    m_ProgressFilter.Value = iActual;
                }
                catch
                {
                    // Nichts
                }

                m_ProgressFilter.Text = Localize.GetText(m_rm, "Progress.ppmhCounter.Text").Replace("#1", iActual.ToString("#,##0")).Replace("#2", m_sensor.FilterLifeTime.ToString("#,##0"));
                m_ProgressFilter.Show();

                m_labelFilter.Show();

                // The reset button is shown but disabled while the filter is practically unused.
                // Example: lifetime 10000 and remaining 9999.95 give 10000.05, which exceeds
                // 10000, so reset is disabled.
                if (m_sensor.FilterRemaining + 0.1F > m_sensor.FilterLifeTime)
                {
                    m_buttonResetFilter.Show();
                    m_buttonResetFilter.Enabled = false;
                }
                else
                {
                    m_buttonResetFilter.Enabled = true;
                    m_buttonResetFilter.Show();
                }
            }
            else
            {
                m_labelFilter.Hide();
                m_ProgressFilter.Hide();
                m_buttonResetFilter.Hide();

                // With the filter row hidden, the cut-off row moves up into its place so that no
                // gap is left.
                m_labelCutOffLevels.Top = m_labelFilter.Top;
                m_upDownCutOffLevel.Top = m_labelCutOffLevels.Top - 2;
                m_labelCutOffLimits.Top = m_labelCutOffLevels.Top;
            }

            if (m_sensor.HasCutOffLevel)
            {
                m_upDownCutOffLevel.Minimum = (decimal)(int)m_sensor.MinValue;
                m_upDownCutOffLevel.Maximum = (decimal)(int)m_sensor.MaxValue;
                m_upDownCutOffLevel.Value = (decimal)(int)m_sensor.ActualValue;
                // The limits use the unrounded min and max, while the up-down control's bounds
                // above are truncated to whole numbers.
                m_labelCutOffLimits.Text = " (" + m_sensor.MinValue.ToString() + " ... " + m_sensor.MaxValue.ToString() + " " + m_sensor.Unit + ")";
                m_labelCutOffLevels.Show();
                m_labelCutOffLimits.Show();
                m_upDownCutOffLevel.Show();
            }
            else
            {
                m_labelCutOffLevels.Hide();
                m_labelCutOffLimits.Hide();
                m_upDownCutOffLevel.Hide();
            }

            // Reset on each Fill so that a CO2 sensor shown earlier does not leave the row visible
            // for another sensor.
            m_bHasNO2Addition = false;
            if (m_sensor.SensorType == SensorType2010.CO2 || m_sensor.SensorType == SensorType2010.CO2_Infra)
            {
                if (m_obbera350_2010.IsNO2AdditionUsefull())
                    m_bHasNO2Addition = true;
            }

            if (m_bHasNO2Addition)
            {
                // Formatted with the current culture, which matches the culture-dependent
                // float.Parse in NO2Addition.
                m_textNO2Addition.Text = m_obbera350_2010.NO2Addition.ToString("F1", NumberFormatInfo.CurrentInfo);

                // Placed 8 pixels below the cut-off label, whose top may already have moved up
                // when the filter row was hidden.
                m_labelNO2Addition.Top = m_labelCutOffLevels.Bottom + 8;
                m_textNO2Addition.Top = m_labelNO2Addition.Top - 2;
                m_labelNO2AdditionUnit.Top = m_labelNO2Addition.Top;

                m_labelNO2Addition.Show();
                m_textNO2Addition.Show();
                m_labelNO2AdditionUnit.Show();
            }
            else
            {
                m_labelNO2Addition.Hide();
                m_textNO2Addition.Hide();
                m_labelNO2AdditionUnit.Hide();
            }

            // Recalibration cannot be started from this tab when the device's country setting is
            // Switzerland.
            if (m_obbera350_2010.Country.IsSwitzerland())
            {
                m_buttonRecal.Hide();
            }
            else
            {
                m_buttonRecal.Show();
            }

            // The graph is shown here, but FillRecalData may hide it again for the cell types it
            // shows in percent, so this call must come before FillRecalData.
            m_calGraph.Show();
            m_listViewRecals.Show();
            FillRecalData();
            m_bIsFilled = true;
            // The buttons, progress bar, list and graph are only placed by OnResize once
            // m_bIsFilled is true, so the call has to come after that flag is set.
            OnResize(this, EventArgs.Empty);
        }

        public float NO2Addition
        {
            get
            {
                // NaN means no value. It is returned when the row is not in use, when the text
                // does not parse, or when the number is outside 0 to 99. Example: "12.5" gives
                // 12.5, while "120" gives NaN.
                if (!m_bHasNO2Addition)
                    return float.NaN;

                try
                {
                    float f = float.Parse(m_textNO2Addition.Text);
                    if (f < 0 || f > 99)
                        f = float.NaN;
                    return f;
                }
                catch
                {
                    return float.NaN;
                }
            }
        }

        private void FillRecalData()
        {
            // Only the list rows are cleared. If there are fewer than two calibrations, the graph
            // keeps the factors it had and the date labels keep the text Fill gave them.
            m_listViewRecals.Items.Clear();
            
            var sensorCalData350 = m_obbera350_2010.GetCalibrationData(m_sensor.CellType);

            if (sensorCalData350.CountRecal > 0)
            {
                // Entry 0 is treated as the last check. When its date is after 1 Jan 2010, it
                // replaces the full date and time written by Fill with a date only.
                DateTime dateLastCheck = sensorCalData350.Calibrations[0].Date;

                if (dateLastCheck > new DateTime(2010, 1, 1))
                {
                    m_labelLastCheckValue.Text = dateLastCheck.ToString("d", DateTimeFormatInfo.CurrentInfo);
                }
            }

            if (sensorCalData350.CountRecal > 1)
            {
                // Entries from index 1 on are recalibrations, so the factor array has one slot
                // fewer than CountRecal. Example: CountRecal 4 gives 3 rows and factors at indices
                // 0 to 2.
                float[] factorArray = new float[sensorCalData350.CountRecal - 1];
                DateTime date = DateTime.MinValue;

                for (int i = 1; i < sensorCalData350.CountRecal; i++)
                {
                    ListViewItem item = new System.Windows.Forms.ListViewItem();
                    item.Text = sensorCalData350.Calibrations[i].Date.ToString("d");

                    // Tracks the latest recalibration date across all entries without relying on
                    // their order.
                    if (sensorCalData350.Calibrations[i].Date > date)
                        date = sensorCalData350.Calibrations[i].Date;

                    // These cell types have their reference and actual values shown in percent
                    // with two decimals, and the graph is hidden for them. All other types are
                    // shown in whole ppm.
                    if (m_sensor.CellType == CellTypes.Flow || (int)m_sensor.CellType == 168239105)
                    {
                        item.SubItems.Add(sensorCalData350.Calibrations[i].Soll.ToString("F2") + " %");
                        item.SubItems.Add(sensorCalData350.Calibrations[i].Ist.ToString("F2") + " %");
                        
                        m_calGraph.Visible = false;
                    }
                    else
                    {
                        item.SubItems.Add(sensorCalData350.Calibrations[i].Soll.ToString("F0") + " ppm");
                        item.SubItems.Add(sensorCalData350.Calibrations[i].Ist.ToString("F0") + " ppm");
                    }

                    item.SubItems.Add(sensorCalData350.Calibrations[i].NachKalfaktor.ToString("F0") + " %");

                    m_listViewRecals.Items.Add(item);

                    factorArray[i - 1] = sensorCalData350.Calibrations[i].NachKalfaktor;
                }

                // Overwrites the last recalibration date that Fill took from the sensor, but only
                // when a recalibration newer than 1 Jan 2010 is present.
                if (date > new DateTime(2010, 1, 1))
                {
                    m_labelLastRecalValue.Text = date.ToString("d", DateTimeFormatInfo.CurrentInfo);
                }

                m_calGraph.Factors = factorArray;
            }
        }

        public ElnoRex.Obbera350_2010.Obbera350_2010 Device
        {
            get
            {
                return m_obbera350_2010;
            }
            set
            {
                m_obbera350_2010 = value;
            }
        }
        public List<SensorType2010> SensorTypes
        { 
            // Write-only; the list is passed unchanged to the recalibration wizards.
            set
            {
                m_sensorTypes = value;
            }
        }

        private void OnRecal(object sender, EventArgs e)
        {
            // Recalibration is refused with error 28004 unless the device is at its main menu.
            if (Device.StatusBox != StatusBox.MainMenu)
            {
                Error.showError(m_rm, 28004);
                return;
            }

            SensorType2010 sensorType350 = m_sensor.SensorType;

            // CO2_IR sensors use their own wizard type; every other sensor type goes through the
            // general wizard.
            if (sensorType350 == SensorType2010.CO2_IR)
            {
                RecalWizardCO2IR wizard = new RecalWizardCO2IR(m_rm, m_sensor, m_sensorTypes, m_obbera350_2010);
                wizard.ShowDialog();
            }
            else
            {
                RecalWizard wizard = new RecalWizard(m_rm, m_sensor, m_sensorTypes, m_obbera350_2010);
                wizard.ShowDialog();
            }

            // The wizard runs modally, so the table and graph are refreshed only after the dialog
            // has closed.
            FillRecalData();
        }

        private void OnCutOffValueChanged(object sender, EventArgs e)
        {
            // Edits only count once Fill has completed, so Fill's own value writes are ignored
            // here.
            if (m_bIsFilled)
            {
                IsCutOffDirty = true;
                CutOffValueChanged(sender, e);
            }
        }

        private void ResetFilter_Click(object sender, EventArgs e)
        {
            // Disabled first so that repeated clicks do nothing. It is enabled again only when a
            // later Fill finds the filter used.
            m_buttonResetFilter.Enabled = false;
            ButtonResetClicked(this,e);
        }

        // get cell specific information
        private void SetColors()
        {
            // Maps the cell type to a color pair. Types that are not listed get Cyan as the first
            // color, and the second stays Cyan except for the four CO2 types, which get White and
            // Black.
            Color color1 = Color.White;
            Color color2 = Color.Cyan;
            switch (m_sensor.CellType)
            {
                case CellTypes.ZA3264872: // CO2 low
                case CellTypes.ZA3264873: // CO2 low BL
                case CellTypes.ZA3264874: // CO2 low him.
                case CellTypes.ZA3264897: // CO2 IR
                    color1 = Color.White;
                    color2 = Color.Black;
                    break;
                case CellTypes.ZA3264878:
                    color1 = Color.Black; // CO
                    break;
                case CellTypes.ZA3264883: // O2
                case CellTypes.ZA3264884: // O2 ext.
                    color1 = Color.Green;
                    break;
                case CellTypes.ZA3264885: // NOh
                    color1 = Color.Red;
                    break;
                case CellTypes.ZA3264886: // NO2
                    color1 = Color.Red;
                    break;
                case CellTypes.ZA3264919: // TW
                case CellTypes.ZA3264920: // TW ext.
                case CellTypes.ZA3273214: // Nbl
                case CellTypes.ZA3264923: // Pitot
                    color1 = Color.Orange;
                    break;

                case CellTypes.ZA168304641:
                    color1 = Color.DarkRed;
                    break;
                case CellTypes.ZA168370177:
                    color1 = Color.Blue;
                    break;

                case CellTypes.ZA168566785:
                case CellTypes.ZA168566786:
                    color1 = Color.Orange;
                    break;
                default:
                    color1 = Color.Cyan;
                    break;
            }
        }
        
        private void OnResize(object sender, EventArgs e)
        {
            // The reset button is the check for whether Init has created the controls; before that
            // there is nothing to lay out.
            if (m_buttonResetFilter == null)
			{
                return;
			}
            m_panel.Top = 0;
            m_panel.Left = 0;
            m_panel.Width = TabPage.Width;
            // The panel leaves room at the bottom for the button row: the button height plus 20
            // pixels.
            m_panel.Height = TabPage.Height - m_buttonResetFilter.Height - 20;

            if (m_bIsFilled)
            {
                m_buttonRecal.Left = 10;
                // The buttons sit 10 pixels above the tab's bottom edge, with the reset button 15
                // pixels to the right of the recalibration button.
                m_buttonRecal.Top = TabPage.Height - 10 - m_buttonRecal.Height;
                m_buttonResetFilter.Left = m_buttonRecal.Right + 15;
                m_buttonResetFilter.Top = m_buttonRecal.Top;

                // Width left to the right of the value column, minus a margin scaled for display
                // DPI. Any value above 200 becomes 300. Example: tab width 800, left edge 150 and
                // scale 1 give 626, which becomes 300, while a result of 150 stays 150.
                int iWidth = TabPage.Width - m_ProgressFilter.Left - (int)(24 * UIDefaults.ScaleFactor);

                if (iWidth > 200)
                {
                    iWidth = 300;
                }
                m_ProgressFilter.Width = iWidth;
                // The list and graph follow the bar's new right edge, so they move even when the
                // filter row is hidden.
                m_listViewRecals.Left = m_ProgressFilter.Right + 20;
                m_calGraph.Left = m_listViewRecals.Right + 15;
            }
        }
    }
}
