/*
 * Lets the user pick two check measurements for a source test and writes the choice back to the
 * test. Init builds the tab from resource texts keyed by TextKey and hands LeftMeasureType to the
 * base. Setting MeasurementId reads the test's time, remark and stored check ids. It then fills
 * the left grid with checks from the window before the test, and the right grid after or before it
 * depending on RightChecksAfterMeasurement. Subclasses change texts, types, direction, id lookups
 * and the database update by overriding the virtual members.
 */
using System;
using SydaTia;
using SydaTia.MessageSystem;
using DalmeRex;

namespace Obbera.Modul.Compliance
{
	using Measurement = DalmeRex.Measurement;
    /// <summary>
    /// Report tab: choose the pre check and the post check (calibration tests of the same instrument) of a source test
    /// </summary>
    class TabPageSelectChecks : TabPageSelectChecksBase
    {
        public TabPageSelectChecks(Database database) : base(database)
        {
        }

        /// <summary>
        /// TextKey builds every resource key used in Init, for example "Tab.SelectChecks.Text" or
        /// "Group.SelectChecks.Left.Text".
        /// </summary>
        protected virtual string TextKey { get { return "SelectChecks"; } }
        protected virtual int LeftMeasureType { get { return (int)MessageIndex.SpanChanging; } }
        protected virtual int RightMeasureType { get { return (int)MessageIndex.SpanChanging; } }
        /// <summary>The right list holds the checks after the measurement (post checks), else before it</summary>
        protected virtual bool RightChecksAfterMeasurement { get { return true; } }

        public void Init()
        {
            Init(Localize.GetText(ResourceManager, "Tab." + TextKey + ".Text"), Localize.GetText(ResourceManager, "Group." + TextKey + ".Left.Text"),
                Localize.GetText(ResourceManager, "Group." + TextKey + ".Right.Text"), Localize.GetText(ResourceManager, "Info." + TextKey + ".Text"),
                LeftMeasureType);
        }

        public override string MeasurementId
        {
            get { return base.MeasurementId; }
            set
            {
                // The base stores the id first, so a null or empty id stops here and leaves both
                // lists as they were.
                base.MeasurementId = value;
                if (String.IsNullOrEmpty(value))
                    return;

                Measurement measurement = new Measurement(Database);
                FieldList fields = measurement.GetMeasurementDetails(value, false, false);
                DateTime measureTime = measurement.GetMeasureTime(value);
                string remark = fields.GetField("Remark");
                // The ids already stored with the test become the preselected rows of each list.
                LeftSelectedMeasurementId = GetLeftCheckId(measurement, value);
                RightSelectedMeasurementId = GetRightCheckId(measurement, value);

                HandleNewMeasurementId = true;
                // Example: for a test at noon on the 10th with AllowedDateRange 3, the left list
                // spans noon on the 7th to noon on the 10th. The right list spans the 10th to the
                // 13th, or the same window as the left when RightChecksAfterMeasurement is false.
                FillList(LeftGrid, LeftMeasureType, LeftSelectedMeasurementId, measureTime.AddDays(-AllowedDateRange), measureTime, remark);
                if (RightChecksAfterMeasurement)
                    FillList(RightGrid, RightMeasureType, RightSelectedMeasurementId, measureTime, measureTime.AddDays(AllowedDateRange), remark);
                else
                    FillList(RightGrid, RightMeasureType, RightSelectedMeasurementId, measureTime.AddDays(-AllowedDateRange), measureTime, remark);
                HandleNewMeasurementId = false;
                UpdateNextButtonState();
            }
        }

        protected virtual string GetLeftCheckId(Measurement measurement, string measurementId)
        {
            return measurement.GetPreCheckID(measurementId);
        }

        protected virtual string GetRightCheckId(Measurement measurement, string measurementId)
        {
            return measurement.GetPostCheckID(measurementId);
        }

        protected override bool UpdateMeasurementWithSelectedValues()
        {
            // Writes both selected ids to the test in one call; true only when the database
            // returns NoError.
            return new Measurement(Database).UpdatePrePostCheckID(MeasurementId, LeftSelectedMeasurementId, RightSelectedMeasurementId) == DatabaseError.NoError;
        }
    }
}
