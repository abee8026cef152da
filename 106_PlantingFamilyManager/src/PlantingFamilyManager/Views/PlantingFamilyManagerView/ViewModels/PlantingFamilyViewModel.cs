/*
 * Drives a tab that lists the planting family types of a Revit document, grouped by family. It
 * shows 2D and image previews for the selected type and lets the user edit its parameters, saving
 * or cancelling them as a group. The user can also replace its geometry or image, fill values from
 * a planting database, create new families, duplicate types or delete a type. Child dialogs are
 * opened by raising events, and the result is read from the child view model's IsSucceed once the
 * event call returns. Preview elements and their transactions live in the shared
 * PreviewTransactionService, and a non-null RecoveryStorage on the selected symbol marks geometry
 * changes that are not yet saved. The expected call order is the constructor, then LoadData to
 * choose the view settings and the initial selection; InitializeData reacts to
 * ApplicationSettings.ReloadFormMode when the form is reopened after a round trip through Revit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using MaterialBrowser.Commands;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;

using PlantingFamilyManager.Storages;
using PlantingFamilyManager.Views.CreateNewPlantingFamilyView;
using PlantingFamilyManager.Views.DuplicateFamilyTypeView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingDatabaseView;
using PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

using DataGridFieldType = ImportList.Common.DataGridFieldType; // the grid field types, which 024 holds
using TempParameterMode = ImportList.UI.Views.DataBaseView.ViewEntities.TempParameterMode; // which 024 holds
namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels
{
  /// <summary>
  /// Members used here but not declared in this class, such as Header, IsEditMode, isEditMode,
  /// IsDataLoaded, the form enable and disable calls, RequestCloseInvoke and OnPropertyChanged,
  /// come from TabViewModelBase; the overridden On... hooks run its edit, save and cancel flow.
  /// </summary>
  public class PlantingFamilyViewModel : TabViewModelBase
  {
    #region Events

    /// <summary>
    /// Each Run... event hands a prepared child view model to the view. The caller reads that view
    /// model's results right after Invoke, so a handler is expected to show its window modally and
    /// return only after it closes.
    /// </summary>
    public event Action<ModifyGraphRepresentationViewModel> RunModifyView;

    public event Action<PlantDatabaseViewModel> RunPlantDatabaseView;

    public event Action<CreateNewFamilyViewModel> RunCreateNewFamilyView;

    public event Action<DuplicateFamilyViewModel> RunDuplicateFamilyView;

    /// <summary>
    /// Raised after save, delete, create and duplicate so the view can bring the current row into
    /// sight.
    /// </summary>
    public event Action RequestScrollToView;

    /// <summary>
    /// This class never edits the source collection behind ListOfFamilySymbols; removing and adding
    /// items is left to whoever handles these two events.
    /// </summary>
    public event Action<EnvPlantingFamilySymbol> RemoveRequestedSymbol;

    public event Action<EnvPlantingFamilySymbol> AddRequestedSymbol;

    #endregion

    #region Свойства вьюмодели

    /// <summary>
    /// Backing field for Doc. Most methods read doc directly, so replacing Doc later also affects
    /// every later Revit call.
    /// </summary>
    private Document doc;

    public Document Doc
    {
      get => doc;
      set
      {
        doc = value;
        OnPropertyChanged("Doc");
      }
    }

    /// <summary>
    /// Wraps the collection passed to the constructor, so items the event handlers add to or remove
    /// from that collection show up here without rebuilding the view.
    /// </summary>
    private ListCollectionView _listOfFamilySymbols;

    public ListCollectionView ListOfFamilySymbols
    {
      get => _listOfFamilySymbols;
      private set
      {
        _listOfFamilySymbols = value;
        OnPropertyChanged("ListOfFamilySymbols");
      }
    }

    private EnvPlantingFamilySymbol _selectedfamilySymbol;

    /// <summary>
    /// Selecting a type loads its parameters on first use and refreshes both previews. This is
    /// where every selection change, from the UI or from code, does its work.
    /// </summary>
    public EnvPlantingFamilySymbol SelectedFamilySymbol
    {
      get => _selectedfamilySymbol;
      set
      {

        // While this flag is set the whole assignment is dropped: the field keeps its old value
        // and no change notification is raised. Bulk additions use this to keep the current
        // selection.
        if (!isFamilySymbolSelectedChangingProgrammatically)
        {
          _selectedfamilySymbol = value;

          // Placeholder items and null are never loaded. Parameters stay null until first
          // selection, and a failed load leaves them null, so the next selection retries.
          if (_selectedfamilySymbol != null && !_selectedfamilySymbol.IsPlaceholder)
          {
            if (_selectedfamilySymbol.Parameters == null)
            {
              SetupFamilySymbolParameters(_selectedfamilySymbol);
            }
          }

          OnPropertyChanged("SelectedFamilySymbol");

          // Setting null still notifies the UI but leaves the previews as they were.
          if (_selectedfamilySymbol != null)
          {
            previewTransactionService.UpdateElement(_selectedfamilySymbol);
            Configure2DandImageForThisSymbol();
          }
            
        }
      }
    }

    private ObservableCollection<EnvViewDetailLevel> _detailLevels;

    public ObservableCollection<EnvViewDetailLevel> DetailLevels
    {
      get => _detailLevels;
      set
      {
        _detailLevels = value;
        OnPropertyChanged(nameof(DetailLevels));
      }
    }

    private EnvViewDetailLevel _selectedDetailLevel;

    /// <summary>
    /// Each assignment pushes the level to the preview service and then renders a fresh 2D image,
    /// so LoadData setting this also triggers a render.
    /// </summary>
    public EnvViewDetailLevel SelectedDetailLevel
    {
      get => _selectedDetailLevel;
      set
      {
        _selectedDetailLevel = value;
        OnPropertyChanged(nameof(SelectedDetailLevel));
        previewTransactionService.UpdateDetailLevel(_selectedDetailLevel, false);
        // Rendered after UpdateDetailLevel so the image reflects the level just applied.
        PreviewControl2D = CommonRevitBL.CreateImagePreviewForSpecificView(doc, ApplicationSettings.TempViews.View2DFamilyId);
      }
    }

    private ObservableCollection<EnvViewDisplayStyle> _displayStyles;

    public ObservableCollection<EnvViewDisplayStyle> DisplayStyles
    {
      get => _displayStyles;
      set
      {
        _displayStyles = value;
        OnPropertyChanged("DisplayStyles");
      }
    }
    
    private EnvViewDisplayStyle _selectedDisplayStyle;

    /// <summary>
    /// Works like SelectedDetailLevel: it applies the style to the preview and then re-renders the
    /// 2D image from the temporary 2D view.
    /// </summary>
    public EnvViewDisplayStyle SelectedDisplayStyle
    {
      get => _selectedDisplayStyle;
      set
      {
        _selectedDisplayStyle = value;
        OnPropertyChanged("SelectedDisplayStyle");
        previewTransactionService.UpdateDisplayStyle(_selectedDisplayStyle, false);
        PreviewControl2D = CommonRevitBL.CreateImagePreviewForSpecificView(doc, ApplicationSettings.TempViews.View2DFamilyId);
      }
    }

    /// <summary>
    /// Image rendered from the view whose id is ApplicationSettings.TempViews.View2DFamilyId.
    /// </summary>
    private ImageSource _previewControl2D;
    public ImageSource PreviewControl2D
    {
      get => _previewControl2D;
      set
      {
        _previewControl2D = value;
        OnPropertyChanged("PreviewControl2D");
      }
    }

    /// <summary>
    /// Taken from the ImageSource of the selected symbol's associated image parameter; null when
    /// the symbol has no such parameter or value.
    /// </summary>
    private ImageSource _previewControlImage;

    public ImageSource PreviewControlImage
    {
      get => _previewControlImage;
      set
      {
        _previewControlImage = value;
        OnPropertyChanged("PreviewControlImage");
      }
    }


    /// <summary>
    /// The child view models below are created on first use and then reused, being re-initialised
    /// rather than rebuilt on each opening. The create and duplicate dialogs share the same
    /// PlantDatabaseViewModel instance.
    /// </summary>
    private PlantDatabaseViewModel _plantDatabaseViewModel = null;

    public PlantDatabaseViewModel PlantDatabaseViewModel
    {
      get => _plantDatabaseViewModel;
      set => _plantDatabaseViewModel = value;
    }

    private DuplicateFamilyViewModel _duplicateFamilyViewModel = null;

    public DuplicateFamilyViewModel DuplicateFamilyViewModel
    {
      get => _duplicateFamilyViewModel;
      set => _duplicateFamilyViewModel = value;
    }

    private CreateNewFamilyViewModel _createNewFamilyViewModel = null;

    public CreateNewFamilyViewModel CreateNewFamilyViewModel
    {
      get => _createNewFamilyViewModel;
      set => _createNewFamilyViewModel = value;
    }

    private ModifyGraphRepresentationViewModel _modifyGraphRepresentationViewModel = null;

    public ModifyGraphRepresentationViewModel ModifyGraphRepresentationViewModel
    {
      get => _modifyGraphRepresentationViewModel;
      set => _modifyGraphRepresentationViewModel = value;
    }

    /// <summary>
    /// Set to true by InitializeData and to false by LoadData; this class itself never reads it.
    /// </summary>
    private bool _needToSelectCell = false;

    public bool NeedToSelectCell
    {
      get => _needToSelectCell;
      set => _needToSelectCell = value;
    }

    /// <summary>
    /// Guard read only by the SelectedFamilySymbol setter; it is raised only around the
    /// AddRequestedSymbol loops.
    /// </summary>
    private bool isFamilySymbolSelectedChangingProgrammatically = false;

    /// <summary>
    /// Element id passed to the constructor; TryToLoadExistFamilyInstance uses it to preselect that
    /// element's type.
    /// </summary>
    private ElementId _selectedElementId;

    public ElementId SelectedUIElementId
    {
      get => _selectedElementId;
      set => _selectedElementId = value;
    }

    /// <summary>
    /// Filled by ModifyGraphicBL.CombineSelectedGeometriesToOneFamily after a successful modify
    /// dialog; later read when sizes, materials and 2D cleanup are applied during save.
    /// </summary>
    private List<EnvAddedGraphics> addedGraphicsFamilies;

    public List<EnvAddedGraphics> AddedGraphicsFamilies
    {
      get => addedGraphicsFamilies;
      set => addedGraphicsFamilies = value;
    }



    #endregion

    #region Команды

    #region Ввод геометрии

    private ICommand _replace3DGeometry;

    public ICommand Replace3DGeometryCommand
    {
      // Each command is created once on first access and cached in its field.
      get { return _replace3DGeometry ?? (_replace3DGeometry = new ModifyGraphicButtonClick(() => Replace3DGeometryAction(), true)); }
    }

    public void Replace3DGeometryAction()
    {
      // The prompt is shown before the form is disabled, so the user reads it while the form is
      // still active.
      MessageBox.Show(LocalizationHelper.Localize("Select any 3D element to take it`s geometry to family symbol"), LocalizationHelper.Localize("Attention"));
      DisableFormInvoke();
      CreateNewModifyViewModel(ReplaceGeometry.Geometry3d);
      EnableFormInvoke();
    }

    private ICommand _replace2DGeometry;

    public ICommand Replace2DGeometryCommand
    {
      get { return _replace2DGeometry ?? (_replace2DGeometry = new ModifyGraphicButtonClick(() => Replace2DGeometryAction(), true)); }
    }

    public void Replace2DGeometryAction()
    {
      DisableFormInvoke();
      CreateNewModifyViewModel(ReplaceGeometry.Geometry2d);
      EnableFormInvoke();
    }

    private ICommand _replaceImageCommand;

    public ICommand ReplaceImageCommand
    {
      get { return _replaceImageCommand ?? (_replaceImageCommand = new ModifyGraphicButtonClick(() => ReplaceImageAction(), true)); }
    }

    public void ReplaceImageAction()
    {
      DisableFormInvoke();
      CreateNewModifyViewModel(ReplaceGeometry.Image);
      EnableFormInvoke();
    }

    #endregion

    /// <summary>
    /// Does nothing without a selected symbol, because the database window is seeded from that
    /// symbol's parameters.
    /// </summary>
    private ICommand _loadFromDatabase;
    public ICommand LoadFromDatabaseCommand
    {
      get { return _loadFromDatabase ?? (_loadFromDatabase = new ModifyGraphicButtonClick(() => LoadFromDatabaseAction(), true)); }
    }

    public void LoadFromDatabaseAction()
    {
      if (SelectedFamilySymbol != null)
      {
        DisableFormInvoke();
        ShowPlantingDatabaseWindow();
        EnableFormInvoke();
      }
    }

    private ICommand _createNewFamily;
    public ICommand CreateNewFamilyCommand
    {
      get { return _createNewFamily ?? (_createNewFamily = new ModifyGraphicButtonClick(() => CreateNewFamilyAction(), true)); }
    }

    /// <summary>
    /// The try/finally re-enables the form even if the create dialog or the family creation throws.
    /// This action also works with no selection.
    /// </summary>
    public void CreateNewFamilyAction()
    {
      DisableFormInvoke();
      try 
      {
        ShowCreateNewFamilyView();
      }
      finally
      {
        EnableFormInvoke();
      }
    }

    private ICommand _duplicateFamily;

    public ICommand DuplicateFamilyCommand
    {
      get { return _duplicateFamily ?? (_duplicateFamily = new ModifyGraphicButtonClick(() => DuplicateFamilyAction(), true)); }
    }

    public void DuplicateFamilyAction()
    {
      if (SelectedFamilySymbol != null)
      {
        DisableFormInvoke();
        ShowDuplicateView();
        EnableFormInvoke();
      }
    }
    private ICommand _removeResource;
    public ICommand RemoveFamilySymbolCommand
    {
      get { return _removeResource ?? (_removeResource = new ModifyGraphicButtonClick(() => RemoveFamilySymbolAction(), true)); }
    }

    public void RemoveFamilySymbolAction()
    {
      if (SelectedFamilySymbol != null)
      {
        DisableFormInvoke();
        DeleteFamilySymbol();
        EnableFormInvoke();
      }
            
    }

    private ICommand _materialClick;

    public ICommand MaterialClickCommand
    {
      get { return _materialClick ?? (_materialClick = new ModifyGraphicButtonClick(() => MaterialClickAction(), true)); }
    }

    /// <summary>
    /// Does not open a browser itself: it records the request in global settings and closes the
    /// form. When the form is reopened, InitializeData sees AfterMaterialBrowser and applies
    /// MaterialBrowserManager.Material.
    /// </summary>
    public void MaterialClickAction()
    {
      ApplicationSettings.CurrentState = RequestId.MaterialBrowserMode;
      ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterMaterialBrowser;
      RequestCloseInvoke();
    }

    #endregion

    /// <summary>
    /// Stores the injected services and collections and builds the grouped, sorted view. Nothing is
    /// selected here; LoadData picks the first selection.
    /// </summary>
    public PlantingFamilyViewModel(Document activeDoc, ObservableCollection<EnvPlantingFamilySymbol> sourceCollection, ElementId selectedElement, PreviewTransactionService previewService, ObservableCollection<EnvViewDetailLevel> detailLevels, ObservableCollection<EnvViewDisplayStyle> displayStyles)
    {
      Header = LocalizationHelper.Localize("Planting Family Manager");
      Doc = activeDoc;
      _selectedElementId = selectedElement;
      previewTransactionService = previewService;
      DetailLevels = detailLevels;
      DisplayStyles = displayStyles;

      ListOfFamilySymbols = new ListCollectionView(sourceCollection);
      // Grouping and the first sort both use the nested path PlantingFamily.Name, so groups appear
      // in alphabetical order and types are sorted by Name within each group.
      ListOfFamilySymbols.GroupDescriptions.Add(new PropertyGroupDescription("PlantingFamily.Name"));
      ListOfFamilySymbols.SortDescriptions.Add(new SortDescription("PlantingFamily.Name", ListSortDirection.Ascending));
      ListOfFamilySymbols.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
    }

    #region METHODS

    /// <summary>
    /// Prefers the type of the element passed in when it is a planting FamilyInstance. In every
    /// other case it picks the first item in view order, or null when the list is empty. Example:
    /// an instance of type 123 selects the list entry with Id 123, and if no entry has that id,
    /// FirstOrDefault gives null and the selection becomes null.
    /// </summary>
    private void TryToLoadExistFamilyInstance()
    {
      if (_selectedElementId != null)
      {
        Element element = doc.GetElement(_selectedElementId);
        ElementCategoryFilter categoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Planting);
        ElementClassFilter classFilter = new ElementClassFilter(typeof(FamilyInstance));
        LogicalAndFilter plantingInstanceFilter = new LogicalAndFilter(classFilter, categoryFilter);

        if (plantingInstanceFilter.PassesFilter(element))
        {
          if (!element.GetTypeId().Equals(ElementId.InvalidElementId))
          {
            SelectedFamilySymbol = ListOfFamilySymbols.Cast<EnvPlantingFamilySymbol>()
              .Where(w => w.Id.Equals(element.GetTypeId())).FirstOrDefault();
          }
          else
          {
            SelectedFamilySymbol = ListOfFamilySymbols.Cast<EnvPlantingFamilySymbol>().FirstOrDefault();
          }
        }
        else
        {
          SelectedFamilySymbol = ListOfFamilySymbols.Cast<EnvPlantingFamilySymbol>().FirstOrDefault();
        }
      }
      else
      {
        SelectedFamilySymbol = ListOfFamilySymbols.Cast<EnvPlantingFamilySymbol>().FirstOrDefault();
      }
    }

    /// <summary>
    /// Requires a selected symbol. After the list is rebuilt, the symbol is found again by its type
    /// and family names rather than by object, falling back to the first item in view order.
    /// </summary>
    private void UpdateData()
    {
      string symbolName = SelectedFamilySymbol.Name;
      string familyName = SelectedFamilySymbol.PlantingFamily.Name;

      UpdateAllFamilySymbols();

      EnvPlantingFamilySymbol selectedSymbol = ListOfFamilySymbols.SourceCollection.Cast<EnvPlantingFamilySymbol>()
        .Where(w => w.Name == symbolName && 
                    w.PlantingFamily.Name == familyName).FirstOrDefault();

      if (selectedSymbol != null)
      {
        SelectedFamilySymbol = selectedSymbol;
      }
      else
      {
        SelectedFamilySymbol = ListOfFamilySymbols.Cast<EnvPlantingFamilySymbol>().FirstOrDefault();
      }
    }
    
    /// <summary>
    /// Matches by exact, case-sensitive material name and writes the first match into
    /// SelectedParameter. A null material or a name that is not found leaves the parameter
    /// unchanged.
    /// </summary>
    public void UpdateMaterial(Material currentMaterial)
    {
      List<EnvUIMaterial> allMaterialsInProject = CommonRevitBL.GetAllMaterialsFromDocument(doc);
      if (currentMaterial != null)
      {
        var newValueMaterialList = allMaterialsInProject.Where(w => w.Name == currentMaterial.Name);
        if (newValueMaterialList.Any())
        {
          SelectedFamilySymbol.SelectedParameter.MaterialValue = newValueMaterialList.First();
        }
        
      }
    }

    /// <summary>
    /// Trims the typed name and looks for an exact match among the document's materials; only a
    /// match writes the value. Example: " Wood " becomes "Wood", so it matches a material named
    /// "Wood" but not one named "wood".
    /// </summary>
    public bool CheckIfMaterialIsValid(string currentMaterialName, EnvPlantingParameter parameterForMaterial)
    {
      bool isCorrect = false;
      List<EnvUIMaterial> allMaterialsInProject = CommonRevitBL.GetAllMaterialsFromDocument(doc);
      
      currentMaterialName = currentMaterialName.Trim();
      List<EnvUIMaterial> newValueMaterialList = allMaterialsInProject.Where(w => w.Name == currentMaterialName).ToList();

      if (newValueMaterialList.IsExisting())
      {
        isCorrect = true;
        parameterForMaterial.MaterialValue = newValueMaterialList.First();
      }

      return isCorrect;
    }

    /// <summary>
    /// Looks for the trimmed name among the document's images first. If there is none, it searches
    /// images already held by the selected symbol's image parameters, skipping empty ones, so a
    /// name assigned to another image parameter of this type is still accepted.
    /// </summary>
    public bool CheckIfImageTypeIsValid(string currentImageName, EnvPlantingParameter parameterForImage)
    {
      bool isCorrect = false;
      List<EnvAssociatedImage> allImagesInProject = CommonRevitBL.GetAllImagesFromDocument(doc);

      currentImageName = currentImageName.Trim();
      List<EnvAssociatedImage> newValueMaterialList = allImagesInProject.Where(w => w.Name == currentImageName).ToList();

      if (newValueMaterialList.IsExisting())
      {
        isCorrect = true;
        parameterForImage.ImageValue = newValueMaterialList.First();
      }
      else
      {
        if (SelectedFamilySymbol != null)
        {
          List<EnvAssociatedImage> allImages = SelectedFamilySymbol
            .Parameters.SourceCollection.Cast<EnvPlantingParameter>()
            .Where(w => w.FieldType == DataGridFieldType.Image)
            .Where(w => w.ImageValue != null && !w.ImageValue.Equals(EnvAssociatedImage.GetEmpty())).Select(s => s.ImageValue).ToList();

          List<EnvAssociatedImage> resultOfSearch = allImages.Where(w => w.Name == currentImageName).ToList();

          if (resultOfSearch.IsExisting())
          {
            isCorrect = true;
            parameterForImage.ImageValue = resultOfSearch.First();
          }
        }
      }

      return isCorrect;
    }

    /// <summary>
    /// Clears the value by storing an image whose type id is InvalidElementId, not by setting null,
    /// so code that reads ImageValue does not get null after a clear.
    /// </summary>
    public void ClearImageParameterValue(EnvPlantingParameter parameterForImage)
    {
      EnvAssociatedImage resultParameterImageValue = new EnvAssociatedImage()
      {
        ImageTypeId = ElementId.InvalidElementId
      };
      parameterForImage.ImageValue = resultParameterImageValue;
    }

    /// <summary>
    /// Returns false only when another planting type in the project already has exactly this mark;
    /// the value is not trimmed. With no selection the check is skipped and the result is true.
    /// </summary>
    public bool IsCorrectValueForTypeMark(string newTypeMarkValue)
    {
      bool isCorrect = true;
      ElementId selectedFamilySymbolId = SelectedFamilySymbol?.Id ?? ElementId.InvalidElementId;

      if (!selectedFamilySymbolId.Equals(ElementId.InvalidElementId))
      {
        var allTypeMarksInProject = 
          CommonRevitBL.GetAllTypeMarksFromDocument(doc, SelectedFamilySymbol.Id);

        if (allTypeMarksInProject.IsExisting())
        {
          var result = allTypeMarksInProject
            .Where(w => w.TypeMark == newTypeMarkValue)
              .Where(w => w.IsPlantingFamily).Any();

          if (result)
          {
            isCorrect = false;
          }
        }
      }

      return isCorrect;
    }

    /// <summary>
    /// Requires a selected symbol. Keeping the current name returns true without writing. Only the
    /// other types of the same family are compared, and a successful check stores the trimmed text.
    /// Example: in a family with types A and B, with A selected, typing "B " becomes "B", matches
    /// the sibling and returns false.
    /// </summary>
    public bool CheckIfTypeNameIsValid(string text, EnvPlantingParameter dataContextObject)
    {
      text = text.Trim();
      if (string.Equals(SelectedFamilySymbol.Name, text))
      {
        return true;
      }

      // Existing check
      FamilySymbol symbol = Doc.GetElement(SelectedFamilySymbol.Id) as FamilySymbol;

      if (symbol != null)
      {
        var familyIds = symbol.Family.GetFamilySymbolIds().Where(w => !w.Equals(SelectedFamilySymbol.Id));

        if (familyIds.Any())
        {
          foreach (ElementId typeId in familyIds)
          {
            Element typeElement = Doc.GetElement(typeId);
            if (typeElement != null)
            {
              if (string.Equals(text, typeElement.Name))
              {
                return false;
              }
            }
          }
        }
      }

      dataContextObject.Value = text;
      return true;
    }

    /// <summary>
    /// Entering edit mode unlocks every parameter that is not read-only.
    /// </summary>
    private void CheckGeneralChange()
    {
      foreach (EnvPlantingParameter param in SelectedFamilySymbol.Parameters)
      {
        param.IsEnabledInUI = !param.ReadOnlyParameter;
      }
    }
    
    /// <summary>
    /// Undoes unsaved edits: it puts back the Old... value matching each modified parameter's field
    /// type, locks every row and drops any pending geometry preview.
    /// </summary>
    private void CancelData()
    {
      // TypeName rows in the PG_DATA group are removed from the view first. They are collected
      // into a list beforehand so the view is not changed while it is being enumerated.
      List<EnvPlantingParameter> typeNameParameters = 
        SelectedFamilySymbol.Parameters.Cast<EnvPlantingParameter>()
          .Where(w => w.ParameterGroup.Equals(BuiltInParameterGroup.PG_DATA) && w.FieldType == DataGridFieldType.TypeName).ToList();
      foreach (EnvPlantingParameter parameterTypeName in typeNameParameters)
      {
        SelectedFamilySymbol.Parameters.Remove(parameterTypeName);
      }

      foreach (EnvPlantingParameter parameter in SelectedFamilySymbol.Parameters.Cast<EnvPlantingParameter>())
      {
        if (parameter.WasModified)
        {
          switch (parameter.FieldType)
          {
            case DataGridFieldType.TextBox:
              parameter.Value = parameter.OldValue;
              break;
            case DataGridFieldType.ComboBox:
              parameter.СomboBoxText = parameter.OldComboBoxText;
              break;
            case DataGridFieldType.Material:
              parameter.MaterialValue = parameter.OldMaterialValue;
              break;
            case DataGridFieldType.Image:
              parameter.ImageValue = parameter.OldImageValue;
              break;
            case DataGridFieldType.TypeName:
              parameter.Value = parameter.OldValue;
              break;
            case DataGridFieldType.TypeMark:
              parameter.Value = parameter.OldValue;
              break;
            case DataGridFieldType.Measurable:
              parameter.DoubleValue = parameter.OldDoubleValue;
              break;
            default:
              break;
          }

          parameter.WasModified = false;
        }
        parameter.IsEnabledInUI = false;
      }
      if (SelectedFamilySymbol.RecoveryStorage != null)
      {
        // The preview symbol id is read before RecoveryStorage is cleared because the unload at
        // the end of this block needs it.
        ElementId idForDelete = SelectedFamilySymbol.RecoveryStorage.SymbolIdForPreview;
        SelectedFamilySymbol.RecoveryStorage = null;
        SelectedFamilySymbol.SelectedImageParameter = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>()
          .Where(w => w.Name == ApplicationSettings.FamilyParameters.AssociatedImageParameterName)
            .Where(w => w.FieldType == DataGridFieldType.Image).FirstOrDefault();

        previewTransactionService.UpdateElement(SelectedFamilySymbol);
        Configure2DandImageForThisSymbol();
        previewTransactionService.UpdateDetailLevel(SelectedDetailLevel, false);
        previewTransactionService.UpdateDisplayStyle(SelectedDisplayStyle, false);
        // The temporary family is unloaded only after the previews have been rebuilt for the
        // symbol without its recovery storage.
        previewTransactionService.UnloadTemporaryFamily(idForDelete);
      }
      
    }

    /// <summary>
    /// Writes the edits, commits the preview transaction, rebuilds the list and reselects the same
    /// type by name, then reapplies the view settings.
    /// </summary>
    private void SaveData()
    {
      SaveCurrentData();
      previewTransactionService.CommitAndReconfigure();
      UpdateData();
      RequestScrollToView?.Invoke();
      previewTransactionService.UpdateDetailLevel(SelectedDetailLevel, false);
      previewTransactionService.UpdateDisplayStyle(SelectedDisplayStyle, false);
    }


    /// <summary>
    /// Saves and commits without rebuilding or reselecting, since the form is about to close.
    /// </summary>
    public void SaveBeforeExit()
    {
      if (SelectedFamilySymbol != null)
      {
        SaveCurrentData();
        previewTransactionService.CommitAndReconfigure();
      }
    }

    /// <summary>
    /// Requires a selected symbol with loaded parameters. Modified rows are split three ways: image
    /// rows go with the geometry save, at most one TypeName row is applied after the ordinary
    /// values, and all other rows are written together.
    /// </summary>
    public void SaveCurrentData()
    {
      List<EnvPlantingParameter> firstPartOfParams = SelectedFamilySymbol.Parameters.Cast<EnvPlantingParameter>().Where(w => w.WasModified).ToList();
      IEnumerable<EnvPlantingParameter> lastPartOfParams = firstPartOfParams.Where(w => w.FieldType != DataGridFieldType.Image);

      List<EnvPlantingParameter> valueParameters = lastPartOfParams.Where(w => w.FieldType != DataGridFieldType.TypeName).ToList();
      List<EnvPlantingParameter> imageParameters = firstPartOfParams.Where(w => w.FieldType == DataGridFieldType.Image).ToList();
      EnvPlantingParameter typeNameParameter = lastPartOfParams.Where(w => w.FieldType == DataGridFieldType.TypeName).FirstOrDefault();

      if (valueParameters.IsExisting())
      {
        SetupParameters(valueParameters);
      }
      if (typeNameParameter != null)
      {
        ParametersBL.UpdateCurrentTypeNameParameterValue(doc, SelectedFamilySymbol, typeNameParameter);
      }

      // Runs for every modified row, images included, so a second save does not write the same
      // values again.
      firstPartOfParams.ForEach(item => { item.WasModified = false; item.OldValue = item.Value; });
      
      // Pending geometry is written to the real family before the image parameters and sizes are
      // set on it. ModifyGraphRepresentationViewModel must exist at this point; it always does
      // once a modify dialog has produced a RecoveryStorage.
      if (SelectedFamilySymbol.RecoveryStorage != null)
      {
        previewTransactionService.ReplaceFamilyGeometryFromPreview(SelectedFamilySymbol);
        SetupSharedParameters(imageParameters);
        SelectedFamilySymbol.RecoveryStorage = null;
        ModifyGraphRepresentationViewModel.StorageData();
      }
    }

    
    /// <summary>
    /// Converts each row into a (Parameter, value) pair for the selected type and writes them all
    /// in one call. Then every loaded parameter of every symbol refreshes its combo values against
    /// its own symbol id; symbols that were never selected have null Parameters and are skipped.
    /// </summary>
    private void SetupParameters(List<EnvPlantingParameter> parameters)
    {
      List<(Parameter parameter, object value)> parametersToChange = new List<(Parameter parameter, object value)>();
      parameters.ForEach(item => parametersToChange.Add(item.GetParameterWithValue(SelectedFamilySymbol.Id)));
      ParametersBL.UpdateCurrentParametersValue(doc, parametersToChange);
      foreach (var symbol in ListOfFamilySymbols.SourceCollection)
      {
        if ((symbol as EnvPlantingFamilySymbol).Parameters != null)
        {
          foreach (var parameter in (symbol as EnvPlantingFamilySymbol).Parameters.SourceCollection)
          {
            (parameter as EnvPlantingParameter).UpdateComboValues((symbol as EnvPlantingFamilySymbol).Id);
          }
        }
      }
    }

    /// <summary>
    /// Creates real shared parameters for image rows that exist only in the UI, assigns their
    /// values and picks the associated image parameter again. Added graphics are then cleaned from
    /// the 2D representation, plan sizes are applied when the modify dialog set them, and materials
    /// are set.
    /// </summary>
    private void SetupSharedParameters(List<EnvPlantingParameter> sharedParameters)
    {
      if (sharedParameters.IsExisting())
      {
        ParametersBL.CreateImageSharedParameterFromVirtual(doc, sharedParameters);
        ParametersBL.SetAssociateImageParameters(doc, SelectedFamilySymbol.Id, sharedParameters);
        SelectedFamilySymbol.SelectedImageParameter = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>()
          .Where(w => w.Name == ApplicationSettings.FamilyParameters.AssociatedImageParameterName)
            .Where(w => w.FieldType == DataGridFieldType.Image).FirstOrDefault();
      }
      if (addedGraphicsFamilies.IsExisting())
      {
        previewTransactionService.Delete3DGeometryFrom2D(SelectedFamilySymbol.Id, addedGraphicsFamilies);
        if (ModifyGraphRepresentationViewModel.IsPlanSymbolSizeSetted)
        {
          EnvPlantingParameter sizeParam = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>()
            .Where(w => w.Name == ApplicationSettings.FamilyParameters.SizePlanParameterName).FirstOrDefault();
          string errorString = FamilyPlanSizeBL.SetPlanSymbolSizes(Doc, SelectedFamilySymbol.Id, SelectedFamilySymbol, ModifyGraphRepresentationViewModel, AddedGraphicsFamilies, sizeParam);
          // A non-empty string from SetPlanSymbolSizes is an error message; it is shown, but the
          // materials below are still applied.
          if (!string.IsNullOrEmpty(errorString))
          {
            MessageBox.Show(errorString, LocalizationHelper.Localize("Attention"));
          }

        }
        PlantingFamilyManager.Main.ParametersBL.SetMaterials(Doc, SelectedFamilySymbol, addedGraphicsFamilies);
      }  
    }

    /// <summary>
    /// Reads every type parameter of the Revit type into a grouped, name-sorted view. If the id no
    /// longer resolves to a FamilySymbol, it returns and leaves Parameters untouched.
    /// </summary>
    private void SetupFamilySymbolParameters(EnvPlantingFamilySymbol envPlantingFamilySymbol)
    {
      FamilySymbol typeSymbol = doc.GetElement(envPlantingFamilySymbol.Id) as FamilySymbol;

      if (typeSymbol == null)
      {
        return;
      }

      List<EnvPlantingParameter> familySymbolParams = ParametersBL.GetAllFamilyTypeParametersForCurrentSymbol(typeSymbol);

      envPlantingFamilySymbol.Parameters = new ListCollectionView(familySymbolParams);
      envPlantingFamilySymbol.Parameters.GroupDescriptions.Add(new PropertyGroupDescription("ParameterGroupName"));
      envPlantingFamilySymbol.Parameters.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
      // The associated image parameter is the Image row named
      // ApplicationSettings.FamilyParameters.AssociatedImageParameterName; it is null if the type
      // lacks one.
      envPlantingFamilySymbol.SelectedImageParameter = envPlantingFamilySymbol
        .Parameters.SourceCollection.Cast<EnvPlantingParameter>()
        .Where(w => w.FieldType == DataGridFieldType.Image)
        .Where(w => w.Name == ApplicationSettings.FamilyParameters.AssociatedImageParameterName).FirstOrDefault();
    }

    /// <summary>
    /// Runs when the form is reopened. It restores any pending preview family, refreshes the
    /// previews and then resumes whatever action caused the form to close. Only the
    /// AfterPlaceInstance case resets ReloadFormMode here; the other cases leave it as it is.
    /// </summary>
    public override void InitializeData()
    {
      ReloadPreviewFamily();
      UpdateExistingViewWithout2d();

      NeedToSelectCell = true;
      switch (ApplicationSettings.ReloadFormMode)
      {
        case ReloadFormMode.AfterPlaceInstance:
          ApplicationSettings.ReloadFormMode = ReloadFormMode.None;
          break;
        case ReloadFormMode.AfterMaterialBrowser:
          UpdateMaterial(MaterialBrowserManager.Material);
          break;
        case ReloadFormMode.AfterEditDatabase:
          LoadFromDatabaseAction();
          break;
        case ReloadFormMode.AfterCreateDatabase:
          // Assumes the create dialog was already opened earlier in this session, so
          // CreateNewFamilyViewModel exists; the duplicate case makes the same assumption about
          // DuplicateFamilyViewModel.
          CreateNewFamilyViewModel.ReloadMode = true;
          CreateNewFamilyAction();
          break;
        case ReloadFormMode.AfterDuplicateDatabase:
          DuplicateFamilyViewModel.ReloadMode = true;
          DuplicateFamilyAction();
          break;
        default:
          break;
      }

    }

    /// <summary>
    /// Asks only when edit mode is on and unsaved data exists. A Yes answer saves and commits
    /// before closing; any other answer closes without saving. The close request is raised in every
    /// case.
    /// </summary>
    public override void Finish()
    {
      if (isEditMode)
      {
        bool shouldAskGoodbyeMessage = CheckIfUnsavedDataExists();

        if (shouldAskGoodbyeMessage)
        {
          MessageBoxResult result = MessageBox.Show(LocalizationHelper.Localize("You have unsaved edit changes, do you really wan`t to close? Exit from edit mode to save changes"), LocalizationHelper.Localize("Warning"), MessageBoxButton.YesNo);

          if (result == MessageBoxResult.Yes)
          {
            DisableFormInvoke();
            SaveBeforeExit();
            EnableFormInvoke();
          }
        }
      }

      RequestCloseInvoke();
    }

    public override void Closing()
    {
      // Called with whatever is selected, which may be null.
      previewTransactionService.SavePreviewToTemp(SelectedFamilySymbol);
    }

    /// <summary>
    /// Counts a change as unsaved when a non-image row is modified or geometry is pending. Example:
    /// if only an Image row is modified and RecoveryStorage is null, the result is false, because
    /// image rows are saved only with geometry.
    /// </summary>
    protected override bool CheckIfUnsavedDataExists()
    {
      if (SelectedFamilySymbol != null)
      {
        List<EnvPlantingParameter> firstPartOfParams = SelectedFamilySymbol.Parameters.Cast<EnvPlantingParameter>().Where(w => w.WasModified).ToList();
        IEnumerable<EnvPlantingParameter> lastPartOfParams = firstPartOfParams.Where(w => w.FieldType != DataGridFieldType.Image);

        List<EnvPlantingParameter> valueParameters = lastPartOfParams.Where(w => w.FieldType != DataGridFieldType.TypeName).ToList();
        EnvPlantingParameter typeNameParameter = lastPartOfParams.Where(w => w.FieldType == DataGridFieldType.TypeName).FirstOrDefault();

        if (valueParameters.IsExisting())
        {
          return true;
        }

        if (typeNameParameter != null)
        {
          return true;
        }

        if (SelectedFamilySymbol?.RecoveryStorage != null)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Save and cancel both end edit mode after re-enabling the form.
    /// </summary>
    protected override void OnSaveChanges()
    {
      DisableFormInvoke();
      SaveData();
      EnableFormInvoke();
      IsEditMode = false;
    }

    protected override void OnBackChanges()
    {
      DisableFormInvoke();
      CancelData();
      EnableFormInvoke();
      IsEditMode = false;
    }

    /// <summary>
    /// Ignored when nothing is selected, so edit mode cannot start without a type.
    /// </summary>
    protected override void OnEditApply()
    {
      if (SelectedFamilySymbol != null)
      {
        IsEditMode = true;
        CheckGeneralChange();
      }
    }

    protected override void OnCreateNew()
    {

    }

    /// <summary>
    /// Refreshes the active view, copies its detail level and display style onto the preview and
    /// then chooses the initial type. DetailLevels and DisplayStyles must not be empty, since
    /// First() is used as the fallback.
    /// </summary>
    public override void LoadData()
    {
      DisableFormInvoke();

      UIDocument d = new UIDocument(doc);
      d.RefreshActiveView();

      ViewDetailLevel currentDetailLevel = doc.ActiveView.DetailLevel;
      var detailLevels = DetailLevels.Where(a => a.SystemName.Equals(currentDetailLevel));
      if (detailLevels.Any())
      {
        SelectedDetailLevel = detailLevels.First();
      }
      else
      {
        SelectedDetailLevel = DetailLevels.First();
      }

      DisplayStyle currentDisplayStyle = doc.ActiveView.DisplayStyle;
      // The active style is mapped onto one of the styles looked up in DisplayStyles. Example:
      // ShadingWithEdges selects the Shading entry, FlatColors or the cast value 5 selects
      // Rendering, and a style with no entry falls back to the first one.
      if (currentDisplayStyle.Equals(DisplayStyle.ShadingWithEdges))
      {
        currentDisplayStyle = DisplayStyle.Shading;
      }
      else if (currentDisplayStyle.Equals(DisplayStyle.FlatColors) || currentDisplayStyle.Equals((DisplayStyle)5))
      {
        currentDisplayStyle = DisplayStyle.Rendering;
      }

      var displayStyles = DisplayStyles.Where(a => a.SystemName.Equals(currentDisplayStyle));
      if (displayStyles.Any())
      {
        SelectedDisplayStyle = displayStyles.First();
      }
      else
      {
        SelectedDisplayStyle = DisplayStyles.First();
      }

      NeedToSelectCell = false;
      TryToLoadExistFamilyInstance();
      IsDataLoaded = true;
    }

    /// <summary>
    /// The 2D image is always re-rendered; the associated image is updated only when a type is
    /// selected.
    /// </summary>
    public void Configure2DandImageForThisSymbol()
    {
      PreviewControl2D = CommonRevitBL.CreateImagePreviewForSpecificView(doc, ApplicationSettings.TempViews.View2DFamilyId);
      if (SelectedFamilySymbol != null)
      {
        PreviewControlImage = SelectedFamilySymbol.SelectedImageParameter?.ImageValue?.ImageSource;
      }
    }

    public void RollbackAndClean()
    {
      previewTransactionService.CleanAndRollback();
    }

    public void InitializePreviews()
    {
      previewTransactionService.Initialize();
    }

    public void Configure2DForThisSymbol()
    {
      PreviewControl2D = CommonRevitBL.CreateImagePreviewForSpecificView(doc, ApplicationSettings.TempViews.View2DFamilyId);
    }


    #endregion

    private readonly PreviewTransactionService previewTransactionService;
  
  
    #region MODIFY BUTTON CLICK

    /// <summary>
    /// Reuses the modify view model, fills it from the selected type and shows the dialog. A 2D
    /// change reloads the preview family. A successful change builds a temporary preview copy,
    /// merges the chosen geometry into it and, when recovery storage exists, adds the image and
    /// size rows to the grid.
    /// </summary>
    private void CreateNewModifyViewModel(ReplaceGeometry replaceGeometry)
    {
      if (ModifyGraphRepresentationViewModel == null)
      {
        ModifyGraphRepresentationViewModel = new ModifyGraphRepresentationViewModel(Doc);
      }
      else
      {
        ModifyGraphRepresentationViewModel.InitiateVariables();
      }

      ModifyGraphRepresentationViewModel.SetupDataImageAndPreviews(SelectedFamilySymbol, this);
      ModifyGraphRepresentationViewModel.SetupViewModelData();
        
      RunModifyView?.Invoke(ModifyGraphRepresentationViewModel);
        
      if (ModifyGraphRepresentationViewModel.IsSetted2dGraphic)
      {
        ReloadPreviewFamily();
        UpdateExistingViewWithout2d();
      }
        
      if (ModifyGraphRepresentationViewModel.IsSucceed)
      {
        previewTransactionService.CreateTemporaryPreviewCopyOfSelectedFamily(SelectedFamilySymbol);
        // A new list is created for each successful run, so sizes and materials at save time apply
        // only to graphics from the latest modify dialog.
        AddedGraphicsFamilies = new List<EnvAddedGraphics>();
        ModifyGraphicBL.CombineSelectedGeometriesToOneFamily(ModifyGraphRepresentationViewModel, SelectedFamilySymbol, AddedGraphicsFamilies);
        if (SelectedFamilySymbol.RecoveryStorage != null)
        {
          CreateSymbolAndImageParameters();
          ModifyGraphRepresentationViewModel.StorageData();  
        }
        UpdateExistingViewWithout2d();
      }
    }
    #endregion

    #region PLANTING DATABASE

    /// <summary>
    /// Requires a selected type with loaded parameters. The dialog receives a new list holding the
    /// same parameter objects. On success only the first database entry is applied.
    /// </summary>
    private void ShowPlantingDatabaseWindow()
    {
    
      if (PlantDatabaseViewModel == null)
      {
        PlantDatabaseViewModel = new PlantDatabaseViewModel(Doc, SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), false);
      }
      else
      {
        PlantDatabaseViewModel.InitiateVariables(SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), false);
      }
      PlantDatabaseViewModel.SelectedFamilyType = SelectedFamilySymbol.Id;

      RunPlantDatabaseView?.Invoke(PlantDatabaseViewModel);
        
      if (PlantDatabaseViewModel.IsSucceed)
      {
        UpdateParametersValuesFromDatabase(PlantDatabaseViewModel.DataFromDatabase);
      }
    }
    
    #endregion

    #region CREATE NEW PLANTING FAMILY
    /// <summary>
    /// Works with no selection, using an empty parameter list and a null type id. On success the
    /// new family is created and the preview is committed and refreshed.
    /// </summary>
    private void ShowCreateNewFamilyView()
    {
      if (CreateNewFamilyViewModel == null)
      {
        if (PlantDatabaseViewModel == null)
        {
          PlantDatabaseViewModel = new PlantDatabaseViewModel(Doc, 
                SelectedFamilySymbol?.Parameters?.SourceCollection?.Cast<EnvPlantingParameter>().ToList() ?? new List<EnvPlantingParameter>(), false);
        }

        CreateNewFamilyViewModel = new CreateNewFamilyViewModel(Doc, PlantDatabaseViewModel);
      }
      else
      {
        CreateNewFamilyViewModel.InitiateParametersList();
      }
      CreateNewFamilyViewModel.InitiateVariables(SelectedFamilySymbol?.Id);
      
      RunCreateNewFamilyView?.Invoke(CreateNewFamilyViewModel);
      
      if (CreateNewFamilyViewModel.IsSucceed)
      {
        CreateNewTypesToFamily();
        UpdateExistingView();
      }
      
    }
    #endregion

    #region DUPLICATE FAMILY

    /// <summary>
    /// On reuse only InitiateVariables runs; the parameter list seeded at first creation is kept.
    /// </summary>
    private void ShowDuplicateView()
    {
      if (DuplicateFamilyViewModel == null)
      {
        if (PlantDatabaseViewModel == null)
        {
          PlantDatabaseViewModel = new PlantDatabaseViewModel(Doc, SelectedFamilySymbol?.Parameters?.SourceCollection?.Cast<EnvPlantingParameter>().ToList() ?? new List<EnvPlantingParameter>(), false);
        }

        DuplicateFamilyViewModel = new DuplicateFamilyViewModel(Doc, PlantDatabaseViewModel);
      }

      DuplicateFamilyViewModel.InitiateVariables(SelectedFamilySymbol);
      
      RunDuplicateFamilyView?.Invoke(DuplicateFamilyViewModel);
      
      if (DuplicateFamilyViewModel.IsSucceed)
      {
        DuplicateFamilyTypes();
        UpdateExistingView();
      }
      
    }

    #endregion
    #region DELETE FAMILIES

    /// <summary>
    /// After confirmation the type or family is removed from the document, the handler is asked to
    /// drop the list item, and the previews are refreshed.
    /// </summary>
    private void DeleteFamilySymbol()
    {
      MessageBoxResult result = MessageBox.Show(
        LocalizationHelper.Localize("Are you sure you want to delete this item?"), LocalizationHelper.Localize("Warning"),
        System.Windows.MessageBoxButton.YesNo);
      if (result == MessageBoxResult.Yes)
      {
        FamilesBL.DeleteSymbolOrFamily(Doc, SelectedFamilySymbol);
        RemoveRequestedSymbol?.Invoke(SelectedFamilySymbol);
        UpdateExistingView();
        RequestScrollToView?.Invoke();
      }
    }
    #endregion

    /// <summary>
    /// Runs only when geometry changes are pending for the selected type.
    /// </summary>
    public void ReloadPreviewFamily()
    {
      if (SelectedFamilySymbol?.RecoveryStorage != null)
      {
        FamilesBL.ReloadPreviewFamily(doc, SelectedFamilySymbol);
      }
    }

    /// <summary>
    /// Applies the first database entry to the matching grid rows and throws if the list is empty.
    /// Each field type is converted on its own, and a value that cannot be converted or fails its
    /// check is silently skipped, leaving the row unchanged.
    /// </summary>
    public void UpdateParametersValuesFromDatabase(List<EnvDataFromDatabase> dataFromDatabase)
    {
      var materials = PlantingFamilyManager.Main.CommonRevitBL.GetAllMaterialsFromDocument(doc);
      var associatedImages = PlantingFamilyManager.Main.CommonRevitBL.GetAllImagesFromDocument(doc);

      var currentSelectedRowInDatabase = dataFromDatabase.First().DatabaseRow;
      foreach (var currentRow in currentSelectedRowInDatabase)
      {
        if (currentRow.Parameter.FieldType == DataGridFieldType.ComboBox)
        {
          currentRow.Parameter.СomboBoxText = currentRow.Value;
        }
        else if (currentRow.Parameter.FieldType == DataGridFieldType.Material)
        {
          var materialList = materials.Where(w => w.Name == currentRow.Value).ToList();
          {
            if (materialList.IsExisting())
            {
              currentRow.Parameter.MaterialValue = materialList.First();
            }
          }
        }
        else if (currentRow.Parameter.FieldType == DataGridFieldType.Image)
        {
          var imagesList = associatedImages.Where(w => w.Name == currentRow.Value).ToList();
          {
            if (imagesList.IsExisting())
            {
              currentRow.Parameter.ImageValue = imagesList.First();
            }
          }
        }
        else if (currentRow.Parameter.FieldType == DataGridFieldType.TypeName)
        {
          // The trimmed value is written back into the database row itself, not into a copy.
          currentRow.Value = currentRow.Value.Trim();

          // Requires a selected type. A name equal to the current one, or to a sibling type of the
          // same family, is not written.
          if (string.Equals(SelectedFamilySymbol.Name, currentRow.Value))
          {
            continue;
          }

          bool isExisting = false;
          FamilySymbol symbol = Doc.GetElement(SelectedFamilySymbol.Id) as FamilySymbol;

          if (symbol != null)
          {
            var familyIds = symbol.Family.GetFamilySymbolIds().Where(w => !w.Equals(SelectedFamilySymbol.Id));

            if (familyIds.Any())
            {
              foreach (ElementId typeId in familyIds)
              {
                Element typeElement = Doc.GetElement(typeId);
                if (typeElement != null)
                {
                  if (string.Equals(currentRow.Value, typeElement.Name))
                  {
                    isExisting = true;
                    break;
                  }
                }
              }
            }
          }

          if (!isExisting)
          {
            currentRow.Parameter.Value = currentRow.Value;
          }
        }
        else if (currentRow.Parameter.FieldType == DataGridFieldType.TypeMark)
        {
          string textParameterValue = currentRow.Value;
          bool checkingForCorrect = IsCorrectValueForTypeMark(textParameterValue);
          if (checkingForCorrect)
          {
            currentRow.Parameter.Value = textParameterValue;
          }
        }
        else if (currentRow.Parameter.FieldType == DataGridFieldType.Measurable)
        {
          // The value is parsed with the document's units; currentValueLength is written only on
          // success.
          clOldConnector clt = new clOldConnector(doc);
          double currentValueLength = 0;
          bool isParsed = clt.TryParse(currentRow.Value, doc.GetUnits(), default(InternalUnitType), ref currentValueLength);
          if (isParsed)
          {
            currentRow.Parameter.DoubleValue = currentValueLength;
          }
        }
        else
        {
          currentRow.Parameter.Value = currentRow.Value;
        }        
      }

    }

    /// <summary>
    /// Creates a family document from ApplicationSettings.FamilyTemplate, saves it to a file and
    /// loads it inside a transaction group, so the load, renames, duplicates and parameter writes
    /// combine into one undo step.
    /// </summary>
    private void CreateNewTypesToFamily()
    {
      Document familyDocument = doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);
      string familyPath = FileSystemBL.SaveNewlyCreatedFamily(familyDocument, CreateNewFamilyViewModel.FamilyName);
      Family loadedFamily = null;
      List<FamilySymbol> typesForEdit = new List<FamilySymbol>();
      bool hasSymbolSize = false;

      using (TransactionGroup transGroup = new TransactionGroup(doc))
      {
        transGroup.Start("PFM CreateNewPlantType");
        bool isLoaded = false;
        using (Transaction loadTransaction = new Transaction(doc))
        {
          loadTransaction.Start("PFM Load Plant Family");
          isLoaded = doc.LoadFamily(familyPath, out loadedFamily);
          loadTransaction.Commit();
        }

        if (isLoaded)
        {
          // Uses the first type of the newly loaded family, which the template is expected to
          // contain.
          FamilySymbol currentSymbol = doc.GetElement(loadedFamily.GetFamilySymbolIds().First()) as FamilySymbol;

          if (!CreateNewFamilyViewModel.FromList)
          {
            if (!string.IsNullOrEmpty(CreateNewFamilyViewModel.TypeName))
            {
              using (Transaction tr = new Transaction(doc))
              {
                tr.Start("PFM Change Plant Type name");
                currentSymbol.Name = CreateNewFamilyViewModel.TypeName;
                currentSymbol.Activate();
                tr.Commit();
              }
            }

            if (CreateNewFamilyViewModel.LoadedFromDatabase)
            {
              // hasSymbolSize is true when the first database row contains the size-plan
              // parameter; it later turns on the size flag for every new type.
              hasSymbolSize = CreateNewFamilyViewModel.DataFromDatabase.First().DatabaseRow
                .Any(w => w.Parameter != null && w.Parameter.Name == ApplicationSettings.FamilyParameters.SizePlanParameterName);
              List<(Parameter, object)> parametersForUpdate = new List<(Parameter, object)>();
              foreach (var currentRow in CreateNewFamilyViewModel.DataFromDatabase.First().DatabaseRow)
              {
                var parameterTuple = currentRow.Parameter.GetParameterWithValue(currentSymbol.Id);
                // Pairs missing a parameter or a value are skipped so the bulk update receives
                // only complete pairs.
                if (parameterTuple.Item1 == null || parameterTuple.Item2 == null)
                {
                  continue;
                }
                parametersForUpdate.Add(parameterTuple);
              }
              ParametersBL.UpdateCurrentParametersValue(doc, parametersForUpdate);
            }
            typesForEdit.Add(currentSymbol);
          }
          else
          {
            // In list mode the first row renames the template's type and every later row
            // duplicates it. Example: rows "Oak 2m" and "Oak 3m" rename the type to "Oak 2m" and
            // write its values, then duplicate it as "Oak 3m" and overwrite the copied values with
            // the second row's.
            bool isFirstRow = true;
            hasSymbolSize = CreateNewFamilyViewModel.DataFromDatabase.First().DatabaseRow
              .Any(w => w.Parameter != null && w.Parameter.Name == ApplicationSettings.FamilyParameters.SizePlanParameterName);

            foreach (var row in CreateNewFamilyViewModel.DataFromDatabase)
            {
              FamilySymbol newSymbol = null;

              using (Transaction tr = new Transaction(doc))
              {
                tr.Start("PFM Change Plant Type name");
                if (isFirstRow)
                {
                  isFirstRow = false;
                  currentSymbol.Name = row.DatabaseRow.Where(w => w.Parameter.Name == ApplicationSettings.FamilyParameters.TypeName).First().Value;
                  newSymbol = currentSymbol;
                }
                else
                {
                  newSymbol = currentSymbol.Duplicate(row.DatabaseRow.Where(w => w.Parameter.Name == ApplicationSettings.FamilyParameters.TypeName).First().Value) as FamilySymbol;
                }
                typesForEdit.Add(newSymbol);
                newSymbol.Activate();
                tr.Commit();
              }

              List<(Parameter, object)> parametersForUpdate = new List<(Parameter, object)>();
              foreach (var parameter in row.DatabaseRow.Where(w => w.Parameter != null && w.Parameter.Name != ApplicationSettings.FamilyParameters.TypeName))
              {
                var parameterTuple = parameter.Parameter.GetParameterWithValue(newSymbol.Id);
                if (parameterTuple.Item1 == null || parameterTuple.Item2 == null)
                {
                  continue;
                }
                parametersForUpdate.Add(parameterTuple);
              }
              if (parametersForUpdate.IsExisting())
              {
                ParametersBL.UpdateCurrentParametersValue(doc, parametersForUpdate);
              }
            }
          }
        }
        transGroup.Assimilate();
      }

      if (typesForEdit.IsExisting())
      {
        var newAddedSymbols = PlantingFamilyManager.Main.CommonRevitBL.GetAllPlantingFamiliesFromDocument(typesForEdit);

        // The guard makes the SelectedFamilySymbol setter ignore any selection change pushed while
        // new items are added; the first new type is then selected on purpose and edit mode
        // starts.
        isFamilySymbolSelectedChangingProgrammatically = true;

        foreach (var symbol in newAddedSymbols)
        {
          AddRequestedSymbol?.Invoke(symbol);
          if (hasSymbolSize)
          {
            // The size flag is set in a separate transaction for each type, after the transaction
            // group has been assimilated.
            using (Transaction tr = new Transaction(doc))
            {
              tr.Start("PFM Set Symbol Size");
              EnvPlantingManagerSymbolSize.SetSymbolSizeExisting(doc, symbol.Id, true);
              tr.Commit();
            }
          }
        }

        isFamilySymbolSelectedChangingProgrammatically = false;
      
        SelectedFamilySymbol = newAddedSymbols.First();
      
        OnEditApply();
        RequestScrollToView?.Invoke();
      }
    }

    /// <summary>
    /// Duplicates the type chosen in the duplicate dialog inside one transaction group, either as a
    /// single type with an optional database row or as one type per database row.
    /// </summary>
    private void DuplicateFamilyTypes()
    {
      List<FamilySymbol> typesForEdit = new List<FamilySymbol>();

      using (TransactionGroup transGroup = new TransactionGroup(doc))
      {
        transGroup.Start("PFM DuplicatePlantType");
        FamilySymbol currentParentSymbol = doc.GetElement(DuplicateFamilyViewModel.SelectedFamilySymbol) as FamilySymbol;

        if (!DuplicateFamilyViewModel.FromList)
        {
          FamilySymbol newSymbol = null;
          using (Transaction tr = new Transaction(doc))
          {
            tr.Start("PFM Duplicate Plant Type Name");
            newSymbol = currentParentSymbol.Duplicate(DuplicateFamilyViewModel.TypeName) as FamilySymbol;
            newSymbol.Activate();
            tr.Commit();
          }
          if (DuplicateFamilyViewModel.LoadedFromDatabase)
          {
            List<(Parameter, object)> parametersForUpdate = new List<(Parameter, object)>();
            foreach (var parameter in DuplicateFamilyViewModel.DataFromDatabase.First().DatabaseRow)
            {
              var parameterTuple = parameter.Parameter.GetParameterWithValue(newSymbol.Id);
              parametersForUpdate.Add(parameterTuple);
            }
            ParametersBL.UpdateCurrentParametersValue(doc, parametersForUpdate);
          }
          typesForEdit.Add(newSymbol);
        }
        else 
        {
          foreach (var row in DuplicateFamilyViewModel.DataFromDatabase)
          {
            // Rows whose type name equals the parent's are skipped entirely, so their values are
            // not written to the parent. Example: parent "Oak" with rows "Oak" and "Oak 2" creates
            // only "Oak 2".
            if (!string.Equals(currentParentSymbol.Name,
              row.DatabaseRow.Where(w => w.Parameter.Name == ApplicationSettings.FamilyParameters.TypeName).First().Value))
            {
              FamilySymbol newSymbol = null;

              using (Transaction tr = new Transaction(doc))
              {
                tr.Start("PFM Duplicate Plant Type Name");
                newSymbol = currentParentSymbol.Duplicate(row.DatabaseRow.Where(w => w.Parameter.Name == ApplicationSettings.FamilyParameters.TypeName).First().Value) as FamilySymbol;
                typesForEdit.Add(newSymbol);
                newSymbol.Activate();
                tr.Commit();
              }


              List<(Parameter, object)> parametersForUpdate = new List<(Parameter, object)>();
              foreach (var parameter in row.DatabaseRow.Where(w => w.Parameter.Name != ApplicationSettings.FamilyParameters.TypeName))
              {
                var parameterTuple = parameter.Parameter.GetParameterWithValue(newSymbol.Id);
                parametersForUpdate.Add(parameterTuple);
              }
              if (parametersForUpdate.IsExisting())
              {
                ParametersBL.UpdateCurrentParametersValue(doc, parametersForUpdate);
              }
            }
          }
        }
        transGroup.Assimilate();
      }

      if (typesForEdit.IsExisting())
      {
        var newAddedSymbols = PlantingFamilyManager.Main.CommonRevitBL.GetAllPlantingFamiliesFromDocument(typesForEdit);

        // Same guarded add-then-select sequence as after creating a family.
        isFamilySymbolSelectedChangingProgrammatically = true;

        foreach (var symbol in newAddedSymbols)
        {
          AddRequestedSymbol?.Invoke(symbol);
        }

        isFamilySymbolSelectedChangingProgrammatically = false;
        SelectedFamilySymbol = newAddedSymbols.First();
      
        OnEditApply();
        RequestScrollToView?.Invoke();
      }
    
    }

    /// <summary>
    /// Adds image rows that have a value and are missing from the grid, picks the associated image
    /// again and, when a plan size was set, applies it to the preview copy rather than to the real
    /// type.
    /// </summary>
    private void CreateSymbolAndImageParameters()
    {
      IEnumerable<EnvPlantingParameter> imageParameters = ModifyGraphRepresentationViewModel.ImageParameters.Where(w => w.ImageValue != null);
      if (imageParameters.Any())
      {
        AddMissingParameters(imageParameters);
      }

      SelectedFamilySymbol.SelectedImageParameter = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>()
        .Where(w => w.Name == ApplicationSettings.FamilyParameters.AssociatedImageParameterName)
          .Where(w => w.FieldType == DataGridFieldType.Image).FirstOrDefault();

      if (addedGraphicsFamilies.IsExisting())
      {
        if (ModifyGraphRepresentationViewModel.IsPlanSymbolSizeSetted)
        {
          string errorString = FamilyPlanSizeBL.SetPlanSymbolSizes(Doc, SelectedFamilySymbol.RecoveryStorage.SymbolIdForPreview, SelectedFamilySymbol, ModifyGraphRepresentationViewModel, AddedGraphicsFamilies, null);
          if (!string.IsNullOrEmpty(errorString))
          {
            MessageBox.Show(errorString, LocalizationHelper.Localize("Attention"));
          }
          else
          {
            // Checked only when the sizes were applied without an error message.
            bool result = FamilyPlanSizeBL.ExceedsSizeThreshold(Doc, SelectedFamilySymbol.RecoveryStorage.SymbolIdForPreview, ModifyGraphRepresentationViewModel.PlanSymbolSize);
            if (result)
            {
              MessageBox.Show(LocalizationHelper.Localize("Error: Symbol size parameter has not created."), LocalizationHelper.Localize("Attention"));
            }
          }

          // Runs whether or not sizing reported an error, so the grid always ends up with the size
          // rows.
          ResetSymbolSizeVariables();
        }
      }
    }

    /// <summary>
    /// A parameter is added only when no existing row has an equal SharedGuid. Object.Equals treats
    /// two null guids as equal, so a null-guid parameter is skipped if any row already has a null
    /// guid.
    /// </summary>
    private void AddMissingParameters(IEnumerable<EnvPlantingParameter> parameters)
    {
      foreach (EnvPlantingParameter parameter in parameters)
      {
        if (SelectedFamilySymbol != null)
        {
          if (!SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Any(w => Equals(w.SharedGuid, parameter.SharedGuid)))
          {
            parameter.IsEnabledInUI = true;
            SelectedFamilySymbol.Parameters.AddNewItem(parameter);
            SelectedFamilySymbol.Parameters.CommitNew();
          }
        }
      }
    }

    /// <summary>
    /// Makes sure the size and scale rows exist in the grid, moves the size row into the geometry
    /// group and then stores the size from the modify dialog in it.
    /// </summary>
    private void ResetSymbolSizeVariables()
    {
      if (SelectedFamilySymbol != null)
      {
        EnvPlantingParameter param = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where(w => w.Name == ApplicationSettings.FamilyParameters.SizePlanParameterName).FirstOrDefault();
        if (param == null)
        {
          param = new EnvPlantingParameter(doc, ApplicationSettings.FamilyParameters.SizePlanParameterName, TempParameterMode.SymbolSize);
          param.IsEnabledInUI = true;
          SelectedFamilySymbol.Parameters.AddNewItem(param);
          SelectedFamilySymbol.Parameters.CommitNew();
        }
        EnvPlantingParameter paramScale = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where(w => w.Name == ApplicationSettings.FamilyParameters.SizePlanParameterScaleName).FirstOrDefault();
        if (paramScale == null)
        {
          paramScale = new EnvPlantingParameter(doc, ApplicationSettings.FamilyParameters.SizePlanParameterScaleName, TempParameterMode.ScaleFactor);
          paramScale.IsEnabledInUI = true;
          SelectedFamilySymbol.Parameters.AddNewItem(paramScale);
          SelectedFamilySymbol.Parameters.CommitNew();
        }

        // Changing ParameterGroup alone would not regroup the row, so the group label is updated
        // and the view is committed and refreshed.
        if (!param.ParameterGroup.Equals(BuiltInParameterGroup.PG_GEOMETRY))
        {
          param.ParameterGroup = BuiltInParameterGroup.PG_GEOMETRY;
          param.ParameterGroupName = LabelUtils.GetLabelFor(param.ParameterGroup);
          SelectedFamilySymbol.Parameters.CommitEdit();
          SelectedFamilySymbol.Parameters.Refresh();
        }
        param.DoubleValue = ModifyGraphRepresentationViewModel.PlanSymbolSize;
      }
    }

    /// <summary>
    /// Commits the preview transaction first, then rebuilds the preview for the selected type and
    /// reapplies detail level and display style.
    /// </summary>
    private void UpdateExistingView()
    {
      if (SelectedFamilySymbol != null)
      {
        previewTransactionService.CommitAndReconfigure();
        previewTransactionService.UpdateElement(SelectedFamilySymbol);
        Configure2DandImageForThisSymbol();
        previewTransactionService.UpdateDetailLevel(SelectedDetailLevel, false);
        previewTransactionService.UpdateDisplayStyle(SelectedDisplayStyle, false);
      }
    }

    /// <summary>
    /// Does not commit. The 2D image is rendered again after the detail level and after the display
    /// style are applied, so the last render reflects both.
    /// </summary>
    private void UpdateExistingViewWithout2d()
    {
      if (SelectedFamilySymbol != null)
      {
        previewTransactionService.UpdateElement(SelectedFamilySymbol);
        Configure2DandImageForThisSymbol();
        previewTransactionService.UpdateDetailLevel(SelectedDetailLevel, false);
        Configure2DForThisSymbol();
        previewTransactionService.UpdateDisplayStyle(SelectedDisplayStyle, false);
        Configure2DForThisSymbol();
      }
    }
  }
}
