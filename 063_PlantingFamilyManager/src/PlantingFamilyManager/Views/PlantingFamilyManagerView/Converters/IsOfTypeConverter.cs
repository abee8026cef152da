/*
 * A WPF converter that reports whether the bound value's runtime type is exactly the Type given as
 * the converter parameter.
 */
using System;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    public class IsOfTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;

            // Сравниваем тип объекта с указанным типом
            return value.GetType() == (Type)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
