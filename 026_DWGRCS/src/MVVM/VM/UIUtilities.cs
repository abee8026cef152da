using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Grid = System.Windows.Controls.Grid;

namespace DWGRCS.MVVM.VM
{
    /// <summary>
    /// helper class that has different function for convenniens work with controls of UI
    /// </summary>
    public static class UIUtilities
    {

        /// <summary>
        /// Find parent window
        /// </summary>
        /// <param name="Uielement"></param>
        /// <returns></returns>
        public static DependencyObject GetTopElement(this DependencyObject Uielement)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(Uielement);
            // The search stops at the first AdjustTypeWindow above the element and returns null
            // when the element is not inside one.
            while (parent != null && parent.GetType() != typeof(View.AdjustTypeWindow))
            {
                parent = VisualTreeHelper.GetParent(parent);
            };
            return parent;
        }

        /// <summary>
        /// Gets all controls in one row of grid
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public static List<UIElement> GetAllInRow(this Grid grid, int rowIndex)
        {
            List<UIElement> lstControls = new List<UIElement>();
            foreach (UIElement item in grid.Children)
            {
                int row = Grid.GetRow(item);
                if (row == rowIndex)
                {
                    lstControls.Add(item);
                }
            }
            return lstControls;
        }

        /// <summary>
        /// Checks is there viasible comboboxes in Grid that contains family instance parameter of
        /// measuriable specification type - Length, Area or volume
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static bool IsMeasuablearningVisible(this Grid grid)
        {
            // Only row 0 is searched, starting from the last column, so only the final column's
            // combobox is checked.
            List<UIElement> lstControls = UIUtilities.GetFromInRow(grid, 0, grid.ColumnDefinitions.Count - 1);
            // first row contains parameter select comboboxes
            foreach (UIElement item in lstControls)
            {
                // The cast assumes every control in that cell is a ComboBox whose items are
                // Parameter objects; any other control throws.
                var cmb = (ComboBox)item;
                Parameter sParam = (Parameter)cmb.SelectedItem;
                if (sParam != null && UnitUtils.IsMeasurableSpec(sParam.Definition.GetDataType()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets from all controls in one row of grid ,starts from colIndex to the end of row
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public static List<UIElement> GetFromInRow(this Grid grid, int rowIndex, int colIndex)
        {
            List<UIElement> lstControls = new List<UIElement>();
            foreach (UIElement item in grid.Children)
            {
                int row = Grid.GetRow(item);
                int col = Grid.GetColumn(item);
                // Columns at or after colIndex are included, and the children are returned in the
                // grid's Children order, not in column order.
                if (row == rowIndex && col >= colIndex)
                {
                    lstControls.Add(item);
                }
            }
            return lstControls;
        }

        /// <summary>
        /// gets all controls ib one col of grid
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="colIndex"></param>
        /// <returns></returns>
        public static List<UIElement> GetAllInColumn(Grid grid, int colIndex)
        {
            List<UIElement> lstControls = new List<UIElement>();
            foreach (UIElement item in grid.Children)
            {
                int col = Grid.GetColumn(item);
                if (col == colIndex)
                {
                    lstControls.Add(item);
                }
            }
            return lstControls;
        }

        /// <summary>
        /// gets control that on given row and column of grid
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        /// <returns></returns>
        public static UIElement GetElementInPosition(this Grid grid, int rowIndex, int colIndex)
        {
            foreach (UIElement item in grid.Children)
            {
                int col = Grid.GetColumn(item);
                int row = Grid.GetRow(item);
                // An element that spans several cells is found only at its starting row and
                // column. When two elements share a cell, the first one in Children order is
                // returned.
                if (col == colIndex && row == rowIndex)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
