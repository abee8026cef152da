/*
 * Binds radio buttons to an enum property: the converter parameter names one member, Convert
 * reports whether the bound value equals it, and ConvertBack writes that member back to the
 * source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Converters
{
    internal sealed class EnumValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = parameter as string;


            if (param == null)
                return DependencyProperty.UnsetValue;

            // A value that is not a defined member, such as an integer cast to the enum, leaves
            // the target unset rather than unchecked.
            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            // Example: with parameter "Shared" and value ProjectScope.Shared the result is true,
            // and with any other member it is false.
            return Enum.Parse(value.GetType(), param).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = parameter as string;

            if (param == null)
                return DependencyProperty.UnsetValue;

            // Returns the named member only when the button becomes checked; an unchecked button
            // leaves the source as it is.
            if (!true.Equals(value))
                return Binding.DoNothing;

            return Enum.Parse(targetType, param);
        }
        
    }
}
