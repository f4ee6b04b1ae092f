/*
 * Contract for rasterizing pages of a source file into bitmaps. RenderPage is for display and
 * stays within maximum pixel dimensions. RenderPageForExport renders at a given DPI and includes
 * any additional content.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace EasyPDF.Interfaces
{
    public interface IPageRenderer
    {
        BitmapSource RenderPage(string sourceFileName, int pageIndex,
            uint maxPixelWidth, uint maxPixelHeight, double dpi = Model.Constants.DefaultRenderDPI, string password = null);
        void FreeResources();
        BitmapSource RenderPageForExport(string sourceFileName, int pageIndex, double dpi, IEnumerable<IAdditionalPageContent> additionalContent);
    }
}
