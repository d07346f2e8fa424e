/*
 * Carries a list of report template ids and an equipment type for an event that requests report
 * templates.
 */
using System;
using ElnoRex;

namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Event args when requesting report templates
    /// </summary>
    public class ReportTemplateEventArgs : EventArgs
    {
        public int[] ReportTemplates { get; set; }
        public EquipmentType EquipmentType { get; set; }

        /// <summary>
        /// Defaults to an empty array rather than null, and to the Undefined equipment type.
        /// </summary>
        public ReportTemplateEventArgs()
        {
            ReportTemplates = new int[]{};
            EquipmentType = EquipmentType.Undefined;
        }

        public ReportTemplateEventArgs(int[] templates, EquipmentType type)
        {
            ReportTemplates = templates;
            EquipmentType = type;
        }
    }
}
