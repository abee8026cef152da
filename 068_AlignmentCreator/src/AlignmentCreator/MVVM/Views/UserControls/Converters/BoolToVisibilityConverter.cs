/*
 * Maps a bool to Visible or Collapsed, flipped when the converter parameter's text is "Inverse",
 * and maps only Visible back to true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AlignmentCreator.MVVM.Views.UserControls.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                if (parameter?.ToString() == "Inverse")
                {
                    boolValue = !boolValue;
                }

                return boolValue ? Visibility.Visible : Visibility.Collapsed;
            }
            // Any value that is not a bool, null included, hides the element.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility visibilityValue)
            {
                return visibilityValue.Equals(Visibility.Visible);
            }

            // Hidden and Collapsed both come back as false, as does any non-Visibility value.
            return false;
        }
    }
}
