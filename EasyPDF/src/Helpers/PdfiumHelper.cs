using System.IO;
using AbLog.Commons.Interfaces;
using EasyPDF.Interfaces;
using PDFiumSharp;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System;
using System.Security.Cryptography;
using System.Text;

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
                // The copy is named by the SHA-256 of the path, the same in every run and distinct
                // for distinct paths.
                var target = Path.Combine(proxyFolder, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(path))));
                target = Path.ChangeExtension(target, Path.GetExtension(path));

                // The copy keeps the source's time stamp, and an existing copy is reused only while
                // the two match, so changes made to the source after the copy are copied again.
                if (!File.Exists(target) || File.GetLastWriteTimeUtc(target) != File.GetLastWriteTimeUtc(path))
                {
                    log?.Info("Path was not safe for use with PdfiumSharp. Creating temp copy...\n'"+path+"' => '"+target+"'");

                    Directory.CreateDirectory(proxyFolder);
                    File.Copy(path, target, true);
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
