using System;
using System.Windows;
using System.Windows.Data;

#nullable enable

namespace ImportList.UI.Converters
{
    /// <summary>
    /// A value converter from <see cref="Boolean"/> to <see cref="Visibility"/>.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
            => value is true ? Visibility.Visible : Visibility.Collapsed;

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
            => value is Visibility visibility && visibility.Equals(Visibility.Visible);
    }
}
