/*
 * Builds a document from image files into a folder; outputFileName is ref, so the implementation
 * can change it.
 */
using System.Collections.Generic;

namespace EasyPDF.Interfaces
{
    public interface IImageDocumentGenerator
    {
        bool GenerateDocumentFromImages(IEnumerable<string> fileNames, string targetFolder, ref string outputFileName);
    }
}
