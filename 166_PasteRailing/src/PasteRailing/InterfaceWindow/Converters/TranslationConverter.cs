/*
 * One-way WPF converter that ignores the bound value and returns the translation of a string
 * ConverterParameter. When the translation is null it falls back to the resource string with the
 * same key, and a parameter that is not a string gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PasteRailing.InterfaceWindow.Converters;

public class TranslationConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        object res;
        if (parameter is string key)
        {
            string res1 = TranslationLoader.Translate(key);
            if (res1 == null) res = Properties.LocalizedStrings.ResourceManager.GetString(key);
            else res = res1;
        }
        else
        {
            res = string.Empty;
        }

        return res;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Reverse conversion is unsupported, so bindings that use this converter must be one-way.
        throw new NotSupportedException();
    }
}
