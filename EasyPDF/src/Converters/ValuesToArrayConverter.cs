using System;
using System.Globalization;
using System.Windows.Data;

namespace EasyPDF.Converters
{
    /// <summary>
    /// Hands the values of a MultiBinding on as one object array, e.g. the document and the page
    /// that PageViewModel.ShowPagePreviewCommand expects as its parameter.
    /// </summary>
    public class ValuesToArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A copy, because the binding engine reuses the array it passes in.
            return (object[])values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
