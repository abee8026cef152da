/*
 * A WPF converter that shows an element when a bool is false and collapses it when the bool is
 * true; conversion back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    public class InvertedBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool boolValue)
                return boolValue ? Visibility.Collapsed : Visibility.Visible;
            // Non-bool input, including null, hides the element.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning null gives the binding no value to write back.
            return null;
        }
    }
}
