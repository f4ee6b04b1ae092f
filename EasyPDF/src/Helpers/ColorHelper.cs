/*
 * Converts WPF colors to and from hue, saturation, value and opacity as doubles, and shifts a
 * color's components. Hue is in degrees, and the other three run from 0 to 1. ModifyHSVA chains
 * the two conversions: it reads the color with ColorToHSVA, adds the hue delta, multiplies and
 * clamps the other three components into 0..1, and then rebuilds the color with ColorFromHSVA.
 */
using System;
using System.Windows.Media;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// https://stackoverflow.com/questions/23090019/fastest-formula-to-get-mix-two-colors-in-python/23990024#23990024
    /// </summary>
    public static class ColorHelper
    {
        public static Color ColorFromHSVA(double hue, double sat, double val, double opa = 1)
        {
            // Value and opacity are scaled to 0..255 here. Convert.ToByte rounds the result and
            // throws OverflowException outside that range, so callers must pass 0..1, as
            // ModifyHSVA ensures by clamping.
            val *= 255;
            opa *= 255;

            byte opaByte = Convert.ToByte(opa);
            byte valByte = Convert.ToByte(val);

            // With zero saturation every channel equals the value, so the hue is never read.
            if (sat == 0)
            {
                // Gray scale
                return Color.FromArgb(opaByte, valByte, valByte, valByte);
            }

            // Wraps the hue into [0, 360); for example, -30 becomes 330 and 400 becomes 40.
            while (hue < 0)
            {
                hue += 360;
            }
            while (hue >= 360)
            {
                hue -= 360;
            }

            // hi is the 60-degree sector (0..5) and f is the position within it. Example: (120, 1,
            // 1) gives val 255, hi 2, f 0, p 0, t 0, so case 2 returns R0 G255 B0.
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);

            byte p = Convert.ToByte(val * (1 - sat));
            byte q = Convert.ToByte(val * (1 - (f * sat)));
            byte t = Convert.ToByte(val * (1 - ((1 - f) * sat)));

            switch (hi)
            {
                case 0:
                    return Color.FromArgb(opaByte, valByte, t, p);
                case 1:
                    return Color.FromArgb(opaByte, q, valByte, p);
                case 2:
                    return Color.FromArgb(opaByte, p, valByte, t);
                case 3:
                    return Color.FromArgb(opaByte, p, q, valByte);
                case 4:
                    return Color.FromArgb(opaByte, t, p, valByte);
                default:
                    return Color.FromArgb(opaByte, valByte, p, q);
            }
        }

        public static bool ColorToHSVA(Color color, out double hue, out double sat, out double val, out double opa)
        {
            int r = color.R;
            int g = color.G;
            int b = color.B;
            int a = color.A;

            // Example: R255 G128 B0 gives max 255, min 0 and diff 255, so hue is 128/255*60 ≈
            // 30.1, sat is 1 and val is 1.
            double max = Math.Max(r, Math.Max(g, b));
            double min = Math.Min(r, Math.Min(g, b));
            double diff = max - min;

            opa = ((double)a) / 255;

            if (max == 0.0)
            {
                // r = g = b = 0 // s = 0, v is undefined
                hue = 0;
                sat = 0;
                val = 0;
                return true;
            }

            // For a gray with max above 0, diff is 0, so this gives NaN. Sat is then 0, and
            // ColorFromHSVA returns through its gray branch before it reads the hue.
            if (r == max)
            {
                hue = ((g - b) / diff);
            }
            else if (g == max)
            {
                hue = (2 + (b - r) / diff);
            }
            else if (b == max)
            {
                hue = (4 + (r - g) / diff);
            }
            else
            {
                hue = 0.0;
            }

            // A red maximum with blue above green yields a negative hue here, which ColorFromHSVA
            // wraps back into range.
            hue *= 60;

            sat = diff / max;
            val = max / 255;

            return true;
        }

        private static double clamp(double value, double min = 0, double max = 1)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Method to dynamically change some of a Color's HSVA values.
        /// Method based on own experiments and https://github.com/SixLabors/ImageSharp.
        /// </summary>
        /// <param name="color">source color</param>
        /// <param name="hueDelta">hue delta</param>
        /// <param name="satFactor">saturation factor (>1 increases, <1 decreases)</param>
        /// <param name="valFactor">value factor (>1 increases, <1 decreases)</param>
        /// <param name="opaFactor">opacity factor (>1 increases, <1 decreases)</param>
        /// <returns>modified color</returns>
        public static Color ModifyHSVA(this Color color, double hueDelta = 0, double satFactor = 1, double valFactor = 1, double opaFactor = 1)
        {
            double hue, sat, val, opa;
            // The bool result is ignored. Hue is not clamped because ColorFromHSVA wraps it.
            ColorToHSVA(color, out hue, out sat, out val, out opa);

            return ColorFromHSVA(hue + hueDelta, clamp(sat * satFactor), clamp(val * valFactor), clamp(opa * opaFactor));
        }
    }
}
