/*
 * A WPF value converter that turns any bound value into a boolean, true when the value is non-null
 * and false when it is null. Converting back always gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ValueConverters
{
    public class NullToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
