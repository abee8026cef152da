/*
 * Binds an enum property to a boolean such as a radio button's IsChecked, using the converter
 * parameter as the enum member name. Convert returns true when the bound value equals that member.
 * ConvertBack returns the member when the bool is true, and Binding.DoNothing otherwise, so
 * unchecking a button never writes a value back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace InsertCivilData.Entities.Views.Misc.Components;

internal class EnumBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        var parameterString = parameter as string;
        if (parameterString == null)
            return DependencyProperty.UnsetValue;

        // A value with no named member in its enum gives UnsetValue instead of a comparison.
        if (Enum.IsDefined(value.GetType(), value) == false)
            return DependencyProperty.UnsetValue;

        var parameterValue = Enum.Parse(value.GetType(), parameterString);

        return parameterValue.Equals(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        var parameterString = parameter as string;
        if (parameterString == null)
            return DependencyProperty.UnsetValue;

        if (!true.Equals(value))
            return Binding.DoNothing;
        return Enum.Parse(targetType, parameterString);
    }
}
