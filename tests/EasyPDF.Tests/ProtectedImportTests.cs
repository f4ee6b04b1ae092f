/*
 * Imports a PDF protected with a user password by writing an unprotected copy into a target
 * folder. This is done through DocumentExporter, which holds a PDFsharp exporter and a lazily
 * created PDFium exporter, and also through the PDFium exporter directly. Every copy is reopened
 * with PdfReader and must keep both pages, the 300-point width of the second page and the title
 * set by TestFiles.ProtectedPdf.
 */
using System;
using System.IO;
using EasyPDF.Model;
using EasyPDF.Services;
using PdfSharp.Pdf.IO;
using Xunit;

namespace EasyPDF.Tests
{
    /// <summary>
    /// Importing a password-protected PDF: an unprotected copy is written into the proxy folder.
    /// </summary>
    public class ProtectedImportTests : IDisposable
    {
        private readonly TestFiles _files = new TestFiles();

        public void Dispose() => _files.Dispose();

        private static DocumentExporter CreateDocumentExporter()
        {
            // The PDFium exporter is wrapped in Lazy, so it is built only if a call asks for its
            // Value; the remaining dependencies are null.
            return new DocumentExporter(new PdfSharpDocumentExporter(null),
                new Lazy<PdfiumSharpDocumentExporter>(() => new PdfiumSharpDocumentExporter(null)), null, null, null);
        }

        [Fact]
        public void RightPasswordWritesUnprotectedCopyWithPagesAndMetadata()
        {
            var source = _files.ProtectedPdf("report.pdf", "secret", "Quarterly report");
            var target = _files.Path("proxies");

            var result = CreateDocumentExporter().SaveUnprotectedDocument(source, "secret", target);

            Assert.True(result.Success);
            // The copy keeps the source's file name inside the target folder.
            Assert.Equal(Path.Combine(target, "report.pdf"), result.FilePath);
            AssertUnprotectedCopy(result.FilePath, "Quarterly report");
        }

        [Fact]
        public void WrongPasswordIsPasswordExceptionWithoutFallback()
        {
            var source = _files.ProtectedPdf("report.pdf", "secret", "Quarterly report");
            // This Lazy factory throws. If the wrong password made DocumentExporter fall back to
            // PDFium, the test would see InvalidOperationException instead of PdfLoadingException.
            var exporter = new DocumentExporter(new PdfSharpDocumentExporter(null),
                new Lazy<PdfiumSharpDocumentExporter>(() => throw new InvalidOperationException("The PDFium fallback was used.")), null, null, null);

            var exception = Assert.Throws<PdfLoadingException>(() => exporter.SaveUnprotectedDocument(source, "wrong", _files.Path("proxies")));

            Assert.True(exception.IsPasswordException);
        }

        [Fact]
        public void PdfiumExporterRemovesSecurityWithRightPasswordAndRefusesWrongOne()
        {
            var source = _files.ProtectedPdf("scan.pdf", "secret", "Scanned letter");
            var exporter = new PdfiumSharpDocumentExporter(null);

            var result = exporter.SaveUnprotectedDocument(source, "secret", _files.Path("proxies"));

            Assert.True(result.Success);
            AssertUnprotectedCopy(result.FilePath, "Scanned letter");
            // A different target folder keeps this failing attempt apart from the copy already
            // written.
            var exception = Assert.Throws<PdfLoadingException>(() => exporter.SaveUnprotectedDocument(source, "wrong", _files.Path("other")));
            Assert.True(exception.IsPasswordException);
        }

        private static void AssertUnprotectedCopy(string path, string title)
        {
            using var copy = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            Assert.Equal(2, copy.PageCount);
            // Page 2 was made 300 x 400 points, so its width shows that the copy kept page sizes
            // and not just the page count.
            Assert.Equal(300, copy.Pages[1].Width.Point, 1);
            Assert.Equal(title, copy.Info.Title);
        }
    }
}
