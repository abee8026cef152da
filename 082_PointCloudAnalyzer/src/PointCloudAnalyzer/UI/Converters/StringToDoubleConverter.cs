/*
 * Converts between double values and binding text with a dot as decimal separator: Convert turns a
 * comma from current-culture formatting into a dot, and ConvertBack accepts either separator and
 * parses with the invariant culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PointCloudAnalyzer.UI.Converters
{
    public class StringToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double val)
            {
                return val.ToString().Replace(',', '.');
            }
            // Null and non-double values show as empty text.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string val && double.TryParse(val.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
            {
                return result;
            }
            // Unparseable or non-string input falls back to a double zero.
            return 0.0;
        }
    }
}
