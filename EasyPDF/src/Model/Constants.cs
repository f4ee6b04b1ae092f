/*
 * Shared numeric constants for page rotation, rendering and export resolution, and unit
 * conversion.
 */
namespace EasyPDF.Model
{
    public static class Constants
    {
        public const int RotationStep = 90;

        public const double DefaultRenderDPI = 96.0;

        public const double DefaultPDFExportDPI = 150.0;

        public const double DefaultPNGExportDPI = 96.0;

        /// <summary>
        /// Equals 72 points per inch divided by 25.4 mm per inch, so a width of 210 mm is about
        /// 595.28 points.
        /// </summary>
        public const double PointsPerMm = 2.834645669;
    }
}
