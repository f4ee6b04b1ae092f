// Replacement for the PDFiumSharp package (not served here): the rotate argument of FPDF_RenderPageBitmap.
namespace PDFiumSharp.Enums
{
    public enum PageOrientations
    {
        Normal = 0
    }
}
