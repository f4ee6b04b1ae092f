/*
 * Builds a display name that no open document uses, from a translated base name plus a counter.
 */
using System.Linq;
using AbDefault;
using EasyPDF.Interfaces;
using JetBrains.Annotations;

namespace EasyPDF.Services
{
    internal class NewDocumentNameProvider : INewDocumentNameProvider
    {
        private readonly IAllDocumentsHost _docHost;

        [UsedImplicitly]
        public NewDocumentNameProvider(IAllDocumentsHost docHost)
        {
            _docHost = docHost;
        }

        public string GetUniqueName(string baseNameResKey = "EasyPDF.NewDocumentBaseName", string fileExtension = ".pdf")
        {
            string baseName = AbstractApplication.Language.GetTranslation(baseNameResKey);
            string result = baseName  + fileExtension;
            // The counter is raised before its first use, so the plain name is tried first and
            // numbering starts at 2. With base name Scan, this gives Scan.pdf, then Scan 2.pdf,
            // then Scan 3.pdf.
            int c = 1;

            while (_docHost.AllDocuments.Any(doc => doc.DisplayName == result))
            {
                c++;
                result = $"{baseName} {c}{fileExtension}";
            }

            return result;
        }
    }
}
