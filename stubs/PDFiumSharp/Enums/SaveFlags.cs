// Replacement for the PDFiumSharp package (not served here): flags of FPDF_SaveWithVersion.
using System;

namespace PDFiumSharp.Enums
{
    [Flags]
    public enum SaveFlags
    {
        None = 0,
        /// <summary>
        /// FPDF_REMOVE_SECURITY: writes the document without its encryption.
        /// </summary>
        RemoveSecurity = 1 << 2
    }
}
