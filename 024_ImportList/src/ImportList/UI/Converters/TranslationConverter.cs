/*
 * Converts a binding's ConverterParameter key into display text and ignores the bound value;
 * converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ImportList.Common;

namespace ImportList.UI.Converters
{
    public class TranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringKey = parameter as string;
            // TranslateProp is tried first, and the lang resources are looked up by the same key
            // only when it returns null; a non-string parameter gives an empty string.
            return stringKey != null
                ? stringKey.TranslateProp() ?? Properties.lang.ResourceManager.GetString(stringKey)
                : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
