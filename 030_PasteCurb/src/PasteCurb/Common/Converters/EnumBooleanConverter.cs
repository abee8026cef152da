/*
 * Lets a boolean UI property bind to one member of an enum. The converter parameter names the
 * member, Convert yields true when the source holds that member, and ConvertBack writes it back to
 * the source when the control turns true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PasteCurb.Common.Converters;

public class EnumBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string? parameterString = parameter as string;
        if (parameterString == null)
            return DependencyProperty.UnsetValue;

        if (Enum.IsDefined(value.GetType(), value) == false)
            return DependencyProperty.UnsetValue;

        // Enum.Parse throws when the parameter string names no member of the value's enum type.
        return Enum.Parse(value.GetType(), parameterString).Equals(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {

        string? parameterString = parameter as string;
        if (parameterString == null)
            return DependencyProperty.UnsetValue;

        // Returns the member named by the parameter when the incoming value is true.
        if (value is false)
            return Binding.DoNothing;
        return Enum.Parse(targetType, parameterString);
    }
}
