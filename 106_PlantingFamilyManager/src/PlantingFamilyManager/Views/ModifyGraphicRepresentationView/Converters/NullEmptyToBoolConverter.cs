/*
 * Binding converter that yields true for null or an empty string and false for any other value;
 * converting back always gives null.
 */
using System.Windows.Data;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Converters
{
    public class NullEmptyToBoolConverter : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A string of only spaces counts as non-empty here and gives false.
            return (value is string ? string.IsNullOrEmpty((string) value) : value == null);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
