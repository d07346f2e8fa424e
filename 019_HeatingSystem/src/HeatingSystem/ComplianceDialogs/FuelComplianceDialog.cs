using System;
using System.Resources;
using System.Windows.Forms;
using DalmeRex;
using SydaTia;

namespace Obbera.Modul.HeatingSystem.ComplianceDialogs
{
    /// <summary>
    /// Edits a user-defined compliance fuel: name, type, F-factor and HHV. The fuel given is changed on OK.
    /// </summary>
    class FuelComplianceDialog : ComplianceDialog
    {
        private TextBox m_textName;
        private ComboBox m_comboType;
        private TextBox m_textFFactor;
        private TextBox m_textHHV;

        public FuelComplianceDialog(ResourceManager rm, ComplianceTestingFuel fuel, string strCaptionKey)
            : base(rm, strCaptionKey)
        {
            // The fuel's fields are written only in Accept, so Cancel leaves them as they were.
            Fuel = fuel;
            m_textName = AddRow(Localize.GetText(rm, "Label.FuelName.Text"), new TextBox { Text = fuel.Name });
            m_comboType = AddRow(Localize.GetText(rm, "Label.FuelType.Text"), new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            foreach (FuelType type in Enum.GetValues(typeof(FuelType)))
                if (type != FuelType.Unknown)
                    m_comboType.Items.Add(Localize.GetText(rm, string.Format("Compliance.FuelType.{0}.Text", type)));
            // A fuel of type Unknown preselects the last entry, so OK without a change stores that
            // type instead of Unknown.
            m_comboType.SelectedIndex = fuel.FuelType == FuelType.Unknown ? m_comboType.Items.Count - 1 : (int)fuel.FuelType - 1;
            m_textFFactor = AddNumber("Label.FFactor.Text", fuel.FFactor);
            m_textHHV = AddNumber("Label.HHV.Text", fuel.HHV);
            AddButtons();
        }

        public ComplianceTestingFuel Fuel { get; private set; }

        protected override bool Accept()
        {
            float fFFactor, fHHV;
            // A blank name or an unparsable F-factor or HHV keeps the dialog open; negative
            // numbers are accepted here.
            if (m_textName.Text.Trim().Length == 0 || !TryRead(m_textFFactor, out fFFactor) || !TryRead(m_textHHV, out fHHV))
                return false;
            // The stored name is trimmed, matching the blank check above.
            Fuel.Name = m_textName.Text.Trim();
            Fuel.FuelType = (FuelType)(m_comboType.SelectedIndex + 1);
            Fuel.FFactor = fFFactor;
            Fuel.HHV = fHHV;
            return true;
        }
    }
}
