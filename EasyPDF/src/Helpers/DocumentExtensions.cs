/*
 * Opens the document's file through the shell, so the system's default application for that file
 * type shows it.
 */
using EasyPDF.Interfaces;
using System.Diagnostics;

namespace EasyPDF.Helpers
{
    internal static class DocumentExtensions
    {
        public static void OpenInDefaultViewer(this IDocument document)
        {
            Process.Start(new ProcessStartInfo()
            {
                UseShellExecute = true,
                FileName = document.File.FullName
            });
        }
    }
}
