/*
 * Converts a bound DataGridRow into the text of its one-based position, so the first row shows
 * "1". Any other value gives an empty string, and converting back gives null.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ValueConverters
{
    public class RowIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DataGridRow row)
                return (row.GetIndex() + 1).ToString();

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
