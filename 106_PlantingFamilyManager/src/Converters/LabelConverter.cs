/*
 * Turns the key passed as the converter parameter into display text through the tool's text
 * lookup, and ignores the bound value. If the key contains one marker, it is split on '|', each
 * trimmed piece is localized, and the pieces are joined. If it contains another marker, everything
 * from the first '^' on is dropped and the localized text is upper-cased. Converting back always
 * gives an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Converters {
    using LocalizationHelper = PlantingFamilyManager.LocalizationHelper; // the tool's own text lookup (other parts hold global classes of the same name)
    internal sealed class LabelConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var key = parameter as string;
            // A missing or non-string parameter gives empty text rather than null.
            if (key == null) {
                return string.Empty;
            }
            if (key.Contains(StringLookup.ke(726355243))) {
                var parts = key.Split('|').Select(part => part.Trim()).ToArray();
                var labels = parts.Select(part => LocalizationHelper.Localize(part)).ToArray();
                return string.Join(StringLookup.ke(726355235), labels);
            }
            if (key.Contains(StringLookup.ke(726355225))) {
                return LocalizationHelper.Localize(key.Split('^').First()).ToUpperInvariant();
            }
            return LocalizationHelper.Localize(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return string.Empty;
        }
    }
}
