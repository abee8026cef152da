/*
 * Multi-binding converter that controls the visibility of a duplicate marker for a family symbol.
 * It returns Visible when the collection of type ratios holds an entry with the same name,
 * parameter value and planting design mark Id as the current ratio and the same mark Id as the
 * symbol. Otherwise it returns Collapsed.
 */
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    /// <summary>
    /// Конвертер для отображения дубликатов символов на сторонах
    /// </summary>
    public class IsSymbolDuplicateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings must supply the symbol, the collection of type ratios and the current type
            // ratio, in that order. A value of the wrong type becomes null, and the marker stays
            // hidden.
            var symbol = values[0] as EnvPlantingFamilySymbol;
            var typeRatios = values[1] as IEnumerable<EnvTypeRatio>;
            var typeRatio = values[2] as EnvTypeRatio;
            if (symbol == null ||
                typeRatios == null ||
                typeRatio == null)
            {
                return Visibility.Collapsed;
            }

            // Если символ является плейсхолдером, то скрывает его.
            if (symbol.IsPlaceholder)
            {
                // Placeholder symbols never show the marker.
                return Visibility.Collapsed;
            }
            else
            {
                // Проверяет, является ли символ уже добавлен в соответствующем ряду.
                bool isDulicate = typeRatios.Any(r => r.Name == typeRatio.Name &&
                                 r.MarkId.Id == symbol.MarkId.Id &&
                                 r.ParameterValue == typeRatio.ParameterValue &&
                                 r.PlantingDesignMarkId.Id == typeRatio.PlantingDesignMarkId.Id);

                // Marks are compared by their Id values. If the current ratio is itself in the
                // collection and its mark Id equals the symbol's, it matches itself and the marker
                // shows.
                return isDulicate ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
