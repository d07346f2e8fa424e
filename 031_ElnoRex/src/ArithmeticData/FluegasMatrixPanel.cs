/*
 * Shows a flue gas viewer below a drop-down of fuel and boiler types. Picking a type copies its
 * O2, CO and CO2 limits into the viewer and repaints it. AddFluegasValue passes each new measured
 * value straight to the viewer.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using SydaTia;

namespace ElnoRex.FluegasMatrix
{
	/// <summary>
	/// Flue gas matrix of the 335/320: the user chooses fuel and boiler type, the actual values show green inside
	/// the type's limits and red outside.
	/// </summary>
	public class FluegasMatrixPanel : Panel
	{
		ComboBox m_comboType;
		FluegasViewer m_viewer;

		public FluegasMatrixPanel()
		{
			ResourceManager rm = new ResourceManager("ElnoRex.ElnoRex", GetType().Assembly);
			m_viewer = new FluegasViewer();
			m_viewer.Dock = DockStyle.Fill;
			m_comboType = new ComboBox();
			m_comboType.Dock = DockStyle.Top;
			m_comboType.DropDownStyle = ComboBoxStyle.DropDownList;
			// Items are added in the order of FluegasTypes.Types, so the combo's SelectedIndex is
			// also the index into that collection in OnTypeChanged.
			foreach (FluegasType type in FluegasTypes.Types)
			{
				string strText = Localize.GetText(rm, "Fuel." + type.Fuel + ".Text");
				if (type.Typ.Length > 0)
					strText += " - " + Localize.GetText(rm, "BoilerType." + type.Typ + ".Text");
				m_comboType.Items.Add(strText);
			}
			m_comboType.SelectedIndexChanged += new EventHandler(OnTypeChanged);
			Controls.Add(m_viewer);
			Controls.Add(m_comboType);
			// This is set after the handler is attached, so OnTypeChanged runs at once and the
			// viewer starts with the first type's limits.
			m_comboType.SelectedIndex = 0;
		}

		private void OnTypeChanged(object sender, EventArgs e)
		{
			FluegasType type = FluegasTypes.Types[m_comboType.SelectedIndex];
			m_viewer.LimitO2 = type.O2Limit;
			m_viewer.LimitCO = type.COLimit;
			m_viewer.LimitCO2 = type.CO2Limit;
			m_viewer.Invalidate();
		}

		public void AddFluegasValue(FluegasValue fluegasValue)
		{
			m_viewer.ActualValue = fluegasValue;
		}
	}
}
