/*
 * Backs the dialog for creating a new planting family type. It holds the editable type parameters
 * from ParametersBL in a view grouped by Position and sorted by SortIndex. LoadFromDatabaseCommand
 * builds or reuses a PlantDatabaseViewModel seeded with those parameters and raises
 * RunPlantDatabaseView so the view can show the database dialog. If that dialog reports success,
 * each database cell value is copied into its parameter according to the parameter's field type.
 * SelectedSymbolId should be set beforehand, because both the database dialog and the type-mark
 * duplicate check read it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using prjOldConnector.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using EnvPlantingParameter = PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingParameter;
using EnvTypeMark = PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvTypeMark;
using EnvUIMaterial = PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvUIMaterial;

namespace PlantingFamilyManager.Views.CreateNewPlantingFamilyView;

public class CreateNewFamilyViewModel : INotifyPropertyChanged
{
    private bool isSucceed = false;
    private Document doc;
    private PlantDatabaseViewModel databaseViewModel;
    private bool reloadMode = false;
    private ElementId selectedSymbolId;
    private ListCollectionView parameters;
    private string typeName = string.Empty;
    private string familyName = string.Empty;
    private string placeholderText = string.Empty;
    private bool fromList = false;
    private bool loadedFromDatabase = false;
    /// <summary>
    /// Rows returned by the database dialog; each cell carries the target parameter it fills and
    /// the raw string value.
    /// </summary>
    private List<EnvDataFromDatabase> dataFromDatabase;
    private ICommand loadFromDatabaseCommand;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Preform reads DatabaseViewModel.IsSucceed immediately after raising this event, so a handler
    /// must run the database dialog to completion before it returns.
    /// </summary>
    public event Action<PlantDatabaseViewModel>? RunPlantDatabaseView;

    public ElementId SelectedSymbolId
    {
        get => selectedSymbolId;
        set => selectedSymbolId = value;
    }

    public bool ReloadMode
    {
        get => reloadMode;
        set => reloadMode = value;
    }

    public Document Doc
    {
        get => doc;
        set
        {
            doc = value;
            OnPropertyChanged(nameof(Doc));
        }
    }

    public ListCollectionView Parameters
    {
        get => parameters;
        set
        {
            parameters = value;
            OnPropertyChanged(nameof(Parameters));
        }
    }

    public bool IsSucceed
    {
        get => isSucceed;
        set
        {
            isSucceed = value;
            OnPropertyChanged(nameof(IsSucceed));
        }
    }

    public string TypeName
    {
        get => typeName;
        set
        {
            typeName = value;
            OnPropertyChanged(nameof(TypeName));
        }
    }

    public string FamilyName
    {
        get => familyName;
        set
        {
            familyName = value;
            OnPropertyChanged(nameof(FamilyName));
        }
    }

    public string PlaceholderText
    {
        get => placeholderText;
        set
        {
            placeholderText = value;
            OnPropertyChanged(nameof(PlaceholderText));
        }
    }

    public bool LoadedFromDatabase
    {
        get => loadedFromDatabase;
        set
        {
            loadedFromDatabase = value;
            OnPropertyChanged(nameof(LoadedFromDatabase));
        }
    }

    public bool FromList
    {
        get => fromList;
        set
        {
            fromList = value;
            OnPropertyChanged(nameof(FromList));
        }
    }

    public PlantDatabaseViewModel DatabaseViewModel
    {
        get => databaseViewModel;
        set => databaseViewModel = value;
    }

    public List<EnvDataFromDatabase> DataFromDatabase
    {
        get => dataFromDatabase;
        set => dataFromDatabase = value;
    }

    /// <summary>
    /// The command is created on first access and then cached in the backing field.
    /// </summary>
    public ICommand LoadFromDatabaseCommand => loadFromDatabaseCommand ??= new ModifyGraphicButtonClick(() => LoadFromDatabaseAction(), true);

    public CreateNewFamilyViewModel(Document activeDoc, PlantDatabaseViewModel plantDatabaseViewModel)
    {
        Doc = activeDoc;
        DatabaseViewModel = plantDatabaseViewModel;
        ReloadMode = false;
        // Writes the backing field rather than the Parameters property, so no PropertyChanged is
        // raised for Parameters here.
        InitiateParametersList();
    }

    public void LoadFromDatabaseAction() => Preform();

    private void Preform()
    {
        // Both branches seed the database view model with the underlying parameter list
        // (SourceCollection, not the grouped and sorted view).
        if (DatabaseViewModel == null)
        {
            DatabaseViewModel = new PlantDatabaseViewModel(Doc, Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), true);
        }
        else
        {
            DatabaseViewModel.InitiateVariables(Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), true);
        }
        DatabaseViewModel.SelectedFamilyType = SelectedSymbolId;
        RunPlantDatabaseView?.Invoke(DatabaseViewModel);
        // If no handler is subscribed, this reads whatever IsSucceed the database view model
        // already held.
        if (DatabaseViewModel.IsSucceed)
        {
            DataFromDatabase = DatabaseViewModel.DataFromDatabase;
            UpdateParametersValuesFromDatabase();
            // When the database supplies a type column, type names come from the list, so the
            // typed name is cleared and a placeholder is shown instead.
            if (DatabaseViewModel.IsTypeColumnExists)
            {
                FromList = true;
                TypeName = string.Empty;
                PlaceholderText = "\"" + Localizer.jm("TpnaceholderText_FromList") + "\"";
            }
            LoadedFromDatabase = true;
        }
    }

    public void UpdateParametersValuesFromDatabase()
    {
        // Materials and images are read from the document once per call, not once per cell.
        List<EnvUIMaterial> materials = CommonRevitBL.GetAllMaterialsFromDocument(doc);
        List<EnvAssociatedImage> images = CommonRevitBL.GetAllImagesFromDocument(doc);

        foreach (EnvDataFromDatabase row in DataFromDatabase)
        {
            foreach (EnvCellFromDatabase cell in row.DatabaseRow)
            {
                // Each typed branch ends with continue, so only field types not tested here reach
                // the plain Value assignment at the end.
                if (cell.Parameter.FieldType.Equals(DataGridFieldType.ComboBox))
                {
                    cell.Parameter.СomboBoxText = cell.Value;
                    continue;
                }
                if (cell.Parameter.FieldType.Equals(DataGridFieldType.Material))
                {
                    // Names are compared after PrepareString on both sides and the first match
                    // wins; with no match the parameter keeps its previous material.
                    List<EnvUIMaterial> materialsFiltered = materials.Where(x => x.Name.PrepareString().Equals(cell.Value.PrepareString())).ToList();

                    if (materialsFiltered.Any())
                    {
                        cell.Parameter.MaterialValue = materialsFiltered.First();
                    }
                    continue;
                }
                if (cell.Parameter.FieldType.Equals(DataGridFieldType.Image))
                {
                    List<EnvAssociatedImage> imagesFiltered = images.Where(x => x.Name.PrepareString().Equals(cell.Value.PrepareString())).ToList();

                    if (imagesFiltered.Any())
                    {
                        cell.Parameter.ImageValue = imagesFiltered.First();
                    }
                    continue;
                }
                if (cell.Parameter.FieldType.Equals(DataGridFieldType.TypeName))
                {
                    cell.Parameter.Value = cell.Value;
                    continue;
                }
                if (cell.Parameter.FieldType.Equals(DataGridFieldType.TypeMark))
                {
                    string typeMarkValue = cell.Value;
                    // A value that IsCorrectValueForTypeMark rejects is skipped, leaving the
                    // parameter's earlier value in place.
                    if (IsCorrectValueForTypeMark(typeMarkValue))
                    {
                        cell.Parameter.Value = typeMarkValue;
                    }
                    continue;
                }
                if (cell.Parameter.FieldType.Equals(DataGridFieldType.Measurable))
                {
                    // A connector is created for each measurable cell. A string that cannot be
                    // parsed with the document's units leaves DoubleValue unchanged.
                    clOldConnector connector = new clOldConnector(doc);
                    double resValue = 0.0;
                    if (connector.TryParse(cell.Value, doc.GetUnits(), InternalUnitType.GENERAL, ref resValue))
                    {
                        cell.Parameter.DoubleValue = resValue;
                    }
                    continue;
                }
                cell.Parameter.Value = cell.Value;
            }
        }
    }

    /// <summary>
    /// Returns true whenever no symbol is selected (null or InvalidElementId). Otherwise it returns
    /// false only if an existing entry's TypeName equals the candidate after PrepareString. For
    /// example, an entry whose TypeName normalises to the same text as "A1" makes "A1" rejected.
    /// </summary>
    public bool IsCorrectValueForTypeMark(string newTypeMarkValue)
    {
        bool correctlyTypeMark = true;
        if (selectedSymbolId != null && !selectedSymbolId.Equals(ElementId.InvalidElementId))
        {
            List<EnvTypeMark> envTypeMarks = CommonRevitBL.GetAllTypeMarksFromDocument(doc, selectedSymbolId);
            if (envTypeMarks.Any() && envTypeMarks.Where(x => x.TypeName.PrepareString().Equals(newTypeMarkValue.PrepareString())).Any())
            {
                correctlyTypeMark = false;
            }
        }
        return correctlyTypeMark;
    }

    public void InitiateParametersList()
    {
        // Items are grouped by Position and sorted by SortIndex ascending within the view; the
        // underlying list keeps its original order.
        parameters = new ListCollectionView(ParametersBL.GetAllFamilyTypeParametersForTheNewSymbol(Doc));
        parameters.GroupDescriptions.Add(new PropertyGroupDescription($"{nameof(EnvPlantingParameter.Position)}"));
        parameters.SortDescriptions.Add(new SortDescription($"{nameof(EnvPlantingParameter.SortIndex)}", ListSortDirection.Ascending));
    }

    /// <summary>
    /// Sets only the backing field, so no change notification is raised.
    /// </summary>
    public void InitiateVariables(ElementId familySymbolId)
    {
        this.selectedSymbolId = familySymbolId;
    }

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
