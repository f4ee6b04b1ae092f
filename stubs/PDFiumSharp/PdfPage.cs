// Replacement for the PDFiumSharp package (not served here): one page of a PDFium document.
using System;

namespace PDFiumSharp
{
    /// <summary>
    /// A page of a <see cref="PdfDocument"/>; PDFium loads it on first use and it stays loaded until
    /// the document closes. Rendering is in <c>PDFiumSharp.Wpf</c>.
    /// </summary>
    public class PdfPage
    {
        private readonly PdfDocument _document;
        private readonly int _index;
        private IntPtr _handle;

        internal PdfPage(PdfDocument document, int index)
        {
            _document = document;
            _index = index;
        }

        internal IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero)
                {
                    _handle = PDFium.FPDF_LoadPage(_document.Handle, _index);
                    if (_handle == IntPtr.Zero)
                        throw new PDFiumException($"PDFium: page {_index} not found or content error.");
                }
                return _handle;
            }
        }

        /// <summary>
        /// Width in points (1/72 inch).
        /// </summary>
        public double Width => PDFium.FPDF_GetPageWidthF(Handle);

        /// <summary>
        /// Height in points (1/72 inch).
        /// </summary>
        public double Height => PDFium.FPDF_GetPageHeightF(Handle);

        internal void Close()
        {
            if (_handle != IntPtr.Zero)
            {
                PDFium.FPDF_ClosePage(_handle);
                _handle = IntPtr.Zero;
            }
        }
    }
}
