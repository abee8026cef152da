/*
 * Converts between an enum value and a bool. Convert returns true when the parameter string parses
 * to the bound value. ConvertBack returns the parsed enum only when the incoming value is true and
 * leaves the source alone otherwise.
 */
using System;
using Autodesk.Revit.DB;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Converters
{
    class EnumMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = parameter as string;
            if (str == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Values that have no named member in their enum type give UnsetValue instead of a
            // comparison.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            // Enum.Parse is case-sensitive here and throws if str is not a member name of the
            // value's enum.
            return Enum.Parse(value.GetType(), str).Equals(value);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterString = parameter as string;
            // Any value other than a boxed true, including false, returns Binding.DoNothing, so
            // the source property keeps its value.
            if (!true.Equals(value))
            {
                return System.Windows.Data.Binding.DoNothing;
            }
            return parameterString == null ? DependencyProperty.UnsetValue : Enum.Parse(targetType, parameterString);
        }
    }
}
