/*
 * Shows or collapses an element depending on whether the bound value's ToString appears in a
 * colon-separated parameter list, with an Invert switch.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.Converters {
    public class EnumToVisibilityConverter : IValueConverter {
        public bool Invert { get; set; } = false;
        
        public EnumToVisibilityConverter() {

        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null value or parameter always collapses the element, even with Invert set,
            // because this return comes before the flip.
            if (value == null || parameter == null)
                return Visibility.Collapsed;

            // For example, "A : B" yields "A" and "B" after trimming. The comparison is ordinal
            // and case-sensitive.
            var parameters = parameter.ToString().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Trim());
            var matches = parameters.Any(p => p == value.ToString());

            if (Invert) matches = !matches;

            // Collapsed rather than Hidden, so a non-matching element takes no layout space.
            return matches ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
