/*
 * Writes PDFs with PDFsharp. ExportPagesToFile imports each page from its source file, opening
 * every source once and caching it per document, and adds the page's own rotation. It then merges
 * the sources' metadata, optionally encrypts the result and saves it. If any page carries overlay
 * content, the saved file is reopened in modify mode, the overlay images are drawn onto its pages
 * and the file is saved again. SaveUnprotectedDocument opens a password-protected file and writes
 * its pages and metadata into a new unencrypted file in a target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using AbLog.Commons.Interfaces;

using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;

using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;

namespace EasyPDF.Services
{
    /// <summary>
    /// Exports a <see cref="IDocument"/> into a new PDF file.
    /// </summary>
    public class PdfSharpDocumentExporter : IDocumentExporter
    {
        private const double mmPerInch = 25.4;
        private readonly IAbLog _log;

        public PdfSharpDocumentExporter(IAbLog logger)
        {
            _log = logger;
        }

        /// <summary>
        /// Export the <see cref="IDocument"/>'s <see cref="IPage"/>s into a new PDF file.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public ExportResult ExportPagesToFile(IDocument document, string fileName, bool saveWithPassword, bool failFast = false)
        {
            // Success stays false unless the export reaches its last step; every early return
            // leaves it false.
            ExportResult result = new()
            {
                Success = false
            };

            PdfDocument newDoc = new();

            // Caches opened source PDFs per document, so pages from the same source open the file
            // only once; these are also the documents whose metadata is merged and that are closed
            // later.
            Dictionary<IDocument, PdfDocument> inputDocuments = new();
            List<string> inaccessibleSourceDocs = new();

            using (new WaitCursor(null, nameof(ExportPagesToFile)))
            {
                bool additionalContentFound = false;

                _log?.Info($"Assembling {document.Pages.Count} pages to export...");

                foreach (var page in document.Pages)
                {
                    IDocument sourceDocument = page.SourceDocument;
                    if (!inputDocuments.TryGetValue(sourceDocument, out PdfDocument? sourceDoc))
                    {
                        try
                        {
                            sourceDoc = PdfReader.Open(sourceDocument.File.FullName, PdfDocumentOpenMode.Import); //not InformationOnly because we need to manage the rotation for each individual page
                        }
                        catch (PdfReaderException ex)
                        {
                            _log?.Warn("Handled exception opening source document. Adding to list of failed docs...", ex);
                            inaccessibleSourceDocs.Add(sourceDocument.File.FullName);
                            // With failFast the page loop stops at the first unreadable source;
                            // otherwise only the pages of that source are skipped. Either way
                            // nothing is saved, because the list is checked before saving.
                            if (failFast)
                            {
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        inputDocuments.Add(sourceDocument, sourceDoc);
                    }

                    // SourceIndex is the page's zero-based position in its source file.
                    var sourcePage = sourceDoc.Pages[(int)page.SourceIndex];
                    // The page's rotation is added to the rotation already in the source file. It
                    // is set on the added page, a copy of its own, so a repeated source page keeps
                    // its own rotation.
                    newDoc.AddPage(sourcePage).Rotate += page.Rotation;

                    // Records whether any page has overlays, which decides whether the second pass
                    // runs after saving.
                    additionalContentFound = additionalContentFound || page.AdditionalContent.Any();
                }

                List<int> versions = new();
                // Case-insensitive sets merge values that differ only in case, so "Report" and
                // "REPORT" become one entry.
                HashSet<string> authorTxts = new(System.StringComparer.InvariantCultureIgnoreCase);
                HashSet<string> keywordTxts = new(System.StringComparer.InvariantCultureIgnoreCase);
                HashSet<string> titleTxts = new(System.StringComparer.InvariantCultureIgnoreCase);
                HashSet<string> subjectTxts = new(System.StringComparer.InvariantCultureIgnoreCase);
                // The creator is a fixed string and is not merged from the sources.
                string creatorTxt = "Obrotia EasyPDF";

                _log?.Info("cleaning up resources and gathering meta info from source documents...");
                // Cleanup and collect all types of meta info.
                foreach (var input in inputDocuments.Values)
                {
                    versions.Add(input.Version);
                    CollectMetaText(authorTxts, input.Info.Author);
                    CollectMetaText(keywordTxts, input.Info.Keywords);
                    CollectMetaText(titleTxts, input.Info.Title);
                    CollectMetaText(subjectTxts, input.Info.Subject);

                    // Sources are closed once their metadata is read; their pages were already
                    // added to newDoc in the loop above.
                    input.Close();
                }

                result.SourcePdfVersions = versions;

                // finalize the new document for saving
                PopulateMetaText(authorTxts, value => newDoc.Info.Author = value);
                // As on the author line above, each non-empty set is joined with ", ": titles
                // "Report" and "Annex" give "Report, Annex"; an empty set leaves the field
                // untouched.
                PopulateMetaText(keywordTxts, value => newDoc.Info.Keywords = value);
                PopulateMetaText(titleTxts, value => newDoc.Info.Title = value);
                PopulateMetaText(subjectTxts, value => newDoc.Info.Subject = value);
                newDoc.Info.Creator = creatorTxt;

                // Also reached after failFast broke out; the result then lists the unreadable
                // files, Success stays false and no file is written.
                if (inaccessibleSourceDocs.Any())
                {
                    result.InaccessibleSourceDocuments = inaccessibleSourceDocs;
                    return result;
                }

                if (saveWithPassword)
                {
                    // The document's own password is used for both the user and the owner
                    // password.
                    SetPassword(newDoc, document.Password);
                }

                SaveWithDefaultOptions(fileName, newDoc);

                result.SourceDocumentCount = inputDocuments.Count;

                newDoc.Close();

                // Do we have additional content in any of the pages?
                // Then we need to use a different config of PDFsharp to not loose/modify any of the original structure, e.g. bounding boxes.
                if (additionalContentFound)
                {
                    // Reopens the file just saved; when it was encrypted, the password is needed
                    // again to open it.
                    AddAdditionalContent(fileName, document, saveWithPassword);
                }

                result.Success = true;
            }

            return result;
        }

        /// <summary>
        /// Page i of the saved file is matched with sourceDocument.Pages[i], which holds because a
        /// successful export added every page in document order.
        /// </summary>
        private void AddAdditionalContent(string documentFilePath, IDocument sourceDocument, bool saveWithPassword)
        {
            PdfDocument tmpDoc;
            if (saveWithPassword)
            {
                tmpDoc = PdfReader.Open(documentFilePath, sourceDocument.Password, PdfDocumentOpenMode.Modify);
            }
            else
            {
                tmpDoc = PdfReader.Open(documentFilePath, PdfDocumentOpenMode.Modify);
            }
            for (int i = 0; i < tmpDoc.PageCount; i++)
            {
                PdfPage pdfPage = tmpDoc.Pages[i];
                using XGraphics gfx = XGraphics.FromPdfPage(pdfPage);

                // Must run before the overlays are drawn, because it changes the transform that
                // every later DrawImage on this page uses.
                FixGraphicsRotation(pdfPage, gfx);

                var inputPage = sourceDocument.Pages[i];
                foreach (var additionalContent in inputPage.AdditionalContent)
                {
                    // Pixel bounds for the overlay bitmap are DPI times millimetres divided by
                    // 25.4; at 300 DPI a width of 50.8 mm gives 600 pixels.
                    int logoWidthMax = (int)(Constants.DefaultPDFExportDPI * additionalContent.Width / mmPerInch);
                    int logoHeightMax = (int)(Constants.DefaultPDFExportDPI * additionalContent.Height / mmPerInch);

                    using var imageStream = additionalContent.GetBitmapContent(logoWidthMax, logoHeightMax, Constants.DefaultRenderDPI, Constants.DefaultRenderDPI);
                    using var image = XImage.FromStream(imageStream);

                    // Position and size are converted from millimetres to points (1 mm is about
                    // 2.835 pt), so a left offset of 10 mm starts near 28.3 pt.
                    double startX = XUnit.FromMillimeter(additionalContent.Left).Point;
                    double startY = XUnit.FromMillimeter(additionalContent.Top).Point;
                    double maxWidth = XUnit.FromMillimeter(additionalContent.Width).Point;
                    double maxHeight = XUnit.FromMillimeter(additionalContent.Height).Point;

                    // The image is stretched into the box given by Width and Height, whatever the
                    // bitmap's pixel size.
                    gfx.DrawImage(image, startX, startY, maxWidth, maxHeight);
                }
            }
            if (saveWithPassword)
            {
                // Encryption is set again before this second save, with the same password.
                SetPassword(tmpDoc, sourceDocument.Password);
            }
            SaveWithDefaultOptions(documentFilePath, tmpDoc);
            tmpDoc.Close();
        }

        /// <summary>
        /// Pages go into a new document that gets no SetPassword call, so the copy written to
        /// targetFolder is unencrypted and keeps the source file name.
        /// </summary>
        public ExportResult SaveUnprotectedDocument(string filePath, string password, string targetFolder)
        {
            ExportResult result = new()
            {
                SourceDocumentCount = 1
            };
            PdfDocument inputPDFDocument;
            try
            {
                inputPDFDocument = PdfReader.Open(filePath, password, PdfDocumentOpenMode.Import);
            }
            catch (PdfReaderException ex)
            {
                throw new PdfLoadingException(ex);
            }

            result.SourcePdfVersions = [inputPDFDocument.Version];
            // Only the file name is kept: in/doc.pdf with the target folder out gives out/doc.pdf.
            result.FilePath = Path.Combine(targetFolder, Path.GetFileName(filePath));

            PdfDocument outPdfDocument = new();
            foreach (var page in inputPDFDocument.Pages)
            {
                outPdfDocument.AddPage(page);
            }

            TransferMetaData(inputPDFDocument, outPdfDocument);

            // CreateDirectory does nothing when the folder already exists, so it is called without
            // checking first.
            Directory.CreateDirectory(targetFolder);
            SaveWithDefaultOptions(result.FilePath, outPdfDocument);

            result.Success = true;

            return result;
        }

        /// <summary>
        /// Rotations of 90 and 270 get a rotation and a shift; 180 and any other angle get the
        /// rotation only.
        /// </summary>
        private void FixGraphicsRotation(PdfPage page, XGraphics gfx)
        {
            // The remainder keeps its sign, so -90 stays -90 and Math.Abs below treats it as 90,
            // while 450 becomes 90.
            var rotation = page.Rotate % 360;
            if (rotation == 0)
            {
                return;
            }
            // The drawing surface is turned back by the page's rotation, about its own centre.
            gfx.RotateAtTransform(-rotation, new XPoint(gfx.PageSize.Width / 2, gfx.PageSize.Height / 2));

            // Half the difference between the sides: for a 595 x 842 pt page it is 123.5, the
            // shift applied after a quarter turn.
            double marginDist = Math.Abs(page.Height - page.Width) / 2;
            if (page.Height > page.Width)
            {
                switch (Math.Abs(rotation))
                {
                    case 90: gfx.TranslateTransform(-marginDist, marginDist); break;
                    case 270: gfx.TranslateTransform(-marginDist, marginDist); break;
                    default: break;
                }
            }
            else
            {
                // Landscape pages are shifted the opposite way to portrait ones.
                switch (Math.Abs(rotation))
                {
                    case 90: gfx.TranslateTransform(marginDist, -marginDist); break;
                    case 270: gfx.TranslateTransform(marginDist, -marginDist); break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Null and empty values are skipped, so they never appear as blank parts of the joined
        /// text.
        /// </summary>
        private static void CollectMetaText(ISet<string> collection, string metaValue)
        {
            if (!string.IsNullOrEmpty(metaValue))
            {
                collection.Add(metaValue);
            }
        }
        /// <summary>
        /// Leaves the field unchanged when no source had a value.
        /// </summary>
        private static void PopulateMetaText(ISet<string> collection, Action<string> setter)
        {
            if (collection.Any())
            {
                setter.Invoke(string.Join(", ", collection));
            }
        }

        /// <summary>
        /// Copies the standard info fields, creation and modification dates included, so the
        /// unprotected copy keeps the source's metadata.
        /// </summary>
        private static void TransferMetaData(PdfDocument sourceDoc, PdfDocument targetDoc)
        {
            targetDoc.Info.Author = sourceDoc.Info.Author;
            targetDoc.Info.CreationDate = sourceDoc.Info.CreationDate;
            targetDoc.Info.Creator = sourceDoc.Info.Creator;
            targetDoc.Info.Keywords = sourceDoc.Info.Keywords;
            targetDoc.Info.ModificationDate = sourceDoc.Info.ModificationDate;
            targetDoc.Info.Subject = sourceDoc.Info.Subject;
            targetDoc.Info.Title = sourceDoc.Info.Title;
        }

        /// <summary>
        /// Both saves go through SaveWithDefaultOptions, so the overlay pass gets these compression
        /// settings too.
        /// </summary>
        private static void SetDefaultOptions(PdfDocument newDoc)
        {
            newDoc.Options.CompressContentStreams = true;
            newDoc.Options.FlateEncodeMode = PdfFlateEncodeMode.BestCompression;
            newDoc.Options.NoCompression = false;
            newDoc.Options.UseFlateDecoderForJpegImages = PdfUseFlateDecoderForJpegImages.Automatic;
            newDoc.Options.EnableCcittCompressionForBilevelImages = true;
        }

        private void SaveWithDefaultOptions(string fileName, PdfDocument newDoc)
        {
            SetDefaultOptions(newDoc);
            _log?.Info($"Saving new document...");
            newDoc.Save(fileName);
        }

        /// <summary>
        /// The user and owner passwords are the same and every permission flag is turned off, so
        /// opening the file needs the password and no print, extract or modify permission is
        /// granted.
        /// </summary>
        private static void SetPassword(PdfDocument newDoc, string? password)
        {
            newDoc.SecurityHandler.SetEncryptionToV2With128Bits();

            var securitySettings = newDoc.SecuritySettings;
            securitySettings.UserPassword = password;
            securitySettings.OwnerPassword = password; // Owner password is required for edit mode

            securitySettings.PermitAnnotations = false;
            securitySettings.PermitAssembleDocument = false;
            securitySettings.PermitExtractContent = false;
            securitySettings.PermitFormsFill = false;
            securitySettings.PermitFullQualityPrint = false;
            securitySettings.PermitModifyDocument = false;
            securitySettings.PermitPrint = false;
        }
    }
}
