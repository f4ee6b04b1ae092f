/*
 * Contract for deleting a document's selected pages, undeleting them, and checking whether there
 * are entries for a document.
 */
namespace EasyPDF.Interfaces
{
    public interface IPageDeletionManager
    {
        void DeleteSelectedPages(IDocument document);
        void UndeletePages(IDocument document);
        bool HasEntries(IDocument document);
    }
}
