/*
 * WPF one-way converter that ignores the bound value, treats the ConverterParameter as a resource
 * key, and returns its translated text; a parameter that is not a string gives an empty string.
 */
using System;
using System.Globalization;
using Wpf = System.Windows;


namespace FamilyThumbnail.FamilyThumbnail.UI.Converters
{

    public class TranslationConverter : Wpf.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string resourceKey = parameter as string;
            if (resourceKey != null)
            {
                var dicVal = TranslationHelper.Translate(resourceKey);
                // Only a null from Translate falls back to the compiled resources; an empty string
                // is passed through unchanged.
                return dicVal != null
                    ? dicVal
                    : global::FamilyThumbnail.Properties.lang.ResourceManager.GetString(resourceKey);
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Two-way bindings through this converter throw when the target pushes a value back.
            throw new NotSupportedException();
        }
    }
}
