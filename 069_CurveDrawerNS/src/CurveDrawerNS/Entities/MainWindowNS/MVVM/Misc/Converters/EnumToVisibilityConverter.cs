/*
 * Shows an element only while the bound value's text is among the colon-separated names in the
 * parameter; Invert flips the choice and there is no conversion back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.Converters
{
    public class EnumToVisibilityConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This early return comes before Invert, so a null value or parameter hides the
            // element even when Invert is true.
            if (value is null || parameter is null)
            {
                return Visibility.Collapsed;
            }

            // Parameter "Offset:Rotate" with value Rotate gives true and so Visible; with value
            // Draw it gives Collapsed, or Visible once Invert is true.
            var result = parameter.ToString()
                .Split(new[] {':'}, StringSplitOptions.RemoveEmptyEntries)
                .Select(element => element)
                .Any(valueSplit => valueSplit == value.ToString());
            if (Invert)
            {
                result = !result;
            }
            return result ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
