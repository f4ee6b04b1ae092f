using System.IO;
using System.Windows.Media;

namespace EasyPDF.Interfaces
{
    /// <summary>
    /// Content placed on top of a page, such as a signature. Position and size are in millimetres
    /// from the page's top left corner.
    /// </summary>
    public interface IAdditionalPageContent
    {
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }

        /// <summary>
        /// The content as an image, shown by the page preview.
        /// </summary>
        ImageSource Image { get; }

        /// <summary>
        /// Renders the content as a PNG that fits into maxWidth x maxHeight pixels, keeping its
        /// aspect ratio. The stream is positioned at its start; the caller owns it.
        /// </summary>
        Stream GetBitmapContent(int maxWidth, int maxHeight, double dpiX, double dpiY);
    }
}
