/*
 * Flag set of features that a PDF library supports, which can be combined with bitwise OR.
 */
using System;

namespace EasyPDF.Model.Enums
{
    [Flags]
    public enum PdfLibCapabilities
    {
        None = 0,
        Compression = 1 << 0,
        RotatePages = 1 << 1,
        SaveWithPassword = 1 << 2,
        WriteMetaData = 1 << 3,
        AddBitmapContent = 1 << 4,
        /// <summary>
        /// RenderPages sits at bit 8 (value 256), so bits 5 to 7 are left unused.
        /// </summary>
        RenderPages = 1 << 8,
    }
}
