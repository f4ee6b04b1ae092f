/*
 * Loads a PDF's page list through PDFium. The file is opened with the optional password, its
 * version is stored in the result and a few file details are logged. The document's pages are then
 * replaced by new ones made by the page factory, each sized in millimetres. The PDFium document is
 * disposed once the sizes are read, and PDFium errors are rethrown as PdfLoadingException.
 */
using System;
using System.IO;

using AbLog.Commons.Interfaces;

using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Model.Enums;

using PDFiumSharp.Wpf;

namespace EasyPDF.Services
{
    /// <summary>
    /// A <see cref="IDocumentLoader"/> that uses the PdfiumSharp library.
    /// </summary>
    internal class PdfiumSharpDocumentLoader : IDocumentLoader
    {
        private readonly PageFactory _pageFactory;
        private readonly IAbLog _log;
        /// <summary>
        /// Every page made here is told that it supports rendering only.
        /// </summary>
        private const PdfLibCapabilities _pdfLibCapabilities = PdfLibCapabilities.RenderPages;

        public PdfiumSharpDocumentLoader(PageFactory pageFactory, IAbLog logger)
        {
            _pageFactory = pageFactory;
            _log = logger;
        }

        /// <summary>
        /// Loads all <see cref="IPage"/>s from the original file and adds them to the <see cref="IDocument"/>.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="password">The password for the file to access.</param>
        /// <returns></returns>
        public LoadResult LoadPagesFromFile(IDocument document, string password = "")
        {
            LoadResult result = new()
            {
                Success = false
            };
            // The wait cursor covers the whole try, including the path that rethrows.
            using (new WaitCursor(_log, nameof(LoadPagesFromFile)))
                try
                {
                    _log?.Info("Opening PDF file...");

                    // Disposed at the end of the block; each page keeps only what the factory
                    // received: the document, its index and its size.
                    using (var pdfiumDoc = PdfiumHelper.NewDocumentFromFile(document.File.FullName, _log, password))
                    {

                        result.PdfVersion = pdfiumDoc.FileVersion;
                        // The info text is built only when a logger is present.
                        if(_log != null)
                        {
                            var sbInfo = new System.Text.StringBuilder();
                            sbInfo.AppendLine($"PDF Version: {pdfiumDoc.FileVersion}");
                            sbInfo.AppendLine($"Producer: {pdfiumDoc.GetMetaText(PDFiumSharp.Enums.MetadataTags.Producer)}");
                            sbInfo.AppendLine($"Page mode: {pdfiumDoc.PageMode}");
                            _log.Info(sbInfo.ToString());
                        }

                        var pageCount = pdfiumDoc.Pages.Count;
                        // Cleared only after the file has opened, so a failed open leaves the
                        // existing pages untouched; on success they are replaced, not appended to.
                        document.Pages.Clear();

                        _log?.Info($"Creating {pageCount} pages...");

                        for (uint i = 0; i < pageCount; i++)
                        {
                            var pdfiumPage = pdfiumDoc.Pages[(int)i];
                            // PDFium gives width and height in points; they are divided by the
                            // points per millimetre (72 / 25.4), so 595.3 becomes about 210.
                            document.Pages.Add(_pageFactory(document, i, pdfiumPage.Width / Constants.PointsPerMm, pdfiumPage.Height / Constants.PointsPerMm, _pdfLibCapabilities));
                        }
                    }

                    _log?.Info("Page import done.");
                    result.Success = true;
                }
                catch (PDFiumSharp.PDFiumException ex)
                {
                    // Only PDFium errors are wrapped, and other exceptions propagate unchanged;
                    // Success becomes true only when the page loop completes.
                    throw new PdfLoadingException(ex);
                }

            return result;
        }
    }
}
