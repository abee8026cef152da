/*
 * Maps a bool to a fixed label for display: true gives the label and false gives an empty string.
 * ConvertBack returns true only on an exact match with that label.
 */
using System;
using System.Windows.Data;
namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF.Converter {
    public class BoolToStringConverter : IValueConverter {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private char _separator = ';';
        public BoolToStringConverter() {
        }

        public char Separator {
            get { return _separator; }
            set { _separator = value; }
        }
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var trueText = "Календарь";
            var falseText = string.Empty;
            // Unboxing fails on null or on a value that is not a bool.
            var isSet = (bool)value;
            if (isSet) {
                return trueText;
            } else {
                return falseText;
            }
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A null string compares unequal to the label, so it converts back to false, as do an
            // empty string and any other text.
            var text = (string)value;
            var trueText = "Календарь";
            var isSet = text == trueText;
            if (isSet) {
                return true;
            } else {
                return false;
            }
        }
    }
}
