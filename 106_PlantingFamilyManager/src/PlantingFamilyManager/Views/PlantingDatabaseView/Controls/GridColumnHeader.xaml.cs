/*
 * Drives a data-grid column header's sort toggle, filter popup and parameter combo box, all acting
 * on the grid's DataView. Each handler walks up the visual tree to the enclosing
 * DataGridColumnHeader and DataGrid and uses the column's SortMemberPath as the column name. It
 * returns quietly when a step finds nothing or when the items source is not a DataView. Sorting
 * writes DataView.Sort and unchecks the sort toggles of other columns. Filtering writes
 * DataView.RowFilter through the TableFilter of the header's EnvColumnHeaderData, then has every
 * header's data refresh its value list. The combo box checks a newly chosen parameter Id against
 * the other columns and asks the user before taking it from one of them.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using TaskDialogCommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons;
using TaskDialogResult = Autodesk.Revit.UI.TaskDialogResult;
using UnitUtils = Autodesk.Revit.DB.UnitUtils;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.Controls
{
    /// <summary>
    /// Interaction logic for GridColumnHeader.xaml
    /// </summary>
    public partial class GridColumnHeader : UserControl
    {
        /// <summary>
        /// filter_Applying sets this just before it closes the popup, so filterPopup_Closed can
        /// tell an applied filter from a cancel or an outside click. filterPopup_Closed resets it
        /// to false after reading it.
        /// </summary>
        private bool _popupClicked = false;

        public GridColumnHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is registered without metadata, so its default is null. The handlers below find the
        /// column through the visual tree rather than reading this property.
        /// </summary>
        public static readonly DependencyProperty CurrentColumnProperty = DependencyProperty.Register("CurrentColumn", typeof(DataGridColumn), typeof(GridColumnHeader));

        public DataGridColumn CurrentColumn
        {
            get => (DataGridColumn)GetValue(CurrentColumnProperty);
            set => SetValue(CurrentColumnProperty, value);
        }

        /// <summary>
        /// Runs when a sort toggle turns on. It unchecks the toggle named SortToggle in every other
        /// bound column header, then sorts the grid's DataView ascending by this column.
        /// </summary>
        private void sort_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is not ToggleButton currentButton)
                return;

            var currentColumnHeader = currentButton.FindParent<DataGridColumnHeader>();
            if (currentColumnHeader == null)
                return;
            var currentColumn = currentColumnHeader.Column;
            if (currentColumn == null)
                return;

            // SortMemberPath serves as the column name for both sorting and filtering. It is null
            // for columns that are not DataGridBoundColumn.
            var senderName = (currentColumn as DataGridBoundColumn)?.SortMemberPath;
            var dataGrid = currentButton.FindParent<DataGrid>();

            // Set all other column header sort options to extended (unchecked)
            foreach (var item in dataGrid.Columns)
            {
                var otherColumnName = (item as DataGridBoundColumn)?.SortMemberPath;
                // Columns without a SortMemberPath are skipped. Columns are compared by path, not
                // by object, so another column with the same path is also left alone.
                if (otherColumnName != null && !otherColumnName.Equals(senderName))
                {
                    var otherColumnHeader = item.GetHeader(dataGrid);
                    if (otherColumnHeader != null)
                    {
                        var sortAToZ = otherColumnHeader.FindChild<ToggleButton>("SortToggle");
                        if (sortAToZ != null)
                        {
                            // The cast needs IsChecked to be true or false, not null. Unchecking
                            // raises that button's Unchecked event synchronously, before this
                            // column's sort is written below, so the new sort is assigned last.
                            if ((bool)sortAToZ.IsChecked)
                                sortAToZ.IsChecked = false;
                        }
                    }
                }
            }
            if (dataGrid.ItemsSource is DataView dataView)
            {
                // The brackets let names with spaces work in the sort expression. A path of Common
                // Name gives [Common Name] ASC. Sorting here is always ascending.
                dataView.Sort = "[" + senderName + "] ASC";
            }
        }
        /// <summary>
        /// Runs when a sort toggle turns off. It sets the DataView sort to an empty string, which
        /// removes any sort order.
        /// </summary>
        private void sort_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is not ToggleButton currentButton)
                return;

            var currentColumnHeader = currentButton.FindParent<DataGridColumnHeader>();
            if (currentColumnHeader == null)
                return;
            var currentColumn = currentColumnHeader.Column;
            if (currentColumn == null)
                return;

            var currentColumnName = (currentColumn as DataGridBoundColumn)?.SortMemberPath;
            var dataGrid = currentButton.FindParent<DataGrid>();

            if (dataGrid.ItemsSource is not DataView dataView)
                return;
            dataView.Sort = "";
        }
        /// <summary>
        /// Runs when a filter toggle turns off. It removes this column's selected values from the
        /// table filter and replaces the view's row filter with the result.
        /// </summary>
        private void filter_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is not ToggleButton currentButton)
                return;

            if (DataContext is not EnvColumnHeaderData columnHeaderData)
                return;

            var currentColumnHeader = currentButton.FindParent<DataGridColumnHeader>();
            if (currentColumnHeader == null)
                return;
            var currentColumn = currentColumnHeader.Column;
            if (currentColumn == null)
                return;

            var currentColumnName = (currentColumn as DataGridBoundColumn)?.SortMemberPath;
            var dataGrid = currentButton.FindParent<DataGrid>();

            if (dataGrid.ItemsSource is not DataView dataView)
                return;

            // Passing null as the values drops this column's selection in the TableFilter call.
            // The returned string replaces the DataView's whole RowFilter.
            dataView.RowFilter = columnHeaderData.ParentSource.TableFilter.SetColumnFilter(currentColumnName, null);

            // Update the other filter ToggleButton Content
            var allColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();
            // Every header, this one included, recomputes its value list against the newly
            // filtered view, because the visible rows changed for all columns.
            foreach (var columnHeader in allColumnHeaders)
            {
                var columnName = (columnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                var gridColumnHeader = columnHeader.FindChild<GridColumnHeader>();
                if (gridColumnHeader != null)
                {
                    if (gridColumnHeader.DataContext is EnvColumnHeaderData data)
                    {
                        data.UpdateAllFilterColumnValues(columnName, dataView);
                    }
                }
            }
        }
        /// <summary>
        /// Runs when the user applies the popup's selection. It marks the close as an apply before
        /// closing the popup, because filterPopup_Closed would otherwise uncheck the filter toggle.
        /// </summary>
        private void filter_Applying(object sender, RoutedEventArgs e)
        {
            _popupClicked = true;
            FilterPopup.IsOpen = false;

            if (DataContext is not EnvColumnHeaderData columnHeaderData)
                return;

            var currentColumnHeader = this.FindParent<DataGridColumnHeader>();
            if (currentColumnHeader == null)
                return;
            var currentColumn = currentColumnHeader.Column;
            if (currentColumn == null)
                return;

            var currentColumnName = (currentColumn as DataGridBoundColumn)?.SortMemberPath;
            var dataGrid = this.FindParent<DataGrid>();

            if (dataGrid.ItemsSource is not DataView dataView)
                return;

            // The first entry of ListOfColumnValues is left out, and only selected entries remain.
            var allListOfColumnValues = columnHeaderData.ListOfColumnValues.Skip(1).Where(f => f.IsSelected);
            // When any selected entry has an empty Value, the last selected entry is dropped and a
            // new selected entry with an empty Value is appended. For example, with Oak and an
            // empty value selected, Take(1) keeps Oak and the append restores the empty entry.
            if (allListOfColumnValues.Where(f => f.Value.Equals(String.Empty)).Any())
            {
                allListOfColumnValues = allListOfColumnValues.Take(allListOfColumnValues.Count() - 1).Append(new EnvColumnValue { IsSelected = true, Value = String.Empty });
            }
            // Only the Value strings go to SetColumnFilter. The lazy query is evaluated here, and
            // the result becomes the DataView's whole RowFilter.
            dataView.RowFilter = columnHeaderData.ParentSource.TableFilter.SetColumnFilter(currentColumnName, allListOfColumnValues.Select(f => f.Value));


            // Update the other filter ToggleButton Content
            var allColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();
            // As in filter_Unchecked, each header's value list is recomputed from the filtered
            // view.
            foreach (var item in allColumnHeaders)
            {
                var columnName = (item.Column as DataGridBoundColumn)?.SortMemberPath;
                var colHeader = item.FindChild<GridColumnHeader>();
                if (colHeader != null)
                {
                    if (colHeader.DataContext is EnvColumnHeaderData data)
                    {
                        data.UpdateAllFilterColumnValues(columnName, dataView);
                    }
                }
            }
        }
        /// <summary>
        /// A close that did not come from an apply unchecks the filter toggle. After an apply the
        /// toggle stays checked, and the flag is cleared for the next opening.
        /// </summary>
        private void filterPopup_Closed(object sender, EventArgs e)
        {
            if (!_popupClicked)
            {
                FilterToggle.IsChecked = false;
            }
            else
            {
                _popupClicked = false;
            }

        }

        /// <summary>
        /// Closing here reaches filterPopup_Closed with the flag false, so cancelling also unchecks
        /// the filter toggle.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            FilterPopup.IsOpen = false;
        }

        /// <summary>
        /// Opens the popup only when the click left the toggle checked and the popup is not already
        /// open. A click that unchecks the toggle does not touch the popup.
        /// </summary>
        private void filterToggle_Click(object sender, RoutedEventArgs e)
        {
            if (FilterToggle.IsChecked == true && !FilterPopup.IsOpen)
                FilterPopup.IsOpen = true;

        }

        /// <summary>
        /// Handles a change of the parameter chosen in a column header. It checks the new
        /// parameter's Id against the parameters selected in the other column headers.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (sender is not ComboBox header)
                return;
            if (header.DataContext is not EnvColumnHeaderData columnHeaderData)
                return;

            // The first selection change after a reload only clears FirstAfterReload. Values set
            // by the reload are therefore neither checked against other columns nor shown to the
            // user.
            if (!columnHeaderData.FirstAfterReload)
            {
                // Only an added EnvPlantingParameter with a non-null Id is checked, so choosing an
                // entry without an Id skips all checks.
                if (e.AddedItems.Count > 0
                && e.AddedItems[0] is EnvPlantingParameter currentSelectedItem
                && currentSelectedItem.Id != null)
                {
                    // found stays true unless the user refuses to take the parameter from another
                    // column. It decides whether the measurable-spec popup below may open.
                    var found = true;
                    var id = currentSelectedItem.Id;
                    if (header != null)
                    {
                        var currentHeader = header.FindParent<DataGridColumnHeader>();
                        if (currentHeader != null)
                        {
                            var currentColumn = currentHeader.Column;
                            if (currentColumn != null)
                            {
                                var currentColumnName = (currentColumn as DataGridBoundColumn)?.SortMemberPath;
                                var dataGrid = header.FindParent<DataGrid>();
                                var allColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();
                                foreach (var item in allColumnHeaders)
                                {
                                    if (item.Column != null)
                                    {
                                        var columnName = (item.Column as DataGridBoundColumn)?.SortMemberPath;
                                        // Columns are matched by SortMemberPath, so the header
                                        // holding this combo box is skipped.
                                        if (!columnName.Equals(currentColumnName))
                                        {
                                            var colHeader = item.FindChild<GridColumnHeader>();
                                            if (colHeader != null)
                                            {
                                                var data = colHeader.DataContext as EnvColumnHeaderData;
                                                if (data != null)
                                                {
                                                    if (data.SelectedParameter != null)
                                                    {
                                                        if (data.SelectedParameter.Id != null)
                                                        {
                                                            // A match means another visible column already uses
                                                            // this parameter, and the user decides whether to
                                                            // move it here.
                                                            if (data.SelectedParameter.Id.Equals(id))
                                                            {
                                                                TaskDialog mainDialog = new TaskDialog(LocalizationHelper.Localize("Parameter already used"));
                                                                mainDialog.MainInstruction = LocalizationHelper.Localize("This parameter is already used by another column. Choosing it would remove the parameter from that colum to remain unique.");
                                                                mainDialog.AllowCancellation = true;
                                                                mainDialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;

                                                                TaskDialogResult tResult = mainDialog.Show();
                                                                // Yes gives the other column the first parameter
                                                                // whose Id is null, and this column keeps the new
                                                                // choice.
                                                                if (tResult == TaskDialogResult.Yes)
                                                                {
                                                                    // change parameter to None
                                                                    data.SelectedParameter = columnHeaderData.Parameters.Where(f => f.Id == null).FirstOrDefault();

                                                                }
                                                                else
                                                                {
                                                                    // No puts this column back to the previously
                                                                    // selected item, or to the first parameter without
                                                                    // an Id when nothing was removed, and blocks the
                                                                    // popup below.
                                                                    found = false;
                                                                    // bring the editable parameter back to selected item
                                                                    if (e.RemovedItems.Count > 0)
                                                                        columnHeaderData.SelectedParameter = e.RemovedItems[0] as EnvPlantingParameter;
                                                                    else
                                                                        columnHeaderData.SelectedParameter = columnHeaderData.Parameters.Where(f => f.Id == null).FirstOrDefault();
                                                                }
                                                                // Only the first matching column is handled. The
                                                                // scan stops here.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (found)
                                {
                                    // When the parameter is kept and Revit's
                                    // UnitUtils.IsMeasurableSpec reports its data type as
                                    // measurable, the enclosing PlantDatabaseView is asked to
                                    // start its popup.
                                    if (currentSelectedItem.ParameterDataType != null
                                    && UnitUtils.IsMeasurableSpec(currentSelectedItem.ParameterDataType))
                                        if (PlantingFamilyManager.Common.VisualTreeHelperExtensions.FindParent<PlantDatabaseView>(dataGrid) is PlantDatabaseView plantDatabaseView)
                                            plantDatabaseView.InitiatePopup();
                                }
                            }
                        }
                    }
                }

            }
            else
            {
                // Clearing the flag here means only one selection change per reload is exempt from
                // the checks.
                columnHeaderData.FirstAfterReload = false;
            }

        }
    }
}
