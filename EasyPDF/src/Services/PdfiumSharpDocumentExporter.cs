/*
 * Writes PDF files with PDFium. One method assembles a document's pages, each taken from its own
 * source file, into a new PDF; the other re-saves a single, possibly protected file without
 * security into a target folder. Each source is opened once and closed after assembly, and the
 * file versions of the sources are reported in the result. For the unprotected save, the opened
 * source itself is saved when it carries any checked metadata; otherwise its pages are copied into
 * a fresh document.
 */
using AbLog.Commons.Interfaces;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using PDFiumSharp;
using PDFiumSharp.Enums;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EasyPDF.Services
{
    public class PdfiumSharpDocumentExporter : IDocumentExporter
    {
        private readonly IAbLog _log;
        public PdfiumSharpDocumentExporter(IAbLog logger)
        {
            _log = logger;
        }
        public ExportResult ExportPagesToFile(IDocument document, string fileName, bool saveWithPassword, bool failFast = false)
        {
            // Starts as a failure; Success becomes true only after the file is saved with every
            // source opened.
            ExportResult result = new ExportResult { Success = false };
            using PdfDocument newDoc = new PdfDocument();
            // Caches each opened source per IDocument, so a source that supplies many pages is
            // opened only once; for example, 10 pages from 2 files cost 2 opens.
            Dictionary<IDocument, PdfDocument> sourceDocuments = new Dictionary<IDocument, PdfDocument>();
            List<string> inaccessibleSourceDocuments = new List<string>();
            using (new WaitCursor(_log))
            {
                _log?.Info($"Assembling {document.Pages.Count} pages to export...");
                foreach (IPage page in document.Pages)
                {
                    IDocument pageSourceDocument = page.SourceDocument;
                    if (!sourceDocuments.TryGetValue(pageSourceDocument, out PdfDocument sourceDoc))
                    {
                        try
                        {
                            sourceDoc = PdfiumHelper.NewDocumentFromFile(pageSourceDocument.File.FullName, _log);
                        }
                        catch (PDFiumException ex)
                        {
                            _log?.Warn("Handled exception opening source document. Adding to list of failed docs...", ex);
                            inaccessibleSourceDocuments.Add(pageSourceDocument.File.FullName);
                            // Pages from a source that cannot be opened are skipped. With
                            // failFast, the whole loop stops at the first such source.
                            if (failFast) break;
                            continue;
                        }
                        sourceDocuments.Add(pageSourceDocument, sourceDoc);
                    }
                    newDoc.Pages.Add(sourceDoc, (int)page.SourceIndex);
                }

                List<int> versions = new List<int>();
                _log?.Info("cleaning up resources...");
                foreach (PdfDocument sourceDoc in sourceDocuments.Values)
                {
                    // Each version is read before Close, giving one entry per opened source.
                    versions.Add(sourceDoc.FileVersion);
                    sourceDoc.Close();
                }
                result.SourcePdfVersions = versions;
                // If any source failed, nothing is written and Success stays false. The versions
                // of the sources that did open are still reported, and the caller receives the
                // failed paths.
                if (inaccessibleSourceDocuments.Any())
                {
                    result.InaccessibleSourceDocuments = inaccessibleSourceDocuments;
                }
                else
                {
                    SaveWithDefaultOptions(fileName, newDoc);
                    result.SourceDocumentCount = sourceDocuments.Count;
                    newDoc.Close();
                    result.Success = true;
                }
            }
            return result;
        }

        public ExportResult SaveUnprotectedDocument(string filePath, string password, string targetFolder)
        {
            // The count is 1 because exactly one file is the source.
            ExportResult result = new ExportResult { SourceDocumentCount = 1 };
            PdfDocument sourceDoc = null;
            try
            {
                try
                {
                    // PDFium errors on opening are rewrapped as PdfLoadingException, the type
                    // DocumentExporter inspects when deciding whether to rethrow.
                    sourceDoc = PdfiumHelper.NewDocumentFromFile(filePath, _log, password);
                }
                catch (PDFiumException ex)
                {
                    throw new PdfLoadingException(ex);
                }
                result.SourcePdfVersions = new[] { sourceDoc.FileVersion };
                // The proxy keeps the source's file name; for example, in\a.pdf with target folder
                // P becomes P\a.pdf.
                result.FilePath = Path.Combine(targetFolder, Path.GetFileName(filePath));
                AttemptToTransferMetaData(sourceDoc, out var newDoc);
                // Creates the folder before saving and has no effect if the folder already exists.
                Directory.CreateDirectory(targetFolder);
                // The RemoveSecurity flag is what leaves the written proxy without the password.
                SaveWithDefaultOptions(result.FilePath, newDoc, removeSecurity: true);
                // A new document that holds copied pages is closed here; the source is closed
                // below.
                if (newDoc != sourceDoc)
                    newDoc.Close();
            }
            finally
            {
                sourceDoc?.Close();
            }
            // Reached only when no exception was thrown; any failure above leaves through the
            // finally without returning a result.
            result.Success = true;
            return result;
        }

        private void AttemptToTransferMetaData(PdfDocument sourceDoc, out PdfDocument newDoc)
        {
            // Saving the source itself keeps its document properties, while a page-by-page copy
            // carries none.
            if (ContainsMetaData(sourceDoc))
            {
                _log?.Info("Source document contains meta data. Re-saving unprotected proxy, keeping original document properties...");
                newDoc = sourceDoc;
            }
            else
            {
                _log?.Info("Source document contains no meta data. Copying pages to unprotected proxy, losing original document properties...");
                newDoc = new PdfDocument();
                // i follows the enumeration order, so page n of the source becomes page n of the
                // copy.
                int i = 0;
                foreach (var page in sourceDoc.Pages)
                {
                    newDoc.Pages.Add(sourceDoc, i++);
                }
            }
        }

        private bool ContainsMetaData(PdfDocument sourceDoc)
        {
            // One non-empty value among author, title, creator, keywords and subject is enough,
            // and the checks stop at the first one found.
            if (!string.IsNullOrEmpty(sourceDoc.GetMetaText(MetadataTags.Author)))
                return true;
            if (!string.IsNullOrEmpty(sourceDoc.GetMetaText(MetadataTags.Title)))
                return true;
            if (!string.IsNullOrEmpty(sourceDoc.GetMetaText(MetadataTags.Creator)))
                return true;
            if (!string.IsNullOrEmpty(sourceDoc.GetMetaText(MetadataTags.Keywords)))
                return true;
            if (!string.IsNullOrEmpty(sourceDoc.GetMetaText(MetadataTags.Subject)))
                return true;
            return false;
        }

        private void SaveWithDefaultOptions(string fileName, PdfDocument newDoc, bool removeSecurity = false)
        {
            SaveFlags flags = removeSecurity ? SaveFlags.RemoveSecurity : SaveFlags.None;
            _log?.Info("Saving new document...");
            newDoc.Save(fileName, flags, 0);
        }
    }
}
