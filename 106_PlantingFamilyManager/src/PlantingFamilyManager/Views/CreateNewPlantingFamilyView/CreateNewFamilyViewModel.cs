/*
 * Holds the state behind a dialog for creating a new planting family type. The constructor builds
 * a grouped, name-sorted list of the type parameters a new symbol would get. Loading from the
 * plant database hands a reused or new PlantDatabaseViewModel to whatever handler listens on
 * RunPlantDatabaseView, then copies the chosen rows' cells into the parameters according to each
 * parameter's field type. The symbol id set through InitiateVariables is shared by the database
 * request and the Type Mark uniqueness check, so it should be set before a load runs.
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

using DataGridFieldType = ImportList.Common.DataGridFieldType; // the grid field types, which 024 holds
namespace PlantingFamilyManager.Views.CreateNewPlantingFamilyView
{
    public class CreateNewFamilyViewModel : INotifyPropertyChanged
    {
        private bool _isSucceed = false;
        private bool _reloadMode = false;
        private Document _doc;
        private PlantDatabaseViewModel _databaseViewModel;
        private ElementId _selectedSymbolId;
        private ListCollectionView _planetingParameters;
        private string _typeName = String.Empty;
        private string _familyName = String.Empty;
        private string _placeholderText = String.Empty;
        private bool _fromList = false;
        private bool _loadedFromDatabase = false;
        private List<EnvDataFromDatabase> _dataFromDabase;
        private ICommand _loadFromDatabase;

        /// <summary>
        /// Doc is assigned before InitiateParametersList runs because that method reads Doc to
        /// build the parameter list.
        /// </summary>
        public CreateNewFamilyViewModel(Document activeDoc, PlantDatabaseViewModel plantDatabaseViewModel)
        {
            Doc                    = activeDoc;
            _databaseViewModel     = plantDatabaseViewModel;
            _reloadMode            = false;
            InitiateParametersList();
        }
        
        public event          PropertyChangedEventHandler      PropertyChanged;
        /// <summary>
        /// Raised with the database view model when a database load starts. A subscriber is
        /// expected to show the database dialog modally.
        /// </summary>
        public event Action<PlantDatabaseViewModel> RunPlantDatabaseView;

        #region Default_Method

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        
        #region Properties

        public ElementId SelectedSymbolId
        {
            get => _selectedSymbolId;
            set => _selectedSymbolId = value;
        }

        public bool ReloadMode
        {
            get => _reloadMode;
            set => _reloadMode = value;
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
        public ListCollectionView Parameters
        {
            get => _planetingParameters;
            set
            {
                _planetingParameters = value;
                OnPropertyChanged(nameof(Parameters));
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
        public string TypeName
        {
            get => _typeName;
            set
            {
                _typeName = value;
                OnPropertyChanged(nameof(TypeName));
            }
        }
        public string FamilyName
        {
            get => _familyName;
            set
            {
                _familyName = value;
                OnPropertyChanged(nameof(FamilyName));
            }
        }
        public string PlaceholderText
        {
            get => _placeholderText;
            set
            {
                _placeholderText = value;
                OnPropertyChanged(nameof(PlaceholderText));
            }
        }
        public bool LoadedFromDatabase
        {
            get => _loadedFromDatabase;
            set
            {
                _loadedFromDatabase = value;
                OnPropertyChanged(nameof(LoadedFromDatabase));
            }
        }
        public bool FromList
        {
            get => _fromList;
            set
            {
                _fromList = value;
                OnPropertyChanged(nameof(FromList));
            }
        }

        public PlantDatabaseViewModel DatabaseViewModel
        {
            get => _databaseViewModel;
            set => _databaseViewModel = value;
        }

        public List<EnvDataFromDatabase> DataFromDatabase
        {
            get => _dataFromDabase;
            set => _dataFromDabase = value;
        }

        #endregion

        #region Commands

        public ICommand LoadFromDatabaseCommand
        {
            get
            {
                // Created on first access and cached, so every binding shares one command
                // instance.
                return _loadFromDatabase
                    ?? (_loadFromDatabase = new ModifyGraphicButtonClick(LoadFromDatabaseAction, true));
            }
        }

        public void LoadFromDatabaseAction()
        {
            LoadPlantFromDatabase();
        }

        private void LoadPlantFromDatabase()
        {
            if (_databaseViewModel == null)
            {
                // Either path passes the current parameter rows with multi-selection on. An
                // existing view model is re-initialised rather than replaced, so whatever it kept
                // from earlier runs is reused.
                _databaseViewModel = new PlantDatabaseViewModel(_doc, Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), multiSelect: true);
            }
            else
            {
                _databaseViewModel.InitiateVariables(Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), multiSelect: true);
            }

            _databaseViewModel.SelectedFamilyType = _selectedSymbolId;
            // The IsSucceed check below reads whatever the handler left behind, so a handler must
            // finish the dialog before it returns. With no subscriber, no dialog runs and the
            // outcome depends on IsSucceed already set on the database view model.
            RunPlantDatabaseView?.Invoke(_databaseViewModel);

            if (_databaseViewModel.IsSucceed)
            {
                _dataFromDabase = _databaseViewModel.DataFromDatabase;
                UpdateParametersValuesFromDatabase();

                // When the database supplies a type column, the type name is picked from that
                // list. The free-text name is therefore cleared, and the placeholder prompts the
                // user to enter or select a name.
                if (_databaseViewModel.IsTypeColumnExists)
                {
                    FromList        = true;
                    TypeName        = String.Empty;
                    PlaceholderText = TypeOfBusiness.EnterOrSelect + LocalizationHelper.Localize("Name") + ".";
                }
                LoadedFromDatabase = true;
            }
        }

        /// <summary>
        /// Both lookups are fetched once, before the loops, rather than once per cell.
        /// _dataFromDabase must be set first, because a foreach over null throws. Each cell is
        /// routed by its parameter's field type. A value that fails its check, parse or name lookup
        /// leaves the parameter unchanged.
        /// </summary>
        public void UpdateParametersValuesFromDatabase()
        {
            var allMaterials = CommonRevitBL.GetAllMaterialsFromDocument(Doc);
            var allImages = CommonRevitBL.GetAllImagesFromDocument(Doc);

            foreach (var dataFromDatabase in _dataFromDabase)
            {
                foreach (var databaseCell in dataFromDatabase.DatabaseRow)
                {
                    if (databaseCell.Parameter.FieldType.Equals(DataGridFieldType.ComboBox))
                    {
                        databaseCell.Parameter.СomboBoxText = databaseCell.Value;
                    }
                    else if (databaseCell.Parameter.FieldType.Equals(DataGridFieldType.Material))
                    {
                        // Materials are matched by exact, case-sensitive name, and the first match
                        // wins. For example, a cell value "Grass" only matches a material named
                        // exactly "Grass".
                        var sameMaterial = allMaterials.Where(m => m.Name.Equals(databaseCell.Value)).ToList();
                        if (sameMaterial.IsNotEmpty())
                        {
                            databaseCell.Parameter.MaterialValue = sameMaterial.First();
                        }
                    }
                    else if (databaseCell.Parameter.FieldType.Equals(DataGridFieldType.Image))
                    {
                        var sameImage = allImages.Where(m => m.Name.Equals(databaseCell.Value)).ToList();
                        if (sameImage.IsNotEmpty())
                        {
                            databaseCell.Parameter.ImageValue = sameImage.First();
                        }
                    }
                    else if (databaseCell.Parameter.FieldType.Equals(DataGridFieldType.TypeName))
                    {
                        databaseCell.Parameter.Value = databaseCell.Value;
                    }
                    else if (databaseCell.Parameter.FieldType.Equals(DataGridFieldType.TypeMark))
                    {
                        var newValue = databaseCell.Value;
                        // A Type Mark already used in the document is dropped, so the parameter
                        // keeps its previous value.
                        var isCorrect = IsCorrectValueForTypeMark(newValue);
                        if (isCorrect)
                        {
                            databaseCell.Parameter.Value = newValue;
                        }
                    }
                    else if (databaseCell.Parameter.FieldType.Equals(DataGridFieldType.Measurable))
                    {
                        // The text is parsed against the document's units into correctedDouble,
                        // which is passed by ref. DoubleValue is only written when TryParse
                        // reports success.
                        var app = new clOldConnector(Doc); 
                        var correctedDouble = 0.0;
                        var canParse = app.TryParse(databaseCell.Value, Doc.GetUnits(),InternalUnitType.UT_Undefined, ref correctedDouble);
                        if (canParse)
                        {
                            databaseCell.Parameter.DoubleValue = correctedDouble;
                        }
                    }
                    else
                    {
                        // Any other field type, including an unrecognised one, takes the raw cell
                        // string as its value.
                        databaseCell.Parameter.Value = databaseCell.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when a non-null, valid symbol id is set and one of the Type Marks
        /// returned for it equals the value. The comparison is ordinal and case-sensitive. For
        /// example, with existing marks "A1" and "B2", "A1" gives false and "a1" gives true. A null
        /// or invalid symbol id always gives true.
        /// </summary>
        public bool IsCorrectValueForTypeMark(string newTypeMarkValue)
        {
            var isCorrectValue = true;
            if (_selectedSymbolId != null)
            {
                if (!_selectedSymbolId.Equals(ElementId.InvalidElementId))
                {
                    var allTypeMarkTypes = CommonRevitBL.GetAllTypeMarksFromDocument(Doc, _selectedSymbolId);
                    if (allTypeMarkTypes.IsNotEmpty())
                    {
                        var isAny = allTypeMarkTypes.Where(a => a.TypeMark.Equals(newTypeMarkValue)).Any();
                        if (isAny)
                        {
                            isCorrectValue = false;
                        }
                    }
                }
            }

            return isCorrectValue;
        }
        #endregion
        
        /// <summary>
        /// Groups rows by ParameterGroupName and sorts by Name inside each group (as the symbol's own rows); the field is set
        /// directly, so no change notification is raised here.
        /// </summary>
        public void InitiateParametersList()
        {
            _planetingParameters = new ListCollectionView(ParametersBL.GetAllFamilyTypeParametersForTheNewSymbol(Doc));
            _planetingParameters.GroupDescriptions.Add(new PropertyGroupDescription(nameof(EnvPlantingParameter.ParameterGroupName)));
            _planetingParameters.SortDescriptions.Add(new SortDescription(nameof(EnvPlantingParameter.Name),ListSortDirection.Ascending));
        }

        /// <summary>
        /// Only stores the id. It takes effect on the next database load, as SelectedFamilyType,
        /// and in later Type Mark checks.
        /// </summary>
        public void InitiateVariables(ElementId familySymbolId)
        {
            _selectedSymbolId= familySymbolId;
        }
    }
}
