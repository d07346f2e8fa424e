/*
 * Registers a report-design module that is shown only when the base rights check passes, the
 * program is WinObberaCC and the configuration has its data-sheet flag set. ShowModul must run
 * before GetCategory or GetName, because it creates the resource manager they read their text
 * from.
 */
using System.Resources;
using SydaTia;
using DalmeRex;
using BrateVan;

namespace Obbera.Modul.ReportDesign
{
	public class DataSheetDesigner : ReportDesign
	{
		private ResourceManager m_rm;

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			bool bRights = base.ShowModul(programType, userRights, config);
			base.ModulName = "DataSheetDesigner";

			m_rm = new ResourceManager("Obbera.Modul.ReportDesign.ModulReportDesign", GetType().Assembly);

			return bRights && programType == ProgramType.WinObberaCC && config.IsDataSheet;
		}

		public override string GetCategory()
		{
			return Localize.GetText(m_rm, "CategoryReport");
		}

		public override string GetName()
		{
			return Localize.GetText(m_rm, "Modul.DataSheetDesigner.Text");
		}

		public override int GetIndex()
		{
			return 12010;
		}

		/// <summary>
		/// The measure type value is not used. Every call reports a module state change with true.
		/// </summary>
		public override void SetActualMeasureType(int iMeasureType)
		{
		    base.OnModulStateChanged(true);
		}

		public override bool IsEnabled()
		{
			return true;
		}
	}
}
