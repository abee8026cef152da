/*
 * Runs a modal window that shows a database table in a DataGrid bound to a PlantDatabaseViewModel,
 * lets the user tick rows, and hands the chosen rows and column mappings back to the view model.
 * ShowDialog(PlantDatabaseViewModel) subscribes the window to four view-model events, which the
 * window answers by walking the grid's visual tree. For each realized DataGridColumnHeader it
 * finds the GridColumnHeader inside and its EnvColumnHeaderData, keyed by the column's
 * SortMemberPath. Row ticking writes a bool into column 0 and an ordering number into column 1 of
 * the underlying DataRows, and then refreshes every header's filter values from the view. Closing
 * the window resets or keeps the shared ApplicationSettings state, and unloading detaches the
 * events again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using MultiLan;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.PlantingDatabaseView.Controls;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

namespace PlantingFamilyManager.Views.PlantingDatabaseView
{
    /// <summary>
    /// Логика взаимодействия для PlantDatabaseView.xaml
    /// </summary>
    public partial class PlantDatabaseView : Window
    {
        /// <summary>
        /// Set only by ShowDialog(PlantDatabaseViewModel). Loaded, Closed, the tick handlers and
        /// most button handlers use it without a null check, so the window has to be opened through
        /// that overload and not through the inherited parameterless ShowDialog.
        /// </summary>
        private PlantDatabaseViewModel _viewModel = null;
        /// <summary>
        /// Attached int with owner type DataGridRow and default 0. LoadingRow stores the row's
        /// 1-based position here and UnloadingRow clears it back to the default.
        /// </summary>
        public static readonly DependencyProperty DataGridRowItemIndexProperty =
                            DependencyProperty.RegisterAttached("DataGridRowItemIndexProperty",
                            typeof(int),
                            typeof(DataGridRow),
                            new PropertyMetadata(0));

        /// <summary>
        /// Builds the XAML tree and takes the window icon from ResourceConfigurator. No view model
        /// exists yet, so nothing is bound until ShowDialog(PlantDatabaseViewModel) runs.
        /// </summary>
        public PlantDatabaseView()
        {
            InitializeComponent();
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            Icon = ResourceConfigurator.Icon;
        }

        /// <summary>
        /// Wires the window to the view model before showing it. IsSucceed is reset first, so after
        /// this call returns the caller sees true only if the apply button succeeded. DataContext
        /// is set before the window is shown so that bindings resolve on first render. The handlers
        /// added here are removed in PlantDatabaseView_Unloaded.
        /// </summary>
        public void ShowDialog(PlantDatabaseViewModel plantDatabaseViewModel)
        {
            this._viewModel = plantDatabaseViewModel;
            this._viewModel.OpenUnits += OnOpenUnitsButtonClicked;
            this._viewModel.RequestUpdateColumnHeaders += OnRequestUpdateColumnHeaders;
            this._viewModel.RequestInitializeHeaders += OnRequestInitializeHeaders;
            this._viewModel.RequestGetColumnsToExport += OnRequestGetColumnsToExport;
            this._viewModel.IsSucceed = false;
            DataContext = this._viewModel;

            // Calls Window.ShowDialog, which blocks until the window closes.
            ShowDialog();
        }

        /// <summary>
        /// Answers the view model's OpenUnits event by closing this window and every owner above
        /// it, then asking WindowLayout to open a form again. CurrentState and NeedToOpenUnits are
        /// set before Close so that PlantDatabaseView_Closed keeps this state instead of resetting
        /// it to WaitMode. The reload mode depends on the owner's type: a PlantingFamilyView owner
        /// gives AfterEditDatabase, and an owner of any other type leaves ReloadFormMode unchanged.
        /// </summary>
        private void OnOpenUnitsButtonClicked()
        {
            ApplicationSettings.CurrentState = RequestId.UnitsPostableMode;
            this._viewModel.NeedToOpenUnits = true;
            this._viewModel.OpenPopup = false;
            // Закрыть главное окно, после открыть с разницей в ReloadMode
            var owner = this.Owner;
            if (owner != null)
            {
                if (owner is PlantingFamilyView)
                {
                    ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterEditDatabase;
                }
                else if (owner is CreateNewPlantingFamilyView.CreateNewFamilyView)
                {
                    ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterCreateDatabase;
                }
                else if (owner is DuplicateFamilyTypeView.DuplicateFamilyView)
                {
                    ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterDuplicateDatabase;
                }
            }
            // Closing this window first lets the Closed handler see NeedToOpenUnits as true and
            // clear it back to false.
            this.Close();  // Закрываем окно

            // Climbs the owner chain and closes each ancestor. With this → A → B, A is closed and
            // then B, and the loop stops at the first window that has no owner.
            Window window = this;
            while (window.Owner != null)
            {
                window.Owner.Close();
                window = window.Owner;
            }
            // UserEsc is set only after every window in the chain is closed, and then control
            // passes to WindowLayout.ReAttemptOpenForm.
            ApplicationSettings.UserEsc = true;
            WindowLayout.ReAttemptOpenForm();
        }

        /// <summary>
        /// Refreshes each header's list of filter values from the full TableData of the selected
        /// source, passing the column's SortMemberPath as the key. Only headers already realized in
        /// the visual tree are visited, and headers whose DataContext is not EnvColumnHeaderData
        /// are skipped.
        /// </summary>
        private void OnRequestUpdateColumnHeaders()
        {
            var gridHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);

            foreach (var header in gridHeaders)
            {
                var sortPath = (header.Column as DataGridBoundColumn)?.SortMemberPath;
                var customHeader = header.FindChild<GridColumnHeader>();
                if (customHeader != null)
                {
                    if (customHeader.DataContext is EnvColumnHeaderData headerData)
                    {
                        headerData.UpdateAllFilterColumnValues(sortPath, _viewModel.SelectedDatabaseSource.TableData);
                    }
                }
            }
        }
        /// <summary>
        /// Queues the header binding on the Dispatcher at Loaded priority so that it runs after the
        /// grid has generated and laid out its columns. With no view model attached the request is
        /// ignored.
        /// </summary>
        private void OnRequestInitializeHeaders()
        {
            if (_viewModel == null) return;

            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(IterateAndUpdateHeaders));
        }

        /// <summary>
        /// If no header has been realized yet, a forced layout pass is made and the search is done
        /// once more. Each header whose column has a SortMemberPath and an entry in the view
        /// model's Headers dictionary gets that EnvColumnHeaderData as its DataContext. All other
        /// headers keep their current DataContext.
        /// </summary>
        private void IterateAndUpdateHeaders()
        {
            var headers = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);
            if (headers.Count == 0)
            {
                this.PlantDataGrid.UpdateLayout();
                headers = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);
            }

            // 🔎 Перебираем столбцы и заменяем их Content
            foreach (var header in headers)
            {
                var sortPath = (header.Column as DataGridBoundColumn)?.SortMemberPath;

                if (!string.IsNullOrEmpty(sortPath))
                {
                    var customHeader = header.FindChild<GridColumnHeader>();

                    if (customHeader != null && _viewModel.Headers.TryGetValue(sortPath, out EnvColumnHeaderData model))
                    {
                        customHeader.DataContext = model;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the export list from the realized headers in visual-tree order. An active column
        /// with no parameter, or with a parameter that has no Id, sets IgnoredColumns and is left
        /// out. An active column with a parameter Id is added as (parameter, SortMemberPath).
        /// Inactive columns are skipped. Example: active A (Id set), active B (no parameter),
        /// active C (type-name parameter) gives [A, C], IgnoredColumns true and TypeColumnName set
        /// to C's path. These flags are only ever set to true here, never reset.
        /// </summary>
        private List<(EnvPlantingParameter, string)> OnRequestGetColumnsToExport()
        {
            List<(EnvPlantingParameter parameter, string columnName)> columns = new List<(EnvPlantingParameter parameter, string columnName)>();
            var headers = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);

            foreach (var header in headers)
            {
                var sortPath = (header.Column as DataGridBoundColumn)?.SortMemberPath;
                var customHeader = header.FindChild<GridColumnHeader>();
                if (customHeader != null)
                {
                    if (customHeader.DataContext is EnvColumnHeaderData headerData)
                    {
                        if (headerData.IsActiveColumn && (headerData.SelectedParameter == null || headerData.SelectedParameter.Id == null))
                        {
                            this._viewModel.IgnoredColumns = true;
                        }
                        else if (headerData.IsActiveColumn && 
                                 (headerData.SelectedParameter != null && headerData.SelectedParameter.Id != null))
                        {
                            if(headerData.SelectedParameter.IsTypeName)
                            {
                                this._viewModel.IsTypeColumnExists = true;
                                this._viewModel.TypeColumnName = sortPath;
                            }
                            columns.Add((headerData.SelectedParameter, sortPath));
                        }
                    }
                }
            }
            return columns;
        }
        /// <summary>
        /// Exposes the column popup so that code outside the window can reach it.
        /// </summary>
        public FrameworkElement GetPopupElement()
        {
            return this.ColumnPopup;
        }
        /// <summary>
        /// Sets the Apply state and the selection caption once the window has loaded. No source or
        /// no selected rows gives NoSelectedRowsText with Apply disabled. One selected row gives
        /// SelectedRowText and two or more give SelectedRowsText, both with Apply enabled.
        /// PlantingDatabase_SelectionChanged applies the same rule.
        /// </summary>
        private void PlantDatabaseView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.SelectedDatabaseSource != null)
            {
                if (!this._viewModel.SelectedDatabaseSource.SelectedItems.Any())
                {
                    this._viewModel.IsApplyEnabled = false;
                    this._viewModel.SelectedRowsText = Localizer.GetLocalizationString("NoSelectedRowsText");
                }
                else
                {
                    this._viewModel.IsApplyEnabled = true;
                    if (this._viewModel.SelectedDatabaseSource.SelectedItems.Count == 1)
                    {
                        this._viewModel.SelectedRowsText = Localizer.GetLocalizationString("SelectedRowText");
                    }
                    else
                    {
                        this._viewModel.SelectedRowsText = Localizer.GetLocalizationString("SelectedRowsText");
                    }
                }
            }
            else
            {
                this._viewModel.SelectedRowsText = Localizer.GetLocalizationString("NoSelectedRowsText");
                this._viewModel.IsApplyEnabled = false;
            }
        }
        /// <summary>
        /// Stores the 1-based row number (index 0 becomes 1) and colours the row by the bool in
        /// column 0 of its DataRow, which is the tick column. The item must be a DataRowView whose
        /// first column holds a bool. The white/black branch matters because row containers can be
        /// reused for other items, and a reused row must lose the ticked colours.
        /// </summary>
        private void PlantingDatabase_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.SetValue(DataGridRowItemIndexProperty, (e.Row.GetIndex() + 1));
            DataRowView row = e.Row.Item as DataRowView;
            if ((bool)row.Row[0])
            {
                Color lightBlueColor = (Color)ColorConverter.ConvertFromString("LightBlueHEXColor");
                Color midnightBlueColor = (Color)ColorConverter.ConvertFromString("MidnightBlueHEXColor");
                e.Row.Background = new SolidColorBrush(lightBlueColor);
                e.Row.Foreground = new SolidColorBrush(midnightBlueColor);
            }
            else
            {
                e.Row.Background = Brushes.White;
                e.Row.Foreground = Brushes.Black;
            }
        }
        /// <summary>
        /// Clears the stored row number so that a reused container gets a fresh value on its next
        /// LoadingRow.
        /// </summary>
        private void PlantingDatabase_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.ClearValue(DataGridRowItemIndexProperty);
        }

        /// <summary>
        /// Runs after the grid has generated every column. UpdateLayout is called so that the
        /// headers exist in the visual tree before the view model looks for them. In reload mode
        /// the headers are initialised with true, and HideUnchecked is flipped to its opposite and
        /// back so that its change logic runs even though the final value is unchanged. ReloadMode
        /// is then cleared, so only the first column generation after a reload takes this path.
        /// </summary>
        private void PlantingDatabase_AutoGeneratedColumns(object sender, EventArgs e)
        {
            PlantDataGrid.UpdateLayout();
            if (this._viewModel.ReloadMode)
            {
                this._viewModel.InitializeColumnHeaders(true);
                if (this._viewModel.HideUnchecked)
                {
                    this._viewModel.HideUnchecked = false;
                    this._viewModel.HideUnchecked = true;
                }
                else
                {
                    this._viewModel.HideUnchecked = true;
                    this._viewModel.HideUnchecked = false;
                }
                this._viewModel.ReloadMode = false;
            }
            else
            {
                PlantDataGrid.UpdateLayout();
                this._viewModel.InitializeColumnHeaders(false);
            }
            PlantDataGrid.UpdateLayout();
        }
        /// <summary>
        /// Resizing the window moves the column headers, so an open popup is re-placed.
        /// </summary>
        private void PlantingDatabase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.RedrawPopup();
        }
        /// <summary>
        /// Moving the window leaves an open popup at its old screen position, so the popup is
        /// re-placed.
        /// </summary>
        private void PlantDatabase_LocationChanged(object sender, EventArgs e)
        {
            this.RedrawPopup();
        }
        /// <summary>
        /// Shapes each column as it is generated. A bool column becomes an editable checkbox
        /// exactly 25 wide with the window's templates, and its header uses the select-all
        /// template. The cast works because WPF generates bool properties as
        /// DataGridCheckBoxColumn. An int column is cancelled, so it never appears in the grid but
        /// stays in the DataView. Every other column is 200 wide and read-only.
        /// </summary>
        private void PlantDatabaseView_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyType == typeof(bool))
            {
                // ✅ Используем кастомный чекбокс
                e.Column.IsReadOnly = false;
                var column = e.Column as DataGridCheckBoxColumn;
                column.HeaderTemplate = (DataTemplate)this.Resources["SelectAllRowsHeaderTemplate"];
                column.ElementStyle = (Style)this.Resources["DataGridElementTemplate"];
                column.EditingElementStyle = (Style)this.Resources["DataGridEditingElementTemplate"];
                column.MinWidth = 25;
                column.MaxWidth = 25;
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
        /// Only columns past display index 1 are handled, which leaves out the checkbox columns.
        /// When a cell in an unticked row is edited, the header's filter list has the old value
        /// replaced by the new text. The old value is read from the row's ItemArray at DisplayIndex
        /// − 1, so a cell shown at display index 4 is read from ItemArray[3]. The new value is read
        /// from the editing TextBox.
        /// </summary>
        private void PlantingDatabase_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.Column.DisplayIndex > 1) // Не чекбоксы
            {
                var sortPath = (e.Column as DataGridBoundColumn)?.SortMemberPath;
                var header = VisualTreeHelperExtensions.GetHeader(e.Column, sender as DataGrid);
                if (header != null)
                {
                    var customHeader = header.FindChild<GridColumnHeader>();
                    if (customHeader != null)
                    {
                        if (customHeader.DataContext is EnvColumnHeaderData headerData)
                        {
                            if (e.Row.Item is DataRowView dataRow)
                            {
                                // Ticked rows are left out of the filter value update, so only
                                // edits to unticked rows change the header's value list.
                                var isSelected = Convert.ToBoolean(dataRow.Row[DbQueryMethods.SELECTED_COLUMN_NAME]);
                                if (!isSelected)
                                {
                                    string currentValue = dataRow.Row.ItemArray[e.Column.DisplayIndex - 1].ToString();
                                    headerData.UpdateSpecificFilterColumnValue(currentValue, (e.EditingElement as System.Windows.Controls.TextBox).Text);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors the grid's selection into SelectedDatabaseSource.SelectedItems, handling removed
        /// rows before added ones so that a row moving within one change is kept. Non-DataRowView
        /// items are ignored. The caption and Apply state are then set by the same 0 / 1 / many
        /// rule as on Loaded.
        /// </summary>
        private void PlantingDatabase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.DataGrid dataGrid)
            {
                if (this.DataContext is PlantDatabaseViewModel viewModel)
                {                    
                    foreach (var item in e.RemovedItems)
                    {
                        if (item is DataRowView row)
                        {
                            viewModel.SelectedDatabaseSource.SelectedItems.Remove(row);
                        }
                    }
                    foreach (var item in e.AddedItems)
                    {
                        if (item is DataRowView row)
                        {
                            viewModel.SelectedDatabaseSource.SelectedItems.Add(row);
                        }
                    }

                    if (viewModel.SelectedDatabaseSource.SelectedItems.Any())
                    {
                        this._viewModel.IsApplyEnabled = true;
                        if (this._viewModel.SelectedDatabaseSource.SelectedItems.Count == 1)
                        {
                            this._viewModel.SelectedRowsText = Localizer.GetLocalizationString("SelectedRowText");
                        }
                        else
                        {
                            this._viewModel.SelectedRowsText = Localizer.GetLocalizationString("SelectedRowsText");
                        }
                    }
                    else
                    {
                        this._viewModel.IsApplyEnabled = false;
                        this._viewModel.SelectedRowsText = Localizer.GetLocalizationString("NoSelectedRowsText");
                    }
                }
            }
        }
        /// <summary>
        /// If the window closes for any reason other than opening units, the shared state goes back
        /// to WaitMode with no reload mode. If it closes to open units, only the one-shot
        /// NeedToOpenUnits flag is cleared so it does not carry into the next use. Either way the
        /// recorded selection is emptied and the popup flag is lowered.
        /// </summary>
        private void PlantDatabaseView_Closed(object sender, EventArgs e)
        {
            if (this._viewModel.NeedToOpenUnits == false)
            {
                ApplicationSettings.CurrentState = RequestId.WaitMode;
                ApplicationSettings.ReloadFormMode = ReloadFormMode.None;
            }
            else
            {
                this._viewModel.NeedToOpenUnits = false;
            }

            if (this._viewModel.SelectedDatabaseSource != null)
            {
                this._viewModel.SelectedDatabaseSource.SelectedItems.Clear();
            }
            this._viewModel.OpenPopup = false;
        }
        /// <summary>
        /// Clears the binding and removes the four handlers added in
        /// ShowDialog(PlantDatabaseViewModel), so the view model no longer calls into this window
        /// after it is gone.
        /// </summary>
        private void PlantDatabaseView_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = null;
            this._viewModel.OpenUnits -= OnOpenUnitsButtonClicked;
            this._viewModel.RequestUpdateColumnHeaders -= OnRequestUpdateColumnHeaders;
            this._viewModel.RequestInitializeHeaders -= OnRequestInitializeHeaders;
            this._viewModel.RequestGetColumnsToExport -= OnRequestGetColumnsToExport;
        }
        
        /// <summary>
        /// Closes without applying, so IsSucceed keeps the false set in ShowDialog.
        /// </summary>
        private void CancelPlantDatabaseSearch_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// The window closes with IsSucceed true only when the view model reports that the selected
        /// data was read. Otherwise it stays open.
        /// </summary>
        private void SetPlantDatabaseParametrs_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.GetSelectedDataFromDatabase())
            {
                this._viewModel.IsSucceed = true;
                this.Close();
            }
        }
               
        /// <summary>
        /// Ticks the clicked row and every row above it in the current view. The row colours are
        /// set from the clicked index upward and stop at the first index with no realized
        /// container. The data is then updated, and every header's filter values are refreshed from
        /// the same view.
        /// </summary>
        private void SelectAllRows_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                // The checkbox is expected to sit inside a DataGridRow, whose index starts both
                // the colouring loop and the data update.
                var row = VisualTreeHelperExtensions.FindParent<DataGridRow>(checkBox);
                int currentRowIndex = row.GetIndex();
                for (int i = currentRowIndex; i >= 0; i--)
                {
                    DataGridRow dataGridrow = (DataGridRow)PlantDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (dataGridrow != null)
                    {
                        Color lightBlueColor = (Color)ColorConverter.ConvertFromString("LightBlueHEXColor");
                        Color midnightBlueColor = (Color)ColorConverter.ConvertFromString("MidnightBlueHEXColor");
                        dataGridrow.Background = new SolidColorBrush(lightBlueColor);
                        dataGridrow.Foreground = new SolidColorBrush(midnightBlueColor);
                    }
                    else
                        break;
                }

                DataRowView dataRow = row.Item as DataRowView;
                if (dataRow != null)
                {
                    DataView union = dataRow.DataView;
                    List<DataRowView> list = new List<DataRowView>();
                    int index = 0;
                    // Find where the ticked row sits in the current view by matching its data row.
                    // Every row from the top of the view down to and including that one
                    // gets ticked.
                    int pos = union.Cast<DataRowView>().ToList().FindIndex(u => u.Row == dataRow.Row);
                    // pos is the view index of the clicked row, found by matching DataRow
                    // references. The rows at view indexes 0 to pos are collected. If no row
                    // matches, pos is −1 and nothing is collected.
                    while (index <= pos)
                    {
                        list.Add(dataRow.DataView[index]);
                        index++;
                    }

                    index = 0;
                    // Column 1 gets consecutive negative numbers ending at −1 at the clicked row.
                    // With pos = 2, rows 0, 1 and 2 get −3, −2 and −1 and are ticked in column 0.
                    int currentArrayIndex = -(pos+1);
                    while (index <= pos)
                    {
                        list[index].Row[1] = currentArrayIndex;
                        list[index].Row[0] = true;
                        index++;
                        currentArrayIndex++;
                    }
                }
                // Ticking changes the values in the view, so each header's filter value list is
                // rebuilt from the DataView.
                var gridHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);

                foreach (var header in gridHeaders)
                {
                    var sortPath = (header.Column as DataGridBoundColumn)?.SortMemberPath;
                    var customHeader = header.FindChild<GridColumnHeader>();
                    if (customHeader != null)
                    {
                        if (customHeader.DataContext is EnvColumnHeaderData headerData)
                        {
                            headerData.UpdateAllFilterColumnValues(sortPath, dataRow.DataView);
                        }
                    }
                }
            }

            PlantDataGrid.UpdateLayout();
        }
        /// <summary>
        /// Unticks the clicked row and every row below it. Row colours are reset from the clicked
        /// index downward, stopping at the first unrealized container. The data is then updated,
        /// and the header filter values are refreshed.
        /// </summary>
        private void SelectAllRows_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                var row = VisualTreeHelperExtensions.FindParent<DataGridRow>(checkBox);
                int currentRowIndex = row.GetIndex();
                for (int i = currentRowIndex; i < PlantDataGrid.Items.Count; i++)
                {
                    DataGridRow dataGridrow = (DataGridRow)PlantDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (dataGridrow != null)
                    {
                        dataGridrow.Background = Brushes.White;
                        dataGridrow.Foreground = Brushes.Black;
                    }
                    else
                        break;
                }

                DataRowView dataRow = row.Item as DataRowView;
                if (dataRow != null)
                {
                    int currentArrayIndex = 0;
                    int pos = dataRow.DataView.Count - 1;
                    // temp is the first view index whose column 1 text equals the clicked row's
                    // column 1 text. Rows from the last one back down to temp get column 1 set to
                    // 0 and column 0 set to false. Example: five rows numbered −3, −2, −1, 0, 0
                    // with the row at index 1 (−2) clicked gives temp = 1, so rows 4, 3, 2 and 1
                    // are cleared and row 0 keeps −3 and stays ticked.
                    int temp = dataRow.DataView.Cast<DataRowView>().ToList().FindIndex(u => dataRow.Row[1].ToString() == u.Row[1].ToString());
                    while (pos >= temp)
                    {
                        dataRow.DataView[pos].Row[1] = currentArrayIndex;
                        dataRow.DataView[pos].Row[0] = false;
                        pos--;
                    }
                }
                var gridHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);

                foreach (var header in gridHeaders)
                {
                    var sortPath = (header.Column as DataGridBoundColumn)?.SortMemberPath;
                    var customHeader = header.FindChild<GridColumnHeader>();
                    if (customHeader != null)
                    {
                        if (customHeader.DataContext is EnvColumnHeaderData headerData)
                        {
                            headerData.UpdateAllFilterColumnValues(sortPath, dataRow.DataView);
                        }
                    }
                }
            }

            PlantDataGrid.UpdateLayout();
        } 
        /// <summary>
        /// Resets colours from the top of the grid until the first unrealized container. Then every
        /// row in the grid's DataView gets column 1 set to 0 and column 0 set to false. The
        /// ItemsSource is expected to be a DataView.
        /// </summary>
        private void UnselectAllRowsButton_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < PlantDataGrid.Items.Count; i++)
            {
                DataGridRow dataGridrow = (DataGridRow)PlantDataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dataGridrow != null)
                {
                    dataGridrow.Background = Brushes.White;
                    dataGridrow.Foreground = Brushes.Black;
                }
                else
                    break;
            }
            var dataView = PlantDataGrid.ItemsSource as DataView;

            foreach (DataRowView row in dataView)
            {
                row.Row[1] = 0;
                row.Row[0] = false;
            }
            PlantDataGrid.UpdateLayout();
        }
        /// <summary>
        /// Closing and reopening an open popup makes WPF compute its placement again against the
        /// moved or resized target. A closed popup is left closed.
        /// </summary>
        private void RedrawPopup()
        {
            if (this.ColumnPopup.IsOpen)
            {
                this.ColumnPopup.IsOpen = false;
                this.ColumnPopup.IsOpen = true;
            }
        }
        /// <summary>
        /// Adds a placement callback and opens the popup. With custom placement, WPF tries the
        /// candidates in order and uses the first that fits on screen: just below the target,
        /// directly above it, 10% into it, at its top edge, at 90% of its height, and finally 11
        /// units down. Each x value except the third is offset.X + 2.
        /// </summary>
        public void InitiatePopup()
        {
            this.ColumnPopup.CustomPopupPlacementCallback += (popupSize, targetSize, offset) =>
                new CustomPopupPlacement[]
                {
                    new CustomPopupPlacement(new Point(offset.X + 2, targetSize.Height - 1), PopupPrimaryAxis.Horizontal),
                    new CustomPopupPlacement(new Point(offset.X + 2, -popupSize.Height), PopupPrimaryAxis.Horizontal),
                    new CustomPopupPlacement(new Point(targetSize.Width * 0.1, targetSize.Height * 0.1), PopupPrimaryAxis.Horizontal),
                    new CustomPopupPlacement(new Point(offset.X + 2, targetSize.Height - targetSize.Height), PopupPrimaryAxis.Horizontal),
                    new CustomPopupPlacement(new Point(offset.X + 2, targetSize.Height * 0.9), PopupPrimaryAxis.Horizontal),
                    new CustomPopupPlacement(new Point(offset.X + 2, 11), PopupPrimaryAxis.Horizontal)
                };
            this.ColumnPopup.IsOpen = true;
        }
        /// <summary>
        /// Hides every realized column whose header is not active. Each hidden column is recorded
        /// with its header data so that ExpandCollapsedColumns can restore it. The filter and sort
        /// toggles of a hidden column are switched off. The row filter is recomputed here only when
        /// none of the hidden columns had its filter on.
        /// </summary>
        private void CollapseEmptyColumns_Click(object sender, RoutedEventArgs e)
        {
            var gridHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);
            bool flag = true;
            bool needToUpdateFilter = false;
            foreach (var header in gridHeaders)
            {
                var customHeader = header.FindChild<GridColumnHeader>();
                if (customHeader != null)
                {
                    if (customHeader.DataContext is EnvColumnHeaderData headerData)
                    {
                        if (!headerData.IsActiveColumn)
                        {
                            if(header.Column != null)
                            {
                                if (flag)
                                {
                                    flag = false;
                                    // The list of collapsed columns is created on the first
                                    // column hidden in this pass if none exists yet. Columns
                                    // already in the list are kept.
                                    if (this._viewModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData == null)
                                        this._viewModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData = new List<(DataGridColumn Column, object DataContext)>();
                                }
                                header.Column.Visibility = Visibility.Collapsed;
                                // The record lives on TableFilter, so it is shared with
                                // ExpandCollapsedColumns and the filter logic, and collapsing
                                // again adds to the columns already recorded.
                                this._viewModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData.Add((header.Column, headerData));
                                if (headerData.IsFilterChecked)
                                {
                                    needToUpdateFilter = true;
                                    headerData.IsFilterChecked = false;
                                }
                                if (headerData.IsSortChecked)
                                {
                                    headerData.IsSortChecked = false;
                                }
                            }
                        }
                    }
                }
            }

            // Logic for collapsed columns
            if (needToUpdateFilter == false)
                this._viewModel.SelectedDatabaseSource.TableData.RowFilter = this._viewModel.SelectedDatabaseSource.TableFilter.UpdateFiltersAndSearch();
        }
        /// <summary>
        /// Shows each recorded column again. A layout pass runs after each one so that its header
        /// is realized before GetHeader looks for it, and the saved header data is put back as the
        /// DataContext. If anything was recorded, the record is replaced by an empty list and the
        /// row filter is recomputed.
        /// </summary>
        private void ExpandCollapsedColumns(object sender, RoutedEventArgs e)
        {
            if (this._viewModel != null)
            {
                if (this._viewModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData != null)
                {

                    foreach (var columnInfo in this._viewModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData)
                    {
                        columnInfo.Column.Visibility = Visibility.Visible;
                        this.PlantDataGrid.UpdateLayout();
                        var header = VisualTreeHelperExtensions.GetHeader(columnInfo.Column, this.PlantDataGrid);
                        if (header != null)
                        {
                            var customHeader = header.FindChild<GridColumnHeader>();
                            if (customHeader != null)
                            {
                                customHeader.DataContext = columnInfo.DataContext;
                            }
                        }
                    }
                    if (this._viewModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData.Any())
                    {
                        this._viewModel.SelectedDatabaseSource.TableFilter.СollapsedColumnsData = new List<(DataGridColumn Column, object DataContext)>();
                        this._viewModel.SelectedDatabaseSource.TableData.RowFilter = this._viewModel.SelectedDatabaseSource.TableFilter.UpdateFiltersAndSearch();
                    }
                }
            }
        }

        /// <summary>
        /// Enables the sort toggle named DataGridColumnHeaderName in the header of each bound
        /// column that has a SortMemberPath and a realized header.
        /// </summary>
        private void AllowSortForAllColumns_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataGridColumn column in this.PlantDataGrid.Columns)
            {
                var sortPath = (column as DataGridBoundColumn)?.SortMemberPath;
                if (sortPath != null)
                {
                    var header = VisualTreeHelperExtensions.GetHeader(column, this.PlantDataGrid);
                    if (header != null)
                    {
                        var toggleButton = header.FindChild<ToggleButton>("DataGridColumnHeaderName");
                        if (toggleButton != null)
                        {
                            toggleButton.IsEnabled = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unchecks and disables every header's sort toggle. If the grid is bound to a DataView,
        /// the row filter is replaced by the result of TableFilter.RemoveAllFilters, and each
        /// header's value list is rebuilt from that view.
        /// </summary>
        private void ClearAllSortSettings_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel != null)
            {
                var myDataView = this.PlantDataGrid.ItemsSource as DataView;

                foreach (DataGridColumn column in this.PlantDataGrid.Columns)
                {
                    var sortPath = (column as DataGridBoundColumn)?.SortMemberPath;
                    if (sortPath != null)
                    {
                        var header = VisualTreeHelperExtensions.GetHeader(column, this.PlantDataGrid);
                        if (header != null)
                        {
                            var toggleButton = header.FindChild<ToggleButton>("DataGridColumnHeaderName");
                            if (toggleButton != null)
                            {
                                toggleButton.IsChecked = false;
                                toggleButton.IsEnabled = false;
                            }
                        }
                    }
                }

                if(myDataView != null)
                {
                    myDataView.RowFilter = this._viewModel.SelectedDatabaseSource?.TableFilter.RemoveAllFilters();
                    var gridHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);

                    foreach (var header in gridHeaders)
                    {
                        var sortPath = (header.Column as DataGridBoundColumn)?.SortMemberPath;
                        var customHeader = header.FindChild<GridColumnHeader>();
                        if (customHeader != null)
                        {
                            if (customHeader.DataContext is EnvColumnHeaderData headerData)
                            {
                                headerData.UpdateAllFilterColumnValues(sortPath, myDataView);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every realized header's data as active. Unlike the disabling handler, this one
        /// does not check for a view model.
        /// </summary>
        private void EnableFilterForAllColumns_Click(object sender, RoutedEventArgs e)
        {
            var gridHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);
            foreach (var header in gridHeaders)
            {
                var sortPath = (header.Column as DataGridBoundColumn)?.SortMemberPath;
                var customHeader = header.FindChild<GridColumnHeader>();
                if (customHeader != null)
                {
                    if (customHeader.DataContext is EnvColumnHeaderData headerData)
                    {
                        headerData.IsActiveColumn = true;
                    }
                }
            }
        }
        /// <summary>
        /// Marks every realized header's data as inactive, which CollapseEmptyColumns_Click and
        /// OnRequestGetColumnsToExport then treat as a column to hide or leave out.
        /// </summary>
        private void DisableFilterForAllColumns_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel != null)
            {
                var gridHeaders = VisualTreeHelperExtensions.GetVisualChildCollection<DataGridColumnHeader>(this.PlantDataGrid);

                foreach (var header in gridHeaders)
                {
                    var sortPath = (header.Column as DataGridBoundColumn)?.SortMemberPath;
                    var customHeader = header.FindChild<GridColumnHeader>();
                    if (customHeader != null)
                    {
                        if (customHeader.DataContext is EnvColumnHeaderData headerData)
                        {
                            headerData.IsActiveColumn = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Closes the column popup directly. RedrawPopup does nothing while the popup is closed.
        /// </summary>
        private void ClosePopupSuggestions_Click(object sender, RoutedEventArgs e)
        {
            this.ColumnPopup.IsOpen = false;
        }
    }
}
