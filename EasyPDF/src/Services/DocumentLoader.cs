/*
 * Loads a document's pages with PDFsharp. When that throws, it rebuilds the file as an unprotected
 * proxy with PDFium and loads the document again from the proxy through this same loader. If the
 * file already is a proxy, or building or loading the proxy fails, it records a telemetry event
 * and loads with the PDFium-based loader instead. _originalPdfVersion carries the source file's
 * PDF version across the nested load, so the inner call reports the original file's version rather
 * than the proxy's.
 */
using AbLog.Commons.Interfaces;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Services.Telemetry;
using System;
using System.Linq;

namespace EasyPDF.Services
{
    internal class DocumentLoader:IDocumentLoader
    {
        private readonly IDocumentLoader _pdfSharpDocumentLoader;
        private readonly Lazy<PdfiumSharpDocumentLoader> _pdfiumSharpDocumentLoader;
        private readonly Lazy<PdfiumSharpDocumentExporter> _pdfiumSharpDocumentExporter;
        private readonly ITelemetryDataCollector _telemetryDataCollector;
        private readonly IAbLog _log;

        /// <summary>
        /// Holds a value only while the nested proxy load runs; the finally below resets it, so
        /// every outer load starts from null.
        /// </summary>
        private int? _originalPdfVersion;

        public DocumentLoader(PdfSharpDocumentLoader pdfSharpDocumentLoader, Lazy<PdfiumSharpDocumentLoader> pdfiumSharpDocumentLoader, Lazy<PdfiumSharpDocumentExporter> pdfiumSharpDocumentExporter, ITelemetryDataCollector telemetryDataCollector, IAbLog logger)
        {
            _telemetryDataCollector = telemetryDataCollector;
            _log = logger;
            _pdfSharpDocumentLoader = pdfSharpDocumentLoader;
            _pdfiumSharpDocumentLoader = pdfiumSharpDocumentLoader;
            _pdfiumSharpDocumentExporter = pdfiumSharpDocumentExporter;
        }

        public LoadResult LoadPagesFromFile(IDocument document, string password = "")
        {
            LoadResult result;
            try
            {
                result = _pdfSharpDocumentLoader.LoadPagesFromFile(document, password);
            }
            catch (Exception ex)
            {
                try
                {
                    // A proxy that PDFsharp cannot read goes directly to the PDFium loader. The
                    // exception thrown here is caught by the handler below, which prevents proxies
                    // of proxies and repeated re-entry into this method.
                    if (ImportProxiesHelper.IsProxy(_log, document.File.FullName))
                    {
                        throw new PdfLoadingException("Error loading proxy document. Skipping proxy re-creation...", ex);
                    }

                    _log?.Warn("Error loading pages from document w/PDFSharp. Creating proxy document using PDFiumSharp...", ex);
                    var exportResult = _pdfiumSharpDocumentExporter.Value.SaveUnprotectedDocument(document.File.FullName, password, ImportProxiesHelper.GetFolderPath());
                    // Example: an original file of version 14 gives 14; an empty version list
                    // gives 0 through FirstOrDefault.
                    _originalPdfVersion = exportResult.SourcePdfVersions.FirstOrDefault();
                    try
                    {
                        _log?.Info("Attempting to import proxy document...");
                        // This call re-enters LoadPagesFromFile for the proxy path. If PDFsharp
                        // succeeds there, the inner call replaces its own version with the stored
                        // 14 at its end.
                        document.LoadFromFile(this, exportResult.FilePath, "");
                        // DeferredToProxy tells the final step that the version is already
                        // settled, so this outer result is left as built here.
                        result = new LoadResult { Success = true, DeferredToProxy = true, PdfVersion = _originalPdfVersion.GetValueOrDefault() };
                    }
                    finally
                    {
                        // Clearing in finally also covers a failed proxy load, so the PDFium
                        // fallback and later loads do not pick up a stale version.
                        _originalPdfVersion = null;
                    }
                }
                catch (Exception ex2)
                {
                    _log?.Warn("Error loading pages from proxy document w/PDFSharp. Falling back to PDFiumSharpDocumentLoader...", ex2);
                    _telemetryDataCollector?.RecordEvent(EventCategory.Document, "import.pdfsharpfail");
                    result = _pdfiumSharpDocumentLoader.Value.LoadPagesFromFile(document, password);
                }
            }
            // For direct loads and the PDFium fallback, _originalPdfVersion is null and the
            // loader's own version stays.
            if (result.Success && !result.DeferredToProxy)
            {
                result.PdfVersion = _originalPdfVersion ?? result.PdfVersion; // we can still use the version from the original file name (doesn't really matter if pdfsharp or pdfium)
            }
            return result;
        }
    }
}
