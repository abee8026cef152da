/*
 * One-way WPF converter that shows an element only when the bound enum value equals the member
 * named by the string parameter, and hides it otherwise while keeping its layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace Converters {
    /// <summary>
    /// Shows an element when the enum value matches the parameter
    /// </summary>
    internal sealed class EnumToVisibilityConverter:IValueConverter {
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
            string checkValue = parameter as string;
            if (checkValue == null) {
                return Visibility.Hidden;
            }
            // Values outside the enum's defined members, such as a cast integer, map to Hidden
            // before any parsing.
            if (!Enum.IsDefined( value.GetType(), value )) {
                return Visibility.Hidden;
            }
            return Enum.Parse( value.GetType(), checkValue ).Equals( value )
                  ? Visibility.Visible
                  : Visibility.Hidden;
        }
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
            throw new NotSupportedException();
        }
    }
}
