using System;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Helper to recalculate values for images.
    /// </summary>
    public static class ImageCalcHelper
    {
        /// <summary>
        /// A point is 1/72 inch.
        /// </summary>
        private const double PointsToInchFactor = 1 / 72.0;

        /// <summary>
        /// Ensures a maximum pixel width / height of a recalculation.
        /// </summary>
        /// <param name="width">pixel width to recalculate</param>
        /// <param name="height">pixel height to recalculate</param>
        /// <param name="maxWidth">maximum width</param>
        /// <param name="maxHeight">maximum height</param>
        public static void EnsureMaxPixelDimensions(ref double width, ref double height, double maxWidth, double maxHeight)
        {
            // Sizes that already fit stay unchanged; the image is only ever scaled down, never up.
            if (width <= maxWidth && height <= maxHeight) return;

            // The smaller ratio is used to keep the aspect ratio, for example 2000x1000 with a
            // 1000x1000 limit gives 1000x500.
            var factor = Math.Min(maxWidth / width, maxHeight / height);
            width *= factor;
            height *= factor;
        }

        /// <summary>
        /// Calculates points in relation to <paramref name="dpi"/> pixels.
        /// </summary>
        /// <param name="pixels">pixels to calculate as points</param>
        /// <param name="dpi">dpi</param>
        /// <returns>calculated resultant points</returns>
        public static double PixelsToPoints(double pixels, double dpi)
        {
            // For example, 144 pixels at 72 dpi gives 144, and 96 pixels at 96 dpi give 72.
            return pixels / dpi / PointsToInchFactor;
        }
    }
}
