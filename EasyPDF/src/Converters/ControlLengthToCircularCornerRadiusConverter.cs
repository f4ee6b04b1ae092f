/*
 * Turns a length into a corner radius of half that length, which rounds the ends into semicircles:
 * 30 gives 15. A CornerRadiusPosition parameter limits the rounding to the left or right corners.
 * Null, unset or NaN input gives 0, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using EasyPDF.Model.Enums;

namespace EasyPDF.Converters
{
    [ValueConversion(typeof(double), typeof(CornerRadius))]
    public class ControlLengthToCircularCornerRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || double.IsNaN((double) value))
            {
                return new CornerRadius(0);
            }
            // CornerRadius takes topLeft, topRight, bottomRight, bottomLeft, so Left rounds the
            // two left corners and Right the two right ones. Any other parameter falls through to
            // all four corners.
            if (parameter is CornerRadiusPosition position)
            {
                switch (position)
                {
                    case CornerRadiusPosition.Left:
                        return new CornerRadius((double) value / 2, 0, 0, (double) value / 2);
                    case CornerRadiusPosition.Right:
                        return new CornerRadius(0, (double) value / 2, (double) value / 2, 0);
                }
            }
            return new CornerRadius((double) value / 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
