/*
 * Backs a dialog that duplicates a family type. InitiateVariables stores the chosen symbol's id
 * and builds a grouped, sorted view of that symbol's parameters. The view binds to that
 * collection, TypeName and PlaceholderText. LoadFromDatabaseCommand hands the current parameters
 * to a PlantDatabaseViewModel and raises RunPlantDatabaseView so a host can show the database
 * window; if that model reports success, its rows are copied back into the parameter objects.
 * Parameters must already be built before loading from the database, because LoadFromDatabase
 * reads its SourceCollection.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Common.BaseClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Main;

namespace PlantingFamilyManager.Views.DuplicateFamilyTypeView;

public class DuplicateFamilyViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// The database view model may be passed as null; LoadFromDatabase creates one on first use and
    /// reuses it afterwards.
    /// </summary>
    public DuplicateFamilyViewModel(Document activeDoc, PlantDatabaseViewModel plantDatabaseViewModel)
    {
        Doc = activeDoc;
        DatabaseViewModel = plantDatabaseViewModel;
        ReloadMode = false;
    }

    #region Properties and Events

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Invoked synchronously inside LoadFromDatabase, and IsSucceed is read as soon as it returns,
    /// so results are only picked up if the handler finishes its interaction before returning.
    /// </summary>
    public event Action<PlantDatabaseViewModel> RunPlantDatabaseView;

    private bool _reloadMode = false;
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
    /// InitiateParametersList assigns the backing field directly, so building the list there raises
    /// no change notification.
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

    private PlantDatabaseViewModel _databaseViewModel;
    public PlantDatabaseViewModel DatabaseViewModel
    {
        get => _databaseViewModel;
        set => _databaseViewModel = value;
    }

    private List<EnvDataFromDatabase> _dataFromDatabase;
    public List<EnvDataFromDatabase> DataFromDatabase
    {
        get => _dataFromDatabase;
        set => _dataFromDatabase = value;
    }

    /// <summary>
    /// Id of the symbol being duplicated; it is handed to the database model and used to look up
    /// type marks already taken in the family.
    /// </summary>
    private ElementId _selectedFamilySymbol;
    public ElementId SelectedFamilySymbol
    {
        get => _selectedFamilySymbol;
        set => _selectedFamilySymbol = value;
    }

    private ICommand _loadFromDatabaseCommand;
    /// <summary>
    /// Created on first access and cached, so every read returns the same command instance.
    /// </summary>
    public ICommand LoadFromDatabaseCommand => _loadFromDatabaseCommand ??=
            new ModifyGraphicButtonClick(() => LoadFromDatabaseAction(), enabled: true);

    #endregion

    public void LoadFromDatabaseAction()
    {
        LoadFromDatabase();
    }

    private void LoadFromDatabase()
    {
        // The first load creates the database model; later loads reinitialise the same instance
        // with the current parameters and the same flag.
        if (DatabaseViewModel == null)
            DatabaseViewModel = new PlantDatabaseViewModel(Doc, Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), loadedFromDuplicateType: true);
        else
            DatabaseViewModel.InitiateVariables(Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), loadedFromDuplicateType: true);
        DatabaseViewModel.SelectedFamilyType = _selectedFamilySymbol;
        // With no subscriber nothing is shown, and the check below sees whatever IsSucceed the
        // database model already held.
        RunPlantDatabaseView?.Invoke(DatabaseViewModel);
        if (DatabaseViewModel.IsSucceed)
        {
            DataFromDatabase = DatabaseViewModel.DataFromDatabase;
            UpdateParametersValuesFromDatabase();
            // When the database data carries a type column, the name comes from there, so the
            // typed name is cleared and the placeholder is replaced with a localized hint.
            if (DatabaseViewModel.IsTypeColumnExists)
            {
                FromList = true;
                TypeName = String.Empty;
                PlaceholderText = "Type name " + MultiLan.ResourceConfigurator.GetString("ParametersActions_GoalsVerification") + " data from database";
            }
            LoadedFromDatabase = true;
        }
    }

    /// <summary>
    /// Updates instance parameters of a duplicated type with the plant data from database. 
    /// </summary>
    public void UpdateParametersValuesFromDatabase()
    {
        // Materials and images are read from the document once, before the loop, so each row only
        // filters these in-memory lists.
        List<EnvUIMaterial> allMaterials = CommonRevitBL.GetAllMaterialsFromDocument(Doc);
        List<EnvAssociatedImage> allImages = CommonRevitBL.GetAllImagesFromDocument(Doc);

        foreach (var dataFromDatabase in DataFromDatabase)
        {
            foreach (var databaseRow in dataFromDatabase.DatabaseRow)
            {
                // Each field type writes a different property of the same parameter object;
                // anything unlisted falls through to the plain Value.
                if (databaseRow.Parameter.FieldType.Equals(DataGridFieldType.ComboBox))
                {
                    databaseRow.Parameter.СomboBoxText = databaseRow.Value;
                }
                else if (databaseRow.Parameter.FieldType.Equals(DataGridFieldType.Material))
                {
                    // Names are compared with string.Equals, which is exact and case-sensitive; if
                    // nothing matches, the parameter keeps its previous material.
                    var availableMaterials = allMaterials
                        .Where(m => m.MaterialName.Equals(databaseRow.Value))
                        .ToList();

                    if (availableMaterials.Any())
                        databaseRow.Parameter.MaterialValue = availableMaterials.First();
                }
                else if (databaseRow.Parameter.FieldType.Equals(DataGridFieldType.Image))
                {
                    // Same exact-name rule as materials; with no match the image is left
                    // unchanged.
                    var availableImages = allImages
                        .Where(m => m.ImageName.Equals(databaseRow.Value))
                        .ToList();

                    if (availableImages.Any())
                        databaseRow.Parameter.ImageValue = availableImages.First();
                }
                else if (databaseRow.Parameter.FieldType.Equals(DataGridFieldType.TypeName))
                {
                    databaseRow.Parameter.Value = databaseRow.Value;
                }
                else if (databaseRow.Parameter.FieldType.Equals(DataGridFieldType.TypeMark))
                {
                    string typeMark = databaseRow.Value;
                    // A mark already used by the selected family is skipped, so the parameter
                    // keeps its current value instead of receiving a duplicate.
                    if (IsCorrectValueForTypeMark(typeMark))
                        databaseRow.Parameter.Value = typeMark;
                }
                else if (databaseRow.Parameter.FieldType.Equals(DataGridFieldType.Measurable))
                {
                    // The text is parsed using the document's units into internal decimal feet; if
                    // parsing fails, DoubleValue is left as it was.
                    clOldConnector oldConnector = new clOldConnector(Doc);
                    double doubleValue = 0;
                    if (oldConnector.TryParse(databaseRow.Value, Doc.GetUnits(), InternalUnitType.DECIMAL_FEET, out doubleValue))
                    {
                        databaseRow.Parameter.DoubleValue = doubleValue;
                    }
                }
                else
                    databaseRow.Parameter.Value = databaseRow.Value;
            }
        }
    }

    /// <summary>
    /// Checks if a given TypeMark value is correct for selected family
    /// </summary>
    public bool IsCorrectValueForTypeMark(string newTypeMarkValue)
    {
        // Starts as true, so the value is accepted when no symbol is set, the id is invalid, or
        // the family has no type marks. Example: with existing marks A1 and A2, A2 returns false
        // and A3 returns true.
        bool valueIsCorrect = true;
        if (this._selectedFamilySymbol != default(ElementId) && !this._selectedFamilySymbol.Equals(ElementId.InvalidElementId))
        {
            List<EnvTypeMark> allTypeMarks = CommonRevitBL.GetAllTypeMarksFromDocument(Doc, this._selectedFamilySymbol);

            if (allTypeMarks.Any())
            {
                if (allTypeMarks.Where(i => i.Value.Equals(newTypeMarkValue)).Any())
                {
                    valueIsCorrect = false;
                }
            }
        }
        return valueIsCorrect;
    }

    public void InitiateParametersList()
    {
        FamilySymbol currentSymbol = Doc.GetElement(this._selectedFamilySymbol) as FamilySymbol;
        // Assigns the backing field rather than the property, so no PropertyChanged is raised for
        // Parameters here.
        _parameters = new ListCollectionView(ParametersBL.GetAllFamilyTypeParametersForCurrentSymbol(currentSymbol));
        _parameters.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
        // Within the view, rows whose IsType is false come before rows whose IsType is true.
        _parameters.SortDescriptions.Add(new SortDescription("IsType", ListSortDirection.Ascending));
    }

    public void InitiateVariables(EnvPlantingFamilySymbol selectedFamilySymbol)
    {
        // Set first because InitiateParametersList reads the stored id to find the symbol.
        this.SelectedFamilySymbol = selectedFamilySymbol.Id;
        InitiateParametersList();
    }

    #region OnPropertyChanged method

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
