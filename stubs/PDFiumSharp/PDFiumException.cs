// Replacement for the PDFiumSharp package (not served here): the error PDFium reports.
using System;

namespace PDFiumSharp
{
    /// <summary>
    /// Thrown when a PDFium call fails. The message names the cause; a wrong or missing password
    /// gives a message containing "password".
    /// </summary>
    public class PDFiumException : Exception
    {
        internal PDFiumException(string message) : base(message)
        {
        }

        /// <summary>
        /// Builds the exception from FPDF_GetLastError.
        /// </summary>
        internal static PDFiumException FromLastError()
        {
            uint error = (uint)PDFium.FPDF_GetLastError().Value;
            switch (error)
            {
                case 1: return new PDFiumException("PDFium: unknown error.");
                case 2: return new PDFiumException("PDFium: file not found or could not be opened.");
                case 3: return new PDFiumException("PDFium: file not in PDF format or corrupted.");
                case PDFium.FPDF_ERR_PASSWORD: return new PDFiumException("PDFium: password required or incorrect password.");
                case 5: return new PDFiumException("PDFium: unsupported security scheme.");
                case 6: return new PDFiumException("PDFium: page not found or content error.");
                default: return new PDFiumException($"PDFium: error code {error}.");
            }
        }
    }
}
