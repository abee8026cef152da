/*
 * Holds the bindable settings for scattering family instances over an area of a Revit document,
 * for a WPF panel. Most setters for placement values set IsProfileSettingsChanged, and that setter
 * copies its value into IsCalculatePreviewEnabled, so an edit makes preview calculation available
 * again. Planting group state flows in a chain: SelectedScatterItem clears PlantingGroupGuid, that
 * setter resolves PlantingGroup, and PlantingGroup picks PlacementMethod and locks or unlocks the
 * grid controls. While the method is Dense, several setters recompute DenseNumberOfElements from
 * the document. The constructor stores the document, publishes the instance in the static Current,
 * and then hands the optional placement options to HandleTreeReference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using DisperseElementsNew.MVVM;
using EnvironmentTextBox;

internal sealed partial class ProfileSettingsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Every constructor call overwrites this, so it always points at the most recently constructed
    /// instance.
    /// </summary>
    public static ProfileSettingsViewModel Current;

    public bool isInitialized = true;

    private bool areMainControlsEnabled = false;

    private string mainText = LocalizationStrings.ajk("Settings");

    private SolidColorBrush mainTextColor = new SolidColorBrush(Colors.Red);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ObservableCollection<FamilySymbolItem> families = new ObservableCollection<FamilySymbolItem>();

    private bool isFirstSelection = true;

    private bool isRandomRotation = false;

    private double rotationAngle = 0.0;

    private double offsetFromBoundary = 0.0;

    private bool isPlacementMethodComboboxEnabled = true;

    private PlacementType placementMethod = PlacementType.Rectangular;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ObservableCollection<PlacementOption> placementMethods = new ObservableCollection<PlacementOption>
    {
        new PlacementOption(LocalizationStrings.ajk("Rectangular"), PlacementType.Rectangular, true),
        new PlacementOption(LocalizationStrings.ajk("Triangular"), PlacementType.Triangular, true),
        new PlacementOption(LocalizationStrings.ajk("Dense"), PlacementType.Dense, true),
        new PlacementOption(LocalizationStrings.ajk("Random"), PlacementType.Random, true)
    };

    /// <summary>
    /// Lower bound used when PlacementMethod copies a planting group's GridSize into the grid
    /// fields. For example, a GridSize of 0.005 becomes 0.01.
    /// </summary>
    private double minGridSize = 0.01;

    /// <summary>
    /// Defaults to one metre expressed in feet, which are Revit's internal length units. GridWidth
    /// uses the same default.
    /// </summary>
    private double gridLength = UnitConstants.MetreToFoot;

    private double gridWidth = UnitConstants.MetreToFoot;

    private bool isGridLengthWidthEnabled = true;

    private bool isOffsetFromBoundaryEnabled = true;

    private bool isWidthAndLengthSame = false;

    /// <summary>
    /// Holds the raw text typed by the user. Only text that parses as an integer reaches
    /// RandomNumberOfElements.
    /// </summary>
    private string randomNumberOfElementsString = "RandomNumberOfElements";

    /// <summary>
    /// Upper clamp for RandomNumberOfElements. The lower clamp of 1 is written inline in that
    /// setter.
    /// </summary>
    private int maxRandomNumberOfElements = 15000;

    private int randomNumberOfElements = 100;

    /// <summary>
    /// Zero means no count has been computed yet. The IsProfileSettingsChanged setter recomputes
    /// the count in Dense mode only while this is 0.
    /// </summary>
    private int denseNumberOfElements = 0;

    /// <summary>
    /// Floor applied by the NoOverlap setter, so the spacing never drops to zero or below.
    /// </summary>
    private double minNoOverlap = 0.001;

    private double noOverlap = UnitConstants.MetreToFoot;

    /// <summary>
    /// Together with maxAngle this limits GridRotation to -π/2 to π/2 radians, which is -90° to
    /// 90°.
    /// </summary>
    private double minAngle = Math.PI / -2.0;

    private double maxAngle = Math.PI / 2.0;

    private double gridRotation = 0.0;

    private int randomizing = 0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ObservableCollection<LevelItem> levelElements = new ObservableCollection<LevelItem>();

    private double offsetFromLevel = 0.0;

    private bool createAssembly = true;

    private bool isFindMyHostEnabled = false;

    private bool isFindMyHost = false;

    private bool isOkEnabled = false;

    private bool isCalculatePreviewEnabled = false;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<ElementId> relatedElementsIds = new List<ElementId>();

    private List<Reference> hostReferences = new List<Reference>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<MultipleFamiliesElement> multipleFamiliesItems = new List<MultipleFamiliesElement>();

    /// <summary>
    /// Never null, because the PlantingGroupGuid setter turns null into an empty string.
    /// </summary>
    private string plantingGroupGuid = string.Empty;

    private bool automaticallyUpdateByPlantingGroup = false;

    /// <summary>
    /// Mirrored into IsCalculatePreviewEnabled whenever the property is set.
    /// </summary>
    private bool isProfileSettingsChanged = false;

    /// <summary>
    /// This flag and the two level flags below can enable OK only in edit-group mode, and only once
    /// isLoaded is true.
    /// </summary>
    private bool isCreateAssemblyValueChanged = false;

    private bool isLevelElementChanged = false;

    private bool isLevelOffsetChanged = false;

    public GraphicOverrideApplier settingsHost = null;

    public bool isHostDirty = false;

    private bool isHistoryNavigationEnabled = false;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ObservableCollection<HistoryItem> previewHistory = new ObservableCollection<HistoryItem>();

    /// <summary>
    /// Until this is true, edits to CreateAssembly, SelectedLevelElement and OffsetFromLevel do not
    /// raise their specific change flags. Values assigned while the panel is being filled therefore
    /// do not enable OK.
    /// </summary>
    public bool isLoaded = false;

    private bool isFirstActivation = true;

    private UIDocument uiDocument;

    private Document document;

    private Visibility mainTextVisibility;

    private FamilySymbolItem selectedScatterItem;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RelayCommandWithResult isValidGridValueCommand;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RelayCommandWithResult isValidNoOverlapValueCommand;

    private LevelItem selectedLevelElement;

    private UserControl areaSelectionPanel;

    private PlacementSettingsData plantingGroup;

    private Element pickOnScreenElement;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RelayCommand pickOnScreenCommand;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RelayCommand multipleFamiliesCommand;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RelayCommand calculatePreviewCommand;

    /// <summary>
    /// Used by SelectedHistoryElement to recompute a preview for a chosen history entry. The ?.
    /// call skips that step while this is null.
    /// </summary>
    internal PreviewController previewController;

    private HistoryItem selectedHistoryElement;

    public event PropertyChangedEventHandler PropertyChanged;

    public Document RevitDocument
    {
        get { return this.document; }
        set { this.document = value; OnPropertyChanged("RevitDocument"); }
    }

    public bool AreMainControlsEnabled
    {
        get { return this.areMainControlsEnabled; }
        set { this.areMainControlsEnabled = value; OnPropertyChanged("AreMainControlsEnabled"); }
    }

    public string MainText
    {
        get { return this.mainText; }
        set { this.mainText = value; OnPropertyChanged("MainText"); }
    }

    public Visibility MainTextVisibility
    {
        get { return this.mainTextVisibility; }
        set { this.mainTextVisibility = value; OnPropertyChanged("MainTextVisibility"); }
    }

    public SolidColorBrush MainTextColor
    {
        get { return this.mainTextColor; }
        set { this.mainTextColor = value; OnPropertyChanged("MainTextColor"); }
    }

    public FamilySymbolItem SelectedScatterItem
    {
        get { return this.selectedScatterItem; }
        set
        {
            // Any assignment marks the settings changed, even re-selecting the same item, because
            // there is no equality check here.
            this.selectedScatterItem = value;
            this.IsProfileSettingsChanged = true;
            // A null item or a single-family item clears the planting group state. Setting
            // PlantingGroupGuid to empty reassigns PlantingGroup through its setter, and the
            // explicit null assignment then resets PlacementMethod to Rectangular and unlocks the
            // grid controls.
            if (!(value?.IsMultipleFamilies ?? false))
            {
                this.PlantingGroupGuid = string.Empty;
                this.PlantingGroup = null;
                this.AutomaticallyUpdateByPlantingGroup = false;
                if (value?.Element?.IsValidObject ?? false)
                {
                    // The spacing is replaced from a value computed for the chosen family symbol.
                    // The NoOverlap setter still floors it at minNoOverlap.
                    this.NoOverlap = ElementValidator.awg(value.Element as FamilySymbol);
                }
            }

            OnPropertyChanged("SelectedScatterItem");
        }
    }

    public ObservableCollection<FamilySymbolItem> Families
    {
        get { return this.families; }
        set { this.families = value; }
    }

    public bool IsRandomRotation
    {
        get { return this.isRandomRotation; }
        set
        {
            // The early return on an equal value keeps a binding write-back of the same value from
            // marking the settings changed. Most value setters below use the same guard.
            if (value.Equals(isRandomRotation)) return;
            this.isRandomRotation = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("IsRandomRotation");
        }
    }

    public double RotationAngle
    {
        get { return this.rotationAngle; }
        set
        {
            if (value.Equals(rotationAngle)) return;
            this.rotationAngle = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("RotationAngle");
        }
    }

    public double OffsetFromBoundary
    {
        get { return this.offsetFromBoundary; }
        set
        {
            if (value.Equals(offsetFromBoundary)) return;
            this.offsetFromBoundary = value;
            this.IsProfileSettingsChanged = true;

            // In Dense mode the estimated count depends on the boundary offset, so it is
            // recomputed here. The count changes only when aes reports success, and otherwise
            // keeps its previous value.
            if (this.PlacementMethod.Equals(PlacementType.Dense))
            {
                if (this.aes(this.document, out PlacementOptions hostReferenceElement, false))
                {
                    this.DenseNumberOfElements = PolygonHelper.va(this.document, hostReferenceElement);
                }
            }

            OnPropertyChanged("OffsetFromBoundary");
        }
    }

    public bool IsPlacementMethodComboboxEnabled
    {
        get { return this.isPlacementMethodComboboxEnabled; }
        set { this.isPlacementMethodComboboxEnabled = value; OnPropertyChanged("IsPlacementMethodComboboxEnabled"); }
    }

    public PlacementType PlacementMethod
    {
        get { return this.placementMethod; }
        set
        {
            // When a planting group has locked the grid fields, both dimensions are forced to the
            // group's GridSize, floored at minGridSize, before the new method is stored. This
            // setter has no equality guard, so assigning the current method still marks the
            // settings changed.
            if (!this.IsGridLengthWidthEnabled && this.PlantingGroup != null)
            {
                this.GridLength = Math.Max(this.PlantingGroup.GridSize, minGridSize);
                this.GridWidth = Math.Max(this.PlantingGroup.GridSize, minGridSize);
            }

            this.placementMethod = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("PlacementMethod");
        }
    }

    public ObservableCollection<PlacementOption> PlacementMethods
    {
        get { return this.placementMethods; }
    }

    public double GridLength
    {
        get { return this.gridLength; }
        set
        {
            if (value.Equals(gridLength)) return;
            this.gridLength = value;
            // Length drives width while the two are linked. Editing GridWidth never writes back to
            // GridLength.
            if (this.IsWidthAndLengthSame)
            {
                this.GridWidth = value;
            }

            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("GridLength");
        }
    }

    public double GridWidth
    {
        get { return this.gridWidth; }
        set
        {
            if (value.Equals(gridWidth)) return;
            this.gridWidth = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("GridWidth");
        }
    }

    public bool IsGridLengthWidthEnabled
    {
        get { return this.isGridLengthWidthEnabled; }
        set { this.isGridLengthWidthEnabled = value; OnPropertyChanged("IsGridLengthWidthEnabled"); }
    }

    public bool IsOffsetFromBoundaryEnabled
    {
        get { return this.isOffsetFromBoundaryEnabled; }
        set { this.isOffsetFromBoundaryEnabled = value; OnPropertyChanged("IsOffsetFromBoundaryEnabled"); }
    }

    public RelayCommandWithResult IsValidGridValueCommand
    {
        get { return this.isValidGridValueCommand; }
        set { this.isValidGridValueCommand = value; }
    }

    public bool IsWidthAndLengthSame
    {
        get { return this.isWidthAndLengthSame; }
        set
        {
            if (value.Equals(isWidthAndLengthSame)) return;
            this.isWidthAndLengthSame = value;
            // Switching the link on copies the current length into the width. Switching it off
            // leaves both values as they are.
            if (value)
            {
                this.GridWidth = this.GridLength;
            }

            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("IsWidthAndLengthSame");
        }
    }

    public string RandomNumberOfElementsString
    {
        get { return this.randomNumberOfElementsString; }
        set
        {
            this.randomNumberOfElementsString = value;
            // Text that does not parse leaves the count unchanged. Numeric text goes through the
            // clamp in RandomNumberOfElements, so "0" gives 1 and "20000" gives 15000. The stored
            // string itself is not rewritten to the clamped value.
            if (int.TryParse(value, out var result))
            {
                this.RandomNumberOfElements = result;
            }

            OnPropertyChanged("RandomNumberOfElementsString");
        }
    }

    public int RandomNumberOfElements
    {
        get { return this.randomNumberOfElements; }
        set
        {
            // The equality check uses the unclamped value. For example, with the count at 15000,
            // assigning 20000 passes the check, is clamped back to 15000, and still marks the
            // settings changed.
            if (value.Equals(randomNumberOfElements)) return;
            if (value < 1)
            {
                value = 1;
            }
            else if (value > maxRandomNumberOfElements)
            {
                value = maxRandomNumberOfElements;
            }

            this.randomNumberOfElements = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("RandomNumberOfElements");
        }
    }

    public int DenseNumberOfElements
    {
        get { return this.denseNumberOfElements; }
        set { this.denseNumberOfElements = value; OnPropertyChanged("DenseNumberOfElements"); }
    }

    public RelayCommandWithResult IsValidNoOverlapValueCommand
    {
        get { return this.isValidNoOverlapValueCommand; }
        set { this.isValidNoOverlapValueCommand = value; }
    }

    public double NoOverlap
    {
        get { return this.noOverlap; }
        set
        {
            if (value.Equals(noOverlap)) return;
            // The comparison uses the raw value and the floor is applied after it. For example,
            // assigning 0 stores 0.001.
            this.noOverlap = Math.Max(value, minNoOverlap);
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("NoOverlap");
        }
    }

    public double MinAngle
    {
        get { return this.minAngle; }
        set { this.minAngle = value; OnPropertyChanged("MinAngle"); }
    }

    public double MaxAngle
    {
        get { return this.maxAngle; }
        set { this.maxAngle = value; OnPropertyChanged("MaxAngle"); }
    }

    public double GridRotation
    {
        get { return this.gridRotation; }
        set
        {
            // Changes smaller than 0.001 radians are ignored. Larger ones are clamped into the
            // MinAngle to MaxAngle range, so 2.0 is stored as π/2 ≈ 1.5708.
            if (Math.Abs(gridRotation - value) < 0.001) return;
            if (value < MinAngle)
            {
                value = MinAngle;
            }
            else if (value > MaxAngle)
            {
                value = MaxAngle;
            }

            this.gridRotation = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("GridRotation");
        }
    }

    public int Randomizing
    {
        get { return this.randomizing; }
        set
        {
            if (value.Equals(randomizing)) return;
            this.randomizing = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("Randomizing");
        }
    }

    public LevelItem SelectedLevelElement
    {
        get { return this.selectedLevelElement; }
        set
        {
            // Find-my-host is offered only when the element from value.ans() is a valid Element.
            // Passing false to IsFindMyHostEnabled also clears IsFindMyHost.
            this.IsFindMyHostEnabled = (value.ans() as Element)?.IsValidObject ?? false;
            this.IsProfileSettingsChanged = true;
            if (this.isLoaded)
            {
                this.IsLevelElementChanged = true;
            }

            // The backing field is assigned only after the updates above. Anything they trigger
            // still reads the previous selection through SelectedLevelElement.
            this.selectedLevelElement = value;
            OnPropertyChanged("SelectedLevelElement");
        }
    }

    public ObservableCollection<LevelItem> LevelElements
    {
        get { return this.levelElements; }
        set { this.levelElements = value; }
    }

    public double OffsetFromLevel
    {
        get { return this.offsetFromLevel; }
        set
        {
            if (value.Equals(offsetFromLevel)) return;
            this.offsetFromLevel = value;
            this.IsProfileSettingsChanged = true;
            if (this.isLoaded)
            {
                this.IsLevelOffsetChanged = true;
            }

            OnPropertyChanged("OffsetFromLevel");
        }
    }

    public bool CreateAssembly
    {
        get { return this.createAssembly; }
        set
        {
            if (value.Equals(createAssembly)) return;
            this.createAssembly = value;
            this.IsProfileSettingsChanged = true;
            if (this.isLoaded)
            {
                this.IsCreateAssemblyValueChanged = true;
            }

            OnPropertyChanged("CreateAssembly");
        }
    }

    public bool IsFindMyHostEnabled
    {
        get { return this.isFindMyHostEnabled; }
        set
        {
            this.isFindMyHostEnabled = value;
            // Disabling the option also switches it off, so IsFindMyHost cannot stay true while
            // the checkbox is unavailable.
            if (!value)
            {
                this.IsFindMyHost = false;
            }

            OnPropertyChanged("IsFindMyHostEnabled");
        }
    }

    public bool IsFindMyHost
    {
        get { return this.isFindMyHost; }
        set
        {
            if (value.Equals(isFindMyHost)) return;
            this.isFindMyHost = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("IsFindMyHost");
        }
    }

    public bool IsOkEnabled
    {
        get { return this.isOkEnabled; }
        set { this.isOkEnabled = value; OnPropertyChanged("IsOkEnabled"); }
    }

    public bool IsCalculatePreviewEnabled
    {
        get { return this.isCalculatePreviewEnabled; }
        set { this.isCalculatePreviewEnabled = value; OnPropertyChanged("IsCalculatePreviewEnabled"); }
    }

    public List<ElementId> RelatedElementsIds
    {
        get { return this.relatedElementsIds; }
        set { this.relatedElementsIds = value; }
    }

    public List<Reference> HostReferences
    {
        get { return this.hostReferences; }
        set
        {
            this.hostReferences = value;
            // Only the first level item flagged IsRoferType is adjusted. If there is none, the
            // block below is skipped, but the change flag and the Dense count update still run.
            var hostLevel = this.LevelElements?.FirstOrDefault(x => x.IsRoferType);
            if (hostLevel != null)
            {
                hostLevel.IsEnabled = this.aes(this.HostReferences);

                // Any exception in this lookup is swallowed, so the fallback selection below still
                // runs.
                try
                {
                    if (value.Any())
                    {
                        var sr = value.FirstOrDefault();
                        if (sr != null)
                        {
                            var element = this.document.GetElement(sr);
                            if (element?.IsValidObject ?? false)
                            {
                                // Only the first reference is examined. If its element passes the
                                // MiscHelpers.aae check, its stable representation is resolved
                                // through ReferenceResolver.jh, and the host item is relabeled,
                                // selected, and enabled only when members are found.
                                if (MiscHelpers.aae(element, ResourceKeys.FourthKey, out string _, out TypeDetails _))
                                {
                                    var reverseUniqueIds = sr.ConvertToStableRepresentation(this.document);
                                    var members = ReferenceResolver.jh(this.document,
                                        new List<string> { reverseUniqueIds });
                                    hostLevel.Name = LocalizationStrings.ajk("findMyHost");
                                    hostLevel.IsEnabled = members.Any();
                                    this.SelectedLevelElement = hostLevel;
                                    // This is assigned after the selection because setting
                                    // SelectedLevelElement can clear IsFindMyHost through
                                    // IsFindMyHostEnabled. Doing it in this order keeps the value
                                    // chosen here.
                                    this.IsFindMyHost = !hostLevel.IsEnabled;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // When the host item ended up disabled and the current selection passes bmy(), the
                // selection falls back to the first item flagged IsLevelType. That may be null if
                // there is no such item.
                if (!hostLevel.IsEnabled && this.SelectedLevelElement.bmy())
                {
                    this.SelectedLevelElement = LevelElements.FirstOrDefault(x => x.IsLevelType);
                }
            }

            this.IsProfileSettingsChanged = true;

            if (this.PlacementMethod.Equals(PlacementType.Dense))
            {
                if (this.aes(this.document, out PlacementOptions hostReferenceElement, false))
                {
                    this.DenseNumberOfElements = PolygonHelper.va(this.document, hostReferenceElement);
                }
            }
        }
    }

    public UserControl AreaSelectionPanel
    {
        get { return this.areaSelectionPanel; }
        set { this.areaSelectionPanel = value; OnPropertyChanged("AreaSelectionPanel"); }
    }

    public List<MultipleFamiliesElement> MultipleFamiliesItems
    {
        get { return this.multipleFamiliesItems; }
        set { this.multipleFamiliesItems = value; }
    }

    public PlacementSettingsData PlantingGroup
    {
        get { return this.plantingGroup; }
        set
        {
            this.plantingGroup = value;
            OnPropertyChanged("PlantingGroup");
            // Without a group, the method resets to Rectangular. With a group, the group's stored
            // placing method is used, and Rectangular is the fallback if converting that value
            // throws.
            if (value == null)
            {
                this.PlacementMethod = PlacementType.Rectangular;
            }
            else
            {
                try
                {
                    this.PlacementMethod = (PlacementType)value.PlacingMethod;
                }
                catch
                {
                    this.PlacementMethod = PlacementType.Rectangular;
                }

                if (this.PlacementMethod.Equals(PlacementType.Dense))
                {
                    if (this.aes(this.document, out PlacementOptions hostReferenceElement, false))
                    {
                        this.DenseNumberOfElements = PolygonHelper.va(this.document, hostReferenceElement);
                    }
                }
            }

            // These lines run after PlacementMethod has been assigned above, so that assignment
            // still sees the grid-enabled state from before this call. The method and grid fields
            // can be edited only when there is no group, while the boundary offset is always
            // editable.
            this.IsPlacementMethodComboboxEnabled = value == null;
            this.IsGridLengthWidthEnabled = value == null;
            this.IsOffsetFromBoundaryEnabled = true;
        }
    }

    public string PlantingGroupGuid
    {
        get { return this.plantingGroupGuid; }
        // The raw value, not the coerced one, is passed to MiscHelpers.aae. PlantingGroup is
        // reassigned on every set, even for an unchanged guid.
        set { this.plantingGroupGuid = value ?? string.Empty; this.PlantingGroup = MiscHelpers.aae(this.document, value); OnPropertyChanged("PlantingGroupGuid"); }
    }

    public bool AutomaticallyUpdateByPlantingGroup
    {
        get { return this.automaticallyUpdateByPlantingGroup; }
        set { this.automaticallyUpdateByPlantingGroup = value; OnPropertyChanged("AutomaticallyUpdateByPlantingGroup"); }
    }

    public Element PickOnScreenElement
    {
        get { return this.pickOnScreenElement; }
        set
        {
            this.pickOnScreenElement = value;
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("PickOnScreenElement");
        }
    }

    public bool IsProfileSettingsChanged
    {
        get { return this.isProfileSettingsChanged; }
        set
        {
            // In Dense mode a count of 0 is filled in here on the first change. A later call to
            // IsProfileSettingsChanged leaves a non-zero count alone.
            if (this.PlacementMethod.Equals(PlacementType.Dense) &&
                this.DenseNumberOfElements.Equals(0))
            {
                if (this.aes(this.document, out PlacementOptions hostReferenceElement, false))
                {
                    this.DenseNumberOfElements = PolygonHelper.va(this.document, hostReferenceElement);
                }
            }

            // Setting false, as happens after a successful history preview, also disables the
            // calculate-preview command.
            this.IsCalculatePreviewEnabled = value;
            this.isProfileSettingsChanged = value;
            OnPropertyChanged("IsProfileSettingsChanged");
        }
    }

    public bool IsCreateAssemblyValueChanged
    {
        get { return this.isCreateAssemblyValueChanged; }
        set
        {
            this.isCreateAssemblyValueChanged = value;
            // Only a true value in edit-group mode enables OK. Setting false never disables it
            // again. The two level flags below follow the same rule.
            if (value && AppState.awa.Equals(UIAreaScatterModes.EditGroupMode))
            {
                this.IsOkEnabled = true;
            }

            OnPropertyChanged("IsCreateAssemblyValueChanged");
        }
    }

    public bool IsLevelElementChanged
    {
        get { return this.isLevelElementChanged; }
        set
        {
            this.isLevelElementChanged = value;
            if (value && AppState.awa.Equals(UIAreaScatterModes.EditGroupMode))
            {
                this.IsOkEnabled = true;
            }

            OnPropertyChanged("IsLevelElementChanged");
        }
    }

    public bool IsLevelOffsetChanged
    {
        get { return this.isLevelOffsetChanged; }
        set
        {
            this.isLevelOffsetChanged = value;
            if (value && AppState.awa.Equals(UIAreaScatterModes.EditGroupMode))
            {
                this.IsOkEnabled = true;
            }

            OnPropertyChanged("IsLevelOffsetChanged");
        }
    }

    public RelayCommand PickOnScreenCommand
    {
        get { return this.pickOnScreenCommand; }
        set { this.pickOnScreenCommand = value; }
    }

    public RelayCommand MultipleFamiliesCommand
    {
        get { return this.multipleFamiliesCommand; }
        set { this.multipleFamiliesCommand = value; }
    }

    public RelayCommand CalculatePreviewCommand
    {
        get { return this.calculatePreviewCommand; }
        set { this.calculatePreviewCommand = value; }
    }

    public HistoryItem SelectedHistoryElement
    {
        get { return this.selectedHistoryElement; }
        set
        {
            this.selectedHistoryElement = value;
            // History entries are applied only while navigation is enabled. Otherwise selecting an
            // entry only stores it and marks the settings changed.
            if (this.isHistoryNavigationEnabled)
            {
                try
                {
                    // AppState.avz is disabled for the duration of the work. The finally block
                    // re-enables it on every exit path, including the early returns and swallowed
                    // exceptions.
                    AppState.avz?.Disable();
                    this.ApplyHistoryData(value?.Data);
                    // If the placement options cannot be obtained, or the preview call returns
                    // false or null, processing stops with the history data already applied.
                    if (!this.aes(this.document, out PlacementOptions hostReferenceElement, true)) return;
                    bool? flag = this.previewController?.op(hostReferenceElement, true);
                    if (!(flag ?? false)) return;
                    this.IsProfileSettingsChanged = false;
                    this.aes(false);
                    // OK stays enabled only while at least one preview history entry exists.
                    this.IsOkEnabled = this.PreviewHistory.Any();
                }
                catch (Exception)
                {
                }
                finally
                {
                    AppState.avz?.Enable();
                }
            }

            // The returns inside the try block leave the setter entirely once the finally block
            // has run. On those paths neither this flag nor the SelectedHistoryElement
            // notification is raised.
            this.IsProfileSettingsChanged = true;
            OnPropertyChanged("SelectedHistoryElement");
        }
    }

    public ObservableCollection<HistoryItem> PreviewHistory
    {
        get { return this.previewHistory; }
    }

    public ProfileSettingsViewModel(Document revitDocument, PlacementOptions treeHostReferenceElement = null)
    {
        // The field is set directly, and RevitDocument is set too so that a PropertyChanged
        // notification is raised for it.
        this.document = revitDocument;
        this.RevitDocument = revitDocument;
        this.uiDocument = new UIDocument(revitDocument);
        // Current is set before HandleTreeReference runs. Anything reached from that call through
        // ProfileSettingsViewModel.Current already sees this instance.
        ProfileSettingsViewModel.Current = this;
        this.HandleTreeReference(treeHostReferenceElement);
    }
}
