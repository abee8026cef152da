/*
 * Hides the element when the bound value's text equals the parameter's text and shows it
 * otherwise; binding back is unsupported.
 */
using System.Windows.Data;
using System.Windows;
using System;

namespace AlignmentCreator.MVVM.Views.UserControls.Converters
{
    public class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If either side is null, the element stays visible; for example, a value whose
            // ToString() is "Default" with parameter "Default" gives Collapsed.
            if (value == null || parameter == null)
                return Visibility.Visible;
            
            // 선택된 값이 파라미터 값과 같으면 숨기고, 다르면 보여줍니다.
            return value.ToString() == parameter.ToString()
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
