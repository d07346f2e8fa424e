/*
 * Collects the values of one measurement channel, split into numbered cycles, and keeps running
 * statistics on them. AddValue feeds every non-NaN value into the overall min/max range and passes
 * test-phase values on to AddTestPhaseValue. AddTestPhaseValue adds each value to per-cycle sums
 * and counts, then recomputes the mean, the largest single-value deviation from that mean, and the
 * spread between cycle means. The two Relative methods turn those deviations into percentages of
 * the mean when asked. Values can only be added; no method removes them.
 */
namespace Obbera.Modul.Compliance
{
    using System;

    public class MeasureDataColumnInfo
    {
        /// <summary>
        /// Both arrays get maxCycles + 1 slots, so cycle ids 0 through maxCycles index them
        /// directly. Max and min start at opposite extremes, so the first accepted test-phase value
        /// replaces both.
        /// </summary>
        public MeasureDataColumnInfo(int maxCycles, string channelTitle, ElnoRex.Einheit unit)
        {
            this.ChannelTitleResID = channelTitle;
            this.Unit = unit;

            _maxCycles = maxCycles;
            _singleCycleSum = new float[_maxCycles + 1];
            _singleCycleCount = new int[_maxCycles + 1];

            this.MeanAverage = null;
            this.MaxSingleValueDeviation = 0.0f;
            this.MaxMeanAverageDeviation = null;

            this.SumAll = 0.0f;
            this.CountAll = 0;
            this.MaxMeanAverage = Single.MinValue;
            this.MinMeanAverage = Single.MaxValue;
            this.MaxTestPhaseValue = Single.MinValue;
            this.MinTestPhaseValue = Single.MaxValue;
        }

        public string ChannelTitleResID { get; set; }
        public ElnoRex.Einheit Unit { get; set; }
        public float SumAll { get; set; }
        public int CountAll { get; set; }
        public float? MeanAverage { get; set; }
        public float MaxSingleValueDeviation { get; set; }
        public float? MaxMeanAverageDeviation { get; set; }

        /// <summary>
        /// Returns MaxSingleValueDeviation as a percentage of the absolute mean. It returns null
        /// when there are no test-phase values or the mean is zero. Example: values 2, 4, 9 give
        /// mean 5 and deviation 4, so 100 * 4 / 5 = 80.
        /// </summary>
        public float? RelativeSingleValueDeviation()
        {
            if (this.CountAll == 0)
            {
                return null;
            }

            float? relativeDeviation = null;
            if (this.MeanAverage.HasValue && this.MeanAverage.Value != 0.0f)
            {
                relativeDeviation = (100 * Math.Abs(this.MaxSingleValueDeviation)) / Math.Abs(this.MeanAverage.Value);

                if (relativeDeviation > 100.0f && relativeDeviation.HasValue)
                {
                    // 9268 - not clear what should be reported when the relative
                    // deviation is greater than 100%.
                    relativeDeviation = null;
                }
            }

            return relativeDeviation;
        }

        /// <summary>
        /// Works like RelativeSingleValueDeviation but for the spread of cycle means, and also
        /// returns null before any cycle mean was computed. Example: cycle means 3 and 5 with
        /// overall mean 4 give 100 * 2 / 4 = 50.
        /// </summary>
        public float? RelativeMeanAverageDeviation()
        {
            if (this.CountAll == 0 || this.MaxMeanAverageDeviation == null)
            {
                return null;
            }

            float? relativeDeviation = null;
            if (this.MeanAverage.HasValue && this.MeanAverage.Value != 0.0f)
            {
                relativeDeviation = (100f * Math.Abs(this.MaxMeanAverageDeviation.Value)) / Math.Abs(this.MeanAverage.Value);

                if (relativeDeviation > 100.0f && relativeDeviation.HasValue)
                {
                    // 9268 - not clear what should be reported when the relative
                    // deviation is greater than 100%.
                    relativeDeviation = null;
                }
            }

            return relativeDeviation;
        }

        /// <summary>
        /// Set only by CalculateMaxMeanAverageDeviation, as intermediate results.
        /// </summary>
        private float MinMeanAverage { get; set; }
        private float MaxMeanAverage { get; set; }
        public float MinTestPhaseValue { get; set; }
        public float MaxTestPhaseValue { get; set; }
        /// <summary>
        /// Range over every non-NaN value passed to AddValue, test phase or not; neither bound
        /// means anything before the first such value arrives.
        /// </summary>
        public float MaxOfAllMeasuredValues { get; set; }
        public float MinOfAllMeasuredValues { get; set; }

        // ----------------------------------------------------------------------

        public void AddValue(bool isTestPhaseVal, float val, int cycleId)
        {
            // Ids above the arrays' range are dropped entirely, from both the test-phase
            // statistics and the overall range.
            if (cycleId > _maxCycles)
                return;

            if (isTestPhaseVal)
                this.AddTestPhaseValue(val, cycleId);

            // AddTestPhaseValue already ignores NaN on its own; this check keeps NaN out of the
            // overall range too.
            if (float.IsNaN(val))
                return;

            // _isAnyValueMeasured forces the first value into both bounds, so the properties'
            // default zero never counts: values -3 then -1 give min -3 and max -1, not 0.
            if (MaxOfAllMeasuredValues < val || !_isAnyValueMeasured)
                MaxOfAllMeasuredValues = val;
            if (MinOfAllMeasuredValues > val || !_isAnyValueMeasured)
                MinOfAllMeasuredValues = val;
            _isAnyValueMeasured = true;
        }

        /// <summary>
        /// Infinite values are skipped as well as NaN. Every accepted value recomputes the mean and
        /// both deviations at once, so the statistics are current after each call.
        /// </summary>
        private void AddTestPhaseValue(float val, int cycleId)
        {
            // Ignore NaNs
            if (float.IsNaN(val) || float.IsInfinity(val))
            {
                return;
            }

            _singleCycleSum[cycleId] += val;
            _singleCycleCount[cycleId]++;

            this.SumAll += val;
            this.CountAll++;

            if (this.MaxTestPhaseValue < val)
            {
                this.MaxTestPhaseValue = val;
            }

            if (this.MinTestPhaseValue > val)
            {
                this.MinTestPhaseValue = val;
            }

            this.MeanAverage = this.SumAll / this.CountAll;
            CalculateMaxSingleValueDeviation();
            CalculateMaxMeanAverageDeviation();
        }

        /// <summary>
        /// Takes the larger distance of the extreme test-phase values from the mean; once a value
        /// is in, max &gt;= mean &gt;= min, so the result is not negative.
        /// </summary>
        private void CalculateMaxSingleValueDeviation()
        {
            if (this.MeanAverage != null)
            {
                float upperDev = this.MaxTestPhaseValue - this.MeanAverage.Value;
                float lowerDev = this.MeanAverage.Value - this.MinTestPhaseValue;
                this.MaxSingleValueDeviation = Math.Max(upperDev, lowerDev);
            }
        }

        /// <summary>
        /// Scans all cycle slots, including ones never filled: for those, 0f / 0 gives NaN, which
        /// fails both comparisons and leaves max and min unchanged.
        /// </summary>
        private void CalculateMaxMeanAverageDeviation()
        {
            float tmpcycledmean = 0.0f;
            float tmpmaxcycledmean = float.MinValue;
            float tmpmincycledmean = float.MaxValue;

            for (int idx = 0; idx <= _maxCycles; idx++)
            {
                tmpcycledmean = _singleCycleSum[idx] / _singleCycleCount[idx];
                if (tmpmaxcycledmean < tmpcycledmean)
                {
                    tmpmaxcycledmean = tmpcycledmean;
                }
                if (tmpcycledmean < tmpmincycledmean)
                {
                    tmpmincycledmean = tmpcycledmean;
                }
            }
            this.MaxMeanAverage = tmpmaxcycledmean;
            this.MinMeanAverage = tmpmincycledmean;
            // Example: cycle means 3 and 5 give 2; with only one filled cycle the result is 0.
            this.MaxMeanAverageDeviation = this.MaxMeanAverage - this.MinMeanAverage;
        }

        private float[] _singleCycleSum;
        private int[] _singleCycleCount;
        private bool _isAnyValueMeasured;
        private readonly int _maxCycles;
    }

}
