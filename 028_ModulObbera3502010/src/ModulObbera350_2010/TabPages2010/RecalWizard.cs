/*
 * Dialogs to recalibrate one sensor of a 350-2010 device. The constructor reads the sensor's
 * recalibration value from the device once and shows it, prefilling the nominal test-gas value
 * with the sensor's Soll. The recal button checks the entry, sends nominal value, the value read
 * at opening and Mode to the device, then closes with OK. RecalWizardCO2IR adds a zero-point or
 * gradient choice and overrides Mode to match it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using ElnoRex.Obbera350_2010;
using SydaTia;

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    /// <summary>Recalibration of one 350-2010 sensor: the box reads the test gas, the user enters its nominal value.</summary>
    public class RecalWizard : Form
    {
        protected readonly ResourceManager m_rm;
        protected readonly Sensor350_2010 m_sensor;
        protected readonly ElnoRex.Obbera350_2010.Obbera350_2010 m_device;
        protected readonly FlowLayoutPanel m_panel = new FlowLayoutPanel();
        private readonly Label m_labelActual = new Label();
        private readonly TextBox m_textSoll = new TextBox();

        public RecalWizard(ResourceManager rm, Sensor350_2010 sensor, List<SensorType2010> sensorTypes, ElnoRex.Obbera350_2010.Obbera350_2010 device)
        {
            m_rm = rm;
            m_sensor = sensor;
            m_device = device;
            Text = Localize.GetText(rm, "Header.Recal.Text") + " " + sensor.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Size = new Size(420, 220);
            m_panel.Dock = DockStyle.Fill;
            m_panel.FlowDirection = FlowDirection.TopDown;
            m_labelActual.AutoSize = true;
            m_panel.Controls.Add(m_labelActual);
            m_panel.Controls.Add(new Label { AutoSize = true, Text = Localize.GetText(rm, "Label.TestGas.Text") });
            // Current culture both for showing and for parsing in OnRecal, so the decimal
            // separator matches.
            m_textSoll.Text = sensor.Soll.ToString(CultureInfo.CurrentCulture);
            m_panel.Controls.Add(m_textSoll);
            Button buttonOK = new Button { Text = Localize.GetText(rm, "Button.Recal.Text") };
            buttonOK.Click += OnRecal;
            m_panel.Controls.Add(buttonOK);
            Controls.Add(m_panel);
            // Read only here; Actual is not refreshed before it is sent.
            ReadActual();
        }

        protected float Actual { get; private set; }

        /// <summary>Calibration mode the device is told (0: span with test gas).</summary>
        protected virtual byte Mode { get { return 0; } }

        private void ReadActual()
        {
            Actual = m_device.GetSensorRecalValue(m_sensor.CellType, false, m_sensor.Unit).fViewValue;
            // Shown with the sensor's Precision as decimals, e.g. Precision 1 turns 20.46 into
            // "20.5".
            m_labelActual.Text = Localize.GetText(m_rm, "Label.ActualValue.Text") + ": " + Actual.ToString("F" + m_sensor.Precision, CultureInfo.CurrentCulture);
        }

        private void OnRecal(object sender, EventArgs e)
        {
            float fSoll;
            // Non-numbers, negative values and values above MaxValue are rejected with message
            // 28050 and the dialog stays open; 0 and MaxValue are accepted.
            if (!float.TryParse(m_textSoll.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out fSoll) || fSoll < 0 || fSoll > m_sensor.MaxValue)
            {
                Obbera.UI.Errors.Error.showError(this, m_rm, 28050);
                return;
            }
            m_device.SetSensorRecalData(m_sensor.CellType, fSoll, Actual, Mode);
            // Setting DialogResult closes a dialog shown with ShowDialog.
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>Recalibration of the CO2 infrared sensor: zero point (fresh air) or gradient (test gas).</summary>
    public class RecalWizardCO2IR : RecalWizard
    {
        private readonly RadioButton m_radioZero = new RadioButton { AutoSize = true, Checked = true };

        public RecalWizardCO2IR(ResourceManager rm, Sensor350_2010 sensor, List<SensorType2010> sensorTypes, ElnoRex.Obbera350_2010.Obbera350_2010 device)
            : base(rm, sensor, sensorTypes, device)
        {
            m_radioZero.Text = Localize.GetText(rm, "Radio.ZeroPoint.Text");
            // Both radio buttons sit in m_panel, so checking one clears the other; zero point
            // starts checked.
            m_panel.Controls.Add(m_radioZero);
            m_panel.Controls.Add(new RadioButton { AutoSize = true, Text = Localize.GetText(rm, "Radio.Gradient.Text") });
            // Moves the zero-point option to the top of the panel; the gradient option stays after
            // the button.
            m_panel.Controls.SetChildIndex(m_radioZero, 0);
        }

        /// <summary>
        /// 1 for zero point, 2 for gradient, never the base class's 0.
        /// </summary>
        protected override byte Mode { get { return (byte)(m_radioZero.Checked ? 1 : 2); } }
    }
}
