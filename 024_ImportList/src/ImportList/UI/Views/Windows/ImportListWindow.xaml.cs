/*
 * Code-behind for a Revit-hosted WPF window that shows an import table from a DataView in a
 * DataGrid and keeps the grid, its column headers and the shared GeneralDatabaseViewModel in step.
 * ViewDataModel must be assigned before the window loads, because Window_Loaded makes it the
 * DataContext and the handlers read it or the DataContext afterwards. Each row's first field is a
 * highlight flag and its second an integer order value; the check-all, uncheck-all and clear
 * handlers rewrite both fields and recolour the realized row containers. Column headers carry
 * EnvColumnHeaderData, which the handlers find through the header's GridColumnHeader child and use
 * for hiding, filtering and refreshing filter value lists. Closing the window records a cancel
 * action through ImportListController and caches the window position in WindowStyleNative.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GroupedCmbForRevitFamilies;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.Headers;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels;
using MultiLan;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;


namespace ImportList.UI.Views.Windows
{
    /// <summary>
    /// Interaction logic for ImportListWindow.xaml
    /// </summary>
    public partial class ImportListWindow : Window
    {
        /// <summary>
        /// Win32 index for GetWindowLong/SetWindowLong that selects the window style value.
        /// </summary>
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Win32 style bits for the maximize and minimize caption buttons, cleared in
        /// HideMinimizeAndMaximizeButtons.
        /// </summary>
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// Native window handle, captured in Window_SourceInitialized; it stays IntPtr.Zero until
        /// then.
        /// </summary>
        private IntPtr _hwnd;
        /// <summary>
        /// When false, Window_Closing cancels every close request, including the one from
        /// CancelButton_Click.
        /// </summary>
        public bool AllowClosingWindow = true;
        /// <summary>
        /// Set by the caller before the window is shown; Window_Loaded makes it the DataContext and
        /// dereferences it without a null check.
        /// </summary>
        public GeneralDatabaseViewModel ViewDataModel = null;
        /// <summary>
        /// Stays null until CreateFamiliesCombobox gets a non-empty list and GroupedRevitCmb
        /// returns a control.
        /// </summary>
        public ComboBox familiesCombobox;

        /// <summary>
        /// Builds the window, sets the translated title and icon, then lets WindowStyleNative place
        /// it relative to the Revit application.
        /// </summary>
        public ImportListWindow(UIApplication uiapp)
        {
            InitializeComponent();
            Title = LocalizationStrings.Translate("Список импорта");
            // App Icon
            SetWindowAppIcon();

            // Set Window position parameters
            WindowStyleNative.SetWindowPositionParameters(uiapp, this, true);
        }

        /// <summary>
        /// Attached int on each DataGridRow holding its 1-based display number;
        /// TableData_LoadingRow sets it and TableData_UnloadingRow clears it back to the default 0.
        /// </summary>
        public static readonly DependencyProperty ImportListDataGridRowItemIndexProperty =
        DependencyProperty.RegisterAttached("ImportListDataGridRowItemIndex",
        typeof(int), typeof(DataGridRow), new PropertyMetadata(0));

        /// <summary>
        /// Builds the grouped family-type combobox inside FamilyHost from the given symbols. An
        /// empty list returns at once and leaves familiesCombobox unchanged. The Revit document is
        /// taken from the first symbol, so every symbol is expected to come from that one document.
        /// </summary>
        public void CreateFamiliesCombobox(List<FamilySymbol> familySymbols)
        {
            if (!familySymbols.Any())
            {
                return;
            }
            GroupedRevitCmb groupedRevitCmb = new GroupedRevitCmb(FamilyHost, familySymbols.First().Document, familySymbols.Select(a => a.Id).ToList());
            // GetCmbFromControl may give null, so the height and the selection handler are applied
            // only when a combobox comes back.
            this.familiesCombobox = groupedRevitCmb.GetCmbFromControl();
            if (familiesCombobox != null)
            {
                this.familiesCombobox.Height = 60;
                // Selection changes go to familiesCombobox_SelectionChanged, which asks the view
                // model to update the chosen family symbol.
                this.familiesCombobox.SelectionChanged += familiesCombobox_SelectionChanged;
            }
        }

        /// <summary>
        /// Uses the icon from ResourceConfigurator first and falls back to an .ico embedded in the
        /// executing assembly, loaded through a pack URI built from the assembly name.
        /// </summary>
        private void SetWindowAppIcon()
        {
            //получить иконку через MultiLan
            Icon = ResourceConfigurator.Icon;
            if (Icon == null)
            {
                //если иконка не получена через MultiLan, то установить намеренно
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    // Any failure while building or loading the fallback image is swallowed,
                    // leaving the window with no icon.
                    Icon = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/EmbeddedFiles/RES/AW_TOP.ico"));
                }
                catch { }
            }
        }

        /// <summary>
        /// Exposes ColumnsPopup so other code can use it as a placement target or parent.
        /// </summary>
        public FrameworkElement GetPopupElement()
        {
            return ColumnsPopup;
        }

        /// <summary>
        /// SourceInitialized is the first point at which the window has a native handle, so the
        /// handle is cached here for HideMinimizeAndMaximizeButtons.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            _hwnd = new WindowInteropHelper(this).Handle; // Получаем дескриптор окна

        }

        /// <summary>
        /// Hide Maximize and Minimize buttons in Window
        /// </summary>
        protected void HideMinimizeAndMaximizeButtons()
        {
            // Before SourceInitialized the handle is zero and the call does nothing.
            if (_hwnd != IntPtr.Zero)
            {
                // Reads the current style, clears both button bits with AND NOT, and writes the
                // result back, so every other style bit is kept.
                WindowStyleNative.SetWindowLong(_hwnd, GWL_STYLE,
                WindowStyleNative.GetWindowLong(_hwnd, GWL_STYLE) &
                ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
        }

        /// <summary>
        /// Binds the view model and sets the Apply state and the marked-rows label from how many
        /// rows are already in SelectedItems: none or no source disables Apply and shows the empty
        /// label, one shows the single-row label, more shows the plural label.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = ViewDataModel;
            if (ViewDataModel.SelectedDatabaseSource != null)
            {
                if (!ViewDataModel.SelectedDatabaseSource.SelectedItems.Any())
                {
                    ViewDataModel.IsApplyEnabled = false;
                    ViewDataModel.SelectedRowsText = LocalizationStrings.Translate("Отмеченные строки: ---");
                }
                else
                {
                    ViewDataModel.IsApplyEnabled = true;
                    if (ViewDataModel.SelectedDatabaseSource.SelectedItems.Count == 1)
                    {
                        ViewDataModel.SelectedRowsText = LocalizationStrings.Translate("Отмеченная строка: 1");
                    }
                    else
                    {
                        ViewDataModel.SelectedRowsText = LocalizationStrings.Translate("Отмеченных строк: ");
                    }
                }
            }
            else
            {
                ViewDataModel.SelectedRowsText = LocalizationStrings.Translate("Отмеченные строки: ---");
                ViewDataModel.IsApplyEnabled = false;
            }
        }


        /// <summary>
        /// Runs each time the grid realizes a row container, including containers reused during
        /// virtualization. Both branches set the brushes so a reused container never keeps the
        /// colours of the row it showed before.
        /// </summary>
        private void TableData_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is 0-based; adding 1 makes the first row show 1.
            e.Row.SetValue(ImportListDataGridRowItemIndexProperty, e.Row.GetIndex() + 1);

            var item = e.Row.Item as DataRowView;
            // Field 0 of the DataRow is the highlight flag that the check and uncheck handlers
            // write; the cast assumes a bool and that the item is a DataRowView.
            bool isItemHighlighted = (bool)item.Row[0];
            if (isItemHighlighted)
            {
                Color background = (Color)ColorConverter.ConvertFromString("#4e89ce");
                Color foreground = (Color)ColorConverter.ConvertFromString("#ffffff");
                e.Row.Background = new SolidColorBrush(background);
                e.Row.Foreground = new SolidColorBrush(foreground);
            }
            else
            {
                e.Row.Background = Brushes.White;
                e.Row.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Clears the row number so a recycled container falls back to the default 0 until it is
        /// loaded again.
        /// </summary>
        private void TableData_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.ClearValue(ImportListDataGridRowItemIndexProperty);
        }

        /// <summary>
        /// The grid is laid out before the view model initializes its column headers, so the header
        /// elements exist, and laid out again afterwards to show the result.
        /// </summary>
        private void TableData_AutoGeneratedColumns(object sender, EventArgs e)
        {
            ImportDataGrid?.UpdateLayout();
            ViewDataModel?.InitializeColumnHeaders(false);
            ImportDataGrid?.UpdateLayout();
        }

        /// <summary>
        /// Grid size and position changes reopen the popup so it is placed again against the new
        /// bounds.
        /// </summary>
        private void TableData_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshPopupPosition();
        }

        private void TableData_LocationChanged(object? sender, EventArgs e)
        {
            RefreshPopupPosition();
        }

        /// <summary>
        /// Decides how each DataTable column appears. Bool columns become narrow editable checkbox
        /// columns using the SelectAllCheckBox header template and the checkbox styles from the
        /// window resources. Int columns, such as the order field written by the check handlers,
        /// are not generated at all. Every other column is read-only and 200 wide.
        /// </summary>
        private void TableData_AutoGeneratingColumn(object? sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyType == typeof(bool))
            {
                e.Column.IsReadOnly = false;
                // WPF generates a DataGridCheckBoxColumn for bool properties, which is what this
                // cast relies on.
                var columnType = e.Column as DataGridCheckBoxColumn;
                columnType.HeaderTemplate = (DataTemplate)Resources["SelectAllCheckBox"];
                columnType.ElementStyle = (Style)Resources["CheckBoxColumnStyle"];
                columnType.EditingElementStyle = (Style)Resources["CheckBoxEditingColumnStyle"];
                // Equal MinWidth and MaxWidth fix the checkbox column at 25 so the user cannot
                // resize it.
                columnType.MinWidth = 25;
                columnType.MaxWidth = 25;
            }
            else if (e.PropertyType == typeof(int))
            {
                e.Cancel = true;
            }
            else
            {
                e.Column.Width = 200;
                e.Column.IsReadOnly = true;
            }
        }

        /// <summary>
        /// After an edit in a column whose DisplayIndex is above 1, reaches the column's
        /// EnvColumnHeaderData through the header's GridColumnHeader and passes it the row's stored
        /// value and the edited text. Each lookup step returns quietly on null.
        /// </summary>
        private void TableData_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.Column.DisplayIndex > 1)
            {
                string propName = ((e.Column as DataGridBoundColumn)?.SortMemberPath);
                DataGridColumnHeader columnHeader = e.Column.GetHeader(sender as DataGrid);
                if (columnHeader != null)
                {
                    GridColumnHeader gridColumnHeader = columnHeader.FindChild<GridColumnHeader>();
                    if (gridColumnHeader != null)
                    {
                        EnvColumnHeaderData gridHeaderData = (gridColumnHeader as FrameworkElement).DataContext as EnvColumnHeaderData;
                        if (gridHeaderData != null)
                        {
                            var row = e.Row.Item as DataRowView;
                            if (row != null)
                            {
                                // The update runs only when the row's value in the column named by
                                // this literal converts to false.
                                bool isImportItemHighlighted = !Convert.ToBoolean(row.Row["Отмечена для Импорта"]);
                                if (isImportItemHighlighted)
                                {
                                    // The stored value is read at DisplayIndex minus one in the
                                    // ItemArray; for example an edit in display column 3 reads
                                    // field 2.
                                    string cellValue = row.Row.ItemArray[e.Column.DisplayIndex - 1].ToString();
                                    // The editing element is taken to be a TextBox; the edited
                                    // text is its current Text.
                                    gridHeaderData.UpdateSpecificFilterColumnValue(cellValue, (e.EditingElement as TextBox).Text);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors the grid's selection into SelectedDatabaseSource.SelectedItems by removing the
        /// deselected DataRowViews and then adding the newly selected ones. It then updates the
        /// Apply state and the label with the same rules as Window_Loaded.
        /// </summary>
        private void TableData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is DataGrid dataGrid)
            {
                // The collection is reached through DataContext and the flags through
                // ViewDataModel; Window_Loaded sets both to the same object.
                var viewModel = DataContext as GeneralDatabaseViewModel;
                if (viewModel != null)
                {
                    foreach (object item in e.RemovedItems)
                    {
                        var selectedItem = item as DataRowView;
                        if (selectedItem != null)
                        {
                            viewModel.SelectedDatabaseSource.SelectedItems.Remove(selectedItem);

                        }
                    }

                    foreach (object item in e.AddedItems)
                    {
                        var selectedItem = item as DataRowView;
                        if (selectedItem != null)
                        {
                            viewModel.SelectedDatabaseSource.SelectedItems.Add(selectedItem);
                        }
                    }



                    if (viewModel.SelectedDatabaseSource.SelectedItems.Any())
                    {
                        ViewDataModel.IsApplyEnabled = true;
                        if (ViewDataModel.SelectedDatabaseSource.SelectedItems.Count == 1)
                        {
                            ViewDataModel.SelectedRowsText = LocalizationStrings.Translate("Отмеченная строка: 1");
                        }
                        else
                        {
                            ViewDataModel.SelectedRowsText = LocalizationStrings.Translate("Отмеченных строк: ");
                        }
                    }
                    else
                    {
                        ViewDataModel.IsApplyEnabled = false;
                        ViewDataModel.SelectedRowsText = LocalizationStrings.Translate("Отмеченные строки: ---");
                    }
                }
            }
        }

        /// <summary>
        /// Runs for every close, including CancelButton_Click.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Allow closing window
            if (!AllowClosingWindow)
            {
                // While AllowClosingWindow is false the close is vetoed and none of the steps
                // below run.
                e.Cancel = true;
                return;
            }

            if (ViewDataModel != null)
            {
                // Closes the columns popup through its bound view-model flag.
                ViewDataModel.OpenPopup = false;
            }
            // Cancel form if application is not started from topography tools
            if (ImportListController.Current != null && ImportListController.Current.Starter?.IsStartedFromTopographyTools is not true)
            {
                ImportListController.Current.CurrentAction = UIAction.Cancel;
                ImportListController.Current?.writeJsonFile();
            }

            // Set Window position parameters
            WindowStyleNative.StyleCache = (int)Left;
            WindowStyleNative.ExStyleCache = (int)Top;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Checking the checkbox in a row marks that row and every row above it. Realized
        /// containers are recoloured from the clicked index upward, stopping at the first one that
        /// has not been generated. Then the DataRows get their flags and order values, and every
        /// header's filter value list is rebuilt from the DataView.
        /// </summary>
        private void SelectionAllРows_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;

            if (checkbox != null)
            {
                DataGridRow columnHeader = checkbox.FindParent<DataGridRow>();
                int columnIndex = columnHeader.GetIndex();
                // Walks upward from the clicked row, so rows below it keep their colours.
                for (int i = columnIndex; i >= 0; i--)
                {
                    DataGridRow dataGridRow = (DataGridRow)ImportDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (dataGridRow != null)
                    {
                        Color background = (Color)ColorConverter.ConvertFromString("#4e89ce");
                        Color foreground = (Color)ColorConverter.ConvertFromString("#ffffff");
                        dataGridRow.Background = new SolidColorBrush(background);
                        dataGridRow.Foreground = new SolidColorBrush(foreground);
                    }
                    else
                    {
                        break;
                    }
                }

                var CheckedRow = columnHeader.Item as DataRowView;
                if (CheckedRow != null)
                {
                    var dataRowViewRowsAfterSektedItem = new List<DataRowView>();
                    int i = 0;
                    // Finds the row's position within the DataView, which follows the view's
                    // current sort and filter, by reference comparison with the clicked
                    // DataRowView.
                    int selectedColumnIndex = CheckedRow.DataView.Cast<DataRowView>().ToList().FindIndex(row => row == CheckedRow);
                    for (; i <= selectedColumnIndex; i++)
                    {
                        dataRowViewRowsAfterSektedItem.Add(CheckedRow.DataView[i]);
                    }

                    i = 0;
                    // Order values run from -(n) up to -1 over the n marked rows. For example,
                    // checking the row at position 2 gives positions 0, 1 and 2 the values -3, -2
                    // and -1, and sets their flag to true.
                    var count = -(selectedColumnIndex + 1);
                    for (; i <= selectedColumnIndex; i++)
                    {
                        dataRowViewRowsAfterSektedItem[i].Row[1] = count;
                        dataRowViewRowsAfterSektedItem[i].Row[0] = true;
                        count++;
                    }
                }

                // Every realized column header gets its filter values rebuilt against the whole
                // DataView, keyed by the column's SortMemberPath.
                var columnCollection = ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
                foreach (DataGridColumnHeader item1 in columnCollection)
                {
                    string propName = ((item1.Column as DataGridBoundColumn)?.SortMemberPath);
                    GridColumnHeader gridColumnHeader = item1.FindChild<GridColumnHeader>();
                    if (gridColumnHeader != null)
                    {
                        EnvColumnHeaderData gridHeaderData = (gridColumnHeader as FrameworkElement).DataContext as EnvColumnHeaderData;
                        if (gridHeaderData != null)
                        {
                            gridHeaderData.UpdateAllFilterColumnValues(propName, CheckedRow.DataView);
                        }
                    }
                }
            }
            ImportDataGrid.UpdateLayout();
        }

        /// <summary>
        /// Unchecking the checkbox in a row clears that row and every row below it: visible
        /// containers go back to white and black, and from the last DataView row up to the clicked
        /// one the order value is set to 0 and the flag to false. Header filter values are then
        /// rebuilt.
        /// </summary>
        private void SelectionAllРows_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;

            if (checkbox != null)
            {
                DataGridRow columnHeader = checkbox.FindParent<DataGridRow>();
                int columnIndex = columnHeader.GetIndex();
                // Walks downward from the clicked row and stops at the first container that has
                // not been generated.
                for (int i = columnIndex; i < ImportDataGrid.Items.Count; i++)
                {
                    DataGridRow dataGridRow = (DataGridRow)ImportDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (dataGridRow != null)
                    {
                        dataGridRow.Background = Brushes.White;
                        dataGridRow.Foreground = Brushes.Black;
                    }
                    else
                    {
                        break;
                    }
                }

                var ClickedRow = columnHeader.Item as DataRowView;
                if (ClickedRow != null)
                {
                    int minColumnIndex = ClickedRow.DataView.Count - 1;
                    int selectedColumnIndex = ClickedRow.DataView.Cast<DataRowView>().ToList().FindIndex(i => i == ClickedRow);
                    // Runs from the end of the view back to the clicked row. For a view of 10 rows
                    // with the click at position 4, positions 9 through 4 are reset.
                    for (int i = minColumnIndex; i >= selectedColumnIndex; i--)
                    {
                        ClickedRow.DataView[i].Row[1] = 0;
                        ClickedRow.DataView[i].Row[0] = false;
                    }
                }

                var columnCollection = ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
                foreach (DataGridColumnHeader item1 in columnCollection)
                {
                    string propName = ((item1.Column as DataGridBoundColumn)?.SortMemberPath);
                    GridColumnHeader gridColumnHeader = item1.FindChild<GridColumnHeader>();
                    if (gridColumnHeader != null)
                    {
                        EnvColumnHeaderData gridHeaderData = (gridColumnHeader as FrameworkElement).DataContext as EnvColumnHeaderData;
                        if (gridHeaderData != null)
                        {
                            gridHeaderData.UpdateAllFilterColumnValues(propName, ClickedRow.DataView);
                        }
                    }
                }
            }
            ImportDataGrid.UpdateLayout();
        }

        /// <summary>
        /// Clears every row mark. It resets the colours of all realized containers, skipping
        /// unrealized ones instead of stopping, then sets the order value to 0 and the flag to
        /// false for every row in the DataView.
        /// </summary>
        private void RemoveSelectionAllРows_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < ImportDataGrid.Items.Count; i++)
            {
                DataGridRow dataGridRow = (DataGridRow)ImportDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dataGridRow != null)
                {
                    dataGridRow.Background = Brushes.White;
                    dataGridRow.Foreground = Brushes.Black;
                }
                else
                {
                    continue;
                }
            }

            // ItemsSource is taken to be a DataView here.
            var dataRowView = ImportDataGrid.ItemsSource as DataView;
            foreach (DataRowView row in dataRowView)
            {
                row.Row[1] = 0;
                row.Row[0] = false;
            }
            ImportDataGrid.UpdateLayout();
        }

        /// <summary>
        /// Collapses every column whose header data has IsActiveColumn false and stores each one
        /// with its header data, so ShowhiddenColumns_Click can restore them. Filter and sort flags
        /// on the hidden columns are switched off.
        /// </summary>
        private void HideColumn_Click(object sender, RoutedEventArgs e)
        {
            var columnCollection = ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
            bool isContinue = true;
            bool isHaveHiddenColumnWoFilterSortData = false;
            foreach (DataGridColumnHeader item1 in columnCollection)
            {
                GridColumnHeader gridColumnHeader = item1.FindChild<GridColumnHeader>();
                if (gridColumnHeader != null)
                {
                    EnvColumnHeaderData gridHeaderData = (gridColumnHeader as FrameworkElement).DataContext as EnvColumnHeaderData;
                    if (gridHeaderData != null)
                    {
                        if (!gridHeaderData.IsActiveColumn)
                        {
                            if (item1.Column != null)
                            {
                                // The stored list is replaced only when at least one column is
                                // hidden in this pass; otherwise the previous list stays.
                                if (isContinue)
                                {
                                    isContinue = false;
                                    ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData = new List<(DataGridColumn, object)>();
                                }
                                item1.Column.Visibility = Visibility.Collapsed;
                                ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData.Add((item1.Column, gridHeaderData));

                                bool isColumnFilterChecked = gridHeaderData.IsFilterChecked;
                                if (isColumnFilterChecked)
                                {
                                    isHaveHiddenColumnWoFilterSortData = true;
                                    gridHeaderData.IsFilterChecked = false;
                                }

                                bool isColumnSortChecked = gridHeaderData.IsSortChecked;
                                if (isColumnSortChecked)
                                {
                                    gridHeaderData.IsSortChecked = false;
                                }
                            }
                        }
                    }
                }
            }
            // The row filter is rebuilt here only when none of the hidden columns had an active
            // filter.
            if (!isHaveHiddenColumnWoFilterSortData)
            {
                ViewDataModel.SelectedDatabaseSource.TableData.RowFilter = ViewDataModel.SelectedDatabaseSource.TableFilter.UpdateFiltersAndSearch();
            }
        }

        /// <summary>
        /// Makes every stored column visible again and gives its header back the stored header
        /// data, then empties the list and rebuilds the row filter if anything was restored.
        /// </summary>
        private void ShowhiddenColumns_Click(object sender, RoutedEventArgs e)
        {
            if (ViewDataModel.ImportListWindow != null)
            {
                if (ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData != null)
                {
                    foreach ((DataGridColumn item1, object headerData) in ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData)
                    {
                        item1.Visibility = Visibility.Visible;
                        // The layout pass runs before GetHeader so the header of the column that
                        // just became visible exists when it is looked up.
                        ImportDataGrid.UpdateLayout();
                        DataGridColumnHeader columnHeader = item1.GetHeader(ImportDataGrid);
                        if (columnHeader != null)
                        {
                            GridColumnHeader gridColumnHeader = columnHeader.FindChild<GridColumnHeader>();
                            if (gridColumnHeader != null)
                            {
                                gridColumnHeader.DataContext = headerData;
                            }
                        }
                    }
                    if (ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData.Any())
                    {
                        ViewDataModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData = new List<(DataGridColumn, object)>();
                        ViewDataModel.SelectedDatabaseSource.TableData.RowFilter = ViewDataModel.SelectedDatabaseSource.TableFilter.UpdateFiltersAndSearch();
                    }
                }
            }
        }

        /// <summary>
        /// Enables the filter dropdown toggle, found by the template part name
        /// PART_FilterPopupToggle, on every bound column whose header is realized.
        /// </summary>
        private void EnableOrRemoveAllFilters_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ImportDataGrid.Columns)
            {
                string propName = ((item as DataGridBoundColumn)?.SortMemberPath);
                if (propName != null)
                {
                    var columnHeader = item.GetHeader(ImportDataGrid);
                    if (columnHeader != null)
                    {
                        var dropdownButton = columnHeader.FindChild<ToggleButton>("PART_FilterPopupToggle");
                        if (dropdownButton != null)
                        {
                            dropdownButton.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks and disables every column's filter toggle, applies the row filter returned by
        /// RemoveAllFilters, and rebuilds every header's filter values from the now unfiltered
        /// view.
        /// </summary>
        private void EnableOrRemoveAllFilters_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ViewDataModel.ImportListWindow != null)
            {
                foreach (var item in ImportDataGrid.Columns)
                {
                    string propName = ((item as DataGridBoundColumn)?.SortMemberPath);
                    if (propName != null)
                    {
                        var columnHeader = item.GetHeader(ImportDataGrid);
                        if (columnHeader != null)
                        {
                            var dropdownButton = columnHeader.FindChild<ToggleButton>("PART_FilterPopupToggle");
                            if (dropdownButton != null)
                            {
                                dropdownButton.IsChecked = false;
                                dropdownButton.IsEnabled = false;
                            }
                        }
                    }
                }
                var dtView = ImportDataGrid.ItemsSource as DataView;
                if (dtView != null)
                {
                    // If SelectedDatabaseSource is null, the null-conditional makes RowFilter
                    // null.
                    dtView.RowFilter = this.ViewDataModel.SelectedDatabaseSource?.TableFilter.RemoveAllFilters();

                    var columnCollection = ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
                    foreach (DataGridColumnHeader item1 in columnCollection)
                    {
                        string propName = ((item1.Column as DataGridBoundColumn)?.SortMemberPath);
                        GridColumnHeader gridColumnHeader = item1.FindChild<GridColumnHeader>();
                        if (gridColumnHeader != null)
                        {
                            EnvColumnHeaderData gridHeaderData = (gridColumnHeader as FrameworkElement).DataContext as EnvColumnHeaderData;
                            if (gridHeaderData != null)
                            {
                                gridHeaderData.UpdateAllFilterColumnValues(propName, dtView);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every realized header as active, so HideColumn_Click will hide none of them.
        /// </summary>
        private void ShowProgressBarColumn_Checked(object sender, RoutedEventArgs e)
        {
            var columnCollection = ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
            foreach (DataGridColumnHeader item in columnCollection)
            {
                string propName = ((item.Column as DataGridBoundColumn)?.SortMemberPath);
                GridColumnHeader gridColumnHeader = item.FindChild<GridColumnHeader>();
                if (gridColumnHeader != null)
                {
                    EnvColumnHeaderData gridHeaderData = (gridColumnHeader as FrameworkElement).DataContext as EnvColumnHeaderData;
                    if (gridHeaderData != null)
                    {
                        gridHeaderData.IsActiveColumn = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marks every realized header as inactive, so HideColumn_Click will collapse all of them.
        /// </summary>
        private void ShowProgressBarColumn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ViewDataModel.ImportListWindow != null)
            {
                var columnCollection = ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
                foreach (DataGridColumnHeader item in columnCollection)
                {
                    string propName = ((item.Column as DataGridBoundColumn)?.SortMemberPath);
                    GridColumnHeader gridColumnHeader = item.FindChild<GridColumnHeader>();
                    if (gridColumnHeader != null)
                    {
                        EnvColumnHeaderData gridHeaderData = (gridColumnHeader as FrameworkElement).DataContext as EnvColumnHeaderData;
                        if (gridHeaderData != null)
                        {
                            gridHeaderData.IsActiveColumn = false;
                        }
                    }
                }
            }
        }

        private void ClosePopup_Click(object sender, RoutedEventArgs e)
        {
            ColumnsPopup.IsOpen = false;
        }

        /// <summary>
        /// Pressing Enter in the search box runs the view model's search command; every other key
        /// is ignored.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Key.Equals(Key.Enter))
            {
                return;
            }

            GeneralDatabaseViewModel viewModel = (GeneralDatabaseViewModel)DataContext;
            viewModel?.SearchInDatabaseCommand?.Execute(null);
        }

        /// <summary>
        /// Public because CreateFamiliesCombobox subscribes it to the grouped combobox. It passes
        /// false to the view model's UpdateSelectedFamilySymbol and does nothing before a
        /// DataContext is set.
        /// </summary>
        public void familiesCombobox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            GeneralDatabaseViewModel viewModel = (GeneralDatabaseViewModel)DataContext;
            if (viewModel == null)
            {
                return;
            }

            viewModel.UpdateSelectedFamilySymbol(false);
        }

        /// <summary>
        /// A WPF Popup works out its placement when it opens, so closing and reopening an open
        /// popup places it again. A closed popup stays closed.
        /// </summary>
        private void RefreshPopupPosition()
        {
            if (ColumnsPopup.IsOpen)
            {
                ColumnsPopup.IsOpen = false;
                ColumnsPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// The placement callback is attached before the popup opens, so the first placement
        /// already uses it.
        /// </summary>
        public void InitiatePopup()
        {
            ColumnsPopup.CustomPopupPlacementCallback += customPopupPlacementCallback;
            ColumnsPopup.IsOpen = true;
        }
    }
}
