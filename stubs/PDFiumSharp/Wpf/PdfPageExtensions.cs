// Replacement for the PDFiumSharp package (not served here): rendering pages into WPF bitmaps.
using System;
using System.Windows;
using System.Windows.Media.Imaging;

using PDFiumSharp.Enums;

namespace PDFiumSharp.Wpf
{
    /// <summary>
    /// The only place that touches WPF, so the document and page code runs without it.
    /// </summary>
    public static class PdfPageExtensions
    {
        /// <summary>
        /// Renders the page over the whole bitmap (32-bit BGRA) on a white background.
        /// </summary>
        public static void Render(this PdfPage page, WriteableBitmap bitmap, PageOrientations orientation = PageOrientations.Normal, RenderingFlags flags = RenderingFlags.None)
        {
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            IntPtr pageHandle = page.Handle;
            bitmap.Lock();
            try
            {
                IntPtr pdfBitmap = PDFium.FPDFBitmap_CreateEx(width, height, PDFium.FPDFBitmap_BGRA, bitmap.BackBuffer, bitmap.BackBufferStride);
                if (pdfBitmap == IntPtr.Zero)
                    throw new PDFiumException($"PDFium: could not create a {width}x{height} bitmap.");
                PDFium.FPDFBitmap_FillRect(pdfBitmap, 0, 0, width, height, new System.Runtime.InteropServices.CULong(0xFFFFFFFF));
                PDFium.FPDF_RenderPageBitmap(pdfBitmap, pageHandle, 0, 0, width, height, (int)orientation, (int)flags);
                PDFium.FPDFBitmap_Destroy(pdfBitmap);
                bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            }
            finally
            {
                bitmap.Unlock();
            }
        }
    }
}
