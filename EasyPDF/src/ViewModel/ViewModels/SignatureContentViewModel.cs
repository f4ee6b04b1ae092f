using System;
using System.IO;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AlbeLix.ViewModels;
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using EasyPDF.Model.Enums;
using EasyPDF.Services;

namespace EasyPDF.ViewModel.ViewModels
{
    /// <summary>
    /// A signature placed on a page: freehand strokes, a text in a font or an image, as defined by
    /// the signature settings it was made from. The strokes and the image are loaded once, so later
    /// changes to the settings or files do not alter signatures already made.
    /// </summary>
    public class SignatureContentViewModel
        : BaseViewModel,
          IAdditionalPageContent,
          ICloneable
    {
        /// <summary>
        /// The content's aspect ratio is fitted into this box to get its initial size.
        /// </summary>
        private const double InitialMaxWidthMm = 60;
        private const double InitialMaxHeightMm = 20;

        private const double MmPerInch = 25.4;

        private readonly SignatureSettings _settings;
        private readonly StrokeCollection _strokes;
        private readonly BitmapSource _sourceImage;
        private double _left;
        private double _top;
        private double _width;
        private double _height;

        public delegate SignatureContentViewModel Factory(SignatureSettings settings);

        public double Left
        {
            get { return _left; }
            set { SetProperty(ref _left, value); }
        }

        public double Top
        {
            get { return _top; }
            set { SetProperty(ref _top, value); }
        }

        public double Width
        {
            get { return _width; }
            set { SetProperty(ref _width, value); }
        }

        public double Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }

        public ImageSource Image { get; }

        public SignatureContentViewModel(SignatureSettings settings, SignatureStrokesFileManager strokesFileManager)
        {
            // A copy, because the given settings are the ones the define-signature dialog edits.
            _settings = (SignatureSettings)settings.Clone();

            if (_settings.Type == SignatureType.Freehand)
            {
                _strokes = strokesFileManager.LoadSignatureStrokesFromFile(_settings.StrokesFile);
            }
            else if (_settings.Type == SignatureType.Image)
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = _settings.ImageUri;
                image.EndInit();
                image.Freeze();
                _sourceImage = image;
            }

            // The initial box is taken in pixels at the PDF export resolution, the same way the
            // exporter asks for the content; the rendered size gives the aspect ratio.
            int pixelWidth = (int)(InitialMaxWidthMm * Constants.DefaultPDFExportDPI / MmPerInch);
            int pixelHeight = (int)(InitialMaxHeightMm * Constants.DefaultPDFExportDPI / MmPerInch);
            Stream stream = Render(ref pixelWidth, ref pixelHeight, Constants.DefaultRenderDPI, Constants.DefaultRenderDPI);

            var preview = new BitmapImage();
            preview.BeginInit();
            preview.CacheOption = BitmapCacheOption.OnLoad;
            preview.StreamSource = stream;
            preview.EndInit();
            preview.Freeze();
            Image = preview;

            _width = pixelWidth * MmPerInch / Constants.DefaultPDFExportDPI;
            _height = pixelHeight * MmPerInch / Constants.DefaultPDFExportDPI;
        }

        private SignatureContentViewModel(SignatureContentViewModel source)
        {
            _settings = source._settings;
            _strokes = source._strokes;
            _sourceImage = source._sourceImage;
            Image = source.Image;
            _left = source._left;
            _top = source._top;
            _width = source._width;
            _height = source._height;
        }

        public Stream GetBitmapContent(int maxWidth, int maxHeight, double dpiX, double dpiY)
        {
            return Render(ref maxWidth, ref maxHeight, dpiX, dpiY);
        }

        public object Clone()
        {
            return new SignatureContentViewModel(this);
        }

        /// <summary>
        /// Renders the content into a PNG that fits pixelWidth x pixelHeight and writes the size
        /// actually used back; the stream is rewound for reading.
        /// </summary>
        private Stream Render(ref int pixelWidth, ref int pixelHeight, double dpiX, double dpiY)
        {
            Stream stream;
            switch (_settings.Type)
            {
                case SignatureType.Freehand:
                    stream = RenderStrokes(ref pixelWidth, ref pixelHeight, dpiX, dpiY);
                    break;
                case SignatureType.Text:
                    var color = (Color)ColorConverter.ConvertFromString(_settings.Color);
                    stream = BitmapRenderHelper.GetBitmapStreamFromText(_settings.Text, _settings.FontName, color, ref pixelWidth, ref pixelHeight, dpiX, dpiY);
                    break;
                default:
                    stream = RenderImage(ref pixelWidth, ref pixelHeight, dpiX, dpiY);
                    break;
            }

            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The strokes are scaled to the box and then get the pen margin on top, which can make
        /// the bitmap larger than asked; then the box is shrunk by that overshoot and rendered
        /// again. Copies are rendered because rendering transforms the strokes in place.
        /// </summary>
        private Stream RenderStrokes(ref int pixelWidth, ref int pixelHeight, double dpiX, double dpiY)
        {
            int width = pixelWidth;
            int height = pixelHeight;
            Stream stream = SignatureStrokesFileManager.GetBitmapStreamFromStrokes(_strokes.Clone(), ref width, ref height, dpiX, dpiY);

            if (width > pixelWidth || height > pixelHeight)
            {
                double factor = Math.Min((double)pixelWidth / width, (double)pixelHeight / height);
                width = (int)(pixelWidth * factor);
                height = (int)(pixelHeight * factor);
                stream.Dispose();
                stream = SignatureStrokesFileManager.GetBitmapStreamFromStrokes(_strokes.Clone(), ref width, ref height, dpiX, dpiY);
            }

            pixelWidth = width;
            pixelHeight = height;
            return stream;
        }

        /// <summary>
        /// Scales the image up or down to fit the box, keeping its aspect ratio.
        /// </summary>
        private Stream RenderImage(ref int pixelWidth, ref int pixelHeight, double dpiX, double dpiY)
        {
            double factor = Math.Min((double)pixelWidth / _sourceImage.PixelWidth, (double)pixelHeight / _sourceImage.PixelHeight);
            pixelWidth = (int)(_sourceImage.PixelWidth * factor);
            pixelHeight = (int)(_sourceImage.PixelHeight * factor);

            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                // The render target scales the visual by dpi / 96, so the image is drawn in
                // device-independent units to fill the bitmap exactly.
                context.DrawImage(_sourceImage, new Rect(0, 0, pixelWidth * 96 / dpiX, pixelHeight * 96 / dpiY));
            }

            return BitmapRenderHelper.GetBitmapStreamFromVisual(visual, pixelWidth, pixelHeight, dpiX, dpiY);
        }
    }
}
