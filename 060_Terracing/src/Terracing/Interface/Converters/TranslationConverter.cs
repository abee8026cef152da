/*
 * One-way WPF converter that ignores the bound value and translates the converter parameter as a
 * resource key. A missing or non-string parameter yields an empty string.
 */
using Terracing.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Terracing.Interface.Converters
{
    public class TranslationConverter : IValueConverter
    {
        public TranslationConverter()
        {

        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = parameter as string;
            if (text == null)
                return string.Empty;

            var translated = LanguageResources.Translate(text);
            // If LanguageResources returns null, the key is looked up in the lang resources
            // instead, and that lookup may also return null.
            object result = translated ?? lang.ResourceManager.GetString(text);
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
