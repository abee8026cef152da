/*
 * Binding converter that ignores the bound value and translates the string ConverterParameter
 * through Localizer. A non-string or missing parameter yields an empty string, and converting back
 * is not supported.
 */
using LineScatterIoC.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ScatterOptions
{
    internal sealed class LocalizedStringConverter : IValueConverter
    {
        public LocalizedStringConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (!(parameter is string key)) return string.Empty;
            // When the resource table also lacks the key, ResourceManager.GetString returns null,
            // so the binding gets null.
            var translated = LineScatterIoC.Localizer.Translate(key);
            // Falls back to the lang resource table only when the translation is null for
            // the key.
            if (translated == null)
                return LanguageResources.ResourceManager.GetString(key);
            return translated;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture) => throw new NotSupportedException();
    }
}
