using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    /// <summary>
    /// Конвертер для отображения вспомогательной информации во всплывающей подсказке
    /// </summary>
    public class ToolTipMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Only the first value is checked for UnsetValue; a missing second value still yields
        /// "first - " with an empty tail.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Обработка возможного значения DependencyProperty.UnsetValue, чтобы избежать ошибки привязки
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            var firstValue = values[0] as string;
            var secondValue = values[1] as string;

            return $"{firstValue} - {secondValue}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null; // Конвертация в обратном направлении не поддерживается.
        }
    }
}
