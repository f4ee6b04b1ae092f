/*
 * Contract for producing a unique file name from a resource key for the base name and a file
 * extension.
 */
namespace EasyPDF.Interfaces
{
    public interface INewDocumentNameProvider
    {
        string GetUniqueName(string baseNameResKey = "EasyPDF.NewDocumentBaseName", string fileExtension = ".pdf");
    }
}
