/*
 * Turns an enum value into a check state by comparing it with the binding parameter, and turns a
 * check back into the parameter's enum value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.Converters
{
    public class EnumBooleanConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is null) return false;
            if (value is null) return false;
            // A boxed enum equals only a parameter of that same enum type, so a plain string
            // parameter compares false.
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is not string singleParameter) return DependencyProperty.UnsetValue;
            return Enum.Parse(targetType, singleParameter);
        }
    }
}
