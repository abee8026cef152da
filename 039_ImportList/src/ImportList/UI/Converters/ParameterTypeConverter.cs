/*
 * Turns the first bound value, when it is an EnvParameterType, into a localized label for a
 * DataGrid cell; any other first value is passed through unchanged.
 */
using System;
using System.Windows.Data;
using ImportList.Common;
using ImportList.Properties;

// ReSharper disable InconsistentNaming

#nullable enable
namespace ImportList.UI.Converters
{
    /// <summary>
    /// Класс конвертера типа параметра в его отображаемое значение в DataGrid.
    /// </summary>
    public class ParameterTypeConverter : IMultiValueConverter
    {
        /// <inheritdoc/>
        public object? Convert(object[] values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // At least two bound values are required, though only the first is read; a null array
            // or fewer than two values yields null.
            if (values is null || values.Length < 2)
            {
                return null;
            }

            var rawType = values[0];
            if (rawType is EnvParameterType type)
            {
                // nameof gives the LangResources property name, which is used as the Localizer
                // key; an enum member with no case here shows as an empty string.
                string? value = type switch
                {
                    EnvParameterType.None => Localizer.Translate(nameof(LangResources.textBehindDatabaseNone)),
                    EnvParameterType.CoordinateParameter => Localizer.Translate(nameof(LangResources.coordinateParametersText)),
                    EnvParameterType.InstanceParameter => Localizer.Translate(nameof(LangResources.instanceParametersText)),
                    EnvParameterType.TypeParameter => Localizer.Translate(nameof(LangResources.typeParametersText)),
                    _ => string.Empty,
                };

                return value;
            }

            // A value that is not an EnvParameterType, such as a string, is returned as is.
            return values[0];
        }

        /// <inheritdoc/>
        public object[]? ConvertBack(object value, Type[] targetTypes, object? parameter, System.Globalization.CultureInfo culture)
            => default;
    }
}
