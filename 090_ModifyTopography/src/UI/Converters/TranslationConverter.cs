/*
 * Turns a string binding parameter into display text and ignores the bound value.
 * MLService.Translate is tried first, and the lang resource table is the fallback. Converting back
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ModifyTopography.Common;
using ModifyTopography.Properties;

namespace ModifyTopography.UI.Converters
{
    public class TranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //If the parameter is a string, attempt to translate it using the MLService
            if (parameter is string input)
            {
                // A null result from MLService means there is no translation, so the same key is
                // looked up in lang resources. ResourceManager.GetString can still return null if
                // the key is missing.
                var exp = MLService.Translate(input);
                if (exp is null)
                    return lang.ResourceManager.GetString(input);
                else
                    return exp;
            }
            //else return an empty string
            else
                return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
