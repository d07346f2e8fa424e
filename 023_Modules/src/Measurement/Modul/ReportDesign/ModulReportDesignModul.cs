using SydaTia;

namespace Obbera.Modul.ReportDesign
{
	/// <summary>
	/// The report designer module the main window shows (ReportDesign itself is abstract).
	/// </summary>
	public class ModulReportDesign : ReportDesign
	{
		public override int GetIndex()
		{
			// easyEmission has its own module index; every other program type shares ReportDesign.
			if (m_programType == ProgramType.easyEmission)
			{
				return (int)ModulIndex.ReportDesignEasyEmission;
			}
			return (int)ModulIndex.ReportDesign;
		}
	}
}
