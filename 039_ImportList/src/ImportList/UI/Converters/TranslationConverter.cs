/*
 * Looks up a localized string by the key passed as ConverterParameter; the bound value itself is
 * ignored.
 */
using System;
using System.Windows.Data;
using ImportList.Common;

// ReSharper disable InconsistentNaming

#nullable enable
namespace ImportList.UI.Converters
{
    /// <summary>
    /// Converter that translates a key to the corresponding localized string.
    /// </summary>
    public class TranslationConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object? Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is string translationKey)
            {
                string? translation = Localizer.Translate(translationKey);
                // When Localizer has no translation, the same key is read from the LangResources
                // ResourceManager for the current UI culture.
                return translation == null
                    ? Properties.LangResources.ResourceManager.GetString(translationKey)
                    : translation;
            }

            // A missing or non-string parameter gives an empty string.
            return string.Empty;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
