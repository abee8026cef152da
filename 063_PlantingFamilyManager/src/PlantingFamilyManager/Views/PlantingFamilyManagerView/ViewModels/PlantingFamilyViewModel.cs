/*
 * Backs a tab that lists the document's planting family types in a grouped, sorted view, edits the
 * selected type's parameters and keeps a PreviewTransactionService showing 2D and image previews
 * of it. Child dialogs for graphic replacement, plant database, duplication and family creation
 * open by raising the Run events. Each dialog view model's IsSucceed and result data are read as
 * soon as the event returns and are then applied inside Revit transactions. OnEditApply enables
 * editable rows, OnSaveChanges writes and commits them, and OnBackChanges restores old values.
 * LoadData sets the initial selection and preview settings, while InitializeData uses
 * ApplicationSettings.ReloadFormMode to resume a step after the window reopens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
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

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;

public class PlantingFamilyViewModel : TabViewModelBase
{
	/// <summary>
	/// Receives every change of selected symbol, detail level and display style before the 2D image
	/// is re-rendered. It is also the only path for committing, rolling back and unloading
	/// temporary preview families.
	/// </summary>
	private readonly PreviewTransactionService _previewService;

	private Document _doc;

	private ListCollectionView _listOfFamilySymbols;

	private EnvPlantingFamilySymbol? _selectedFamilySymbol;

	private ObservableCollection<EnvViewDetailLevel> _detailLevels;

	private EnvViewDetailLevel _selectedDetailLevel;

	private ObservableCollection<EnvViewDisplayStyle> _displayStyles;

	private EnvViewDisplayStyle _selectedDisplayStyle;

	private ImageSource _previewControl2D;

	private ImageSource _previewControlImage;

	private ElementId _selectedUIElementId;

	/// <summary>
	/// PrepareModifyGraphic replaces this list on each successful graphic replacement.
	/// UpdateTypeMarksInDatabase and BackToKeepScaleFormat dereference it, so they expect that
	/// round to have run first.
	/// </summary>
	private List<EnvAddedGraphics>? _addedGraphicsFamilies;

	/// <summary>
	/// These child view models are created on first use and kept for the life of this tab. Later
	/// openings reset them through their InitiateVariables methods instead of constructing new
	/// ones.
	/// </summary>
	private PlantDatabaseViewModel _plantDatabaseViewModel;

	private DuplicateFamilyViewModel? _duplicateFamilyViewModel;

	private CreateNewFamilyViewModel? _createNewFamilyViewModel;

	private ModifyGraphRepresentationViewModel? _modifyGraphRepresentationViewModel;

	private ICommand? _modifyGraphicButtonClickReplace3DGeometry;

	private ICommand? _modifyGraphicButtonClickReplace2DGeometry;

	private ICommand? _modifyGraphicButtonClickReplaceImage;

	private ICommand? _modifyGraphicButtonClickLoadFromDatabase;

	private ICommand? _modifyGraphicButtonClickLoadNewFamilySymbol;

	private ICommand? _modifyGraphicButtonClickDuplicateFamily;

	private ICommand? _modifyGraphicButtonClickRemoveFamilySymbol;

	private ICommand? _modifyGraphicButtonClickMaterialBrowser;

	/// <summary>
	/// LoadData clears this flag and InitializeData sets it. Here it is only exposed through
	/// NeedToSelectCell.
	/// </summary>
	private bool _needToSelectCell = false;

	/// <summary>
	/// While true, the SelectedFamilySymbol setter discards every assignment. It is raised around
	/// the AddRequestedSymbol loops so that a selection set while new symbols enter the bound
	/// collection is dropped; the first new symbol is then selected explicitly.
	/// </summary>
	private bool skipEvents = false;

	/// <summary>
	/// Each Run event is raised synchronously with the prepared view model. The caller reads
	/// IsSucceed and the results from that view model as soon as Invoke returns, so a handler has
	/// to finish the dialog before returning. With no subscriber nothing is shown and IsSucceed
	/// keeps whatever value it already had.
	/// </summary>
	public event Action<ModifyGraphRepresentationViewModel>? RunModifyView;

	public event Action<PlantDatabaseViewModel>? RunPlantDatabaseView;

	public event Action<CreateNewFamilyViewModel>? RunCreateNewFamilyView;

	public event Action<DuplicateFamilyViewModel>? RunDuplicateFamilyView;

	public event Action? RequestScrollToView;

	/// <summary>
	/// Removal and addition go through the owner of the source collection. This class only holds a
	/// ListCollectionView over that collection and never edits it directly.
	/// </summary>
	public event Action<EnvPlantingFamilySymbol>? RemoveRequestedSymbol;

	public event Action<EnvPlantingFamilySymbol>? AddRequestedSymbol;

	public Document Doc
	{
		get
		{
			return _doc;
		}
		set
		{
			_doc = value;
			OnPropertyChanged("Doc");
		}
	}

	public ListCollectionView ListOfFamilySymbols
	{
		get
		{
			return _listOfFamilySymbols;
		}
		private set
		{
			_listOfFamilySymbols = value;
			OnPropertyChanged("ListOfFamilySymbols");
		}
	}

	public EnvPlantingFamilySymbol? SelectedFamilySymbol
	{
		get
		{
			return _selectedFamilySymbol;
		}
		// Parameters are loaded the first time a real, non-placeholder symbol is selected,
		// detected by Parameters still being null; later selections reuse that view. Assigning
		// null clears the selection but leaves the previews as they were.
		set
		{
			// When skipEvents is set the value is discarded, not deferred, and the field keeps its
			// previous symbol.
			if (!skipEvents)
			{
				_selectedFamilySymbol = value;
				if (_selectedFamilySymbol != null && !_selectedFamilySymbol.IsPlaceholder && _selectedFamilySymbol.Parameters == null)
				{
					UpdateAllParametersInSelectedFamilySymbol(_selectedFamilySymbol);
				}
				OnPropertyChanged("SelectedFamilySymbol");
				if (_selectedFamilySymbol != null)
				{
					// The preview element is switched before the 2D image is rendered from the
					// fixed temporary view, so the image shows the newly selected type.
					_previewService.UpdateElement(_selectedFamilySymbol);
					Configure2DandImageForThisSymbol();
				}
			}
		}
	}

	public ObservableCollection<EnvViewDetailLevel> DetailLevels
	{
		get
		{
			return _detailLevels;
		}
		set
		{
			_detailLevels = value;
			OnPropertyChanged("DetailLevels");
		}
	}

	public EnvViewDetailLevel SelectedDetailLevel
	{
		get
		{
			return _selectedDetailLevel;
		}
		set
		{
			_selectedDetailLevel = value;
			OnPropertyChanged("SelectedDetailLevel");
			// The new level goes to the preview service first, and then the temporary 2D view is
			// rendered again so the image reflects it.
			_previewService.UpdateDetailLevel(_selectedDetailLevel, false);
			PreviewControl2D = CommonRevitBL.CreateImagePreviewForSpecificView(Doc, ApplicationSettings.TempViews.View2DFamilyId);
		}
	}

	public ObservableCollection<EnvViewDisplayStyle> DisplayStyles
	{
		get
		{
			return _displayStyles;
		}
		set
		{
			_displayStyles = value;
			OnPropertyChanged("DisplayStyles");
		}
	}

	public EnvViewDisplayStyle SelectedDisplayStyle
	{
		get
		{
			return _selectedDisplayStyle;
		}
		set
		{
			_selectedDisplayStyle = value;
			OnPropertyChanged("SelectedDisplayStyle");
			// Follows the same order as the detail level setter: apply the style to the preview,
			// then re-render the 2D image.
			_previewService.UpdateDisplayStyle(_selectedDisplayStyle, false);
			PreviewControl2D = CommonRevitBL.CreateImagePreviewForSpecificView(Doc, ApplicationSettings.TempViews.View2DFamilyId);
		}
	}

	public ImageSource PreviewControl2D
	{
		get
		{
			return _previewControl2D;
		}
		set
		{
			_previewControl2D = value;
			OnPropertyChanged("PreviewControl2D");
		}
	}

	public ImageSource PreviewControlImage
	{
		get
		{
			return _previewControlImage;
		}
		set
		{
			_previewControlImage = value;
			OnPropertyChanged("PreviewControlImage");
		}
	}

	public PlantDatabaseViewModel PlantDatabaseViewModel
	{
		get
		{
			return _plantDatabaseViewModel;
		}
		set
		{
			_plantDatabaseViewModel = value;
		}
	}

	public DuplicateFamilyViewModel? DuplicateFamilyViewModel
	{
		get
		{
			return _duplicateFamilyViewModel;
		}
		set
		{
			_duplicateFamilyViewModel = value;
		}
	}

	public CreateNewFamilyViewModel? CreateNewFamilyViewModel
	{
		get
		{
			return _createNewFamilyViewModel;
		}
		set
		{
			_createNewFamilyViewModel = value;
		}
	}

	public ModifyGraphRepresentationViewModel? ModifyGraphRepresentationViewModel
	{
		get
		{
			return _modifyGraphRepresentationViewModel;
		}
		set
		{
			_modifyGraphRepresentationViewModel = value;
		}
	}

	public bool NeedToSelectCell
	{
		get
		{
			return _needToSelectCell;
		}
		set
		{
			_needToSelectCell = value;
		}
	}

	public ElementId SelectedUIElementId
	{
		get
		{
			return _selectedUIElementId;
		}
		set
		{
			_selectedUIElementId = value;
		}
	}

	/// <summary>
	/// Holds the graphics merged during the last graphic replacement, in the same list object as
	/// the private field.
	/// </summary>
	public List<EnvAddedGraphics>? AddedGraphicsFamilies
	{
		get
		{
			return _addedGraphicsFamilies;
		}
		set
		{
			_addedGraphicsFamilies = value;
		}
	}

	/// <summary>
	/// Each command is built lazily once and cached in its field, and every later get returns the
	/// same instance. All eight commands pass true as the second constructor argument.
	/// </summary>
	public ICommand Replace3DGeometryCommand => _modifyGraphicButtonClickReplace3DGeometry ?? (_modifyGraphicButtonClickReplace3DGeometry = new ModifyGraphicButtonClick(delegate
	{
		Replace3DGeometryAction();
	}, true));

	public ICommand Replace2DGeometryCommand => _modifyGraphicButtonClickReplace2DGeometry ?? (_modifyGraphicButtonClickReplace2DGeometry = new ModifyGraphicButtonClick(delegate
	{
		Replace2DGeometryAction();
	}, true));

	public ICommand ReplaceImageCommand => _modifyGraphicButtonClickReplaceImage ?? (_modifyGraphicButtonClickReplaceImage = new ModifyGraphicButtonClick(delegate
	{
		ReplaceImageAction();
	}, true));

	public ICommand LoadFromDatabaseCommand => _modifyGraphicButtonClickLoadFromDatabase ?? (_modifyGraphicButtonClickLoadFromDatabase = new ModifyGraphicButtonClick(delegate
	{
		LoadFromDatabaseAction();
	}, true));

	public ICommand CreateNewFamilyCommand => _modifyGraphicButtonClickLoadNewFamilySymbol ?? (_modifyGraphicButtonClickLoadNewFamilySymbol = new ModifyGraphicButtonClick(delegate
	{
		CreateNewFamilyAction();
	}, true));

	public ICommand DuplicateFamilyCommand => _modifyGraphicButtonClickDuplicateFamily ?? (_modifyGraphicButtonClickDuplicateFamily = new ModifyGraphicButtonClick(delegate
	{
		DuplicateFamilyAction();
	}, true));

	public ICommand RemoveFamilySymbolCommand => _modifyGraphicButtonClickRemoveFamilySymbol ?? (_modifyGraphicButtonClickRemoveFamilySymbol = new ModifyGraphicButtonClick(delegate
	{
		RemoveFamilySymbolAction();
	}, true));

	public ICommand MaterialClickCommand => _modifyGraphicButtonClickMaterialBrowser ?? (_modifyGraphicButtonClickMaterialBrowser = new ModifyGraphicButtonClick(delegate
	{
		MaterialClickAction();
	}, true));

	/// <summary>
	/// The three replace actions share PrepareModifyGraphic and differ only in the ReplaceGeometry
	/// kind. The form stays disabled for the whole dialog round trip.
	/// </summary>
	public void Replace3DGeometryAction()
	{
		MessageBox.Show(Localizer.GetTranslation("Replace3DGeometry_message"), Localizer.GetTranslation("ApplicationName"));
		DisableFormInvoke();
		PrepareModifyGraphic(ReplaceGeometry.Geometry3d);
		EnableFormInvoke();
	}

	public void Replace2DGeometryAction()
	{
		DisableFormInvoke();
		PrepareModifyGraphic(ReplaceGeometry.Geometry2d);
		EnableFormInvoke();
	}

	public void ReplaceImageAction()
	{
		DisableFormInvoke();
		PrepareModifyGraphic(ReplaceGeometry.Image);
		EnableFormInvoke();
	}

	/// <summary>
	/// Does nothing with no selection, because the database dialog is seeded with the selected
	/// symbol's parameter rows and id.
	/// </summary>
	public void LoadFromDatabaseAction()
	{
		if (SelectedFamilySymbol != null)
		{
			DisableFormInvoke();
			ShowDatabaseViewForAutoLoad();
			EnableFormInvoke();
		}
	}

	/// <summary>
	/// Runs even with no selection, since ShowCreateNewFamilyView then passes a null id and an
	/// empty parameter list. The finally block re-enables the form even if the dialog or the family
	/// creation throws.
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

	public void DuplicateFamilyAction()
	{
		if (SelectedFamilySymbol != null)
		{
			DisableFormInvoke();
			ShowDuplicateFamilyView();
			EnableFormInvoke();
		}
	}

	public void RemoveFamilySymbolAction()
	{
		if (SelectedFamilySymbol != null)
		{
			DisableFormInvoke();
			RemoveSelectedFamilySymbol();
			EnableFormInvoke();
		}
	}

	/// <summary>
	/// No browser opens here. The method records the material browser state and the
	/// AfterMaterialBrowser reload mode, then asks the window to close; when it reopens,
	/// InitializeData applies the chosen material through UpdateMaterial.
	/// </summary>
	public void MaterialClickAction()
	{
		ApplicationSettings.CurrentState = RequestId.MaterialBrowserMode;
		ApplicationSettings.ReloadFormMode = ReloadFormMode.AfterMaterialBrowser;
		RequestCloseInvoke();
	}

	/// <summary>
	/// The source collection is wrapped, not copied, so later changes to it appear in the view.
	/// Grouping by Family with a sort on Family and then Name keeps each group contiguous and its
	/// types alphabetical.
	/// </summary>
	public PlantingFamilyViewModel(Document activeDoc, ObservableCollection<EnvPlantingFamilySymbol> sourceCollection, ElementId selectedElement, PreviewTransactionService previewService, ObservableCollection<EnvViewDetailLevel> detailLevels, ObservableCollection<EnvViewDisplayStyle> displayStyles)
	{
		Header = Localizer.GetTranslation("TabHeader_1");
		Doc = activeDoc;
		_selectedUIElementId = selectedElement;
		_previewService = previewService;
		DetailLevels = detailLevels;
		DisplayStyles = displayStyles;
		ListOfFamilySymbols = new ListCollectionView(sourceCollection);
		ListOfFamilySymbols.GroupDescriptions.Add(new PropertyGroupDescription("Family"));
		ListOfFamilySymbols.SortDescriptions.Add(new SortDescription("Family", ListSortDirection.Ascending));
		ListOfFamilySymbols.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
	}

	/// <summary>
	/// Picks the initial selection from the element id passed to the constructor. If that element
	/// is a planting FamilyInstance with a valid type id, its type is selected; otherwise, or with
	/// no id, the first item in view order is used. If the instance's type is not in the list,
	/// FirstOrDefault returns null and nothing is selected.
	/// </summary>
	private void UpdateSelectedFamilySymbol()
	{
		if (_selectedUIElementId != null)
		{
			Element element = Doc.GetElement(_selectedUIElementId);
			if (new LogicalAndFilter(new ElementClassFilter(typeof(FamilyInstance)), new ElementCategoryFilter(BuiltInCategory.OST_Planting)).PassesFilter(element))
			{
				if (!element.GetTypeId().Equals(ElementId.InvalidElementId))
				{
					// Casting the view enumerates it in grouped and sorted order. "First"
					// therefore means the alphabetically first type of the alphabetically first
					// family.
					SelectedFamilySymbol = ListOfFamilySymbols.Cast<EnvPlantingFamilySymbol>().FirstOrDefault((EnvPlantingFamilySymbol s) => s.Id == element.GetTypeId());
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
	/// Needs a non-null selection on entry. After UpdateAllFamilySymbols runs, the selection is
	/// looked up again by value, matching both type name and family name because type names can
	/// repeat across families. Example: type "Small" in family "Oak" is found again, not "Small" in
	/// family "Birch".
	/// </summary>
	private void SelectFamilySymbol()
	{
		string familySymbolName = SelectedFamilySymbol!.Name;
		string familyName = SelectedFamilySymbol.PlantingFamily.Name;
		UpdateAllFamilySymbols();
		// The search runs over the raw source collection. The fallback below instead takes the
		// first item in sorted view order.
		EnvPlantingFamilySymbol? selectedFamilySymbol = ListOfFamilySymbols.SourceCollection.Cast<EnvPlantingFamilySymbol>().Where((EnvPlantingFamilySymbol s) => s.Name == familySymbolName && s.PlantingFamily.Name == familyName).FirstOrDefault();
		if (selectedFamilySymbol != null)
		{
			SelectedFamilySymbol = selectedFamilySymbol;
		}
		else
		{
			SelectedFamilySymbol = ListOfFamilySymbols.Cast<EnvPlantingFamilySymbol>().FirstOrDefault();
		}
	}

	/// <summary>
	/// Matches the material coming back from the material browser against the document's UI
	/// material list by element id and writes it into the selected parameter. A null material or an
	/// id not in the list leaves the parameter unchanged.
	/// </summary>
	public void UpdateMaterial(Material currentMaterial)
	{
		List<EnvUIMaterial> allMaterialsFromDocument = CommonRevitBL.GetAllMaterialsFromDocument(Doc);
		if (currentMaterial != null)
		{
			IEnumerable<EnvUIMaterial> enumerable = allMaterialsFromDocument.Where((EnvUIMaterial m) => m.Id == currentMaterial.Id);
			if (enumerable.Any())
			{
				SelectedFamilySymbol!.SelectedParameter.MaterialValue = enumerable.First();
			}
		}
	}

	/// <summary>
	/// Validates a typed material name by exact, case-sensitive match after trimming only the typed
	/// text. On success the first match is written into the parameter as a side effect; otherwise
	/// it returns false and changes nothing.
	/// </summary>
	public bool CheckIfMaterialIsValid(string currentMaterialName, EnvPlantingParameter parameterForMaterial)
	{
		bool result = false;
		List<EnvUIMaterial> allMaterialsFromDocument = CommonRevitBL.GetAllMaterialsFromDocument(Doc);
		currentMaterialName = currentMaterialName.Trim();
		List<EnvUIMaterial> list = allMaterialsFromDocument.Where((EnvUIMaterial m) => m.Name == currentMaterialName).ToList();
		if (list.Any())
		{
			result = true;
			parameterForMaterial.MaterialValue = list.First();
		}
		return result;
	}

	/// <summary>
	/// Searches the document's images by trimmed, exact name first. If none matches, it falls back
	/// to images already held by the selected symbol's image-typed parameters, skipping rows
	/// without a FamilyParameter or with an invalid image id, so a name present only in such a
	/// parameter still validates.
	/// </summary>
	public bool CheckIfImageTypeIsValid(string currentImageName, EnvPlantingParameter parameterForImage)
	{
		bool result = false;
		List<EnvAssociatedImage> allImagesFromDocument = CommonRevitBL.GetAllImagesFromDocument(Doc);
		currentImageName = currentImageName.Trim();
		List<EnvAssociatedImage> list = allImagesFromDocument.Where((EnvAssociatedImage m) => m.Name == currentImageName).ToList();
		if (list.Any())
		{
			result = true;
			parameterForImage.ImageValue = list.First();
		}
		else if (SelectedFamilySymbol != null)
		{
			List<EnvAssociatedImage> list2 = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where((EnvPlantingParameter p) => p.FamilyParameter != null).Where((EnvPlantingParameter p) => p.FamilyParameter.Definition.GetDataType() == SpecTypeId.Reference.Image).Where((EnvPlantingParameter p) => p.ImageValue != null && p.ImageValue.Id != ElementId.InvalidElementId)
				.Select((EnvPlantingParameter p) => p.ImageValue).Where((EnvAssociatedImage im) => im.Name == currentImageName)
				.ToList();
			if (list2.Any())
			{
				result = true;
				parameterForImage.ImageValue = list2.First();
			}
		}
		return result;
	}

	/// <summary>
	/// Clears the value by assigning a new EnvAssociatedImage whose ImageTypeId is
	/// InvalidElementId, not null, so readers of ImageValue still get an object.
	/// </summary>
	public void ClearImageParameterValue(EnvPlantingParameter parameterForImage)
	{
		EnvAssociatedImage envAssociatedImage = new EnvAssociatedImage
		{
			ImageTypeId = ElementId.InvalidElementId
		};
		parameterForImage.ImageValue = envAssociatedImage;
	}

	/// <summary>
	/// Returns true when nothing is selected. Otherwise a value is rejected only if a document type
	/// mark with exactly that text already lists the selected symbol's own id in TypeIds. Example:
	/// if mark "A1" lists types {5, 9}, then "A1" is rejected for type 9 and accepted for type 7.
	/// </summary>
	public bool IsCorrectValueForTypeMark(string newTypeMarkValue)
	{
		bool result = true;
		ElementId id = SelectedFamilySymbol?.Id ?? ElementId.InvalidElementId;
		if (!id.Equals(ElementId.InvalidElementId))
		{
			List<EnvTypeMark> allTypeMarksFromDocument = CommonRevitBL.GetAllTypeMarksFromDocument(Doc, SelectedFamilySymbol!.Id);
			if (allTypeMarksFromDocument.Any() && allTypeMarksFromDocument.Where((EnvTypeMark m) => m.TypeMarkName == newTypeMarkValue).Where((EnvTypeMark m) => m.TypeIds.Contains(id)).Any())
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// An unchanged name is accepted at once and not written back. Any other trimmed text is
	/// compared case-sensitively with every other type of the same family and rejected on a match;
	/// only an accepted new name is stored in Value. Types of other families are not checked, and
	/// the name is accepted if the id does not resolve to a FamilySymbol.
	/// </summary>
	public bool CheckIfTypeNameIsValid(string text, EnvPlantingParameter dataContextObject)
	{
		text = text.Trim();
		if (string.Equals(SelectedFamilySymbol!.Name, text))
		{
			return true;
		}
		FamilySymbol familySymbol = Doc.GetElement(SelectedFamilySymbol.Id) as FamilySymbol;
		if (familySymbol != null && familySymbol.Family.GetFamilySymbolIds().Where((ElementId a) => a != SelectedFamilySymbol.Id).Any())
		{
			foreach (ElementId item in familySymbol.Family.GetFamilySymbolIds().Where((ElementId a) => a != SelectedFamilySymbol.Id))
			{
				Element element = Doc.GetElement(item);
				if (element != null && string.Equals(text, element.Name))
				{
					return false;
				}
			}
		}
		dataContextObject.Value = text;
		return true;
	}

	/// <summary>
	/// Enables every row that is not read-only. ClearBlockTemporaryChangesBeforeExit disables all
	/// rows again when the edit is cancelled.
	/// </summary>
	private void CheckSelectedFamilySymbolReadOnlyParameters()
	{
		foreach (EnvPlantingParameter item in SelectedFamilySymbol!.Parameters.Cast<EnvPlantingParameter>())
		{
			item.IsEnabledInUI = !item.ReadOnlyParameter;
		}
	}

	/// <summary>
	/// Cancels an edit session. Temporary scale-factor rows are removed first, so the restore loop
	/// only touches the remaining rows. Modified values are restored from their Old copies
	/// according to field type; other field types keep their value but still have WasModified
	/// cleared, and every row ends disabled.
	/// </summary>
	private void ClearBlockTemporaryChangesBeforeExit()
	{
		// ToList collects the matches before any removal, because removing items while enumerating
		// the view would invalidate the enumerator.
		List<EnvPlantingParameter> list = SelectedFamilySymbol!.Parameters.Cast<EnvPlantingParameter>().Where((EnvPlantingParameter p) => p.Mode == TempParameterMode.ScaleFactor)
			.ToList();
		foreach (EnvPlantingParameter item in list)
		{
			SelectedFamilySymbol.Parameters.Remove(item);
		}
		foreach (EnvPlantingParameter item2 in SelectedFamilySymbol.Parameters.Cast<EnvPlantingParameter>())
		{
			if (item2.WasModified)
			{
				switch (item2.FieldType)
				{
				case DataGridFieldType.TextBox:
				case DataGridFieldType.TypeName:
				case DataGridFieldType.TypeMark:
					item2.Value = item2.OldValue;
					break;
				case DataGridFieldType.ComboBox:
					item2.СomboBoxText = item2.OldComboBoxText;
					break;
				case DataGridFieldType.Material:
					item2.MaterialValue = item2.OldMaterialValue;
					break;
				case DataGridFieldType.Image:
					item2.ImageValue = item2.OldImageValue;
					break;
				case DataGridFieldType.Measurable:
					item2.DoubleValue = item2.OldDoubleValue;
					break;
				}
				item2.WasModified = false;
			}
			item2.IsEnabledInUI = false;
		}
		// A RecoveryStorage marks a pending graphic replacement on a temporary preview copy. Its
		// preview symbol id is captured before the storage is cleared. The preview is then rebuilt
		// for the symbol and its settings reapplied before that temporary family is unloaded.
		if (SelectedFamilySymbol.RecoveryStorage != null)
		{
			ElementId symbolIdForPreview = SelectedFamilySymbol.RecoveryStorage.SymbolIdForPreview;
			SelectedFamilySymbol.RecoveryStorage = null;
			SelectedFamilySymbol.SelectedImageParameter = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where((EnvPlantingParameter p) => p.Mode == TempParameterMode.Image).Where((EnvPlantingParameter p) => p.FamilyParameter != null).FirstOrDefault();
			_previewService.UpdateElement(SelectedFamilySymbol);
			Configure2DandImageForThisSymbol();
			_previewService.UpdateDetailLevel(SelectedDetailLevel, false);
			_previewService.UpdateDisplayStyle(SelectedDisplayStyle, false);
			_previewService.UnloadTemporaryFamily(symbolIdForPreview);
		}
	}

	/// <summary>
	/// Parameters are written first, then the preview service commits, and only then is the
	/// selection looked up again by name so it resolves against the updated list. Detail level and
	/// display style are pushed again after the commit.
	/// </summary>
	private void ApplyAndFinishEdit()
	{
		SaveCurrentData();
		_previewService.CommitAndReconfigure(null);
		SelectFamilySymbol();
		this.RequestScrollToView?.Invoke();
		_previewService.UpdateDetailLevel(SelectedDetailLevel, false);
		_previewService.UpdateDisplayStyle(SelectedDisplayStyle, false);
	}

	/// <summary>
	/// Follows the save path of ApplyAndFinishEdit without re-selecting or reapplying preview
	/// settings. Finish calls it just before asking the window to close.
	/// </summary>
	public void SaveBeforeExit()
	{
		if (SelectedFamilySymbol != null)
		{
			SaveCurrentData();
			_previewService.CommitAndReconfigure(null);
		}
	}

	/// <summary>
	/// Splits the editable rows (FieldType not None) into ordinary parameters written in one batch,
	/// the first symbol-size row written through the type-name update, and type marks, whose
	/// current text becomes their new OldValue baseline. Type-name rows are left out of the batch.
	/// With a pending replacement, the preview geometry goes into the real family, image links and
	/// plan sizes are applied, and the modify view model stores its data.
	/// </summary>
	public void SaveCurrentData()
	{
		List<EnvPlantingParameter> list = SelectedFamilySymbol!.Parameters.Cast<EnvPlantingParameter>().Where((EnvPlantingParameter p) => p.FieldType != DataGridFieldType.None)
			.ToList();
		IEnumerable<EnvPlantingParameter> enumerable = list.Where((EnvPlantingParameter p) => p.FieldType != DataGridFieldType.TypeName);
		List<EnvPlantingParameter> list2 = enumerable.Where((EnvPlantingParameter p) => p.FieldType != DataGridFieldType.TypeMark).ToList();
		List<EnvPlantingParameter> list3 = list.Where((EnvPlantingParameter p) => p.FieldType == DataGridFieldType.TypeMark).ToList();
		EnvPlantingParameter envPlantingParameter = enumerable.FirstOrDefault((EnvPlantingParameter p) => p.Mode == TempParameterMode.SymbolSize);
		if (list2.Any())
		{
			UpdateCurrentParametersValue(list2);
		}
		if (envPlantingParameter != null)
		{
			ParametersBL.UpdateCurrentTypeNameParameterValue(Doc, SelectedFamilySymbol, envPlantingParameter);
		}
		list3.ForEach(delegate(EnvPlantingParameter p)
		{
			p.OldValue = p.TypeMarkValue.TypeMarkName;
		});
		if (SelectedFamilySymbol.RecoveryStorage != null)
		{
			_previewService.ReplaceFamilyGeometryFromPreview(SelectedFamilySymbol);
			UpdateTypeMarksInDatabase(list3);
			SelectedFamilySymbol.RecoveryStorage = null;
			_modifyGraphRepresentationViewModel!.StorageData();
		}
	}

	/// <summary>
	/// Pairs each row's Revit parameter with its ValueForUpdate and writes the pairs in one
	/// ParametersBL call. Afterwards every symbol whose parameters were already loaded refreshes
	/// its combo values for its own id. Symbols never selected still have null Parameters and are
	/// skipped.
	/// </summary>
	private void UpdateCurrentParametersValue(List<EnvPlantingParameter> currentParameters)
	{
		List<(Parameter, object)> list = new List<(Parameter, object)>();
		currentParameters.ForEach(delegate(EnvPlantingParameter p)
		{
			list.Add((p.FamilyParameter, p.ValueForUpdate));
		});
		ParametersBL.UpdateCurrentParametersValue(Doc, list);
		foreach (EnvPlantingFamilySymbol item in ListOfFamilySymbols.SourceCollection)
		{
			if (item.Parameters != null)
			{
				foreach (EnvPlantingParameter item2 in item.Parameters.SourceCollection)
				{
					item2.UpdateComboValues(item.Id);
				}
			}
		}
	}

	/// <summary>
	/// With type-mark rows present, it creates shared image parameters for them, associates them
	/// with the selected type and re-picks the image parameter. The new image parameter is the
	/// first Image row that is neither a symbol-size nor a scale-factor row. When graphics were
	/// merged, it also removes their 3D geometry from the 2D representation, applies plan sizes if
	/// set and assigns materials.
	/// </summary>
	private void UpdateTypeMarksInDatabase(List<EnvPlantingParameter> typeMarkParameters)
	{
		if (typeMarkParameters.Any())
		{
			ParametersBL.CreateImageSharedParameterFromVirtual(Doc, typeMarkParameters);
			ParametersBL.SetAssociateImageParameters(Doc, SelectedFamilySymbol!.Id, typeMarkParameters);
			SelectedFamilySymbol.SelectedImageParameter = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where((EnvPlantingParameter p) => p.FieldType == DataGridFieldType.Image).FirstOrDefault((EnvPlantingParameter p) => p.Mode != TempParameterMode.SymbolSize && p.Mode != TempParameterMode.ScaleFactor);
		}
		if (_addedGraphicsFamilies!.Any())
		{
			_previewService.Delete3DGeometryFrom2D(SelectedFamilySymbol!.Id, _addedGraphicsFamilies);
			if (_modifyGraphRepresentationViewModel!.IsPlanSymbolSizeSetted)
			{
				EnvPlantingParameter currentSymbolSize = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().FirstOrDefault((EnvPlantingParameter p) => p.Mode == TempParameterMode.ScaleFactor);
				// A non-empty alert from the size setter is shown to the user, but materials are
				// still applied afterwards.
				string alertMessage = FamilyPlanSizeBL.SetPlanSymbolSizes(Doc, SelectedFamilySymbol.Id, SelectedFamilySymbol, _modifyGraphRepresentationViewModel, _addedGraphicsFamilies, currentSymbolSize);
				if (!string.IsNullOrEmpty(alertMessage))
				{
					MessageBox.Show(alertMessage, Localizer.GetTranslation("ApplicationName"));
				}
			}
			ParametersBL.SetMaterials(Doc, SelectedFamilySymbol, _addedGraphicsFamilies);
		}
	}

	/// <summary>
	/// Runs right after geometries are merged into the preview copy. The modify dialog's image
	/// parameters that have a family parameter are added as rows, and the image parameter is picked
	/// again. When a plan size was set, the preview symbol is sized by its RecoveryStorage id:
	/// either the sizing alert or the exceeded-size warning is shown, never both, and the
	/// symbol-size row is always created or updated.
	/// </summary>
	private void BackToKeepScaleFormat()
	{
		IEnumerable<EnvPlantingParameter> parametersForScaleKeep = _modifyGraphRepresentationViewModel!.ImageParameters.Where((EnvPlantingParameter p) => p.FamilyParameter != null);
		if (parametersForScaleKeep.Any())
		{
			CreateScaleFactorAndModeParameters(parametersForScaleKeep);
		}
		SelectedFamilySymbol!.SelectedImageParameter = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where((EnvPlantingParameter p) => p.Mode == TempParameterMode.Image)
			.FirstOrDefault((EnvPlantingParameter p) => p.FamilyParameter != null);
		if (_addedGraphicsFamilies!.Any() && _modifyGraphRepresentationViewModel.IsPlanSymbolSizeSetted)
		{
			string alertMessage = FamilyPlanSizeBL.SetPlanSymbolSizes(Doc, SelectedFamilySymbol.RecoveryStorage!.SymbolIdForPreview, SelectedFamilySymbol, _modifyGraphRepresentationViewModel, _addedGraphicsFamilies, null);
			if (!string.IsNullOrEmpty(alertMessage))
			{
				MessageBox.Show(alertMessage, Localizer.GetTranslation("ApplicationName"));
			}
			else if (FamilyPlanSizeBL.ExceedsSize(Doc, SelectedFamilySymbol.RecoveryStorage.SymbolIdForPreview, _modifyGraphRepresentationViewModel.PlanSymbolSize))
			{
				MessageBox.Show(Localizer.GetTranslation("ButtonClick_message_4"), Localizer.GetTranslation("ApplicationName"));
			}
			CreateSymbolSizeParameter();
		}
	}

	/// <summary>
	/// New rows are de-duplicated by Name against the whole source collection, so repeating a
	/// replacement does not add the same row twice. AddNewItem followed by CommitNew inserts
	/// through the view, so grouping and sorting apply.
	/// </summary>
	private void CreateScaleFactorAndModeParameters(IEnumerable<EnvPlantingParameter> newParameters)
	{
		foreach (EnvPlantingParameter newParameter in newParameters)
		{
			if (SelectedFamilySymbol != null && !SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Any((EnvPlantingParameter p) => p.Name == newParameter.Name))
			{
				newParameter.IsEnabledInUI = true;
				SelectedFamilySymbol.Parameters.AddNewItem(newParameter);
				SelectedFamilySymbol.Parameters.CommitNew();
			}
		}
	}

	/// <summary>
	/// Ensures a symbol-size row exists and sits in the Geometry group, then sets its DoubleValue
	/// to the plan size chosen in the modify dialog. CommitEdit and Refresh make the view regroup
	/// the row under its new heading. The row's presence alone makes CheckIfUnsavedDataExists
	/// report unsaved data.
	/// </summary>
	private void CreateSymbolSizeParameter()
	{
		if (SelectedFamilySymbol == null)
		{
			return;
		}
		EnvPlantingParameter envPlantingParameter = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().FirstOrDefault((EnvPlantingParameter p) => p.Mode == TempParameterMode.SymbolSize);
		if (envPlantingParameter == null)
		{
			envPlantingParameter = new EnvPlantingParameter(Doc, "FamilyType_symbolSize", TempParameterMode.SymbolSize);
			envPlantingParameter.IsEnabledInUI = true;
			SelectedFamilySymbol.Parameters.AddNewItem(envPlantingParameter);
			SelectedFamilySymbol.Parameters.CommitNew();
		}
		EnvPlantingParameter envPlantingParameter2 = SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().FirstOrDefault((EnvPlantingParameter p) => p.Mode == TempParameterMode.ScaleFactor);
		// A scale-factor row is added only when the collection holds no Image-mode row.
		if (!SelectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Any((EnvPlantingParameter p) => p.Mode == TempParameterMode.Image))
		{
			envPlantingParameter2 = new EnvPlantingParameter(Doc, "FamilyType_scaleTemp", TempParameterMode.ScaleFactor);
			envPlantingParameter.IsEnabledInUI = true;
			SelectedFamilySymbol.Parameters.AddNewItem(envPlantingParameter2);
			SelectedFamilySymbol.Parameters.CommitNew();
		}
		if (!string.Equals(envPlantingParameter.ParameterGroup.TypeId, GroupTypeId.Geometry.TypeId))
		{
			envPlantingParameter.ParameterGroup = GroupTypeId.Geometry;
			envPlantingParameter.ParameterGroupName = LabelUtils.GetLabelForGroup(envPlantingParameter.ParameterGroup);
			SelectedFamilySymbol.Parameters.CommitEdit();
			SelectedFamilySymbol.Parameters.Refresh();
		}
		envPlantingParameter.DoubleValue = _modifyGraphRepresentationViewModel!.PlanSymbolSize;
	}

	/// <summary>
	/// Reports unsaved work when an ordinary editable row (not None, TypeName or TypeMark) has
	/// WasModified set, when a symbol-size row exists, or when a graphic replacement is pending.
	/// Edited type names or type marks alone do not count, and with no selection the result is
	/// false.
	/// </summary>
	protected override bool CheckIfUnsavedDataExists()
	{
		if (SelectedFamilySymbol != null)
		{
			List<EnvPlantingParameter> list2 = SelectedFamilySymbol.Parameters.Cast<EnvPlantingParameter>().Where((EnvPlantingParameter p) => p.FieldType != DataGridFieldType.None && p.FieldType != DataGridFieldType.TypeName)
				.ToList();
			IEnumerable<EnvPlantingParameter> source = list2.Where((EnvPlantingParameter p) => p.FieldType != DataGridFieldType.TypeMark);
			List<EnvPlantingParameter> list3 = source.Where((EnvPlantingParameter p) => p.WasModified).ToList();
			EnvPlantingParameter val = source.FirstOrDefault((EnvPlantingParameter p) => p.Mode == TempParameterMode.SymbolSize);
			if (list3.Any())
			{
				return true;
			}
			if (val != null)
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
	/// Drives one graphic replacement. The modify view model is created once and reset on later
	/// uses, filled from the selected symbol and shown. A 2D change reloads and refreshes the
	/// preview even when the dialog did not succeed. On success a temporary preview copy is made
	/// and the chosen geometries are merged into it; with a recovery storage, scale and size rows
	/// are rebuilt before the preview updates.
	/// </summary>
	private void PrepareModifyGraphic(ReplaceGeometry replacementType)
	{
		if (_modifyGraphRepresentationViewModel == null)
		{
			_modifyGraphRepresentationViewModel = new ModifyGraphRepresentationViewModel(Doc);
		}
		else
		{
			_modifyGraphRepresentationViewModel.InitiateVariables();
		}
		_modifyGraphRepresentationViewModel.SetupDataImageAndPreviews(SelectedFamilySymbol, this);
		_modifyGraphRepresentationViewModel.SetupViewModelData();
		this.RunModifyView?.Invoke(_modifyGraphRepresentationViewModel);
		if (_modifyGraphRepresentationViewModel.IsSetted2dGraphic)
		{
			ReloadPreviewFamily();
			UpdateCurrentPreviewInstance();
		}
		if (!_modifyGraphRepresentationViewModel.IsSucceed)
		{
			return;
		}
		_previewService.CreateTemporaryPreviewCopyOfSelectedFamily(SelectedFamilySymbol);
		// A fresh list each round, so graphics from an earlier replacement are not applied again.
		_addedGraphicsFamilies = new List<EnvAddedGraphics>();
		ModifyGraphicBL.CombineSelectedGeometriesToOneFamily(_modifyGraphRepresentationViewModel, SelectedFamilySymbol, _addedGraphicsFamilies);
		if (SelectedFamilySymbol!.RecoveryStorage != null)
		{
			BackToKeepScaleFormat();
			_modifyGraphRepresentationViewModel.StorageData();
		}
		UpdateCurrentPreviewInstance();
	}

	/// <summary>
	/// The dialog gets a new list holding the same parameter row objects, so values it writes land
	/// in the selected symbol's rows. On success only the first returned row is applied, by
	/// UpdateParametersValuesFromDatabase.
	/// </summary>
	private void ShowDatabaseViewForAutoLoad()
	{
		if (_plantDatabaseViewModel == null)
		{
			_plantDatabaseViewModel = new PlantDatabaseViewModel(Doc, SelectedFamilySymbol!.Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), false);
		}
		else
		{
			_plantDatabaseViewModel.InitiateVariables(SelectedFamilySymbol!.Parameters.SourceCollection.Cast<EnvPlantingParameter>().ToList(), false);
		}
		_plantDatabaseViewModel.SelectedFamilyType = SelectedFamilySymbol.Id;
		this.RunPlantDatabaseView?.Invoke(_plantDatabaseViewModel);
		if (_plantDatabaseViewModel.IsSucceed)
		{
			UpdateParametersValuesFromDatabase(_plantDatabaseViewModel.DataFromDatabase);
		}
	}

	/// <summary>
	/// The duplicate dialog is built on the shared database view model, which is created first if
	/// needed, with an empty row list when nothing is selected. On success the types are created
	/// and the preview commits and refreshes for whatever DuplicateFamilyAndFinish left selected.
	/// </summary>
	private void ShowDuplicateFamilyView()
	{
		if (_duplicateFamilyViewModel == null)
		{
			if (_plantDatabaseViewModel == null)
			{
				_plantDatabaseViewModel = new PlantDatabaseViewModel(Doc, SelectedFamilySymbol?.Parameters?.SourceCollection?.Cast<EnvPlantingParameter>().ToList() ?? new List<EnvPlantingParameter>(), false);
			}
			_duplicateFamilyViewModel = new DuplicateFamilyViewModel(Doc, _plantDatabaseViewModel);
		}
		_duplicateFamilyViewModel.InitiateVariables(SelectedFamilySymbol);
		this.RunDuplicateFamilyView?.Invoke(_duplicateFamilyViewModel);
		if (_duplicateFamilyViewModel.IsSucceed)
		{
			DuplicateFamilyAndFinish();
			CommitAndUpdatePreview();
		}
	}

	/// <summary>
	/// Follows the duplication pattern, except that a reused view model also rebuilds its parameter
	/// list and a null id is passed when nothing is selected.
	/// </summary>
	private void ShowCreateNewFamilyView()
	{
		if (_createNewFamilyViewModel == null)
		{
			if (_plantDatabaseViewModel == null)
			{
				_plantDatabaseViewModel = new PlantDatabaseViewModel(Doc, SelectedFamilySymbol?.Parameters?.SourceCollection?.Cast<EnvPlantingParameter>().ToList() ?? new List<EnvPlantingParameter>(), false);
			}
			_createNewFamilyViewModel = new CreateNewFamilyViewModel(Doc, _plantDatabaseViewModel);
		}
		else
		{
			_createNewFamilyViewModel.InitiateParametersList();
		}
		_createNewFamilyViewModel.InitiateVariables(SelectedFamilySymbol?.Id);
		this.RunCreateNewFamilyView?.Invoke(_createNewFamilyViewModel);
		if (_createNewFamilyViewModel.IsSucceed)
		{
			CreateNewFamilyAndFinish();
			CommitAndUpdatePreview();
		}
	}

	/// <summary>
	/// The 2D image is always re-rendered from the fixed temporary view. The image preview comes
	/// from the selected image parameter and becomes null when there is none; with no selection it
	/// keeps its last value.
	/// </summary>
	public void Configure2DandImageForThisSymbol()
	{
		PreviewControl2D = CommonRevitBL.CreateImagePreviewForSpecificView(Doc, ApplicationSettings.TempViews.View2DFamilyId);
		if (SelectedFamilySymbol != null)
		{
			PreviewControlImage = SelectedFamilySymbol.SelectedImageParameter?.ImageValue?.ImageSource;
		}
	}

	public void RollbackAndClean()
	{
		_previewService.CleanAndRollback();
	}

	public void InitializePreviews()
	{
		_previewService.Initialize();
	}

	public void Configure2DForThisSymbol()
	{
		PreviewControl2D = CommonRevitBL.CreateImagePreviewForSpecificView(Doc, ApplicationSettings.TempViews.View2DFamilyId);
	}

	/// <summary>
	/// Skipped entirely with no selection, so nothing is committed in that case.
	/// </summary>
	private void CommitAndUpdatePreview()
	{
		if (SelectedFamilySymbol != null)
		{
			_previewService.CommitAndReconfigure(null);
			_previewService.UpdateElement(SelectedFamilySymbol);
			Configure2DandImageForThisSymbol();
			_previewService.UpdateDetailLevel(SelectedDetailLevel, false);
			_previewService.UpdateDisplayStyle(SelectedDisplayStyle, false);
		}
	}

	/// <summary>
	/// Wraps all duplication in one TransactionGroup that Assimilate merges into a single undo
	/// step. In single mode one type is duplicated under the typed name and optionally filled from
	/// the first database row. In list mode each database row yields a type, skipping rows whose
	/// type-name cell equals the source type's name. Each Duplicate runs and is activated in its
	/// own transaction, and parameter values are written afterwards.
	/// </summary>
	private void DuplicateFamilyAndFinish()
	{
		List<FamilySymbol> list = new List<FamilySymbol>();
		TransactionGroup transactionGroup = new TransactionGroup(Doc);
		try
		{
			transactionGroup.Start("TransactionGroupName_2");
			FamilySymbol val = Doc.GetElement(_duplicateFamilyViewModel!.SelectedFamilySymbol) as FamilySymbol;
			if (!_duplicateFamilyViewModel.FromList)
			{
				FamilySymbol familySymbol = null;
				Transaction val2 = new Transaction(Doc);
				try
				{
					val2.Start("TransactionName_7");
					familySymbol = val.Duplicate(_duplicateFamilyViewModel.TypeName) as FamilySymbol;
					familySymbol.Activate();
					val2.Commit();
				}
				finally
				{
					val2.Dispose();
				}
				if (_duplicateFamilyViewModel.LoadedFromDatabase)
				{
					List<(Parameter, object)> list2 = new List<(Parameter, object)>();
					foreach (EnvCellFromDatabase item in _duplicateFamilyViewModel.DataFromDatabase.First().DatabaseRow)
					{
						list2.Add(item.Parameter.GetParameterWithValue(familySymbol.Id));
					}
					ParametersBL.UpdateCurrentParametersValue(Doc, list2);
				}
				list.Add(familySymbol);
			}
			else
			{
				foreach (EnvDataFromDatabase item2 in _duplicateFamilyViewModel.DataFromDatabase)
				{
					FamilySymbol familySymbol2 = null;
					// Example: duplicating "Oak 3m" with rows "Oak 3m" and "Oak 5m" creates only
					// "Oak 5m".
					if (string.Equals(val.Name, item2.DatabaseRow.First((EnvCellFromDatabase c) => c.ColumnTitle == Localizer.GetTranslation("TableTitle_TypeName")).Value))
					{
						continue;
					}
					Transaction val3 = new Transaction(Doc);
					try
					{
						val3.Start("TransactionName_7");
						familySymbol2 = val.Duplicate(item2.DatabaseRow.First((EnvCellFromDatabase c) => c.ColumnTitle == Localizer.GetTranslation("TableTitle_TypeName")).Value) as FamilySymbol;
						list.Add(familySymbol2);
						familySymbol2.Activate();
						val3.Commit();
					}
					finally
					{
						val3.Dispose();
					}
					List<(Parameter, object)> list3 = new List<(Parameter, object)>();
					foreach (EnvCellFromDatabase item3 in item2.DatabaseRow.Where((EnvCellFromDatabase c) => c.ColumnTitle != Localizer.GetTranslation("TableTitle_TypeName")))
					{
						list3.Add(item3.Parameter.GetParameterWithValue(familySymbol2.Id));
					}
					if (list3.Any())
					{
						ParametersBL.UpdateCurrentParametersValue(Doc, list3);
					}
				}
			}
			transactionGroup.Assimilate();
		}
		finally
		{
			transactionGroup.Dispose();
		}
		// When nothing was created, for example when every row matched the source name, the
		// selection and edit mode stay as they were.
		if (!list.Any())
		{
			return;
		}
		List<EnvPlantingFamilySymbol> plantingFamilies = CommonRevitBL.GetAllPlantingFamiliesFromDocument(list);
		// The owner inserts each new symbol while selection changes are blocked. The first created
		// symbol is then selected, edit mode is entered and the list scrolls to it.
		skipEvents = true;
		foreach (EnvPlantingFamilySymbol item4 in plantingFamilies)
		{
			this.AddRequestedSymbol?.Invoke(item4);
		}
		skipEvents = false;
		SelectedFamilySymbol = plantingFamilies.First();
		OnEditApply();
		this.RequestScrollToView?.Invoke();
	}

	/// <summary>
	/// Creates a family document from the configured template, saves it through FileSystemBL and
	/// loads the saved file; if loading fails, nothing else happens except committing the empty
	/// group. The loaded family's first type is renamed to the typed name, or in list mode to the
	/// first row's name, with later rows duplicated from it. Parameter pairs with a null parameter
	/// or null value are dropped before writing.
	/// </summary>
	private void CreateNewFamilyAndFinish()
	{
		bool setSymbolSizeExisting = false;
		Document document = Doc.Application.NewFamilyDocument(ApplicationSettings.FamilyTemplate);
		string text = FileSystemBL.SaveNewlyCreatedFamily(document, _createNewFamilyViewModel!.FamilyName);
		Family family = null;
		List<FamilySymbol> list = new List<FamilySymbol>();
		using (TransactionGroup transactionGroup = new TransactionGroup(Doc))
		{
			transactionGroup.Start("TransactionGroupName_3");
			bool flag = false;
			using (Transaction transaction = new Transaction(Doc))
			{
				transaction.Start("TransactionName_8");
				flag = Doc.LoadFamily(text, out family);
				transaction.Commit();
			}
			if (flag)
			{
				FamilySymbol familySymbol = Doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
				if (!_createNewFamilyViewModel.FromList)
				{
					if (!string.IsNullOrEmpty(_createNewFamilyViewModel.TypeName))
					{
						using Transaction transaction2 = new Transaction(Doc);
						transaction2.Start("TransactionName_9");
						familySymbol.Name = _createNewFamilyViewModel.TypeName;
						familySymbol.Activate();
						transaction2.Commit();
					}
					if (_createNewFamilyViewModel.LoadedFromDatabase)
					{
						// In single mode the symbol-size flag needs a non-empty type-name cell. In
						// list mode below, the presence of that column is enough.
						setSymbolSizeExisting = _createNewFamilyViewModel.DataFromDatabase.First().DatabaseRow.Any((EnvCellFromDatabase r) => r.ColumnTitle == Localizer.GetTranslation("TableTitle_TypeName") && !string.IsNullOrEmpty(r.Value));
						List<(Parameter, object)> list2 = new List<(Parameter, object)>();
						foreach (EnvCellFromDatabase item in _createNewFamilyViewModel.DataFromDatabase.First().DatabaseRow)
						{
							var (parameter, value) = item.Parameter.GetParameterWithValue(familySymbol.Id);
							if (parameter != null && value != null)
							{
								list2.Add((parameter, value));
							}
						}
						ParametersBL.UpdateCurrentParametersValue(Doc, list2);
					}
					list.Add(familySymbol);
				}
				else
				{
					// flag2 makes the first row rename the loaded type instead of duplicating it.
					// Example: rows "A", "B" and "C" rename the first type to "A" and duplicate
					// "B" and "C" from it.
					bool flag2 = true;
					setSymbolSizeExisting = _createNewFamilyViewModel.DataFromDatabase.First().DatabaseRow.Any((EnvCellFromDatabase r) => r.ColumnTitle == Localizer.GetTranslation("TableTitle_TypeName"));
					foreach (EnvDataFromDatabase item2 in _createNewFamilyViewModel.DataFromDatabase)
					{
						FamilySymbol familySymbol2 = null;
						using (Transaction transaction3 = new Transaction(Doc))
						{
							transaction3.Start("TransactionName_9");
							if (flag2)
							{
								flag2 = false;
								// The type name is found by the parameter name matching
								// TypeNameLabel_Database, not by column title, and that cell is
								// excluded from the values written below.
								familySymbol.Name = item2.DatabaseRow.First((EnvCellFromDatabase c) => c.Parameter.Name == ApplicationSettings.OtherParamsLabels.TypeNameLabel_Database).Value;
								familySymbol2 = familySymbol;
							}
							else
							{
								familySymbol2 = familySymbol.Duplicate(item2.DatabaseRow.First((EnvCellFromDatabase c) => c.Parameter.Name == ApplicationSettings.OtherParamsLabels.TypeNameLabel_Database).Value) as FamilySymbol;
							}
							list.Add(familySymbol2);
							familySymbol2.Activate();
							transaction3.Commit();
						}
						List<(Parameter, object)> list3 = new List<(Parameter, object)>();
						foreach (EnvCellFromDatabase item3 in item2.DatabaseRow.Where((EnvCellFromDatabase c) => c.Parameter.Name != ApplicationSettings.OtherParamsLabels.TypeNameLabel_Database))
						{
							var (parameterForValue, valueFromTable) = item3.Parameter.GetParameterWithValue(familySymbol2.Id);
							if (parameterForValue != null && valueFromTable != null)
							{
								list3.Add((parameterForValue, valueFromTable));
							}
						}
						if (list3.Any())
						{
							ParametersBL.UpdateCurrentParametersValue(Doc, list3);
						}
					}
				}
			}
			transactionGroup.Assimilate();
		}
		if (!list.Any())
		{
			return;
		}
		List<EnvPlantingFamilySymbol> plantingFamilies = CommonRevitBL.GetAllPlantingFamiliesFromDocument(list);
		skipEvents = true;
		foreach (EnvPlantingFamilySymbol item4 in plantingFamilies)
		{
			this.AddRequestedSymbol?.Invoke(item4);
			// Each symbol-size flag is written in its own transaction after the owner adds the
			// symbol, outside the transaction group that was already assimilated.
			if (setSymbolSizeExisting)
			{
				using Transaction transaction4 = new Transaction(Doc);
				transaction4.Start("Set Symbol Size");
				EnvPlantingManagerSymbolSize.SetSymbolSizeExisting(Doc, item4.Id, true);
				transaction4.Commit();
			}
		}
		skipEvents = false;
		SelectedFamilySymbol = plantingFamilies.First();
		OnEditApply();
		this.RequestScrollToView?.Invoke();
	}

	/// <summary>
	/// The 2D image is rendered again after each setting change, so the final image reflects
	/// element, detail level and display style together.
	/// </summary>
	private void UpdateCurrentPreviewInstance()
	{
		if (SelectedFamilySymbol != null)
		{
			_previewService.UpdateElement(SelectedFamilySymbol);
			Configure2DandImageForThisSymbol();
			_previewService.UpdateDetailLevel(SelectedDetailLevel, false);
			Configure2DForThisSymbol();
			_previewService.UpdateDisplayStyle(SelectedDisplayStyle, false);
			Configure2DForThisSymbol();
		}
	}

	/// <summary>
	/// Acts only while a graphic replacement is pending on the selected symbol.
	/// </summary>
	public void ReloadPreviewFamily()
	{
		if (SelectedFamilySymbol?.RecoveryStorage != null)
		{
			FamilesBL.ReloadPreviewFamily(Doc, SelectedFamilySymbol);
		}
	}

	/// <summary>
	/// After the user confirms, the symbol is deleted in Revit through FamilesBL, the owner then
	/// removes it from the list, and the preview commits. Choosing No changes nothing.
	/// </summary>
	private void RemoveSelectedFamilySymbol()
	{
		MessageBoxResult messageBoxResult = MessageBox.Show(Localizer.GetTranslation("RemovePlantFamilySymbol_message"), Localizer.GetTranslation("RemovePlantFamilySymbol_messageHeader"), MessageBoxButton.YesNo);
		if (messageBoxResult == MessageBoxResult.Yes)
		{
			FamilesBL.DeleteSymbolOrFamily(Doc, SelectedFamilySymbol);
			this.RemoveRequestedSymbol?.Invoke(SelectedFamilySymbol!);
			CommitAndUpdatePreview();
			this.RequestScrollToView?.Invoke();
		}
	}

	/// <summary>
	/// Applies only the first database row, converting each cell by its parameter's field type.
	/// Combo text is copied as is, and materials and images are looked up by exact name, with
	/// unknown names leaving the value unchanged. Type names are set only if no other type of the
	/// family uses them, and type marks only if IsCorrectValueForTypeMark accepts them. Measurable
	/// values are parsed with the document's units, and anything else is copied as text.
	/// </summary>
	public void UpdateParametersValuesFromDatabase(List<EnvDataFromDatabase> dataFromDatabase)
	{
		List<EnvUIMaterial> allMaterialsFromDocument = CommonRevitBL.GetAllMaterialsFromDocument(Doc);
		List<EnvAssociatedImage> allImagesFromDocument = CommonRevitBL.GetAllImagesFromDocument(Doc);
		foreach (EnvCellFromDatabase item in dataFromDatabase.First().DatabaseRow)
		{
			if (item.Parameter.FieldType.Equals(DataGridFieldType.ComboBox))
			{
				item.Parameter.СomboBoxText = item.Value;
			}
			else if (item.Parameter.FieldType.Equals(DataGridFieldType.Material))
			{
				List<EnvUIMaterial> list = allMaterialsFromDocument.Where((EnvUIMaterial m) => m.Name == item.Value).ToList();
				if (list.Any())
				{
					item.Parameter.MaterialValue = list.First();
				}
			}
			else if (item.Parameter.FieldType.Equals(DataGridFieldType.Image))
			{
				List<EnvAssociatedImage> list2 = allImagesFromDocument.Where((EnvAssociatedImage m) => m.Name == item.Value).ToList();
				if (list2.Any())
				{
					item.Parameter.ImageValue = list2.First();
				}
			}
			else if (item.Parameter.FieldType.Equals(DataGridFieldType.TypeName))
			{
				// The trimmed text is written back to the cell itself. A name equal to the current
				// type name is skipped without being written to the parameter.
				item.Value = item.Value.Trim();
				if (string.Equals(SelectedFamilySymbol!.Name, item.Value))
				{
					continue;
				}
				bool flag = false;
				FamilySymbol familySymbol = Doc.GetElement(SelectedFamilySymbol.Id) as FamilySymbol;
				if (familySymbol != null && familySymbol.Family.GetFamilySymbolIds().Where((ElementId a) => a != SelectedFamilySymbol.Id).Any())
				{
					foreach (ElementId item2 in familySymbol.Family.GetFamilySymbolIds().Where((ElementId a) => a != SelectedFamilySymbol.Id))
					{
						Element element = Doc.GetElement(item2);
						if (element != null && string.Equals(item.Value, element.Name))
						{
							flag = true;
							break;
						}
					}
				}
				if (!flag)
				{
					item.Parameter.Value = item.Value;
				}
			}
			else if (item.Parameter.FieldType.Equals(DataGridFieldType.TypeMark))
			{
				string currentValue = item.Value;
				if (IsCorrectValueForTypeMark(currentValue))
				{
					item.Parameter.Value = currentValue;
				}
			}
			else if (item.Parameter.FieldType.Equals(DataGridFieldType.Measurable))
			{
				clOldConnector clOldConnector = new clOldConnector(Doc);
				double result = 0.0;
				// result is passed by ref and read only when parsing succeeds, so a failed parse
				// leaves the parameter's DoubleValue unchanged.
				if (clOldConnector.TryParse(item.Value, Doc.GetUnits(), default(InternalUnitType), ref result))
				{
					item.Parameter.DoubleValue = result;
				}
			}
			else
			{
				item.Parameter.Value = item.Value;
			}
		}
	}

	/// <summary>
	/// Edit mode ends only after saving has finished, and the form stays disabled during the Revit
	/// work.
	/// </summary>
	protected override void OnSaveChanges()
	{
		DisableFormInvoke();
		ApplyAndFinishEdit();
		EnableFormInvoke();
		IsEditMode = false;
	}

	protected override void OnBackChanges()
	{
		DisableFormInvoke();
		ClearBlockTemporaryChangesBeforeExit();
		EnableFormInvoke();
		IsEditMode = false;
	}

	/// <summary>
	/// With no selection, edit mode is not entered.
	/// </summary>
	protected override void OnEditApply()
	{
		if (SelectedFamilySymbol != null)
		{
			IsEditMode = true;
			CheckSelectedFamilySymbolReadOnlyParameters();
		}
	}

	protected override void OnCreateNew()
	{
	}

	/// <summary>
	/// Copies the active view's detail level and display style into the preview choices. Each falls
	/// back to the first list entry when there is no match, so both lists must be non-empty.
	/// Setting them also renders the 2D preview, and only then is the initial symbol picked.
	/// </summary>
	public override void LoadData()
	{
		DisableFormInvoke();
		UIDocument uiDocument = new UIDocument(Doc);
		uiDocument.RefreshActiveView();
		ViewDetailLevel detailLevel = Doc.ActiveView.DetailLevel;
		IEnumerable<EnvViewDetailLevel> matchingDetailLevels = DetailLevels.Where((EnvViewDetailLevel l) => l.DetailLevel == detailLevel);
		if (matchingDetailLevels.Any())
		{
			SelectedDetailLevel = matchingDetailLevels.First();
		}
		else
		{
			SelectedDetailLevel = DetailLevels.First();
		}
		DisplayStyle displayStyle = Doc.ActiveView.DisplayStyle;
		// Edge and rendering variants are folded onto their base style before matching. Example:
		// RealisticWithEdges and Rendering both select the Realistic entry, and ShadingWithEdges
		// selects Shading.
		if (displayStyle == DisplayStyle.ShadingWithEdges)
		{
			displayStyle = DisplayStyle.Shading;
		}
		else if (displayStyle == DisplayStyle.RealisticWithEdges || displayStyle == DisplayStyle.Rendering)
		{
			displayStyle = DisplayStyle.Realistic;
		}
		IEnumerable<EnvViewDisplayStyle> matchingDisplayStyles = DisplayStyles.Where((EnvViewDisplayStyle s) => s.DisplayStyle == displayStyle);
		if (matchingDisplayStyles.Any())
		{
			SelectedDisplayStyle = matchingDisplayStyles.First();
		}
		else
		{
			SelectedDisplayStyle = DisplayStyles.First();
		}
		_needToSelectCell = false;
		UpdateSelectedFamilySymbol();
		IsDataLoaded = true;
	}

	/// <summary>
	/// Builds the symbol's parameter view once, grouped by ParameterGroupName and sorted by Name.
	/// The first Image-mode row backed by a family parameter becomes the image parameter. If the id
	/// no longer resolves to a FamilySymbol, Parameters stays null.
	/// </summary>
	private void UpdateAllParametersInSelectedFamilySymbol(EnvPlantingFamilySymbol familySymbol)
	{
		FamilySymbol symbol = Doc.GetElement(familySymbol.Id) as FamilySymbol;
		if (symbol != null)
		{
			List<EnvPlantingParameter> parameters = ParametersBL.GetAllFamilyTypeParametersForCurrentSymbol(symbol, null);
			familySymbol.Parameters = new ListCollectionView(parameters);
			familySymbol.Parameters.GroupDescriptions.Add(new PropertyGroupDescription("ParameterGroupName"));
			familySymbol.Parameters.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			familySymbol.SelectedImageParameter = familySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where((EnvPlantingParameter p) => p.Mode == TempParameterMode.Image).Where((EnvPlantingParameter p) => p.FamilyParameter != null).FirstOrDefault();
		}
	}

	/// <summary>
	/// Runs when the window reopens after a Revit operation. Previews are rebuilt first, and then
	/// the stored ReloadFormMode resumes the interrupted step. Only AfterPlaceInstance resets the
	/// mode to None here.
	/// </summary>
	public override void InitializeData()
	{
		ReloadPreviewFamily();
		UpdateCurrentPreviewInstance();
		NeedToSelectCell = true;
		switch (ApplicationSettings.ReloadFormMode)
		{
		case ReloadFormMode.AfterPlaceInstance:
			ApplicationSettings.ReloadFormMode = ReloadFormMode.None;
			break;
		case ReloadFormMode.AfterMaterialBrowser:
			UpdateMaterial(MaterialBrowser.Commands.MaterialBrowserManager.Material);
			break;
		case ReloadFormMode.AfterEditDatabase:
			LoadFromDatabaseAction();
			break;
		case ReloadFormMode.AfterCreateDatabase:
			CreateNewFamilyViewModel.ReloadMode = true;
			CreateNewFamilyAction();
			break;
		case ReloadFormMode.AfterDuplicateDatabase:
			DuplicateFamilyViewModel.ReloadMode = true;
			DuplicateFamilyAction();
			break;
		}
	}

	/// <summary>
	/// Offers to save only in edit mode and only when CheckIfUnsavedDataExists finds changes.
	/// Answering No skips the save, and the window is asked to close either way.
	/// </summary>
	public override void Finish()
	{
		if (isEditMode)
		{
			if (CheckIfUnsavedDataExists())
			{
				MessageBoxResult messageBoxResult = MessageBox.Show(Localizer.GetTranslation("SaveChanges_message"), Localizer.GetTranslation("RemovePlantFamilySymbol_messageHeader"), MessageBoxButton.YesNo);
				if (messageBoxResult == MessageBoxResult.Yes)
				{
					DisableFormInvoke();
					SaveBeforeExit();
					EnableFormInvoke();
				}
			}
		}
		RequestCloseInvoke();
	}

	/// <summary>
	/// Hands the current selection, which may be null, to the preview service as the window closes.
	/// </summary>
	public override void Closing()
	{
		_previewService.SavePreviewToTemp(SelectedFamilySymbol);
	}
}
