/*
 * Loads a spreadsheet into a data grid, lets the user map each grid column to a Revit family-type
 * parameter through the column headers, and turns the mapped cells into per-row data for import.
 * Adding a source reads the file into a sorted DataView and makes it the only source. It then
 * refreshes the selected family symbol, which builds the parameter list and rebuilds the headers.
 * Header state lives in EnvColumnHeaderData objects set as the DataContext of GridColumnHeader
 * controls found in the grid's visual tree. Search, header setup and data collection each walk
 * that tree again. ImportListViewModel and the window must be set before a source is selected or
 * headers are built.
 */
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.Headers;
using ImportList.UI.Views.DataBaseView.ViewModels.Common;
using ImportList.UI.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GroupedCmbForRevitFamilies;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.ViewModels;
using Microsoft.Win32;
using MultiLan;
using Clp = ImportList.Common.LanguagesResources.windowForming.ConstParameter;
using Cl = ImportList.Common.LanguagesResources.messageBoxLng.MessageBoxesCommon;
using Win = System.Windows;

namespace ImportList.UI.Views.DataBaseView.ViewModels
{
    public class GeneralDatabaseViewModel : INotifyPropertyChanged
    {
        private Document _doc;
        private string _selectedRowsText;
        private ImportListWindow _importListWindow;
        private bool _multiSelectNeeded;
        private ObservableCollection<EnvDatabaseSource> _databaseSources;
        private EnvDatabaseSource _selectedDatabaseSource;
        private Dictionary<string, EnvColumnHeaderData> _headers;
        private string _searchText;
        private bool _hideUnchecked;
        private bool _enableFilters;
        private bool _activateAll;
        private bool _openPopup;
        private List<EnvDataFromDatabase> _dataFromDatabase;
        private ImportListViewModel _importListViewModel;
        /// <summary>
        /// Family symbols grouped by family name and sorted by family, then type. It is built once
        /// in the constructor and later searched by Id to find the parameters of the symbol picked
        /// in the families combobox.
        /// </summary>
        private ListCollectionView FListCollectionView;
        private ObservableCollection<EnvPlantingParameter> _srcParameters;
        private ICommand _addNewDatabaseSourceCommand;
        private ICommand _searchInDatabaseCommand;
        private ICommand _openUnitsCommand;
        private bool _isSucceed = false;
        private bool _isApplyEnabled = false;
        private bool _reloadMode = false;
        private bool _needToOpenUnits = false;
        private bool _isTypeColumnExists = false;
        private ElementId _selectedTypeForDuplicateOnly = null;

        /// <summary>
        /// Headers starts empty, so the first InitializeColumnHeaders call has no earlier column
        /// choices to restore. The multiSelect flag decides whether GetDataFromDataBase clones
        /// parameters per cell.
        /// </summary>
        public GeneralDatabaseViewModel(ImportListWindow importListWindow, Document doc, List<FamilySymbol> familySymbols, bool multiSelect)
        {
            FListCollectionView = new ListCollectionView(PlantingFilters.ToPlantingFamilySymbols(familySymbols));
            FListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription(ConstParameters.FAMILY_NAME_PARAM));
            FListCollectionView.SortDescriptions.Add(new SortDescription(ConstParameters.FAMILY_NAME_PARAM, ListSortDirection.Ascending));
            FListCollectionView.SortDescriptions.Add(new SortDescription(ConstParameters.TYPE_NAME_PARAM, ListSortDirection.Ascending));
            Doc = doc;
            ImportListWindow = importListWindow;
            MultiSelectNeeded = multiSelect;
            SelectedRowsText = Localizer.Translate(Cl._183);
            _databaseSources = new ObservableCollection<EnvDatabaseSource>();
            _headers = new Dictionary<string, EnvColumnHeaderData>();
            SrcParameters = new ObservableCollection<EnvPlantingParameter>();
            
            // These defaults are the same ones ResetGridData restores each time the headers are
            // rebuilt.
            ActivateAll = false;
            EnableFilters = true;
            HideUnchecked = false;
            OpenPopup = false;
            ReloadMode = false;
            NeedToOpenUnits = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke makes raising a change with no subscribers a no-op.
        /// </summary>
        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public ImportListViewModel ImportListViewModel
        {
            get => _importListViewModel;
            set
            {
                _importListViewModel = value;
                OnPropertyChanged(nameof(ImportListViewModel));
            }
        }

        public Document Doc
        {
            get => _doc;
            set
            {
                _doc = value;
                OnPropertyChanged(nameof(Doc));
            }
        }

        public bool IsSucceed
        {
            get => _isSucceed;
            set
            {
                _isSucceed = value;
                OnPropertyChanged(nameof(IsSucceed));
            }
        }

        public bool IsApplyEnabled
        {
            get => _isApplyEnabled;
            set
            {
                _isApplyEnabled = value;
                OnPropertyChanged(nameof(IsApplyEnabled));
            }
        }

        public string SelectedRowsText
        {
            get => _selectedRowsText;
            set
            {
                _selectedRowsText = value;
                OnPropertyChanged(nameof(SelectedRowsText));
            }
        }

        public bool MultiSelectNeeded
        {
            get => _multiSelectNeeded;
            set
            {
                _multiSelectNeeded = value;
                OnPropertyChanged(nameof(MultiSelectNeeded));
            }
        }

        public ObservableCollection<EnvDatabaseSource> DatabaseSources
        {
            get => _databaseSources;
            set
            {
                _databaseSources = value;
                OnPropertyChanged(nameof(DatabaseSources));
            }
        }

        public EnvDatabaseSource SelectedDatabaseSource
        {
            get => _selectedDatabaseSource;
            set
            {
                _selectedDatabaseSource = value;
                // ImportListViewModel is dereferenced here, so it must be assigned before any
                // source is selected. Import properties stay enabled only while a source is
                // selected.
                ImportListViewModel.IsEnabledImportProperties = (value != null);
                OnPropertyChanged(nameof(SelectedDatabaseSource));
            }
        }

        /// <summary>
        /// Keyed by each bound column's SortMemberPath. It is replaced wholesale in
        /// InitializeColumnHeaders, which also picks default mappings by position in this
        /// dictionary's enumeration.
        /// </summary>
        public Dictionary<string, EnvColumnHeaderData> Headers
        {
            get => _headers;
            set
            {
                _headers = value;
                OnPropertyChanged(nameof(Headers));
            }
        }

        public ObservableCollection<EnvPlantingParameter> SrcParameters
        {
            get => _srcParameters;
            set
            {
                _srcParameters = value;
                OnPropertyChanged(nameof(SrcParameters));
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        public bool HideUnchecked
        {
            get => _hideUnchecked;
            set
            {
                _hideUnchecked = value;
                OnPropertyChanged(nameof(HideUnchecked));
            }
        }

        public bool EnableFilters
        {
            get => _enableFilters;
            set
            {
                _enableFilters = value;
                OnPropertyChanged(nameof(EnableFilters));
            }
        }

        public bool ActivateAll
        {
            get => _activateAll;
            set
            {
                _activateAll = value;
                OnPropertyChanged(nameof(ActivateAll));
            }
        }

        public bool OpenPopup
        {
            get => _openPopup;
            set
            {
                _openPopup = value;
                OnPropertyChanged(nameof(OpenPopup));
            }
        }

        /// <summary>
        /// This property and those below it store values without raising PropertyChanged, so
        /// bindings to them are not refreshed when they change.
        /// </summary>
        public List<EnvDataFromDatabase> DataFromDatabase
        {
            get => _dataFromDatabase;
            set => _dataFromDatabase = value;
        }

        public ImportListWindow ImportListWindow
        {
            get => _importListWindow;
            set => _importListWindow = value;
        }

        public bool ReloadMode
        {
            get => _reloadMode;
            set => _reloadMode = value;
        }

        public bool NeedToOpenUnits
        {
            get => _needToOpenUnits;
            set => _needToOpenUnits = value;
        }

        public bool IsTypeColumnExists
        {
            get => _isTypeColumnExists;
            set => _isTypeColumnExists = value;
        }

        public ElementId SelectedTypeForDuplicateOnly
        {
            get => _selectedTypeForDuplicateOnly;
            set => _selectedTypeForDuplicateOnly = value;
        }

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so the same
        /// instance is returned every time.
        /// </summary>
        public ICommand AddNewDatabaseSourceCommand => _addNewDatabaseSourceCommand ?? (_addNewDatabaseSourceCommand = new RelayCommand(() => AddNewDatabaseSourceAction(), true));

        public void AddNewDatabaseSourceAction()
        {
            try
            {
                // Single-file dialog limited to .xls, .xlsx and .xlsm files.
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "Excel Files(*.xls;*.xlsx;*.xlsm)|*.xls;*.xlsx;*.xlsm";
                ofd.Multiselect = false;
                ofd.RestoreDirectory = true;
                ofd.ReadOnlyChecked = true;
                ofd.Title = Localizer.Translate("Выберите файл с данными");
                bool? dialogResult = ofd.ShowDialog();
                // A cancelled or closed dialog returns false or null, and nothing changes.
                if (dialogResult == true)
                {
                    EnvDatabaseSource data = new EnvDatabaseSource
                    {
                        SrcFilePath = ofd.FileName,
                        FileName = Path.GetFileNameWithoutExtension(ofd.FileName)
                    };

                    // The whole sheet is read into a DataView and sorted by the FOURTH_COLUMN_NAME
                    // column. ResetGridData re-applies the same sort later.
                    data.TableData = new DataView(TableReader.ReadTable(data.SrcFilePath));
                    data.TableData.Sort = ConstParameters.FOURTH_COLUMN_NAME;

                    // Replacing the collection keeps at most one source at a time; any earlier
                    // source is dropped.
                    DatabaseSources = new ObservableCollection<EnvDatabaseSource>(new List<EnvDatabaseSource> { data });
                    SelectedDatabaseSource = DatabaseSources.FirstOrDefault();

                    // Passing true lets InitializeColumnHeaders apply the default three-column
                    // mapping to this new source.
                    UpdateSelectedFamilySymbol(true);
                }
            }
            catch (Exception)
            {
                // Any exception from the dialog, the file read or the header refresh lands here
                // and its details are discarded. The window is disabled, including closing, while
                // the modal warning is shown, then enabled again.
                IsEnabledWindow(false);
                var taskDialog = new TaskDialog(Localizer.Translate("Ошибка"))
                {
                    MainInstruction = Localizer.Translate("База данных не найдена или файл открыт в другой программе"),
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    TitleAutoPrefix = false,
                    CommonButtons = TaskDialogCommonButtons.Cancel,
                    DefaultButton = TaskDialogResult.Cancel
                };

                taskDialog.Show();
                IsEnabledWindow(true);
            }
        }

        public ICommand SearchInDatabaseCommand => _searchInDatabaseCommand ?? (_searchInDatabaseCommand = new RelayCommand(() => SearchInDatabaseAction(), true));

        public void SearchInDatabaseAction()
        {
            // The text is read straight from the text box, not through a binding, then
            // lower-cased. Whitespace-only input is handled the same as empty input.
            SearchText = _importListWindow.searchTextBox.Text;
            string searchText = SearchText.ToLower();
            if (string.IsNullOrWhiteSpace(searchText))
            {
                if (SelectedDatabaseSource != null)
                {
                    if (SelectedDatabaseSource.TableData != null)
                    {
                        // An empty search asks the table filter for a row filter with no search
                        // columns. Each header's filter values are then recomputed against the
                        // view filtered this way.
                        SelectedDatabaseSource.TableData.RowFilter = SelectedDatabaseSource.TableFilter.SetSearchText(searchText, new List<string>());

                        // Only headers realized in the grid's visual tree are found. Each one
                        // holding EnvColumnHeaderData gets its column values refreshed from the
                        // current TableData.
                        List<DataGridColumnHeader> headers = _importListWindow.dataGrid.GetVisualChildCollection<DataGridColumnHeader>();

                        foreach (DataGridColumnHeader dataGridColumnHeader in headers)
                        {
                            string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                            GridColumnHeader columnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();

                            if (columnHeader != null)
                            {
                                
                                EnvColumnHeaderData columnHeaderData = columnHeader.DataContext as EnvColumnHeaderData;
                                if (columnHeaderData != null)
                                {
                                    columnHeaderData.UpdateAllFilterColumnValues(sortMemberPath, SelectedDatabaseSource.TableData);
                                }
                            }
                        }
                    }
                }

            }
            else
            {
                if (SelectedDatabaseSource != null)
                {
                    if (SelectedDatabaseSource.TableData != null)
                    {
                        // A non-empty search is applied across every column of the underlying
                        // table, not only the mapped or active ones.
                        List<string> columnNames = SelectedDatabaseSource.TableData.Table.Columns.Cast<DataColumn>()
                            .Select(column => column.ColumnName)
                            .ToList();

                        SelectedDatabaseSource.TableData.RowFilter = SelectedDatabaseSource.TableFilter.SetSearchText(searchText, columnNames);

                        List<DataGridColumnHeader> headers = _importListWindow.dataGrid.GetVisualChildCollection<DataGridColumnHeader>();

                        foreach (DataGridColumnHeader dataGridColumnHeader in headers)
                        {
                            string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                            GridColumnHeader columnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();

                            if (columnHeader != null)
                            {
                                EnvColumnHeaderData columnHeaderData = columnHeader.DataContext as EnvColumnHeaderData;
                                if (columnHeaderData != null)
                                {
                                    // This refresh runs after RowFilter is set, so header value
                                    // lists are rebuilt from the rows the search leaves.
                                    columnHeaderData.UpdateAllFilterColumnValues(sortMemberPath, SelectedDatabaseSource.TableData);
                                }
                            }
                        }
                    }
                }

            }
        }

        public ICommand OpenUnitsCommand => _openUnitsCommand ?? (_openUnitsCommand = new RelayCommand(() => OpenUnitsAction(), true));

        public void OpenUnitsAction()
        {
            // Without a controller instance nothing happens and the popup stays open. Otherwise
            // the pending controller action is set before PressEscape is called.
            if (ImportListController.Instance == null) return;
            ImportListController.Instance.uiAction = UIAction.CheckUnits;
            WindowPlacement.PressEscape();
            OpenPopup = false;
        }

        /// <summary>
        /// Only IsType parameters are kept. Type-name parameters are moved to the front, and a
        /// synthetic entry is put first of all. For example, input [A(type), N(type, type name),
        /// B(instance)] becomes [synthetic, N, A].
        /// </summary>
        public void UpdateParametersForCurrentView(List<EnvPlantingParameter> envPlantingParameters, bool multiSelect, bool newDataBaseSource)
        {
            MultiSelectNeeded = multiSelect;
            List<EnvPlantingParameter> allParameters = envPlantingParameters.Where(parameter => parameter.IsType).ToList();
            List<EnvPlantingParameter> defaultType = allParameters.Where(parameter => parameter.IsTypeName).ToList();
            allParameters = allParameters.Where(parameter => !defaultType.Contains(parameter)).ToList();

            allParameters.InsertRange(0, defaultType);
            // The synthetic entry's label is built from resource constants and its Id is set to
            // InvalidElementId. That Id is not null, so GetDataFromDataBase counts a column mapped
            // to this entry as mapped.
            EnvPlantingParameter defaultInstances = new EnvPlantingParameter(Doc, Clp._479 + Localizer.Translate(Cl._12) + Clp._480, false);
            defaultInstances.Id = ElementId.InvalidElementId;
            allParameters.Insert(0, defaultInstances);
            SrcParameters = new ObservableCollection<EnvPlantingParameter>(allParameters);

            // Headers are rebuilt from the new SrcParameters, so every header offers this same
            // ordered list.
            InitializeColumnHeaders(newDataBaseSource);
        }

        /// <summary>
        /// Resets the grid, remembers the active headers, and creates one EnvColumnHeaderData per
        /// bound column that has a SortMemberPath and a GridColumnHeader child. It then either
        /// applies the default mapping or restores earlier choices.
        /// </summary>
        public void InitializeColumnHeaders(bool newDataBaseSource)
        {
            // ResetGridData dereferences SelectedDatabaseSource.TableData, so a source with a
            // loaded table is required here.
            ResetGridData();
            // Captured before Headers is replaced, and only active columns are kept. That is why
            // restored columns always come back active.
            List<KeyValuePair<string, EnvColumnHeaderData>> oldHeaders = Headers.Where(x => x.Value.IsActiveColumn).ToList();
            Headers = new Dictionary<string, EnvColumnHeaderData>();
            List<DataGridColumnHeader> headers = _importListWindow.dataGrid.GetVisualChildCollection<DataGridColumnHeader>();

            foreach (DataGridColumnHeader dataGridColumnHeader in headers)
            {
                string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                if (!string.IsNullOrEmpty(sortMemberPath))
                {
                    GridColumnHeader columnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();
                    if (columnHeader != null)
                    {
                        EnvColumnHeaderData columnHeaderData = new EnvColumnHeaderData(sortMemberPath, SrcParameters, SelectedDatabaseSource);
                        columnHeader.DataContext = columnHeaderData;
                        Headers.Add(sortMemberPath, columnHeaderData);
                    }
                }
            }

            // Default mapping applies only to a new source whose grid shows exactly three columns.
            // Otherwise the previous selections are carried over.
            if (newDataBaseSource && Headers.Count.Equals(3))
            {
                try
                {
                    for (int j = 0; j < Headers.Count; j++)
                    {
                        KeyValuePair<string, EnvColumnHeaderData> header = Headers.ElementAt(j);
                        switch (j)
                        {
                            case 0:
                                // Column 0 maps to the parameter whose Id is
                                // SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM. If none matches,
                                // SelectedParameter is left null.
                                header.Value.SelectedParameter = header.Value.Parameters
                                    .FirstOrDefault(x => x.Id == new ElementId(BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM));
                                break;
                            case 1:
                                header.Value.SelectedParameter = header.Value.Parameters
                                    .FirstOrDefault(x => (ulong)x.Id.Value == 224);
                                break;
                            case 2:
                                header.Value.SelectedParameter = header.Value.Parameters
                                    .FirstOrDefault(x => ((BuiltInParameterGroup)x.Id.Value).Equals(BuiltInParameterGroup.PG_MECHANICAL_FLOW));
                                break;
                        }
                        // Each of the three columns is marked active even when no parameter
                        // matched. Any exception is swallowed, which leaves later columns unmapped
                        // and inactive.
                        header.Value.IsActiveColumn = true;
                    }
                }
                catch
                {
                    // ignored
                }

            }
            else
            {
                foreach (KeyValuePair<string, EnvColumnHeaderData> oldSelectedHeader in Headers)
                {
                    // FirstOrDefault on KeyValuePair yields a default pair with a null Key when no
                    // old header has this column's key. That case is skipped along with old
                    // headers that had no parameter.
                    KeyValuePair<string, EnvColumnHeaderData> selectedHeader = oldHeaders.FirstOrDefault(x =>
                        x.Key == oldSelectedHeader.Key);
                    if (selectedHeader.Key == null || selectedHeader.Value?.SelectedParameter == null)
                    {
                        continue;
                    }
                    // The old choice is matched by parameter Id in the new list. If the family
                    // changed and that Id is gone, the column keeps its fresh, unmapped state.
                    EnvPlantingParameter envPlantingParameter = oldSelectedHeader.Value.Parameters.FirstOrDefault(parameter =>
                        parameter.Id == selectedHeader.Value.SelectedParameter.Id);
                    if (envPlantingParameter != null)
                    {
                        oldSelectedHeader.Value.SelectedParameter = envPlantingParameter;
                        oldSelectedHeader.Value.IsActiveColumn = selectedHeader.Value.IsActiveColumn;
                    }
                }
            }
        }

        /// <summary>
        /// A new EnvTableFilter discards every header filter and search term, and clearing
        /// RowFilter shows all rows again.
        /// </summary>
        private void ResetGridData()
        {
            SelectedDatabaseSource.TableData.Sort = ConstParameters.FOURTH_COLUMN_NAME;
            SelectedDatabaseSource.TableData.RowFilter = string.Empty;
            SelectedDatabaseSource.TableFilter = new EnvTableFilter();

            ActivateAll = false;
            EnableFilters = true;
            HideUnchecked = false;
            SearchText = string.Empty;
            NeedToOpenUnits = false;
            IsApplyEnabled = false;
            SelectedRowsText = Localizer.Translate(Cl._183);
            OpenPopup = false;
            ReloadMode = false;
        }

        /// <summary>
        /// Fills DataFromDatabase with one entry per chosen row and one cell per active mapped
        /// column. It returns false only when the user cancels the unmapped-column warning.
        /// </summary>
        public bool GetDataFromDataBase(bool getAllData)
        {
            // Both results are reset on every call, so a cancelled call leaves DataFromDatabase
            // empty.
            IsTypeColumnExists = false;
            DataFromDatabase = new List<EnvDataFromDatabase>();
            bool emptyParameterSelected = false;

            List<(EnvPlantingParameter PlantingParameter, string ColumnName)> parameterAndColumn = new List<(EnvPlantingParameter, string)>();
            List<DataGridColumnHeader> headers = _importListWindow.dataGrid.GetVisualChildCollection<DataGridColumnHeader>();
            foreach (DataGridColumnHeader dataGridColumnHeader in headers)
            {
                string sortMemberPath = (dataGridColumnHeader.Column as DataGridBoundColumn)?.SortMemberPath;
                GridColumnHeader columnHeader = dataGridColumnHeader.FindChild<GridColumnHeader>();
                EnvColumnHeaderData columnHeaderData;
                if (columnHeader != null)
                {
                    columnHeaderData = columnHeader.DataContext as EnvColumnHeaderData;
                    if (columnHeaderData != null)
                    {
                        // An active column with no parameter, or one whose Id is null, raises the
                        // warning and is left out. Inactive columns are ignored silently.
                        if (columnHeaderData.IsActiveColumn && columnHeaderData.SelectedParameter == null ||
                            columnHeaderData.IsActiveColumn && columnHeaderData.SelectedParameter.Id == null)
                        {
                            emptyParameterSelected = true;
                            continue;
                        }

                        if (columnHeaderData.IsActiveColumn && columnHeaderData.SelectedParameter != null && columnHeaderData.SelectedParameter.Id != null)
                        {
                            if (columnHeaderData.SelectedParameter.IsTypeName)
                            {
                                IsTypeColumnExists = true;
                            }
                            // Pairs follow header order in the visual tree, and every row's cells
                            // keep this order. IsTypeColumnExists becomes true if any mapped
                            // parameter is a type name.
                            parameterAndColumn.Add((columnHeaderData.SelectedParameter, sortMemberPath));
                        }
                    }
                }
            }

            List<DataRowView> rows = new List<DataRowView>();

            if (getAllData)
            {
                // For all data, the grid's current Items are used, meaning the rows left after
                // filtering and sorting. Otherwise the source's SelectedItems are used. Entries
                // with no Row are dropped in both cases.
                rows = ImportListWindow.dataGrid.Items.OfType<DataRowView>().Where(x => x.Row != null).ToList();
            }
            else
            {
                rows = SelectedDatabaseSource.SelectedItems.Where(x => x.Row != null).ToList();
            }

            if (emptyParameterSelected)
            {
                IsEnabledWindow(false);
                // The prompt comes after the rows are gathered. Yes continues without the unmapped
                // columns; Cancel returns false.
                TaskDialogResult result = TaskDialog.Show(Localizer.Translate("Ошибка"), Localizer.Translate("Необходимо выбрать параметр для исполнения команды, если выбран пустой столбец"), TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel);
                IsEnabledWindow(true);
                if (result.Equals(TaskDialogResult.Cancel))
                    return false;
            }


            foreach (DataRowView row in rows)
            {
                EnvDataFromDatabase envDataFromDatabase = new EnvDataFromDatabase();
                foreach ((EnvPlantingParameter plantingParameter, string Item2) in parameterAndColumn)
                {
                    // With multi-select each cell gets its own parameter clone, so rows do not
                    // share one parameter object. Otherwise every row references the same
                    // instance. For example, 3 rows and 2 mapped columns give 3 entries of 2 cells
                    // each.
                    if (MultiSelectNeeded)
                    {
                        EnvCellFromDatabase envCellFromDatabase = new EnvCellFromDatabase
                        {
                            ColumnName = Item2,
                            Parameter = plantingParameter.Clone(),
                            Value = Convert.ToString(row[Item2])
                        };
                        envDataFromDatabase.DatabaseRow.Add(envCellFromDatabase);
                    }
                    else
                    {
                        EnvCellFromDatabase envCellFromDatabase = new EnvCellFromDatabase { ColumnName = Item2, Parameter = plantingParameter, Value = Convert.ToString(row[Item2]) };
                        envDataFromDatabase.DatabaseRow.Add(envCellFromDatabase);
                    }
                }
                DataFromDatabase.Add(envDataFromDatabase);
            }

            return true;
        }

        public void UpdateSelectedFamilySymbol(bool newDataBaseSource = false)
        {
            // Without a combobox selection or a selected source this is a no-op. That is why a new
            // source triggers it only after SelectedDatabaseSource is set.
            if (ImportListWindow?.familiesCombobox?.SelectedItem == null || SelectedDatabaseSource == null) return;

            FamilyToPlace selectedSymbol = (FamilyToPlace)ImportListWindow.familiesCombobox.SelectedItem;
            ImportListViewModel.SelectedFamilySymbol = selectedSymbol.SymbId;

            // The symbol is assumed to be present in the view; if no Id matches, symbol is null
            // and the next line throws.
            EnvPlantingFamilySymbol symbol = FListCollectionView.Cast<EnvPlantingFamilySymbol>().FirstOrDefault(x => x.Id == selectedSymbol.SymbId);
            // With DuplicateFamilyType all of the symbol's parameters are passed; otherwise only
            // IsType ones. UpdateParametersForCurrentView then keeps only IsType entries.
            List<EnvPlantingParameter> parameters = ImportListViewModel.DuplicateFamilyType ? symbol.Parameters.Cast<EnvPlantingParameter>().ToList() : symbol.Parameters.Cast<EnvPlantingParameter>().Where(parameter => parameter.IsType).ToList();
            // CreateTopography mode narrows the list further to parameters flagged
            // IsStructuralFraming.
            parameters = ImportListViewModel.ImportMode.Equals(ImportMode.CreateTopography) ? parameters.Where(x => x.IsStructuralFraming).ToList() : parameters;
            UpdateParametersForCurrentView(parameters, MultiSelectNeeded, newDataBaseSource);
        }

        /// <summary>
        /// Toggles both closing and input, and is used around modal TaskDialogs so the window
        /// cannot be closed or edited while one is open.
        /// </summary>
        public void IsEnabledWindow(bool value)
        {
            if (ImportListWindow != null)
            {
                ImportListWindow.AllowClosingWindow = value;
                ImportListWindow.IsEnabled = value;
            }
        }
    }
}
