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
            // A non-string parameter, including null, yields an empty string rather than a lookup
            // key.
            if (!(parameter is string key)) return string.Empty;
            var translated = ResourceStrings.th(key);
            // Falls back to the lang resource table only when ResourceStrings.th returns null for
            // the key.
            if (translated == null)
                return lang.ResourceManager.GetString(key);
            return translated;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture) => throw new NotSupportedException();
    }
}
