/*
 * Translates resource keys for WPF bindings. It ignores the bound value and reads keys from the
 * converter parameter, resolving each one through MultiLangController. A parameter that is not a
 * string gives an empty string. ConvertBack also returns an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;


namespace EnvParametersForToposolid.MultiLang
{
    internal class MultiLangConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string source = parameter as string;
            if (source!=null)
            {
                // Semicolon is checked first, so "Cut; Fill" becomes the trimmed translations of
                // "Cut" and "Fill" joined by a tab, even if the parameter also contains commas.
                if (source.Contains(";"))
                {
                    var values = source.Split(';').Select(x => x.Trim()).ToArray();
                    var converted = values.Select(x => MultiLangController.GetStringValueByVariableName(x)).ToArray();
                    return string.Join("\t", converted);
                }
                else if(source.Contains(","))
                {
                    // With a comma, only the text before the first comma is translated, without
                    // trimming, and then uppercased, so "Cut,x" gives the uppercased translation
                    // of "Cut".
                    return MultiLangController.GetStringValueByVariableName(source.Split(',').First()).ToUpperInvariant();
                }
                else
                {
                    return MultiLangController.GetStringValueByVariableName(source);
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }

    }
}
