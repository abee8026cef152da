/*
 * Two-way converter between a bool and Visibility, where the parameter "inverse" flips the mapping
 * in Convert.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AlignmentCreator.MVVM.Views.UserControls.Converters {
    public class BoolToVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True gives Visible and false gives Collapsed, or the reverse with "inverse"; a
            // non-bool value such as null gives Collapsed.
            if (value is bool flag) {
                if (parameter?.ToString() == "inverse") { flag = !flag; }
                return flag ? Visibility.Visible : Visibility.Collapsed;
            }
            else {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden, Collapsed and non-Visibility values give
            // false, with no use of the parameter.
            if (value is Visibility visibility) {
                return visibility.Equals(Visibility.Visible);
            }
            else {
                return false;
            }
        }
    }
}
