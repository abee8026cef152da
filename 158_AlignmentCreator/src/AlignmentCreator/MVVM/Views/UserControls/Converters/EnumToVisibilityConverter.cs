/*
 * One-way converter that hides an element when the bound value's text equals the parameter's text,
 * and shows it otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AlignmentCreator.MVVM.Views.UserControls.Converters {
    public class EnumToVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A missing value or parameter leaves the element visible.
            if (value == null || parameter == null) { return Visibility.Visible; }

            // Compared by ToString, so an enum value Edit with parameter "Edit" gives Collapsed.
            if (value.ToString() == parameter.ToString())
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
