/*
 * One-way bool negation for bindings; any non-bool input, including null, yields false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AlignmentCreator.MVVM.Views.UserControls.Converters {
    public class InvertConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is bool flag) {
                flag = !flag;
                return flag;
            }
            else {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
