/*
 * Negates a bool in both directions, so it can serve two-way bindings; a value that is not a bool
 * gives false either way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ArrangeWalls.UI.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public InverseBooleanConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool val)
            {
                return !val;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
            {
                return !b;
            }

            return false;
        }
    }
}
