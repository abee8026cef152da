/*
 * Two WPF converters. The first shows a duplicate marker when a family symbol is already taken by
 * another type-ratio row. The second formats a double as a percentage and parses it back.
 */
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    public class IsSymbolDuplicateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding must supply the symbol, then all rows, then the current row, in that
            // order.
            var symbol = values[0] as EnvPlantingFamilySymbol;
            var allTypeRatios = values[1] as IEnumerable<EnvTypeRatio>;
            var currentTypeRatio = values[2] as EnvTypeRatio;

            // Missing input or a placeholder symbol never shows the marker.
            if (symbol == null || allTypeRatios == null || currentTypeRatio == null)
                return Visibility.Collapsed;

            if (symbol.IsPlaceholder) return Visibility.Collapsed;

            // Проверяем, есть ли символ в других строках
            var isDuplicate = allTypeRatios.Any(tr =>
                tr != currentTypeRatio && // Исключаем текущую строку
                tr.AlreadyTakenFamilySymbols != null &&
                tr.AlreadyTakenFamilySymbols.Contains(symbol));

            return isDuplicate ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Appends "%" to a double using invariant formatting. Non-double input gives the int 0, not
    /// a string.
    /// </summary>
    public class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double d)
            {
                return d.ToString(System.Globalization.CultureInfo.InvariantCulture) + "%"; // Добавляем знак процента
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Every "%" is stripped before parsing, so "12.5%" and "12.5" both give 12.5.
            string input = value?.ToString()?.Replace("%", string.Empty);
            // NumberStyles.Any with invariant culture accepts "1,234.5" as 1234.5. Text that fails
            // to parse, and null, give the int 0.
            if (double.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double result))
            {
                return result; // Возвращаем числовое значение
            }
            return 0; // Возвращаем 0 при ошибке
        }
    }
}
