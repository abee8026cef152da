/*
 * A one-way WPF converter that ignores the bound value and returns LocalizedText for a
 * MultiLangKey passed as ConverterParameter. A missing or differently typed parameter gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using TestExtractingScetchLines.Common.MultilangManagerNS;

internal sealed class ConverterMultiLang : IValueConverter
{
    public object Convert(object value, Type targetType,
                          object parameter, CultureInfo culture)
    {
        if (parameter is null) return null;
        MultiLangKey key;
        if (parameter is MultiLangKey) key = (MultiLangKey)parameter;
        else return null;
        return LocalizedText.GetText(key);
    }

    public object ConvertBack(object value, Type targetType,
                              object parameter, CultureInfo culture)
    {
        // Reverse conversion always throws, so bindings using this converter must be one-way.
        throw new NotSupportedException();
    }
}
