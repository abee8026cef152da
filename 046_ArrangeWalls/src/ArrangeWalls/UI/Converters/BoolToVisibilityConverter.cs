/*
 * Maps a bool to Visible or Collapsed, flipping it first when the parameter's text is exactly
 * "invert" (case-sensitive); non-bool values give Collapsed. ConvertBack returns true only for
 * Visible, treats Hidden and Collapsed alike and ignores the parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ArrangeWalls.UI.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool val)
            {
                if (parameter?.ToString() == "invert")
                    val = !val;

                return val ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility val)
            {
                return val.Equals(Visibility.Visible);
            }

            return false;
        }
    }
}
