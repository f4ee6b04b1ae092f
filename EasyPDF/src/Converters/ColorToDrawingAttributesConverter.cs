/*
 * Converts between a Color and ink DrawingAttributes. The single-value form builds new
 * DrawingAttributes with only the color set. The multi-value form writes the color from the first
 * value into the DrawingAttributes passed as the second value and returns that same instance, so
 * its other settings are kept. ConvertBack returns the color, or the color and the same attributes
 * object in binding order.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media;

namespace EasyPDF.Converters
{
    [ValueConversion(typeof(Color), typeof(DrawingAttributes))]
    public class ColorToDrawingAttributesConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new DrawingAttributes {Color = (Color) value};
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var color = (Color) values[0];

            var drawingAttributes = (DrawingAttributes)values[1];

            // The bound instance is changed in place rather than copied, so every holder of it
            // sees the new color.
            drawingAttributes.Color = color;
       
            return drawingAttributes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DrawingAttributes) value).Color;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] {((DrawingAttributes) value).Color, (DrawingAttributes)value};
        }
    }
}
