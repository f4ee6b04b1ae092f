/*
 * Contract for exporting a document's pages to a file, or a file given by path and password into a
 * target folder.
 */
using EasyPDF.Model;

namespace EasyPDF.Interfaces
{
    public interface IDocumentExporter
    {
        ExportResult ExportPagesToFile(IDocument document, string fileName, bool saveWithPassword, bool failFast = false);
        ExportResult SaveUnprotectedDocument(string filePath, string password, string targetFolder);
    }
}
