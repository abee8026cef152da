/*
 * Converts a bound bool to Visibility, and the converter parameter selects Normal or Inverted
 * mapping. A hidden state always maps to Collapsed, and ConvertBack yields null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ColorAnalyseCommonSchemas.App.Views
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    internal sealed class VisibilityConverter : IValueConverter
    {
        enum Parameters
        {
            Normal, Inverted
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (bool)value;

            // The parameter must be the string name of an enum member. A null parameter or an
            // unknown name makes Enum.Parse throw, and a non-bool value fails the cast above.
            if ((Parameters)Enum.Parse(typeof(Parameters), (string)parameter) == Parameters.Inverted)
            {
                // Inverted: false shows the element and true collapses it.
                return !val ? Visibility.Visible : Visibility.Collapsed;
            }

            return val ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
