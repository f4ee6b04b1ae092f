/*
 * Reads a PDF with PDFsharp only to learn its version and page sizes, then replaces the document's
 * page list with one page object per PDF page, built by the injected page factory. Each page is
 * tagged with the same fixed set of capabilities. PDFsharp reader errors are rethrown as
 * PdfLoadingException; on success the result carries the PDF version.
 */
using System;
using EasyPDF.Model;
using EasyPDF.Interfaces;
using PdfSharp.Pdf.IO;
using System.Text;
using AbLog.Commons.Interfaces;
using EasyPDF.Model.Enums;
using EasyPDF.Helpers;
using JetBrains.Annotations;

namespace EasyPDF.Services
{
    internal class PdfSharpDocumentLoader : IDocumentLoader
    {
        private readonly PageFactory _pageFactory;
        private readonly IAbLog _log;
        
        /// <summary>
        /// Passed to every created page, so later code can tell which operations this library
        /// supports for it.
        /// </summary>
        private const PdfLibCapabilities _pdfLibCapabilities = PdfLibCapabilities.Compression | PdfLibCapabilities.RotatePages | PdfLibCapabilities.SaveWithPassword | PdfLibCapabilities.WriteMetaData | PdfLibCapabilities.AddBitmapContent;

        [UsedImplicitly]
        public PdfSharpDocumentLoader(PageFactory pageFactory, IAbLog logger)
        {
            _pageFactory = pageFactory;
            _log = logger;
        }

        public LoadResult LoadPagesFromFile(IDocument document, string password = "")
        {
            var result = new LoadResult {Success = false};

            using (new WaitCursor())
            {
                try
                {
                    _log?.Info("Opening PDF file...");
                    int pageCount;


                    // InformationOnly mode opens the file just to read metadata and page
                    // properties; the password is passed on for protected files.
                    using (var importDocument = PdfReader.Open(document.File.FullName, password, PdfDocumentOpenMode.InformationOnly))
                    {
                        result.PdfVersion = importDocument.Version;
                        _log?.Info(new StringBuilder()
                            .AppendLine(string.Format("PDF Version: {0}", importDocument.Version))
                            .AppendLine($"Producer: {importDocument.Info.Producer}")
                            .AppendLine(string.Format("Page mode: {0}", importDocument.PageMode))
                            .ToString());
                                
                        pageCount = importDocument.PageCount;
                        // Existing pages are dropped only after the file has opened, so a file
                        // that fails to open leaves the page list as it was.
                        document.Pages.Clear();
                        _log?.Info(string.Format("Creating {0} pages...", pageCount));

                        for (uint i = 0; i < pageCount; i++)
                        {
                            var page = importDocument.Pages[(int) i];
                            // Width and height are the media box; a page turned by 90 or 270
                            // degrees is shown with the two swapped.
                            bool turned = page.Rotate % 180 != 0;
                            // Sizes are converted from points to millimetres, and the zero-based
                            // index i is passed to the factory with them.
                            document.Pages.Add(_pageFactory(document, i, (turned ? page.Height : page.Width).Millimeter, (turned ? page.Width : page.Height).Millimeter, _pdfLibCapabilities));
                        }
                    }
                    _log?.Info("Page import done.");
                    result.Success = true;
                }
                catch (PdfReaderException ex)
                {
                    // Other exception types pass through unwrapped, and the result is not
                    // returned.
                    throw new PdfLoadingException(ex);
                }
            }
            return result;
        }
    }
}
