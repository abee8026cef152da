/*
 * Drives the scatter panel: bound properties hold the placement settings (family or family mix,
 * placement method, grid, spacing, rotation, level, assembly), and nearly every edit raises
 * IsProfileSettingsChanged, which enables the preview button. Settings travel both ways:
 * ApplySettings pushes a DisperseSettings into the properties, converting its degrees to radians,
 * and TryCreateSettings or TryCreateSettingsFromSource build one back from the properties and the
 * picked host references. CalculatePreview hands those settings to the ScatterTransactionRunner
 * and records each run that placed elements in PreviewHistory; choosing a history entry applies
 * and runs it again. The constructor publishes the static Instance, loads families and levels,
 * then applies given or document-stored settings. In edit-group mode, level, offset and assembly
 * edits enable OK and are carried out by ApplyEditGroupChanges.
 */
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using EnvironmentTextBox;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

internal sealed partial class ScatterViewModel : INotifyPropertyChanged
{
    public bool isToolReady = true;
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Points at the most recently constructed view model; the constructor assigns it.
    /// </summary>
    public static ScatterViewModel Instance;
    private UIDocument uiDocument;
    private Document document;
    /// <summary>
    /// Starts false, so the main controls are disabled until something enables them.
    /// </summary>
    private bool areMainControlsEnabled = false;
    /// <summary>
    /// The initial status message is a translated constant-pool string, drawn in the red brush of
    /// mainTextColor.
    /// </summary>
    private string mainText = LocalizationHelper.Translate(ConstantPool.adp(469154600));
    private System.Windows.Visibility mainTextVisibility;
    private SolidColorBrush mainTextColor = new SolidColorBrush(Colors.Red);
    private FamilySymbolItem selectedScatterItem;
    private ObservableCollection<FamilySymbolItem> families = new ObservableCollection<FamilySymbolItem>();
    /// <summary>
    /// While true, a change of family in the combo box clears the picked element;
    /// PickElementOnScreen turns it off while it selects the picked element's own family, so that
    /// pick survives.
    /// </summary>
    private bool resetPickOnSelection = true;
    private bool isRandomRotation = false;
    private double rotationAngle = 0;
    private double offsetFromBoundary = 0;
    private bool isPlacementMethodComboboxEnabled = true;
    /// <summary>
    /// Rectangular is both the starting method and the fallback whenever the planting group is
    /// cleared or its method can't be read.
    /// </summary>
    private DisperseElementsNew.Common.PlacementType placementMethod = DisperseElementsNew.Common.PlacementType.Rectangular;
    /// <summary>
    /// Four placement choices, each created with its enabled flag set to true; the combo box binds
    /// to this fixed list.
    /// </summary>
    private readonly ObservableCollection<PlacementOption> placementMethods = new ObservableCollection<PlacementOption> {
        new PlacementOption(LocalizationHelper.Translate(ConstantPool.adp(469149831)), DisperseElementsNew.Common.PlacementType.Rectangular, true),
        new PlacementOption(LocalizationHelper.Translate(ConstantPool.adp(469149883)), DisperseElementsNew.Common.PlacementType.Triangular, true),
        new PlacementOption(LocalizationHelper.Translate(ConstantPool.adp(469149868)), DisperseElementsNew.Common.PlacementType.Dense, true),
        new PlacementOption(LocalizationHelper.Translate(ConstantPool.adp(469149786)), DisperseElementsNew.Common.PlacementType.Random, true)
    };
    /// <summary>
    /// Smallest grid length or width that ApplySettings and the planting-group grid copy will
    /// accept; a stored 0 becomes 0.01.
    /// </summary>
    private double minGridSize = 0.01;
    /// <summary>
    /// Length and width both start at UnitConstants.MetersToFeet.
    /// </summary>
    private double gridLength = UnitConstants.MetersToFeet;
    private double gridWidth = UnitConstants.MetersToFeet;
    private bool isGridLengthWidthEnabled = true;
    private bool isOffsetFromBoundaryEnabled = true;
    private EnvironmentTextBox.RelayCommandWithResult isValidGridValueCommand;
    private bool isWidthAndLengthSame = false;
    /// <summary>
    /// Text form of the random element count; its setter parses it and pushes the number into
    /// RandomNumberOfElements.
    /// </summary>
    private string randomNumberOfElementsString = ConstantPool.adp(469149771);
    /// <summary>
    /// Upper bound the RandomNumberOfElements setter clamps to.
    /// </summary>
    private int maxRandomNumberOfElements = 15000;
    private int randomNumberOfElements = 100;
    /// <summary>
    /// Placement count that PlacementGenerator reports for Dense mode; 0 means not counted yet, and
    /// IsProfileSettingsChanged counts again while it stays 0.
    /// </summary>
    private int denseNumberOfElements = 0;
    private EnvironmentTextBox.RelayCommandWithResult isValidNoOverlapValueCommand;
    /// <summary>
    /// Floor for the spacing: NoOverlap clamps to it, TryCreateSettings applies it again, and the
    /// validator demands a value strictly above it.
    /// </summary>
    private double minNoOverlap = 0.001;
    private double noOverlap = UnitConstants.MetersToFeet;
    /// <summary>
    /// Bounds of GridRotation in radians, ±π/2 (±90 degrees).
    /// </summary>
    private double minAngle = -1.5707963267948966;
    private double maxAngle = 1.5707963267948966;
    /// <summary>
    /// Held in radians; the settings object receives degrees.
    /// </summary>
    private double gridRotation = 0;
    private int randomizing = 0;
    private LevelItem selectedLevelElement;
    private ObservableCollection<LevelItem> levelElements = new ObservableCollection<LevelItem>();
    private double offsetFromLevel = 0;
    /// <summary>
    /// Starts true, so a run groups its placed elements into an assembly unless switched off.
    /// </summary>
    private bool createAssembly = true;
    private System.Windows.Controls.UserControl areaSelectionPanel;
    private bool isFindMyHostEnabled = false;
    private bool isFindMyHost = false;
    private bool isOkEnabled = false;
    private bool isCalculatePreviewEnabled = false;
    private List<Autodesk.Revit.DB.ElementId> relatedElementsIds = new List<Autodesk.Revit.DB.ElementId>();
    /// <summary>
    /// Host references that define the placement area; the settings builders turn each into a
    /// stable string and drop those that fail.
    /// </summary>
    private List<Reference> hostReferences = new List<Reference>();
    private DisperseElementsNew.MVVM.RelayCommand pickOnScreenCommand;
    private List<MultipleFamiliesElement> multipleFamiliesItems = new List<MultipleFamiliesElement>();
    private ScatterProfile plantingGroup;
    /// <summary>
    /// Never null: the PlantingGroupGuid setter turns null into an empty string.
    /// </summary>
    private string plantingGroupGuid = String.Empty;
    private bool automaticallyUpdateByPlantingGroup = false;
    /// <summary>
    /// Element picked on screen; while it is a valid FamilyInstance, its symbol replaces the
    /// combo's family when settings are built.
    /// </summary>
    private Element pickOnScreenElement;
    /// <summary>
    /// Dirty flag for the whole profile; its setter also drives IsCalculatePreviewEnabled.
    /// </summary>
    private bool isProfileSettingsChanged = false;
    private DisperseElementsNew.MVVM.RelayCommand multipleFamiliesCommand;
    /// <summary>
    /// This and the next two flags are only raised after isLoaded turns true, so the initial load
    /// does not count as an edit.
    /// </summary>
    private bool isCreateAssemblyValueChanged = false;
    private bool isLevelElementChanged = false;
    private bool isLevelOffsetChanged = false;
    private DisperseElementsNew.MVVM.RelayCommand calculatePreviewCommand;
    /// <summary>
    /// Built in Initialize from every scatter group or assembly found in the document.
    /// </summary>
    public ScatterElementManager graphicOverrides = null;
    /// <summary>
    /// Initialize sets this from whether its collector found any scatter group or assembly element.
    /// </summary>
    public bool hasNoScatterElements = false;
    /// <summary>
    /// Runs a preview for a DisperseSettings; created in Initialize with this view model.
    /// </summary>
    internal ScatterTransactionRunner previewService;
    private ElementViewModel selectedHistoryElement;
    /// <summary>
    /// False until the first preview finishes, which keeps ApplySettings and other loading from
    /// raising the edit-group change flags.
    /// </summary>
    public bool isLoaded = false;
    /// <summary>
    /// Set to false while CalculatePreview runs, so a call arriving meanwhile returns at once.
    /// </summary>
    private bool canCalculatePreview = true;
    /// <summary>
    /// The document is stored before Initialize, which reads it to load families, levels and stored
    /// settings.
    /// </summary>
    public ScatterViewModel(Document doc, DisperseSettings settings = null)
    {
        document = doc;
        RevitDocument = doc;
        // A UIDocument wrapper gives access to the active view and to on-screen picking.
        uiDocument = new UIDocument(doc);

        // Instance is assigned before Initialize, so it already refers to this object while
        // settings are being applied.
        Instance = this;
        Initialize(settings);
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters call this with no
    /// argument.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Shares its backing field with document, so assigning it changes the document every later
    /// query and transaction uses.
    /// </summary>
    public Document RevitDocument
    {
        get => document;
        set
        {
            document = value;
            OnPropertyChanged();
        }
    }
    public bool AreMainControlsEnabled
    {
        get => areMainControlsEnabled;
        set { areMainControlsEnabled = value; OnPropertyChanged(); }
    }

    public string MainText
    {
        get => mainText;
        set { mainText = value; OnPropertyChanged(); }
    }
    public System.Windows.Visibility MainTextVisibility
    {
        get => mainTextVisibility;
        set { mainTextVisibility = value; OnPropertyChanged(); }
    }
    public SolidColorBrush MainTextColor
    {
        get => mainTextColor;
        set { mainTextColor = value; OnPropertyChanged(); }
    }
    /// <summary>
    /// Every assignment, even of the same item, marks the profile changed. Choosing a single-family
    /// item, or null, unlinks the planting group and resets the spacing to the symbol's width; a
    /// multiple-families item keeps the current planting group.
    /// </summary>
    public FamilySymbolItem SelectedScatterItem
    {
        get => selectedScatterItem;
        set
        {
            selectedScatterItem = value;
            IsProfileSettingsChanged = true;
            if (value?.IsMultipleFamilies != true)
            {
                PlantingGroupGuid = string.Empty;
                // Clearing the group also sets PlacementMethod back to Rectangular and unlocks the
                // method combo and grid fields.
                PlantingGroup = null;
                AutomaticallyUpdateByPlantingGroup = false;
                if (value.Element?.IsValidObject == true)
                    NoOverlap = RevitExtensions.GetSymbolWidth(value.Element as FamilySymbol);
            }
            OnPropertyChanged();
        }
    }
    public ObservableCollection<FamilySymbolItem> Families { get => families; set => families = value; }
    /// <summary>
    /// Handles selection changes in the family combo box; it does nothing when the window or its
    /// combo is absent.
    /// </summary>
    public void OnFamiliesSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (ScatterEventHandler.MainWindow?.bic == null)
            return;
        var selectedFamily = ScatterEventHandler.MainWindow?.bic?.SelectedItem as FamilySymbolItem;
        if (selectedFamily == null)
            selectedFamily = Families.FirstOrDefault(d => !d.IsMultipleFamilies);
        SelectedScatterItem = selectedFamily;
        // A manual family change drops the picked element, unless PickElementOnScreen is the one
        // selecting the family.
        if (resetPickOnSelection)
            PickOnScreenElement = null;
    }

    /// <summary>
    /// Selects the item whose SymbId equals the id's integer value, both in the combo and in
    /// SelectedScatterItem. With no match it takes the multiple-families item, else the first item.
    /// Any exception is swallowed, and nothing happens when the combo is absent.
    /// </summary>
    private void SelectFamilyBySymbolId(ElementId elementId)
    {
        if (ScatterEventHandler.MainWindow?.bic == null)
            return;
        try
        {
            // A null id leaves -1, which only matches an item whose SymbId is -1.
            long symbolId = -1;
            if (elementId != null)
                symbolId = elementId.IntegerValue;
            var scatterItem = Families.FirstOrDefault(d => d.SymbId.Equals(symbolId));
            if (scatterItem == null)
            {
                scatterItem = Families.FirstOrDefault(d => d.IsMultipleFamilies) ?? Families.FirstOrDefault();
            }
            int selectedIndex = Families.IndexOf(scatterItem);
            // Changing SelectedIndex can raise SelectionChanged, which runs
            // OnFamiliesSelectionChanged before the direct assignment below.
            ScatterEventHandler.MainWindow.bic.SelectedIndex = selectedIndex;
            SelectedScatterItem = scatterItem;
        }
        catch
        { }
    }
    public bool IsRandomRotation
    {
        get => isRandomRotation;
        set
        {
            // Assigning the current value is ignored, so rebinding does not mark the profile
            // changed; most setters below do the same.
            if (value.Equals(isRandomRotation)) return;
            isRandomRotation = value;
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Held in radians: ApplySettings converts from degrees and the builders convert back, e.g. 90
    /// becomes 1.5708 and returns as 90.
    /// </summary>
    public double RotationAngle
    {
        get => rotationAngle;
        set
        {
            if (value.Equals(rotationAngle)) return;
            rotationAngle = value;
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    public double OffsetFromBoundary
    {
        get => offsetFromBoundary;
        set
        {
            if (value.Equals(offsetFromBoundary)) return;
            offsetFromBoundary = value;
            IsProfileSettingsChanged = true;
            // In Dense mode the placement count is taken again for the new offset; with no host
            // references TryCreateSettings fails and the old count stays.
            if (PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Dense))
            {
                // addMark false builds the settings without creating a marker DirectShape, which
                // is enough for counting.
                if (TryCreateSettings(document, out DisperseSettings settings, false))
                {
                    DenseNumberOfElements = PlacementGenerator.CountPlacements(document, settings);
                }
            }
            OnPropertyChanged();
        }
    }
    public bool IsPlacementMethodComboboxEnabled
    {
        get => isPlacementMethodComboboxEnabled;
        set
        {
            isPlacementMethodComboboxEnabled = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// With no equality check, every assignment marks the profile changed. While a planting group
    /// locks the grid fields, the grid is first set from the group's GridSize, floored at
    /// minGridSize (0.005 becomes 0.01).
    /// </summary>
    public DisperseElementsNew.Common.PlacementType PlacementMethod
    {
        get => placementMethod;
        set
        {
            if (!IsGridLengthWidthEnabled && PlantingGroup != null)
            {
                // With IsWidthAndLengthSame on, this also sets the width, which the next line sets
                // to the same value anyway.
                GridLength = Math.Max(PlantingGroup.GridSize, minGridSize);
                GridWidth = Math.Max(PlantingGroup.GridSize, minGridSize);
            }
            placementMethod = value;
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    public ObservableCollection<PlacementOption> PlacementMethods { get => placementMethods; }
    /// <summary>
    /// While the width is linked to the length, a new length is copied into the width; a change to
    /// the width is never copied back.
    /// </summary>
    public double GridLength
    {
        get => gridLength;
        set
        {
            if (value.Equals(gridLength)) return;
            gridLength = value;
            if (IsWidthAndLengthSame)
            {
                GridWidth = value;
            }
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    public double GridWidth
    {
        get => gridWidth;
        set
        {
            if (value.Equals(gridWidth)) return;
            gridWidth = value;
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Turned off by PlantingGroup while a group is set, since the grid then comes from the group.
    /// </summary>
    public bool IsGridLengthWidthEnabled
    {
        get => isGridLengthWidthEnabled;
        set{isGridLengthWidthEnabled = value; OnPropertyChanged();
        }
    }

    public bool IsOffsetFromBoundaryEnabled
    {
        get => isOffsetFromBoundaryEnabled;
        set{isOffsetFromBoundaryEnabled = value; OnPropertyChanged();}
    }

    public EnvironmentTextBox.RelayCommandWithResult IsValidGridValueCommand { get => isValidGridValueCommand; set => isValidGridValueCommand = value; }

    /// <summary>
    /// The grid text box validator accepts any positive value, including ones below minGridSize.
    /// </summary>
    private bool IsValidGridValue(double value)
    {
        return value > 0;
    }

    public bool IsWidthAndLengthSame
    {
        get => isWidthAndLengthSame;
        set
        {
            if (value.Equals(isWidthAndLengthSame)) return;
            isWidthAndLengthSame = value;
            // Linking copies the current length into the width right away; unlinking keeps both
            // values.
            if (value)
            {
                GridWidth = GridLength;
            }
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The text is stored as typed, even if it isn't a number; only text that parses reaches
    /// RandomNumberOfElements, whose clamp does not flow back here, so "20000" stays on screen
    /// while the count becomes 15000.
    /// </summary>
    public string RandomNumberOfElementsString
    {
        get => randomNumberOfElementsString;
        set
        {
            randomNumberOfElementsString = value;
            if (int.TryParse(value, out var x))
            {
                RandomNumberOfElements = x;
            }
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The count is clamped to 1..maxRandomNumberOfElements: 0 becomes 1 and 20000 becomes 15000.
    /// The equality check runs before the clamp, so it compares the raw value.
    /// </summary>
    public int RandomNumberOfElements
    {
        get => randomNumberOfElements;
        set
        {
            if (value.Equals(randomNumberOfElements)) return;
            if (value < 1)
            {
                value = 1;
            }
            else if (value > maxRandomNumberOfElements)
            {
                value = maxRandomNumberOfElements;
            }
            randomNumberOfElements = value;
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Display only: unlike the other settings it does not mark the profile changed.
    /// </summary>
    public int DenseNumberOfElements
    {
        get => denseNumberOfElements;
        set { denseNumberOfElements = value; OnPropertyChanged(); }
    }
    public EnvironmentTextBox.RelayCommandWithResult IsValidNoOverlapValueCommand { get => isValidNoOverlapValueCommand; set => isValidNoOverlapValueCommand = value; }
    /// <summary>
    /// Validator for the spacing text box; 0.001 itself is rejected, since the value must exceed
    /// minNoOverlap.
    /// </summary>
    private bool IsValidNoOverlapValue(double value)
    {
        return value > minNoOverlap;
    }

    public double NoOverlap
    {
        get => noOverlap;
        set
        {
            if (value.Equals(noOverlap)) return;
            // Values below the floor are raised to it: 0 becomes 0.001.
            noOverlap = Math.Max(value, minNoOverlap);
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Changing a bound doesn't clamp the current GridRotation; only the next assignment to it is
    /// clamped.
    /// </summary>
    public double MinAngle { get => minAngle; set { minAngle = value; OnPropertyChanged(); } }
    public double MaxAngle { get => maxAngle; set { maxAngle = value; OnPropertyChanged(); } }
    public double GridRotation
    {
        get => gridRotation;
        set
        {
            // Changes of less than 0.001 radian are ignored, even when the new value would fall
            // outside the bounds.
            if (Math.Abs(gridRotation - value) < 0.001) return;
            // Clamped to [MinAngle, MaxAngle]: 2.0 becomes 1.5708, so a stored 120 degrees (2.094
            // rad) comes back as 90.
            if (value < MinAngle)
            {
                value = MinAngle;
            }
            else if (value > MaxAngle)
            {
                value = MaxAngle;
            }
            gridRotation = value;
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Integer randomizing amount; ApplySettings stores its absolute value.
    /// </summary>
    public int Randomizing
    {
        get => randomizing;
        set
        {
            if (value.Equals(randomizing)) return;
            randomizing = value;
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Find My Host can only be used when the item wraps a valid level; choosing the header item,
    /// whose level is null, disables it and so clears IsFindMyHost. GetLevel is called on the value
    /// itself, before it is stored.
    /// </summary>
    public LevelItem SelectedLevelElement
    {
        get => selectedLevelElement;
        set
        {
            IsFindMyHostEnabled = value.GetLevel()?.IsValidObject ?? false;
            IsProfileSettingsChanged = true;

            // Counted as an edit only after the first preview, so the initial level choice never
            // enables OK.
            if (isLoaded)
                IsLevelElementChanged = true;

            selectedLevelElement = value;
            OnPropertyChanged();
        }
    }
    public ObservableCollection<LevelItem> LevelElements { get => levelElements; set => levelElements = value; }
    public double OffsetFromLevel
    {
        get => offsetFromLevel;
        set
        {
            if (value.Equals(offsetFromLevel)) return;
            offsetFromLevel = value;
            IsProfileSettingsChanged = true;

            // Same rule as the level: only edits made after the first preview count.
            if (isLoaded)
                IsLevelOffsetChanged = true;

            OnPropertyChanged();
        }
    }
    public bool CreateAssembly
    {
        get => createAssembly;
        set
        {
            if (value.Equals(createAssembly)) return;
            createAssembly = value;
            IsProfileSettingsChanged = true;

            // Only an edit made after the first preview raises the assembly change flag.
            if (isLoaded)
                IsCreateAssemblyValueChanged = true;

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Disabling also switches IsFindMyHost off, so a disabled option can't stay on in the
    /// settings.
    /// </summary>
    public bool IsFindMyHostEnabled
    {
        get => isFindMyHostEnabled;
        set
        {
            isFindMyHostEnabled = value;
            if (!value)
            {
                IsFindMyHost = false;
            }
            OnPropertyChanged();
        }
    }

    public bool IsFindMyHost
    {
        get => isFindMyHost;
        set
        {
            if (value.Equals(isFindMyHost)) return;
            isFindMyHost = value;
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }

    public bool IsOkEnabled
    {
        get => isOkEnabled;
        set{isOkEnabled = value; OnPropertyChanged();}
    }

    /// <summary>
    /// Set by IsProfileSettingsChanged and by UpdateCalculatePreviewEnabled.
    /// </summary>
    public bool IsCalculatePreviewEnabled
    {
        get => isCalculatePreviewEnabled;
        set{isCalculatePreviewEnabled = value; OnPropertyChanged();}
    }

    /// <summary>
    /// Plain property without change notification.
    /// </summary>
    public List<Autodesk.Revit.DB.ElementId> RelatedElementsIds
    {
        get => relatedElementsIds;
        set { relatedElementsIds = value; }
    }

    /// <summary>
    /// Raises no PropertyChanged itself; ApplySettings writes the backing field directly, bypassing
    /// this setter's flag and recount.
    /// </summary>
    public List<Reference> HostReferences
    {
        get => hostReferences;
        set
        {
            hostReferences = value;
            // New hosts enable the preview; in Dense mode the count is taken again for them.
            IsProfileSettingsChanged = true;
            if (PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Dense))
            {
                if (TryCreateSettings(document, out DisperseSettings settings, false))
                {
                    DenseNumberOfElements = PlacementGenerator.CountPlacements(document, settings);
                }
            }
        }
    }

    public System.Windows.Controls.UserControl AreaSelectionPanel
    {
        get => areaSelectionPanel;
        set { areaSelectionPanel = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// A null panel is ignored, and a panel of the same type name as the current one is not swapped
    /// in, so the existing instance stays bound.
    /// </summary>
    public void SetAreaSelectionPanel(System.Windows.Controls.UserControl panel)
    {
        if (panel == null) return;
        if (AreaSelectionPanel == null || !AreaSelectionPanel.GetType().Name.Equals(panel.GetType().Name))
        {
            AreaSelectionPanel = panel;
        }
    }
    public List<MultipleFamiliesElement> MultipleFamiliesItems { get => multipleFamiliesItems; set => multipleFamiliesItems = value; }
    /// <summary>
    /// Assigning a group adopts its placing method and locks the method combo and the grid fields;
    /// clearing it returns to Rectangular and unlocks them.
    /// </summary>
    public ScatterProfile PlantingGroup 
    { 
        get => plantingGroup;

        set
        { 
            plantingGroup = value;
            OnPropertyChanged();
            if (value == null)
            {
                PlacementMethod = DisperseElementsNew.Common.PlacementType.Rectangular;
            }
            else
            {
                // Any exception from reading or casting the group's PlacingMethod falls back to
                // Rectangular.
                try
                {
                    PlacementMethod = (DisperseElementsNew.Common.PlacementType)value.PlacingMethod;
                }
                catch
                {
                    PlacementMethod = DisperseElementsNew.Common.PlacementType.Rectangular;
                }
                // In Dense mode the count is taken again for the group's method.
                if (PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Dense))
                {
                    if (TryCreateSettings(document, out DisperseSettings settings, false))
                    {
                        DenseNumberOfElements = PlacementGenerator.CountPlacements(document, settings);
                    }
                }
            }
            // These run after PlacementMethod, so its grid copy from the group happens only when
            // the grid fields were already locked by an earlier group.
            IsPlacementMethodComboboxEnabled = value == null;
            IsGridLengthWidthEnabled = value == null;
            // The boundary offset stays editable with or without a group.
            IsOffsetFromBoundaryEnabled = true;
        }
    }
    /// <summary>
    /// Null is stored as an empty string, but FindEntry gets the raw value; its result becomes
    /// PlantingGroup, so setting the guid also decides the method and the locks.
    /// </summary>
    public string PlantingGroupGuid
    {
        get => plantingGroupGuid;
        set
        {
            plantingGroupGuid = value ?? String.Empty;
            PlantingGroup = ElementDataHelper.FindEntry(document, value);
            OnPropertyChanged();
        }
    }
    public bool AutomaticallyUpdateByPlantingGroup
    {
        get => automaticallyUpdateByPlantingGroup;
        set { automaticallyUpdateByPlantingGroup = value; OnPropertyChanged(); }
    }
    /// <summary>
    /// Takes the family mix, planting group guid and auto-update flag from the collection, then
    /// selects by the invalid symbol id, which normally falls through to the multiple-families
    /// item.
    /// </summary>
    public void ApplyMultipleFamilies(DisperseElementsNew.Common.Entities.Data.MultipleFamilies.MultipleFamiliesCollection collection)
    {
        MultipleFamiliesItems = collection.Elements;
        PlantingGroupGuid = collection.PlantingGroupGuid;
        AutomaticallyUpdateByPlantingGroup = collection.AutomaticallyUpdateByPlantingGroup;
        Autodesk.Revit.DB.ElementId oldElementId = null;
        // The first assignment is overwritten at once; only this id reaches
        // SelectFamilyBySymbolId.
        oldElementId = new Autodesk.Revit.DB.ElementId(ScatterState.invalidSymbolId);
        SelectFamilyBySymbolId(oldElementId);
    }
    /// <summary>
    /// Every assignment, null included, marks the profile changed.
    /// </summary>
    public Element PickOnScreenElement
    {
        get => pickOnScreenElement;
        set { pickOnScreenElement = value; IsProfileSettingsChanged = true; OnPropertyChanged(); }
    }
    /// <summary>
    /// Central dirty flag. Before it is stored, a Dense count still at 0 is taken; the value is
    /// then copied into IsCalculatePreviewEnabled, so true enables the preview button and false
    /// disables it. There is no equality check, so PropertyChanged is raised every time.
    /// </summary>
    public bool IsProfileSettingsChanged
    {
        get => isProfileSettingsChanged;
        set
        {
            if (PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Dense) && DenseNumberOfElements.Equals(0))
            {
                if (TryCreateSettings(document, out DisperseSettings settings, false))
                {
                    DenseNumberOfElements = PlacementGenerator.CountPlacements(document, settings);
                }
            }

            IsCalculatePreviewEnabled = value;
            isProfileSettingsChanged = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// In edit-group mode a true value enables OK; resetting it to false never disables OK.
    /// </summary>
    public bool IsCreateAssemblyValueChanged
    {
        get => isCreateAssemblyValueChanged;
        set {
            isCreateAssemblyValueChanged = value;
            if (value && ScatterEventHandler.CurrentMode.Equals(DisperseElementsNew.Common.UIAreaScatterModes.EditGroupMode))
            {
                IsOkEnabled = true;
            }
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Same rule as the assembly flag, for a change of level.
    /// </summary>
    public bool IsLevelElementChanged {
        get => isLevelElementChanged;
        set {
            isLevelElementChanged = value;
            if (value && ScatterEventHandler.CurrentMode.Equals(DisperseElementsNew.Common.UIAreaScatterModes.EditGroupMode))
            {
                IsOkEnabled = true;
            } 
            OnPropertyChanged(); } }
    /// <summary>
    /// Same rule as the assembly flag, for a change of level offset.
    /// </summary>
    public bool IsLevelOffsetChanged {
        get => isLevelOffsetChanged;
        set {
            isLevelOffsetChanged = value;
            if (value && ScatterEventHandler.CurrentMode.Equals(DisperseElementsNew.Common.UIAreaScatterModes.EditGroupMode))
            {
                IsOkEnabled = true;
            }
            OnPropertyChanged();
        } }
    /// <summary>
    /// The three commands are created in Initialize; none is given a can-execute function.
    /// </summary>
    public DisperseElementsNew.MVVM.RelayCommand PickOnScreenCommand
    {
        get => pickOnScreenCommand;
        set { pickOnScreenCommand = value; }
    }
    public DisperseElementsNew.MVVM.RelayCommand MultipleFamiliesCommand
    {
        get => multipleFamiliesCommand;
        set { multipleFamiliesCommand = value; }
    }
    public DisperseElementsNew.MVVM.RelayCommand CalculatePreviewCommand
    {
        get => calculatePreviewCommand;
        set { calculatePreviewCommand = value; }
    }
    /// <summary>
    /// While applyHistorySelection is true, choosing an entry applies its settings and runs the
    /// preview again with a new marker, with the main window disabled meanwhile. A failed step
    /// returns from the setter, skipping the two lines after the try block, though finally still
    /// enables the window.
    /// </summary>
    public ElementViewModel SelectedHistoryElement
    {
        get => selectedHistoryElement;
        set
        {
            selectedHistoryElement = value;
            if (applyHistorySelection)
            {
                try
                {
                    ScatterEventHandler.MainWindow?.Disable();
                    ApplySettings(value?.Data);
                    if (!TryCreateSettings(document, out DisperseSettings settings, true)) return;
                    if (previewService?.Execute(settings, true) != true) return;
                    // After a successful run the button is turned off for Rectangular and
                    // Triangular; the assignment after the try block then marks the profile
                    // changed again.
                    IsProfileSettingsChanged = false;
                    UpdateCalculatePreviewEnabled(false);
                    // OK depends only on whether the history holds any entry.
                    IsOkEnabled = PreviewHistory.Any();
                }
                catch (Exception)
                {
                }
                finally
                {
                    ScatterEventHandler.MainWindow?.Enable();
                }
            }
            // Reached for every selection that doesn't return early, including the one made by
            // AddToPreviewHistory.
            IsProfileSettingsChanged = true;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// One entry per preview that placed elements, created by AddToPreviewHistory.
    /// </summary>
    private readonly ObservableCollection<ElementViewModel> previewHistory = new ObservableCollection<ElementViewModel>();
    public ObservableCollection<ElementViewModel> PreviewHistory { get => previewHistory; }
    /// <summary>
    /// Appends the settings as an entry whose index is the current count, so entries are numbered
    /// 0, 1, 2 and so on. History replay is off while the new entry is selected, so the preview
    /// that just ran is not run a second time.
    /// </summary>
    public void AddToPreviewHistory(DisperseSettings settings)
    {
        var itemAdd = new ElementViewModel(PreviewHistory.Count, settings);
        PreviewHistory.Add(itemAdd);
        if (itemAdd != null)
        {
            applyHistorySelection = false;
            SelectedHistoryElement = itemAdd;
            try
            {
                // Errors while scrolling the history list are ignored; the entry stays selected.
                ScatterEventHandler.MainWindow?.bih?.ScrollIntoView(SelectedHistoryElement);
            }
            catch
            { }
            // From here on, choosing a history entry replays it.
            applyHistorySelection = true;
        }
    }
    /// <summary>
    /// False until the first AddToPreviewHistory, so earlier selections in the history list don't
    /// run a preview.
    /// </summary>
    private bool applyHistorySelection = false;
    /// <summary>
    /// Runs in a fixed order: capture the active view's level, load families, create the runner and
    /// commands, collect scatter elements for the overrides, build and choose the level, and apply
    /// settings last, so applied values override the defaults and the level chosen here.
    /// </summary>
    private void Initialize(DisperseSettings settings)
    {

        // Null when there is no active graphical view or its level is not valid.
        var level = uiDocument?.ActiveGraphicalView?.GenLevel?.IsValidObject == true
            ? uiDocument.ActiveGraphicalView.GenLevel
            : null;

        // The multiple-families flag of each item is true only when no settings were passed in.
        LoadFamilies(document, settings == null);
        previewService = new ScatterTransactionRunner(document, this);
        PickOnScreenCommand = new DisperseElementsNew.MVVM.RelayCommand(PickOnScreen, null);
        MultipleFamiliesCommand = new DisperseElementsNew.MVVM.RelayCommand(OpenMultipleFamiliesWindow, null);
        CalculatePreviewCommand = new DisperseElementsNew.MVVM.RelayCommand(CalculatePreview, null);
        IsValidGridValueCommand = new RelayCommandWithResult(IsValidGridValue);
        IsValidNoOverlapValueCommand = new RelayCommandWithResult(IsValidNoOverlapValue);

        // Every element in the document that passes the scatter group-or-assembly filter.
        var scatterElements = new FilteredElementCollector(document).WherePasses(DisperseElementsNew.Common.Data.ScatterGroupOrAssemblyFilter).ToList();
        hasNoScatterElements = scatterElements.Any();
        graphicOverrides = new ScatterElementManager(document, scatterElements);
        LevelElements = new ObservableCollection<LevelItem>(GetLevelItems());
        if (level?.IsValidObject == true)
        {
            // The active view's level is selected when listed; otherwise the first item without a
            // valid level, which is the header item.
            SelectedLevelElement = LevelElements.FirstOrDefault(d => d.GetLevel()?.Id.Equals(level.Id) == true) ?? LevelElements.FirstOrDefault(d => d.GetLevel()?.IsValidObject != true);
        }
        else
        {
            // Without an active-view level, the first real level is chosen, which is the lowest
            // since GetLevelItems sorts by elevation.
            SelectedLevelElement = LevelElements.FirstOrDefault(d => d.GetLevel()?.IsValidObject == true);
        }

        // Without given settings, those stored in the document are applied.
        if (settings == null)
            settings = PlacementSettingsStore.LoadSettingsFromDocument(document);
        ApplySettings(settings);
    }

    /// <summary>
    /// Lists a placeholder item with no symbol plus one item for each active FamilySymbol, in a
    /// ListCollectionView grouped and sorted by properties named in the constant pool. The combo
    /// shows that view, Families receives its items in view order, and SelectFamilyBySymbolId uses
    /// an index in Families as the combo's SelectedIndex.
    /// </summary>
    private void LoadFamilies(Document doc, bool addMultipleFamilies)
    {
        var itemsMin = new List<FamilySymbolItem>();
        // The placeholder is created with a null symbol and a false flag; SelectFamilyBySymbolId
        // can fall back to it as the first item.
        itemsMin.Add(new FamilySymbolItem(null, false));

        List<FamilySymbolItem> items = new FilteredElementCollector(doc)
            .OfClass(typeof(FamilySymbol))
            .Cast<FamilySymbol>()
             .Where(d => d.IsActive)
             .Select(d => new FamilySymbolItem(d, addMultipleFamilies))
             .ToList();
        itemsMin.AddRange(items);
        ListCollectionView collection = new ListCollectionView(itemsMin);
        PropertyGroupDescription group = new PropertyGroupDescription(ConstantPool.adp(469148893));
        collection.GroupDescriptions.Add(group);
        collection.SortDescriptions.Add(new SortDescription(ConstantPool.adp(469148877), ListSortDirection.Ascending));

        if (ScatterEventHandler.MainWindow?.bic != null)
        {
            ScatterEventHandler.MainWindow.bic.ItemsSource = collection;
        }

        var familyItems = new List<FamilySymbolItem>();
        for (int i = 0; i < collection.Count; i++)
        {
            familyItems.Add((FamilySymbolItem)collection.GetItemAt(i));
        }
        Families = new ObservableCollection<FamilySymbolItem>(familyItems);
        if (ScatterEventHandler.MainWindow?.bic != null)
        {
            // The handler is only attached when the window's combo already exists.
            ScatterEventHandler.MainWindow.bic.SelectionChanged += OnFamiliesSelectionChanged;
        }
    }

    /// <summary>
    /// Puts a header item with a null level first, then every level by rising elevation.
    /// ApplySettings selects that header for "keep host association", and TryCreateSettings reports
    /// it through IsGroupHeader.
    /// </summary>
    private List<LevelItem> GetLevelItems()
    {
        var items = new List<LevelItem>();
        var firstItem = new LevelItem(null);
        items.Add(firstItem);
        var levels = new FilteredElementCollector(document)
            .OfClass(typeof(Level))
            .Cast<Level>()
            .OrderBy(d => d.Elevation);
        items.AddRange(levels.Select(d => new LevelItem(d)));

        return items;
    }

    /// <summary>
    /// Null is ignored. The order of assignments matters: the planting group guid comes before
    /// PlacementMethod so the stored method replaces the group's, the grid link comes after length
    /// and width so it copies the stored length, and the family choice comes near the end. Nearly
    /// every setter here marks the profile changed.
    /// </summary>
    public void ApplySettings(DisperseSettings settings)
    {
        if (settings == null)
            return;

        // An empty or missing stored mix falls back to a one-item list built from the current
        // family.
        MultipleFamiliesItems = settings.GetMultipleFamiliesElements()?.Any() == true ? settings.GetMultipleFamiliesElements() : GetDefaultMultipleFamiliesItems();
        PlantingGroupGuid = settings.GetPlantingGroupName();
        AutomaticallyUpdateByPlantingGroup = settings.AutomaticallyUpdateByPlantingGroup;
        // Set after the group guid, so the stored method replaces the one the group set.
        PlacementMethod = settings.PlacementMethod;
        IsRandomRotation = settings.IsRandomRotation;
        // Degrees to radians: 45 becomes 0.785.
        RotationAngle = settings.RotationAngle * Math.PI / 180;
        // Stored as a magnitude: -0.5 becomes 0.5.
        OffsetFromBoundary = Math.Abs(settings.OffsetFromBoundary);
        // A stored 0 or 0.005 becomes minGridSize, 0.01.
        GridLength = settings.GridLength > minGridSize ? settings.GridLength : minGridSize;
        GridWidth = settings.GridWidth > minGridSize ? settings.GridWidth : minGridSize;
        IsWidthAndLengthSame = settings.IsWidthAndLengthSame;
        // Passed through the text property so the text box and the number agree; the 1..15000
        // clamp still applies.
        RandomNumberOfElementsString = settings.GetMaxAttempts().ToString();
        NoOverlap = settings.NoOverlap;
        GridRotation = settings.GridRotation * Math.PI / 180;
        Randomizing = Math.Abs(settings.Randomizing);
        // Keeping host association selects the header item; otherwise the level with the stored id
        // is selected, and the current level stays when none matches.
        if (settings.GetKeepHostAssociation())
        {
            SelectedLevelElement = LevelElements.FirstOrDefault(d => d.GetLevel() == null);
        }
        else
        {
            var level = LevelElements.FirstOrDefault(d => d.GetLevel()?.Id.Equals(settings.GetReferenceLevel()?.Id) == true);
            if (level != null)
            {
                SelectedLevelElement = level;
            }
        }
        OffsetFromLevel = settings.OffsetFromLevel;
        IsFindMyHost = settings.IsFindMyHost;
        CreateAssembly = settings.CreateAssembly;
        FamilySymbolItem selectedItem;
        // For a family mix, selection by the invalid id falls back to the multiple-families item;
        // if nothing ends up selected, the first multiple-families, single-family or any item is
        // taken.
        if (settings.IsMultipleFamilies)
        {
            var symbolId = new Autodesk.Revit.DB.ElementId(ScatterState.invalidSymbolId);
            SelectFamilyBySymbolId(symbolId);

            if (SelectedScatterItem == null)
            {
                selectedItem = Families.FirstOrDefault(d => d.IsMultipleFamilies)
                    ?? Families.FirstOrDefault(d => d.IsMultipleFamilies == false)
                    ?? Families.FirstOrDefault();
                SelectedScatterItem = selectedItem;
            }
        }
        else
        {
            // Starts from the multiple-families item, then looks for the target element's symbol:
            // a FamilySymbol target directly, a FamilyInstance through its Symbol, each falling
            // back to the first item with a valid element.
            selectedItem = Families.FirstOrDefault(d => d.IsMultipleFamilies);
            var af = settings.GetTargetElement();
            if (af is FamilySymbol fs)
            {
                var ss = Families.FirstOrDefault(d => fs.Id.Equals(d.Element?.Id))
                    ?? Families.FirstOrDefault(d => d.Element?.IsValidObject == true);
                selectedItem = ss;
            }
            else if (af is FamilyInstance fi)
            {
                var search = Families.FirstOrDefault(d => fi.Symbol?.Id.Equals(d.Element?.Id) == true)
                         ?? Families.FirstOrDefault(d => d.Element?.IsValidObject == true);
                selectedItem = search;
                
            }
            // An item without a valid element is replaced by the first single-family item, which
            // can be the placeholder, or else the first item.
            if (selectedItem?.Element?.IsValidObject != true)
            {
                selectedItem = Families.FirstOrDefault(d => d.IsMultipleFamilies == false)
                    ?? Families.FirstOrDefault();
            }
            // A null id makes SelectFamilyBySymbolId search for -1 and fall back to the
            // multiple-families or first item.
            SelectFamilyBySymbolId(selectedItem?.Element?.Id);

        }
        // Stored stable strings become references again; strings that fail to parse are dropped.
        hostReferences = ParseReferences(document, settings.GetFamilyNames());
    }

    /// <summary>
    /// Builds a one-element mix from the current single family, else from the first item with a
    /// valid element; returns an empty list when there is no such item or anything throws.
    /// </summary>
    List<DisperseElementsNew.Common.Entities.Data.MultipleFamilies.MultipleFamiliesElement> GetDefaultMultipleFamiliesItems()
    {
        try
        {
            FamilySymbolItem selectedItem = null;
            if (selectedScatterItem?.Element?.IsValidObject == true && selectedScatterItem?.IsMultipleFamilies != true)
            {
                selectedItem = Families?.FirstOrDefault(IsSelectedScatterItem);
            }

            if (selectedItem?.Element?.IsValidObject != true)
            {
                selectedItem = Families.FirstOrDefault(d => d.Element?.IsValidObject == true);
            }
            if (selectedItem != null)
            {
                return new List<MultipleFamiliesElement>
                {
                    new DisperseElementsNew.Common.Entities.Data.MultipleFamilies.MultipleFamiliesElement(document, selectedItem.Element.Id)
                };
            }
        }
        catch (Exception)
        { }
        return new List<DisperseElementsNew.Common.Entities.Data.MultipleFamilies.MultipleFamiliesElement>();
    }


    /// <summary>
    /// Builds settings with a marker DirectShape, runs the preview, and records the run in history
    /// when it placed elements. It then clears the change flags and sets isLoaded, which starts
    /// edit tracking. Every exception is swallowed; finally re-enables the window and brings Revit
    /// back to the front.
    /// </summary>
    private void CalculatePreview(object parameter)
    {
        try
        {
            // Returns at once when another preview is already running.
            if (!canCalculatePreview) return;
            canCalculatePreview = false;
            ScatterEventHandler.MainWindow?.Disable();
            if (!TryCreateSettings(document, out DisperseSettings settings, true))
            {
                return;
            }
            // A failed or missing runner ends the method here; finally still runs.
            if (previewService?.Execute(settings, true) != true) return;
            // A run that placed no elements leaves the history unchanged.
            if (settings.GetSelectedElementIds().Any())
            {
                this.AddToPreviewHistory(settings);
            }
            IsProfileSettingsChanged = false;
            UpdateCalculatePreviewEnabled(false);
            IsOkEnabled = PreviewHistory.Any();
            // The three edit-group flags are cleared, so only edits made after this preview count
            // as changes.
            IsCreateAssemblyValueChanged = false;
            IsLevelElementChanged = false;
            IsLevelOffsetChanged = false;
            isLoaded = true;

            // In Random mode a count that differs from the requested one, e.g. 87 placed of 100,
            // shows an information dialog that the user can silence with its do-not-show-again
            // option.
            if (PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Random) && !settings.GetSelectedElementIds().Count.Equals(settings.GetMaxAttempts()))
            {
                var td = new Autodesk.Revit.UI.TaskDialog(LocalizationHelper.Translate(ConstantPool.adp(469155473)))
                {
                    MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconInformation,
                    MainContent = LocalizationHelper.Translate(ConstantPool.adp(469148922)),
                    TitleAutoPrefix = false
                };
                td.EnableDoNotShowAgain(ConstantPool.adp(469148818), true, LocalizationHelper.Translate(ConstantPool.adp(469148855)));
                td.Show();
            }

        }
        catch (Exception)
        {
        }
        finally
        {
            canCalculatePreview = true;
            ScatterEventHandler.MainWindow?.Enable();
            WindowInterop.RestoreRevitForeground();
        }
    }
    /// <summary>
    /// Rectangular and Triangular use the given value, or the dirty flag when none is given; every
    /// other method leaves the preview button enabled.
    /// </summary>
    private void UpdateCalculatePreviewEnabled(bool? enabled = null)
    {
        if (PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Rectangular) || PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Triangular))
        {
            if (enabled.HasValue)
            {
                var value = enabled.GetValueOrDefault();
                IsCalculatePreviewEnabled = value;
            }
            else
            {
                IsCalculatePreviewEnabled = IsProfileSettingsChanged;
            }
        }
        else
        {
            IsCalculatePreviewEnabled = true;
        }
    }
    /// <summary>
    /// Opens the multiple-families window modelessly with the main window disabled. The family list
    /// starts with a translated placeholder followed by the multiple-families items, and a mix with
    /// no item pointing at a valid symbol is first replaced by the default mix.
    /// </summary>
    private void OpenMultipleFamiliesWindow(object parameter)
    {
        ScatterEventHandler.MainWindow?.Disable();
        var window = new DisperseElementsNew.MVVM.AdvancedSelectionView.View.MultipleFamiliesWindow(uiDocument.Application);
        var firstItem = new FamilySymbolItem(null, false)
        {
            SymbName = LocalizationHelper.Translate(ConstantPool.adp(469148759))
        };
        var familyItems = Families.Where(d => d.IsMultipleFamilies).ToList();
        familyItems.Insert(0, firstItem);

        try
        {
            var elements = MultipleFamiliesItems.Where(d => IsValidMultipleFamiliesElement(d)).ToList();
            // Failures while checking or rebuilding the mix are ignored, and the current mix is
            // passed on.
            if (!elements.Any())
                MultipleFamiliesItems = GetDefaultMultipleFamiliesItems();
        }
        catch
        { }

        var collection = new DisperseElementsNew.Common.Entities.Data.MultipleFamilies.MultipleFamiliesCollection(MultipleFamiliesItems, true, PlantingGroupGuid, AutomaticallyUpdateByPlantingGroup);
        window.DataContext = new MultipleFamiliesViewModel(document, collection, familyItems, window);
        window?.Show();
    }
    /// <summary>
    /// Does not pick anything itself: it stores PickElementOnScreen as the controller's
    /// RefreshAction and sends an Escape key.
    /// </summary>
    private void PickOnScreen(object parameter)
    {
        AreaEditModeController.RefreshAction = PickElementOnScreen;
        WindowInterop.SendEscapeKey(false);
    }
    /// <summary>
    /// Lets the user pick one element through ElementSelectionFilter. A FamilyInstance becomes the
    /// picked element and selects its family, any other element leaves the state as it was, and a
    /// cancelled or failed pick clears the picked element. RefreshAction is always restored to
    /// PickAndDeleteElements.
    /// </summary>
    private void PickElementOnScreen()
    {
        try
        {
            ScatterEventHandler.MainWindow?.Disable();
            if (uiDocument != null)
                RevitExtensions.EnsureActiveView(uiDocument);
            var r = document.GetElement(uiDocument.Selection.PickObject(ObjectType.Element, new DisperseElementsNew.ElementSelectionFilter(), LocalizationHelper.Translate(ConstantPool.adp(469148746))));
            if (!(r is FamilyInstance familyInstance))
                return;
            PickOnScreenElement = r;
            // Without this, the combo change made by SelectFamilyBySymbolId would clear the
            // element that was just picked.
            resetPickOnSelection = false;
            SelectFamilyBySymbolId(r.GetTypeId());
            resetPickOnSelection = true;
        }
        catch (Exception)
        {
            PickOnScreenElement = null;
        }
        finally
        {
            AreaEditModeController.RefreshAction = AreaEditModeController.PickAndDeleteElements;
            ScatterEventHandler.MainWindow?.Enable();
        }
    }
    /// <summary>
    /// Same mapping as TryCreateSettings with a marker, but when no host reference converts it
    /// builds a preview shape from the outline stored on scatterSource and uses that shape as the
    /// only host. It returns false when there is still no host or the marker can't be made, and on
    /// exceptions it returns false with default settings.
    /// </summary>
    public bool TryCreateSettingsFromSource(Document doc, Element scatterSource, out DisperseSettings scatterSettings)
    {
        scatterSettings = null;
        try
        {
            var hostReferenceItems = new List<(Reference refer, string stableRef)>();
            foreach (var hostReference in HostReferences)
            {
                try
                {
                    string hostStableRef = hostReference.ConvertToStableRepresentation(doc);
                    if (string.IsNullOrWhiteSpace(hostStableRef) == false)
                    {
                        hostReferenceItems.Add((hostReference, hostStableRef));
                    }
                }
                catch (Exception) { }
            }
            // The stored outline is used only when none of the picked references converted.
            if (!hostReferenceItems.Any() && scatterSource?.IsValidObject == true)
            {
                try
                {
                    var catchedElement = CreatePreviewDirectShape(scatterSource);
                    if (catchedElement?.IsValidObject == true)
                    {
                        var reference = new Reference(catchedElement);
                        hostReferenceItems.Clear();
                        hostReferenceItems.Add((reference, reference.ConvertToStableRepresentation(doc)));
                    }
                }
                catch (Exception){}
            }
            if (!hostReferenceItems.Any())
            {
                return false;
            }

            // Marker DirectShape over all host references, named with ScatterState.titleText.
            var referenceElement = CurveLoopExtractor.CreateDirectShape(doc, hostReferenceItems.Select(d => d.refer).ToList(), ScatterState.titleText);
            if (referenceElement?.IsValidObject != true)
            {
                return false;
            }

            var pickValue = PickOnScreenElement as FamilyInstance;
            bool isPick = pickValue?.IsValidObject == true;
            Element targetSource = isPick ? PickOnScreenElement : SelectedScatterItem?.Element;
            FamilySymbol scatterElement = null;
            // A family mix places the first item whose symbol is valid in the document.
            if (SelectedScatterItem?.IsMultipleFamilies == true)
            {
                var familySymbolId = MultipleFamiliesItems.Where(d => d.FamilySymbolId != null && doc.GetElement(d.FamilySymbolId)?.IsValidObject == true).FirstOrDefault()?.FamilySymbolId;
                scatterElement = doc.GetElement(familySymbolId) as FamilySymbol;
            }
            else
            {
                scatterElement = isPick
                    ? (PickOnScreenElement as FamilyInstance).Symbol
                    : SelectedScatterItem?.Element as FamilySymbol;
            }
            // Without a valid selected level, the lowest level in the document is used.
            var level = SelectedLevelElement?.GetLevel()?.IsValidObject == true
                ? SelectedLevelElement.GetLevel()
                : new FilteredElementCollector(doc)
                    .OfClass(typeof(Level))
                    .Cast<Level>()
                    .OrderBy(d => d.Elevation)
                    .FirstOrDefault();

            var settings = new DisperseSettings();
            settings.SetUseCustomSpacing(isPick);
            settings.SetTargetElement(targetSource);
            settings.SetPlacementFamily(scatterElement);
            settings.IsMultipleFamilies = SelectedScatterItem?.IsMultipleFamilies == true;
            settings.SetMultipleFamiliesElements(MultipleFamiliesItems);
            settings.SetPlantingGroupName(PlantingGroupGuid);
            settings.AutomaticallyUpdateByPlantingGroup = AutomaticallyUpdateByPlantingGroup;
            settings.IsRandomRotation = IsRandomRotation;
            // Angles go back from radians to degrees: 0.785 becomes 45.
            settings.RotationAngle = RotationAngle * 180 / Math.PI;
            settings.OffsetFromBoundary = OffsetFromBoundary;
            settings.GridLength = GridLength;
            settings.GridWidth = GridWidth;
            settings.IsWidthAndLengthSame = IsWidthAndLengthSame;
            // Align-to-grid is on only for Random and keep-inside-boundary only for Triangular;
            // align-to-grid is set again below with the same value.
            settings.SetAlignToGrid(PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Random));
            settings.SetKeepInsideBoundary(PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Triangular));
            settings.SetMaxAttempts(RandomNumberOfElements);
            settings.NoOverlap = Math.Max(NoOverlap, minNoOverlap);
            settings.PlacementMethod = PlacementMethod;
            settings.GridRotation = GridRotation * 180 / Math.PI;
            settings.Randomizing = Randomizing;
            // True when the header item is selected, meaning host association is kept rather than
            // a fixed level.
            settings.SetKeepHostAssociation(SelectedLevelElement.IsGroupHeader());
            settings.SetReferenceLevel(level);
            settings.OffsetFromLevel = OffsetFromLevel;
            settings.IsFindMyHost = IsFindMyHost;
            settings.CreateAssembly = CreateAssembly;
            settings.SetBaseElement(referenceElement);
            settings.SetFamilyNames(hostReferenceItems.Select(d => d.stableRef).ToList());
            settings.SetAlignToGrid(PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Random));
            scatterSettings = settings;
            return true;
        }
        catch (Exception)
        {
            scatterSettings = DisperseSettings.CreateDefault();
            return false;
        }
    }
    /// <summary>
    /// Maps the panel's properties onto a new DisperseSettings. It returns false with null settings
    /// when no host reference converts or when addMark is set and no marker can be made, and false
    /// with default settings when anything throws. Without addMark the base element stays null,
    /// which is enough for counting.
    /// </summary>
    public bool TryCreateSettings(Document doc, out DisperseSettings scatterSettings, bool addMark)
    {
        scatterSettings = null;
        try
        {
            var hostReferenceItems = new List<(Reference refer, string stableRef)>();
            // A reference that throws or gives a blank stable string is dropped; if every one
            // fails, the method returns false.
            foreach (var hostReference in HostReferences)
            {
                try
                {
                    string hostStableRef = hostReference.ConvertToStableRepresentation(doc);
                    if (string.IsNullOrWhiteSpace(hostStableRef) == false)
                    {
                        hostReferenceItems.Add((hostReference, hostStableRef));
                    }
                }
                catch (Exception) { }
            }
            if (hostReferenceItems.Any() == false)
            {
                return false;
            }

            Element referenceElement = null;
            if (addMark)
            {
                referenceElement = CurveLoopExtractor.CreateDirectShape(doc, hostReferenceItems.Select(d => d.refer).ToList(), ScatterState.titleText);
                if (referenceElement?.IsValidObject != true)
                    return false;
            }

            // Pattern match: a picked FamilyInstance counts only while it is still valid.
            bool isPick = PickOnScreenElement is FamilyInstance familyInstance1 && familyInstance1.IsValidObject;
            Element targetSource = isPick ? PickOnScreenElement : SelectedScatterItem?.Element;
            FamilySymbol scatterElement = null;
            if (SelectedScatterItem?.IsMultipleFamilies == true)
            {
                var familySymbolId = MultipleFamiliesItems.Where(d => d.FamilySymbolId != null && doc.GetElement(d.FamilySymbolId)?.IsValidObject == true).FirstOrDefault()?.FamilySymbolId;
                scatterElement = doc.GetElement(familySymbolId) as FamilySymbol;
            }
            else
            {
                // A picked instance supplies its own symbol; otherwise the combo's element is used
                // if it is a FamilySymbol.
                scatterElement = isPick
                    ? (PickOnScreenElement as FamilyInstance).Symbol
                    : SelectedScatterItem?.Element as FamilySymbol;
            }
            var level = SelectedLevelElement?.GetLevel()?.IsValidObject == true
                ? SelectedLevelElement.GetLevel()
                : new FilteredElementCollector(doc)
                    .OfClass(typeof(Level))
                    .Cast<Level>()
                    .OrderBy(d => d.Elevation)
                    .FirstOrDefault();

            var settings = new DisperseSettings();
            settings.SetUseCustomSpacing(isPick);
            settings.SetTargetElement(targetSource);
            settings.SetPlacementFamily(scatterElement);
            settings.IsMultipleFamilies = SelectedScatterItem?.IsMultipleFamilies == true;
            settings.SetMultipleFamiliesElements(MultipleFamiliesItems);
            settings.SetPlantingGroupName(PlantingGroupGuid);
            settings.AutomaticallyUpdateByPlantingGroup = AutomaticallyUpdateByPlantingGroup;
            settings.IsRandomRotation = IsRandomRotation;
            settings.RotationAngle = RotationAngle * 180 / Math.PI;
            settings.OffsetFromBoundary = OffsetFromBoundary;
            settings.GridLength = GridLength;
            settings.GridWidth = GridWidth;
            settings.IsWidthAndLengthSame = IsWidthAndLengthSame;
            settings.SetAlignToGrid(PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Random));
            settings.SetKeepInsideBoundary(PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Triangular));
            settings.SetMaxAttempts(RandomNumberOfElements);
            // The spacing floor is applied again, so the settings never carry less than 0.001.
            settings.NoOverlap = Math.Max(NoOverlap, minNoOverlap);
            settings.PlacementMethod = PlacementMethod;
            settings.GridRotation = GridRotation * 180 / Math.PI;
            settings.Randomizing = Randomizing;
            settings.SetKeepHostAssociation(SelectedLevelElement.IsGroupHeader());
            settings.SetReferenceLevel(level);
            settings.OffsetFromLevel = OffsetFromLevel;
            settings.IsFindMyHost = IsFindMyHost;
            settings.CreateAssembly = CreateAssembly;
            // Null when addMark is false.
            settings.SetBaseElement(referenceElement);
            settings.SetFamilyNames(hostReferenceItems.Select(d => d.stableRef).ToList());
            settings.SetAlignToGrid(PlacementMethod.Equals(DisperseElementsNew.Common.PlacementType.Random));
            scatterSettings = settings;
            return true;
        }
        catch (Exception)
        {
            scatterSettings = DisperseSettings.CreateDefault();
            return false;
        }
    }
    /// <summary>
    /// Rebuilds references from their stable strings in the given document; strings that throw or
    /// parse to null are skipped.
    /// </summary>
    public static List<Reference> ParseReferences(Document doc, IList<string> hostStableRepresentation)
    {
        var result = new List<Reference>();
        foreach (var hostReferenceString in hostStableRepresentation)
        {
            try
            {
                var hostReference = Reference.ParseFromStableRepresentation(doc, hostReferenceString);
                if (hostReference != null)
                {
                    result.Add(hostReference);
                }
            }
            catch (Exception)
            { }
        }
        return result;
    }

    /// <summary>
    /// Looks through the non-null references for the first element holding ScatterSettings JSON
    /// under the legacy key. When more than one reference was given, a yes/no dialog asks first.
    /// Yes returns planting-group settings built from that JSON and the panel's current settings;
    /// No or an error returns null, since only the first such element is considered.
    /// </summary>
    public DisperseSettings LoadSettingsFromReferences(IList<Reference> references)
    {
        ScatterSettings container = null;
        Element element = null;
        references = references.Where(d => d != null).ToList();
        foreach (var reference in references)
        {
            container = null;
            try
            {
                element = document.GetElement(reference);
                if (element?.IsValidObject != true)
                    continue;
                var value = ExtensibleStorageHelper.ReadEntityString(element, PlacementSettingsStore.LegacyFlagKey);
                if (string.IsNullOrWhiteSpace(value))
                    continue;
                // Unreadable or blank entries are skipped and the next reference is tried.
                container = JsonConvert.DeserializeObject<ScatterSettings>(value);
            }
            catch (Exception) { }
            if (container == null)
                continue;
            try
            {
                // With a single reference no dialog is shown and the stored settings are used
                // directly.
                var dialogResult = true;

                if (references.Count > 1)
                {
                    ScatterEventHandler.MainWindow?.Disable();
                    var td = new Autodesk.Revit.UI.TaskDialog(LocalizationHelper.Translate(ConstantPool.adp(469155473)))
                    {
                        TitleAutoPrefix = false,
                        MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconInformation,
                        MainInstruction = LocalizationHelper.Translate(ConstantPool.adp(469148781)),
                        CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Yes | Autodesk.Revit.UI.TaskDialogCommonButtons.No
                    };
                    dialogResult = td.Show().Equals(Autodesk.Revit.UI.TaskDialogResult.Yes);
                }
                if (dialogResult)
                {
                    DisperseSettings currentSettings = null;
                    try
                    {
                        // currentSettings is null when no host reference converts and default
                        // settings when building throws.
                        TryCreateSettings(document, out currentSettings, addMark: false);
                    }
                    catch (Exception) { }
                    return container?.CreatePlantingGroupSettings(document, currentSettings);
                }
            }
            catch (Exception) { }
            finally
            {
                ScatterEventHandler.MainWindow?.Enable();
            }
            // Reached after No or an error, so later references are never examined.
            break;
        }
        return null;
    }

    /// <summary>
    /// Runs only in edit-group mode and only after a level, level offset or assembly edit, and asks
    /// for confirmation. The placed elements come from the group host, which is disassembled or
    /// ungrouped, or else from the selected history entry's still-valid ids. A changed level is
    /// written to each element's level parameter, a new assembly is made when asked, and the
    /// settings are saved on the new host and in the document.
    /// </summary>
    public void ApplyEditGroupChanges()
    {
        try
        {
            if (!ScatterEventHandler.CurrentMode.Equals(DisperseElementsNew.Common.UIAreaScatterModes.EditGroupMode)) return;
            if (!(IsCreateAssemblyValueChanged || IsLevelElementChanged || IsLevelOffsetChanged)) return;
            ScatterEventHandler.MainWindow?.Disable();
            var td = new Autodesk.Revit.UI.TaskDialog(LocalizationHelper.Translate(ConstantPool.adp(469155473)))
            {
                MainContent = LocalizationHelper.Translate(ConstantPool.adp(469148734)),
                MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconInformation,
                CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Yes | Autodesk.Revit.UI.TaskDialogCommonButtons.No,
                DefaultButton = Autodesk.Revit.UI.TaskDialogResult.Yes,
                AllowCancellation = false,
                TitleAutoPrefix = false
            };
            if (td.Show().Equals(Autodesk.Revit.UI.TaskDialogResult.Yes))
            {
                TryCreateSettings(document, out DisperseSettings settings, true);
                // Null only when no host reference converted; an exception in TryCreateSettings
                // gives default settings instead.
                if (settings == null)
                    return;
                if (settings.GetHostElement()?.IsValidObject == true)
                {
                    settings.SetSelectedElementIds(PlacementTools.DisassembleOrUngroup(document, settings));
                }
                else
                {
                    if (SelectedHistoryElement?.Data != null)
                    {
                        settings.SetSelectedElementIds(SelectedHistoryElement.Data.GetSelectedElementIds().Where(d => IsValidElementId(d)).ToList());
                    }
                }
                if (IsLevelElementChanged && SelectedLevelElement?.GetLevel()?.IsValidObject == true)
                {
                    if (settings.GetSelectedElementIds().Any())
                    {
                        var t = new Transaction(document);
                        // A transaction is started only when the document isn't already
                        // modifiable, and only a started one is committed.
                        var eventStart = !document.IsModifiable;
                        if (eventStart)
                        {
                            t.Start(ConstantPool.adp(469149120));
                        }
                        foreach (var item in settings.GetSelectedElementIds())
                        {
                            try
                            {
                                var element = document.GetElement(item);
                                var informationData = element?.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
                                if (informationData == null)
                                    continue;
                                // Elements without the level parameter, or whose update throws,
                                // are skipped one by one.
                                informationData.Set(SelectedLevelElement?.GetLevel()?.Id);
                            }
                            catch (Exception)
                            { }
                        }
                        if (t.HasStarted())
                            t.Commit();
                    }
                }

                // The element returned by PlaceElement becomes the new host.
                if (settings.CreateAssembly)
                {
                    settings.SetHostElement(PlacementTools.PlaceElement(document, settings));
                }
                // Settings are kept on the host only when there is a valid host; the document copy
                // is written in every case.
                if (settings?.GetHostElement()?.IsValidObject == true)
                {
                    PlacementSettingsStore.SaveSettingsToElement(settings.GetHostElement(), settings);
                }
                PlacementSettingsStore.SaveSettings(document, settings);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            ScatterEventHandler.MainWindow?.Enable();
        }
    }

    /// <summary>
    /// Deletes every DirectShape in the document named with ScatterState.captionText, inside a
    /// transaction of its own unless one is already open.
    /// </summary>
    public void DeleteDirectShapes()
    {
        // Only the preview shapes that this panel created (named by CreatePreviewDirectShape) are collected.
        var result = new FilteredElementCollector(document)
                        .OfClass(typeof(DirectShape))
                        .Where(d => d.IsValidObject && d.Name == ScatterState.captionText).ToList();
        if (result.Any())
        {
            var transaction = new Transaction(document);
            var eventStart = !document.IsModifiable;
            if (eventStart)
            {
                transaction.Start(ConstantPool.adp(469149077));
            }
            try
            {
                // A failed delete is ignored, and the transaction is still committed.
                document?.Delete(result.Select(d => d.Id).ToList());
            }
            catch(Exception)
            {
            }
            if (transaction.HasStarted())
                transaction.Commit();
        }
    }

    /// <summary>
    /// Reads the outline stored on the element under the placement key and turns each root and
    /// child into a closed loop of lines. The loops are raised to the active view's level elevation
    /// (0 without one) and extruded one tolerance downward, then kept as a green, commented
    /// DirectShape named captionText with the stored guid attached. Returns null when there is no
    /// data, no loop, no solid or no shape.
    /// </summary>
    public DirectShape CreatePreviewDirectShape(Element element)
    {
        var rootGeometry = new List<CurveLoop>();
        // No stored data, or data without geometry roots, returns null before any transaction
        // starts.
        if (!ElementDataHelper.TryReadElementData(element, PlacementSettingsStore.PlacementFlagKey, out var guid, out var data) || data?.GeometryRoots?.Any() != true)
            return null;

        foreach (var geometryRoot in data.GeometryRoots)
        {
            try
            {
                var xyzArray = geometryRoot.Points.Select(d => d.ConvertToXYZ()).ToList();
                // Points closer than the tolerance are merged first; a loop left with fewer than
                // two points is skipped.
                xyzArray = RevitExtensions.RemoveShortSegments(xyzArray, UnitConstants.Tolerance);
                if (xyzArray.Count < 2)
                    continue;
                var curveArray = new List<Curve>();
                for (int i = 0; i < xyzArray.Count; i++)
                {
                    // The last point links back to the first, so four points give segments 0-1,
                    // 1-2, 2-3 and 3-0.
                    var j = i.Equals(xyzArray.Count - 1) ? 0 : i + 1;
                    curveArray.Add(Line.CreateBound(xyzArray[i], xyzArray[j]));
                }
                // A root that fails to form a loop is skipped together with all its children.
                rootGeometry.Add(CurveLoop.Create(curveArray));

                foreach (var child in geometryRoot.Children)
                {
                    try
                    {
                        xyzArray = child.Points.Select(d => d.ConvertToXYZ()).ToList();
                        xyzArray = RevitExtensions.RemoveShortSegments(xyzArray, UnitConstants.Tolerance);
                        if (xyzArray.Count < 2)
                            continue;
                        curveArray = new List<Curve>();
                        for (int i = 0; i < xyzArray.Count; i++)
                        {
                            var j = i.Equals(xyzArray.Count - 1) ? 0 : i + 1;
                            curveArray.Add(Line.CreateBound(xyzArray[i], xyzArray[j]));
                        }
                        // A failing child loop is skipped alone; the root and its other children
                        // stay.
                        rootGeometry.Add(CurveLoop.Create(curveArray));
                    }
                    catch (Exception)
                    { }
                }
            }
            catch (Exception)
            { }
        }
        if (!rootGeometry.Any())
            return null;

        #region Создаем дженерик модель
        var elevation = uiDocument?.ActiveGraphicalView?.GenLevel?.ProjectElevation ?? 0.0;
        // Every loop is moved to the same elevation, so the extrusion starts in one plane.
        rootGeometry = rootGeometry.Select(d => RevitExtensions.MoveCurveLoopToHeight(d, elevation)).ToList();
        Solid colSolid = null;
        try
        {
            // A solid extruded down along -Z by UnitConstants.Tolerance; any failure returns null.
            colSolid = GeometryCreationUtilities.CreateExtrusionGeometry(rootGeometry, XYZ.BasisZ.Negate(), UnitConstants.Tolerance);
        }
        catch (Exception)
        { }
        if (colSolid == null)
            return null;

        var transaction = new Transaction(document);
        var eventStart = document.IsModifiable == false;
        if (eventStart)
        {
            transaction.Start(ConstantPool.adp(469149105));
        }
        // When shape creation fails, a transaction started here is rolled back and null is
        // returned.
        DirectShape colDirectShape = CurveLoopExtractor.CreateDirectShape(document, new List<GeometryObject> { colSolid }, ScatterState.captionText);
        if (colDirectShape?.IsValidObject != true)
        {
            if (transaction.HasStarted())
                transaction.RollBack();
            return null;
        }

        RevitExtensions.SetDirectShapeOptionAsInt(colDirectShape, true);
        var informationData = colDirectShape.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        if (informationData != null)
        {
            // The comments parameter gets the caption text, when the shape has that parameter.
            informationData.Set(ScatterState.captionText);
        }

        var elementManager = new ScatterElementManager(document, new List<Element>());
        // An override built by a throwaway ScatterElementManager, with color RGB (0, 128, 0), is
        // applied to the shape in the views.
        var eventOverride = elementManager.CreateOverrideSettings(95, new Autodesk.Revit.DB.Color(0, 128, 0));
        var uiDoc = new UIDocument(document);
        RevitExtensions.ApplyOverridesToViews(uiDoc, colDirectShape, eventOverride, false);
        // The stored guid is copied under the legacy key, so the shape carries the same key the
        // source element had.
        if (!string.IsNullOrWhiteSpace(guid))
        {
            ExtensibleStorageHelper.WriteEntityString(colDirectShape, PlacementSettingsStore.LegacyFlagKey, guid);
        }
        if (transaction.HasStarted())
            transaction.Commit();
        #endregion Section
        return colDirectShape;
    }

    /// <summary>
    /// Matches only items with a valid element whose id equals the selected item's element id.
    /// </summary>
    private bool IsSelectedScatterItem(FamilySymbolItem item)
    {
        return item.Element?.IsValidObject == true && item.Element.Id.Equals(selectedScatterItem?.Element?.Id);
    }

    /// <summary>
    /// True when the item names a symbol that still exists in the document as a valid element.
    /// </summary>
    private bool IsValidMultipleFamiliesElement(MultipleFamiliesElement item)
    {
        return item.FamilySymbolId != null && document.GetElement(item.FamilySymbolId)?.IsValidObject == true;
    }
    /// <summary>
    /// True when the id refers to a valid element in the document.
    /// </summary>
    private bool IsValidElementId(Autodesk.Revit.DB.ElementId id)
    {
        return id != null && document.GetElement(id)?.IsValidObject == true;   
    }

    /// <summary>
    /// Shows the given settings and previews them; without settings, previews the panel's settings
    /// again only when they changed since the last preview.
    /// </summary>
    public void UpdateParamsAndPreview(DisperseSettings settings = null)
    {
        // Given settings always lead to a run; without them, a run happens only if something
        // changed since the last preview.
        if (settings != null)
            ApplySettings(settings);
        else if (!IsProfileSettingsChanged)
            return;
        CalculatePreview(null);
    }

    /// <summary>
    /// Reads the settings kept on the placed group back into the panel (with the family mix, method
    /// and grid of its planting group when the group follows it) and builds from the panel the settings
    /// of a new run over the group's hosts, or over the outline kept on the group when its hosts are
    /// gone; the group is their host element, which the run replaces. False when the group keeps no
    /// settings or no area to place in.
    /// </summary>
    public bool ReLoadDataByAssemblyInstance(Document doc, Element element, out DisperseSettings settings)
    {
        settings = null;
        // No settings stored on the element means there is nothing to reload.
        var stored = PlacementSettingsStore.LoadSettingsFromElement(element);
        if (stored == null)
            return false;
        // The planting group is looked up only when the stored settings follow it automatically.
        var group = stored.AutomaticallyUpdateByPlantingGroup ? ElementDataHelper.FindEntry(doc, stored.GetPlantingGroupName()) : null;
        if (group != null)
        {
            // The group supplies families, grid, level and method, while the boundary gap keeps
            // the stored offset.
            var groupSettings = new ScatterSettings { GuidValue = group.GuidValue, Name = group.Name, Types = group.Types, GridSize = group.GridSize, FloorId = group.FloorId, PlacingMethod = group.PlacingMethod, BoundaryGap = stored.OffsetFromBoundary };
            stored = groupSettings.CreatePlantingGroupSettings(doc, stored);
        }
        // Applying also sets the host references from the stored stable strings, which
        // TryCreateSettingsFromSource uses first.
        ApplySettings(stored);
        if (!TryCreateSettingsFromSource(doc, element, out settings))
            return false;
        // The group itself becomes the host element of the new run.
        settings.SetHostElement(element);
        return true;
    }

    /// <summary>
    /// The picked host references as the JSON list of their stable representations; null when there
    /// are none.
    /// </summary>
    public string ToEditGroupReferencesModeWithSave(IList<Reference> references)
    {
        // Null entries are skipped, and each remaining reference is converted against the panel's
        // document.
        var representations = references?.Where(r => r != null).Select(r => r.ConvertToStableRepresentation(document)).ToList();
        return representations?.Any() == true ? JsonConvert.SerializeObject(representations) : null;
    }

    /// <summary>
    /// Keeps the text on the project information of the document.
    /// </summary>
    public void WriteJObjectToProjectInfo(string text)
    {
        // Written to the document's project information under
        // PlacementSettingsStore.LegacyStatusKey.
        ExtensibleStorageHelper.WriteEntityString(document.ProjectInformation, PlacementSettingsStore.LegacyStatusKey, text);
    }
}
