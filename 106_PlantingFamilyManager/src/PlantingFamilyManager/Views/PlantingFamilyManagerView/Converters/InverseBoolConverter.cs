using System;
using System.Globalization;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    /// <summary>
    /// Конвертер для инвертірования булевых значений
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Non-bool input, including null, is returned unchanged rather than converted.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Проверяет, является ли value типом bool и инвертирует его значение
            if (value is bool boolean)
            {
                return !boolean;
            }
            return value;
        }

        /// <summary>
        /// The inversion is symmetric, so two-way bindings round-trip through the same negation.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool boolean)
            {
                return !boolean;
            }
            return value;
        }
    }
}
