using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.Converters
{
    /// <summary>
    /// Turns an enum value into true when it matches the enum member named in the parameter string.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (parameter is not string singleParameter) return DependencyProperty.UnsetValue;
            // Values not defined in their enum give UnsetValue instead of a result.
            if (!Enum.IsDefined(value.GetType(), value)) return DependencyProperty.UnsetValue;
            return Enum.Parse(value.GetType(), singleParameter).Equals(value);
        }

        /// <summary>
        /// Parses the parameter into the target enum, whatever the incoming boolean is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return parameter is not string singleParameter ? DependencyProperty.UnsetValue : Enum
            .Parse(targetType, singleParameter);
        }
    }
}
