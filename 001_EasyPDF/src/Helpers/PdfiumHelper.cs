using System.IO;
using AbLog.Commons.Interfaces;
using EasyPDF.Interfaces;
using PDFiumSharp;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace EasyPDF.Helpers
{
    public static class PdfiumHelper
    {
        /// <summary>
        /// Creates a new Pdfium document from a file, using a temporary copy if the path is not safe for Pdfium.
        /// </summary>
        /// <param name="path">
        /// path to create document from
        /// </param>
        /// <param name="log">log instance for logging purposes</param>
        /// <param name="password">
        /// password of the document (optional, use if the file is encrypted)
        /// </param>
        /// <returns>new <see cref="PdfDocument"/> instance for access with Pdfium.NET</returns>
        public static PdfDocument NewDocumentFromFile(string path, IAbLog log, string password = null)
        {
            // Get rid of unicode in path at least for Pdfium
            if (Regex.IsMatch(path, @"[^\u0000-\u00ff]"))
            {
                var proxyFolder = ImportProxiesHelper.GetFolderPath();
                // GetHashCode of a string is only stable within a single process run on .NET
                // Framework, and two different paths can share the same hash.
                var target = Path.Combine(proxyFolder, $"{path.GetHashCode():x}");
                target = Path.ChangeExtension(target, Path.GetExtension(path));

                // An existing copy is reused as it is, so changes to the source file made after
                // the copy are not seen.
                if (!File.Exists(target))
                {
                    log?.Info("Path was not safe for use with PdfiumSharp. Creating temp copy...\n'"+path+"' => '"+target+"'");

                    Directory.CreateDirectory(proxyFolder);
                    File.Copy(path, target);
                }
                else
                {
                    log?.Debug("Reusing existing safe temp copy for Pdfium...\n'"+path+"' => '"+target+"'");
                }

                path = target;
            }

            // The caller owns the returned document and has to dispose it.
            return new PdfDocument(path, password);
        }
    }
}
