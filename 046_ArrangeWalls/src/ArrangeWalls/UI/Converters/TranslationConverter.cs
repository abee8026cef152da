/*
 * Ignores the bound value and translates the resource key passed as the converter parameter
 * through LocalizationHelper. When that returns null, it falls back to the lang resources. A
 * parameter that is not a string yields an empty string, and the fallback can still return null
 * for an unknown key.
 */
using ArrangeWalls.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ArrangeWalls.UI.Converters
{
    public class TranslationConverter : IValueConverter
    {
        public TranslationConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is string resourceKey)
            {
                var result = LocalizationHelper.Translate(resourceKey);

                if (result == null)
                {
                    return lang.ResourceManager.GetString(resourceKey);
                }

                return result;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
