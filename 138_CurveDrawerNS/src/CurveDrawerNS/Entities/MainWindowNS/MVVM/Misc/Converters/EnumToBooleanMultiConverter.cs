/*
 * Returns true when the bound value's ToString matches any entry in a colon-separated parameter
 * list. With Invert set, the result is flipped.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.Converters {
    public class EnumToBooleanMultiConverter : IValueConverter {
        public bool Invert { get; set; } = false;
        
        public EnumToBooleanMultiConverter() {

        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null value or parameter returns false even when Invert is set, because this check
            // comes before the flip.
            if (value == null || parameter == null)
                return false;

            // For example, "A : B" splits into "A " and " B", and trimming gives "A" and "B".
            // Empty entries are dropped. A value of B then matches, and the comparison is
            // case-sensitive.
            var parameters = parameter.ToString().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Trim());
            var matches = parameters.Any(p => p == value.ToString());

            if (Invert) matches = !matches;

            return matches ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
