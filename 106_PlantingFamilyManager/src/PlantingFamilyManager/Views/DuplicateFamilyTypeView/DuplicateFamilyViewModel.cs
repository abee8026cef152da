/*
 * Backs the window that duplicates a family type: it holds the active document, the selected
 * symbol's id and a grouped, sorted view of that symbol's type parameters. InitiateVariables must
 * run before the load command, because OpenDatabaseWindow casts Parameters' source items to
 * EnvPlantingParameter. The load command reuses or creates the database view model, hands it to
 * RunPlantDatabaseView, and on success copies the returned row values into the parameter objects.
 * How each value is written depends on its field type, and type marks already used by the selected
 * symbol are skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

// ReSharper disable InconsistentNaming

using DataGridFieldType = ImportList.Common.DataGridFieldType; // the grid field types, which 024 holds
namespace PlantingFamilyManager.Views.DuplicateFamilyTypeView
{
    /// <summary>
    /// Provides data for DuplicateFamilyTypeView window
    /// </summary>
    public class DuplicateFamilyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Represents method that will handle INotifyPropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// OpenDatabaseWindow reads the database view model's IsSucceed right after invoking this
        /// event, so a handler has to return only after the database window is finished for its
        /// result to be seen; with no subscriber the success branch runs on whatever IsSucceed the
        /// instance already holds.
        /// </summary>
        public event Action<PlantDatabaseViewModel>? RunPlantDatabaseView;

        private bool _reloadMode = false;

        /// <summary>
        /// Gets or sets the value, that indicates if window is reload or new
        /// </summary>
        public bool ReloadMode
        {
            get => _reloadMode;
            set => _reloadMode = value;
        }

        private Document _doc;

        public Document Doc
        {
            get => _doc;
            set
            {
                _doc = value;
                OnPropertyChanged(nameof(Doc));
            }
        }


        /// <summary>
        /// May arrive null from the constructor; OpenDatabaseWindow then creates an instance and
        /// stores it here, so later loads reuse it.
        /// </summary>
        private PlantDatabaseViewModel? _databaseViewModel;

        /// <summary>
        /// This is just a link to the one ViewModel that exists only once at the application
        /// </summary>
        public PlantDatabaseViewModel? DatabaseViewModel
        {
            get => _databaseViewModel;
            set => _databaseViewModel = value;
        }


        /// <summary>
        /// Its source items are EnvPlantingParameter objects built by InitiateParametersList,
        /// grouped by ElementCategory and sorted by OriginalParam.PackedValue.
        /// </summary>
        private ListCollectionView _parameters;

        public ListCollectionView Parameters
        {
            get => _parameters;
            set
            {
                _parameters = value;
                OnPropertyChanged(nameof(Parameters));
            }
        }

        private string _typeName = string.Empty;

        public string TypeName
        {
            get => _typeName;
            set
            {
                _typeName = value;
                OnPropertyChanged(nameof(TypeName));
            }
        }

        /// <summary>
        /// Set only after a successful database load that has a type column, where it replaces the
        /// typed name as the hint.
        /// </summary>
        private string _placeholderText = string.Empty;

        public string PlaceholderText
        {
            get => _placeholderText;
            set
            {
                _placeholderText = value;
                OnPropertyChanged(nameof(PlaceholderText));
            }
        }

        private bool _loadedFromDatabase = false;

        public bool LoadedFromDatabase
        {
            get => _loadedFromDatabase;
            set
            {
                _loadedFromDatabase = value;
                OnPropertyChanged(nameof(LoadedFromDatabase));
            }
        }

        /// <summary>
        /// Becomes true when the database result carries a type column, together with TypeName
        /// being cleared.
        /// </summary>
        private bool _fromList = false;

        public bool FromList
        {
            get => _fromList;
            set
            {
                _fromList = value;
                OnPropertyChanged(nameof(FromList));
            }
        }

        private bool _isSucceed = false;

        public bool IsSucceed
        {
            get => _isSucceed;
            set
            {
                _isSucceed = value;
                OnPropertyChanged(nameof(IsSucceed));
            }
        }

        /// <summary>
        /// Used to build the parameter list, passed on as the database's selected type and used to
        /// scope the type mark check; null or InvalidElementId turns that check off.
        /// </summary>
        private ElementId? _selectedFamilySymbol;

        public ElementId? SelectedFamilySymbol
        {
            get => _selectedFamilySymbol;
            set => _selectedFamilySymbol = value;
        }

        /// <summary>
        /// Rows from the last successful database load; UpdateParametersValuesFromDatabase needs
        /// this to be non-null.
        /// </summary>
        private List<EnvDataFromDatabase>? _dataFromDatabase;

        public List<EnvDataFromDatabase>? DataFromDatabase
        {
            get => _dataFromDatabase;
            set => _dataFromDatabase = value;
        }

        /// <summary>
        /// Parameters is not built here, so InitiateVariables has to be called before the view or
        /// the load command uses it.
        /// </summary>
        public DuplicateFamilyViewModel(Document activeDoc, PlantDatabaseViewModel? plantDatabaseViewModel)
        {
            _doc = activeDoc;
            _databaseViewModel = plantDatabaseViewModel;
            _reloadMode = false;
        }

        /// <summary>
        /// Represents ICommand implementation that leads to LoadFromDatabaseAction 
        /// after Load From Database button is clicked
        /// </summary>
        public ICommand? LoadFromDatabaseCommand => _loadFromDatabaseCommand ??= new ModifyGraphicButtonClick(LoadFromDatabaseAction, true);

        /// <summary>
        /// Created on first access of LoadFromDatabaseCommand and reused after that.
        /// </summary>
        private ICommand? _loadFromDatabaseCommand;

        public void LoadFromDatabaseAction()
        {
            OpenDatabaseWindow();
        }

        /// <summary>
        /// Passes the current parameter list to the shared database view model, shows it through
        /// the event, and on success applies the chosen rows and updates the type name state.
        /// </summary>
        private void OpenDatabaseWindow()
        {
            if (_databaseViewModel == null)
            {
                _databaseViewModel = new PlantDatabaseViewModel(_doc, Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), true);
            }
            else
            {
                // An existing instance is reinitialized with this window's current parameters
                // rather than replaced.
                _databaseViewModel.InitiateVariables(Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), true);
            }
            _databaseViewModel.SelectedFamilyType = _selectedFamilySymbol;

            RunPlantDatabaseView?.Invoke(_databaseViewModel);
            // On failure nothing here changes, so earlier values and flags stay as they were.
            if (_databaseViewModel.IsSucceed)
            {
                _dataFromDatabase = _databaseViewModel.DataFromDatabase;
                UpdateParametersValuesFromDatabase();
                // When the database supplies the type name, the typed name is cleared and FromList
                // is set so the name comes from the list.
                if (_databaseViewModel.IsTypeColumnExists)
                {
                    FromList = true;
                    TypeName = string.Empty;
                    PlaceholderText = "Type name was succesfully found in database" + LocalizationHelper.Localize("\r\n") +
                                      "To create a new Family Type, type something";
                }
                LoadedFromDatabase = true;
            }
        }

        /// <summary>
        /// Loads the document's materials and images once, then walks every cell of every row and
        /// writes its text into the matching property of the cell's parameter by field type. If
        /// several rows refer to the same parameter object, the last row's value stands. Unmatched
        /// or unparsable values leave the parameter unchanged.
        /// </summary>
        public void UpdateParametersValuesFromDatabase()
        {
            List<EnvUIMaterial> materialsList = CommonRevitBL.GetAllMaterialsFromDocument(_doc);
            List<EnvAssociatedImage> imagessList = CommonRevitBL.GetAllImagesFromDocument(_doc);
            // The null-forgiving operator assumes a prior successful load; a null list throws
            // here.
            foreach (EnvDataFromDatabase familyTypeData in _dataFromDatabase!)
            {
                foreach (EnvCellFromDatabase paramColumn in familyTypeData.DatabaseRow)
                {
                    var fieldType = paramColumn.Parameter.FieldType;
                    if (fieldType.Equals(DataGridFieldType.ComboBox))
                    {
                        paramColumn.Parameter.СomboBoxText = paramColumn.Value;
                    }
                    else if (fieldType.Equals(DataGridFieldType.Material))
                    {
                        // Exact, case-sensitive name match; for a cell value of "Oak", the first
                        // document material named "Oak" is used and a material named "oak" is not.
                        List<EnvUIMaterial> currentMaterialList = materialsList.Where(m => m.Name.Equals(paramColumn.Value)).ToList();
                        if (currentMaterialList.Count > 0)
                        {
                            paramColumn.Parameter.MaterialValue = currentMaterialList.First();
                        }
                    }
                    else if (fieldType.Equals(DataGridFieldType.Image))
                    {
                        List<EnvAssociatedImage> currentImageList = imagessList.Where(i => i.Name.Equals(paramColumn.Value)).ToList();
                        if (currentImageList.Count > 0)
                        {
                            paramColumn.Parameter.ImageValue = currentImageList.First();
                        }
                    }
                    else if (fieldType.Equals(DataGridFieldType.TypeName))
                    {
                        paramColumn.Parameter.Value = paramColumn.Value;
                    }
                    else if (fieldType.Equals(DataGridFieldType.TypeMark))
                    {
                        var newTypeMarkValue = paramColumn.Value;
                        // A type mark already used by the selected symbol's types is skipped,
                        // leaving the parameter's previous value in place.
                        bool isCorrectTypeMarkValue = IsCorrectValueForTypeMark(newTypeMarkValue);
                        if (isCorrectTypeMarkValue)
                        {
                            paramColumn.Parameter.Value = newTypeMarkValue;
                        }
                    }
                    else if (fieldType.Equals(DataGridFieldType.Measurable))
                    {
                        Autodesk.Revit.DB.Document revitDocument = _doc;
                        // A new connector is created for each measurable cell.
                        clOldConnector app = new clOldConnector(revitDocument);
                        var measurableValue = 0.0;
                        // Parsed with the document's display units; if parsing fails, DoubleValue
                        // keeps its prior value.
                        var parseResult = app.TryParse(paramColumn.Value, _doc.GetUnits(), InternalUnitType.UT_Undefined, ref measurableValue);
                        if (parseResult)
                        {
                            paramColumn.Parameter.DoubleValue = measurableValue;
                        }
                    }
                    else
                    {
                        // Any other field type takes the raw text unchanged.
                        paramColumn.Parameter.Value = paramColumn.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when a valid symbol is selected and one of its existing type marks
        /// equals the value exactly. For example, with existing marks "T1" and "T2", the value "T2"
        /// gives false and "T3" gives true; with no symbol set, the result is always true.
        /// </summary>
        public bool IsCorrectValueForTypeMark(string newTypeMarkValue)
        {
            bool result = true;
            if (_selectedFamilySymbol != null)
            {
                if (!_selectedFamilySymbol.Equals(ElementId.InvalidElementId))
                {
                    List<EnvTypeMark> existingTypeMarks = CommonRevitBL.GetAllTypeMarksFromDocument(_doc, (ElementId)_selectedFamilySymbol);
                    if (existingTypeMarks.Count > 0)
                    {
                        bool typeMarkContainsNewValue = existingTypeMarks.Where(tm => tm.TypeMark.Equals(newTypeMarkValue)).Any();
                        if (typeMarkContainsNewValue)
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        public void InitiateParametersList()
        {
            // The as cast yields null when the id does not resolve to a FamilySymbol, and that
            // null is passed on to the parameter query.
            FamilySymbol? currentSymbol = _doc.GetElement(_selectedFamilySymbol) as FamilySymbol;
            _parameters = new ListCollectionView(ParametersBL.GetAllFamilyTypeParametersForCurrentSymbol(currentSymbol, null));
            // Grouping and sorting are attached to the new view each time the list is rebuilt.
            _parameters.GroupDescriptions.Add(new PropertyGroupDescription("ElementCategory"));
            _parameters.SortDescriptions.Add(new SortDescription("OriginalParam.PackedValue", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Sets the value to variables and initiates them
        /// </summary>
        public void InitiateVariables(EnvPlantingFamilySymbol selectedFamilySymbol)
        {
            // The id has to be set first, because InitiateParametersList reads it to find the
            // symbol.
            SelectedFamilySymbol = selectedFamilySymbol.Id;
            InitiateParametersList();
        }

        /// <summary>
        /// Used for raising the event that a property was changed 
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
