using System;
using System.Globalization;
using System.Windows.Data;
using AbDefault;

namespace EasyPDF.Converters
{
    /// <summary>
    /// Turns whether a feature is supported (value) into its tooltip: the translated feature text
    /// (resource key as parameter), or that text marked as not supported for this document.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class FeatureSupportedToTooltipConverter : IValueConverter
    {
        private const string NotSupportedFormatResourceKey = "EasyPDF.FeatureNotSupported.Format";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string featureText = AbstractApplication.Language.GetTranslation((string) parameter);
            if (value is true)
            {
                return featureText;
            }
            return string.Format(AbstractApplication.Language.GetTranslation(NotSupportedFormatResourceKey), featureText);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
