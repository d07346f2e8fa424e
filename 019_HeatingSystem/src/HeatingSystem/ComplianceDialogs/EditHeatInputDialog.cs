/*
 * Edits the heat input either as the product of fuel consumption and heat content, or as a value
 * typed in directly. The calculated route's text boxes and the manual text box are enabled in turn
 * depending on which radio is checked. On OK, the calculated route stores both factors and their
 * product, while the manual route stores the typed value and sets both factors to 0. After a
 * cancel the properties keep the values passed in.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using DalmeRex;
using SydaTia;

namespace Obbera.Modul.HeatingSystem.ComplianceDialogs
{
    /// <summary>
    /// Edits the heat input: fuel consumption times heat content (the fuel's HHV unless another was measured), or a value typed in.
    /// </summary>
    class EditHeatInputDialog : ComplianceDialog
    {
        private RadioButton m_radioCalculated;
        private RadioButton m_radioManual;
        private TextBox m_textFuelUsage;
        private TextBox m_textHeatContent;
        private TextBox m_textHeatInput;

        public EditHeatInputDialog(ResourceManager rm, bool bManualHeatInput, float fFuelUsage, float fHeatContent, float fHHV,
            string strFuelName, FuelType fuelType, float fHeatInput)
            : base(rm, "Dialog.HeatInput.Text")
        {
            FuelConsumption = fFuelUsage;
            // A heat content of 0 counts as not measured, so the fuel's HHV is offered instead.
            HeatContent = fHeatContent == 0 ? fHHV : fHeatContent;
            HeatInput = fHeatInput;
            // The fuel type's enum name forms part of the resource key for its localized name.
            AddRow(Localize.GetText(rm, "Label.Fuel.Text"), new Label { Text = strFuelName + " (" + Localize.GetText(rm, string.Format("Compliance.FuelType.{0}.Text", fuelType)) + ")", AutoSize = true });
            m_radioCalculated = AddRow(Localize.GetText(rm, "Label.HeatInputCalculated.Text"), new RadioButton { Checked = !bManualHeatInput });
            m_textFuelUsage = AddNumber("Label.FuelUsage.Text", FuelConsumption);
            m_textHeatContent = AddNumber("Label.HeatContent.Text", HeatContent);
            m_radioManual = AddRow(Localize.GetText(rm, "Label.HeatInputManual.Text"), new RadioButton { Checked = bManualHeatInput });
            m_textHeatInput = AddNumber("Label.HeatInput.Text", fHeatInput);
            // CheckedChanged fires on both checking and unchecking, so switching either way
            // re-enables the right inputs; the next line sets the starting state.
            m_radioManual.CheckedChanged += delegate { EnableInputs(); };
            EnableInputs();
            AddButtons();
        }

        public float HeatInput { get; private set; }
        public float FuelConsumption { get; private set; }
        public float HeatContent { get; private set; }

        private void EnableInputs()
        {
            m_textHeatInput.Enabled = m_radioManual.Checked;
            m_textFuelUsage.Enabled = m_textHeatContent.Enabled = !m_radioManual.Checked;
        }

        protected override bool Accept()
        {
            float fUsage, fContent, fHeatInput;
            if (m_radioManual.Checked)
            {
                if (!TryRead(m_textHeatInput, out fHeatInput) || fHeatInput < 0)
                    return false;
                HeatInput = fHeatInput;
                // If these values are passed back into this dialog, a heat content of 0 is
                // replaced by the HHV.
                FuelConsumption = 0;
                HeatContent = 0;
                return true;
            }
            if (!TryRead(m_textFuelUsage, out fUsage) || !TryRead(m_textHeatContent, out fContent) || fUsage < 0 || fContent < 0)
                return false;
            FuelConsumption = fUsage;
            HeatContent = fContent;
            // Example: a fuel usage of 2.5 and a heat content of 40 give a heat input of 100.
            HeatInput = fUsage * fContent;
            return true;
        }
    }
}
