/*
 * Loads Excel tables as plant databases, filters their rows by search text, and turns the selected
 * rows into per-row lists of cells, each tied to a planting parameter, for a Revit family type. A
 * table enters through AddNewDatabaseSourceAction, InitializeColumnHeaders builds one header
 * object per column over SrcParameters, and SearchInDatabaseAction narrows the rows through the
 * DataView's RowFilter. GetSelectedDataFromDatabase asks the view, through
 * RequestGetColumnsToExport, which parameter goes with which column. It then checks the selected
 * rows against the type names and type marks already in the document and fills DataFromDatabase
 * with the rows that pass. The view and view model talk through the events, and the view model
 * keeps the type-column flags and the selected source that these methods read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

using DataGridFieldType = ImportList.Common.DataGridFieldType; // the grid field types, which 024 holds
namespace PlantingFamilyManager.Views.PlantingDatabaseView
{
    public class PlantDatabaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by OpenUnitsAction; opening the units UI is left to the handler.
        /// </summary>
        public event Action OpenUnits;
        /// <summary>
        /// Raised after every search so the view can refresh its column headers against the newly
        /// filtered rows.
        /// </summary>
        public event Action RequestUpdateColumnHeaders;
        public event Action RequestInitializeHeaders;
        /// <summary>
        /// Must return (parameter, column name) pairs; GetSelectedDataFromDatabase builds one cell
        /// per pair for every selected row.
        /// </summary>
        public event Func<List<(EnvPlantingParameter, string)>> RequestGetColumnsToExport;

        private Document doc;
        private string selectedRowsText;
        private bool multiSelectNeeded;
        private ObservableCollection<EnvDatabaseSource> databaseSources;
        private EnvDatabaseSource selectedDatabaseSource;
        private Dictionary<string, EnvColumnHeaderData> headers;
        private ObservableCollection<EnvPlantingParameter> srcParameters;
        private string searchText;
        private bool hideUnchecked;
        private bool enableFilters;
        private bool activateAll;
        private bool openPopup;
        private List<EnvDataFromDatabase> dataFromDatabase;
        private ICommand addNewDatabaseSourceCommand;
        private ICommand searchInDatabaseCommand;
        private ICommand openUnitsCommand;
        /// <summary>
        /// IsSucceed and IsApplyEnabled notify bindings; the flags from reloadMode down to
        /// selectedFamilyType are plain state with no change notification.
        /// </summary>
        private bool isSucceed = false;
        private bool isApplyEnabled = false;
        private bool reloadMode = false;
        private bool needToOpenUnits = false;
        /// <summary>
        /// The next three flags are reset at the start of GetSelectedDataFromDatabase and read
        /// after the column request returns.
        /// </summary>
        private bool isTypeColumnExists = false;
        private string typeColumnName = string.Empty;
        private bool ignoredColumns = false;
        /// <summary>
        /// Null means there is no current family type, so the name and type mark checks against the
        /// document are skipped.
        /// </summary>
        private ElementId selectedFamilyType = null;

        public PlantDatabaseViewModel(Document activeDoc, List<EnvPlantingParameter> envPlantingParameters, bool multiSelect)
        {
            // Doc is set first because UpdateParametersForCurrentView passes it to the new
            // ignore-column parameter.
            Doc = activeDoc;
            MultiSelectNeeded = multiSelect;
            SelectedRowsText = LocalizationHelper.Localize("Use Ctrl or Shift for select multiple rows");
            databaseSources = new ObservableCollection<EnvDatabaseSource>();
            headers = new Dictionary<string, EnvColumnHeaderData>();

            UpdateParametersForCurrentView(envPlantingParameters, multiSelect);

            activateAll = false;
            enableFilters = true;
            hideUnchecked = false;
            openPopup = false;
            reloadMode = false;
            needToOpenUnits = false;
        }

        public Document Doc { get => doc; set { doc = value; OnPropertyChanged(nameof(Doc)); } }
        public bool IsSucceed { get => isSucceed; set { isSucceed = value; OnPropertyChanged(nameof(IsSucceed)); } }
        public bool IsApplyEnabled { get => isApplyEnabled; set { isApplyEnabled = value; OnPropertyChanged(nameof(IsApplyEnabled)); } }
        public string SelectedRowsText { get => selectedRowsText; set { selectedRowsText = value; OnPropertyChanged(nameof(SelectedRowsText)); } }
        public bool MultiSelectNeeded { get => multiSelectNeeded; set { multiSelectNeeded = value; OnPropertyChanged(nameof(MultiSelectNeeded)); } }
        public ObservableCollection<EnvDatabaseSource> DatabaseSources { get => databaseSources; set { databaseSources = value; OnPropertyChanged(nameof(DatabaseSources)); } }
        /// <summary>
        /// Apply is enabled only when the newly chosen source already has selected rows, so
        /// switching sources can disable it again.
        /// </summary>
        public EnvDatabaseSource SelectedDatabaseSource { get => selectedDatabaseSource; set { selectedDatabaseSource = value; if (selectedDatabaseSource.SelectedItems.Any()) IsApplyEnabled = true; else IsApplyEnabled = false; OnPropertyChanged(nameof(SelectedDatabaseSource)); } }
        public Dictionary<string, EnvColumnHeaderData> Headers { get => headers; set { headers = value; OnPropertyChanged(nameof(Headers)); } }
        public ObservableCollection<EnvPlantingParameter> SrcParameters { get => srcParameters; set { srcParameters = value; OnPropertyChanged(nameof(SrcParameters)); } }
        public string SearchText { get => searchText; set { searchText = value; OnPropertyChanged(nameof(SearchText)); } }
        public bool HideUnchecked { get => hideUnchecked; set { hideUnchecked = value; OnPropertyChanged(nameof(HideUnchecked)); } }
        public bool EnableFilters { get => enableFilters; set { enableFilters = value; OnPropertyChanged(nameof(EnableFilters)); } }
        public bool ActivateAll { get => activateAll; set { activateAll = value; OnPropertyChanged(nameof(ActivateAll)); } }
        public bool OpenPopup { get => openPopup; set { openPopup = value; OnPropertyChanged(nameof(OpenPopup)); } }
        public List<EnvDataFromDatabase> DataFromDatabase { get => dataFromDatabase; set { dataFromDatabase = value; } }
        public bool ReloadMode { get => reloadMode; set { reloadMode = value; } }
        public bool NeedToOpenUnits { get => needToOpenUnits; set { needToOpenUnits = value; } }
        public bool IsTypeColumnExists { get => isTypeColumnExists; set { isTypeColumnExists = value; } }
        public string TypeColumnName { get => typeColumnName; set { typeColumnName = value; } }
        public bool IgnoredColumns { get => ignoredColumns; set { ignoredColumns = value; } }
        public ElementId SelectedFamilyType { get => selectedFamilyType; set { selectedFamilyType = value; } }

        /// <summary>
        /// The command is created on first access and then reused.
        /// </summary>
        public ICommand AddNewDatabaseSourceCommand => addNewDatabaseSourceCommand ?? (addNewDatabaseSourceCommand = new ModifyGraphicButtonClick(AddNewDatabaseSourceAction, true));
        public void AddNewDatabaseSourceAction()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel Workbook|*.xlsx";
            openFileDialog.Multiselect = false;
            openFileDialog.ReadOnlyChecked = true;
            openFileDialog.Title = LocalizationHelper.Localize("Select database table");

            if (openFileDialog.ShowDialog() == true)
                if (DatabaseSources.Where(el => el.SrcFilePath == openFileDialog.FileName).Any()
                    == false)
                {
                    EnvDatabaseSource newDatabaseSource = new EnvDatabaseSource
                    {
                        SrcFilePath = openFileDialog.FileName,
                        FileName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName)
                    };

                    newDatabaseSource.TableData = new DataView(
                        ImportDataTableBL.GetTableDataFromTheFile(newDatabaseSource.SrcFilePath));
                    // The sort expression is the enum member's name, so the view sorts on a column
                    // with exactly that header.
                    newDatabaseSource.TableData.Sort = BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS.ToString();

                    DatabaseSources.Add(newDatabaseSource);
                }
        }

        public ICommand SearchInDatabaseCommand => searchInDatabaseCommand ?? (searchInDatabaseCommand = new ModifyGraphicButtonClick(SearchInDatabaseAction, true));
        public void SearchInDatabaseAction()
        {
            // Lower-cased here so SetSearchText receives the text in one case whatever the user
            // typed.
            var text = (SearchText ?? string.Empty).ToLower();
            if (string.IsNullOrWhiteSpace(text))
            {
                if (SelectedDatabaseSource != null)
                    if (SelectedDatabaseSource.TableData != null)
                    {
                        // Blank text still goes through SetSearchText, with no columns, so the
                        // filter is rebuilt rather than left as before.
                        SelectedDatabaseSource.TableData.RowFilter = SelectedDatabaseSource.TableFilter.SetSearchText(text, new List<string>());
                        RequestUpdateColumnHeaders?.Invoke();
                    }
            }
            else
            {
                if (SelectedDatabaseSource != null)
                    if (SelectedDatabaseSource.TableData != null)
                    {
                        // Every column of the source table is searched, not just the visible or
                        // mapped ones.
                        var colNames = SelectedDatabaseSource.TableData.Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
                        SelectedDatabaseSource.TableData.RowFilter = SelectedDatabaseSource.TableFilter.SetSearchText(text, colNames);
                        RequestUpdateColumnHeaders?.Invoke();
                    }
            }
        }

        public ICommand OpenUnitsCommand => openUnitsCommand ?? (openUnitsCommand = new ModifyGraphicButtonClick(OpenUnitsAction, true));
        public void OpenUnitsAction()
        {
            OpenUnits?.Invoke();
        }

        /// <summary>
        /// Reorders the parameters so the list starts with the ignore entry, then PlantFamily,
        /// TypeName and TypeMark, then all the others in their given order.
        /// </summary>
        public void UpdateParametersForCurrentView(
            List<EnvPlantingParameter> envPlantingParameters, bool multiSelect)
        {
            MultiSelectNeeded = multiSelect;

            // Only the first parameter of each of the three leading kinds is kept; any further
            // ones of those kinds are dropped.
            var filteredParams = envPlantingParameters
                .Where(el => el.FieldType != DataGridFieldType.PlantFamily
                && el.FieldType != DataGridFieldType.TypeName
                && el.FieldType != DataGridFieldType.TypeMark).ToList();

            // Insert(0) puts each item at the front, so the inserts run in reverse. For example,
            // [Height, TypeMark, Width, PlantFamily, TypeName] becomes [Ignore, PlantFamily,
            // TypeName, TypeMark, Height, Width]. A kind that is missing yields a null entry in
            // its slot.
            filteredParams.Insert(0, envPlantingParameters
                .Where(el => el.FieldType == DataGridFieldType.TypeMark).FirstOrDefault());
            filteredParams.Insert(0, envPlantingParameters
                .Where(el => el.FieldType == DataGridFieldType.TypeName).FirstOrDefault());
            filteredParams.Insert(0, envPlantingParameters
                .Where(el => el.FieldType == DataGridFieldType.PlantFamily).FirstOrDefault());
            // The label is the IgnoreColumn enum name, the localized " Ignore ", and the enum name
            // again.
            filteredParams.Insert(0, new EnvPlantingParameter(this.Doc,
                DataGridFieldType.IgnoreColumn.ToString() + LocalizationHelper.Localize(" Ignore ")
                + DataGridFieldType.IgnoreColumn.ToString(), false, false));

            SrcParameters = new ObservableCollection<EnvPlantingParameter>(filteredParams);
        }

        /// <summary>
        /// Without a reload the headers are rebuilt from the table's current columns. On a reload
        /// the existing headers are kept and given the refreshed parameter list. In both cases the
        /// view is told to initialize them afterwards.
        /// </summary>
        public void InitializeColumnHeaders(bool needToReload)
        {
            if (needToReload == false)
            {
                // Needs SelectedDatabaseSource and its TableData to be set; the reset also clears
                // its filter and sort before the headers are built.
                ResetInternalState();
                Headers = new Dictionary<string, EnvColumnHeaderData>();
                foreach (DataColumn column in SelectedDatabaseSource.TableData.Table.Columns)
                {
                    var headerContent = column.ColumnName;
                    var newHeader = new EnvColumnHeaderData(headerContent, SrcParameters, SelectedDatabaseSource);
                    // DataTable column names are unique, so each column gets exactly one header.
                    Headers[headerContent] = newHeader;
                }
            }
            else
                foreach (System.Collections.Generic.KeyValuePair<string, EnvColumnHeaderData> header in Headers)
                {
                    // Marks every header as freshly reloaded so the header object can tell a
                    // reload apart from its first build.
                    header.Value.FirstAfterReload = true;
                    header.Value.UpdateParametersList(SrcParameters);
                }
            RequestInitializeHeaders?.Invoke();
        }

        /// <summary>
        /// Puts the source back to its default sort, no filter and a fresh TableFilter, and
        /// restores the same UI flag values the constructor sets.
        /// </summary>
        private void ResetInternalState()
        {
            SelectedDatabaseSource.TableData.Sort = BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS.ToString();
            SelectedDatabaseSource.TableData.RowFilter = string.Empty;
            SelectedDatabaseSource.TableFilter = new EnvTableFilter();
            ActivateAll = false;
            EnableFilters = true;
            HideUnchecked = false;
            SearchText = string.Empty;
            NeedToOpenUnits = false;
            IsApplyEnabled = false;
            SelectedRowsText = LocalizationHelper.Localize("Use Ctrl or Shift for select multiple rows");
            OpenPopup = false;
            ReloadMode = false;
        }

        /// <summary>
        /// Returns false when a check blocks the import. It returns true even when some rows were
        /// dropped for wrong data, so DataFromDatabase may end up holding fewer rows than were
        /// selected.
        /// </summary>
        public bool GetSelectedDataFromDatabase()
        {
            IsTypeColumnExists = false;
            TypeColumnName = string.Empty;
            DataFromDatabase = new List<EnvDataFromDatabase>();
            IgnoredColumns = false;

            // The flags reset above are read only after this request, so whatever the handler sets
            // through the public setters decides the checks below.
            var colNames = RequestGetColumnsToExport?.Invoke();

            if (MultiSelectNeeded == true)
            {
                // Several rows can only become several types when a type-name column is mapped; a
                // single row skips this check.
                if (SelectedDatabaseSource.SelectedItems.Count > 1
                    && IsTypeColumnExists == false)
                {
                    TaskDialog.Show(
                        LocalizationHelper.Localize("Plant Database"),
                        LocalizationHelper.Localize("You are selected more than one row. Type name column does not exist or not imported! These parameters are obligatory!"));
                    return false;
                }
            }

            // Null entries in the selection are dropped before any checks run.
            var selectedItems = SelectedDatabaseSource.SelectedItems.Where(x => x != null).ToList();

            // The checks run in order and the first one that fails shows its message and stops the
            // import: duplicate names, a clash with the current type's name, empty names, then
            // prohibited characters.
            if (IsTypeColumnExists == true)
            {
                // Lazy query, so each check below reads the type-name column again from the rows.
                var typeNames = selectedItems.Select(x => this.GetFieldValueFromDataRowView(x));
                // For example, names ["Oak", "Birch", "Oak"] form a group of two and block the
                // import.
                var duplicatedRows = typeNames.GroupBy(x => x).Any(x => x.Count() > 1);
                if (duplicatedRows) 
                {
                    TaskDialog.Show(LocalizationHelper.Localize("Plant Database"), LocalizationHelper.Localize("Selected rows contain duplicated names! Please, change import type name column or clear duplicated rows!"));
                    return false;
                }

                if (SelectedFamilyType != null)
                {
                    var currentFamilySymbol = Doc.GetElement(SelectedFamilyType) as FamilySymbol;
                    if (currentFamilySymbol != null)
                    {
                        if (typeNames.Any(x => string.Equals(x, currentFamilySymbol.Name)))
                        {
                            TaskDialog.Show(LocalizationHelper.Localize("Plant Database"), LocalizationHelper.Localize("Selected rows contain the name of the current type! Please, change type names or clear these rows!"));
                            return false;
                        }
                    }
                }

                // GetFieldValueFromDataRowView turns DBNull into an empty string, so a blank cell
                // is caught here rather than by the character check below.
                if (typeNames.Any(x => string.IsNullOrWhiteSpace(x)))
                {
                    TaskDialog.Show(LocalizationHelper.Localize("Plant Database"), LocalizationHelper.Localize("Selected rows contain empty type names! Please, fill type names or clear these rows!"));
                    return false;
                }

                if (typeNames.Any(x => x.IndexOfAny(new[] { '\\', ':', '{', '}', '[', ']', '|', ';', '<', '>', '?', '`', '~' }) >= 0))
                {
                    TaskDialog.Show(LocalizationHelper.Localize("Plant Database"), LocalizationHelper.Localize("Selected rows contain type names with prohibited characters! Please, change type names or clear these rows!"));
                    return false;
                }
            }

            // When some columns are not mapped, the user must confirm; Cancel is the default
            // button and returns false.
            if (IgnoredColumns == true)
            {
                TaskDialog dialog = new TaskDialog(LocalizationHelper.Localize("Plant Database"));
                dialog.MainInstruction = LocalizationHelper.Localize("Some columns not setted, the corresponding parameters will be unchanged! Continue?");
                dialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.Cancel;
                dialog.DefaultButton = TaskDialogResult.Cancel;
                var dialogResult = dialog.Show();
                if (dialogResult == TaskDialogResult.Cancel)
                    return false;
            }

            bool findWrongData = false;

            foreach (DataRowView row in selectedItems)
            {
                var envData = new EnvDataFromDatabase();

                // Each row gets one cell per exported pair, holding the cell text read by column
                // name.
                foreach (var colName in colNames)
                {
                    if (MultiSelectNeeded == true)
                    {
                        // With multi-select each cell gets its own Clone() of the parameter, so
                        // rows do not share a parameter object; the single-select branch uses the
                        // instance it was given.
                        var newCell = new EnvCellFromDatabase
                        {
                            ColumnName = colName.Item2,
                            Parameter = colName.Item1.Clone(),
                            Value = Convert.ToString(row[colName.Item2])
                        };
                        envData.DatabaseRow.Add(newCell);
                    }
                    else
                    {
                        var newCell = new EnvCellFromDatabase
                        {
                            ColumnName = colName.Item2,
                            Parameter = colName.Item1,
                            Value = Convert.ToString(row[colName.Item2])
                        };
                        envData.DatabaseRow.Add(newCell);
                    }
                }


                // A wrong cell drops only its own row; the other rows are still collected.
                var wrongData = false;

                foreach (var cell in envData.DatabaseRow)
                {
                    // A TypeName value is wrong when it equals the name of another type in the
                    // same family; matching the current type itself is allowed.
                    if (cell.Parameter.FieldType.Equals(DataGridFieldType.TypeName))
                    {
                        if (SelectedFamilyType != null)
                        {
                            var currentTypeId = SelectedFamilyType ?? ElementId.InvalidElementId;
                            bool nameSuccessfulComparing = false;

                            var currentFamilySymbol = Doc.GetElement(currentTypeId) as FamilySymbol;
                            if (currentFamilySymbol != null)
                            {
                                // Lists every type of the current type's family except the current
                                // one.
                                var otherTypesFromFamily = currentFamilySymbol.Family.GetFamilySymbolIds().Where(id => id != currentTypeId);

                                if (otherTypesFromFamily.Any())
                                {
                                    foreach (ElementId type in otherTypesFromFamily)
                                    {
                                        var element = Doc.GetElement(type);
                                        if (element != null)
                                        {
                                            if (string.Equals(cell.Value, element.Name))
                                            {
                                                nameSuccessfulComparing = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (nameSuccessfulComparing == true)
                                wrongData = true;
                        }
                    }
                    else if (cell.Parameter.FieldType.Equals(DataGridFieldType.TypeMark))
                    {
                        var typeMarkSting = cell.Value;
                        if (IsCorrectValueForTypeMark(typeMarkSting) == false)
                            wrongData = true;
                    }
                }

                // For example, with three selected rows where one has a clashing type mark, two
                // rows are added, the warning below is shown once, and the method still returns
                // true.
                if (wrongData == false)
                    DataFromDatabase.Add(envData);
                else
                    findWrongData = true;
            }

            if (findWrongData == true)
                TaskDialog.Show(
                    LocalizationHelper.Localize("Plant Database"),
                        LocalizationHelper.Localize("Some selected rows with wrong data for this family. Test operation stopped for these rows!"));

            return true;
        }

        /// <summary>
        /// Existing headers switch the view model to reload mode; only ResetInternalState turns it
        /// off again.
        /// </summary>
        public void InitiateVariables(List<EnvPlantingParameter> envPlantingParameters, bool multiSelect)
        {
            if (Headers.Any())
                ReloadMode = true;

            UpdateParametersForCurrentView(envPlantingParameters, multiSelect);
        }

        /// <summary>
        /// Returns true when there is no current type. When the document's type marks pass
        /// IsCorrectSequence, it returns false only if a different type already uses the same mark.
        /// If that check fails, the value is accepted.
        /// </summary>
        public bool IsCorrectValueForTypeMark(string newTypeMarkValue)
        {
            bool ok = true;

            var currentTypeId = this.SelectedFamilyType ?? ElementId.InvalidElementId;
            if (currentTypeId.Equals(ElementId.InvalidElementId) == false)
            {
                var currentTypeMarks = CommonRevitBL.GetAllTypeMarksFromDocument(this.Doc, this.SelectedFamilyType);

                if (CollectionHelper.IsCorrectSequence(currentTypeMarks))
                {
                    if (currentTypeMarks.Where(
                        t => t.TypeMark == newTypeMarkValue
                        && t.TypeId != this.SelectedFamilyType).Any())
                        ok = false;
                }
            }

            return ok;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Reads the column named TypeColumnName from the underlying row; a DBNull cell converts to
        /// an empty string.
        /// </summary>
        private string GetFieldValueFromDataRowView(DataRowView data)
        {
            return Convert.ToString(data.Row[this.TypeColumnName]);
        }
    }
}
