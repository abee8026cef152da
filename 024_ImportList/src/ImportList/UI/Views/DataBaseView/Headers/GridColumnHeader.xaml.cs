/*
 * Header control for DataGrid columns whose ItemsSource is a DataView. It provides a sort toggle,
 * a value-filter popup and a combo box that maps a parameter onto the column. Sorting and
 * filtering are applied to the shared DataView, so every column sees the same sorted or filtered
 * rows. After each filter change, every realized header's EnvColumnHeaderData rebuilds its value
 * list from the filtered view. Choosing a parameter that another column already uses raises a
 * Revit TaskDialog that either moves the parameter or restores the previous choice. Choosing a
 * measurable, non-coordinate parameter asks the ImportListWindow to open its popup. _firstState
 * links the OK click to the popup's Closed handler.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels;

using ImportList.UI.Views.Windows;
using static ImportList.Common.VisualTreeHelperExtensions;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBlock = System.Windows.Controls.TextBlock;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using UserControl = System.Windows.Controls.UserControl;

namespace ImportList.UI.Views.DataBaseView.Headers
{
    /// <summary>
    ///     Interaction logic for GridColumnHeader.xaml
    /// </summary>
    public partial class GridColumnHeader : UserControl
    {
        /// <summary>
        /// Registered with no metadata, so ImportListCurrentColumn is null until XAML or code sets
        /// it; the handlers below find their column through the visual tree instead.
        /// </summary>
        public static readonly DependencyProperty ImportListCurrentColumnProperty =
            DependencyProperty.Register("ImportListCurrentColumn", typeof(DataGridColumn), typeof(GridColumnHeader));

        /// <summary>
        /// True only between an OK click and the next popup close; Popup_OnClosed uses it to tell
        /// an OK close from any other close, and resets it.
        /// </summary>
        private bool _firstState = false;

        public GridColumnHeader()
        {
            InitializeComponent();
        }

        public DataGridColumn ImportListCurrentColumn
        {
            get => (DataGridColumn)GetValue(ImportListCurrentColumnProperty);
            set => SetValue(ImportListCurrentColumnProperty, value);
        }

        /// <summary>
        /// The toggle lives inside a header template, so the column and the grid are both found by
        /// walking up the visual tree from the sender.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;

            if (toggleButton != null)
            {
                var header = toggleButton.FindParent<DataGridColumnHeader>();

                if (header != null)
                {
                    var column = header.Column;

                    if (column != null)
                    {
                        // SortMemberPath is null for columns that are not DataGridBoundColumn, and
                        // this path is the key used for both sorting and filtering.
                        var currentColumnSortMemberPath = (column as DataGridBoundColumn)?.SortMemberPath;

                        var grdView = toggleButton.FindParent<DataGrid>();

                        // Clears the SortDescendingButton toggle in every other bound column's
                        // header, so at most one column shows as sorted.
                        foreach (DataGridColumn tempColumn in grdView.Columns)
                        {
                            var comparisonColumnSortMemberPath =
                                (tempColumn as DataGridBoundColumn)?.SortMemberPath;

                            // Columns without a bound path are skipped; when the current column
                            // has no path, Equals(null) is false and every bound column is treated
                            // as "other".
                            if (comparisonColumnSortMemberPath != null)
                                if (!comparisonColumnSortMemberPath.Equals(currentColumnSortMemberPath))
                                {
                                    // GetHeader resolves the header element of another column,
                                    // which is needed because the column object itself holds no
                                    // template children.
                                    var otherColumnDataGridColumnHeader =
                                        VisualTreeHelperExtensions.GetHeader(tempColumn, grdView);

                                    if (otherColumnDataGridColumnHeader != null)
                                    {
                                        var toggleBtn = otherColumnDataGridColumnHeader
                                            .FindChild<ToggleButton>("SortDescendingButton");

                                        // The toggle is only unchecked if it is currently checked,
                                        // which raises that header's OnUnchecked handler for the
                                        // other column.
                                        if (toggleBtn != null)
                                            if (toggleBtn.IsChecked.Value)
                                                toggleBtn.IsChecked = false;
                                    }
                                }
                        }

                        // The path is wrapped in brackets for the DataView sort syntax, e.g. path
                        // "Area m2" gives "[Area m2] ASC"; the sort is always ascending, and
                        // nothing happens when ItemsSource is not a DataView.
                        if (grdView.ItemsSource is DataView dataView)
                            dataView.Sort = "[" + currentColumnSortMemberPath + "] ASC";
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors OnChecked but only removes the sort; other columns' toggles are left as they
        /// are.
        /// </summary>
        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;

            if (toggleButton != null)
            {
                var header = toggleButton.FindParent<DataGridColumnHeader>();

                if (header != null)
                {
                    var column = header.Column;

                    if (column != null)
                    {
                        var currentColumnSortMemberPath = (column as DataGridBoundColumn)?.SortMemberPath;

                        var grdView = toggleButton.FindParent<DataGrid>();

                        // An empty Sort string returns the DataView to its source row order.
                        if (grdView.ItemsSource is DataView dataView) dataView.Sort = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Runs for the clear button; it needs both a ToggleButton sender and an
        /// EnvColumnHeaderData DataContext, and otherwise does nothing.
        /// </summary>
        private void ClearColumnFilter(object origin, RoutedEventArgs e)
        {
            var toggleButton = origin as ToggleButton;

            if (toggleButton != null && DataContext is EnvColumnHeaderData envColumnHeaderData)
            {
                var header = toggleButton.FindParent<DataGridColumnHeader>();

                if (header != null)
                {
                    var column = header.Column;

                    if (column != null)
                    {
                        var currentColumnSortMemberPath =
                            (column as DataGridBoundColumn)?.SortMemberPath;

                        var grdView = toggleButton.FindParent<DataGrid>();

                        if (grdView.ItemsSource is DataView dataView)
                        {
                            // Passing null as the values removes this column's entry from the
                            // table filter; the string returned by SetColumnFilter replaces the
                            // whole RowFilter, so other columns' filters must be kept by
                            // TableFilter.
                            dataView.RowFilter =
                                envColumnHeaderData.ParentSource.TableFilter.SetColumnFilter(
                                    currentColumnSortMemberPath, null);

                            // Every header in the grid is refreshed, not just this one, because a
                            // filter on one column changes which values remain available in the
                            // others.
                            var list = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(grdView);

                            foreach (var item in list)
                            {
                                var columnPath = (item.Column as DataGridBoundColumn)?.SortMemberPath;

                                // Plain headers have no GridColumnHeader child and are skipped;
                                // only headers realized in the visual tree are found.
                                var gridColumnHeader = item.FindChild<GridColumnHeader>();

                                if (gridColumnHeader != null)
                                {
                                    if (gridColumnHeader.DataContext is
                                        EnvColumnHeaderData columnHeaderData)
                                        columnHeaderData.UpdateAllFilterColumnValues(columnPath, dataView);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the popup's checkbox choices as this column's filter, then refreshes every
        /// header's value list, using the same sequence as ClearColumnFilter.
        /// </summary>
        private void OKButton_OnClick(object origin, RoutedEventArgs e)
        {
            // Set before the popup is closed, so that when Popup_OnClosed runs it keeps
            // FilterToggle checked.
            _firstState = true;

            FilterPopup.IsOpen = false;

            if (DataContext is EnvColumnHeaderData envColumnHeaderData)
            {
                var header = this.FindParent<DataGridColumnHeader>();

                if (header != null)
                {
                    var column = header.Column;

                    if (column != null)
                    {
                        var currentColumnSortMemberPath =
                            (column as DataGridBoundColumn)?.SortMemberPath;

                        var grdView = this.FindParent<DataGrid>();

                        if (grdView.ItemsSource is DataView dataView)
                        {
                            // The first entry of ListOfColumnValues is left out; the filter is
                            // built from the values whose checkbox is cleared. The query is
                            // deferred and reads IsSelected only when SetColumnFilter enumerates
                            // it.
                            var listBoxItems = envColumnHeaderData.ListOfColumnValues.Skip(1)
                                .Where(envColumnValue => !envColumnValue.IsSelected);

                            // The Any predicate repeats the Where test, so this is true whenever
                            // at least one value is cleared; an empty-string value is then added.
                            // Example: B and C cleared gives B, C and "". With every value
                            // checked, an empty sequence is passed.
                            if (listBoxItems.Any(envColumnValue => !envColumnValue.IsSelected))
                                listBoxItems = listBoxItems.Append(new EnvColumnValue
                                {
                                    IsSelected = true,
                                    Value = string.Empty
                                });
                            // The column is identified by its SortMemberPath, the same key that
                            // ClearColumnFilter and UpdateAllFilterColumnValues use.
                            dataView.RowFilter =
                                envColumnHeaderData.ParentSource.TableFilter.SetColumnFilter(
                                    currentColumnSortMemberPath,
                                    listBoxItems.Select(envColumnValue => envColumnValue.Value));

                            var list = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(grdView);

                            foreach (var item in list)
                            {
                                var columnPath = (item.Column as DataGridBoundColumn)?.SortMemberPath;

                                var gridColumnHeader = item.FindChild<GridColumnHeader>();

                                if (gridColumnHeader != null)
                                {
                                    if (gridColumnHeader.DataContext is
                                        EnvColumnHeaderData columnHeaderData)
                                        columnHeaderData.UpdateAllFilterColumnValues(columnPath, dataView);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// _firstState is not set here, so the Closed handler unchecks FilterToggle and the current
        /// filter stays as it was.
        /// </summary>
        private void CancelButton_OnClick(object origin, RoutedEventArgs e)
        {
            FilterPopup.IsOpen = false;
        }

        /// <summary>
        /// Opens the popup only when FilterToggle is checked and the popup is not already open; an
        /// unchecked toggle leaves the popup closed.
        /// </summary>
        private void FilterBtn_OnClick(object origin, RoutedEventArgs e)
        {
            if (FilterToggle.IsChecked.GetValueOrDefault() && !FilterPopup.IsOpen) FilterPopup.IsOpen = true;
        }

        /// <summary>
        /// Runs for every close, including Cancel and clicks outside the popup.
        /// </summary>
        private void Popup_OnClosed(object origin, EventArgs e)
        {
            // Any close that does not follow OK unchecks the filter toggle; after OK the toggle
            // stays checked and the flag is reset for the next opening.
            if (!_firstState)
                FilterToggle.IsChecked = false;
            else
                _firstState = false;
        }

        /// <summary>
        /// Handles a new parameter choice for this column. It first checks whether another column
        /// already uses the same parameter Id, then decides whether the window's popup is needed.
        /// </summary>
        private void ComboBox_OnSelectionChanged(object origin, SelectionChangedEventArgs e)
        {
            if (origin is ComboBox comboBox &&
                comboBox.DataContext is EnvColumnHeaderData envColumnHeaderData)
            {
                // The first selection change after a reload is consumed by clearing the flag, so a
                // selection restored by a reload does not trigger the duplicate check or the
                // popup.
                if (!envColumnHeaderData.FirstAfterReload)
                {
                    // Only an added EnvPlantingParameter with a non-null Id is handled; clearing a
                    // selection or choosing an item without an Id does nothing.
                    if (e.AddedItems.Count > 0)
                        if (e.AddedItems[0] is EnvPlantingParameter parameter && parameter.Id != null)
                        {
                            // Stays true unless the user declines to move a parameter that another
                            // column already uses; only then is the popup step skipped.
                            var changed = true;

                            if (parameter.Id != null)
                            {
                                var columnHeader = comboBox.FindParent<DataGridColumnHeader>();

                                if (columnHeader != null)
                                {
                                    var column = columnHeader.Column;

                                    if (column != null)
                                    {
                                        var columnPath = (column as DataGridBoundColumn)?.SortMemberPath;

                                        var grdView = comboBox.FindParent<DataGrid>();

                                        // Searches the realized headers for another column that
                                        // already holds the newly chosen parameter.
                                        var list = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(grdView);

                                        foreach (var item in list)
                                        {
                                            if (item.Column != null)
                                            {
                                                var comparisonColumnPath =
                                                    (item.Column as DataGridBoundColumn)?.SortMemberPath;
                                                // This column's own header is skipped.
                                                // comparisonColumnPath is null for unbound columns,
                                                // which this Equals call does not handle.
                                                var areDifferentColumns = !comparisonColumnPath.Equals(columnPath);
                                                if (!areDifferentColumns) continue;

                                                var gridColumnHeader = item.FindChild<GridColumnHeader>();

                                                // A conflict requires a non-null SelectedParameter
                                                // on the other header whose Id equals the new Id and
                                                // is not InvalidElementId, so unset parameters never
                                                // conflict.
                                                if (gridColumnHeader != null)
                                                    if (gridColumnHeader.DataContext is
                                                        EnvColumnHeaderData columnHeaderData)
                                                        if (columnHeaderData.SelectedParameter is not null)
                                                            if (columnHeaderData.SelectedParameter.Id != null)
                                                                if (columnHeaderData.SelectedParameter.Id
                                                                    .Equals(parameter.Id) &&
                                                                    !columnHeaderData.SelectedParameter.Id.Equals(
                                                                        ElementId.InvalidElementId))
                                                                {
                                                                    // Notify first window (Data Base Management) to be disabled while the other is displayed
                                                                    var mainWindow = item.FindParent<ImportListWindow>();

                                                                    // The window's DataContext is cast directly to
                                                                    // GeneralDatabaseViewModel; the null-conditional
                                                                    // calls below only cover a null DataContext.
                                                                    var dataBaseViewModel =
                                                                        (GeneralDatabaseViewModel)mainWindow
                                                                            .DataContext;

                                                                    // Disabled before Show and re-enabled after it,
                                                                    // because TaskDialog.Show blocks until the user
                                                                    // answers.
                                                                    dataBaseViewModel?.IsEnabledWindow(false);

                                                                    // Title and content are translated resources; the
                                                                    // Yes and No buttons are shown, and because
                                                                    // cancellation is allowed, closing the dialog counts
                                                                    // as not Yes.
                                                                    var taskDialog =
                                                                        new TaskDialog(ImportList.Properties.lang
                                                                            .Task_Dialog_Warning_MultipleUse.TranslateProp())
                                                                        {
                                                                            MainContent =
                                                                                ImportList.Properties.lang
                                                                                    .Task_Dialog_MultipleUse_Content.TranslateProp(),
                                                                            AllowCancellation = true,
                                                                            CommonButtons =
                                                                                TaskDialogCommonButtons.Yes |
                                                                                TaskDialogCommonButtons.No,
                                                                            TitleAutoPrefix = false
                                                                        };

                                                                    var dialogResult = taskDialog.Show();

                                                                    // Notify first window (Data Base Management) to be enabled while the other one is closed
                                                                    dataBaseViewModel?.IsEnabledWindow(true);

                                                                    // On Yes the other column gives up the parameter: it
                                                                    // is set to the entry whose Name equals the
                                                                    // translated empty-item text, or to null if no entry
                                                                    // matches.
                                                                    if (dialogResult.Equals(
                                                                        TaskDialogResult.Yes))
                                                                        columnHeaderData.SelectedParameter =
                                                                            envColumnHeaderData.Parameters
                                                                                .FirstOrDefault(p =>
                                                                                    p.Name.Equals(ImportList.Properties.lang
                                                                                        .Header_ComboBoxEmptyItem
                                                                                        .TranslateProp()));
                                                                    else
                                                                    {
                                                                        // On No this column keeps its old mapping: the
                                                                        // removed item if there is one, otherwise the first
                                                                        // parameter whose Name starts with the translated Id
                                                                        // column name.
                                                                        changed = false;

                                                                        if (e.RemovedItems.Count > 0)
                                                                            envColumnHeaderData.SelectedParameter =
                                                                                e.RemovedItems[
                                                                                        0] as
                                                                                    EnvPlantingParameter;
                                                                        else
                                                                            envColumnHeaderData.SelectedParameter =
                                                                                envColumnHeaderData.Parameters
                                                                                    .FirstOrDefault(p =>
                                                                                        p.Name.StartsWith(ImportList.Properties.lang
                                                                                            .Name_Column_Id
                                                                                            .TranslateProp()));
                                                                    }

                                                                    // Only the first conflicting column is handled; the
                                                                    // search stops there.
                                                                    break;
                                                                }
                                            }
                                        }

                                        // The popup is requested only when the choice stands, the
                                        // parameter is not a coordinate parameter, and its
                                        // ParameterDataType is a Revit spec for which
                                        // UnitUtils.IsMeasurableSpec returns true.
                                        if (changed)
                                            if (!parameter.EnvParameterType.Equals(ImportList.Common.EnvParameterType
                                                    .CoordinateParameter))
                                                if (parameter.ParameterDataType != null)
                                                    if (UnitUtils.IsMeasurableSpec(parameter.ParameterDataType))
                                                    {
                                                        var importListWindow = grdView.FindParent<ImportListWindow>();

                                                        // Without a hosting ImportListWindow there is no
                                                        // popup to start, so the handler returns.
                                                        if (importListWindow == null) return;
                                                        importListWindow.InitiatePopup();
                                                    }
                                    }
                                }
                            }
                        }
                }
                else
                {
                    // Resetting the flag here means that only the very next selection change after
                    // a reload is ignored.
                    envColumnHeaderData.FirstAfterReload = false;
                }
            }
        }
    }
}
