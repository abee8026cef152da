/*
 * Acts as the header control of one DataGrid column whose ItemsSource is a DataView, and handles
 * sorting, value filtering and parameter choice for that column. The sort toggles write or clear
 * DataView.Sort for the column's SortMemberPath. The filter popup sends the chosen values to the
 * shared TableFilter of the header data's ParentSource, assigns the returned expression to
 * RowFilter, and then rebuilds the value list of every visible header. The parameter combo box
 * blocks one Revit parameter ElementId from being used by two columns, asking the user through a
 * TaskDialog. For measurable parameters it then opens the window's popup. The IsListBoxOpen flag
 * links ApplyFilter_Click with the popup's Closed handler.
 */
namespace ImportList.UI.Views.DataBaseView.Headers;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels;
using ImportList.UI.Views.Windows;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ComboBox = System.Windows.Controls.ComboBox; // the host's Autodesk.Revit.UI has a ComboBox too

/// <summary>
/// Interaction logic for GridColumnHeader.xaml
/// </summary>
public partial class GridColumnHeader : UserControl
{
    #region Public Fields

    /// <summary>
    /// Backing store for ImportListCurrentColumn. It is registered without metadata, so its default
    /// value is null.
    /// </summary>
    public static readonly DependencyProperty ImportListCurrentColumnProperty = DependencyProperty.Register("ImportListCurrentColumn", typeof(DataGridColumn), typeof(GridColumnHeader));
    /// <summary>
    /// Set by ApplyFilter_Click just before it closes the popup. ColumnFilter_Popup_Closed reads
    /// this flag and resets it, so closing after Apply keeps FilterToggle checked, while closing
    /// the popup any other way unchecks FilterToggle.
    /// </summary>
    private bool IsListBoxOpen = false;
    #endregion

    #region Public Constructors

    public GridColumnHeader()
    {
        this.InitializeComponent();
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// CLR wrapper for the dependency property. The handlers below find their column by walking up
    /// the visual tree with FindParent, not through this property.
    /// </summary>
    public DataGridColumn ImportListCurrentColumn
    {
        get
        {
            var result = (DataGridColumn)this.GetValue(ImportListCurrentColumnProperty);
            return result;
        }
        set
        {
            this.SetValue(ImportListCurrentColumnProperty, value);
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Sorts the whole DataView ascending by this column's SortMemberPath. It first clears any
    /// checked sort toggle in other headers, so only one sort state shows at a time.
    /// </summary>
    private void SortAscending_Checked(object sender, RoutedEventArgs e)
    {
        // The column is taken from the DataGridColumnHeader that is a visual ancestor of the
        // toggle. If the sender is not a ToggleButton, or it has no such ancestor, nothing
        // happens.
        ToggleButton? sortAscendingToggle = sender as ToggleButton;
        if (sortAscendingToggle != null)
        {
            var columnHeader = sortAscendingToggle.FindParent<DataGridColumnHeader>();
            if (columnHeader != null)
            {
                var dataGridColumn = columnHeader.Column;
                if (dataGridColumn != null)
                {
                    // Get the sorting member
                    string sortMemberPath = (dataGridColumn as DataGridBoundColumn)?.SortMemberPath;
                    // Before sorting, uncheck the sort buttons of the other columns
                    DataGrid dataGrid = sortAscendingToggle.FindParent<DataGrid>();
                    // Columns that are not DataGridBoundColumn, or that have a null
                    // SortMemberPath, are skipped. The other header's toggle is looked up by the
                    // name "SortToggle".
                    foreach (DataGridColumn gridColumn in dataGrid.Columns)
                    {
                        // Get current element
                        string currentSortMemberPath = (gridColumn as DataGridBoundColumn)?.SortMemberPath;
                        // If it is not current element
                        if (currentSortMemberPath != null && !currentSortMemberPath.Equals(sortMemberPath))
                        {
                            DataGridColumnHeader columnHeader1 = gridColumn.GetHeader(dataGrid);
                            if (columnHeader1 != null)
                            {
                                ToggleButton? sortDescendingToggleButton = columnHeader1.FindChild<ToggleButton>("SortToggle");
                                if (sortDescendingToggleButton != null)
                                {
                                    if (sortDescendingToggleButton.IsChecked.Value)
                                    {
                                        // Setting IsChecked to false raises that toggle's
                                        // Unchecked event. The sort below is applied only after
                                        // this loop, so a handler that clears Sort during the loop
                                        // cannot undo the new sort.
                                        sortDescendingToggleButton.IsChecked = false;
                                    }
                                }

                            }
                        }
                    }
                    // Do ascending sorting
                    DataView dataView = dataGrid.ItemsSource as DataView;
                    if (dataView is not null)
                    {
                        // Uses DataView sort syntax. For example, a SortMemberPath of "Name" gives
                        // the Sort string "Name ASC".
                        dataView.Sort = $"{sortMemberPath} ASC";
                    }

                }
            }
        }
    }

    /// <summary>
    /// Clears the whole DataView.Sort rather than only this column's part, because the Checked
    /// handler lets only one column's sort be active at a time.
    /// </summary>
    private void SortAscending_Unchecked(object sender, RoutedEventArgs e)
    {
        ToggleButton? sortAscendingToggle = sender as ToggleButton;
        if (sortAscendingToggle != null)
        {
            var columnHeader = sortAscendingToggle.FindParent<DataGridColumnHeader>();
            if (columnHeader != null)
            {
                var dataGridColumn = columnHeader.Column;
                if (dataGridColumn != null)
                {
                    // Get the sorting member
                    string sortMemberPath = (dataGridColumn as DataGridBoundColumn)?.SortMemberPath;
                    // Clear sorting
                    DataGrid dataGrid = sortAscendingToggle.FindParent<DataGrid>();

                    DataView dataView = dataGrid.ItemsSource as DataView;
                    if (dataView is not null)
                    {
                        // An empty Sort string drops the sort order, so the rows fall back to the
                        // view's default order.
                        dataView.Sort = "";
                    }

                }
            }
        }
    }

    /// <summary>
    /// Removes this column's filter. It passes null as the value list for the column to the shared
    /// TableFilter and uses the returned expression as the new RowFilter. It then rebuilds every
    /// header's value list from the re-filtered view.
    /// </summary>
    private void RemoveFilter_Unchecked(object sender, RoutedEventArgs e)
    {
        ToggleButton? filterToggle = sender as ToggleButton;
        if (filterToggle != null)
        {
            if (this.DataContext is EnvColumnHeaderData environmentHeaderData)
            {
                var dataGridColumnHeader = filterToggle.FindParent<DataGridColumnHeader>();
                if (dataGridColumnHeader != null)
                {
                    var dataGridColumn = dataGridColumnHeader.Column;
                    if (dataGridColumn != null)
                    {
                        // Get the sorting member
                        string sortMemberPath = (dataGridColumn as DataGridBoundColumn)?.SortMemberPath;

                        DataGrid dataGrid = filterToggle.FindParent<DataGrid>();

                        DataView dataView = dataGrid.ItemsSource as DataView;
                        if (dataView is not null)
                        {
                            // The TableFilter comes from the header data's ParentSource, not from
                            // a field of this control. This is why every header's filter changes
                            // meet in the one RowFilter string.
                            dataView.RowFilter = environmentHeaderData.ParentSource.TableFilter.SetColumnFilter(sortMemberPath, null);

                            // Every header control found in the grid gets
                            // UpdateAllFilterColumnValues with its own SortMemberPath and the same
                            // DataView, so each value list is rebuilt from the rows the new
                            // RowFilter leaves.
                            var columnHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(dataGrid);
                            foreach (DataGridColumnHeader dataGridColumnHeaderItem in columnHeaders)
                            {
                                string currentSortMemberPath = (dataGridColumnHeaderItem.Column as DataGridBoundColumn)?.SortMemberPath;
                                GridColumnHeader gr = dataGridColumnHeaderItem.FindChild<GridColumnHeader>();
                                if (gr != null)
                                {
                                    if (gr.DataContext is EnvColumnHeaderData data1)
                                    {
                                        data1.UpdateAllFilterColumnValues(currentSortMemberPath, dataView);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the filter popup when FilterToggle becomes checked. It does nothing if the popup is
    /// already open.
    /// </summary>
    private void FilterColumn_Checked(object sender, RoutedEventArgs e)
    {
        if (FilterToggle.IsChecked.GetValueOrDefault() && !FilterPopup.IsOpen)
        {
            FilterPopup.IsOpen = true;
        }
    }

    /// <summary>
    /// If the flag is not set, the popup was closed without Apply, so FilterToggle is unchecked. If
    /// the flag is set, it is only consumed, which leaves the toggle checked to show the active
    /// filter.
    /// </summary>
    private void ColumnFilter_Popup_Closed(object? sender, EventArgs e)
    {
        if (!IsListBoxOpen)
        {
            FilterToggle.IsChecked = false;
        }
        else
        {
            IsListBoxOpen = false;
        }
    }

    private void ApplyFilter_Click(object sender, RoutedEventArgs e)
    {
        // The flag must be set before IsOpen is set to false, because closing the popup raises the
        // Closed handler that reads it.
        IsListBoxOpen = true;

        FilterPopup.IsOpen = false;
        if (this.DataContext is EnvColumnHeaderData environmentHeaderData)
        {
            var dataGridColumnHeader = this.FindParent<DataGridColumnHeader>();
            if (dataGridColumnHeader != null)
            {
                var dataGridColumn = dataGridColumnHeader.Column;
                if (dataGridColumn != null)
                {
                    // Get the sorting member
                    string sortMemberPath = (dataGridColumn as DataGridBoundColumn)?.SortMemberPath;

                    DataGrid dataGrid = this.FindParent<DataGrid>();

                    DataView dataView = dataGrid.ItemsSource as DataView;
                    if (dataView is not null)
                    {
                        // Skip(1) leaves out the first entry of ListOfColumnValues. Of the
                        // remaining entries, only the selected ones become filter values.
                        var values = environmentHeaderData.ListOfColumnValues.Skip(1).Where(x => x.IsSelected);
                        if (values.Where(x => x.IsSelected) is var selectedValues && selectedValues.Any())
                        {
                            // When any value is selected, an empty-string value is added after the
                            // selected entries, so the filter also matches empty cells. With A, B
                            // and C selected, the filter values are A, B, C and "".
                            values = values.Append(new EnvColumnValue { IsSelected = true, Value = string.Empty });
                        }
                        // Only the Value strings are passed. If nothing is selected, an empty
                        // sequence is passed here, unlike the null that RemoveFilter_Unchecked
                        // passes.
                        dataView.RowFilter = environmentHeaderData.ParentSource.TableFilter.SetColumnFilter(sortMemberPath, values.Select(x => x.Value));

                        // This is the same refresh as in RemoveFilter_Unchecked, so the value
                        // lists of all columns match the new filter.
                        var columnHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(dataGrid);
                        foreach (DataGridColumnHeader dataGridColumnHeaderItem in columnHeaders)
                        {
                            string currentSortMemberPath = (dataGridColumnHeaderItem.Column as DataGridBoundColumn)?.SortMemberPath;
                            GridColumnHeader gr = dataGridColumnHeaderItem.FindChild<GridColumnHeader>();
                            if (gr != null)
                            {
                                if (gr.DataContext is EnvColumnHeaderData data1)
                                {
                                    data1.UpdateAllFilterColumnValues(currentSortMemberPath, dataView);
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Only closes the popup. IsListBoxOpen is false here, so the Closed handler unchecks
    /// FilterToggle, and that raises the toggle's Unchecked event.
    /// </summary>
    private void ClearFilter_Button_Click(object sender, RoutedEventArgs e)
    {
        FilterPopup.IsOpen = false;
    }

    /// <summary>
    /// Handles a new parameter being chosen in this column's combo box. It checks the other headers
    /// for the same ElementId, resolves a clash through a Yes/No dialog, and may then open the
    /// window's popup.
    /// </summary>
    private void ItemSelectionsChange__OnLoaded(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox comboBox)
        {
            if (comboBox.DataContext is EnvColumnHeaderData dataModel)
            {
                // The first selection change after a reload only clears FirstAfterReload in the
                // else branch. That change gets no duplicate check and no popup.
                if (!dataModel.FirstAfterReload)
                {
                    if (e.AddedItems.Count > 0)
                    {
                        if (e.AddedItems[0] is EnvPlantingParameter currentParameter)
                        {
                            if (currentParameter.Id != null)
                            {
                                // Stays true unless the user answers anything other than Yes. In
                                // that case this column is reverted and the popup step below is
                                // skipped.
                                bool redoStep = true;
                                ElementId elementId = currentParameter.Id;
                                if (comboBox is not null)
                                {
                                    // we have to iterate over all the data models to see if we used it yet, otherwise show message
                                    var columnHeader = comboBox.FindParent<DataGridColumnHeader>();
                                    if (columnHeader != null)
                                    {
                                        var dataGridColumn = columnHeader.Column;
                                        if (dataGridColumn != null)
                                        {
                                            // Get the sorting member
                                            string currentSortMemberPath = (dataGridColumn as DataGridBoundColumn)?.SortMemberPath;
                                            // Check the other columns for the same parameter
                                            DataGrid dataGrid = comboBox.FindParent<DataGrid>();
                                            var columnHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(dataGrid);
                                            // Every header with a different SortMemberPath is
                                            // compared. The comparison calls Equals on each
                                            // header's SortMemberPath.
                                            foreach (DataGridColumnHeader dataGridColumnHeader in columnHeaders)
                                            {
                                                if (dataGridColumnHeader.Column != null)
                                                {
                                                    // Get current element
                                                    string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                                                    // If it is not current element
                                                    if (!sortMemberPath.Equals(currentSortMemberPath))
                                                    {
                                                        // Get the header control
                                                        GridColumnHeader gridColumnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();
                                                        if (gridColumnHeader is not null)
                                                        {
                                                            // Get its DataContext
                                                            if (gridColumnHeader.DataContext is EnvColumnHeaderData dataModel1)
                                                            {
                                                                if (dataModel1.SelectedParameter != null)
                                                                {
                                                                    if (dataModel1.SelectedParameter.Id != null)
                                                                    {
                                                                        // A clash needs equal ElementIds that are also not
                                                                        // InvalidElementId, so any number of columns can
                                                                        // hold the invalid id at the same time.
                                                                        if (((ElementId)dataModel1.SelectedParameter.Id).Equals(elementId) && !((ElementId)dataModel1.SelectedParameter.Id).Equals(ElementId.InvalidElementId))
                                                                        {
                                                                            // This parameter is already selected in another column
                                                                            // Get parent window
                                                                            var importListWindow = dataGridColumnHeader.FindParent<ImportListWindow>();
                                                                            // The window is disabled while the modal TaskDialog
                                                                            // is shown and enabled again after it returns,
                                                                            // whatever the answer.
                                                                            GeneralDatabaseViewModel viewModel = (GeneralDatabaseViewModel)importListWindow.DataContext;

                                                                            if (viewModel is not null)
                                                                            {
                                                                                viewModel.IsEnabledWindow(false);
                                                                            }

                                                                            TaskDialog taskDialog = new TaskDialog(Localizer.Translate("ImportList.DialogWindow.Title.ParameterValidationFailed"));
                                                                            taskDialog.MainContent = Localizer.Translate("ImportList.DialogWindow.Text.ParameterValidationFailed");
                                                                            taskDialog.AllowCancellation = true;
                                                                            // Any result other than Yes, including a cancelled
                                                                            // dialog since AllowCancellation is true, takes the
                                                                            // else branch.
                                                                            taskDialog.CommonButtons = TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes;
                                                                            taskDialog.TitleAutoPrefix = false;
                                                                            TaskDialogResult result = taskDialog.Show();
                                                                            if (viewModel is not null)
                                                                            {
                                                                                viewModel.IsEnabledWindow(true);
                                                                            }

                                                                            if (result.Equals(TaskDialogResult.Yes))
                                                                            {
                                                                                // Reset the other column to the first parameter with an id
                                                                                dataModel1.SelectedParameter = dataModel.Parameters.FirstOrDefault(x => x.Id != null);
                                                                            }
                                                                            else
                                                                            {
                                                                                // On No, this column goes back to the item it held
                                                                                // before, taken from RemovedItems. If there was
                                                                                // none, it goes to the first parameter whose Id is
                                                                                // null.
                                                                                redoStep = false;
                                                                                // Get the previous info, because don't select the first, but add the previous selected item
                                                                                if (e.RemovedItems.Count > 0)
                                                                                {
                                                                                    dataModel.SelectedParameter = e.RemovedItems[0] as EnvPlantingParameter;
                                                                                }
                                                                                else
                                                                                {
                                                                                    dataModel.SelectedParameter = dataModel.Parameters.FirstOrDefault(x => x.Id == null);
                                                                                }
                                                                            }
                                                                            // Stops at the first clashing column, so at most one
                                                                            // dialog is shown for each selection.
                                                                            break;

                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The popup is opened only when the choice was kept,
                                            // the parameter is not a CoordinateParameter, it has a
                                            // ParameterDataType, and UnitUtils reports that data
                                            // type as a measurable spec.
                                            if (redoStep)
                                            {
                                                if (!currentParameter.EnvParameterType.Equals(EnvParameterType.CoordinateParameter))
                                                {
                                                    if (currentParameter.ParameterDataType != null)
                                                    {
                                                        // Only initialize popups if it's measurable
                                                        if (UnitUtils.IsMeasurableSpec(currentParameter.ParameterDataType))
                                                        {
                                                            var importListWindow = dataGrid.FindParent<ImportListWindow>();
                                                            // If the grid is not inside an ImportListWindow, the
                                                            // handler returns without opening a popup.
                                                            if (importListWindow is null)
                                                            {
                                                                return;
                                                            }

                                                            importListWindow.InitiatePopup();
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
                }
                else
                {
                    // Consumes the reload flag, so the next selection change goes through the full
                    // check.
                    dataModel.FirstAfterReload = false;
                }

            }
        }
    }

    #endregion

}
