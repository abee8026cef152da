/*
 * Negates a bound bool; any non-bool value, null included, yields false.
 */
using System.Windows.Data;
using System;

namespace AlignmentCreator.MVVM.Views.UserControls.Converters
{
    public class InvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                boolValue = !boolValue;

                return boolValue;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back throws, so this converter suits one-way bindings only.
            throw new NotSupportedException();
        }
    }
}
