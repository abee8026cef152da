/*
 * Value converter that returns true only when the bound value's runtime type equals the Type given
 * as the converter parameter. A null value or null parameter gives false.
 */
using System;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    /// <summary>
    /// Конвертер для проверки типа объекта
    /// </summary>
    public class IsOfTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Проверяет, является ли value указанным типом parameter
            if (value == null || parameter == null)
            {
                return false;
            }
            // The match must be exact, so a derived type gives false.
            return value.GetType() == (Type)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
