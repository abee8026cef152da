using System;
using System.Windows.Controls;
using System.Windows.Data;

#nullable enable
namespace ImportList.UI.Converters
{
    /// <summary>
    /// A one-way value converter that returns an incremented index of a DataGridRow.
    /// </summary>
    public class RowIndexConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
            => value is DataGridRow row ? (row.GetIndex() + 1).ToString() : string.Empty;

        /// <inheritdoc/>
        public object? ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
            => default;
    }
}
