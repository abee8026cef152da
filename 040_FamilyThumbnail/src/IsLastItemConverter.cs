/*
 * Reports whether a TreeViewItem is the last entry of the items control that holds it, for use in
 * bindings; converting back always yields false.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

internal sealed class IsLastItemConverter : IValueConverter
{
    #region IValueConverter 成员

    public object Convert(
        object value, Type targetType, object parameter, CultureInfo culture)
    {
        var container = (TreeViewItem)value;
        var treeView = ItemsControl.ItemsControlFromItemContainer(container);
        // Compares the container's generated index with the last item index, so in a parent
        // holding 3 items only the container at index 2 gives true.
        bool isLastItem =
            treeView.ItemContainerGenerator.IndexFromContainer(container)
            == treeView.Items.Count - 1;
        var result =
            false
            || isLastItem
            ;
        return result;
    }

    public object ConvertBack(
        object value, Type targetType, object parameter, CultureInfo culture)
    {
        object result =
            false
            ;
        return result;
    }

    #endregion
}
