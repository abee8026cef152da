/*
 * Shows an element when an int count is above zero, or, with the parameter "invert" in any letter
 * case, when the count is zero or negative. Any value that is not a boxed int, such as null or a
 * long, gives Collapsed even when inverted. Binding back is not supported and throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ArrangeWalls.UI.Converters
{
    public class CountToVisibilityConverter : IValueConverter
    {
        public CountToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int count)
            {
                var param = parameter as string;

                if (param != null && param.Equals("invert", StringComparison.OrdinalIgnoreCase))
                    return count <= 0 ? Visibility.Visible : Visibility.Collapsed;

                return count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
