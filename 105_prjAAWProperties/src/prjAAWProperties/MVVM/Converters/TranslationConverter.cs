/*
 * Turns a binding's ConverterParameter key into text, using LanguageLoader.Localize first and the
 * lang resources when that returns null. A non-string parameter gives an empty string, and the
 * bound value is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using prjAAWProperties.Properties;

namespace prjAAWProperties.MVVM.Converters;

public class TranslationConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return parameter is string key ? LanguageLoader.Localize(key) ?? lang.ResourceManager.GetString(key) : string.Empty;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
