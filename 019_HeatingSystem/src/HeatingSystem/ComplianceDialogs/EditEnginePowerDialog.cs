/*
 * Lets the user choose the engine power from the site-rated value, the calculated value or a typed
 * value. Edit starts as the incoming power and changes only when OK is accepted. The choice
 * preselected on opening is found by comparing the incoming power with the two offered values.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.Modul.HeatingSystem.ComplianceDialogs
{
    /// <summary>
    /// Chooses the engine power: the site-rated value of the equipment data, the value calculated from heat input and specific
    /// fuel consumption, or a value typed in.
    /// </summary>
    class EditEnginePowerDialog : ComplianceDialog
    {
        private float m_fSiteRated;
        private float m_fCalculated;
        private RadioButton m_radioSiteRated;
        private RadioButton m_radioCalculated;
        private RadioButton m_radioManual;
        private TextBox m_textManual;

        public EditEnginePowerDialog(ResourceManager rm, float fSiteRated, float fCalculated, float fHorsePower, bool bEnableCalculated)
            : base(rm, "Dialog.EnginePower.Text")
        {
            m_fSiteRated = fSiteRated;
            m_fCalculated = fCalculated;
            Edit = fHorsePower;
            // The offered values appear as radio texts formatted with default ToString, that is,
            // in the current culture.
            m_radioSiteRated = AddRow(Localize.GetText(rm, "Label.EnginePowerSiteRated.Text"), new RadioButton { Text = fSiteRated.ToString() });
            m_radioCalculated = AddRow(Localize.GetText(rm, "Label.EnginePowerCalculated.Text"), new RadioButton { Text = fCalculated.ToString(), Enabled = bEnableCalculated });
            m_radioManual = AddRow(Localize.GetText(rm, "Label.EnginePowerManual.Text"), new RadioButton());
            m_textManual = AddNumber("Label.EnginePower.Text", fHorsePower);
            // Matching uses a tolerance of 0.01. With site-rated 100 and power 100.005 the
            // site-rated choice is checked; the calculated choice is checked only when enabled and
            // within 0.01; any other value falls back to manual.
            if (Math.Abs(fSiteRated - fHorsePower) < 0.01)
                m_radioSiteRated.Checked = true;
            else if (bEnableCalculated && Math.Abs(fCalculated - fHorsePower) < 0.01)
                m_radioCalculated.Checked = true;
            else
                m_radioManual.Checked = true;
            m_radioManual.CheckedChanged += delegate { m_textManual.Enabled = m_radioManual.Checked; };
            // The handler only reacts to later changes, so the text box state is set once here for
            // the initial choice.
            m_textManual.Enabled = m_radioManual.Checked;
            AddButtons();
        }

        public float Edit { get; private set; }

        protected override bool Accept()
        {
            if (m_radioSiteRated.Checked)
                Edit = m_fSiteRated;
            else if (m_radioCalculated.Checked)
                Edit = m_fCalculated;
            else
            {
                float fValue;
                // An unparsable or negative manual value returns false and keeps the dialog open;
                // the two preset choices need no parsing.
                if (!TryRead(m_textManual, out fValue) || fValue < 0)
                    return false;
                Edit = fValue;
            }
            return true;
        }
    }
}
