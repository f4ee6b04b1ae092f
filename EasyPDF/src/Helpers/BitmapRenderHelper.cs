using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Helper that e.g. allows to generate a stream from an UIElement or text string definition to encapsulate e.g.
    /// the logo in an image to be applied by PDFium.
    /// </summary>
    public static class BitmapRenderHelper
    {
        /// <summary>
        /// Renders an bitmap image from a <see cref="Visual"/>.
        /// </summary>
        /// <param name="visual">visual image used as basis for the bitmap</param>
        /// <param name="pixelWidth">pixelwidth in pixels</param>
        /// <param name="pixelHeight">pixelheight in pixels</param>
        /// <param name="dpiX">dpi setting of the image</param>
        /// <param name="dpiY">dpi setting of the image</param>
        /// <param name="pixelFormat">pixel format of the image or null to used default (Pbgra32)</param>
        /// <param name="encoder">
        /// bitmapencoder to use or <see langword="null"/> to use default (<see cref="PngBitmapEncoder"/>)
        /// </param>
        /// <returns>stream containing the bitmap data</returns>
        /// <remarks>
        /// Apparently, the renderer will only draw stuff after all non-rendering logic was finished.
        /// </remarks>
        public static Stream GetBitmapStreamFromVisual(Visual visual, int pixelWidth, int pixelHeight,
            double dpiX = 96.0, double dpiY = 96.0, PixelFormat? pixelFormat = null, BitmapEncoder encoder = null)
        {
            // Pbgra32 is the default because RenderTargetBitmap accepts it.
            pixelFormat = pixelFormat ?? PixelFormats.Pbgra32;
            encoder = encoder ?? new PngBitmapEncoder();

            // create render target bitmap
            var rtb = new RenderTargetBitmap(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat.Value);
            // The visual must already be measured and arranged, or it renders empty or at the
            // wrong size.
            rtb.Render(visual);

            var ms = new MemoryStream();

            // save into memory stream
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            encoder.Save(ms);
            // The stream is left positioned at its end, so a caller must rewind it before reading;
            // the caller also owns and disposes it.
            return ms;
        }

        /// <summary>
        /// Renders an bitmap image containing a text string.
        /// </summary>
        /// <param name="text">text to render</param>
        /// <param name="fontName">registered font family name as requested by <see cref="FontHelper.GetFontByName"/></param>
        /// <param name="color">font color</param>
        /// <param name="pixelWidth">resulting pixelwidth</param>
        /// <param name="pixelHeight">resulting pixelheight</param>
        /// <param name="dpiX">dpi setting on x-axis</param>
        /// <param name="dpiY">dpi setting on y-axis</param>
        /// <param name="pixelFormat">pixel format of the image or null to used default (Pbgra32)</param>
        /// <param name="encoder">bitmapencoder to use or <see langword="null"/> to use default (<see cref="PngBitmapEncoder"/>)</param>
        /// <returns>stream containing rendered image</returns>
        public static Stream GetBitmapStreamFromText(string text, string fontName, Color color,
            ref int pixelWidth, ref int pixelHeight, double dpiX = 96.0, double dpiY = 96.0,
            PixelFormat? pixelFormat = null, BitmapEncoder encoder = null)
        {
            // The text is set large (96) and then scaled down by the Viewbox, so the glyphs stay
            // sharp at any target size.
            var tb = new TextBlock
            {
                Text = text,
                FontFamily = FontHelper.GetFontByName(fontName),
                FontSize = 96,
                Foreground = new SolidColorBrush(color)
            };
            // A uniform stretch keeps the aspect ratio, so one side usually ends up smaller than
            // the requested box.
            var vb = new Viewbox
            {
                Stretch = Stretch.Uniform,
                Child = tb,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0)
            };

            // The element is not in a window, so layout has to be done by hand before rendering.
            var size = new Size(pixelWidth, pixelHeight);
            vb.Measure(size);
            vb.Arrange(new Rect(size));
            vb.UpdateLayout();

            // The ref size is narrowed to the space the text really uses; for example a 400x400
            // request for wide text might come back as 400x120. The cast to int drops the
            // fraction.
            pixelWidth = (int)vb.ActualWidth;
            pixelHeight = (int)vb.ActualHeight;

            return GetBitmapStreamFromVisual(vb, pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, encoder);
        }
    }
}
