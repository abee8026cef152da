/*
 * Hosts the Revit import list: a data grid over a DataView whose first table column holds a
 * boolean tick and whose second receives an integer order number, plus a grouped family combo box
 * and an options popup. ViewDataModel must be assigned before the window loads, because
 * Window_Loaded makes it the DataContext and reads its selected source. Ticking a row's box marks
 * that row and every row above it, unticking clears it and every row below, and both push the
 * changed view back into each column header's filter values. The popup's toggles enable filters,
 * hide inactive columns or mark columns active by walking the generated column headers and their
 * EnvColumnHeaderData. Closing can be blocked through AllowClosingWindow; otherwise it cancels the
 * controller's run and stores the window position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GroupedCmbForRevitFamilies;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.Headers;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels;
using MultiLan;
using ColorConverter = System.Windows.Media.ColorConverter;
using Color = System.Windows.Media.Color;
using DataGridRow = System.Windows.Controls.DataGridRow;
using DataGridColumnHeader = System.Windows.Controls.Primitives.DataGridColumnHeader;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using TextBox = System.Windows.Controls.TextBox;
using Window = System.Windows.Window;

namespace ImportList.UI.Views.Windows
{
    /// <summary>
    /// Interaction logic for ImportListWindow.xaml
    /// </summary>
    public partial class ImportListWindow : Window
    {
        /// <summary>
        /// Win32 index passed to GetWindowLong/SetWindowLong to read and write the window style
        /// bits.
        /// </summary>
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Style bits for the title bar maximize and minimize boxes, cleared together by
        /// HideMinimizeAndMaximizeButtons.
        /// </summary>
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// Native handle captured in Window_SourceInitialized; it stays IntPtr.Zero until then, and
        /// the style change is skipped while it does.
        /// </summary>
        private IntPtr _windowHandle;

        //UI Components
        public System.Windows.Controls.ComboBox familiesCombobox;

        /// <summary>
        /// When false, Window_Closing cancels every close request, including the one from the
        /// Cancel button.
        /// </summary>
        public bool AllowClosingWindow = true;

        /// <summary>
        /// The data model of the window
        /// </summary>
        public GeneralDatabaseViewModel ViewDataModel = null;

        /// <summary>
        /// InitializeComponent has to run first so the named XAML elements exist before the title,
        /// icon and placement are set.
        /// </summary>
        public ImportListWindow(UIApplication uiapp)
        {
            InitializeComponent();

            Title = Localizer.Translate("ImportList_Header");

            ChangeIcon();

            // Positions the window through the shared WindowPlacement helper, using the Revit
            // application it was given.
            WindowPlacement.PlaceWindow(uiapp, this, true);
        }

        #region DP
        /// <summary>
        /// Attached to each DataGridRow and holding its one-based display number, set on load and
        /// cleared on unload. The registered name comes from nameof on the field itself, so it ends
        /// in "Property". The default is 0.
        /// </summary>
        public static readonly DependencyProperty ImportListDataGridRowItemIndexProperty =
        DependencyProperty.RegisterAttached
        (
            nameof(ImportListDataGridRowItemIndexProperty),
            typeof(int),
            typeof(DataGridRow),
            new PropertyMetadata(0)
        );
        #endregion DP
        #region UI


        /// <summary>
        /// Builds the grouped family picker inside comboHostGrid and keeps its ComboBox in
        /// familiesCombobox so selection changes reach the view model.
        /// </summary>
        public void CreateFamiliesCombobox(List<FamilySymbol> familySymbols)
        {
            // A null or empty list leaves no combo box and leaves familiesCombobox as it was.
            if(!CollectionHelper.IsNotNullOrEmpty(familySymbols)) return;

            // The first symbol's document is passed for the whole list, so every symbol is
            // expected to come from that same document.
            GroupedRevitCmb groupedRevitComboBox = new GroupedRevitCmb
            (
                comboHostGrid, 
                familySymbols.First().Document, 
                familySymbols.Select(symb => symb.Id).ToList()
            );

            familiesCombobox = groupedRevitComboBox.GetCmbFromControl();

            // When the grouped control yields no ComboBox, the height and the selection handler
            // are skipped and nothing else reacts.
            if(familiesCombobox != null) 
            {
                familiesCombobox.Height = 60;
                
                familiesCombobox.SelectionChanged += familiesCombobox_SelectionChanged;
            }
        }

        /// <summary>
        /// Uses the icon configured in ResourceConfigurator and falls back to an image packed in
        /// the running assembly only when none is set.
        /// </summary>
        private void ChangeIcon()
        {
            Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
                // The pack URI is built from the executing assembly's name; any failure to build
                // or load it is swallowed, and the window is left with no icon.
                try
                {
                    var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

                    Icon = new System.Windows.Media.Imaging.BitmapImage
                        (new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Images/LORRIREN.ico.png"));
                }
                catch { }
            }
        }

        /// <summary>
        /// Gives callers the options popup typed as a plain FrameworkElement.
        /// </summary>
        public FrameworkElement GetPopupElement()
        {
            FrameworkElement element = optionsPopup;
            return element;
        }

        /// <summary>
        /// SourceInitialized is the earliest point at which the WPF window has a native handle.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            _windowHandle = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// Reads the current style, masks out both box bits and writes it back; every other style
        /// bit stays as it was. Calling it before SourceInitialized does nothing.
        /// </summary>
        protected void HideMinimizeAndMaximizeButtons()
        {
            if (_windowHandle != IntPtr.Zero)
            {
                WindowPlacement.SetWindowLong(_windowHandle, GWL_STYLE, WindowPlacement.GetWindowLong(_windowHandle, GWL_STYLE) & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
        }

        /// <summary>
        /// Sets up the initial Apply button state and the selection label from the items already
        /// selected in the source.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Bindings and the handlers below read the view model through DataContext, so it has
            // to be set here, before any selection event comes in.
            this.DataContext = ViewDataModel;

            // Without a selected source there is nothing to apply, so Apply is disabled and the
            // label shows the empty text.
            if(ViewDataModel.SelectedDatabaseSource != null)
            {
                if(!ViewDataModel.SelectedDatabaseSource.SelectedItems.Any())
                {
                    ViewDataModel.IsApplyEnabled = false;
                    ViewDataModel.SelectedRowsText = Localizer.Translate("ImportList_NoneSelectedRow");
                }
                else
                {
                    ViewDataModel.IsApplyEnabled = true;

                    // One selected item uses the singular label key and two or more use the plural
                    // one; SelectionChanged applies the same rule later.
                    if(ViewDataModel.SelectedDatabaseSource.SelectedItems.Count == 1)
                    {
                        ViewDataModel.SelectedRowsText = Localizer.Translate("ImportList_SelectedRow");
                    }
                    else
                    {
                        ViewDataModel.SelectedRowsText = Localizer.Translate("ImportList_SelectedRow2");
                    }
                }
            }
            else
            {
                ViewDataModel.SelectedRowsText = Localizer.Translate("ImportList_NoneSelectedRow");
                ViewDataModel.IsApplyEnabled = false;
            }
        }

        /// <summary>
        /// Runs each time the grid realizes a row container, including recycled ones, so the number
        /// and colours must be set again on every call from the row's current data.
        /// </summary>
        private void DataGridCellViewData_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows 1.
            e.Row.SetValue(ImportListDataGridRowItemIndexProperty, e.Row.GetIndex() + 1);
            DataRowView row = e.Row.Item as DataRowView;

            // Table column 0 is the tick flag, and rows that are ticked get the highlight colours.
            // The cast expects a DataRowView item with a boolean in that column.
            bool selected = (bool)row.Row[0];

            if (selected)
            {
                Color changedRowBackGroundColor  = (Color)ColorConverter.ConvertFromString("#FF2F4869");
                Color changedRowForeGroundColor = (Color)ColorConverter.ConvertFromString("#FF6BB6FF");  

                e.Row.Background = new SolidColorBrush(changedRowBackGroundColor);
                e.Row.Foreground = new SolidColorBrush(changedRowForeGroundColor);
            }
            else
            {
                e.Row.Background = System.Windows.Media.Brushes.White;
                e.Row.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// Clears the row number so a recycled container gets a fresh value on its next load.
        /// </summary>
        private void DataGridCellViewData_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.ClearValue(ImportListDataGridRowItemIndexProperty);
        }

        /// <summary>
        /// Lays out the grid so its generated header elements exist before the view model sets up
        /// the column headers, then lays out again so the result is shown.
        /// </summary>
        private void DataGridCellViewData_AutoGeneratedColumns(object sender, EventArgs e)
        {
            dataGrid?.UpdateLayout();
            ViewDataModel?.InitializeColumnHeaders(false);
            dataGrid?.UpdateLayout();
        }

        /// <summary>
        /// Size and location changes both reopen the popup so it is placed again relative to the
        /// moved window.
        /// </summary>
        private void ImportListWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshPopup();
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            RefreshPopup();
        }

        /// <summary>
        /// Shapes each column generated from the table according to the type of its data.
        /// </summary>
        private void DataGridCellViewData_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The boolean tick column stays editable, takes its header and cell styles from the
            // window resources and has a fixed width of 25.
            if (e.PropertyType == typeof(bool))
            {
                e.Column.IsReadOnly = false;

                var checkBoxColumn = e.Column as DataGridCheckBoxColumn;

                checkBoxColumn.HeaderTemplate = (System.Windows.DataTemplate)this.Resources["DataRowCheckBoxHeaderControlTemplate"];
                checkBoxColumn.ElementStyle = (Style)this.Resources["DataRowCheckBoxContentElementStyle"];
                checkBoxColumn.EditingElementStyle = (Style)this.Resources["DataRowCheckBoxContentEditingElementStyle"];

                checkBoxColumn.MinWidth = 25;
                checkBoxColumn.MaxWidth = 25;
            }
            else if (e.PropertyType == typeof(int))
            {
                // Integer columns, such as the order number set when rows are ticked, are not
                // added to the grid.
                e.Cancel = true;
            }
            else
            {
                // Every other column is read-only and 200 units wide.
                e.Column.Width = 200d;
                e.Column.IsReadOnly = true;
            }
        }
        /// <summary>
        /// Only display indexes above 1 are data columns. The edited value is passed to the header
        /// filter as an update from the old value to the new one, and only for rows that are not
        /// ticked. The old value is read by the column's sort member path because the int column
        /// is not displayed, so display index and table column index differ.
        /// </summary>
        private void DataGridCellViewData_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.Column.DisplayIndex > 1)
            {
                // The sort member path is the bound table column name, used below to read the
                // value still stored in the row.
                string sortMemberPath = (e.Column as DataGridBoundColumn)?.SortMemberPath;
                var header = e.Column.GetHeader(sender as DataGrid);

                if (header != null)
                {
                    // The custom GridColumnHeader sits inside the header's visual tree, and its
                    // DataContext holds that column's filter data.
                    var columnHeader = header.FindChild<GridColumnHeader>();

                    if (columnHeader != null)
                    {
                        var envColumnHeaderData = columnHeader.DataContext as EnvColumnHeaderData;

                        if (envColumnHeaderData != null)
                        {
                            var rowData = e.Row.Item as DataRowView;

                            if (rowData != null)
                            {
                                // Reads the tick flag by its constant column name instead of by
                                // position.
                                var isRowSelected = Convert.ToBoolean(rowData.Row[AppConstants.SelectedColumnName]);

                                if (!isRowSelected)
                                {
                                    // CellEditEnding fires before the edit is committed, so the
                                    // row still holds the value from before the edit.
                                    string specificDataFilterValue = rowData.Row[sortMemberPath].ToString();
                                    envColumnHeaderData.UpdateSpecificFilterColumnValue(specificDataFilterValue, ((TextBox)e.EditingElement).Text);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the grid's selection into SelectedDatabaseSource.SelectedItems and then updates
        /// the Apply button and the label to match.
        /// </summary>
        private void ImportListDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = sender as System.Windows.Controls.DataGrid;
            if(grid != null) 
            {
                var dataContex = this.DataContext as GeneralDatabaseViewModel;
                if (dataContex != null) 
                { 
                    // Removals are handled before additions so a row that is deselected and
                    // reselected in one event ends up in the list.
                    foreach (var item in e.RemovedItems)
                    {
                        var selectedRow = item as DataRowView;

                        if (selectedRow != null)
                        {
                            // Items that are not DataRowView, such as the grid's new-item
                            // placeholder, are skipped in both loops.
                            dataContex.SelectedDatabaseSource.SelectedItems.Remove(selectedRow);
                        }
                    }
                    foreach (var item in e.AddedItems)
                    {
                        var selectedRow = item as DataRowView;

                        if (selectedRow != null)
                        {
                            dataContex.SelectedDatabaseSource.SelectedItems.Add(selectedRow);
                        }
                    }

                    // Same rule as Window_Loaded: no items disables Apply, one uses the singular
                    // label key, and more use the plural one.
                    if (dataContex.SelectedDatabaseSource.SelectedItems.Any())
                    {
                        ViewDataModel.IsApplyEnabled = true;

                        if (ViewDataModel.SelectedDatabaseSource.SelectedItems.Count == 1)
                        {
                            ViewDataModel.SelectedRowsText = Localizer.Translate("ImportList_SelectedRow");
                        }
                        else
                        {
                            ViewDataModel.SelectedRowsText = Localizer.Translate("ImportList_SelectedRow2");
                        }
                    }
                    else
                    {
                        ViewDataModel.IsApplyEnabled = false;
                        ViewDataModel.SelectedRowsText = Localizer.Translate("ImportList_NoneSelectedRow");
                    }
                }
            }
        }

        /// <summary>
        /// Handles every close path, including Cancel_Click, which simply calls Close.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A blocked close returns before anything else, so the popup, the controller and the
            // saved position are left untouched.
            if(!AllowClosingWindow)
            {
                e.Cancel = true;
                return;
            }

            // Drops the popup's open state so the popup does not remain after the window is gone.
            if(ViewDataModel != null)
                ViewDataModel.OpenPopup = false;

            // The controller is told to cancel and finish only when this run was not started from
            // the topography tools; an unset Starter counts as not started from them.
            if (ImportListController.Instance != null && !(ImportListController.Instance.Starter?.IsStartedFromTopographyTools ?? false))
            {
                ImportListController.Instance.uiAction = UIAction.Cancel;
                ImportListController.Instance?.Finish();
            }

            // Left and Top are truncated to whole numbers and stored in WindowPlacement's saved
            // fields.
            WindowPlacement.SavedLeft = (int)Left;
            WindowPlacement.SavedTop = (int)Top;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Ticking a row's box ticks every row from the top of the view down to that row and
        /// numbers them in order.
        /// </summary>
        private void AutoSelectRows_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.CheckBox checkBox)
            {
                // The checkbox lives inside a row template, so its row is found by walking up the
                // visual tree.
                var row = checkBox.FindParent<DataGridRow>();

                int rowIndex = row.GetIndex();
                // Colours the realized containers upward from the ticked row and stops at the
                // first one that has not been generated. Rows scrolled out of view get their
                // colours from LoadingRow when they are realized.
                for (int i = rowIndex; i >= 0; i--)
                {
                    DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (dataGridRow != null)
                    {
                        Color changedRowBackGroundColor = (Color)ColorConverter.ConvertFromString("#FF2F4869");
                        Color changedRowForeGroundColor = (Color)ColorConverter.ConvertFromString("#FF6BB6FF");

                        dataGridRow.Background = new System.Windows.Media.SolidColorBrush(changedRowBackGroundColor);
                        dataGridRow.Foreground = new System.Windows.Media.SolidColorBrush(changedRowForeGroundColor);
                    }
                    else
                        break;
                }


                DataRowView viewItem = row.Item as DataRowView;
                if (viewItem != null)
                {
                    List<DataRowView> allRows = new List<DataRowView>();

                    int selIndex = 0;
                    // Finds the ticked row's position in the data view by reference; that position
                    // is the last index to tick.
                    int selectableRows = viewItem.DataView.Cast<DataRowView>().ToList().FindIndex(selectedRowSearch);
                    while (selIndex <= selectableRows)
                    {
                        allRows.Add(viewItem.DataView[selIndex]);
                        selIndex++;
                    }


                    // Numbers run upward to -1. For a row at view index 2, rows 0, 1 and 2 get -3,
                    // -2 and -1, and each is ticked.
                    selIndex = 0;
                    int rowNumber = -selectableRows - 1;
                    while (selIndex <= selectableRows)
                    {
                        allRows[selIndex].Row[1] = rowNumber;
                        allRows[selIndex].Row[0] = true;
                        selIndex++;
                        rowNumber++;
                    }
                }

                // After the data changes, every custom header rebuilds its filter values from the
                // view's current rows.
                var dataGridColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();

                foreach (var dataGridColumnHeader in dataGridColumnHeaders)
                {

                    string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                    var uiCustomColumnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();
                    if (uiCustomColumnHeader != null)
                    {
                        var columnHeader = uiCustomColumnHeader.DataContext as EnvColumnHeaderData;

                        if (columnHeader != null)
                        {
                            columnHeader.UpdateAllFilterColumnValues(sortMemberPath, viewItem.DataView);
                        }
                    }
                }

                // Local predicate that matches the ticked row by reference.
                bool selectedRowSearch(DataRowView item)
                {
                    return viewItem == item;
                }
            }
            // Forces a layout pass so the new colours and values are shown at once.
            dataGrid.UpdateLayout();
        }

        /// <summary>
        /// Unticking a row's box clears that row and every row below it, the reverse of
        /// AutoSelectRows_Checked.
        /// </summary>
        private void AutoSelectRows_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.CheckBox checkBox)
            {
                var row = checkBox.FindParent<DataGridRow>();
                int rowIndex = row.GetIndex();

                // Resets colours downward from the unticked row until it reaches a container that
                // has not been generated.
                for (int i = rowIndex; i < dataGrid.Items.Count; i++)
                {
                    DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (dataGridRow != null)
                    {
                        dataGridRow.Background = System.Windows.Media.Brushes.White;
                        dataGridRow.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    else
                        break;
                }

                DataRowView viewItem = row.Item as DataRowView;
                if (viewItem != null)
                {
                    // Walks from the last row of the view back to the unticked row. With 5 rows
                    // and row 2 unticked, rows 4, 3 and 2 get order 0 and lose their tick.
                    int startIndex = viewItem.DataView.Count - 1;
                    int endIndex = viewItem.DataView.Cast<DataRowView>().ToList().FindIndex(selectedRowSearch);

                    while (startIndex >= endIndex)
                    {
                        viewItem.DataView[startIndex].Row[1] = 0;
                        viewItem.DataView[startIndex].Row[0] = false;
                        startIndex--;
                    }
                }

                // Header filter values are rebuilt from the view, just as after ticking.
                var dataGridColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();

                foreach (var dataGridColumnHeader in dataGridColumnHeaders)
                {
                    string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                    var uiCustomColumnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();

                    if (uiCustomColumnHeader != null)
                    {
                        var columnHeader = uiCustomColumnHeader.DataContext as EnvColumnHeaderData;

                        if (columnHeader != null)
                        {
                            columnHeader.UpdateAllFilterColumnValues(sortMemberPath, viewItem.DataView);
                        }
                    }
                }

                bool selectedRowSearch(DataRowView item)
                {
                    return viewItem == item;
                }
            }
            dataGrid.UpdateLayout();
        }

        /// <summary>
        /// Unticks and unnumbers every row in the grid.
        /// </summary>
        private void ClearSelection_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the tick handlers, this loop skips containers that are not realized and goes
            // on to the end; those rows are recoloured by LoadingRow when they load.
            for (int i = 0; i < dataGrid.Items.Count; i++)
            {
                DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dataGridRow != null)
                {
                    dataGridRow.Background = System.Windows.Media.Brushes.White;
                    dataGridRow.Foreground = System.Windows.Media.Brushes.Black;
                }
                else
                    continue;
            }

            // The data reset covers every row in the items source, including rows that have no
            // container, and it expects that source to be a DataView.
            var dataView = dataGrid.ItemsSource as DataView;
            foreach (DataRowView item in dataView)
            {
                item.Row[1] = 0;
                item.Row[0] = false;
            }

            dataGrid.UpdateLayout();
        }

        /// <summary>
        /// A WPF Popup does not follow its owner when the window moves or resizes, so closing and
        /// reopening it makes it compute its position again.
        /// </summary>
        private void RefreshPopup()
        {
            // A closed popup stays closed.
            if (optionsPopup.IsOpen)
            {
                optionsPopup.IsOpen = false;
                optionsPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// Attaches the custom placement callback and opens the popup. Each call attaches the
        /// callback again, so it is meant to run once.
        /// </summary>
        public void InitiatePopup()
        {
            optionsPopup.CustomPopupPlacementCallback += PlacePopup;
            optionsPopup.IsOpen = true;
        }

        /// <summary>
        /// Only enables the headers' filter toggles; it does not turn filtering on in any column.
        /// </summary>
        private void GroupBy_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var column in dataGrid.Columns)
            {
                // Only bound columns have a sort member path; other columns are skipped.
                string sortMemberPath = (column as DataGridBoundColumn)?.SortMemberPath;
                if (sortMemberPath != null)
                {
                    var dataColumnHeader = column.GetHeader(dataGrid);

                    if (dataColumnHeader != null)
                    {
                        // The toggle is looked up by its name inside the header template.
                        var groupBy = dataColumnHeader.FindChild<ToggleButton>("FilterToggle");

                        if (groupBy != null)
                        {
                            groupBy.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unticking also turns off every filter toggle, drops all row filters, and refreshes each
        /// header's filter values from the now unfiltered view.
        /// </summary>
        private void GroupBy_Unchecked(object sender, RoutedEventArgs e)
        {
            // Does nothing until the view model holds a window reference.
            if(ViewDataModel.ImportListWindow != null)
            {
                foreach (var column in dataGrid.Columns)
                {
                    string sortMemberPath = (column as DataGridBoundColumn)?.SortMemberPath;
                    if (sortMemberPath != null)
                    {
                        var dataColumnHeader = column.GetHeader(dataGrid);

                        if (dataColumnHeader != null)
                        {
                            var groupBy = dataColumnHeader.FindChild<ToggleButton>("FilterToggle");

                            if (groupBy != null)
                            {
                                // Each filter toggle is both unticked and disabled, so no column
                                // filter stays on.
                                groupBy.IsChecked = false;
                                groupBy.IsEnabled = false;
                            }
                        }
                    }
                }
                var dataView = dataGrid.ItemsSource as DataView;
                if (dataView != null)
                {
                    // The string returned by the table filter after it drops all filters becomes
                    // the view's new row filter.
                    dataView.RowFilter = ViewDataModel.SelectedDatabaseSource?.TableFilter.RemoveAllFilters();

                    // The headers then rebuild their filter value lists from the unfiltered view.
                    var dataGridColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();
                    foreach (var dataGridColumnHeader in dataGridColumnHeaders)
                    {
                        string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                        var uiCustomColumnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();

                        if (uiCustomColumnHeader != null)
                        {
                            var columnHeader = uiCustomColumnHeader.DataContext as EnvColumnHeaderData;

                            if (columnHeader != null)
                            {
                                columnHeader.UpdateAllFilterColumnValues(sortMemberPath, dataView);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collapses each column whose header data is not active and records it so that
        /// ShowHiddenColumns_Unchecked can restore it.
        /// </summary>
        private void HideInactiveColumns_Checked(object sender, RoutedEventArgs e)
        {
            var dataGridColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();

            bool isFirst = true;
            bool filtersRemoved = false;
            foreach (var dataGridColumnHeader in dataGridColumnHeaders)
            {
                var columnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();

                if (columnHeader != null)
                {
                    var envColumnHeaderData = columnHeader.DataContext as EnvColumnHeaderData;

                    if (envColumnHeaderData != null)
                    {
                        if (!envColumnHeaderData.IsActiveColumn)
                        {
                            if (dataGridColumnHeader.Column != null)
                            {
                                // The saved list is replaced only when at least one column is
                                // hidden, so running the handler with every column active keeps
                                // the earlier list.
                                if (isFirst)
                                {
                                    isFirst = false;
                                    ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData = new List<(DataGridColumn, object)>();
                                }

                                dataGridColumnHeader.Column.Visibility = System.Windows.Visibility.Collapsed;

                                // The column is stored together with its header data so that data
                                // can be put back on the header when the column is shown again.
                                ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData.Add((dataGridColumnHeader.Column, envColumnHeaderData));

                                // A hidden column gives up its filter and sort; filtersRemoved
                                // records whether any filter was switched off.
                                if (envColumnHeaderData.IsFilterChecked)
                                {
                                    filtersRemoved = true;
                                    envColumnHeaderData.IsFilterChecked = false;
                                }

                                if (envColumnHeaderData.IsSortChecked)
                                {
                                    envColumnHeaderData.IsSortChecked = false;
                                }
                            }
                        }
                    }
                }
            }

            // The row filter is rebuilt from the filters and search here only when no filter was
            // switched off during this pass.
            if(!filtersRemoved) ViewDataModel.SelectedDatabaseSource.TableData.RowFilter = ViewDataModel.SelectedDatabaseSource.TableFilter.UpdateFiltersAndSearch();
        }

        /// <summary>
        /// Makes every saved column visible again and puts its stored header data back.
        /// </summary>
        private void ShowHiddenColumns_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ViewDataModel.ImportListWindow != null)
            {
                if(ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData != null)
                {
                    foreach (var collapsedColumnData in ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData)
                    {
                        collapsedColumnData.Item1.Visibility = System.Windows.Visibility.Visible;
                        // Layout runs after each column becomes visible so its header element
                        // exists before GetHeader looks it up.
                        dataGrid.UpdateLayout();

                        var dataGridColumnHeader = collapsedColumnData.Item1.GetHeader(dataGrid);
                        if (dataGridColumnHeader != null)
                        {
                            var columnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();
                            if (columnHeader != null)
                            {
                                columnHeader.DataContext = collapsedColumnData.Item2;
                            }
                        }
                    }

                    // Once restored, the list is emptied and the row filter is rebuilt from the
                    // current filters and search; an empty list skips both steps.
                    if (CollectionHelper.IsNotNullOrEmpty(ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData))
                    {
                        ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData = new List<(DataGridColumn, object)>();
                        ViewDataModel.SelectedDatabaseSource.TableData.RowFilter = ViewDataModel.SelectedDatabaseSource.TableFilter.UpdateFiltersAndSearch();
                    }
                }
            }
        }

        /// <summary>
        /// Marks every realized custom header as an active column. Only headers found in the visual
        /// tree are changed.
        /// </summary>
        private void AllFiltersReadOnly_Checked(object sender, RoutedEventArgs e)
        {
            var dataGridColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();

            foreach (var dataGridColumnHeader in dataGridColumnHeaders)
            {
                string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                var uiCustomColumnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();
                if (uiCustomColumnHeader != null)
                {
                    var columnHeader = uiCustomColumnHeader.DataContext as EnvColumnHeaderData;

                    if (columnHeader != null)
                    {
                        columnHeader.IsActiveColumn = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marks every realized custom header as inactive, and does nothing until the view model
        /// holds a window reference.
        /// </summary>
        private void AllFiltersReadOnly_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ViewDataModel.ImportListWindow != null)
            {
                var dataGridColumnHeaders = dataGrid.GetVisualChildCollection<DataGridColumnHeader>();

                foreach (var dataGridColumnHeader in dataGridColumnHeaders)
                {
                    string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                    var uiCustomColumnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();
                    if (uiCustomColumnHeader != null)
                    {
                        var columnHeader = uiCustomColumnHeader.DataContext as EnvColumnHeaderData;

                        if (columnHeader != null)
                        {
                            columnHeader.IsActiveColumn = false;
                        }
                    }
                }
            }
        }

        private void ClosePopup_Click(object sender, RoutedEventArgs e)
        {
            optionsPopup.IsOpen = false;
        }

        /// <summary>
        /// Only the Return key starts a search; other keys are ignored.
        /// </summary>
        private void SearchTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!e.Key.Equals(System.Windows.Input.Key.Return))
            {
                return;
            }

            // A null DataContext ends the handler quietly; otherwise the view model's search
            // command runs with no parameter.
            var viewModel = (GeneralDatabaseViewModel)DataContext;
            if (viewModel == null)
            {
                return;
            }

            viewModel.SearchInDatabaseCommand?.Execute(null);
        }

        /// <summary>
        /// Update of selected family symbol
        /// </summary>
        public void familiesCombobox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Reacts to a new choice in the family combo box by asking the view model to refresh
            // the selected family symbol.
            GeneralDatabaseViewModel viewModel = (GeneralDatabaseViewModel)DataContext;
            if (viewModel == null)
            {
                return;
            }

            viewModel.UpdateSelectedFamilySymbol(false);
        }
    }
    #endregion UI
}
