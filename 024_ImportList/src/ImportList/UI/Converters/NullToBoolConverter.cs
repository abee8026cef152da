/*
 * Reports whether a bound value exists, for one-way bindings such as IsEnabled.
 */
using System;
using System.Windows.Data;


namespace ImportList.UI.Converters;

public class NullToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var param = value != null;
        return param;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Converting back returns null.
        return null;
    }
}
