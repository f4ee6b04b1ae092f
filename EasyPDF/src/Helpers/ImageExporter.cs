using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AbLog.Commons.Interfaces;
using EasyPDF.Interfaces;
using EasyPDF.Model;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Writes document pages to image files.
    /// </summary>
    public static class ImageExporter
    {
        /// <summary>
        /// Exports a single document page to a specific image format.
        /// </summary>
        /// <param name="log">logging provider</param>
        /// <param name="pageRenderer">page renderer</param>
        /// <param name="targetFileInfo">
        /// target file info (note: extensions determines i.e. file format, available are: 
        /// '.bmp', '.gif', '.jpg, .jpeg', '.png' and '.tif, .tiff')
        /// </param>
        /// <param name="document">document where the source page resides</param>
        /// <param name="pageIndex">page to export</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise</returns>
        public static bool ExportPageToImage(IAbLog log, IPageRenderer pageRenderer, FileInfo targetFileInfo, IDocument document, int pageIndex)
        {
            try
            {
                // Retrieve page
                var page = document.Pages[pageIndex];
                // The page may come from another document that was merged in, so rendering uses
                // its source document and index.
                document = page.SourceDocument;
                pageIndex = (int)page.SourceIndex;

                var bmp = pageRenderer.RenderPageForExport(document.File.FullName, pageIndex, Constants.DefaultPNGExportDPI, page.AdditionalContent);

                // Rotate if required
                int rot = page.Rotation;
                if (rot != 0)
                {
                    bmp = new TransformedBitmap(bmp, new RotateTransform(rot));
                }

                // Any exception, including a bad page index, is logged and reported as false.
                return ConvertToImage(log, targetFileInfo, bmp);
            }
            catch (Exception exc)
            {
                log?.Error($"Error while exporting image ({targetFileInfo.Name})", exc);
                return false;
            }
        }

        /// <summary>
        /// The extension match ignores case, so ".PNG" is a PNG.
        /// </summary>
        private static bool ConvertToImage(IAbLog log, FileInfo targetFileInfo, BitmapSource bmp)
        {
            BitmapEncoder encoder = null;
            switch (targetFileInfo.Extension.ToLowerInvariant())
            {
                case ".bmp":
                    encoder = new BmpBitmapEncoder();
                    break;
                case ".gif":
                    encoder = new GifBitmapEncoder();
                    break;
                case ".jpg":
                case ".jpeg":
                    encoder = new JpegBitmapEncoder();
                    break;
                case ".png":
                    encoder = new PngBitmapEncoder();
                    break;
                case ".tif":
                case ".tiff":
                    encoder = new TiffBitmapEncoder();
                    break;
            }

            if (encoder == null)
            {
                log?.Info($"Unsupported image format for image export selected ({targetFileInfo.Extension})");
                return false;
            }

            // FileMode.Create overwrites an existing file without asking.
            using (FileStream fs = new FileStream(targetFileInfo.FullName, FileMode.Create))
            {
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                encoder.Save(fs);
            }
            return true;
        }
    }
}
