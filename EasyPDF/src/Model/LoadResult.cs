/*
 * Reports whether loading pages succeeded or was deferred, and the PDF version.
 */
namespace EasyPDF.Model
{
    public class LoadResult
    {
        public bool Success { get; internal set; }
        public bool DeferredToProxy { get; internal set; }
        public int PdfVersion { get; internal set; }
    }
}
