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
        /// Parses the parameter into the target enum when the incoming boolean is true; a false
        /// from an unchecked button writes nothing back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (!true.Equals(value)) return Binding.DoNothing;
            return parameter is not string singleParameter ? DependencyProperty.UnsetValue : Enum
            .Parse(targetType, singleParameter);
        }
    }
}
