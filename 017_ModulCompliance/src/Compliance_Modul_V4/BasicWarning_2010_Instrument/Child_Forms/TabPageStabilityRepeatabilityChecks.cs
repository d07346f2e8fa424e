/*
 * Reuses the check-selection tab for the repeatability check (left list) and the stability check
 * (right list). Both lists are looked up in the window before the test, because
 * RightChecksAfterMeasurement is false. Only the texts, measure types, id lookups and the database
 * update differ from the base tab.
 */
using System;
using System.Linq;
using DalmeRex;

namespace Obbera.Modul.Compliance
{
	using Measurement = DalmeRex.Measurement;
    /// <summary>
    /// Report tab: choose the repeatability check and the stability check of the instrument before a source test
    /// </summary>
    class TabPageStabilityRepeatabilityChecks : TabPageSelectChecks
    {
        /// <summary>
        /// These numbers serve both as the measure types listed and as the report template numbers
        /// looked for in UpdateAppearance.
        /// </summary>
        private const int RepeatabilityType = 3045;
        private const int StabilityType = 3047;

        public TabPageStabilityRepeatabilityChecks(Database database) : base(database)
        {
        }

        protected override string TextKey { get { return "SelectStabilityRepeatabilityChecks"; } }
        protected override int LeftMeasureType { get { return RepeatabilityType; } }
        protected override int RightMeasureType { get { return StabilityType; } }
        protected override bool RightChecksAfterMeasurement { get { return false; } }

        /// <summary>
        /// Shows the lists of the checks that the chosen report templates print
        /// </summary>
        public void UpdateAppearance(int[] reportTemplates)
        {
            // A list shows only when the chosen templates include its type; for example, templates
            // {3045} show just the left list.
            LeftGridVisible = reportTemplates.Contains(RepeatabilityType);
            RightGridVisible = reportTemplates.Contains(StabilityType);
        }

        protected override string GetLeftCheckId(Measurement measurement, string measurementId)
        {
            return measurement.GetRepeatabilityCheckID(measurementId);
        }

        protected override string GetRightCheckId(Measurement measurement, string measurementId)
        {
            return measurement.GetStabilityCheckID(measurementId);
        }

        protected override bool UpdateMeasurementWithSelectedValues()
        {
            // Stores the repeatability id and the stability id together; true only on NoError.
            return new Measurement(Database).UpdateStabilityRepeatabilityIds(MeasurementId, LeftSelectedMeasurementId, RightSelectedMeasurementId) == DatabaseError.NoError;
        }
    }
}
