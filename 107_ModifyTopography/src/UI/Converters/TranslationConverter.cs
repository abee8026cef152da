/*
 * A WPF value converter that ignores the bound value and turns the binding's string
 * ConverterParameter into display text, using MLService.Translate first and the lang resource
 * table second; converting back is not supported.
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
            if (parameter is string s)
            {
                var translation = MLService.Translate(s);
                // A null from Translate falls back to the resource lookup, which itself returns
                // null when the key is not in the resource table.
                return translation ?? lang.ResourceManager.GetString(s);
            }
            else
            {
                // A missing or non-string parameter gives an empty label instead of an error.
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        { throw new NotSupportedException(); }
    }
}
