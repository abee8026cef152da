/*
 * Lets WPF bindings show translated text: the converter parameter, when it is a MultiLangKey, is
 * looked up through TranslationLookup, and the bound value is ignored.
 */
using System;
using SplitSpline.Common.MultilangManagerNS;

namespace SplitSpline.Common
{
    internal sealed class MultiLangKeyConverter : System.Windows.Data.IValueConverter
    {
        public object? Convert(object? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is null) return null;
            if (parameter is not MultiLangKey key) return null;
            return TranslationLookup.Translate2(key);
        }

        public object ConvertBack(object? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion runs one way only, since text cannot be turned back into a key.
            throw new System.NotSupportedException();
        }
    }
}
