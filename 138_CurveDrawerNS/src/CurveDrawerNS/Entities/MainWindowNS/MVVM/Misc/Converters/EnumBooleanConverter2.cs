using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.Converters {
    // Will determine boolean value from the parameter and the Binding source
    // Can be used with enum or Any Object type.
    public class EnumBooleanConverter2 : IValueConverter {
        public EnumBooleanConverter2() {

        }
        /// <summary>
        /// Compares value and parameter with Equals, so the parameter must be of the same type as
        /// the value; a plain string never equals an enum value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            if (parameter == null)
                return false;

            if (value == null)
                return false;

            return value.Equals(parameter);
        }

        /// <summary>
        /// The parameter must be a string naming a member of targetType.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            return Enum.Parse(targetType, parameterString);
        }
    }
}
