// Replacement for the PDFiumSharp package (not served here): the PAGEMODE_* values of FPDFDoc_GetPageMode.
namespace PDFiumSharp.Enums
{
    public enum PageModes
    {
        Unknown = -1,
        UseNone = 0,
        UseOutlines = 1,
        UseThumbs = 2,
        FullScreen = 3,
        UseOC = 4,
        UseAttachments = 5
    }
}
