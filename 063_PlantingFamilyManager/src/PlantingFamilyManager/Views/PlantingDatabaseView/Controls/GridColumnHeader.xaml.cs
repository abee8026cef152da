/*
 * Code-behind for a WPF column-header control that sits inside a DataGrid column header. Its
 * handlers sort, filter and pick a parameter for the column they belong to. The sort, filter and
 * selection handlers first walk up the visual tree from the element that raised the event to the
 * enclosing DataGridColumnHeader and DataGrid. They then use the column's SortMemberPath as the
 * column key. Sorting and filtering write the Sort or RowFilter string of the grid's DataView, and
 * filtering goes through the shared TableFilter of the DataContext's ParentSource. After a filter
 * change, the EnvColumnHeaderData of every header is refreshed from that view, while a private
 * flag keeps the filter popup and its toggle button in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Controls
{
    public partial class GridColumnHeader
    {
        public GridColumnHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the value defaults to null and a change raises no
        /// property-changed callback.
        /// </summary>
        public static readonly DependencyProperty CurrentColumnProperty = DependencyProperty.Register(
            "CurrentColumn", typeof(DataGridColumn), typeof(GridColumnHeader));

        public DataGridColumn CurrentColumn
        {
            get
            {
                var column = (DataGridColumn) GetValue(CurrentColumnProperty);
                return column;
            }
            set => SetValue(CurrentColumnProperty, value);
        }

        /// <summary>
        /// FilterColumn sets this to true just before it closes the popup, so
        /// ClickPopupsFilterCloseButton can tell that close apart from the others. That handler
        /// resets it to false after reading it.
        /// </summary>
        private bool _popupClosedWithoutCloseButtonClick = false;

        /// <summary>
        /// Sorts the clicked column ascending by setting DataView.Sort to its SortMemberPath
        /// followed by ASC; for example, SortMemberPath Height gives "Height ASC". Nothing happens
        /// if the sender has no enclosing DataGridColumnHeader with a column, or if the grid's
        /// ItemsSource is not a DataView.
        /// </summary>
        private void SortAscending(object senderToggleButton, RoutedEventArgs e)
        {
            var clickedTrigger = senderToggleButton as ToggleButton;
            var clickedHeader = clickedTrigger?.FindParent<DataGridColumnHeader>();
            var clickedColumn = clickedHeader?.Column;
            var sortMetaDataOfClickedColumn = (clickedColumn as DataGridBoundColumn)?.SortMemberPath;

            if (clickedColumn != null)
            {
                var parentGrid = clickedTrigger.FindParent<DataGrid>();

                // disable sort icon of other columns
                foreach (var abstractColumn in parentGrid.Columns)
                {
                    var columnSortMetaData = (abstractColumn as DataGridBoundColumn)?.SortMemberPath;

                    // Columns without a SortMemberPath are skipped, and so is the clicked column
                    // itself. The clicked header's own ascending toggle therefore keeps the state
                    // the click gave it.
                    if (columnSortMetaData != null && !columnSortMetaData.Equals(sortMetaDataOfClickedColumn))
                    {
                        var columnHeader = abstractColumn.GetHeader(parentGrid);
                        if (columnHeader != null)
                        {
                            // The toggle is found by the name SortImageAsc inside the other
                            // column's header; headers without such a child are left as they are.
                            var toggleButton = columnHeader.FindChild<ToggleButton>("SortImageAsc");
                            if (toggleButton != null)
                            {
                                bool btnValue = (bool)toggleButton.IsChecked;
                                if (btnValue)
                                {
                                    toggleButton.IsChecked = false;
                                }
                            }
                        }
                    }
                }

                if (parentGrid.ItemsSource is DataView view)
                {
                    view.Sort = sortMetaDataOfClickedColumn + " ASC";
                }
            }
        }

        /// <summary>
        /// Same steps as SortAscending but with DESC. Unlike SortAscending, it leaves the
        /// SortImageAsc toggles of the other columns untouched.
        /// </summary>
        private void SortDescending(object senderToggleButton, RoutedEventArgs e)
        {
            var clickedTrigger = senderToggleButton as ToggleButton;
            var clickedHeader = clickedTrigger?.FindParent<DataGridColumnHeader>();
            var clickedColumn = clickedHeader?.Column;
            var sortMetaDataOfClickedColumn = (clickedColumn as DataGridBoundColumn)?.SortMemberPath;

            if (clickedColumn != null)
            {
                var parentGrid = clickedTrigger.FindParent<DataGrid>();

                if (parentGrid.ItemsSource is DataView view)
                {
                    view.Sort = sortMetaDataOfClickedColumn + " DESC";
                }
            }
        }

        /// <summary>
        /// Runs when the filter popup's toggle is clicked. It hands null to the shared TableFilter
        /// as this column's value set, replaces the view's RowFilter with the returned string, and
        /// then refreshes every header's data from that view. If DataContext is not
        /// EnvColumnHeaderData or ItemsSource is not a DataView, it does nothing.
        /// </summary>
        private void OpenPopup(object senderToggleButton, RoutedEventArgs e)
        {
            var envColumnHeaderData = DataContext as EnvColumnHeaderData;
            var clickedTrigger = senderToggleButton as ToggleButton;
            if (clickedTrigger != null)
            {
                var clickedHeader = clickedTrigger.FindParent<DataGridColumnHeader>();
                if (clickedHeader != null)
                {
                    var clickedColumn = clickedHeader.Column;
                    if (clickedColumn != null)
                    {
                        var sortMetaDataOfClickedColumn = (clickedColumn as DataGridBoundColumn)?.SortMemberPath;
                        var parentGrid = clickedTrigger.FindParent<DataGrid>();

                        if (parentGrid.ItemsSource is DataView view && envColumnHeaderData != null)
                        {
                            // The returned string replaces the whole RowFilter, so the view shows
                            // whatever the shared TableFilter yields for all columns once this
                            // column's entry is given null.
                            view.RowFilter =
                                envColumnHeaderData.ParentSource.TableFilter.SetColumnFilter(
                                    sortMetaDataOfClickedColumn, null);
                            // Every header in the grid is refreshed from the re-filtered view, not
                            // only the clicked one, and each uses its own SortMemberPath. Headers
                            // without a GridColumnHeader child, or whose child has no
                            // EnvColumnHeaderData, are skipped.
                            var headers = parentGrid.GetVisualChildCollection<DataGridColumnHeader>();
                            foreach (var columnHeader in headers)
                            {
                                var sortPathOfColumn = (columnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                                var columnHeaderList = columnHeader.FindChild<GridColumnHeader>();
                                if (columnHeaderList != null)
                                {
                                    if (columnHeaderList.DataContext is EnvColumnHeaderData data)
                                    {
                                        data.UpdateAllFilterColumnValues(
                                            sortPathOfColumn, view);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the values ticked in the popup as this column's filter, then refreshes every
        /// header's data from the filtered view, as OpenPopup does. The popup is closed first,
        /// whatever follows.
        /// </summary>
        private void FilterColumn(object sender, RoutedEventArgs e)
        {
            // The flag is set before IsOpen goes false, so that the close handler, when it runs
            // for this close, keeps FilterToggle checked instead of unchecking it.
            _popupClosedWithoutCloseButtonClick = true;
            FilterPopup.IsOpen = false;
            if (DataContext is EnvColumnHeaderData envColumnHeaderData)
            {
                var clickedHeader = this.FindParent<DataGridColumnHeader>();
                if (clickedHeader != null)
                {
                    var clickedColumn = clickedHeader.Column;
                    if (clickedColumn != null)
                    {
                        var sortMetaDataOfClickedColumn = (clickedColumn as DataGridBoundColumn)?.SortMemberPath;
                        var parentGrid = this.FindParent<DataGrid>();

                        // Skip(1) drops the first entry of ListOfColumnValues, and null entries
                        // are removed. If any remaining entry is ticked, the last entry is
                        // dropped, a ticked empty-string entry is appended, and only ticked
                        // entries are kept. For example, with A ticked and B and C unticked, Take
                        // keeps A and B, the append adds "", and the filter receives A and "". The
                        // query is deferred, so Count() and the later Select each enumerate the
                        // list again.
                        if (parentGrid.ItemsSource is DataView view)
                        {
                            // don't keep empty filter (clear)
                            var columnValueList = envColumnHeaderData.ListOfColumnValues.Skip(1).Where(x => x != null);
                            // if at least one value in list of column values is selected we don't want to keep empty filter (clear)
                            // Then only the ticked values are passed; with none ticked every value is, since an
                            // empty IN () list is no valid row filter.
                            if (columnValueList.Any(x => x.IsSelected))
                            {
                                // we run this hack to mimic a filter that includes nulls. If we select an empty filter without this hack we get no results (instead of all items)
                                columnValueList = columnValueList.Take(columnValueList.Count() - 1).Append(new EnvColumnValue()
                                {
                                    IsSelected = true,
                                    Value = string.Empty
                                }).Where(x => x.IsSelected);
                            }

                            // The Value strings of the remaining entries go to the shared
                            // TableFilter under this column's SortMemberPath, and the string it
                            // returns replaces the view's RowFilter.
                            view.RowFilter =
                                envColumnHeaderData.ParentSource.TableFilter.SetColumnFilter(
                                    sortMetaDataOfClickedColumn, columnValueList.Select(x => x.Value));
                            // This is the same refresh as in OpenPopup, so each header's data is
                            // rebuilt from the view that now carries the new filter.
                            List<DataGridColumnHeader> headers = parentGrid.GetVisualChildCollection<DataGridColumnHeader>();
                            foreach (var columnHeader in headers)
                            {
                                var sortPathOfColumn = (columnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                                var columnHeaderList = columnHeader.FindChild<GridColumnHeader>();
                                if (columnHeaderList != null)
                                {
                                    if (columnHeaderList.DataContext is EnvColumnHeaderData data)
                                    {
                                        data.UpdateAllFilterColumnValues(
                                            sortPathOfColumn, view);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the popup while leaving _popupClosedWithoutCloseButtonClick false, so
        /// ClickPopupsFilterCloseButton treats this close like a click outside and unchecks
        /// FilterToggle.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            FilterPopup.IsOpen = false;
        }

        /// <summary>
        /// Reopens the popup when FilterToggle is still checked but the popup is closed. A null
        /// IsChecked counts as unchecked, so nothing happens in that case.
        /// </summary>
        private void ReopenPopupOnClick(object sender, RoutedEventArgs e)
        {
            var undoEvent = FilterToggle.IsChecked.GetValueOrDefault();
            if (undoEvent && !FilterPopup.IsOpen)
            {
                FilterPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// When the flag is false, the close did not come from FilterColumn, so the toggle is
        /// unchecked to match the closed popup. When the flag is true, FilterColumn caused the
        /// close, so the flag is consumed and the toggle stays checked.
        /// </summary>
        private void ClickPopupsFilterCloseButton(object sender, EventArgs e)
        {
            // if pop up manifests 'clicked outside' state
            if (!_popupClosedWithoutCloseButtonClick)
            {
                FilterToggle.IsChecked = false;
            }
            else
            {
                _popupClosedWithoutCloseButtonClick = false;
            }
        }

        /// <summary>
        /// When a parameter with a non-null Id is chosen, it compares that Id with the selected
        /// parameter of every other column's header. On the first match, it asks through a Revit
        /// TaskDialog whether to move the parameter to this column. If no conflict stops it and the
        /// parameter's data type is a measurable spec, it opens the popup of the enclosing
        /// PlantDatabaseView.
        /// </summary>
        private void ComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            var data = comboBox?.DataContext as EnvColumnHeaderData;
            if (data != null)
            {
                // The first selection change after a reload is skipped and the flag is cleared in
                // the else branch, so only later changes run the checks below.
                if (!data.FirstAfterReload)
                {
                    if (e.AddedItems.Count > 0)
                    {
                        if (e.AddedItems[0] is EnvPlantingParameter planting)
                        {
                            // Choosing the entry whose Id is null skips both the duplicate check
                            // and the popup.
                            if (planting.Id != null)
                            {
                                bool runOperation = true;
                                var newParam = planting.Id;
                                var clickedTrigger = comboBox;
                                if (clickedTrigger != null)
                                {
                                    var clickedHeader = clickedTrigger.FindParent<DataGridColumnHeader>();
                                    if (clickedHeader != null)
                                    {
                                        var clickedColumn = clickedHeader.Column;
                                        if (clickedColumn != null)
                                        {
                                            var sortMetaDataOfClickedColumn = (clickedColumn as DataGridBoundColumn)?.SortMemberPath;
                                            var parentGrid = clickedTrigger.FindParent<DataGrid>();
                                            var headers = parentGrid.GetVisualChildCollection<DataGridColumnHeader>();
                                            foreach (var columnHeader in headers)
                                            {
                                                if (columnHeader.Column != null)
                                                {
                                                    var sortPathOfColumn = (columnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                                                    // The combo box's own column is excluded, so only
                                                    // other columns are compared with the new Id.
                                                    if (!sortPathOfColumn.Equals(sortMetaDataOfClickedColumn))
                                                    {
                                                        var columnHeaderList = columnHeader.FindChild<GridColumnHeader>();
                                                        if (columnHeaderList != null)
                                                        {
                                                            if (columnHeaderList.DataContext is EnvColumnHeaderData contextData)
                                                            {
                                                                if (contextData.SelectedParameter != null)
                                                                {
                                                                    if (contextData.SelectedParameter.Id != null)
                                                                    {
                                                                        var id = contextData.SelectedParameter.Id;
                                                                        var param1 = id.Equals(newParam);
                                                                        if (param1)
                                                                        {
                                                                            // show dialog that explains why it's not possible
                                                                            var taskDialog = new Autodesk.Revit.UI.TaskDialog(Localizer.GetString("WarningDialog.Title"));
                                                                            taskDialog.MainInstruction = Localizer.GetString("WarningDialog.AlreadySelected.Message");
                                                                            taskDialog.AllowCancellation = true;
                                                                            taskDialog.CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Yes | Autodesk.Revit.UI.TaskDialogCommonButtons.No;
                                                                            // The dialog offers Yes and No and can be cancelled;
                                                                            // any result other than Yes takes the No branch.
                                                                            var result = taskDialog.Show();
                                                                            if (result == Autodesk.Revit.UI.TaskDialogResult.Yes)
                                                                            {
                                                                                // On Yes, the other column gets the null-Id entry
                                                                                // from this column's Parameters list, which frees
                                                                                // the Id for this column. runOperation stays true in
                                                                                // this case.
                                                                                contextData.SelectedParameter =
                                                                                    data.Parameters.Where(x => x.Id == null).FirstOrDefault();
                                                                                // Stops the scan at the first duplicate found, so at
                                                                                // most one dialog is shown per change.
                                                                                break;
                                                                            }
                                                                            else
                                                                            {
                                                                                // select the previously selected? or empty value
                                                                                runOperation = false;
                                                                                // On No, this combo box goes back to the item the
                                                                                // change removed, or to the null-Id entry when
                                                                                // nothing was removed, and the popup below is
                                                                                // skipped.
                                                                                if (e.RemovedItems.Count > 0)
                                                                                {
                                                                                    data.SelectedParameter = e.RemovedItems[0] as EnvPlantingParameter;
                                                                                    break;
                                                                                }
                                                                                else
                                                                                {
                                                                                    data.SelectedParameter =
                                                                                        data.Parameters.Where(x => x.Id == null).FirstOrDefault();
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // The popup opens only when no conflict was declined
                                            // and Revit's UnitUtils.IsMeasurableSpec accepts the
                                            // parameter's data type. The nearest PlantDatabaseView
                                            // ancestor of the grid is used, and nothing happens
                                            // when there is none.
                                            if (runOperation)
                                            {
                                                if (planting.ParameterDataType != null)
                                                {
                                                    if (Autodesk.Revit.DB.UnitUtils.IsMeasurableSpec(planting.ParameterDataType))
                                                    {
                                                        var plantingDataframe =
                                                            parentGrid.FindParent<PlantDatabaseView>();
                                                        plantingDataframe?.InitiatePopup();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    data.FirstAfterReload = false;
                }
            }
        }
    }
}
