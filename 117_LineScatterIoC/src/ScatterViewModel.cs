/*
 * Holds the state of a Revit dialog that scatters family instances along a trajectory curve loop,
 * exposed as properties that raise change notifications for WPF binding. Most setters that alter
 * the scatter result set IsProfileSettingsChanged, and that setter decides whether the Calculate
 * Preview command is enabled. The constructor registers the instance as Current, loads family
 * symbols and levels, creates the preview runner and element highlighter, and then applies
 * settings that were passed in or read from the document. CalculatePreview copies the properties
 * into an ArrayOptions through TryBuildSettings, runs it through previewRunner and records the run
 * in PreviewHistory. Selecting a history entry replays that entry's stored settings, and
 * UpdatePreviewShape draws the current trajectory as a DirectShape.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using EnvironmentTextBox;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class ScatterViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Points to the most recently constructed view model, because every constructor call
    /// overwrites it.
    /// </summary>
    public static ScatterViewModel Current;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The name passed here must match the property name exactly, as spelled, or bound controls
    /// will not refresh.
    /// </summary>
    protected void RaisePropertyChanged(string info)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
    }

    /// <summary>
    /// When settings is null, Initialize falls back to the data that RevitElementHelper reads from
    /// the document.
    /// </summary>
    public ScatterViewModel(Document document, ArrayOptions settings = null)
    {
        this.document = document;
        // Goes through the property setter, so the same field is assigned again and a notification
        // is raised for bindings.
        RevitDocument = document;

        // Wraps the same document and is used later for the active view's level and for on-screen
        // picking.
        uiDocument = new UIDocument(document);

        // Assigned before Initialize runs, so any code reached during initialization already sees
        // this instance as Current.
        Current = this;

        Initialize(settings);
    }
    private UIDocument uiDocument;
    private Document document;
    public Document RevitDocument
    {
        get
        {
            return document;
        }
        set
        {
            document = value;
            RaisePropertyChanged("RevitDocument");
        }
    }

    private bool areMainControlsEnabled = false;
    public bool AreMainControlsEnabled
    {
        get
        {
            return areMainControlsEnabled;
        }
        set
        {
            areMainControlsEnabled = value;

            RaisePropertyChanged("AreMainControlsEnabled");
        }
    }

    private bool isCancelEnabled = true;
    public bool IsCancelEnabled
    {
        get
        {
            return isCancelEnabled;
        }
        set
        {
            isCancelEnabled = value;

            RaisePropertyChanged("IsCancelEnabled");
        }
    }

    private string mainText = Localizer.Translate(StringResolver.mj(-865794790));
    public string MainText
    {
        get
        {
            return mainText;
        }
        set
        {
            mainText = value;

            RaisePropertyChanged("MainText");
        }
    }

    private Visibility mainTextVisibility;
    public Visibility MainTextVisibility
    {
        get
        {
            return mainTextVisibility;
        }
        set
        {
            mainTextVisibility = value;

            RaisePropertyChanged("MainTextVisibility");
        }
    }

    /// <summary>
    /// The status text is red by default.
    /// </summary>
    private SolidColorBrush mainTextColor = new SolidColorBrush(Colors.Red);
    public SolidColorBrush MainTextColor
    {
        get
        {
            return mainTextColor;
        }
        set
        {
            mainTextColor = value;

            RaisePropertyChanged("MainTextColor");
        }
    }

    private FamilySymbolViewModel selectedScatterItem;
    public FamilySymbolViewModel SelectedScatterItem
    {
        get
        {
            return selectedScatterItem;
        }
        set
        {
            selectedScatterItem = value;

            // Changing the family marks the settings dirty, which re-enables preview only if a
            // non-empty trajectory exists.
            IsProfileSettingsChanged = true;

            RaisePropertyChanged("SelectedScatterItem");
        }
    }

    private bool isKeepRelatedPositionEnabled = false;
    public bool IsKeepRelatedPositionEnabled
    {
        get
        {
            return isKeepRelatedPositionEnabled;
        }
        set
        {
            isKeepRelatedPositionEnabled = value;

            RaisePropertyChanged("IsKeepRelatedPositionEnabled");
        }
    }

    private string pickOnScreenButtonText = string.Empty;
    public string PickOnScreenButtonText
    {
        get
        {
            return pickOnScreenButtonText;
        }
        set
        {
            pickOnScreenButtonText = value;

            RaisePropertyChanged("PickOnScreenButtonText");
        }
    }

    private FamilyInstance pickOnScreenElement;
    public FamilyInstance PickOnScreenElement
    {
        get
        {
            return pickOnScreenElement;
        }
        // A valid picked instance enables the keep-related-position option. A null or deleted one
        // disables it and clears KeepRelatedPosition, so that option never stays on without an
        // element.
        set
        {
            pickOnScreenElement = value;

            IsKeepRelatedPositionEnabled = value?.IsValidObject == true;

            if (value?.IsValidObject != true)
            {
                KeepRelatedPosition = false;
            }

            IsProfileSettingsChanged = true;

            // The button text switches between two translated labels, depending on whether a valid
            // element is currently picked.
            PickOnScreenButtonText = value?.IsValidObject == true ? Localizer.Translate(StringResolver.mj(-865793387)) : Localizer.Translate(StringResolver.mj(-865793414));

            // During construction isLoaded is still false, so ApplySettings restoring a pick does
            // not touch highlights before the dialog is ready.
            if (isLoaded)
            {
                if (value?.IsValidObject == true)
                {
                    relatedElements?.HighlightElement(value);
                }
                else
                {
                    relatedElements?.DeleteHighlights();
                }
            }

            RaisePropertyChanged("PickOnScreenElement");
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ObservableCollection<FamilySymbolViewModel> families = new ObservableCollection<FamilySymbolViewModel>();
    public ObservableCollection<FamilySymbolViewModel> Families
    {
        get
        {
            return families;
        }
        set
        {
            families = value;
        }
    }

    /// <summary>
    /// While this is false, a family change made by code keeps the picked element. ApplySettings
    /// and DoPickOnScreen turn it off around SelectFamilyById so that choosing the picked
    /// instance's own family does not erase the pick.
    /// </summary>
    private bool clearPickOnSelectionChange = true;

    /// <summary>
    /// Handles the combo box SelectionChanged event. When the combo has no selection, it falls back
    /// to the first item flagged IsFamilyAndType, which can also be null.
    /// </summary>
    public void OnFamilySelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (WindowEventHandler.MainWindow?.FamilyComboBox == null)
        {
            return;
        }

        FamilySymbolViewModel selectedItem = (FamilySymbolViewModel)WindowEventHandler.MainWindow?.FamilyComboBox?.SelectedItem;

        if (selectedItem == null)
        {
            selectedItem = Families.FirstOrDefault(item => item.IsFamilyAndType);
        }

        SelectedScatterItem = selectedItem;

        if (clearPickOnSelectionChange)
        {
            PickOnScreenElement = null;
        }
    }
    /// <summary>
    /// Selects the matching family both in the combo box and in SelectedScatterItem. If the id is
    /// null, -1 is used, which is Revit's invalid id, so no symbol matches and the fallback
    /// applies: first the IsFamilyAndType item, then the first item of all.
    /// </summary>
    private void SelectFamilyById(ElementId id)
    {
        if (WindowEventHandler.MainWindow?.FamilyComboBox == null)
        {
            return;
        }

        try
        {
            var elementId = (long)-1;
            if (id != null)
            {
                elementId = id.IntegerValue;
            }

            var selectedItem = Families.FirstOrDefault(item => item.Element.Id.IntegerValue == elementId);

            if (selectedItem == null)
            {
                selectedItem = Families.FirstOrDefault(item => item.IsFamilyAndType) ?? Families.FirstOrDefault();
            }

            // If Families is empty, selectedItem is null and IndexOf returns -1, which clears the
            // combo box selection.
            var index = Families.IndexOf(selectedItem);

            // Setting SelectedIndex raises SelectionChanged, which calls OnFamilySelectionChanged.
            // SelectedScatterItem is assigned again below because no event fires when the index is
            // unchanged.
            WindowEventHandler.MainWindow.FamilyComboBox.SelectedIndex = index;

            SelectedScatterItem = selectedItem;
        }
        catch
        {

        }
    }

    private string randomNumberOfElementsString = StringResolver.mj(-865794807);
    public string RandomNumberOfElementsString
    {
        get
        {
            return randomNumberOfElementsString;
        }
        // The text is always stored, but only a parseable integer is forwarded. For example, "abc"
        // leaves the count unchanged, while "20000" is forwarded and then clamped to 15000 even
        // though the text still shows 20000.
        set
        {
            randomNumberOfElementsString = value;

            if ((int.TryParse(value, out int result)))
            {
                RandomNumberOfElements = result;
            }

            RaisePropertyChanged("RandomNumberOfElementsString");
        }
    }

    /// <summary>
    /// Upper bound for the element count, used by the RandomNumberOfElements setter.
    /// </summary>
    private int maxRandomNumberOfElements = 15000;

    private int randomNumberOfElements = 100;
    public int RandomNumberOfElements
    {
        get
        {
            return randomNumberOfElements;
        }
        // Equal values return early without marking the settings dirty. Otherwise the value is
        // clamped to the range 1..15000, so 0 or -5 becomes 1.
        set
        {
            if (value.Equals(randomNumberOfElements))
            {
                return;
            }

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

            RaisePropertyChanged("RandomNumberOfElements");
        }
    }

    private bool isCalculatePreviewEnabled = false;
    public bool IsCalculatePreviewEnabled
    {
        get
        {
            return isCalculatePreviewEnabled;
        }
        // A request to enable only takes effect when the trajectory holds at least one curve. With
        // no trajectory, a true request stores false.
        set
        {
            isCalculatePreviewEnabled = value ? TrajectoryCurveLoop?.Any() == true : false;

            RaisePropertyChanged("IsCalculatePreviewEnabled");
        }
    }

    /// <summary>
    /// Copied into every ArrayOptions by TryBuildSettings through SetElementIds.
    /// </summary>
    public List<ElementId> RelatedElementsIds
    {
        get
        {
            return relatedElementsIds;
        }
        set
        {
            relatedElementsIds = value;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<ElementId> relatedElementsIds = new List<ElementId>();
    private bool isProfileSettingsChanged = false;
    public bool IsProfileSettingsChanged
    {
        get
        {
            return isProfileSettingsChanged;
        }
        // IsCalculatePreviewEnabled is set before the flag is stored: true requests the preview
        // button (still subject to the trajectory check), and false always disables it.
        set
        {
            IsCalculatePreviewEnabled = value;

            isProfileSettingsChanged = value;

            RaisePropertyChanged("IsProfileSettingsChanged");
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool flipDirection = false;
    private bool GetFlipDirection()
    {
        return flipDirection;
    }
    private void SetFlipDirection(bool value)
    {
        flipDirection = value;
    }

    public bool FlipDirection
    {
        get
        {
            return GetFlipDirection();
        }
        set
        {
            SetFlipDirection(value);

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("FlipDirection");
        }
    }

    /// <summary>
    /// Wraps IsValidDistanceBetweenItemsValue as a predicate, and that method accepts only values
    /// strictly greater than zero.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private RelayCommandWithResult isValidDistanceBetweenItemsValueCommand;
    public RelayCommandWithResult IsValidDistanceBetweenItemsValueCommand
    {
        get
        {
            return isValidDistanceBetweenItemsValueCommand;
        }
        set
        {
            isValidDistanceBetweenItemsValueCommand = value;
        }
    }
    private bool IsValidDistanceBetweenItemsValue(double value)
    {
        return value > 0;
    }
    /// <summary>
    /// The distance setter clamps to this floor, so zero or negative input never reaches the
    /// settings as a zero spacing.
    /// </summary>
    private const double MinDistanceBetweenItems = 0.01;
    private double distanceBetweenItems = UnitConstants.MetersToFeet;
    public double DistanceBetweenItems
    {
        get
        {
            return distanceBetweenItems;
        }
        set
        {
            // The equality check runs before clamping. For example, -2 becomes 0.01; if 0.01 is
            // already stored, it is still written again and the settings are marked dirty.
            if (value.Equals(distanceBetweenItems))
            {
                return;
            }

            if (value < MinDistanceBetweenItems)
            {
                value = MinDistanceBetweenItems;
            }

            distanceBetweenItems = value;

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("DistanceBetweenItems");
        }
    }

    private bool adaptToPathLength = false;
    public bool AdaptToPathLength
    {
        get
        {
            return adaptToPathLength;
        }
        set
        {
            adaptToPathLength = value;

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("AdaptToPathLength");
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ObservableCollection<PlacementOption> placementMethods = new ObservableCollection<PlacementOption>()
    {
        new PlacementOption(Localizer.Translate(StringResolver.mj(-865794767)), ScatterOptions.ScatterMode.Regular, true),
        new PlacementOption(Localizer.Translate(StringResolver.mj(-865794783)), ScatterOptions.ScatterMode.Random, true)
    };
    public ObservableCollection<PlacementOption> PlacementMethods
    {
        get
        {
            return placementMethods;
        }
    }

    private ScatterOptions.ScatterMode placementMethod = ScatterOptions.ScatterMode.Regular;
    /// <summary>
    /// Besides marking the settings dirty, this value drives UpdateCalculatePreviewEnabled, which
    /// keeps preview available in any mode other than Regular.
    /// </summary>
    public ScatterOptions.ScatterMode PlacementMethod
    {
        get
        {
            return placementMethod;
        }
        set
        {
            placementMethod = value;

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("PlacementMethod");
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ObservableCollection<RotateOption> rotateConditions = new ObservableCollection<RotateOption>()
    {
        new RotateOption(Localizer.Translate(StringResolver.mj(-865794734)), ScatterOptions.RotationMode.RandomRotation, true),
        new RotateOption(Localizer.Translate(StringResolver.mj(-865794743)), ScatterOptions.RotationMode.SaveStartAngle, true),
        new RotateOption(Localizer.Translate(StringResolver.mj(-865794720)), ScatterOptions.RotationMode.RotateWithLine, true)
    };
    public ObservableCollection<RotateOption> RotateConditions
    {
        get
        {
            return rotateConditions;
        }
    }

    private ScatterOptions.RotationMode rotateCondition = ScatterOptions.RotationMode.RandomRotation;
    public ScatterOptions.RotationMode RotateCondition
    {
        get
        {
            return rotateCondition;
        }
        set
        {
            rotateCondition = value;

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("RotateCondition");
        }
    }

    /// <summary>
    /// MinAngle and MaxAngle bound AdditionalAngle in radians, defaulting to ±π/2. Changing them
    /// does not re-clamp the current AdditionalAngle and does not mark the settings dirty.
    /// </summary>
    private double minAngle = -Math.PI / 2;
    public double MinAngle
    {
        get
        {
            return minAngle;
        }
        set
        {
            minAngle = value;

            RaisePropertyChanged("MinAngle");
        }
    }

    private double maxAngle = Math.PI / 2;

    public double MaxAngle
    {
        get
        {
            return maxAngle;
        }
        set
        {
            maxAngle = value;

            RaisePropertyChanged("MaxAngle");
        }
    }

    private double additionalAngle = 0;
    public double AdditionalAngle
    {
        get
        {
            return additionalAngle;
        }
        set
        {
            // Changes smaller than 0.001 rad are ignored. Otherwise the value is clamped into
            // [MinAngle, MaxAngle]; with the defaults, 2.0 becomes about 1.5708.
            if (Math.Abs(additionalAngle - value) < 0.001)
            {
                return;
            }

            if (value < MinAngle)
            {
                value = MinAngle;
            }
            else if (value > MaxAngle)
            {
                value = MaxAngle;
            }

            additionalAngle = value;

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("AdditionalAngle");
        }
    }

    private int randomizing = 0;
    /// <summary>
    /// No range is enforced here. ApplySettings passes the absolute value of the stored setting, so
    /// a stored -3 arrives as 3.
    /// </summary>
    public int Randomizing
    {
        get
        {
            return randomizing;
        }
        set
        {
            if (value.Equals(randomizing))
            {
                return;
            }

            randomizing = value;

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("Randomizing");
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ObservableCollection<LevelItem> levelElements = new ObservableCollection<LevelItem>();

    private LevelItem selectedLevelElement;
    public LevelItem SelectedLevelElement
    {
        get
        {
            return selectedLevelElement;
        }
        set
        {
            // FindMyHost can be offered only when the chosen level is valid, and disabling it also
            // clears IsFindMyHost. This runs before the field is stored.
            IsFindMyHostEnabled = value?.GetLevel()?.IsValidObject == true;

            IsProfileSettingsChanged = true;

            // Level, offset and assembly edits count as changes only after the first successful
            // preview has set initialized.
            if (initialized)
            {
                IsLevelElementChanged = true;
            }

            selectedLevelElement = value;

            RaisePropertyChanged("SelectedLevelElement");
        }
    }

    public ObservableCollection<LevelItem> LevelElements
    {
        get
        {
            return levelElements;
        }
        set
        {
            levelElements = value;
        }
    }

    private double offsetFromLevel = 0;

    public double OffsetFromLevel
    {
        get
        {
            return offsetFromLevel;
        }
        set
        {
            if (value.Equals(offsetFromLevel))
            {
                return;
            }

            offsetFromLevel = value;

            IsProfileSettingsChanged = true;

            if (initialized)
            {
                IsLevelOffsetChanged = true;
            }

            RaisePropertyChanged("OffsetFromLevel");
        }
    }

    private bool createAssembly = true;
    /// <summary>
    /// When the window is in Edit state after initialization, toggling this enables OK through
    /// IsCreateAssemblyValueChanged, without requiring a new preview.
    /// </summary>
    public bool CreateAssembly
    {
        get
        {
            return createAssembly;
        }
        set
        {
            if (value.Equals(createAssembly))
            {
                return;
            }

            createAssembly = value;

            IsProfileSettingsChanged = true;

            if (initialized)
            {
                IsCreateAssemblyValueChanged = true;
            }

            RaisePropertyChanged("CreateAssembly");
        }
    }

    private bool isFindMyHostEnabled = false;
    public bool IsFindMyHostEnabled
    {
        get
        {
            return isFindMyHostEnabled;
        }
        set
        {
            // Turning availability off also clears the option itself, so IsFindMyHost cannot stay
            // true while it is disabled.
            isFindMyHostEnabled = value;

            if (!value)
            {
                IsFindMyHost = false;
            }

            RaisePropertyChanged("IsFindMyHostEnabled");
        }
    }

    private bool isFindMyHost = false;
    public bool IsFindMyHost
    {
        get
        {
            return isFindMyHost;
        }
        set
        {
            if (value.Equals(isFindMyHost))
            {
                return;
            }

            isFindMyHost = value;

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("IsFindMyHost");
        }
    }

    private UserControl selectionPanel;
    public UserControl SelectionPanel
    {
        get
        {
            return selectionPanel;
        }
        set
        {
            selectionPanel = value;

            RaisePropertyChanged("SelectionPanel");
        }
    }

    private bool isOkEnabled = default;
    public bool IsOkEnabled
    {
        get
        {
            return isOkEnabled;
        }
        set
        {
            isOkEnabled = value;

            RaisePropertyChanged("IsOkEnabled");
        }
    }

    private bool isCreateAssemblyValueChanged = false;
    public bool IsCreateAssemblyValueChanged
    {
        get
        {
            return isCreateAssemblyValueChanged;
        }
        set
        {
            isCreateAssemblyValueChanged = value;

            // In Edit state, the flags for assembly, level and offset each enable OK directly when
            // set, and CalculatePreview resets all three to false.
            if (value && WindowEventHandler.State.Equals(CommandResult.Edit))
            {
                IsOkEnabled = true;
            }

            RaisePropertyChanged("IsCreateAssemblyValueChanged");
        }
    }

    private bool isLevelElementChanged = false;
    public bool IsLevelElementChanged
    {
        get
        {
            return isLevelElementChanged;
        }
        set
        {
            isLevelElementChanged = value;

            if (value && WindowEventHandler.State.Equals(CommandResult.Edit))
            {
                IsOkEnabled = true;
            }

            RaisePropertyChanged("IsLevelElementChanged");
        }
    }

    private bool isLevelOffsetChanged = false;
    public bool IsLevelOffsetChanged
    {
        get
        {
            return isLevelOffsetChanged;
        }
        set
        {
            isLevelOffsetChanged = value;

            if (value && WindowEventHandler.State.Equals(CommandResult.Edit))
            {
                IsOkEnabled = true;
            }

            RaisePropertyChanged("IsLevelOffsetChanged");
        }
    }

    public bool pendingFlagOne = false;

    public bool pendingFlagTwo = false;

    /// <summary>
    /// Created in Initialize from the elements that pass the assembly filter, and used to highlight
    /// or unhighlight the picked instance.
    /// </summary>
    public ElementHighlighter relatedElements = null;

    /// <summary>
    /// True when the assembly-filtered collector found at least one element in the document.
    /// </summary>
    public bool hasElements = false;

    /// <summary>
    /// Becomes true after the first successful CalculatePreview, and from then on level, offset and
    /// assembly edits set their change flags.
    /// </summary>
    public bool initialized = false;

    internal ScatterTransactionRunner previewRunner;

    /// <summary>
    /// Set true as the last step of Initialize. Until then, no highlighting or preview-shape
    /// drawing happens, and ApplySettings clears the trajectory instead of restoring it.
    /// </summary>
    private bool isLoaded = false;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private CurveLoop trajectoryCurveLoop = null;
    public CurveLoop TrajectoryCurveLoop
    {
        get
        {
            return trajectoryCurveLoop;
        }
        set
        {
            // Once loaded, every assignment, including null, redraws the DirectShape preview.
            trajectoryCurveLoop = value;

            if (isLoaded)
            {
                UpdatePreviewShape(value);
            }

            RaisePropertyChanged("TrajectoryCurveLoop");
        }
    }

    /// <summary>
    /// The DirectShape that shows the trajectory, recreated whenever it is missing or has been
    /// deleted.
    /// </summary>
    public DirectShape previewShape = null;
    public void UpdatePreviewShape(CurveLoop curveLoop)
    {
        // A transaction is started only when the document is not already modifiable; otherwise the
        // changes join the transaction the caller already has open.
        var t = new Transaction(document);

        if (!document.IsModifiable)
        {
            t.Start("Update trajectory curve");
        }

        try
        {
            // The shape is created in the Generic Models category, and SetShapeOption(true) is
            // applied only on creation.
            if (previewShape?.IsValidObject != true)
            {
                previewShape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));

                previewShape?.SetShapeOption(true);
            }

            // A null or empty loop yields an empty curve list, which clears the drawn shape.
            var hasCurves = curveLoop?.Any() == true;

            var curves = hasCurves ? curveLoop.Select(curve => curve).ToList() : new List<Curve>();

            // The cached color-and-style pair is rebuilt with AppState.DefaultColor whenever its
            // line style is missing or no longer valid in the model.
            if (AppState.ColorAndStyle.Item2?.IsValidObject != true)
            {
                AppState.ColorAndStyle = (AppState.DefaultColor, AppState.CreateLineStyle(document, AppState.DefaultColor, 1, null));
            }

            if (AppState.ColorAndStyle.Item2?.IsValidObject == true)
            {
                foreach (Curve item in curves)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    // Each curve carries the cached line style so the preview draws in that style,
                    // and null entries are skipped.
                    item.SetGraphicsStyleId(AppState.ColorAndStyle.Item2.Id);
                }
            }

            previewShape?.SetShapeForViewTypes(curves.Select(curve => (GeometryObject)curve).ToList());
        }
        catch (Exception)
        {

        }

        // Exceptions above are caught and ignored, yet a transaction started here is still
        // committed.
        if (t.HasStarted())
        {
            t.Commit();
        }

        return;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private RelayCommand pickOnScreenCommand;
    public RelayCommand PickOnScreenCommand
    {
        get
        {
            return pickOnScreenCommand;
        }
        set
        {
            pickOnScreenCommand = value;
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private RelayCommand calculatePreviewCommand;
    public RelayCommand CalculatePreviewCommand
    {
        get
        {
            return calculatePreviewCommand;
        }
        set
        {
            calculatePreviewCommand = value;
        }
    }

    /// <summary>
    /// AddPreviewEntry turns this off while it selects the new entry, so the run that was just made
    /// is not replayed. It is turned back on so that a selection made by the user replays that
    /// entry.
    /// </summary>
    private bool historySelectionActive = false;

    private ScatterItem selectedHistoryElement;
    public ScatterItem SelectedHistoryElement
    {
        get
        {
            return selectedHistoryElement;
        }
        set
        {
            // Replaying applies the entry's stored settings with comeFromHistory true, which
            // restores a copy of its trajectory. It then rebuilds ArrayOptions and runs the
            // scatter again, with the window disabled for the duration.
            selectedHistoryElement = value;

            if (historySelectionActive)
            {
                try
                {
                    WindowEventHandler.MainWindow?.Disable();

                    ApplySettings(value?.Data, true);

                    bool built = TryBuildSettings(document, out ArrayOptions settings);

                    if (!built)
                    {
                        return;
                    }

                    var runResult = previewRunner?.RunScatter(settings, true, false);

                    if (runResult != true)
                    {
                        return;
                    }

                    IsProfileSettingsChanged = false;

                    UpdateCalculatePreviewEnabled(false);

                    // OK becomes available once at least one preview run has been recorded.
                    IsOkEnabled = PreviewHistory.Any();
                }
                catch (Exception)
                {
                }
                finally
                {
                    WindowEventHandler.MainWindow?.Enable();
                }
            }

            // Reached when replay is off, when replay succeeds, or when replay throws; the early
            // returns above skip it because of their return statements.
            IsProfileSettingsChanged = true;

            RaisePropertyChanged("SelectedHistoryElement");
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ObservableCollection<ScatterItem> previewHistory = new ObservableCollection<ScatterItem>();
    public ObservableCollection<ScatterItem> PreviewHistory
    {
        get
        {
            return previewHistory;
        }
    }
    public void AddPreviewEntry(ArrayOptions settings)
    {
        // Each entry's index is the history count before it is added, so entries are numbered 0,
        // 1, 2 in the order they were created.
        var item = new ScatterItem(PreviewHistory.Count, settings);

        PreviewHistory.Add(item);

        if (item != null)
        {
            historySelectionActive = false;
            SelectedHistoryElement = item;
            try
            {
                // Errors from scrolling the list are caught and ignored.
                WindowEventHandler.MainWindow?.ItemsListView?.ScrollIntoView(SelectedHistoryElement);
            }
            catch
            {

            }
            historySelectionActive = true;
        }
    }

    private bool keepRelatedPosition = false;
    public bool KeepRelatedPosition
    {
        get
        {
            return keepRelatedPosition;
        }
        set
        {
            keepRelatedPosition = value;

            IsProfileSettingsChanged = true;

            RaisePropertyChanged("KeepRelatedPosition");
        }
    }

    private Visibility familyAndTypePanelVisibility = Visibility.Visible;
    public Visibility FamilyAndTypePanelVisibilty
    {
        get
        {
            return familyAndTypePanelVisibility;
        }
        set
        {
            familyAndTypePanelVisibility = value;

            RaisePropertyChanged("FamilyAndTypePanelVisibilty");
        }
    }

    /// <summary>
    /// A null page is ignored. A page is swapped in only when its type name differs from the
    /// current panel's, so passing a new instance of the same type keeps the existing panel.
    /// </summary>
    public void SetSelectionPanel(UserControl page)
    {
        if (page == null)
        {
            return;
        }

        if (SelectionPanel == null || !SelectionPanel.GetType().Name.Equals(page.GetType().Name))
        {
            SelectionPanel = page;
        }
    }

    /// <summary>
    /// The order matters: ApplySettings needs Families and LevelElements filled, and it runs while
    /// isLoaded is still false. As a result, the trajectory starts out null, no highlights are
    /// drawn, and the isCalculatePreviewEnabled field ends up true.
    /// </summary>
    private void Initialize(ArrayOptions settings)
    {
        LoadFamilies(document);

        previewRunner = new ScatterTransactionRunner(document, this);

        PickOnScreenCommand = new RelayCommand(PickOnScreen, null);
        CalculatePreviewCommand = new RelayCommand(CalculatePreview, null);
        IsValidDistanceBetweenItemsValueCommand = new RelayCommandWithResult(new Predicate<double>(IsValidDistanceBetweenItemsValue));

        // Collects from the whole document, filtered by the assembly filter, and feeds both
        // hasElements and the highlighter.
        var allElementsInView = new FilteredElementCollector(document).WherePasses(new AssemblySelectionFilter().assemblyFilter).ToList();

        hasElements = CollectionHelper.IsNotNullOrEmpty(allElementsInView);

        relatedElements = new ElementHighlighter(document, allElementsInView);

        var levels = GetLevelItems();
        LevelElements = new ObservableCollection<LevelItem>(levels);

        // GenLevel is null for views that have no level, and in that case the lowest level is
        // chosen instead.
        var activeLevel = uiDocument?.ActiveGraphicalView?.GenLevel?.IsValidObject == true ? uiDocument.ActiveGraphicalView.GenLevel : null;

        // If the active view's level is not in the list, FirstOrDefault returns null and no level
        // is selected.
        SelectedLevelElement = activeLevel?.IsValidObject == true ? LevelElements.FirstOrDefault(levelItem => levelItem.GetLevel()?.Id == activeLevel.Id)
            : LevelElements.FirstOrDefault();

        if (settings == null)
        {
            settings = RevitElementHelper.GetDocumentData(document);
        }

        ApplySettings(settings, false);

        isLoaded = true;
    }
    /// <summary>
    /// Wraps each valid FamilySymbol, groups the wrappers by GroupTitle, sorts them by element id,
    /// and hands the view to the combo box when the window exists.
    /// </summary>
    private void LoadFamilies(Document sourceDocument)
    {
        var listDC = new List<FamilySymbolViewModel>();

        var nominalDataContexts = new FilteredElementCollector(sourceDocument).OfClass(typeof(FamilySymbol)).Where((Element e) => e.IsValidObject).Cast<FamilySymbol>().Select(symbol => new FamilySymbolViewModel(symbol)).ToList();

        listDC.AddRange(nominalDataContexts);

        var nominalView = new ListCollectionView(listDC);

        nominalView.GroupDescriptions.Add(new PropertyGroupDescription("GroupTitle"));

        nominalView.SortDescriptions.Add(new SortDescription("Element.Id.IntegerValue", ListSortDirection.Ascending));

        if (WindowEventHandler.MainWindow?.FamilyComboBox != null)
        {
            WindowEventHandler.MainWindow.FamilyComboBox.ItemsSource = nominalView;
        }

        var familiesCollection = new List<FamilySymbolViewModel>();

        int count = 0;

        // Families is filled in the view's order, and SelectFamilyById relies on that order when
        // it turns a position in Families into the combo box's SelectedIndex.
        while (count < nominalView.Count)
        {
            familiesCollection.Add((FamilySymbolViewModel)nominalView.GetItemAt(count));

            count++;
        }

        Families = new ObservableCollection<FamilySymbolViewModel>(familiesCollection);

        if (WindowEventHandler.MainWindow?.FamilyComboBox != null)
        {
            WindowEventHandler.MainWindow.FamilyComboBox.SelectionChanged += new SelectionChangedEventHandler(OnFamilySelectionChanged);
        }

        return;
    }

    /// <summary>
    /// Levels are returned in ascending elevation, so the first item is the lowest level.
    /// </summary>
    private List<LevelItem> GetLevelItems()
    {
        var list = new List<LevelItem>();

        var levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().OrderBy(level => level.Elevation);

        list.AddRange(levels.Select(level => new LevelItem(level)));

        return list;
    }

    /// <summary>
    /// A null settings object is ignored. The count, distance and randomizing values are passed
    /// through Math.Abs, so a stored count of -50 becomes the text "50" and then the count 50.
    /// </summary>
    public void ApplySettings(ArrayOptions settings, bool comeFromHistory)
    {
        if (settings == null)
        {
            return;
        }

        KeepRelatedPosition = settings.KeepRelatedPosition;
        PlacementMethod = settings.PlacementMethod;
        RandomNumberOfElementsString = Math.Abs(settings.GetItemCount()).ToString();
        DistanceBetweenItems = Math.Abs(settings.DistanceBetweenItems);
        FlipDirection = settings.FlipDirection;
        AdaptToPathLength = settings.AdaptToPathLength;
        RotateCondition = settings.RotateCondition;
        AdditionalAngle = settings.AdditionalAngle;
        Randomizing = Math.Abs(settings.Randomizing);

        // Before loading, the trajectory is cleared. After loading it is replaced only when
        // restoring from history, and other calls leave it as it is.
        if (!isLoaded)
        {
            TrajectoryCurveLoop = null;
        }
        else if (comeFromHistory)
        {
            TrajectoryCurveLoop = settings?.GetPathCurveLoop() != null ? CurveLoop.CreateViaCopy(settings.GetPathCurveLoop()) : null;
        }

        // The stored level is matched by id, falling back to the first (lowest) level when the
        // stored level is missing or absent from the list.
        var level = LevelElements.FirstOrDefault(levelItem => levelItem.GetLevel()?.Id == settings.GetLevel()?.Id);
        SelectedLevelElement = level ?? LevelElements.FirstOrDefault();
        OffsetFromLevel = settings.OffsetFromLevel;

        IsFindMyHost = settings.IsFindMyHost;

        CreateAssembly = settings.CreateAssembly;

        PickOnScreenElement = settings.GetFamilyInstance()?.IsValidObject == true ? settings.GetFamilyInstance() : null;

        // Family priority: the stored symbol, then the symbol of the picked instance, then the
        // first IsFamilyAndType item, and finally the first symbol of all.
        FamilySymbolViewModel scatterItem = Families.FirstOrDefault(item => item.IsFamilyAndType);

        if (settings?.GetFamilySymbol()?.IsValidObject == true)
        {
            var found = Families.FirstOrDefault(item => item.Element.Id == settings.GetFamilySymbol().Id);

            found = found ?? Families.FirstOrDefault(item => item.IsFamilyAndType);

            scatterItem = found;
        }
        else if (PickOnScreenElement?.IsValidObject == true)
        {
            var found = Families.FirstOrDefault(item => item.Element.Id == ((FamilyInstance)PickOnScreenElement).Symbol.Id);

            found = found ?? Families.FirstOrDefault(item => item.IsFamilyAndType);

            scatterItem = found;
        }

        if (scatterItem?.Element?.IsValidObject != true)
        {
            scatterItem = Families.FirstOrDefault(item => item.IsFamilyAndType) ?? Families.FirstOrDefault();
        }

        // Clearing is suppressed so that selecting the restored family does not drop the restored
        // pick through OnFamilySelectionChanged.
        clearPickOnSelectionChange = false;

        SelectFamilyById(scatterItem?.Element?.Id);

        clearPickOnSelectionChange = true;

        // Writes the field directly, bypassing the trajectory check and the notification: it is
        // true during Initialize and false on every later call.
        isCalculatePreviewEnabled = !isLoaded;
    }

    private void CalculatePreview(object parameter)
    {
        try
        {
            // isPreviewIdle blocks re-entry while a run is in progress. The finally block restores
            // it and re-enables the window even after an early return.
            if (isPreviewIdle == false)
            {
                return;
            }

            isPreviewIdle = false;

            WindowEventHandler.MainWindow?.Disable();

            bool built = TryBuildSettings(document, out ArrayOptions settings);

            if (!built)
            {
                return;
            }

            var runResult = previewRunner?.RunScatter(settings, true, true);

            if (runResult != true)
            {
                return;
            }

            // An entry is added to history only when the settings hold element ids once RunScatter
            // returns.
            var hasElementIds = CollectionHelper.IsNotNullOrEmpty(settings.GetElementIds());

            if (hasElementIds)
            {
                AddPreviewEntry(settings);
            }

            IsProfileSettingsChanged = false;

            UpdateCalculatePreviewEnabled(false);

            IsOkEnabled = PreviewHistory.Any();

            IsCreateAssemblyValueChanged = false;

            IsLevelElementChanged = false;

            IsLevelOffsetChanged = false;

            initialized = true;
        }
        catch (Exception)
        {
        }
        finally
        {
            isPreviewIdle = true;

            WindowEventHandler.MainWindow?.Enable();
        }
    }

    private bool isPreviewIdle = true;
    /// <summary>
    /// In Regular mode, an explicit value wins and null falls back to IsProfileSettingsChanged. In
    /// any other mode, enabling is requested regardless, so a Random preview stays re-runnable
    /// whenever a trajectory exists.
    /// </summary>
    private void UpdateCalculatePreviewEnabled(bool? value)
    {
        if (PlacementMethod.Equals(ScatterOptions.ScatterMode.Regular))
        {
            if (value != null)
            {
                IsCalculatePreviewEnabled = (bool)value;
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

    private void PickOnScreen(object parameter)
    {
        // The button acts as a toggle: with a valid pick, pressing it only clears that pick.
        if (PickOnScreenElement?.IsValidObject == true)
        {
            PickOnScreenElement = null;
            return;
        }

        // The pick itself is deferred. DoPickOnScreen is stored as the ReselectAction and an
        // Escape key is sent, and the finally block in DoPickOnScreen restores RequestPick.
        EditModeController.ReselectAction = new Action(DoPickOnScreen);

        WindowNative.SendEscapeKey(false);
    }

    void DoPickOnScreen()
    {
        try
        {
            // Settings are built first because the host element they carry restricts which
            // elements the AssemblyMemberFilter lets the user pick.
            var built = TryBuildSettings(document, out ArrayOptions settings);

            if (!built)
            {
                return;
            }

            WindowEventHandler.MainWindow?.Disable();

            uiDocument?.EnsureValidActiveView();

            var element = document.GetElement(uiDocument.Selection.PickObject(ObjectType.Element, new AssemblyMemberFilter(settings?.GetHostElement()), Localizer.Translate(StringResolver.mj(-865793648))));

            // A picked element that is not a FamilyInstance leaves the current pick unchanged.
            if (!(element is FamilyInstance hostInstance))
            {
                return;
            }

            PickOnScreenElement = hostInstance;

            clearPickOnSelectionChange = false;

            SelectFamilyById(hostInstance.Symbol.Id);

            clearPickOnSelectionChange = true;
        }
        catch (Exception)
        {
            // Any failure, including the user cancelling PickObject, clears the pick.
            PickOnScreenElement = null;
        }
        finally
        {
            EditModeController.ReselectAction = EditModeController.RequestPick;

            WindowEventHandler.MainWindow?.Enable();
        }
    }

    public bool TryBuildSettings(Document targetDocument, out ArrayOptions settings)
    {
        settings = null;

        try
        {
            // Without a valid selected level, the lowest level in the target document is used,
            // which can be null if the document has no levels.
            var level = SelectedLevelElement?.GetLevel()?.IsValidObject == true ? SelectedLevelElement.GetLevel()
                : new FilteredElementCollector(targetDocument).OfClass(typeof(Level)).Cast<Level>().OrderBy(item => item.Elevation).FirstOrDefault();

            var result = new ArrayOptions();

            result.KeepRelatedPosition = KeepRelatedPosition;
            result.SetFamilyInstance(PickOnScreenElement);
            result.SetFamilySymbol(SelectedScatterItem?.Element as FamilySymbol);
            result.PlacementMethod = PlacementMethod;
            result.SetItemCount(RandomNumberOfElements);
            result.DistanceBetweenItems = Math.Abs(DistanceBetweenItems);
            result.FlipDirection = FlipDirection;
            result.AdaptToPathLength = AdaptToPathLength;
            result.RotateCondition = RotateCondition;
            result.AdditionalAngle = AdditionalAngle;
            result.Randomizing = Randomizing;
            result.SetLevel(level);
            result.OffsetFromLevel = OffsetFromLevel;
            result.IsFindMyHost = IsFindMyHost;
            result.CreateAssembly = CreateAssembly;
            result.SetElementIds(RelatedElementsIds);
            // The trajectory is copied so that later edits to TrajectoryCurveLoop do not alter
            // settings already stored in history.
            result.SetPathCurveLoop(TrajectoryCurveLoop != null ? CurveLoop.CreateViaCopy(TrajectoryCurveLoop) : null);
            settings = result;
            return true;
        }
        catch (Exception)
        {
            // On failure the caller receives default options, but it checks the false result and
            // stops before using them.
            settings = ArrayOptions.CreateDefault();
            return false;
        }
    }
}
