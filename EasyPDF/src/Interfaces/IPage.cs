/*
 * Contract for a single page that is tied to its source document and index. It carries its size in
 * millimetres, rotation, selection state, thumbnail, extra content and the library features that
 * support it. PageFactory builds a page from exactly those source values.
 */
using EasyPDF.Model.Enums;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace EasyPDF.Interfaces
{
    public delegate IPage PageFactory(IDocument sourceDocument, uint pageNo, double widthMm, double heightMm, PdfLibCapabilities pdfLibCapabilities);

    public interface IPage
    {
        IDocument SourceDocument { get; }
        uint SourceIndex { get; }
        PdfLibCapabilities SupportedPdfLibCapabilities { get; }

        string Caption { get; }
        BitmapSource Thumbnail { get; }
        bool IsSelected { get; set; }
        int Rotation { get; set; }

        double WidthMm { get; }
        double HeightMm { get; }

        ICollection<IAdditionalPageContent> AdditionalContent { get; }

        /// <summary>
        /// Compares the origin of two pages rather than their object identity.
        /// </summary>
        bool IsSameSource(IPage page);
    }
}
