/*
 * Supplies localized text to WPF bindings: the bound value is ignored and the converter parameter
 * is the key. The key goes first to Localizer.Translate and, when that yields null, to the
 * LocalizedStrings resources; binding back is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PointCloudAnalyzer.UI.Converters
{
    public class TranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is string str)
            {
                var translation = Localizer.Translate(str);

                return translation == null
                    ? Properties.LocalizedStrings.ResourceManager.GetString(str)
                    : translation;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
