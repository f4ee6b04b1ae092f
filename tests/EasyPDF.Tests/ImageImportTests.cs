/*
 * Runs the image-to-PDF generator on PNG and JPEG files that TestFiles creates in a temporary
 * folder, then reopens each written PDF with PdfReader to check page count, orientation and image
 * placement. The output name goes in as a bare file name and comes back through the ref parameter
 * as a full path inside the folder. Each test gets its own TestFiles, and its folder is deleted
 * when xUnit disposes the test class.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using EasyPDF.Services;
using PdfSharp;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Xunit;

namespace EasyPDF.Tests
{
    /// <summary>
    /// Importing images: they become the pages of one generated PDF.
    /// </summary>
    public class ImageImportTests : IDisposable
    {
        private readonly TestFiles _files = new TestFiles();
        /// <summary>
        /// All three constructor dependencies are null; these tests call only
        /// GenerateDocumentFromImages.
        /// </summary>
        private readonly PdfSharpImageDocumentGenerator _generator = new PdfSharpImageDocumentGenerator(null, null, null);

        public void Dispose() => _files.Dispose();

        [Fact]
        public void ReadableImagesBecomePagesInOrderAndOrientation_UnreadableOnesAreSkipped()
        {
            var unreadable = _files.Path("broken.png");
            File.WriteAllText(unreadable, "not an image");
            string output = "images.pdf";

            // The broken file sits between the two images. 40 x 20 is wider than it is high and
            // should give a landscape first page, 20 x 40 should give a portrait second page, and
            // the unreadable file gives no page.
            var created = _generator.GenerateDocumentFromImages(
                new[] { _files.Png("wide.png", 40, 20), unreadable, _files.Jpeg("tall.jpg", 20, 40) }, _files.Folder, ref output);

            Assert.True(created);
            Assert.Equal(_files.Path("images.pdf"), output);
            using var pdf = PdfReader.Open(output, PdfDocumentOpenMode.Import);
            Assert.Equal(2, pdf.PageCount);
            Assert.Equal(PageOrientation.Landscape, pdf.Pages[0].Orientation);
            Assert.Equal(PageOrientation.Portrait, pdf.Pages[1].Orientation);
        }

        [Fact]
        public void ImageIsDrawnAtTheSizeItsResolutionGives()
        {
            string output = "scan.pdf";
            _generator.GenerateDocumentFromImages(new[] { _files.Jpeg("scan.jpg", 96, 48, dpi: 144) }, _files.Folder, ref output);

            // 96 x 48 pixels at 144 dpi are 2/3 x 1/3 inch, 48 x 24 points: the width and height
            // of the image's placement matrix.
            using var pdf = PdfReader.Open(output, PdfDocumentOpenMode.Import);
            // Finds the single cm operator in the first page's content and parses its operands.
            // Index 0 is the horizontal scale and index 3 the vertical one, each compared to three
            // decimals.
            var placement = ContentReader.ReadContent(pdf.Pages[0]).OfType<COperator>().Single(op => op.OpCode.Name == "cm")
                .Operands.Select(operand => double.Parse(operand.ToString(), CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(48, placement[0], 3);
            Assert.Equal(24, placement[3], 3);
        }

        [Fact]
        public void OnlyUnreadableFilesGiveFalseAndWriteNothing()
        {
            var unreadable = _files.Path("broken.jpg");
            File.WriteAllText(unreadable, "not an image");
            string output = "nothing.pdf";

            Assert.False(_generator.GenerateDocumentFromImages(new[] { unreadable }, _files.Folder, ref output));
            Assert.False(File.Exists(_files.Path("nothing.pdf")));
        }

        [Fact]
        public void ExistingOutputPdfIsAppendedTo()
        {
            string output = "album.pdf";
            _generator.GenerateDocumentFromImages(new[] { _files.Png("first.png", 20, 20) }, _files.Folder, ref output);

            // output now holds the full path set by the first call, so this call targets the same
            // file and must add a page to it.
            Assert.True(_generator.GenerateDocumentFromImages(new[] { _files.Jpeg("second.jpg", 16, 24) }, _files.Folder, ref output));

            using var pdf = PdfReader.Open(output, PdfDocumentOpenMode.Import);
            Assert.Equal(2, pdf.PageCount);
        }
    }
}
