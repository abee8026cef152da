/*
 * Binds an enum property to a boolean, typically a radio button: Convert reports whether the bound
 * value equals the enum member named by the string parameter, and ConvertBack turns a checked
 * state into that member.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.Converters {
    // Must be enum value is in enum definition
    public class EnumBooleanConverter : IValueConverter {
        public EnumBooleanConverter() {

        }
        public object Convert(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture) {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // Values that are not named members, such as out-of-range casts, yield UnsetValue
            // instead of a boolean.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            // Enum.Parse throws when the parameter is not a member name of the value's enum type.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture) {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // An unchecked state writes nothing back, so only the control that becomes checked
            // updates the source.
            if (!true.Equals(value))
                return Binding.DoNothing;

            return Enum.Parse(targetType, parameterString);
        }
    }
}
