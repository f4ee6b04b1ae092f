/*
 * Turns a list of image files into a PDF with one image per page, either appending to an existing
 * PDF or starting a new one. Each image is scaled to fit inside the page margins and centred. The
 * file is written only if at least one page was added, and a telemetry event then records the
 * count. Images that fail are skipped; any other error makes the method return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;
using EasyPDF.Interfaces;
using EasyPDF.Helpers;
using EasyPDF.Services.Telemetry;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AbLog.Commons.Interfaces;
using JetBrains.Annotations;

namespace EasyPDF.Services
{
    public class PdfSharpImageDocumentGenerator : IImageDocumentGenerator
    {
        /// <summary>
        /// These are the margins per side for a portrait page; for landscape images the two are
        /// swapped.
        /// </summary>
        private const int HORIZONTAL_MARGIN_MM = 10;
        private const int VERTICAL_MARGIN_MM = 15;

        private readonly INewDocumentNameProvider _newDocumentNameProvider;
        private readonly ITelemetryDataCollector _telemetryDataCollector;
        private readonly IAbLog _log;

        [UsedImplicitly]
        public PdfSharpImageDocumentGenerator(INewDocumentNameProvider newDocumentNameProvider, ITelemetryDataCollector telemetryDataCollector, IAbLog log)
        {
            _newDocumentNameProvider = newDocumentNameProvider;
            _telemetryDataCollector = telemetryDataCollector;
            _log = log;
        }

        /// <summary>
        /// outputFileName may be null, a path, or a name relative to targetFolder; on success it
        /// holds the path written.
        /// </summary>
        public bool GenerateDocumentFromImages(IEnumerable<string> fileNames, string targetFolder, ref string outputFileName)
        {
            try
            {
                using (var pdfDocument = InitDocumentFromFileName(targetFolder, ref outputFileName))
                {
                    uint pageCount = 0;

                    foreach (string fileName in fileNames)
                    {
                        if (AddImageAsPage(pdfDocument, fileName)) ++pageCount;
                    }

                    // With no new page nothing is saved, even when an existing PDF was opened for
                    // modification.
                    if (pageCount > 0)
                    {
                        if (string.IsNullOrEmpty(outputFileName))
                        {
                            // With no name given, a unique name is taken by checking the open
                            // documents' names, not the files in the folder.
                            outputFileName = Path.Combine(targetFolder, _newDocumentNameProvider.GetUniqueName("EasyPDF.NewImageDocumentBaseName"));
                        }
                        
                        Directory.CreateDirectory(targetFolder);
                        pdfDocument.Save(outputFileName);

                        _telemetryDataCollector?.RecordEvent(EventCategory.Document, "import.images", "imageCount", pageCount);
                        return true;
                    }
                    
                    _log?.Warn("No new pages created. Skipping container document creation.");
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Error creating container document for imported images.", ex);
            }
            return false;
        }

        /// <summary>
        /// A name that doesn't exist as given is treated as relative to targetFolder, and the ref
        /// parameter is rewritten to that combined path. A file found there is opened in Modify
        /// mode so new pages are appended; otherwise a new document is later saved under that path.
        /// For example, scan.pdf missing in the working folder becomes targetFolder\scan.pdf.
        /// </summary>
        private static PdfDocument InitDocumentFromFileName(string targetFolder, ref string outputFileName)
        {
            PdfDocument result = null;
            if (!string.IsNullOrEmpty(outputFileName))
            {
                if (!File.Exists(outputFileName))
                {
                    outputFileName = Path.Combine(targetFolder, outputFileName);
                }
                if (File.Exists(outputFileName))
                {
                    result = PdfReader.Open(outputFileName, PdfDocumentOpenMode.Modify); 
                }
            }

            if (result == null)
            {
                result = new PdfDocument();
            }
            return result;
        }

        private bool AddImageAsPage(PdfDocument pdfDocument, string fileName)
        {
            try
            {
                _log?.Info("Creating page for " + fileName + " ...");
                // The image is loaded before the page is added, so a failing image leaves no
                // blank page in the document.
                using var image = LoadImage(fileName);
                var page = pdfDocument.AddPage();
                _log?.Info(new StringBuilder()
                    .AppendLine("=== Imported Image info: ===")
                    .AppendLine($"Pixel dimensions: {image.PixelWidth:N2} x {image.PixelHeight:N2} px")
                    .AppendLine($"Point dimensions: {image.PointWidth:N2} x {image.PointHeight:N2} pt")
                    .AppendLine($"Embedded resolution: {image.HorizontalResolution:N2} x {image.VerticalResolution:N2} dpi")
                    .Append($"Interpolation: {image.Interpolate}")
                    .ToString());

                // Converts pixels to points using the image's own dpi, so physical size rather
                // than pixel count decides the orientation and drawn size.
                double imageWidth = ImageCalcHelper.PixelsToPoints(image.PixelWidth, image.HorizontalResolution);
                double imageHeight = ImageCalcHelper.PixelsToPoints(image.PixelHeight, image.VerticalResolution);

                page.Orientation = (imageWidth > imageHeight) ? PageOrientation.Landscape : PageOrientation.Portrait;
                // Dividing the long side by the short side keeps the ratio at 1 or above whatever
                // the orientation. For example, 2480 x 3508 gives 1.414, which rounds to 1.4.
                double imageRatio = Math.Max(imageWidth, imageHeight) / Math.Min(imageWidth, imageHeight);
                _log?.Info($"Detected Page Orientation: {page.Orientation}\nNormalized Aspect Ratio: {imageRatio:N3}");
                imageRatio = Math.Round(imageRatio, 1);

                int hMargin = 0;
                int vMargin = 0;
                    
                // A sheet with the A-series ratio of about 1.41 is drawn with no margin; a 4:3
                // image rounds to 1.3 and gets margins.
                if (imageRatio == 1.4)
                {
                    _log?.Info("Detected aspect ratio of ~1.4:1 (DIN-A). Not adding page margins.");
                }
                else
                {
                    // A portrait or square image gets 10 mm left and right and 15 mm top and
                    // bottom; a landscape image swaps the two.
                    hMargin = imageHeight >= imageWidth ? HORIZONTAL_MARGIN_MM : VERTICAL_MARGIN_MM;
                    vMargin = imageHeight >= imageWidth ? VERTICAL_MARGIN_MM : HORIZONTAL_MARGIN_MM;
                }

                // Each margin applies to both sides, so 10 mm per side removes 20 mm, about 56.7
                // pt, from the page width.
                double hDrawRect = page.Width - XUnit.FromMillimeter(hMargin * 2).Point;
                double vDrawRect = page.Height - XUnit.FromMillimeter(vMargin * 2).Point;
                    
                ImageCalcHelper.EnsureMaxPixelDimensions(ref imageWidth, ref imageHeight, hDrawRect, vDrawRect);

                double xOffset = page.Width / 2.0;
                double yOffset = page.Height / 2.0;
                using var pageGraphics = XGraphics.FromPdfPage(page);
                // Offsetting half the image size from the page centre places the image in the
                // middle of the page.
                pageGraphics.DrawImage(image, xOffset - imageWidth / 2.0, yOffset - imageHeight / 2.0, imageWidth, imageHeight);
                return true;
            }
            catch (Exception ex)
            {
                // One bad image is logged and skipped, and the remaining files are still
                // processed.
                _log?.Warn("Ignoring error importing image " + fileName + ".", ex);
                return false;
            }
        }

        /// <summary>
        /// The core build of PDFsharp reads BMP, JPEG and true-colour PNG only; any other image
        /// the import offers (GIF, TIFF, palette PNG) is decoded with WPF, first frame, and handed
        /// on as a true-colour PNG stream.
        /// </summary>
        private static XImage LoadImage(string fileName)
        {
            try
            {
                return XImage.FromFile(fileName);
            }
            catch (Exception)
            {
                return XImage.FromStream(DecodeToPngStream(fileName));
            }
        }

        private static Stream DecodeToPngStream(string fileName)
        {
            // OnLoad reads the pixels while the decoder is created, so the source file is not held
            // open afterwards.
            var decoder = BitmapDecoder.Create(new Uri(Path.GetFullPath(fileName)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            var encoder = new PngBitmapEncoder();
            // Converts the first frame to 32-bit BGRA before encoding, giving a true-colour PNG.
            encoder.Frames.Add(BitmapFrame.Create(new FormatConvertedBitmap(decoder.Frames[0], PixelFormats.Bgra32, null, 0)));
            var stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            return stream;
        }
    }
}
