/*
 * Gives a DataGridRow its display number for a row header binding.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace ImportList.UI.Converters;

public class RowIndexConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var row = value as DataGridRow;
        if (row != null)
        {
            // GetIndex is zero-based, so the first row shows "1".
            var Index = row.GetIndex() + 1;
            return Index.ToString();
        }

        // Anything that is not a DataGridRow shows empty text.
        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
