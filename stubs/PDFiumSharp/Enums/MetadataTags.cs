// Replacement for the PDFiumSharp package (not served here): keys of the document information dictionary.
namespace PDFiumSharp.Enums
{
    /// <summary>
    /// Each name is the key passed to FPDF_GetMetaText.
    /// </summary>
    public enum MetadataTags
    {
        Title,
        Author,
        Subject,
        Keywords,
        Creator,
        Producer
    }
}
