/*
 * Contract that loads pages into a given document, optionally using a password, and returns a
 * LoadResult.
 */
using EasyPDF.Model;

namespace EasyPDF.Interfaces
{
    public interface IDocumentLoader
    {
        LoadResult LoadPagesFromFile(IDocument document, string password = "");
    }
}
