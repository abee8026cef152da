/*
 * Backs a window that loads one tabular data file (csv, json or pcfdata) into a DataView and lets
 * the user map its grid columns to family-type parameters. The user can filter rows by search text
 * and then collect the chosen rows as cells paired with parameters. A load runs
 * AddNewDatabaseSourceAction, then UpdateSelectedFamilySymbol, then
 * UpdateParametersForCurrentView, then InitializeColumnHeaders, which binds a fresh
 * EnvColumnHeaderData to each bound grid header. GetDataFromDataBase later reads those header
 * mappings back out of the window's DataGrid visual tree to fill DataFromDatabase.
 * ImportListViewModel is not set by the constructor and must be assigned before
 * SelectedDatabaseSource or UpdateSelectedFamilySymbol is used, since both dereference it.
 */
#region Usings
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using GroupedCmbForRevitFamilies;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.Headers;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.DataBaseView.ViewModels.Common;
using ImportList.UI.Views.DataBaseView.ViewModels.DataUpdaters;
using ImportList.UI.Views.ViewModels;
using ImportList.UI.Views.Windows;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Document = Autodesk.Revit.DB.Document;
using ListView = System.Windows.Controls.ListView;
#endregion

namespace ImportList.UI.Views.DataBaseView.ViewModels
{
    #region GeneralDatabaseViewModel
    /// <summary>
    /// Most properties raise PropertyChanged, but DataFromDatabase, ImportListWindow, ReloadMode,
    /// NeedToOpenUnits, IsTypeColumnExists and SelectedTypeForDuplicateOnly are plain get/set pairs
    /// and never notify bindings.
    /// </summary>
    public class GeneralDatabaseViewModel : INotifyPropertyChanged
    {
        #region Private fields
        private Document document;
        private string _selectedRowsText;
        private ImportListWindow _importListWindow;
        private bool _multiSelectNeeded;
        private ObservableCollection<EnvDatabaseSource> _databaseSources;
        /// <summary>
        /// Backing field for SelectedDatabaseSource; assign through the property so
        /// ImportListViewModel.IsEnabledImportProperties stays in step with whether a source
        /// exists.
        /// </summary>
        private EnvDatabaseSource _casheSelectedDatabaseSource;
        /// <summary>
        /// Column header view models keyed by the grid column's SortMemberPath; rebuilt from the
        /// visual tree on each InitializeColumnHeaders call.
        /// </summary>
        private Dictionary<string, EnvColumnHeaderData> _casheHeaders;
        private string _searchText;
        private bool _hideUnchecked;
        private bool _enableFilters;
        private bool _activateAll;
        private bool _openPopup;
        /// <summary>
        /// Replaced by a new list at the start of every GetDataFromDataBase call, so it only ever
        /// holds the result of the latest call.
        /// </summary>
        private List<EnvDataFromDatabase> _dataFromDatabase;
        private ImportListViewModel _importListViewModel;
        /// <summary>
        /// Grouped and sorted wrapper over the cached family symbols; UpdateSelectedFamilySymbol
        /// searches it by element id to find the parameters of the chosen type.
        /// </summary>
        private ListCollectionView listCollectionView;
        private ObservableCollection<EnvPlantingParameter> _srcParameters;
        private ICommand _addNewDatabaseSource;
        private ICommand _searchInDatabase;
        private ICommand _openUnits;
        private bool isSucceed = false;
        private bool isApplyEnabled = false;
        private bool _reloadMode = false;
        private bool _needToOpenUnits = false;
        private bool _isTypeColumnExists = false;
        private ElementId _selectedTypeForDuplicateOnly = null;
        #endregion
        /// <summary>
        /// Sets up the family-symbol view and default UI state but leaves ImportListViewModel null;
        /// the caller must assign it before any source is selected.
        /// </summary>
        public GeneralDatabaseViewModel(ImportListWindow importListWindow, Document doc, List<FamilySymbol> familySymbols,
            bool multiSelect)
        {
            this.listCollectionView = new ListCollectionView(PlantingCache.GetPlantingFamilySymbols(familySymbols));
            // Grouping by FamilyName together with the FamilyName-then-Name sort keeps groups in
            // alphabetical order and types alphabetical inside each group.
            this.listCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("FamilyName"));
            this.listCollectionView.SortDescriptions.Add(new SortDescription("FamilyName", ListSortDirection.Ascending));
            this.listCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            this.Doc = doc;
            this.ImportListWindow = importListWindow;
            this.MultiSelectNeeded = multiSelect;
            this.SelectedRowsText = LocalizationStrings.Translate("Row(s) selected");
            this._databaseSources = new ObservableCollection<EnvDatabaseSource>();
            this._casheHeaders = new Dictionary<string, EnvColumnHeaderData>();
            this.SrcParameters = new ObservableCollection<EnvPlantingParameter>();
            this._activateAll = false;
            this._enableFilters = true;
            this._hideUnchecked = false;
            this._openPopup = false;
            // ReloadMode and NeedToOpenUnits go through setters that raise no notification, so
            // bound controls are not refreshed by these assignments.
            this.ReloadMode = false;
            this.NeedToOpenUnits = false;
        }

        #region Commands realization
        public ICommand AddNewDatabaseSourceCommand
        {
            // The command is created on first access and cached in the field, so every binding
            // gets the same instance.
            get { return _addNewDatabaseSource ?? (_addNewDatabaseSource = new RelayCommand(() => this.AddNewDatabaseSourceAction(), true)); }
        }
        /// <summary>
        /// Replaces DatabaseSources with a one-item collection instead of appending, so only the
        /// most recently loaded file is ever available.
        /// </summary>
        public void AddNewDatabaseSourceAction()
        {
            try
            {
                // The braced block below is an ordinary statement block that configures the dialog
                // after construction.
                var openFileDialog = new OpenFileDialog();
                {
                    openFileDialog.Filter = "All supported files (csv, json, pcfdata)|*.csv;*.json;*.pcfdata";
                    openFileDialog.Multiselect = false;
                    openFileDialog.RestoreDirectory = true;
                    openFileDialog.ReadOnlyChecked = true;
                    openFileDialog.Title = LocalizationStrings.Translate("Select file with data of resources");
                };
                // ShowDialog returns bool?; GetValueOrDefault treats a null result like Cancel, so
                // nothing is loaded unless the user confirms a file.
                if (openFileDialog.ShowDialog().GetValueOrDefault())
                {
                    var newDatabaseSource = new EnvDatabaseSource() 
                    { 
                        SrcFilePath = openFileDialog.FileName, 
                        FileName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName) 
                    };
                    // Any exception from reading or parsing the file, or from the header setup
                    // that follows, jumps to the catch block and shows the error dialog.
                    newDatabaseSource.TableData = new DataView(CharacterFilter.ReadDataTable(newDatabaseSource.SrcFilePath));
                    newDatabaseSource.TableData.Sort = string.Empty;
                    this.DatabaseSources = new ObservableCollection<EnvDatabaseSource>() { newDatabaseSource };
                    this.SelectedDatabaseSource = this.DatabaseSources.FirstOrDefault();
                    // Passing true lets InitializeColumnHeaders try to auto-map parameters when
                    // the new file yields exactly three bound columns.
                    this.UpdateSelectedFamilySymbol(true);
                }
            }
            catch (Exception exRead)
            {
                // The window is disabled and made non-closable while the modal TaskDialog is open,
                // then re-enabled once td.Show returns.
                IsEnabledWindow(false);
                TaskDialog td = new TaskDialog(LocalizationStrings.Translate("Error"))
                {
                    CommonButtons = TaskDialogCommonButtons.Cancel,
                    DefaultButton = TaskDialogResult.Cancel,
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    MainInstruction = LocalizationStrings.Translate("Something went wrong. \nMake sure that chosen file is ANSI CSV."),
                    TitleAutoPrefix = false
                };
                td.Show();
                IsEnabledWindow(true);
            }
        }

        public ICommand SearchInDatabaseCommand
        {
            get { return _searchInDatabase ?? (_searchInDatabase = new RelayCommand(() => this.SearchInDatabaseAction(), true)); }
        }
        /// <summary>
        /// Reads the search text straight from the window's text box, not from a binding, and
        /// rebuilds the row filter. Both branches refresh every header's filter value lists from
        /// the filtered view. The only difference is that a non-blank search also passes every
        /// column name of the underlying table, so the search spans all columns.
        /// </summary>
        public void SearchInDatabaseAction()
        {
            SearchText = _importListWindow.SearchTextBox.Text;
            // Lowercased before the blank check, so whitespace-only input is treated as a cleared
            // search and only the column filters stay in the row filter.
            string searchText = this.SearchText.ToLower();
            if (string.IsNullOrWhiteSpace(searchText))
            {
                if (SelectedDatabaseSource != null)
                {
                    if (SelectedDatabaseSource.TableData != null)
                    {
                        SelectedDatabaseSource.TableData.RowFilter =
                            SelectedDatabaseSource.TableFilter.SetSearchText(searchText);
                        // Headers are found by walking the DataGrid's visual children, so only
                        // headers present in the visual tree at this moment get their value lists
                        // updated.
                        var alldataGridColumnHeaders = this._importListWindow.ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
                        foreach (var headerItem in alldataGridColumnHeaders)
                        {
                            // SortMemberPath is the same key used for Headers; it is null for
                            // columns that are not DataGridBoundColumn.
                            var columnPath = (headerItem.Column as DataGridBoundColumn)?.SortMemberPath;
                            var gridHeaderLayer = headerItem.FindChild<GridColumnHeader>();
                            if (gridHeaderLayer != null)
                            {
                                if (gridHeaderLayer.DataContext is EnvColumnHeaderData actualHeader)
                                {
                                    actualHeader.UpdateAllFilterColumnValues(columnPath, SelectedDatabaseSource.TableData);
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
                        // Takes column names from the DataTable itself, so a search can match
                        // columns the grid does not display.
                        var allColumnNames = SelectedDatabaseSource.TableData.Table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToList();
                        SelectedDatabaseSource.TableData.RowFilter =
                            SelectedDatabaseSource.TableFilter.SetSearchText(searchText, allColumnNames);
                        var alldataGridColumnHeaders = this._importListWindow.ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
                        foreach (var headerItem in alldataGridColumnHeaders)
                        {
                            var columnPath = (headerItem.Column as DataGridBoundColumn)?.SortMemberPath;
                            var gridHeaderLayer = headerItem.FindChild<GridColumnHeader>();
                            if (gridHeaderLayer != null)
                            {
                                if (gridHeaderLayer.DataContext is EnvColumnHeaderData actualHeader)
                                {
                                    actualHeader.UpdateAllFilterColumnValues(columnPath, SelectedDatabaseSource.TableData);
                                }
                            }
                        }
                    } 
                }
            }
        }

        public ICommand OpenUnitsCommand
        {
            get { return _openUnits ?? (_openUnits = new RelayCommand(() => this.OpenUnitsAction(), true)); }
        }
        /// <summary>
        /// Does nothing, and leaves the popup open, when no ImportListController is active;
        /// otherwise CurrentAction is set to CheckUnits before the units check runs.
        /// </summary>
        public void OpenUnitsAction()
        {
            if (ImportListController.Current == null) return; 
            ImportListController.Current.CurrentAction = UIAction.CheckUnits;
            WindowStyleNative.CheckProjectUnits();
            this.OpenPopup = false;
        }
        #endregion

        #region General functions
        /// <summary>
        /// Builds SrcParameters as a "None" entry, then the non-shared parameters, then the shared
        /// ones, each keeping its input order. For example, input [A shared, B non-shared, C
        /// shared] becomes [None, B, A, C].
        /// </summary>
        public void UpdateParametersForCurrentView(List<EnvPlantingParameter> envPlantingParameters, bool multiSelect, bool newDataBaseSource) 
        {
            this.MultiSelectNeeded = multiSelect;
            // Non-shared parameters are placed ahead of shared ones.
            List<EnvPlantingParameter> filteredParameters = envPlantingParameters.ToList();
            List<EnvPlantingParameter> envPlanting = filteredParameters.Where(x => !x.IsShared).ToList();
            filteredParameters = filteredParameters.Where(x => !envPlanting.Contains(x)).ToList();
            filteredParameters.InsertRange(0, envPlanting);
            // The "None" entry carries ElementId.InvalidElementId, which is not null, so a column
            // mapped to it counts as assigned in GetDataFromDataBase and is exported.
            EnvPlantingParameter parameterNone = new EnvPlantingParameter(this.document, $"None - {LocalizationStrings.Translate("Import None")}", false) { 
                                                                            Id = ElementId.InvalidElementId};
            filteredParameters.Insert(0, parameterNone);
            this.SrcParameters = new ObservableCollection<EnvPlantingParameter>(filteredParameters);
            InitializeColumnHeaders(newDataBaseSource);
        }
        /// <summary>
        /// Requires SelectedDatabaseSource and its TableData to be non-null. Clears sort, row
        /// filter, search and flags, then recreates one EnvColumnHeaderData per bound grid header.
        /// It either auto-maps a freshly loaded three-column file or carries mappings over from the
        /// previous headers by column key.
        /// </summary>
        public void InitializeColumnHeaders(bool newDataBaseSource) {
            SelectedDatabaseSource.TableData.Sort = string.Empty;
            SelectedDatabaseSource.TableData.RowFilter = string.Empty;
            // A new EnvTableFilter drops every column and search filter, matching the cleared
            // RowFilter on the line above.
            SelectedDatabaseSource.TableFilter = new EnvTableFilter();
            this._activateAll = false;
            OnPropertyChanged(nameof(ActivateAll));
            this._enableFilters = true;
            OnPropertyChanged(nameof(EnableFilters));
            this._hideUnchecked = false;
            OnPropertyChanged(nameof(HideUnchecked));
            this.SearchText = string.Empty;
            this.NeedToOpenUnits = false;
            this.IsApplyEnabled = false;
            this.SelectedRowsText = LocalizationStrings.Translate("Row(s) selected");
            this.OpenPopup = false;
            this.ReloadMode = false;
            // Snapshot of the previous headers, taken before Headers is replaced, so their
            // parameter choices can be restored below.
            var filteredHeadersByParameters = Headers.Where(x => x.Value != null).ToList();
            this.Headers = new Dictionary<string, EnvColumnHeaderData>();
            var allColumnHeaders = this._importListWindow.ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
            foreach (var headerItem in allColumnHeaders)
            {
                var columnHeaderPath = (headerItem.Column as DataGridBoundColumn)?.SortMemberPath;
                if (!string.IsNullOrEmpty(columnHeaderPath))
                {
                    var gridColumnHeaderLayer = headerItem.FindChild<GridColumnHeader>();
                    if (gridColumnHeaderLayer != null)
                    {
                        EnvColumnHeaderData envColumnHeaderData = new EnvColumnHeaderData(columnHeaderPath, SrcParameters, SelectedDatabaseSource);
                        gridColumnHeaderLayer.DataContext = envColumnHeaderData;
                        // Dictionary.Add throws if two headers share a SortMemberPath; nothing
                        // here catches that.
                        this.Headers.Add(columnHeaderPath, envColumnHeaderData);
                    }
                }
            }
            // Auto-mapping applies only to a newly loaded source with exactly three bound headers.
            // All three switch cases do the same thing: pick the first parameter whose name
            // contains the column path, ignoring case, and skip a parameter named "name". For
            // example, column "Height" matches parameter "Tree Height".
            if (newDataBaseSource && this.Headers.Count.Equals(3))
            {
                try
                {
                    for (int columnInitializeIndex = 0; columnInitializeIndex < this.Headers.Count; columnInitializeIndex++)
                    {
                        // ElementAt walks the dictionary in its enumeration order, so headers are
                        // visited in that order.
                        var header = Headers.ElementAt(columnInitializeIndex);
                        switch (columnInitializeIndex)
                        {
                            case 0:
                                header.Value.SelectedParameter = header.Value.Parameters.FirstOrDefault(it => 
                                it.Name.ToLower().Contains(header.Value.DataPath.ToLower()) && it.Name.ToLower() != "name");
                                break;
                            case 1:
                                header.Value.SelectedParameter = header.Value.Parameters.FirstOrDefault(it => 
                                it.Name.ToLower().Contains(header.Value.DataPath.ToLower()) && it.Name.ToLower() != "name");
                                break;
                            case 2:
                                header.Value.SelectedParameter = header.Value.Parameters.FirstOrDefault(it => 
                                it.Name.ToLower().Contains(header.Value.DataPath.ToLower()) && it.Name.ToLower() != "name");
                                break;
                        }

                        // The column is activated even when no parameter matched, which later
                        // triggers the unassigned-column prompt in GetDataFromDataBase.
                        header.Value.IsActiveColumn = true;
                    }
                }
                catch { }
            }
            else
            {
                // For each new header, reuses the old header's parameter choice when the same key
                // existed and a parameter with the same name is still offered. Only then is the
                // old IsActiveColumn value copied too.
                foreach (var header in this.Headers)
                {
                    // FirstOrDefault over KeyValuePair items returns the default pair with a null
                    // Key when nothing matches, which the next line checks.
                    var currentOldHeader = filteredHeadersByParameters.FirstOrDefault(item => item.Key == header.Key && item.Value?.SelectedParameter != null);
                    if (currentOldHeader.Key == null || currentOldHeader.Value?.SelectedParameter == null) continue;
                    var sameFilteredParameter = header.Value.Parameters.FirstOrDefault(par => par.Name.Equals(currentOldHeader.Value.SelectedParameter.Name));
                    if (sameFilteredParameter == null) continue;
                    header.Value.SelectedParameter = sameFilteredParameter;
                    header.Value.IsActiveColumn = currentOldHeader.Value.IsActiveColumn;
                }
            }
        }

        /// <summary>
        /// Returns false only when the user cancels the unassigned-column prompt; otherwise it
        /// fills DataFromDatabase and returns true. With getAllData it takes every editable row the
        /// grid currently lists, else only the source's editable selected items. Each row becomes
        /// one EnvDataFromDatabase holding one cell per mapped column.
        /// </summary>
        public bool GetDataFromDataBase(bool getAllData)
        {
            // Reset on every call, so it reflects only the columns mapped now.
            this.IsTypeColumnExists = false;
            this._dataFromDatabase = new List<EnvDataFromDatabase>();
            var allColumnHeaders = this._importListWindow.ImportDataGrid.GetVisualChildCollection<DataGridColumnHeader>();
            bool columnNotSetGranted = false;
            List<(EnvPlantingParameter, string)> columnParameters = new List<(EnvPlantingParameter, string)>();
            foreach (var headerItem in allColumnHeaders)
            {
                var columnPath = (headerItem.Column as DataGridBoundColumn)?.SortMemberPath;
                var gridColumnHeaderLayer = headerItem.FindChild<GridColumnHeader>();
                if (gridColumnHeaderLayer != null)
                {
                    var envColumnHeaderData = gridColumnHeaderLayer.DataContext as EnvColumnHeaderData;
                    if (envColumnHeaderData != null)
                    {
                        // An active column with no parameter, or a parameter whose Id is null, is
                        // flagged and left out of the export; inactive columns are ignored
                        // entirely.
                        if ((envColumnHeaderData.IsActiveColumn && envColumnHeaderData.SelectedParameter == null) ||
                            (envColumnHeaderData.IsActiveColumn && envColumnHeaderData.SelectedParameter.Id == null))
                        {
                            columnNotSetGranted = true;
                        }
                        else if (envColumnHeaderData.IsActiveColumn && envColumnHeaderData.SelectedParameter != null && 
                            envColumnHeaderData.SelectedParameter.Id != null)
                        {
                            // Any mapped column whose parameter is a type name sets
                            // IsTypeColumnExists for the caller.
                            if(envColumnHeaderData.SelectedParameter.IsTypeName)
                                this.IsTypeColumnExists = true;
                            columnParameters.Add((envColumnHeaderData.SelectedParameter, columnPath));
                        }
                    }
                }
            }
            List<DataRowView> currentDataRowViews = new List<DataRowView>();
            if (getAllData)
            {
                // OfType<DataRowView> skips grid items that are not data rows, such as a new-row
                // placeholder.
                currentDataRowViews = this.ImportListWindow.ImportDataGrid.Items
                                            .OfType<DataRowView>().Where(x => x.IsEditable()).ToList();
            }
            else
                currentDataRowViews = SelectedDatabaseSource.SelectedItems.Where(x => x.IsEditable()).ToList();
            // The prompt appears after the rows are collected. Cancel returns false and leaves
            // DataFromDatabase as an empty list. Yes continues and exports only the mapped
            // columns.
            if (columnNotSetGranted)
            {
                IsEnabledWindow(false);
                TaskDialogResult tResult = TaskDialog.Show(LocalizationStrings.Translate("Error"),
                    LocalizationStrings.Translate("One of the checkbox column that checked as a \n'Include in Planting Creation' dont have any assigned parameter, do you want to proceed?"),
                    TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel);
                IsEnabledWindow(true);
                if (tResult.Equals(TaskDialogResult.Cancel))
                {
                    return false;
                }
            }
            foreach (var dataRowViewItem in currentDataRowViews)
            {
                EnvDataFromDatabase envDataFromDatabase = new EnvDataFromDatabase();
                foreach (var (parameter, name) in columnParameters)
                {
                    // With multi-select each cell gets parameter.Clone(); otherwise every row's
                    // cell for a column holds the same parameter instance from the header.
                    if (MultiSelectNeeded)
                    {
                        EnvCellFromDatabase envCell = new EnvCellFromDatabase()
                        {
                            ColumnName = name,
                            Parameter = parameter.Clone(),
                            Value = Convert.ToString(dataRowViewItem.Row[name])
                        };
                        envDataFromDatabase.DatabaseRow.Add(envCell);
                    }
                    else
                    {
                        EnvCellFromDatabase envCell = new EnvCellFromDatabase()
                        {
                            ColumnName = name,
                            Parameter = parameter,
                            Value = Convert.ToString(dataRowViewItem.Row[name])
                        };
                        envDataFromDatabase.DatabaseRow.Add(envCell);
                    }
                }
                this._dataFromDatabase.Add(envDataFromDatabase);
            }
            return true;
        }

        /// <summary>
        /// Returns quietly when no family is chosen in the combo box or no source is loaded.
        /// Otherwise it pushes the chosen symbol to ImportListViewModel, looks up that symbol's
        /// parameters by element id and rebuilds the parameter list and column headers.
        /// </summary>
        public void UpdateSelectedFamilySymbol(bool newDataBaseSource = false)
        {
            if (this.ImportListWindow?.familiesCombobox?.SelectedItem == null || SelectedDatabaseSource == null) return;
            var familyToPlaceType = (FamilyToPlace)this.ImportListWindow.familiesCombobox.SelectedItem;
			this._importListViewModel.SelectedFamilySymbol = familyToPlaceType.SymbId;
            var envPlantingFamilySymbol = this.listCollectionView.Cast<EnvPlantingFamilySymbol>().FirstOrDefault(f => f.Id == familyToPlaceType.SymbId.Id);
            // When duplicating a family type, all parameters are offered. Otherwise only shared
            // ones are offered, and UpdateParametersForCurrentView keeps the list it is given.
            var parameters = this._importListViewModel.DuplicateFamilyType ? envPlantingFamilySymbol.Parameters.Cast<EnvPlantingParameter>().ToList() : 
                                                                                envPlantingFamilySymbol.Parameters.Cast<EnvPlantingParameter>().
                                                                                    Where(x => x.IsShared).ToList();
            // In CreateTopography mode the list is narrowed to parameters named exactly "Mark",
            // with case-sensitive matching.
            parameters = this._importListViewModel.ImportMode.Equals(ImportMode.CreateTopography) ? parameters.Where(x => x.Name.Equals("Mark")).ToList() : parameters;
            UpdateParametersForCurrentView(parameters, this.MultiSelectNeeded, newDataBaseSource);
        }
        /// <summary>
        /// Used to bracket modal TaskDialogs: it disables the window and blocks closing before the
        /// dialog, and reverses both afterwards.
        /// </summary>
        public void IsEnabledWindow(bool value)
        {
            if (ImportListWindow != null)
            {
                ImportListWindow.AllowClosingWindow = value;
                ImportListWindow.IsEnabled = value;
            }
        }
        #endregion

        #region Current fields
        public ImportListViewModel ImportListViewModel
        {
            get { return _importListViewModel; }
            set
            {
                _importListViewModel = value;
                OnPropertyChanged(nameof(ImportListViewModel));
            }
        }
        public Document Doc
        {
            get { return document; }
            set
            {
                document = value;
                OnPropertyChanged(nameof(Doc));
            }
        }
        public bool IsSucceed
        {
            get { return isSucceed; }
            set
            {
                isSucceed = value;
                OnPropertyChanged(nameof(IsSucceed));
            }
        }
        public bool IsApplyEnabled
        {
            get { return isApplyEnabled; }
            set
            {
                isApplyEnabled = value;
                OnPropertyChanged(nameof(IsApplyEnabled));
            }
        }
        public String SelectedRowsText
        {
            get { return _selectedRowsText; }
            set
            {
                _selectedRowsText = value;
                OnPropertyChanged(nameof(SelectedRowsText));
            }
        }
        public bool MultiSelectNeeded
        {
            get { return _multiSelectNeeded; }
            set
            {
                _multiSelectNeeded = value;
                OnPropertyChanged(nameof(MultiSelectNeeded));
            }
        }
        public ObservableCollection<EnvDatabaseSource> DatabaseSources
        {
            get { return _databaseSources; }
            set
            {
                _databaseSources = value;
                OnPropertyChanged(nameof(DatabaseSources));
            }
        }
        /// <summary>
        /// The setter dereferences ImportListViewModel, so that property must be set before any
        /// source is assigned.
        /// </summary>
        public EnvDatabaseSource SelectedDatabaseSource
        {
            get { return _casheSelectedDatabaseSource; }
            set
            {
                _casheSelectedDatabaseSource = value;
                this.ImportListViewModel.IsEnabledImportProperties = value != null;
                OnPropertyChanged(nameof(SelectedDatabaseSource));
            }
        }
        public Dictionary<string, EnvColumnHeaderData> Headers
        {
            get { return _casheHeaders; }
            set
            {
                _casheHeaders = value;
                OnPropertyChanged(nameof(Headers));
            }
        }
        public ObservableCollection<EnvPlantingParameter> SrcParameters
        {
            get { return _srcParameters; }
            set
            {
                _srcParameters = value;
                OnPropertyChanged(nameof(SrcParameters));
            }
        }
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }
        public bool HideUnchecked
        {
            get { return _hideUnchecked; }
            set
            {
                _hideUnchecked = value;
                OnPropertyChanged(nameof(HideUnchecked));
            }
        }
        public bool EnableFilters
        {
            get { return _enableFilters; }
            set
            {
                _enableFilters = value;
                OnPropertyChanged(nameof(EnableFilters));
            }
        }
        public bool ActivateAll
        {
            get { return _activateAll; }
            set
            {
                _activateAll = value;
                OnPropertyChanged(nameof(ActivateAll));
            }
        }
        public bool OpenPopup
        {
            get { return _openPopup; }
            set
            {
                _openPopup = value;
                OnPropertyChanged(nameof(OpenPopup));
            }
        }
        /// <summary>
        /// Filled by GetDataFromDataBase; this setter raises no change notification.
        /// </summary>
        public List<EnvDataFromDatabase> DataFromDatabase
        {
            get { return _dataFromDatabase; }
            set { _dataFromDatabase = value; }
        }
        public ImportListWindow ImportListWindow
        {
            get { return _importListWindow; }
            set { _importListWindow = value; }
        }
        /// <summary>
        /// ReloadMode and the plain properties below it only store values; InitializeColumnHeaders
        /// resets ReloadMode and NeedToOpenUnits to false.
        /// </summary>
        public bool ReloadMode
        {
            get { return _reloadMode; }
            set { _reloadMode = value; }
        }
        public bool NeedToOpenUnits
        {
            get { return _needToOpenUnits; }
            set { _needToOpenUnits = value; }
        }
        public bool IsTypeColumnExists
        {
            get { return _isTypeColumnExists; }
            set { _isTypeColumnExists = value; }
        }

        public ElementId SelectedTypeForDuplicateOnly
        {
            get { return _selectedTypeForDuplicateOnly; }
            set { _selectedTypeForDuplicateOnly = value; }
        }
        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged(string prop)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        #endregion 
    }
    #endregion   
}
