using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Converters
{
    /// <summary>
    /// Конвертер для перевода даблов в проценты и обратно
    /// </summary>
    public class PercentageConverter : IValueConverter
    {
        /// <summary>
        /// Formats with two decimals in the invariant culture, e.g. 12.5 gives "12.50%"; non-double
        /// input yields the integer 0, not a string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double doubleValue)
            {
                return doubleValue.ToString("F2", CultureInfo.InvariantCulture) + "%";
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = value?.ToString().Replace("%", string.Empty);

            // Parsing is invariant-culture, as Convert's formatting is, so a shown value parses
            // back to itself; the 0 fallback is an int, not a double.
            if (double.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue))
            {
                return doubleValue;
            }
            return 0;
        }
    }
}
