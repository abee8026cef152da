/*
 * Links enum values to radio-button style checks by comparing string forms with the binding
 * parameter.
 */
using System;
using System.Windows.Data;

namespace ImportList.UI.Converters;

public class EnumToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null || parameter == null)
            return false;

        // For example, the value Meters with the parameter "Meters" gives true.
        return value.ToString() == parameter.ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null || parameter == null)
            return Binding.DoNothing;

        var currentState = (bool)value;
        // An unchecked control returns DoNothing, so clearing one option does not overwrite the
        // source.
        return currentState ? Enum.Parse(targetType, parameter.ToString()) : Binding.DoNothing;
    }
}
