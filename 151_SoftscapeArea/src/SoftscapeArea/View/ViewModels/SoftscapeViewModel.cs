/*
 * Backs a WPF form for defining softscape planting areas. It loads floor and toposolid types,
 * planting family types, planting groups and saved form settings from the Revit document and
 * exposes them as bindable properties. Its commands do not edit the model: each one dispatches a
 * CommandId through RevitEventBridge. Three mode flags (interaction blocked, sketch edit, edit
 * vertices) are set by the Block/Unblock methods, decide which commands may run, and re-raise
 * CanExecuteChanged when they change. Undo and redo lists mirror UndoHistory through a
 * subscription made in the constructor, which Cleanup removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using EnvironmentTextBox;
using Microsoft.Win32;
using Newtonsoft.Json;
using SoftscapeArea.Entities;
using SoftscapeArea.Entities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities; // 106's planting families and groups
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using SoftscapeArea.View.Commands;
using SoftscapeArea.View.Controls;
using SoftscapeArea.View.IViews;
using ViewModelBase = FamilyThumbnail.UI.Base.ViewModelBase; // 040's view model base: PropertyChanged and OnPropertyChanged(name)

namespace SoftscapeArea.View.ViewModels;

public class SoftscapeViewModel : ViewModelBase
{
    /// <summary>
    /// Mirrors of UndoHistory's undo and redo names. They are rebuilt in place by
    /// UnDoStackStateChanged and never replaced, so bindings keep the same instances.
    /// </summary>
    private readonly ObservableCollection<string> undoItems = [];
    private readonly ObservableCollection<string> redoItems = [];
    private readonly ICommand deleteAreaCommand;
    private readonly ICommand drawRegionCommand;
    private readonly ICommand pickAreaCommand;
    private readonly ICommand addVertexCommand;
    private readonly ICommand deleteVertexCommand;
    private readonly ICommand undoCommand;
    private readonly ICommand redoCommand;
    private readonly ICommand undoStepsCommand;
    private readonly ICommand redoStepsCommand;
    private readonly ICommand managePlantingGroupsCommand;
    private readonly ICommand reconcileAreasCommand;
    private readonly ICommand finishCommand;
    private readonly ICommand cancelCommand;
    /// <summary>
    /// Used for every query and storage read or write, and for the unit rounding in the BoundaryGap
    /// setter.
    /// </summary>
    private Autodesk.Revit.DB.Document doc;
    private bool isInteractionBlocked;
    private bool isSketchEditMode;
    private bool isEditVerticesMode;
    private bool isFormDisabled;
    private List<EnvGroupFloor> hostFloors;
    private List<EnvPlantingFamilySymbol> familySymbols;
    private List<DisplayItem<GroupNameLogicType>> nameTypes;
    private List<DisplayItem<PlacingMethod>> typesForPlacingMethod;
    private ObservableCollection<BoundaryStyleItem> boundaryStyles;
    private BoundaryStyleItem? selectedBoundaryStyle;
    private double boundaryGap;
    /// <summary>
    /// Both flags start true, and ResetSelections sets them back to true; ApplySnapshot and
    /// LoadSettings leave them as they are.
    /// </summary>
    private bool isInnerArea = true;
    private bool alignWithAdjacent = true;
    private ObservableCollection<EnvPlantingGroup> plantingGroups;
    private EnvPlantingGroup? selectedPlantingGroup;

    /// <summary>
    /// The order matters here. BoundaryStyles must exist before InitializeData, because
    /// InitBoundaryStyle adds to it. The commands are created afterwards, so during initialization
    /// the setters' null-conditional RaiseCanExecuteChanged calls find null fields and do nothing.
    /// </summary>
    public SoftscapeViewModel(Autodesk.Revit.DB.Document doc)
    {
        this.doc = doc;
        this.BoundaryStyles = [];
        this.PlantingGroups = [];
        #region Init
        this.InitializeData();
        this.undoCommand = new RelayCommand(this.UndoLastCommand, this.CanUndoLastCommand);
        this.redoCommand = new RelayCommand(this.RedoLastCommand, this.CanRedoLastCommand);
        this.undoStepsCommand = new RelayCommand(this.UndoMultipleSteps, this.CanUndoLastCommand);
        this.redoStepsCommand = new RelayCommand(this.RedoMultipleSteps, this.CanRedoLastCommand);
        // The subscription keeps the undo panel in step with later history changes. The direct
        // call that follows fills it with the state that already exists, which the subscription
        // would not report.
        UndoHistory.Subscribe(this.UnDoStackStateChanged);
        this.UnDoStackStateChanged();
        #endregion
        this.drawRegionCommand = new RelayCommand(_ => this.DrawRegions(), this.CanDrawRegions);
        this.pickAreaCommand = new RelayCommand(_ => this.PickArea(), this.CanPickArea);
        this.deleteAreaCommand = new RelayCommand(_ => this.DeleteArea(), this.CanDeleteArea);
        this.addVertexCommand = new RelayCommand(_ => this.AddVertex(), this.CanAddVertex);
        this.deleteVertexCommand = new RelayCommand(_ => this.DeleteVertex(), this.CanDeleteVertex);
        // These four commands are built without a can-execute predicate, so the mode flags do not
        // affect them.
        this.finishCommand = new RelayCommand(_ => this.Finish(), null);
        this.cancelCommand = new RelayCommand(_ => this.Cancel(), null);
        this.managePlantingGroupsCommand = new RelayCommand(_ => this.ManagePlantingGroups(), null);
        this.reconcileAreasCommand = new RelayCommand(_ => this.ReconcileAreas(), null);
    }
    #region Interface


    public ICommand DeleteAreaCommand => this.deleteAreaCommand;
    public ICommand DrawRegionCommand => this.drawRegionCommand;
    public ICommand PickAreaCommand => this.pickAreaCommand;
    public ICommand AddVertexCommand => this.addVertexCommand;
    public ICommand DeleteVertexCommand => this.deleteVertexCommand;
    public ICommand FinishCommand => this.finishCommand;
    public ICommand CancelCommand => this.cancelCommand;

    public ICommand ManagePlantingGroupsCommand => this.managePlantingGroupsCommand;
    public ICommand ReconcileAreasCommand => this.reconcileAreasCommand;
    public ICommand UndoCommand => this.undoCommand;
    public ICommand RedoCommand => this.redoCommand;
    public ICommand UndoStepsCommand => this.undoStepsCommand;
    public ICommand RedoStepsCommand => this.redoStepsCommand;
    /// <summary>
    /// Undo and redo are switched off while vertices are being edited, even when history exists.
    /// The IsEditVerticesMode setter re-raises both of these properties for that reason.
    /// </summary>
    public bool IsUndoEnabled => !this.IsEditVerticesMode && UndoHistory.CanUndo();
    public bool IsRedoEnabled => !this.IsEditVerticesMode && UndoHistory.CanRedo();
    public ObservableCollection<string> UndoItems => this.undoItems;
    public ObservableCollection<string> RedoItems => this.redoItems;
    #endregion Interface
    public Autodesk.Revit.DB.Document Doc
    {
        get => this.doc;
        set
        {
            this.doc = value;
            OnPropertyChanged(nameof(this.Doc));
        }
    }
    /// <summary>
    /// Only InitPlacingMethod fills this list, and it writes the backing field directly, so this
    /// private setter is not used and no change notice is raised.
    /// </summary>
    public List<DisplayItem<PlacingMethod>> ListForPlacingMethod
    {
        get => this.typesForPlacingMethod;
        private set
        {
            this.typesForPlacingMethod = value;
            OnPropertyChanged(nameof(ListForPlacingMethod));
        }
    }

    public bool IsFormDisabled
    {
        get => this.isFormDisabled;
        set
        {
            this.isFormDisabled = value;
            OnPropertyChanged(nameof(this.IsFormDisabled));
        }
    }

    /// <summary>
    /// Unlike IsSketchEditMode, this setter has no equality check. Every assignment notifies and
    /// refreshes all five area and vertex commands, whose can-execute checks all read this flag.
    /// </summary>
    public bool IsInteractionBlocked
    {
        get => this.isInteractionBlocked;
        set
        {
            this.isInteractionBlocked = value;
            OnPropertyChanged(nameof(this.IsInteractionBlocked));
            (this.DrawRegionCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.PickAreaCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.DeleteAreaCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.AddVertexCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.DeleteVertexCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Setting the same value returns early without notifying. Otherwise it refreshes the same five
    /// commands, because draw and pick need this flag off while delete area, add vertex and delete
    /// vertex need it on.
    /// </summary>
    public bool IsSketchEditMode
    {
        get => this.isSketchEditMode;
        set
        {
            if (this.isSketchEditMode == value)
            {
                return;
            }

            this.isSketchEditMode = value;
            OnPropertyChanged(nameof(this.IsSketchEditMode));
            (this.DrawRegionCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.PickAreaCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.DeleteAreaCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.AddVertexCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (this.DeleteVertexCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
    }

    public bool IsNotEditVerticesMode => !this.IsEditVerticesMode;
    /// <summary>
    /// Besides the flag itself, this notifies its inverse and the two undo/redo enablers, since
    /// each of them is computed from it. Only AddVertexCommand is refreshed here.
    /// </summary>
    public bool IsEditVerticesMode
    {
        get => this.isEditVerticesMode;
        set
        {
            if (this.isEditVerticesMode == value)
            {
                return;
            }
            this.isEditVerticesMode = value;
            OnPropertyChanged(nameof(this.IsEditVerticesMode));
            OnPropertyChanged(nameof(this.IsNotEditVerticesMode));
            OnPropertyChanged(nameof(this.IsUndoEnabled));
            OnPropertyChanged(nameof(this.IsRedoEnabled));
            (this.AddVertexCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
    }
    public bool IsInnerArea
    {
        get => this.isInnerArea;
        set
        {
            this.isInnerArea = value;
            OnPropertyChanged(nameof(this.IsInnerArea));
        }
    }

    public bool AlignWithAdjacent
    {
        get => this.alignWithAdjacent;
        set
        {
            this.alignWithAdjacent = value;
            OnPropertyChanged(nameof(this.AlignWithAdjacent));
        }
    }

    public ObservableCollection<BoundaryStyleItem> BoundaryStyles
    {
        get => this.boundaryStyles;
        set
        {
            this.boundaryStyles = value;
            OnPropertyChanged(nameof(this.BoundaryStyles));
        }
    }
    /// <summary>
    /// PickAreaCommand and IsMixSelectionAllowed both read the selected style, so both are
    /// refreshed whenever it is set.
    /// </summary>
    public BoundaryStyleItem? SelectedBoundaryStyle
    {
        get => this.selectedBoundaryStyle;
        set
        {
            this.selectedBoundaryStyle = value;
            OnPropertyChanged(nameof(this.SelectedBoundaryStyle));
            (this.PickAreaCommand as RelayCommand)?.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(this.IsMixSelectionAllowed));
        }
    }

    public bool IsMixSelectionAllowed
    {
        // This is false only when the selected style is Opening. A null selection compares unequal
        // to Opening, so it counts as allowed.
        get => this.SelectedBoundaryStyle?.BoundaryName.RealName != BoundaryStyleType.Opening;
    }
    public double BoundaryGap
    {
        get => this.boundaryGap;
        set
        {
            // do nothing if the value is the same as the current value
            if (Math.Abs(this.boundaryGap - value) < 1e-06)
            {
                return;
            }

            // Values that differ by more than 1e-06 but match once rounded against the document's
            // units are also ignored. In that case neither the stored value nor the binding
            // changes.
            if (CompoundStructureHelper.MatchesRoundedUnits(value, this.boundaryGap, this.doc))
            {
                return;
            }

            this.boundaryGap = value;
            OnPropertyChanged(nameof(this.BoundaryGap));
        }
    }

    public ObservableCollection<EnvPlantingGroup> PlantingGroups
    {
        get => this.plantingGroups;
        set
        {
            this.plantingGroups = value;
            OnPropertyChanged(nameof(PlantingGroups));
        }
    }
    public EnvPlantingGroup? SelectedPlantingGroup
    {
        get => this.selectedPlantingGroup;
        set
        {
            this.selectedPlantingGroup = value;
            OnPropertyChanged(nameof(this.SelectedPlantingGroup));
        }
    }


    /// <summary>
    /// Steps run in order. The planting groups must be loaded before LoadSettings, which picks a
    /// group from them by Guid. Setting BoundaryGap to 0 while the field is already 0 returns early
    /// and raises nothing.
    /// </summary>
    private void InitializeData()
    {
        this.InitFloors();
        this.InitFamilies();
        this.InitGroupNames();
        this.InitPlacingMethod();
        this.InitBoundaryStyle();
        this.LoadPlantingGroups();
        this.BoundaryGap = 0;
        this.LoadSettings();
    }

    private void LoadPlantingGroups()
    {
        // The collection is emptied before reading. On the two early returns that follow it stays
        // empty, and SelectedPlantingGroup is not touched.
        this.PlantingGroups = [];
        var value = SchemaStorage.ReadDocumentValue(this.doc, SettingsSerializer.SchemaPlantingGroups);
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        // The stored value is a JSON list of GroupDefinition. A null or empty result stops here.
        var plantingGroups = JsonConvert.DeserializeObject<List<GroupDefinition>>(value);
        if (!CollectionChecks.HasItems(plantingGroups))
        {
            return;
        }
        // Each definition is rebuilt against the document. Groups whose IsValid is false are
        // dropped, and if every group is dropped the selection below becomes null.
        var convertedPlantingGroups = plantingGroups.Select(group => PlantingGroupBuilder.BuildPlantingGroupFromInput(this.doc, group).GetPlantingGroup());
        this.PlantingGroups = new ObservableCollection<EnvPlantingGroup>(convertedPlantingGroups.Where(g => g.IsValid));

        this.SelectedPlantingGroup = this.PlantingGroups.FirstOrDefault();
    }



    private void InitFloors()
    {
        this.hostFloors = [];
        List<HostObjAttributes> types = [];
        // Floor types are kept only if IsValidType is true, while every toposolid type is kept.
        // Both types derive from HostObjAttributes, which lets them share one list.
        var floorTypes = new FilteredElementCollector(doc).OfClass(typeof(FloorType)).Cast<FloorType>().Where(x => x.IsValidType);
        types.AddRange(floorTypes);
        var toposolidTypes = new FilteredElementCollector(doc).OfClass(typeof(ToposolidType)).Cast<ToposolidType>();
        types.AddRange(toposolidTypes);
        foreach (var x in types)
        {
            this.hostFloors.Add(new EnvGroupFloor
            {
                Id = x.Id,
                Name = x.Name,
                BuiltInCategoryName = x.Category.BuiltInCategory
            });
        }

        // The combined list is sorted by name, so floor and toposolid types are interleaved
        // alphabetically rather than grouped by kind.
        this.hostFloors = this.hostFloors.OrderBy(f => f.Name).ToList();
    }

    private void InitFamilies()
    {
        this.familySymbols = [];
        // This collects every element type in the Planting category and wraps each one in an
        // EnvPlantingFamilySymbol.
        var plantingTypes = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Planting).WhereElementIsElementType().Cast<FamilySymbol>();
        foreach (var symbol in plantingTypes)
        {
            EnvPlantingFamilySymbol envSymbol = new(symbol);
            this.familySymbols.Add(envSymbol);
        }
    }

    private void InitGroupNames()
    {
        // There are four fixed choices. Each pairs a localized label with the GroupNameLogicType
        // value that is actually used.
        this.nameTypes = new List<DisplayItem<GroupNameLogicType>>
        {
            new() { DisplayName = Localizer.Translate("TopOfFinishLine"), RealName = GroupNameLogicType.FinishTop },
            new() { DisplayName = Localizer.Translate("BotOfFinishLine"), RealName = GroupNameLogicType.FinishBot },
            new() { DisplayName = Localizer.Translate("TopOfCore"), RealName = GroupNameLogicType.CoreTop },
            new() { DisplayName = Localizer.Translate("BotOfCore"), RealName = GroupNameLogicType.CoreBot },
        };
    }

    private void InitPlacingMethod()
    {
        // There are three fixed grid choices, each a localized label paired with its PlacingMethod
        // value.
        this.typesForPlacingMethod = new List<DisplayItem<PlacingMethod>>
        {
            new() { DisplayName = Localizer.Translate("DenseGrid"), RealName = PlacingMethod.Dense},
            new() { DisplayName = Localizer.Translate("TriangularGrid"), RealName = PlacingMethod.Triangular},
            new() { DisplayName = Localizer.Translate("RectangularGrid"), RealName = PlacingMethod.Rectangular},
        };
    }

    /// <summary>
    /// The four styles are added in a fixed order. The first, Sketch (None), is the default that
    /// ResetSelections and the ApplySnapshot fallbacks rely on, and it is the option that
    /// OnPlaceOnHostStarted disables.
    /// </summary>
    private void InitBoundaryStyle()
    {
        this.BoundaryStyles.Add(
            new BoundaryStyleItem
            {
                BoundaryName = new DisplayItem<BoundaryStyleType> { DisplayName = Localizer.Translate("Sketch"), RealName = BoundaryStyleType.None },
                BoundaryImage = IconProvider.GetIcon("None")
            });
        this.BoundaryStyles.Add(new BoundaryStyleItem
        {
            BoundaryName = new DisplayItem<BoundaryStyleType> { DisplayName = Localizer.Translate("Cloud"), RealName = BoundaryStyleType.Cloud },
            BoundaryImage = IconProvider.GetIcon("Cloud")
        });
        this.BoundaryStyles.Add(new BoundaryStyleItem
        {
            BoundaryName = new DisplayItem<BoundaryStyleType> { DisplayName = Localizer.Translate("ReverseCloud"), RealName = BoundaryStyleType.ReverseCloud },
            BoundaryImage = IconProvider.GetIcon("ReverseCloud")
        });
        this.BoundaryStyles.Add(new BoundaryStyleItem
        {
            BoundaryName = new DisplayItem<BoundaryStyleType> { DisplayName = Localizer.Translate("Slot"), RealName = BoundaryStyleType.Opening },
            BoundaryImage = IconProvider.GetIcon("Opening")
        });
        this.SelectedBoundaryStyle = this.BoundaryStyles.FirstOrDefault();
    }
    /// <summary>
    /// Re-reads the groups from document storage, replacing the collection and selecting its first
    /// group.
    /// </summary>
    internal void RefreshPlantingGroups()
    {
        this.LoadPlantingGroups();
    }

    /// <summary>
    /// Returns the form to its defaults: the first group, the Sketch style, a zero gap and both
    /// flags true.
    /// </summary>
    internal void ResetSelections()
    {

        this.SelectedPlantingGroup = this.PlantingGroups.FirstOrDefault();
        this.SelectedBoundaryStyle = this.BoundaryStyles.FirstOrDefault();
        this.BoundaryGap = 0;
        this.IsInnerArea = true;
        this.AlignWithAdjacent = true;
    }

    /// <summary>
    /// A null snapshot means the defaults. Otherwise the group is matched by GuidValue and the
    /// style by its real name, and the first entry is used when no match is found. For example, a
    /// snapshot naming a group that has since been deleted selects the first group. The gap goes
    /// through the BoundaryGap setter and its rounding check.
    /// </summary>
    internal void ApplySnapshot(EnvPlantingSettings? snapshot)
    {
        if (snapshot == null)
        {
            this.ResetSelections();
            return;
        }

        this.SelectedPlantingGroup = this.PlantingGroups.FirstOrDefault(g => g.GuidValue == snapshot.GetPlantingGroup()?.GuidValue);
        if (this.SelectedPlantingGroup == null)
        {
            this.SelectedPlantingGroup = this.PlantingGroups.FirstOrDefault();
        }
        this.SelectedBoundaryStyle = this.BoundaryStyles.FirstOrDefault(bs => bs.BoundaryName.RealName == snapshot.GetBoundaryStyle());
        if (this.SelectedBoundaryStyle == null)
        {
            this.SelectedBoundaryStyle = this.BoundaryStyles.FirstOrDefault();
        }
        this.BoundaryGap = snapshot.GetBoundaryGap();
    }

    internal EnvPlantingSettings CaptureSnapshot()
    {
        // Passes Clone() of the selected group rather than the selected instance itself, together
        // with the style's real name and the current gap.
        return new EnvPlantingSettings(this.SelectedPlantingGroup?.Clone(), this.SelectedBoundaryStyle.BoundaryName.RealName, this.BoundaryGap);
    }

    /// <summary>
    /// Nothing is dispatched without a selected planting group; PickArea applies the same guard.
    /// </summary>
    private void DrawRegions()
    {
        if (this.SelectedPlantingGroup == null)
        {
            return;
        }

        RevitEventBridge.DispatchRequest(CommandId.DrawRegions);
    }

    private void PickArea()
    {
        if (this.SelectedPlantingGroup == null)
        {
            return;
        }

        RevitEventBridge.DispatchRequest(CommandId.PickArea);
    }

    private void DeleteArea()
    {
        RevitEventBridge.DispatchRequest(CommandId.DeleteArea);
    }

    private void AddVertex()
    {
        RevitEventBridge.DispatchRequest(CommandId.AddVertex);
    }

    private void DeleteVertex()
    {
        RevitEventBridge.DispatchRequest(CommandId.DeleteVertex);
    }

    private void ManagePlantingGroups()
    {
        RevitEventBridge.DispatchRequest(CommandId.ManagePlantingGroups);
    }

    private void ReconcileAreas()
    {
        RevitEventBridge.DispatchRequest(CommandId.ReconcileAreas);
    }

    private void Finish()
    {
        RevitEventBridge.DispatchRequest(CommandId.CreateGroupsAndClose);
    }

    private void Cancel()
    {
        RevitEventBridge.DispatchRequest(CommandId.Cancel);
    }

    /// <summary>
    /// Resets the undo/redo stack panel (updates UndoItems and RedoItems lists).
    /// </summary>
    private void UnDoStackStateChanged()
    {
        undoItems.Clear();
        UndoHistory.GetUndoNames().ToList().ForEach(this.UndoStateAdd);
        redoItems.Clear();
        UndoHistory.GetRedoNames().ToList().ForEach(this.RedoStateAdd);
        OnPropertyChanged(nameof(this.IsUndoEnabled));
        OnPropertyChanged(nameof(this.IsRedoEnabled));
        OnPropertyChanged(nameof(this.UndoItems));
        OnPropertyChanged(nameof(this.RedoItems));
    }

    /// <summary>
    /// The step count defaults to 1 and is replaced only by an int parameter. For example, a
    /// parameter of 3 sets the poll count to 3, while null or a string such as "3" leaves it at 1.
    /// The count is set before the request is dispatched.
    /// </summary>
    private void UndoStackStateChangedInvoke(CommandId command, object? parameter)
    {
        var step = 1;
        if (parameter is int commandInt)
        {
            step = commandInt;
        }
        AppConfig.SetPollCount(step);
        RevitEventBridge.DispatchRequest(command);
    }

    /// <summary>
    /// Stores the selected group's Guid (the default value when no group is selected), the gap and
    /// the style's real name as JSON under the SchemaSketchForm key. LoadSettings reads the same
    /// key.
    /// </summary>
    internal void SaveSettings()
    {
        var jsonData = JsonConvert.SerializeObject(new BoundarySettings()
        {
            MixGuid = this.SelectedPlantingGroup?.GuidValue ?? default,
            BoundaryGap = this.BoundaryGap,
            BoundaryStyle = this.SelectedBoundaryStyle.BoundaryName.RealName
        });
        ExtensibleStorageHelper.WriteDocumentValue(this.doc, SettingsSerializer.SchemaSketchForm, jsonData);
    }

    /// <summary>
    /// Missing or empty data leaves the defaults from InitializeData in place.
    /// </summary>
    private void LoadSettings()
    {
        var jsonData1 = ExtensibleStorageHelper.ReadDocumentValue(this.doc, SettingsSerializer.SchemaSketchForm);

        if (!string.IsNullOrEmpty(jsonData1))
        {
            var settings = JsonConvert.DeserializeObject<BoundarySettings>(jsonData1);
            if (settings != null)
            {
                // The group is matched only when groups exist, falling back to the first one. For
                // example, a saved Guid for a group that is no longer valid selects the first
                // group.
                if (this.PlantingGroups.Any())
                {
                    this.SelectedPlantingGroup = this.PlantingGroups.FirstOrDefault(x => x.GuidValue == settings.MixGuid);
                    if (this.SelectedPlantingGroup == null)
                    {
                        this.SelectedPlantingGroup = this.PlantingGroups.First();
                    }
                }
                // Unlike ApplySnapshot, this style lookup has no fallback to the first entry.
                this.SelectedBoundaryStyle = this.BoundaryStyles.FirstOrDefault(x => x.BoundaryName.RealName == settings.BoundaryStyle);
                this.BoundaryGap = settings.BoundaryGap;
            }
        }
    }

    /// <summary>
    /// Removes the UndoHistory subscription made in the constructor, after which the undo and redo
    /// lists stop updating.
    /// </summary>
    public void Cleanup()
    {
        UndoHistory.Unsubscribe(this.UnDoStackStateChanged);
    }

    public void BlockForDrawingMode()
    {
        this.IsInteractionBlocked = true;
    }

    public void UnblockDrawingMode()
    {
        this.IsInteractionBlocked = false;
    }

    /// <summary>
    /// Blocks interaction and disables the Sketch (None) style while placement on a host runs.
    /// OnPlaceOnHostFinished reverses both steps.
    /// </summary>
    public void OnPlaceOnHostStarted()
    {
        this.IsInteractionBlocked = true;
        var freeFormOption = this.BoundaryStyles.FirstOrDefault(b => b.BoundaryName.RealName == BoundaryStyleType.None);
        if (freeFormOption != null)
        {
            freeFormOption.IsEnabled = false;
        }
    }

    public void OnPlaceOnHostFinished()
    {
        this.IsInteractionBlocked = false;
        var freeFormOption = this.BoundaryStyles.FirstOrDefault(b => b.BoundaryName.RealName == BoundaryStyleType.None);
        if (freeFormOption != null)
        {
            freeFormOption.IsEnabled = true;
        }
    }

    public void BlockForSketchMode()
    {
        this.IsSketchEditMode = true;
    }

    public void UnblockSketchMode()
    {
        this.IsSketchEditMode = false;
    }

    public void BlockForEditVerticesMode()
    {
        this.IsEditVerticesMode = true;
    }

    public void UnblockForEditVerticesMode()
    {
        this.IsEditVerticesMode = false;
    }

    public void OnRequestDisableFormFromChild()
    {
        this.IsFormDisabled = true;
    }

    public void OnRequestEnableFormFromChild()
    {
        this.IsFormDisabled = false;
    }

    #region Implementation of Interface
    ///<summary>
    /// Defines the method that determines whether the command can execute in its current state.
    ///</summary>
    ///
    ///<returns>
    ///true if this command can be executed; otherwise, false.
    ///</returns>
    ///
    ///<param name="parameter">Data used by the command.  
    ///If the command does not require data to be passed, this object can be set to null.
    ///</param>
    private bool CanDrawRegions(object? parameter)
    {
        // Drawing needs interaction unblocked and sketch edit mode off, with no check on the
        // selected style.
        return !this.IsInteractionBlocked && !this.IsSketchEditMode;
    }

    private bool CanPickArea(object? parameter)
    {
        // Picking has the same needs as drawing and is also refused when the Opening style is
        // selected.
        return !this.IsInteractionBlocked && !this.IsSketchEditMode && this.SelectedBoundaryStyle?.BoundaryName.RealName != BoundaryStyleType.Opening;
    }

    private bool CanDeleteArea(object? parameter)
    {
        // The delete-area and both vertex commands share this rule: they run only inside sketch
        // edit mode and while interaction is unblocked. For example, with sketch edit on and
        // nothing blocked, these are enabled while draw and pick are disabled.
        return !this.IsInteractionBlocked && this.IsSketchEditMode;
    }

    private bool CanAddVertex(object? parameter)
    {
        return !this.IsInteractionBlocked && this.IsSketchEditMode;
    }

    private bool CanDeleteVertex(object? parameter)
    {
        return !this.IsInteractionBlocked && this.IsSketchEditMode;
    }

    /// <summary>
    /// Delegates to IsUndoEnabled, so undo is refused in edit-vertices mode.
    /// </summary>
    private bool CanUndoLastCommand(object? parameter)
    {
        return this.IsUndoEnabled;
    }
    #region MultipleUndo

    private void UndoLastCommand(object? parameter)
    {
        this.UndoStackStateChangedInvoke(CommandId.Undo, parameter);
    }

    private void RedoLastCommand(object? parameter)
    {
        this.UndoStackStateChangedInvoke(CommandId.Redo, parameter);
    }

    /// <summary>
    /// Uses the same path as UndoLastCommand. The number of steps comes only from the command
    /// parameter.
    /// </summary>
    private void UndoMultipleSteps(object? parameter)
    {
        this.UndoStackStateChangedInvoke(CommandId.Undo, parameter);
    }

    private void RedoMultipleSteps(object? parameter)
    {
        this.UndoStackStateChangedInvoke(CommandId.Redo, parameter);
    }

    /// <summary>
    /// Delegates to IsRedoEnabled, which is false in edit-vertices mode.
    /// </summary>
    private bool CanRedoLastCommand(object? parameter)
    {
        return this.IsRedoEnabled;
    }
    #endregion
    #endregion
    private void UndoStateAdd(string task)
    {
        this.undoItems.Add(task);
    }
    private void RedoStateAdd(string task)
    {
        this.redoItems.Add(task);
    }
}
