using PlantingFamilyManager.Common;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.PlantingDatabaseView.Controls;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PlantingFamilyManager.Views.PlantingDatabaseView
{
    /// <summary>
    /// Логика взаимодействия для SetPlantDatabaseView.xaml
    /// </summary>
    public partial class PlantDatabaseView : Window
    {
        /// <summary>
        /// The view model shared by every handler; it stays null until ShowDialog(vm) assigns it,
        /// and most handlers dereference it without a check, so the window is meant to be shown
        /// only through that overload.
        /// </summary>
        PlantDatabaseViewModel plantDatabaseModelView = null;

        public PlantDatabaseView()
        {
            // Builds the XAML tree first, so the named elements used below (databaseGrid, Popup)
            // exist before anything touches them.
            InitializeComponent();

            /* Name плагина */
            string _revitPluginName = Assembly.GetExecutingAssembly().GetName().Name;

            /* Иконка плагина */            
            this.Icon = MultiLan.ResourceConfigurator.Icon;
        }

        /// <summary>
        /// Control the attached property DataGridRowItemIndexProperty.
        /// </summary>
        public static readonly DependencyProperty DataGridRowItemIndexProperty = DependencyProperty.RegisterAttached("NumberGridRow", typeof(int), typeof(DataGridRow), new PropertyMetadata(0));



        /// <param name="plantDatabaseViewModel"></param>
        public void ShowDialog(PlantDatabaseViewModel plantDatabaseViewModel)
        {
            /* Store view model */
            this.plantDatabaseModelView = plantDatabaseViewModel;

            /* Subscribes to OpenUnits event from ViewModel */
            plantDatabaseModelView.OpenUnits += MakeUnitsWindowVisible;

            /* Subscribes to UpdateColumnHeaders event from ViewModel */
            plantDatabaseModelView.RequestUpdateColumnHeaders += UpdateColumnHeaders;

            /* Subscribes to InitializeHeaders event from ViewModel */
            plantDatabaseModelView.RequestInitializeHeaders += InitializeHeadersFromVM;


            // Lets the view model pull the export column list on demand; GetColumnsToExport reads
            // it from the live header controls, which only this window can reach.
            plantDatabaseModelView.RequestGetColumnsToExport += GetColumnsToExport;

            // Reset on every showing so that only ApplyParametersButton_Click, which sets it to
            // true, marks a successful run; any other way of closing leaves it false.
            plantDatabaseModelView.IsSucceed = false;

            // Bindings resolve against this view model, and ItemGrids_SelectionChanged reads it
            // back through DataContext.
            this.DataContext = plantDatabaseModelView;

            // Calls the parameterless base Window.ShowDialog(), which blocks until this window
            // closes.
            this.ShowDialog();
        }

        /// <summary>
        /// Событие срабатывает, когда в DataBaseSearchingViewModel выполняется команда 
        /// OpenUnitsCommand и устанавливается флаг OpenUnitsEvent. Закрываем текущее окно 
        /// и открываем MainWindow для настройки единиц отображения размеров в дальнейшем 
        /// окне DataBaseSearchingView, которое запустится из MainWindow.
        /// </summary>
        private void MakeUnitsWindowVisible()
        {
            // The state is switched before any window closes, because Window_Closed runs during
            // Close() below and reads the flag set next.
            ApplicationSettings.CurrentState = RequestId.UnitsPostableMode;
            // Tells Window_Closed to keep CurrentState as set above instead of resetting it to
            // WaitMode; Window_Closed then clears the flag again.
            plantDatabaseModelView.NeedToOpenUnits = true;
            plantDatabaseModelView.OpenPopup = false;

            // Only the direct owner decides the reload mode; an owner of any other type, or no
            // owner, leaves ReloadFormMode as it was.
            System.Windows.Window rootWindow = Owner;

            // поиск владельца нулевого окна
            if (rootWindow != null)
            {
                // For example, a window opened from a PlantingFamilyView owner yields
                // AfterEditDatabase.
                if (rootWindow is PlantingFamilyView)
                {
                    ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterEditDatabase;
                }
                else if (rootWindow is Views.CreateNewPlantingFamilyView.CreateNewFamilyView)
                {
                    ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterCreateDatabase;
                }
                else if (rootWindow is Views.DuplicateFamilyTypeView.DuplicateFamilyView)
                {
                    ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterDuplicateDatabase;
                }
            }
            
            // закрытие окон нулевого окна и его дочерних окон (до окна PlantingFamilyManagerView), 
            // окно PlantingFamilyManagerView исключают для обработки Revit API и дальнейшего 
            // автоматического открывания и перезагрузки с параметрами.
            Window current = this;
            // Closing this window first runs Window_Closed, which sees NeedToOpenUnits set and
            // therefore keeps the units state.
            current.Close();

            // Walks up the owner chain, closing each owner in turn, and stops at the first window
            // that has no owner.
            while (current.Owner != null)
            {
                current.Owner.Close();

                current = current.Owner;
            }

            // The flag is set before PostEscape is called, so it is already in place once that
            // call runs.
            ApplicationSettings.UserEsc = true;
            WindowPlacement.PostEscape();
        }

        /// <summary>
        /// Обновляем содержимое заголовков колонок таблицы после выполнения команд для работы 
        /// с базой данных в задачах Idling из-за невозможности обновления данных в этих заголовках
        /// через Panel_Loaded.
        /// </summary>
        private void UpdateColumnHeaders()
        {
            // Получаем список заголовков колонок
            List<DataGridColumnHeader> columnHeaders = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();

            // SortMemberPath is null for columns that are not DataGridBoundColumn; that null name
            // is passed on unchanged to the header view model.
            foreach (var header in columnHeaders)
            {
                // Получаем имя колонки
                string columnName = (header.Column as DataGridBoundColumn)?.SortMemberPath;

                // Находим предыдущий контент в заголовке
                GridColumnHeader existedHeader = header.FindChild<GridColumnHeader>();

                if (existedHeader != null)
                {
                    EnvColumnHeaderData headerViewModel = existedHeader.DataContext as EnvColumnHeaderData;

                    if (headerViewModel != null)
                    {
                        // Each header's filter value list is rebuilt from the full TableData of
                        // the selected source, so SelectedDatabaseSource must be set when the view
                        // model raises this request.
                        headerViewModel.UpdateAllFilterColumnValues(columnName, plantDatabaseModelView.SelectedDatabaseSource.TableData);
                    }                    
                }
            }
        }


        /// <summary>
        /// Этот метод выполняется из VM после LoadedPanel и осуществляет инициализацию
        /// заголовков.
        /// </summary>
        private void InitializeHeadersFromVM()
        {
            // Without a view model there is no Headers dictionary to bind from, so the request is
            // ignored.
            if (plantDatabaseModelView == null) return;

            // Queued at Loaded priority, below render and data-binding work, so the header visuals
            // that InitiateColumnComponents searches for have been created by the time it runs.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                InitiateColumnComponents();
            }));                       
        }


        /// <summary>
        /// Получает имя выбранной колонки и выбранный параметр по каждой активной
        /// колонке
        /// </summary>
        /// <returns></returns>
        private List<(EnvPlantingParameter, string)> GetColumnsToExport()
        {
            // Pairs the parameter chosen in a header with that column's SortMemberPath, in the
            // order the headers appear in the visual tree.
            List<(EnvPlantingParameter SelectedParameter, string ColumnName)> result =
                new List<(EnvPlantingParameter SelectedParameter, string ColumnName)>();

            List<DataGridColumnHeader> columnHeaders = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();
            foreach (var header in columnHeaders)
            {
                // Получаем имя колонки
                string columnName = (header.Column as DataGridBoundColumn)?.SortMemberPath;

                // Находим существующий контент в заголовке
                GridColumnHeader existedHeader = header.FindChild<GridColumnHeader>();
                if (existedHeader != null)
                {
                    EnvColumnHeaderData header_vm = existedHeader.DataContext as EnvColumnHeaderData;

                    if (header_vm != null)
                    {
                        // An active column with no chosen parameter, or with a parameter whose Id
                        // is null, is left out of the result and only raises IgnoredColumns; none
                        // of the flags set here is ever reset to false by this method.
                        if (header_vm.IsActiveColumn && (header_vm.SelectedParameter == null || header_vm.SelectedParameter.Id == null))
                        {
                            plantDatabaseModelView.IgnoredColumns = true;
                        }
                        else if (header_vm.IsActiveColumn && header_vm.SelectedParameter != null && header_vm.SelectedParameter.Id != null)
                        {
                            // If several active columns carry a type-name parameter,
                            // TypeColumnName ends up holding the last one in visual order.
                            if (header_vm.SelectedParameter.IsTypeName)
                            {
                                plantDatabaseModelView.IsTypeColumnExists = true;
                                plantDatabaseModelView.TypeColumnName = columnName;
                            }
                            
                            result.Add((header_vm.SelectedParameter, columnName));
                        }
                    }
                }
            }

            // An empty list means no active header had a usable parameter; the caller can tell
            // that case apart through IgnoredColumns.
            return result;
        }


        /// <summary>
        /// Возвращает Popup
        /// </summary>
        /// <returns></returns>
        public FrameworkElement GetPopupElement()
        {
            return this.Popup;
        }


        /// <summary>
        /// Refreshes the apply button and the selection text from the count of SelectedItems: zero
        /// disables the button, one and more than one get different texts, and a missing source
        /// counts as no selection.
        /// </summary>
        private void OpenUnits(object sender, RoutedEventArgs e)
        {            
            if (plantDatabaseModelView.SelectedDatabaseSource != null)
            {
                if (!plantDatabaseModelView.SelectedDatabaseSource.SelectedItems.Any())
                {
                    /* Кнопка запуска плагина выключена. */
                    plantDatabaseModelView.IsApplyEnabled = false;

                    /* Вывод количества выбранных типоразмеров. */
                    plantDatabaseModelView.SelectedRowsText = LocalizationHelper.Localize("Не выбраны типоразмеры.");
                }
                else
                {
                    /* Кнопка запуска плагина включена. */
                    plantDatabaseModelView.IsApplyEnabled = true;

                    // For example, 3 selected rows enable the button and show the text for several
                    // items.
                    if (plantDatabaseModelView.SelectedDatabaseSource.SelectedItems.Count == 1)
                    {
                        /* Вывод количества выбранных типоразмеров. */
                        plantDatabaseModelView.SelectedRowsText = LocalizationHelper.Localize("Выбрано 1 типоразмер.");
                    }
                    else
                    {
                        /* Вывод количества выбранных типоразмеров. */
                        plantDatabaseModelView.SelectedRowsText = LocalizationHelper.Localize("Выбрано несколько типоразмеров.");
                    }
                }
            }
            else
            {
                plantDatabaseModelView.SelectedRowsText = LocalizationHelper.Localize("Не выбраны типоразмеры.");
                plantDatabaseModelView.IsApplyEnabled = false;
            }            
        }


        private void databaseGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Stores a 1-based row number on the container through the attached property; the
            // container at index 0 shows 1, and reused containers get their current index again.
            e.Row.SetValue(DataGridRowItemIndexProperty, e.Row.GetIndex() + 1);

            /* Display selected values in a distinctive color */
            DataRowView item = e.Row.Item as DataRowView;

            /* Display selected values in a distinctive color */
            bool isSelected = (bool)item.Row[0];

            // Row[0] is read as a bool, so the first table column must be the check flag; both
            // branches set the colours so that a container reused for another item never keeps an
            // earlier item's look.
            if (isSelected)
            {
                Color backgroundColor = (Color)ColorConverter.ConvertFromString("#FFD4D7D9");
                Color foreColor = (Color)ColorConverter.ConvertFromString("#FF484D51");
                e.Row.Background = new SolidColorBrush(backgroundColor);
                e.Row.Foreground = new SolidColorBrush(foreColor);
            }
            else
            {
                e.Row.Background = Brushes.White;
                e.Row.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Pairs with LoadingRow: the number is removed when a container is released and set again
        /// when it is reused.
        /// </summary>
        private void databaseGrid_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            /* Clean up so the row index doesn't get printed on each row */
            e.Row.ClearValue(DataGridRowItemIndexProperty);
        }

        /// <summary>
        /// Runs after the grid has generated its columns from the DataView; UpdateLayout is forced
        /// so that the header visuals exist before header initialization reaches for them.
        /// </summary>
        private void DatabaseGrid_AutoGeneratedColumns(object sender, EventArgs e)
        {
            databaseGrid.UpdateLayout();

            // In reload mode the headers are initialized with true and HideUnchecked is toggled
            // once; ReloadMode is then cleared so that the next column generation takes the other
            // branch.
            if (plantDatabaseModelView.ReloadMode)
            {
                plantDatabaseModelView.InitializeColumnHeaders(true);

                if (plantDatabaseModelView.HideUnchecked)
                {
                    // Setting the opposite value and then the original one leaves HideUnchecked
                    // unchanged but runs its setter twice; for example true becomes false and then
                    // true again.
                    plantDatabaseModelView.HideUnchecked = false;
                    plantDatabaseModelView.HideUnchecked = true;
                }
                else
                {
                    plantDatabaseModelView.HideUnchecked = true;
                    plantDatabaseModelView.HideUnchecked = false;
                }

                plantDatabaseModelView.ReloadMode = false;
            }
            else
            {
                // The non-reload path also forces a layout before InitializeColumnHeaders(false),
                // so the headers are present in that case as well.
                databaseGrid.UpdateLayout();
                plantDatabaseModelView.InitializeColumnHeaders(false);
            }

            databaseGrid.UpdateLayout();
        }


        /// <summary>
        /// The popup is reopened so that its position follows the window when the window is
        /// resized.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshPopup();
        }

        /// <summary>
        /// Same as for size changes: moving the window reopens the popup so that its placement is
        /// computed again.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            RefreshPopup();
        }

        private void DatabaseGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // For bool properties the DataGrid generates a checkbox column; it is kept editable,
            // styled from the window resources and fixed at 25 units wide.
            if (e.PropertyType == typeof(bool))
            {
                e.Column.IsReadOnly = false;

                // Check box column 
                var column = e.Column as DataGridCheckBoxColumn;
                column.HeaderTemplate = (DataTemplate)this.Resources["check-box-header-template"];
                column.ElementStyle = (Style)this.Resources["check-box-element-style"];
                column.EditingElementStyle = (Style)this.Resources["check-box-editing-element-style"];
                column.MinWidth = 25;
                column.MaxWidth = 25;
            }
            else if (e.PropertyType == typeof(int))
            {
                // Integer columns get no grid column, so a value such as the Row[1] marker stays
                // in the table but is never shown.
                e.Cancel = true;
            }
            else
            {
                // All remaining columns are read-only and 200 units wide.
                e.Column.Width = 200;
                e.Column.IsReadOnly = true;
            }
        }

        private void databaseGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Edits in the first two displayed columns never update the header filters.
            if (e.Column.DisplayIndex > 1)
            {
                string propertyPath = (e.Column as DataGridBoundColumn)?.SortMemberPath;

                // Finds the header of the edited column so that its filter value list can be
                // patched for this one cell.
                var header = e.Column.GetHeader(sender as DataGrid);

                if (header != null)
                {
                    GridColumnHeader gridHeader = header.FindChild<GridColumnHeader>();

                    if (gridHeader != null)
                    {
                        EnvColumnHeaderData headerViewModel = gridHeader.DataContext as EnvColumnHeaderData;

                        if (headerViewModel != null)
                        {
                            DataRowView dataRowView = e.Row.Item as DataRowView;
                            if (dataRowView != null)
                            {
                                /* Check if element has a IsUnchecked marker */
                                bool isUnchecked = Convert.ToBoolean(dataRowView.Row["IsUnchecked"]);

                                // Only rows whose IsUnchecked column is false pass the old cell
                                // text and the new TextBox text to the header's filter list.
                                if (!isUnchecked)
                                {
                                    // The old value comes from the item array one slot before the
                                    // display index; for example, an edit in display column 3
                                    // reads ItemArray[2].
                                    string cellContentValue = dataRowView.Row.ItemArray[e.Column.DisplayIndex - 1].ToString();
                                    headerViewModel.UpdateSpecificFilterColumnValue(cellContentValue, ((TextBox)e.EditingElement).Text);
                                }
                            }                            
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Handles the SelectionChanged event of the ItemGrid element.
        /// </summary>
        private void ItemGrids_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps SelectedDatabaseSource.SelectedItems in step with the grid's selection by
            // applying only the change: removed rows are taken out first, then added rows are put
            // in.
            DataGrid grid = sender as DataGrid;
            if (grid != null)
            {
                var viewModel = this.DataContext as PlantDatabaseViewModel;
                if (viewModel != null)
                {
                    /* Remove previously selected items from the view model */
                    foreach (var removedItem in e.RemovedItems)
                    {
                        var dataRow = removedItem as DataRowView;
                        if (dataRow != null)
                        {
                            // Removal of a row that is not in the list has no effect on the list,
                            // so the removal list can safely include rows the view model never
                            // held.
                            viewModel.SelectedDatabaseSource.SelectedItems.Remove(dataRow);
                        }
                    }

                    /* Add the newly selected items to the view model */
                    foreach (var addedItem in e.AddedItems)
                    {
                        var dataRow = addedItem as DataRowView;
                        if (dataRow != null)
                        {
                            viewModel.SelectedDatabaseSource.SelectedItems.Add(dataRow);
                        }
                    }


                    // Applies the same apply-button and text rules as OpenUnits, based on the
                    // selection count after the update.
                    if (viewModel.SelectedDatabaseSource.SelectedItems.Any())
                    {
                        /* Доступен запуск плагина. */
                        plantDatabaseModelView.IsApplyEnabled = true;

                        if (plantDatabaseModelView.SelectedDatabaseSource.SelectedItems.Count == 1)
                        {
                            plantDatabaseModelView.SelectedRowsText = LocalizationHelper.Localize("Выбрано 1 типоразмер.");
                        }
                        else
                        {
                            /* Вывод количества выбранных типоразмеров. */
                            plantDatabaseModelView.SelectedRowsText = LocalizationHelper.Localize("Выбрано несколько типоразмеров.");
                        }
                    }
                    else
                    {
                        /* Недоступен запуск плагина. */
                        /* Кнопка запуска плагина выключена. */
                        plantDatabaseModelView.IsApplyEnabled = false;

                        /* Вывод количества выбранных типоразмеров. */
                        plantDatabaseModelView.SelectedRowsText = LocalizationHelper.Localize("Не выбраны типоразмеры.");
                    }
                }
            }
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // A normal close returns the application to WaitMode with no reload; a close caused by
            // MakeUnitsWindowVisible only uses up the flag and keeps the state it set.
            if (!plantDatabaseModelView.NeedToOpenUnits)
            {
                ApplicationSettings.CurrentState = RequestId.WaitMode;
                ApplicationSettings.ReloadFormMode = ReloadFormMode.None;
            }
            else
            {
                plantDatabaseModelView.NeedToOpenUnits = false;
            }

            // The selection is emptied so that a later showing with the same view model starts
            // with no selected rows.
            if (plantDatabaseModelView.SelectedDatabaseSource != null)
            {
                plantDatabaseModelView.SelectedDatabaseSource.SelectedItems.Clear();
            }

            // Closes the popup on every close path.
            plantDatabaseModelView.OpenPopup = false;
        }


        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            /* Clean up the DataContext */
            this.DataContext = null;

            // Removes exactly the four handlers added in ShowDialog, so the view model no longer
            // holds references back to this window.
            plantDatabaseModelView.OpenUnits -= MakeUnitsWindowVisible;
            plantDatabaseModelView.RequestUpdateColumnHeaders -= UpdateColumnHeaders;
            plantDatabaseModelView.RequestInitializeHeaders -= InitializeHeadersFromVM;
            plantDatabaseModelView.RequestGetColumnsToExport -= GetColumnsToExport;
        }


        /// <summary>
        /// Handles the Click event of the CloseButton element.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {            
            // Closing here leaves IsSucceed false, and Window_Closed resets the shared state to
            // WaitMode.
            this.Close();
        }


        /// <summary>
        /// Handles the Click event of the ApplyParametersButton element.
        /// </summary>
        private void ApplyParametersButton_Click(object sender, RoutedEventArgs e)
        {
            // The view model decides whether the selection can be applied; on false the window
            // stays open and IsSucceed stays false.
            bool isClosingAllowed = plantDatabaseModelView.GetSelectedDataFromDatabase();

            if (isClosingAllowed)
            {
                plantDatabaseModelView.IsSucceed = true;
                this.Close();                
            }
        }

        /// <summary>
        /// switch visibility for non-checked values in all columns
        /// </summary>
        private void CheckIsVisible(object sender, RoutedEventArgs e)
        {
            // Runs when a row checkbox is checked; it marks that row and every row above it, both
            // in colour and in the table data.
            CheckBox checkBox = sender as CheckBox;

            if (checkBox != null)
            {
                // The colour loop walks from the checked row up to index 0 and stops at the first
                // row that has no generated container.
                DataGridRow checkedRow = checkBox.FindParent<DataGridRow>();

                /* Выделяем цветом отмеченную строку и строки над ней */
                for (int i = checkedRow.GetIndex(); i >= 0; i--)
                {
                    var row = databaseGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;

                    if (row == null)
                    {
                        break;
                    }

                    Color backgroundColor = (Color)ColorConverter.ConvertFromString("#FFD4D7D9");
                    Color foreColor = (Color)ColorConverter.ConvertFromString("#FF484D51");
                    row.Background = new SolidColorBrush(backgroundColor);
                    row.Foreground = new SolidColorBrush(foreColor);
                }

                /* Получаем серию значений для отображения */
                var row1 = checkedRow.Item as DataRowView;

                if (row1 != null) // row содержит строку
                {
                    // Finds the row's position in the DataView by reference, so the position is in
                    // the view's current order, after any sort or filter.
                    var item = (from DataRowView slist in row1.DataView select slist).ToList().FindIndex((i) => i == row1);

                    var list = new List<DataRowView>();

                    // Collects the rows at view positions 0 through that position, the checked row
                    // included.
                    for (int i = 0; i <= item; i++)
                    {
                        list.Add(row1.DataView[i]);
                    }

                    // Writes markers that count up to -1 at the checked row and sets the flag; for
                    // example a check at position 2 gives the markers -3, -2 and -1 to rows 0, 1
                    // and 2.
                    for (int i = 0, index = -(item + 1); i <= item; i++, index++)
                    {
                        list[i].Row[1] = index;
                        list[i].Row[0] = true;
                    }
                }

                // After the data changes, every header rebuilds its filter value list from the
                // same DataView.
                var headers = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();
                foreach (var header in headers)
                {
                    // Получаем имя колонки
                    string columnName = (header.Column as DataGridBoundColumn)?.SortMemberPath;

                    // Находим предыдущий контент в заголовке
                    GridColumnHeader existedHeader = header.FindChild<GridColumnHeader>();

                    if (existedHeader != null)
                    {
                        EnvColumnHeaderData headerViewModel = existedHeader.DataContext as EnvColumnHeaderData;

                        if (headerViewModel != null)
                        {
                            headerViewModel.UpdateAllFilterColumnValues(columnName, row1.DataView);
                        }
                    }
                }
            }

            /* Обновляем список наполнения фильтра в заголовках */
            databaseGrid.UpdateLayout();
        }

        private void CheckIsUnvisible(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;

            if (checkBox != null)
            {
                // Runs when a row checkbox is unchecked; it clears that row and every row below
                // it, so the checked rows stay a leading run of the view.
                DataGridRow uncheckedRow = checkBox.FindParent<DataGridRow>();

                /* reset background colors*/
                for (int i = uncheckedRow.GetIndex(); i < databaseGrid.Items.Count; i++)
                {
                    // The colour reset runs from the unchecked row to the end and stops at the
                    // first row that has no generated container.
                    var row = databaseGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;

                    if (row == null)
                    {
                        break;
                    }
                    row.Background = Brushes.White;
                    row.Foreground = Brushes.Black;
                }

                var column = uncheckedRow.Item as DataRowView;

                if (column != null) // если чекбокс в строке с данными (не в пустой)
                {
                    /* Workaround for unchecking */
                    int index = column.DataView.Count - 1;
                    // Finds the unchecked row's position in the view's current order by reference.
                    var item = (from DataRowView slist in column.DataView select slist).ToList().FindIndex((i) => i == column);
                    // Clears from the last row back to that position; with 5 rows and an uncheck
                    // at position 2, rows 4, 3 and 2 get marker 0 and flag false.
                    for (; index >= item; index--)
                    {
                        column.DataView[index].Row[1] = 0;
                        column.DataView[index].Row[0] = false;
                    }
                }

                // Rebuilds every header's filter value list from the updated view.
                var headers = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();
                foreach (var header in headers)
                {
                    // Получаем имя колонки
                    string columnName = (header.Column as DataGridBoundColumn)?.SortMemberPath;

                    // Находим предыдущий контент в заголовке
                    GridColumnHeader existedHeader = header.FindChild<GridColumnHeader>();

                    if (existedHeader != null)
                    {
                        EnvColumnHeaderData headerViewModel = existedHeader.DataContext as EnvColumnHeaderData;

                        if (headerViewModel != null)
                        {
                            headerViewModel.UpdateAllFilterColumnValues(columnName, column.DataView);
                        }
                    }
                }
            }


            /* Обновляем список наполнения фильтра в заголовках */
            databaseGrid.UpdateLayout();
        }


        /// <summary>
        /// Clears the marks of all rows
        /// </summary>
        private void AllChecked_Click(object sender, RoutedEventArgs e)
        {
            // Resets the colours of the generated row containers from the top and stops at the
            // first index that has no container.
            for (int i = 0; i < databaseGrid.Items.Count; i++)
            {
                var row = databaseGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;

                if (row == null)
                {
                    break;
                }

                row.Background = Brushes.White;
                row.Foreground = Brushes.Black;

            }

            // Enumerating a DataView yields only the rows that pass its current RowFilter, so rows
            // that are filtered out keep their flags and markers.
            var rows = (databaseGrid.ItemsSource as DataView);
            foreach (DataRowView row in rows)
            {
                row.Row[1] = 0;
                row.Row[0] = false;
            }

            /* Обновляем список наполнения фильтра в заголовках */
            databaseGrid.UpdateLayout();
        }


        private void RefreshPopup()
        {
            // Closing and reopening makes the popup run its placement again; a closed popup stays
            // closed.
            if (Popup.IsOpen == true)
            {
                Popup.IsOpen = false;
                Popup.IsOpen = true;
            }            
        }

        /// <summary>Places the popup at the top right corner of the grid it is opened over.</summary>
        private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            // Aligns the popup's right edge with the target's right edge at the top; a target 800
            // wide and a popup 300 wide give the point (500, 0).
            return new[] { new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, 0), PopupPrimaryAxis.Horizontal) };
        }

        public void InitiatePopup()
        {
            // The callback is attached before the popup opens, so the first placement already uses
            // it.
            Popup.CustomPopupPlacementCallback += PlacePopup;
            Popup.IsOpen = true;
        }

        private void InitiateColumnComponents()
        {
            // Получаем список заголовков колонок
            List<DataGridColumnHeader> columnHeaders = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();

            // If no headers exist yet, one forced layout is tried before searching again; if there
            // are still none, the loop does nothing.
            if (columnHeaders.Count == 0)
            {
                databaseGrid.UpdateLayout();
                columnHeaders = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();
            }

            foreach (var header in columnHeaders)
            {
                // Получаем имя колонки
                string columnName = (header.Column as DataGridBoundColumn)?.SortMemberPath;

                // Columns without a SortMemberPath cannot be looked up in Headers and are skipped.
                if (!string.IsNullOrEmpty(columnName))
                {
                    // Находим существующий контент в заголовке
                    GridColumnHeader existedHeader = header.FindChild<GridColumnHeader>();

                    // Only a header whose name has an entry in the view model's Headers gets a new
                    // DataContext; the others keep the one they had.
                    if (existedHeader != null)
                    {
                        // полумаем данные для отображения в заголовке
                        if (plantDatabaseModelView.Headers.TryGetValue(columnName, out EnvColumnHeaderData headerData))
                        {
                            // устанавливаем контекст данных для заголовка
                            existedHeader.DataContext = headerData;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// collapse inactive columns
        /// </summary>
        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            // Получаем список заголовков колонок
            List<DataGridColumnHeader> columnHeaders = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();

            // isUpdatingTable lets the collapsed-column list be checked and created only once, at
            // the first inactive column; isFilterChecked records whether any collapsed column had
            // an active filter.
            var isUpdatingTable = true;
            var isFilterChecked = false;

            foreach (DataGridColumnHeader header in columnHeaders)
            {
                GridColumnHeader hideGridColumnHeader = header.FindChild<GridColumnHeader>();

                if (hideGridColumnHeader != null)
                {
                    EnvColumnHeaderData headerViewModel = hideGridColumnHeader.DataContext as EnvColumnHeaderData;

                    if (headerViewModel != null)
                    {
                        // Inactive columns are collapsed; active ones are left as they are.
                        if (!headerViewModel.IsActiveColumn)
                        {
                            // Collapse Visible in header Column
                            if (header.Column != null)
                            {
                                if (isUpdatingTable)
                                {
                                    isUpdatingTable = false;
                                    // The collapsed list is created on the first inactive column
                                    // found if none exists yet; columns already in it are kept.
                                    if (plantDatabaseModelView.SelectedDatabaseSource.TableFilter.СollapsedColumnsData == null)
                                        plantDatabaseModelView.SelectedDatabaseSource.TableFilter.СollapsedColumnsData = new List<(DataGridColumn, object)>();
                                }

                                // The column and its header view model are saved together so that
                                // Expand_Click can restore both the visibility and the header's
                                // DataContext.
                                header.Column.Visibility = System.Windows.Visibility.Collapsed;

                                plantDatabaseModelView.SelectedDatabaseSource.TableFilter
                                    .СollapsedColumnsData.Add((header.Column, headerViewModel));

                                /* Очищаем ранее заданные настройки фильтрации у свернутых колонок */
                                if (headerViewModel.IsFilterChecked)
                                {
                                    // Collapsing clears the column's filter and records that a
                                    // filter was turned off.
                                    isFilterChecked = true;
                                    headerViewModel.IsFilterChecked = false;
                                }

                                /* Очищаем ранее заданные настройки сортировки у свернутых колонок */
                                if (headerViewModel.IsSortChecked)
                                {
                                    headerViewModel.IsSortChecked = false;
                                }
                            }
                        }                        
                    }
                }
            }

            // The row filter is rebuilt here only when no collapsed column had a filter checked.
            if (!isFilterChecked)
                plantDatabaseModelView.SelectedDatabaseSource.TableData.RowFilter = plantDatabaseModelView.SelectedDatabaseSource.TableFilter.UpdateFiltersAndSearch();
        }

        /// <summary>
        /// expand collapsed columns
        /// </summary>
        private void Expand_Click(object sender, RoutedEventArgs e)
        {
            if (plantDatabaseModelView != null)
            {
                // Without a saved collapsed list, Expand does nothing.
                if (plantDatabaseModelView.SelectedDatabaseSource.TableFilter.СollapsedColumnsData != null)
                {
                    foreach ((DataGridColumn dataGridColumn, object eVMHeader) in plantDatabaseModelView.SelectedDatabaseSource.TableFilter.СollapsedColumnsData)
                    {
                        // A layout is forced after each column becomes visible, so its header
                        // visual exists before GetHeader and FindChild search for it.
                        dataGridColumn.Visibility = System.Windows.Visibility.Visible;
                        this.databaseGrid.UpdateLayout();
                        // Restores the header view model saved by Hide_Click, because the header's
                        // visual content can lose the DataContext it had before.
                        var header = dataGridColumn.GetHeader(databaseGrid);
                        if (header != null)
                        {
                            GridColumnHeader collapsedHeader = header.FindChild<GridColumnHeader>();

                            if (collapsedHeader != null)
                            {
                                collapsedHeader.DataContext = eVMHeader;
                            }
                        }
                    }

                    // Once restored, the saved list is emptied (hiding adds to it) and the row filter
                    // is rebuilt.
                    if (plantDatabaseModelView.SelectedDatabaseSource.TableFilter.СollapsedColumnsData.Any())
                    {
                        plantDatabaseModelView.SelectedDatabaseSource.TableFilter.СollapsedColumnsData
                            = new List<(DataGridColumn dataGridColumn, object eVMHeader)>();

                        plantDatabaseModelView.SelectedDatabaseSource.TableData.RowFilter = 
                            plantDatabaseModelView.SelectedDatabaseSource.TableFilter.UpdateFiltersAndSearch();
                    }
                }
            }            
        }


        private void Checked_Columns(object sender, RoutedEventArgs e)
        {           
            // Enables the FilterToggle in the header of every bound column; columns without a
            // SortMemberPath are skipped.
            foreach (var rColumn in databaseGrid.Columns)
            {
                string propertyPath = (rColumn as DataGridBoundColumn)?.SortMemberPath;
                if (propertyPath != null)
                {
                    var header = rColumn.GetHeader(databaseGrid);

                    if (header != null)
                    {
                        var rToggle = header.FindChild<ToggleButton>("FilterToggle");

                        if (rToggle != null)
                        {
                            rToggle.IsEnabled = true;
                        }
                    }
                }
            }
        }

        private void Unchecked_Columns(object sender, RoutedEventArgs e)
        {
            if (plantDatabaseModelView != null)
            {
                // Turns off and disables every bound column's FilterToggle before the filters are
                // removed.
                foreach (var rColumn in databaseGrid.Columns)
                {
                    string propertyPath = (rColumn as DataGridBoundColumn)?.SortMemberPath;

                    if (propertyPath != null)
                    {
                        var header = rColumn.GetHeader(databaseGrid);

                        if (header != null)
                        {
                            var rToggle = header.FindChild<ToggleButton>("FilterToggle");

                            if (rToggle != null)
                            {
                                rToggle.IsChecked = false;
                                rToggle.IsEnabled = false;
                            }
                        }
                    }
                }

                // If ItemsSource is not a DataView, the toggles are still turned off but no filter
                // or header list is changed.
                DataView rows = (databaseGrid.ItemsSource as DataView);

                if (rows != null)
                {
                    // The row filter is replaced by the string from RemoveAllFilters; when there
                    // is no selected source, the null-conditional gives null.
                    rows.RowFilter = plantDatabaseModelView.SelectedDatabaseSource?.TableFilter.RemoveAllFilters();

                    // With the filters gone, every header rebuilds its value list from the full,
                    // unfiltered view.
                    var headers = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();
                    foreach (var header in headers)
                    {
                        // Получаем имя колонки
                        string columnName = (header.Column as DataGridBoundColumn)?.SortMemberPath;

                        // Находим предыдущий контент в заголовке
                        GridColumnHeader existedHeader = header.FindChild<GridColumnHeader>();

                        if (existedHeader != null)
                        {
                            EnvColumnHeaderData headerViewModel = existedHeader.DataContext as EnvColumnHeaderData;

                            if (headerViewModel != null)
                            {
                                headerViewModel.UpdateAllFilterColumnValues(columnName, rows);
                            }
                        }
                    }
                }
            }
        }


        private void AllUnsorted_Click(object sender, RoutedEventArgs e)
        {
            // Marks every header's column as active; GetColumnsToExport and Hide_Click read this
            // flag.
            List<DataGridColumnHeader> columnHeaders = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();

            foreach (var header in columnHeaders)
            {
                // Получаем имя колонки
                string columnName = (header.Column as DataGridBoundColumn)?.SortMemberPath;
                
                // Находим предыдущий контент в заголовке
                GridColumnHeader existedHeader = header.FindChild<GridColumnHeader>();

                if (existedHeader != null)
                {
                    EnvColumnHeaderData headerViewModel = existedHeader.DataContext as EnvColumnHeaderData;

                    if (headerViewModel != null)
                    {
                        // Only headers that already have an EnvColumnHeaderData context are
                        // changed.
                        headerViewModel.IsActiveColumn = true;
                    }
                }
            }
        }

        private void NotAllUnsorted_Click(object sender, RoutedEventArgs e)
        {
            if (plantDatabaseModelView != null)
            {
                List<DataGridColumnHeader> columnHeaders = databaseGrid.GetVisualChildCollection<DataGridColumnHeader>();

                foreach (var header in columnHeaders)
                {
                    // Получаем имя колонки
                    string columnName = (header.Column as DataGridBoundColumn)?.SortMemberPath;

                    // Находим предыдущий контент в заголовке
                    GridColumnHeader existedHeader = header.FindChild<GridColumnHeader>();

                    if (existedHeader != null)
                    {
                        EnvColumnHeaderData headerViewModel = existedHeader.DataContext as EnvColumnHeaderData;

                        if (headerViewModel != null)
                        {
                            // Marking every column inactive means a later Hide_Click collapses all
                            // of them.
                            headerViewModel.IsActiveColumn = false;
                        }
                    }
                }
            }
        }


        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closes only the popup; the window stays open.
            Popup.IsOpen = false;
        }

    }
}
