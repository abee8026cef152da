/*
 * Maps an enum value to a boolean for radio button IsChecked bindings, where each button passes
 * one enum member name as ConverterParameter. Values are compared by their text, so the value
 * Meters with the parameter "Meters" gives true.
 */
using System;
using System.Windows.Data;

#nullable enable

namespace ImportList.UI.Converters
{
    /// <summary>
    /// A value converter from any enum type to boolean. Useful for <see cref="System.Windows.Controls.RadioButton.IsChecked"/> bindings.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null || parameter is null)
            {
                return false;
            }

            return value.ToString() == parameter.ToString();
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null || parameter is null)
            {
                return Binding.DoNothing;
            }

            bool isChecked = (bool)value;
            // An unchecked button returns Binding.DoNothing, so only the newly checked button
            // writes back its enum member, parsed from the parameter.
            return isChecked ? Enum.Parse(targetType, parameter.ToString()) : Binding.DoNothing;
        }
    }
}
