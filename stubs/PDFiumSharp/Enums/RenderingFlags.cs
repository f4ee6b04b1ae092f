// Replacement for the PDFiumSharp package (not served here): flags of FPDF_RenderPageBitmap.
using System;

namespace PDFiumSharp.Enums
{
    [Flags]
    public enum RenderingFlags
    {
        None = 0,
        /// <summary>
        /// FPDF_PRINTING: renders for printing.
        /// </summary>
        Printing = 0x800
    }
}
