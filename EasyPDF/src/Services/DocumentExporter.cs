/*
 * Exports a document's pages by trying the PDFsharp exporter first and falling back to the
 * PDFium-based exporter, which Lazy creates only when it is first needed. After a successful
 * password-protected save, an unprotected proxy copy is written to the proxy folder, and that copy
 * becomes the file that is reloaded. After any successful export, the document reloads its pages
 * from the written file. SaveUnprotectedDocument uses the same first-then-fallback order, but
 * password errors propagate to the caller.
 */
using AlbeLix.Helper;
using AbLog.Commons.Interfaces;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using System;
using System.Linq;

namespace EasyPDF.Services
{
    public class DocumentExporter:IDocumentExporter
    {
        private readonly Lazy<PdfiumSharpDocumentExporter> _pdfiumSharpExporter;
        private readonly IDocumentExporter _pdfSharpExporter;
        private readonly IDocumentLoader _documentLoader;
        private readonly IPageRenderer _pageRenderer;
        private readonly IAbLog _log;

        public DocumentExporter(PdfSharpDocumentExporter pdfSharpDocumentExporter, Lazy<PdfiumSharpDocumentExporter> pdfiumSharpDocumentExporter, IDocumentLoader documentLoader, IPageRenderer pageRenderer, IAbLog logger)
        {
            _documentLoader = documentLoader;
            _pageRenderer = pageRenderer;
            _pdfSharpExporter = pdfSharpDocumentExporter;
            _pdfiumSharpExporter = pdfiumSharpDocumentExporter;
            _log = logger;
        }

        public ExportResult ExportPagesToFile(IDocument document, string fileName, bool saveWithPassword, bool failFast = false)
        {
            ExportResult result = null;
            _pageRenderer.FreeResources();
            try
            {
                // The PDFsharp attempt always runs with failFast set to true whatever the caller
                // passed; the caller's value reaches only the fallback.
                result = _pdfSharpExporter.ExportPagesToFile(document, fileName, saveWithPassword, true);
                if (result.Success && saveWithPassword)
                {
                    try
                    {
                        // The proxy save returns a fresh result describing a single file, so the
                        // source count from the export is kept here and copied back afterwards.
                        int count = result.SourceDocumentCount;
                        string targetFolder = ImportProxiesHelper.GetFolderPath();
                        _log?.Info("Creating new proxy for protected document...");
                        result = _pdfSharpExporter.SaveUnprotectedDocument(fileName, document.Password, targetFolder);
                        result.SourceDocumentCount = count;
                        fileName = result.FilePath;
                        // The password is cleared because fileName now points at the unprotected
                        // proxy. If the proxy step throws, fileName and the password keep their
                        // values, result stays the successful export result, and the protected
                        // file is the one reloaded.
                        document.Password = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        _log?.Warn("Unexpected error creating unprotected proxy document. Continuing with original (protected) document...", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.Warn("Error exporting pages from document w/PDFSharp.", ex);
            }

            // The fallback runs when PDFsharp threw, which leaves result null, or when it returned
            // Success false; a failing proxy step alone does not trigger it.
            if (result?.Success != true)
            {
                _log?.Info("Falling back to PDFiumSharp...");
                // The fallback is always asked to save without a password, so a protected save
                // that reaches this point produces an unprotected file.
                result = _pdfiumSharpExporter.Value.ExportPagesToFile(document, fileName, false, failFast);
            }

            if (result?.Success == true)
            {
                _log?.Info("Reloading exported document from disk...");
                document.LoadFromFile(_documentLoader, fileName, "");
            }

            return result;
        }

        public ExportResult SaveUnprotectedDocument(string filePath, string password, string targetFolder)
        {
            try
            {
                return _pdfSharpExporter.SaveUnprotectedDocument(filePath, password, targetFolder);
            }
            catch(Exception ex)
            {
                // Password errors go straight to the caller without a PDFium attempt. Any other
                // exception triggers the fallback, and exceptions from the fallback are not caught
                // here.
                if(ex is PdfLoadingException pdfEx && pdfEx.IsPasswordException)
                    throw;
                _log?.Warn("Error exporting pages from document w/PDFSharp. Falling back to PDFiumSharp...", ex);
                return _pdfiumSharpExporter.Value.SaveUnprotectedDocument(filePath, password, targetFolder);
            }
        }
    }
}
