using System;
using System.Windows.Data;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converter for checking if a RadioButton is checked or not.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding usage for an enum and a radio button: the value equals the parameter, so the
            // button is checked. A null on either side yields false.
            return value == null || parameter == null ? false : value.Equals(parameter);
        }

        /// <summary>
        /// Converter for checking if a RadioButton is checked or not.
        /// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unchecked button returns null, which leaves the target property unchanged only if
            // the binding tolerates a null value.
            return (bool)value ? parameter : null;
        }
    }
}
