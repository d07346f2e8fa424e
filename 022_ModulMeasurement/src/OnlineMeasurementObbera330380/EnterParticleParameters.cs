/*
 * Modal dialog for entering fuel humidity, ambient temperature and ambient humidity, prefilled
 * from the passed coefficients with one decimal. Every text change rereads all three fields. When
 * all three parse, it stores a new coefficient object in StoredCoefficients. OK is enabled only if
 * the mask validates and the new object reports itself valid. The caller reads StoredCoefficients
 * after the dialog returns OK, and any other close leaves DialogResult at Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.IO.Ports;
using Obbera;
using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using DalmeRex;
using ElnoRex;
using NValidate.Framework;
using ElnoRex.Obbera330General;

namespace Obbera.Modul.Measurement
{
	public class EnterParticleParameters : Form
	{
        #region Members
        /// <summary>
        /// Each key must be identical in AddLineTextLabel, the fill list and the reads in
        /// UpdateCoeffsAndButton, so all three use these constants.
        /// </summary>
        private const string FIELD_FUEL_HUMIDITY = "FuelHumidity";
	    private const string FIELD_AMB_TEMP = "AmbientTemp";
	    private const string FIELD_AMB_HUMIDITY = "AmbientHumitiy";

		private TEntryMask m_entryMask;
        private TButtonX m_buttonOK;
        #endregion

        #region Properties
        private ParticulatesCoefficients m_storedCoefficients;
        /// <summary>
        /// the entered particulate coefficients
        /// </summary>
        public ParticulatesCoefficients StoredCoefficients
        {
            get { return m_storedCoefficients; }
            private set { m_storedCoefficients = value;}
        }
        #endregion

        #region Initialization

        public EnterParticleParameters (ResourceManager rm, ParticulatesCoefficients coeeffs): base()
		{
			SuspendLayout();

            Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager();
            toolbarsManager.Office2007UICompatibility = true;
            toolbarsManager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedCorners;
            toolbarsManager.DockWithinContainer = this;


			// Init form
			DialogResult = DialogResult.Cancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;

			Text = Localize.GetText(rm, "Header.ParticulateParameters.Text");
			ShowInTaskbar = false;
			MaximizeBox = false;
			MinimizeBox = false;
			BackColor = UIDefaults.BackColor;
			Icon = (Icon)rm.GetObject("ObberaIcon");

			Location = new Point(0 ,0 );
			StartPosition = FormStartPosition.CenterParent;

            Width = 306;


			Panel panel = new Panel();
			panel.Dock = DockStyle.Fill;
			Controls.Add(panel);

            m_entryMask = new TEntryMask();
			m_entryMask.Left = 10;
			m_entryMask.Top = 20;
			panel.Controls.Add(m_entryMask);

			m_entryMask.AddLineTextLabel(Localize.GetText(rm, "Label.FuelHumidity.Text"), FIELD_FUEL_HUMIDITY, 100, 64, TEntryMaskFilter.Number, true, "UnitHum", 100);
            m_entryMask.AddLineTextLabel(Localize.GetText(rm, "Label.AmbientTemp.Text"), FIELD_AMB_TEMP, 100, 64, TEntryMaskFilter.Number, true, "UnitTemp", 100);
            m_entryMask.AddLineTextLabel(Localize.GetText(rm, "Label.AmbientHumidity.Text"), FIELD_AMB_HUMIDITY, 100, 64, TEntryMaskFilter.Number, true, "UnitHum", 100);
			FieldList fieldList = new FieldList();
			// These keys name the unit labels passed to AddLineTextLabel. The temperature unit
			// comes from the passed coefficients.
			fieldList.AddField("UnitHum", Unit.GetUnitName(Einheit.Verschmutzung));
            fieldList.AddField("UnitTemp", coeeffs.TemperatureUnit);
            // ToString("F1") and float.TryParse both use the current culture, so prefilled values
            // parse back. For example, 12.34 shows as 12.3.
            fieldList.AddField(FIELD_FUEL_HUMIDITY, coeeffs.FuelHumidity.ToString("F1"));
            fieldList.AddField(FIELD_AMB_TEMP, coeeffs.AmbientTemperature.ToString("F1"));
            fieldList.AddField(FIELD_AMB_HUMIDITY, coeeffs.AmbientHumidity.ToString("F1"));
			m_entryMask.Fill(fieldList);

			m_buttonOK = new TButtonX(rm, "OK");
            m_buttonOK.TabIndex = 1;
			m_buttonOK.Left = m_entryMask.Left;
			m_buttonOK.Top = m_entryMask.Bottom + 25 + 70;
            m_buttonOK.Click += new EventHandler(buttonOK_Click);
			panel.Controls.Add(m_buttonOK);

			AcceptButton = m_buttonOK;

            // The size comes from the mask and button before the info box is placed, and the info
            // box reuses the mask width.
            Height = m_buttonOK.Bottom + 75;
            Width = m_entryMask.Right + 28;

			panel.Controls.Add(new TInfoBox (
                Localize.GetText(rm, "Info.ParticulatesParameters.Text"),
				10, m_entryMask.Bottom + 10, m_entryMask.Width, 70));

			// Centres OK, shifted 10 pixels left. With Width 300 and a button width of 80, Left is
			// 150 - 40 - 10 = 100.
			m_buttonOK.Left = Width / 2 - m_buttonOK.Width/2 - 10;

            m_entryMask.TextChanged += new EventHandler(OnTextChanged);
			// Runs once before any edit so the button state matches the prefilled values.
			UpdateCoeffsAndButton();
			ResumeLayout();
		}
		#endregion

		#region Event Handling

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
		private void buttonOK_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// Setting DialogResult closes a modally shown form with OK.
			DialogResult = DialogResult.OK;
		}

        private void OnTextChanged(object sender, EventArgs e)
		{
			UpdateCoeffsAndButton();
		}

		private void UpdateCoeffsAndButton()
		{
            // if all Texts are valid
			FieldList fieldList = new FieldList();
			m_entryMask.Read(fieldList);
			bool bEnableOK = false;
			// If validation fails, StoredCoefficients keeps its previous value and OK is disabled.
			if(m_entryMask.Validate())
			{
                ParticulatesCoefficients coeffs = new ParticulatesCoefficients();
                string strFuelHum = fieldList.GetField(FIELD_FUEL_HUMIDITY);
                string strAmbTemp = fieldList.GetField(FIELD_AMB_TEMP);
                string strAmbHum = fieldList.GetField(FIELD_AMB_HUMIDITY);

                // An empty or unparsable field leaves StoredCoefficients unchanged and OK
                // disabled.
                if (strFuelHum.Length > 0 && strAmbHum.Length > 0 && strAmbTemp.Length > 0
                    && float.TryParse(strFuelHum, out coeffs.FuelHumidity)
                    && float.TryParse(strAmbTemp, out coeffs.AmbientTemperature)
                    && float.TryParse(strAmbHum, out coeffs.AmbientHumidity))
                {
                    bEnableOK = coeffs.AreValid();
                    // Stored whether or not AreValid passes. In the invalid case OK stays
                    // disabled.
                    StoredCoefficients = coeffs;
                }
			}
			m_buttonOK.Enabled = bEnableOK;
		}
		#endregion


	}
}
