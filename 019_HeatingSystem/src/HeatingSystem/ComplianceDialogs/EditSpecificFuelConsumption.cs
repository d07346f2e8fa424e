/*
 * Single-number dialog for an engine's specific fuel consumption. On OK, Edit takes the typed
 * value only when it parses as a non-negative number; otherwise the dialog stays open.
 */
using System.Resources;

namespace Obbera.Modul.HeatingSystem.ComplianceDialogs
{
    /// <summary>
    /// Edits the specific fuel consumption of an engine.
    /// </summary>
    class EditSpecificFuelConsumption : ComplianceDialog
    {
        private System.Windows.Forms.TextBox m_textValue;

        public EditSpecificFuelConsumption(ResourceManager rm, float fSpecificFuelConsumption)
            : base(rm, "Dialog.SpecificFuelConsumption.Text")
        {
            // Edit keeps the passed value when the dialog is cancelled.
            Edit = fSpecificFuelConsumption;
            m_textValue = AddNumber("Label.SpecificFuelConsumption.Text", fSpecificFuelConsumption);
            AddButtons();
        }

        public float Edit { get; private set; }

        protected override bool Accept()
        {
            float fValue;
            if (!TryRead(m_textValue, out fValue) || fValue < 0)
                return false;
            Edit = fValue;
            return true;
        }
    }
}
