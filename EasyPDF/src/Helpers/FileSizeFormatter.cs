using System;
using System.Globalization;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Formatter for file sizes that uses the culture of the selected language
    /// and a specific number of decimal places as an alternative to the 'n2'-Format.
    /// <para>
    /// Supported format specifiers:
    /// </para>
    /// <list type="bullet">
    /// <item>
    /// <term>
    /// "{0:fs}"
    /// </term>
    /// <description>
    /// with 2 decimals automatically added if unit is greater than KB
    /// </description>
    /// </item>
    /// <item>
    /// <term>
    /// "{0:fs0}"
    /// </term>
    /// <description>
    /// with 0 decimals (i.e. round)
    /// </description>
    /// </item>
    /// <item>
    /// <term>
    /// "{0:fsx}"
    /// </term>
    /// <description>
    /// with x decimals  (x = 1-9)
    /// </description>
    /// </item>
    /// </list>
    /// <para>
    /// <br/>
    /// All other format strings e.g. "n2" are delegated to the <see cref="IFormattable"/>-interface
    /// of the given parameter type (e.g. integer).
    /// </para>
    /// <c>
    /// string test = string.Format(new FileSizeFormatter(), "{0:fs}", 1024);
    /// </c>
    /// </summary>
    internal sealed class FileSizeFormatter : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Format strings starting with "fs" are handled here; all others go to the default
        /// formatting.
        /// </summary>
        private const string fmt = "fs";

        /// <inheritdoc />
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // Strings are never sized, even when they look numeric.
            if (format == null || !format.StartsWith(fmt) || arg is string)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            decimal size;
            try
            {
                // Values that cannot be converted fall back to default formatting; Convert can
                // also throw FormatException or OverflowException, which this catch does not
                // handle.
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            string[] units = new string[] { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
            int u = 0;
            // The value is divided by 1024 while it is above 1024, stopping at EB. For example
            // 1536 gives 1.5 KB and 1024 stays at 1024 B.
            for (; size > 1024 && u < 6; size /= 1024, u++)
            {
            }

            string fs = format.Substring(fmt.Length);
            if (string.IsNullOrEmpty(fs))
            {
                // With no digit given, only MB and larger get two decimals; B and KB get none, so
                // "{0:fs}" on 1536 gives "2 KB".
                fs = u > 1 ? "2" : "0";
            }
            // The culture of the selected language sets the decimal and group separators.
            return string.Format(
                AbDefault.AbstractApplication.Language.SelectedLanguage.CultureInfo,
                "{0:N" + fs + "} {1}", size, units[u]);
        }

        /// <inheritdoc />
        public object GetFormat(Type formatType)
        {
            // String.Format asks for ICustomFormatter; any other type gives null so that it uses
            // its own default.
            if (typeof(ICustomFormatter) == formatType)
            {
                return this;
            }
            return null;
        }

        /// <summary>
        /// Plain objects fall back to ToString; a null argument gives an empty string.
        /// </summary>
        private string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg is IFormattable formattableArg)
            {
                return formattableArg.ToString(format, formatProvider);
            }
            return arg?.ToString() ?? string.Empty;
        }

    }
}
