/*
 * A WPF value converter that flips a bool in both directions, so a binding can show the opposite
 * of a flag and write it back negated.
 */
using System;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool boolValue)
                return !boolValue; // Инвертируем true -> false, false -> true
            // Any value that is not a bool, including null, passes through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool boolValue)
                return !boolValue; // Инвертируем обратно
            return value;
        }
    }
}
