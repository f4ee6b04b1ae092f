using System;

namespace EasyPDF.Helpers
{
    public static class MathHelper
    {
        /// <summary>
        /// Rounds a given integer to a multiple of a supplied step.
        /// </summary>
        /// <param name="number">Original value</param>
        /// <param name="step">Step to use for rounding</param>
        /// <returns>Rounded int value</returns>
        public static int RoundToStep(int number, int step)
        {
            step = Math.Abs(step);
            if (number < 0) step = -step;

            return ((number + step / 2) / step) * step;
        }

        /// <summary>
        /// Clamps an input within a min/max range.
        /// </summary>
        /// <param name="input">Value to clamp</param>
        /// <param name="min">Min</param>
        /// <param name="max">Max</param>
        /// <returns>Clamped value between min and max</returns>
        public static double Clamp(double input, double min, double max)
        {
            if (input < min) return min;
            if (input > max) return max;
            return input;
        }
    }
}
