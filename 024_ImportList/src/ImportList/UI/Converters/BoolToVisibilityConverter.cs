/*
 * Maps a bool to Visibility for WPF bindings and back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ImportList.UI.Converters;

public class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Converts a bool to a Visibility Enumeration member. 
        bool param;

        if (value is bool)
        {
            param = (bool)value;
            return param ? Visibility.Visible : Visibility.Collapsed;
        }
        // Null and non-bool values hide the element.
        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is Visibility)
        {
            var visibility = (Visibility)value;
            // Only Visible gives true, and both Hidden and Collapsed give false.
            return visibility.Equals(Visibility.Visible);
        }
        else
        {
            return false;
        }
    }
}
