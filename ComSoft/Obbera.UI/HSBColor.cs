using System;
using System.Drawing;

namespace Obbera.UI
{
    /// <summary>Colour arithmetic in hue, saturation and brightness.</summary>
    public static class HSBColor
    {
        /// <summary>The colour with its brightness moved by percent (-100..100) of the full range, hue and saturation kept.</summary>
        public static Color ShiftBrightness(Color color, float percent)
        {
            float h = color.GetHue(), s = color.GetSaturation();
            // The brightness is clamped to 0..1: at +100 a colour ends white (chroma 0), at -100
            // black.
            float l = Math.Max(0f, Math.Min(1f, color.GetBrightness() + percent / 100f));
            float c = (1f - Math.Abs(2f * l - 1f)) * s;
            float x = c * (1f - Math.Abs(h / 60f % 2f - 1f));
            float m = l - c / 2f;
            // GetHue gives 0 up to below 360, so the last branch covers 300..360 in 60° sectors.
            float[] rgb = h < 60 ? new[] { c, x, 0f } : h < 120 ? new[] { x, c, 0f } : h < 180 ? new[] { 0f, c, x }
                : h < 240 ? new[] { 0f, x, c } : h < 300 ? new[] { x, 0f, c } : new[] { c, 0f, x };
            return Color.FromArgb(color.A, (int)Math.Round((rgb[0] + m) * 255), (int)Math.Round((rgb[1] + m) * 255), (int)Math.Round((rgb[2] + m) * 255));
        }
    }
}
