using System;
using System.Collections;
using System.Drawing;

namespace Obbera.UI.Graph
{
    /// <summary>One curve of a TGraph: Graph holds x (minutes) and y values in turn; Curve 0 hides it.</summary>
    public class TGraphItem
    {
        public ArrayList Graph = new ArrayList();
        public string Name = string.Empty;
        public string Legend = string.Empty;
        public string Unit = string.Empty;
        public int Curve;
        public int UseScale;
        public Color Color = Color.Black;
        public bool Autoscale = true;
        /// <summary>
        /// MinValue above MaxValue marks the fixed scale as unset, so SetYScale falls back to
        /// 0..Precision until both are given.
        /// </summary>
        public double MinValue = double.MaxValue;
        public double MaxValue = double.MinValue;
        public double Precision = 1.0;
        /// <summary>
        /// Stays above MaxAutoscale until values are known, so ApplyScale uses the fixed scale in
        /// the meantime.
        /// </summary>
        public double MinAutoscale = double.MaxValue;
        public double MaxAutoscale = double.MinValue;
        public double PrecisionAutoscale = 1.0;
        internal double ScaleMin = 0.0;
        internal double ScaleMax = 1.0;

        /// <summary>Sets the y scale to min..max rounded outwards to the precision.</summary>
        public void SetYScale(double min, double max, double precision)
        {
            // A zero or negative step would make the divisions below infinite or reverse the
            // rounding.
            if (precision <= 0.0)
                precision = 1.0;
            if (min > max)
            {
                min = 0.0;
                max = precision;
            }
            // The 1e-9 keeps a bound already on a step where it is despite float error. For
            // example, 3.7..12.1 with precision 5 gives 0..15.
            ScaleMin = Math.Floor(min / precision + 1e-9) * precision;
            ScaleMax = Math.Ceiling(max / precision - 1e-9) * precision;
            // Equal bounds would give an empty range, so 5..5 with precision 1 becomes 5..6.
            if (ScaleMax - ScaleMin < precision)
                ScaleMax = ScaleMin + precision;
        }

        /// <summary>Turns autoscale on (scale from the values) or off (fixed MinValue..MaxValue).</summary>
        internal void ApplyScale()
        {
            // With autoscale on but no values gathered yet, the fixed MinValue..MaxValue is used.
            if (!Autoscale)
                SetYScale(MinValue, MaxValue, Precision);
            else if (MinAutoscale <= MaxAutoscale)
                SetYScale(MinAutoscale, MaxAutoscale, PrecisionAutoscale);
            else
                SetYScale(MinValue, MaxValue, Precision);
        }
    }
}
