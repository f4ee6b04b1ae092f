// Replacement for the PDFiumSharp package (not served here): a PDFium document.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using PDFiumSharp.Enums;

namespace PDFiumSharp
{
    /// <summary>
    /// A PDF document held open by PDFium, loaded from a file or made empty in memory.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        private IntPtr _handle;

        static PdfDocument()
        {
            // Every PDFium call goes through a document first, so the library is set up here once.
            PDFium.FPDF_InitLibrary();
        }

        /// <summary>
        /// Creates a new empty document.
        /// </summary>
        public PdfDocument()
        {
            _handle = PDFium.FPDF_CreateNewDocument();
            if (_handle == IntPtr.Zero)
                throw PDFiumException.FromLastError();
            Pages = new PdfPageCollection(this);
        }

        /// <summary>
        /// Opens a PDF file; <paramref name="password"/> may be null for unprotected files.
        /// </summary>
        public PdfDocument(string fileName, string password = null)
        {
            _handle = PDFium.FPDF_LoadDocument(fileName, password);
            if (_handle == IntPtr.Zero)
                throw PDFiumException.FromLastError();
            Pages = new PdfPageCollection(this);
        }

        internal IntPtr Handle => _handle;

        public PdfPageCollection Pages { get; }

        /// <summary>
        /// The file's PDF version, e.g. 14 for 1.4; 0 for a document made in memory.
        /// </summary>
        public int FileVersion => PDFium.FPDF_GetFileVersion(_handle, out int version) ? version : 0;

        public PageModes PageMode => (PageModes)PDFium.FPDFDoc_GetPageMode(_handle);

        /// <summary>
        /// Reads an entry of the document's information dictionary; empty when it is missing.
        /// </summary>
        public string GetMetaText(MetadataTags tag)
        {
            // The first call returns the size in bytes of the UTF-16LE text with its two closing zeros.
            uint length = (uint)PDFium.FPDF_GetMetaText(_handle, tag.ToString(), null, new CULong(0)).Value;
            if (length <= 2)
                return string.Empty;
            byte[] buffer = new byte[length];
            PDFium.FPDF_GetMetaText(_handle, tag.ToString(), buffer, new CULong(length));
            return Encoding.Unicode.GetString(buffer, 0, (int)length - 2);
        }

        /// <summary>
        /// Writes the document to a file. A <paramref name="version"/> of 0 keeps the document's
        /// own version (PDFium takes 10 to 17 only).
        /// </summary>
        public void Save(string fileName, SaveFlags flags, int version)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                PDFium.WriteBlockHandler writeBlock = (self, data, size) =>
                {
                    byte[] block = new byte[(int)size.Value];
                    Marshal.Copy(data, block, 0, block.Length);
                    stream.Write(block, 0, block.Length);
                    return 1;
                };
                var fileWrite = new PDFium.FileWrite
                {
                    Version = 1,
                    WriteBlock = Marshal.GetFunctionPointerForDelegate(writeBlock)
                };
                bool saved = PDFium.FPDF_SaveWithVersion(_handle, ref fileWrite, new CULong((uint)flags), version);
                // The delegate must outlive the native call that uses its pointer.
                GC.KeepAlive(writeBlock);
                if (!saved)
                    throw new PDFiumException($"PDFium: saving '{fileName}' failed.");
            }
        }

        /// <summary>
        /// Closes the pages loaded from this document and the document itself.
        /// </summary>
        public void Close()
        {
            if (_handle == IntPtr.Zero)
                return;
            Pages.CloseAll();
            PDFium.FPDF_CloseDocument(_handle);
            _handle = IntPtr.Zero;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
