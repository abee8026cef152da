using System.Globalization;
using System.Windows.Data;
using System;

#nullable enable
namespace ImportList.UI.Converters
{
    /// <summary>
    /// A value converter that checks if a value is <see langword="null"/>.
    /// </summary>
    public class NullToBoolConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // This is true for any non-null value, including an empty string, false or zero.
            var convert = value != null;
            return convert;
        }

        /// <inheritdoc/>
        public object? ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
            => default;
    }
}
