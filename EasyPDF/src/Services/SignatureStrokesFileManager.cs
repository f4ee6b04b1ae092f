using AlbeLix.Helper;
using AlbeLix.Interfaces;
using AlbeLix.Models;
using AbLog.Commons.Interfaces;
using EasyPDF.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EasyPDF.Services
{
    /// <summary>
    /// Reads and writes signature ink files; relative names resolve under the "signatures" folder
    /// in local app data.
    /// </summary>
    public class SignatureStrokesFileManager
    {
        private readonly string _signaturePath;
        private readonly IAbLog _log;

        public SignatureStrokesFileManager(AppInformation appInfo, IAbLog log)
        {
            _signaturePath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), @"signatures");
            _log = log;
        }

        /// <summary>
        /// A path that does not exist as given is retried under the signature folder; null is
        /// returned when neither exists.
        /// </summary>
        public StrokeCollection LoadSignatureStrokesFromFile(string strokesFilePath)
        {
            StrokeCollection loadedStrokes = null;
            if (!File.Exists(strokesFilePath))
                strokesFilePath = Path.Combine(_signaturePath, strokesFilePath);
            if (File.Exists(strokesFilePath))
            {
                using (var fs = File.OpenRead(strokesFilePath))
                {
                    loadedStrokes = new StrokeCollection(fs);
                }
            }
            return loadedStrokes;
        }
        
        /// <summary>
        /// Only relative names go to the signature folder, which is created on demand; rooted paths
        /// are written as given and overwrite any existing file.
        /// </summary>
        public string SaveSignatureStrokesToFile(StrokeCollection strokes, string strokesFilePath)
        {
            if (!Path.IsPathRooted(strokesFilePath))
            {
                Directory.CreateDirectory(_signaturePath);
                strokesFilePath = Path.Combine(_signaturePath, strokesFilePath);
            }
            using (var fs = File.Create(strokesFilePath))
            {
                strokes.Save(fs, true);
            }
            return strokesFilePath;
        }

        public Stream GetBitmapStreamFromStrokesFile(string strokesFilePath, ref int pixelWidth, ref int pixelHeight, double dpiX = 96.0, double dpiY = 96.0, PixelFormat? pixelFormat = null, BitmapEncoder encoder = null)
        {
            var loadedStrokes = LoadSignatureStrokesFromFile(strokesFilePath) ?? throw new FileNotFoundException("Signature strokes file not found.", strokesFilePath);
            return GetBitmapStreamFromStrokes(loadedStrokes, ref pixelWidth, ref pixelHeight, dpiX, dpiY, pixelFormat, encoder);
        }

        /// <summary>
        /// Scales strokes to fit pixelWidth by pixelHeight keeping aspect ratio, then writes the
        /// actual bitmap size back through the ref parameters.
        /// </summary>
        public static Stream GetBitmapStreamFromStrokes(StrokeCollection strokes, ref int pixelWidth, ref int pixelHeight, double dpiX = 96.0, double dpiY = 96.0, PixelFormat? pixelFormat = null, BitmapEncoder encoder = null)
        {
            // Create a new Canvas to hold the strokes
            InkCanvas canvas = new InkCanvas { Strokes = strokes };

            // Determine the bounding box for the strokes
            double minX = int.MaxValue;
            // Starting values let the first point set the minimum; the maximum starts at 0, which
            // assumes non-negative coordinates.
            double minY = int.MaxValue;
            double maxX = 0;
            double maxY = 0;

            foreach (StylusPoint point in strokes.SelectMany(s => s.StylusPoints))
            {
                minX = Math.Min(minX, point.X);
                minY = Math.Min(minY, point.Y);
                maxX = Math.Max(maxX, point.X);
                maxY = Math.Max(maxY, point.Y);
            }
            // Calculate the width and height of the strokes
            double strokeWidth = maxX - minX;
            // A straight line gives 0 here, and its division then yields infinity, so the other
            // direction sets the scale.
            double strokeHeight = maxY - minY;

            // Calculate the scale factor to fit the strokes within the target image size; a single
            // dot has no extent in either direction and keeps its size.
            double scaleFactor = Math.Min(pixelWidth / strokeWidth, pixelHeight / strokeHeight);
            if (double.IsInfinity(scaleFactor))
                scaleFactor = 1;

            // Calculate the margin around the strokes
            double margin = Math.Max(strokes[0].DrawingAttributes.Width, strokes[0].DrawingAttributes.Height);

            // Create a transform to move and scale the strokes
            Matrix transformMatrix = Matrix.Identity;
            // The margin is added before scaling, so it scales too; the ink's pen size keeps edge
            // strokes from being clipped.
            transformMatrix.Translate(-minX + margin, -minY + margin);
            transformMatrix.Scale(scaleFactor, scaleFactor);

            // Update the target size based on the scale factor
            pixelWidth = (int)((strokeWidth + margin * 2)* scaleFactor);
            // Example: strokes 200x100, margin 4, target 100x100: scale 0.5, result 104x54.
            pixelHeight = (int)((strokeHeight + margin * 2)* scaleFactor);
            // Set the size of the Canvas to match the target image size
            canvas.RenderSize = new Size(pixelWidth, pixelHeight);

            // Apply the transform to all strokes
            foreach (Stroke stroke in strokes)
            {
                // Transforms the passed strokes in place, so the caller's collection is changed;
                // loading from file avoids that by using a fresh copy.
                stroke.Transform(transformMatrix, false);
            }

            // Render the Canvas content into a bitmap stream
            return BitmapRenderHelper.GetBitmapStreamFromVisual(canvas, pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, encoder);
        }

    }

    
}
