// Replacement for the PDFiumSharp package (not served here): the native PDFium functions it calls.
using System;
using System.Runtime.InteropServices;

namespace PDFiumSharp
{
    /// <summary>
    /// P/Invoke declarations of PDFium's C API (libpdfium.so / pdfium.dll from the bblanchon
    /// packages). C's <c>unsigned long</c> is <see cref="CULong"/>: 64 bits on Linux, 32 on Windows.
    /// </summary>
    internal static class PDFium
    {
        private const string Lib = "pdfium";

        internal const uint FPDF_ERR_PASSWORD = 4;
        internal const int FPDFBitmap_BGRA = 4;

        /// <summary>
        /// WriteBlock callback of FPDF_FILEWRITE: returns non-zero on success.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int WriteBlockHandler(IntPtr self, IntPtr data, CULong size);

        /// <summary>
        /// FPDF_FILEWRITE: interface version (1) and the WriteBlock function pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct FileWrite
        {
            public int Version;
            public IntPtr WriteBlock;
        }

        [DllImport(Lib)]
        internal static extern void FPDF_InitLibrary();

        [DllImport(Lib)]
        internal static extern CULong FPDF_GetLastError();

        [DllImport(Lib)]
        internal static extern IntPtr FPDF_LoadDocument([MarshalAs(UnmanagedType.LPUTF8Str)] string filePath, [MarshalAs(UnmanagedType.LPUTF8Str)] string password);

        [DllImport(Lib)]
        internal static extern IntPtr FPDF_CreateNewDocument();

        [DllImport(Lib)]
        internal static extern void FPDF_CloseDocument(IntPtr document);

        [DllImport(Lib)]
        internal static extern int FPDF_GetPageCount(IntPtr document);

        [DllImport(Lib)]
        internal static extern bool FPDF_GetFileVersion(IntPtr document, out int fileVersion);

        [DllImport(Lib)]
        internal static extern int FPDFDoc_GetPageMode(IntPtr document);

        [DllImport(Lib)]
        internal static extern CULong FPDF_GetMetaText(IntPtr document, [MarshalAs(UnmanagedType.LPStr)] string tag, byte[] buffer, CULong bufferLength);

        [DllImport(Lib)]
        internal static extern bool FPDF_ImportPagesByIndex(IntPtr destDocument, IntPtr sourceDocument, int[] pageIndices, CULong length, int index);

        [DllImport(Lib)]
        internal static extern bool FPDF_SaveWithVersion(IntPtr document, ref FileWrite fileWrite, CULong flags, int fileVersion);

        [DllImport(Lib)]
        internal static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);

        [DllImport(Lib)]
        internal static extern void FPDF_ClosePage(IntPtr page);

        [DllImport(Lib)]
        internal static extern float FPDF_GetPageWidthF(IntPtr page);

        [DllImport(Lib)]
        internal static extern float FPDF_GetPageHeightF(IntPtr page);

        [DllImport(Lib)]
        internal static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr firstScan, int stride);

        [DllImport(Lib)]
        internal static extern bool FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, CULong color);

        [DllImport(Lib)]
        internal static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

        [DllImport(Lib)]
        internal static extern void FPDFBitmap_Destroy(IntPtr bitmap);
    }
}
