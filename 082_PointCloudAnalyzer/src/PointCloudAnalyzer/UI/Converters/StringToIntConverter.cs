/*
 * Converts between int values and binding text; ConvertBack uses int.TryParse in the current
 * culture, and text that does not parse, such as empty or out-of-range input, becomes 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PointCloudAnalyzer.UI.Converters
{
    public class StringToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int val)
            {
                return val.ToString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string val && int.TryParse(val, out int result))
            {
                return result;
            }
            return 0;
        }
    }
}
