/*
 * One-way converter that ignores the bound value and returns localized text for the key given as
 * the converter parameter.
 */
using AlignmentCreator.Properties;
using System;
using System.Text;
using System.Windows.Data;

namespace AlignmentCreator.MVVM.Views.UserControls.Converters {
    public class TranslationConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only a string parameter is used as the key; anything else returns an empty string.
            if (parameter is string command && parameter != null) {
                string toReturn = Localizer.GetLocalizedText(command);
                // When the localizer returns null, it falls back to the LocalizedStrings resource
                // entry for the same key, which may itself be null.
                if (toReturn == null) {
                    return LocalizedStrings.ResourceManager.GetString(command);
                }
                return toReturn;
            }
            else {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
