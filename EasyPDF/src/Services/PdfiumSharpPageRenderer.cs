using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using AbLog.Commons.Interfaces;

using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;

using PDFiumSharp.Enums;
using PDFiumSharp.Wpf;

namespace EasyPDF.Services
{
    /// <summary>
    /// Renders a <see cref="IDocument"/>'s <see cref="IPage"/> as <see cref="BitmapSource"/> for display or export.
    /// </summary>
    internal class PdfiumSharpPageRenderer : IPageRenderer
    {
        private const uint MaxPixelThreshold = 8000;
        private const double mmPerInch = 25.4;
        private readonly IAbLog _log;
        /// <summary>
        /// Open documents are cached by full path and stay open until FreeResources is called.
        /// </summary>
        private readonly Dictionary<string, PDFiumSharp.PdfDocument> _documents = new();

        public PdfiumSharpPageRenderer(IAbLog log)
        {
            _log = log;
        }

        /// <summary>
        /// Renders a page into a fresh <see cref="BitmapSource"/> for display.
        /// </summary>
        /// <param name="pageIndex">Zero-based page index within the source document.</param>
        /// <param name="maxPixelWidth">Upper limit for the width of the bitmap.</param>
        /// <param name="maxPixelHeight">Upper limit for the height of the bitmap.</param>
        /// <param name="sourceFileName">The full path and file name of the source document.</param>
        /// <param name="dpi">The desired rendering resolution.</param>
        /// <param name="password">The password of the source document.</param>
        /// <returns></returns>
        /// <exception cref="PdfLoadingException"></exception>
        public BitmapSource RenderPage(string sourceFileName, int pageIndex, uint maxPixelWidth, uint maxPixelHeight, double dpi = Constants.DefaultRenderDPI, string? password = null)
        {
            // The password only counts on the first call for a path. Later calls reuse the cached
            // document and ignore it.
            if (!_documents.TryGetValue(sourceFileName, out PDFiumSharp.PdfDocument? pdfiumDoc))
            {
                pdfiumDoc = PdfiumHelper.NewDocumentFromFile(sourceFileName, _log, password);
                _documents.Add(sourceFileName, pdfiumDoc);
            }
            var pdfPage = pdfiumDoc.Pages[pageIndex];
            var bitmap = GetPreparedBitmapForPage(pdfPage, dpi, maxPixelWidth, maxPixelHeight);
            pdfPage.Render(bitmap);
            
            return bitmap;
        }       

        /// <summary>
        /// Close and dispose documents that where only loaded for rendering of pages.
        /// </summary>
        public void FreeResources()
        {
            foreach (var doc in _documents.Values)
            {
                doc.Close();
            }
            _documents.Clear();
        }

        /// <summary>
        /// Renders a <see cref="IDocument"/>'s page for export.
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="dpi"></param>
        /// <param name="sourceFileName">The full path and file name of the source document.</param>
        /// <param name="additionalContent">The overlays of the exported <see cref="IPage"/>.</param>
        /// <returns></returns>
        public BitmapSource RenderPageForExport(string sourceFileName, int pageIndex, double dpi, IEnumerable<IAdditionalPageContent> additionalContent)
        {
            // Export opens a fresh document without a password and disposes it after rendering. It
            // does not use the display cache.
            using (var pdfiumDoc = PdfiumHelper.NewDocumentFromFile(sourceFileName, _log))
            {
                var pdfPage = pdfiumDoc.Pages[pageIndex];

                // Export is capped at MaxPixelThreshold (8000) pixels on each side, whatever the
                // dpi.
                var renderBmp = GetPreparedBitmapForPage(pdfPage, dpi, MaxPixelThreshold, MaxPixelThreshold);
                pdfPage.Render(renderBmp, PageOrientations.Normal, RenderingFlags.Printing);

                AddAdditionalContent(renderBmp, additionalContent, dpi);

                return renderBmp;
            }
        }

        /// <summary>
        /// Draws each overlay onto the bitmap. Millimetre values become pixels with dpi / 25.4, so
        /// 50 mm at 96 dpi gives 188 px.
        /// </summary>
        public void AddAdditionalContent(WriteableBitmap writeableBitmap, IEnumerable<IAdditionalPageContent> additionalPageContents, double dpi)
        {
            foreach (var additionalContent in additionalPageContents)
            {

                int logoWidthMax = (int)(dpi * additionalContent.Width / mmPerInch);
                int logoHeightMax = (int)(dpi * additionalContent.Height / mmPerInch);
                int logoStartX = (int)(dpi * additionalContent.Left / mmPerInch);
                int logoStartY = (int)(dpi * additionalContent.Top / mmPerInch);

                Stream pictureStream = additionalContent.GetBitmapContent(logoWidthMax, logoHeightMax, dpi, dpi);
                BitmapImage bitmapImage = new();

                bitmapImage.BeginInit();
                bitmapImage.StreamSource = pictureStream;
                bitmapImage.EndInit();

                WriteableBitmap logoBitmap = new WriteableBitmap(bitmapImage);
                int width = logoBitmap.PixelWidth;
                int height = logoBitmap.PixelHeight;
                int[] logoPixels = new int[width * height];
                logoBitmap.CopyPixels(logoPixels, width * 4, 0);

                int[] backgroundPixels = new int[width * height];
                // The logo's pixel size decides how large a background region is read, so the
                // region must fit inside the bitmap.
                writeableBitmap.CopyPixels(new Int32Rect(logoStartX, logoStartY, width, height), backgroundPixels, width * 4, 0);

                for (int i = 0; i < logoPixels.Length; i++)
                {
                    byte logoA = (byte)((logoPixels[i] >> 24) & 0xFF);
                    byte logoR = (byte)((logoPixels[i] >> 16) & 0xFF);
                    byte logoG = (byte)((logoPixels[i] >> 8) & 0xFF);
                    byte logoB = (byte)(logoPixels[i] & 0xFF);

                    byte backgroundA = (byte)((backgroundPixels[i] >> 24) & 0xFF);
                    byte backgroundR = (byte)((backgroundPixels[i] >> 16) & 0xFF);
                    byte backgroundG = (byte)((backgroundPixels[i] >> 8) & 0xFF);
                    byte backgroundB = (byte)(backgroundPixels[i] & 0xFF);

                    // Porter-Duff source-over operator: "Cs + (1 - As) * Cd", see https://developer.mozilla.org/en-US/docs/Web/API/CanvasRenderingContext2D/globalCompositeOperation
                    byte blendedA = (byte)(logoA + ((backgroundA * (255 - logoA)) / 255));

                    // When the new alpha is zero, both pixels are fully transparent, so the logo
                    // pixel is copied and division by zero is avoided.
                    if (blendedA > 0)
                    {
                        // The colour is weighted by each alpha and then divided by the new alpha.
                        // This un-premultiplies the result.
                        byte blendedR = (byte)(((logoR * logoA) + (backgroundR * backgroundA * (255 - logoA) / 255)) / blendedA);
                        byte blendedG = (byte)(((logoG * logoA) + (backgroundG * backgroundA * (255 - logoA) / 255)) / blendedA);
                        byte blendedB = (byte)(((logoB * logoA) + (backgroundB * backgroundA * (255 - logoA) / 255)) / blendedA);

                        logoPixels[i] = (blendedA << 24) | (blendedR << 16) | (blendedG << 8) | blendedB;
                    }
                    else
                    {
                        logoPixels[i] = (logoA << 24) | (logoR << 16) | (logoG << 8) | logoB;
                    }                    
                }

                Int32Rect sourceRect = new(logoStartX, logoStartY, width, height);
                writeableBitmap.WritePixels(sourceRect, logoPixels, width * 4, 0);
            }
        }

        /// <summary>
        /// The page size in points is turned into a pixel size at the given dpi, then scaled down
        /// to fit within the maximum dimensions.
        /// </summary>
        private static WriteableBitmap GetPreparedBitmapForPage(PDFiumSharp.PdfPage page, double dpi, uint maxWidth, uint maxHeight)
        {
            double outputWidth = page.Width / 72.0 * dpi;
            double outputHeight = page.Height / 72.0 * dpi;
            ImageCalcHelper.EnsureMaxPixelDimensions(ref outputWidth, ref outputHeight, maxWidth, maxHeight);

            //initialize a bitmap which will hold the rendered image from libpdfium. A white background is forced by setting alpha & co. to max
            int pixelSizeInBytes = 4;
            // The double sizes are cut to whole pixels, and the buffer size and the stride both
            // use these same truncated values.
            byte[] tempBitmap = new byte[(int)outputWidth * (int)outputHeight * pixelSizeInBytes];
            for (int i = 0; i < tempBitmap.Length; i += pixelSizeInBytes)
            {
                tempBitmap[i] = 255;
                tempBitmap[i + 1] = 255;
                tempBitmap[i + 2] = 255;
                tempBitmap[i + 3] = 255;
            }

            // Get the bitmap for that page. The pdfium library will assume/require the BGRA format with an alpha channel to be available.
            WriteableBitmap bitmap = new WriteableBitmap(
                BitmapSource.Create(
                (int)outputWidth,
                (int)outputHeight,
                dpi,
                dpi,
                PixelFormats.Bgra32,
                null,
                tempBitmap,
                (int)outputWidth * pixelSizeInBytes
                )
            );
            return bitmap;
        }
    }
}
