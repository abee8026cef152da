/*
 * One-way converter that hides an element when the bound bool is true and shows it when false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AI.RevitFloorIsogypsumGenerator.Views.Converters
{
    public class InversedBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool input returns UnsetValue, so the binding uses its fallback or default value
            // instead.
            if (!(value is bool))
                return DependencyProperty.UnsetValue;

            return (bool) value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
