/*
 * Contract for showing a preview of one page of a document, chosen by number.
 */
namespace EasyPDF.Interfaces
{
    public interface IPagePreviewer
    {
        void PreviewPage(IDocument document, int pageNo);
    }
}
