/*
 * Holds the state behind the scatter window: family type, picked element, count, spacing,
 * placement and rotation modes, angles, level, offset, assembly choice, trajectory and preview
 * history. It exposes them mostly as properties that raise PropertyChanged. Most setters that
 * alter a placement input also set IsProfileSettingsChanged, which recomputes
 * IsCalculatePreviewEnabled from the trajectory, so an edit re-arms the preview. Numeric setters
 * skip unchanged values and clamp into range. The constructor publishes the instance through the
 * static Current before Initialize runs. _IsLoaded and _IsHistorySelectionEnabled gate calls into
 * the override manager, flip logic and placement service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EnvironmentTextBox;
using LineScatterIoC_2025;
using ScatterOptions;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class ScatterViewModel : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	#region Main Rules, Draft and Sketch

	private Document _RevitDocument;
	public Document RevitDocument
	{
		get => this._RevitDocument;
		set { this._RevitDocument = value; this.OnPropertyChanged(nameof(RevitDocument)); }
	}

	private bool _AreMainControlsEnabled = false;
	public bool AreMainControlsEnabled
	{
		get => this._AreMainControlsEnabled; set
		{ this._AreMainControlsEnabled = value; this.OnPropertyChanged(nameof(AreMainControlsEnabled)); }
	}

	private bool _IsCancelEnabled = true;
	public bool IsCancelEnabled
	{
		get => this._IsCancelEnabled; set
		{ this._IsCancelEnabled = value; this.OnPropertyChanged(nameof(IsCancelEnabled)); }
	}

	private string _MainText = "";
	public string MainText
	{
		get => this._MainText; set
		{ this._MainText = value; this.OnPropertyChanged(nameof(MainText)); }
	}

	private Visibility _MainTextVisibility;
	public Visibility MainTextVisibility
	{
		get => this._MainTextVisibility; set
		{ this._MainTextVisibility = value; this.OnPropertyChanged(nameof(MainTextVisibility)); }
	}

	private System.Windows.Media.SolidColorBrush _MainTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
	public System.Windows.Media.SolidColorBrush MainTextColor
	{
		get { return this._MainTextColor; }
		set { this._MainTextColor = value; this.OnPropertyChanged(nameof(MainTextColor)); }
	}

	private UIDocument Document;
	public static ScatterViewModel Current;

	public ScatterViewModel(Document doc, ScatterSettings settings = null)
	{
		this._RevitDocument = doc;
		this.RevitDocument = doc;
		this.Document = new UIDocument(doc);
		// Current is assigned before Initialize, so anything Initialize reaches through the static
		// already sees this instance. Each new view model replaces it.
		Current = this;
		this.Initialize(settings);
	}

	private ScatterItem _SelectedScatterItem;
	public ScatterItem SelectedScatterItem
	{
		get => this._SelectedScatterItem;
		set
		{
			this._SelectedScatterItem = value;
			// Any assignment, even of the same item, marks the profile changed and so re-evaluates
			// preview availability.
			this.IsProfileSettingsChanged = true;
			this.OnPropertyChanged(nameof(SelectedScatterItem));
		}
	}

	private bool _IsKeepRelatedPositionEnabled;
	public bool IsKeepRelatedPositionEnabled
	{
		get => this._IsKeepRelatedPositionEnabled;
		set { this._IsKeepRelatedPositionEnabled = value; this.OnPropertyChanged(nameof(IsKeepRelatedPositionEnabled)); }
	}

	private string _PickOnScreenButtonText = "";
	public string PickOnScreenButtonText
	{
		get => this._PickOnScreenButtonText; set
		{ this._PickOnScreenButtonText = value; this.OnPropertyChanged(nameof(PickOnScreenButtonText)); }
	}

	private FamilyInstance _PickOnScreenElement;
	public FamilyInstance PickOnScreenElement
	{
		get => this._PickOnScreenElement;
		set
		{
			this._PickOnScreenElement = value;
			this.IsKeepRelatedPositionEnabled = value?.IsValidObject ?? false;
			// For null, !null ?? true is true. KeepRelatedPosition is therefore forced off
			// whenever the element is null or no longer valid, which also marks the profile
			// changed.
			if (!value?.IsValidObject ?? true)
			{
				this.KeepRelatedPosition = false;
			}
			this.IsProfileSettingsChanged = true;
			this.PickOnScreenButtonText = value?.IsValidObject ?? false
				? General.PickOnScreenElementPickButtonTextType2 : General.PickOnScreenElementPickButtonTextType1;
			// Before load the element is only stored. After load the override manager, if present,
			// gets the valid element, or the surface call when there is none.
			if (this._IsLoaded)
			{
				if (value?.IsValidObject ?? false)
				{
					this.elementOverrideManager?.PickOnScreen_Element(value);
				}
				else
				{
					this.elementOverrideManager?.PickOnScreen_Surface();
				}
			}
			this.OnPropertyChanged(nameof(PickOnScreenElement));
		}
	}

	private ObservableCollection<ScatterItem> _Families = new ObservableCollection<ScatterItem>();
	public ObservableCollection<ScatterItem> Families
	{
		get => this._Families;
		// The setter raises no notification, so a bound view only sees changes made inside the
		// current collection.
		set { this._Families = value; }
	}

	private bool _AreFamiliesAvailable = true;

	private string _RandomNumberOfElementsString = General.MaximumNumberOfElements.ToString();
	public string RandomNumberOfElementsString
	{
		get => this._RandomNumberOfElementsString;
		set
		{
			// The raw text is kept even when it does not parse. Only parseable text reaches
			// RandomNumberOfElements, and the text is not rewritten to the clamped value: "20000"
			// stays as typed while the count becomes 15000.
			this._RandomNumberOfElementsString = value;
			if (Int32.TryParse(value, out int intValue))
			{
				this.RandomNumberOfElements = intValue;
			}
			this.OnPropertyChanged(nameof(RandomNumberOfElementsString));
		}
	}

	private int _MaximumNumberOfElements = 15000;
	private int _RandomNumberOfElements = 100;
	public int RandomNumberOfElements
	{
		get => this._RandomNumberOfElements;
		set
		{
			// The equality test uses the raw value before clamping. Setting the current count
			// again changes nothing, but 20000 when the count is already 15000 passes, clamps to
			// 15000 and still marks the profile changed.
			if(value.Equals(this._RandomNumberOfElements))
			{ return; }
			// Clamped to 1..15000, for example -5 becomes 1.
			if (value < 1)
			{
				value = 1;
			}
			else if (value > this._MaximumNumberOfElements)
			{
				value = this._MaximumNumberOfElements;
			}
			this._RandomNumberOfElements = value;
			this.IsProfileSettingsChanged = true;
			this.OnPropertyChanged(nameof(RandomNumberOfElements));
		}
	}

	private bool _IsCalculatePreviewEnabled = false;
	public bool IsCalculatePreviewEnabled
	{
		get => this._IsCalculatePreviewEnabled;
		set
		{
			// Only true when a trajectory exists and holds at least one curve. A false value is
			// always accepted.
			this._IsCalculatePreviewEnabled = value ? this.TrajectoryCurveLoop?.Any() ?? false : false;
			this.OnPropertyChanged(nameof(IsCalculatePreviewEnabled));
		}
	}

	private List<ElementId> _RelatedElementsIds = new List<ElementId>();
	public List<ElementId> RelatedElementsIds
	{
		get => this._RelatedElementsIds;
		set { this._RelatedElementsIds = value; }
	}

	private bool _IsProfileSettingsChanged = false;
	public bool IsProfileSettingsChanged
	{
		get => this._IsProfileSettingsChanged;
		// IsCalculatePreviewEnabled is set first. Clearing the flag disables the preview, and
		// raising it enables the preview only if a trajectory is present.
		set { this.IsCalculatePreviewEnabled = value; this._IsProfileSettingsChanged = value; this.OnPropertyChanged(nameof(IsProfileSettingsChanged)); }
	}

	/// <summary>
	/// There is no backing field. Reads and writes go through the FlipDirectionValue overloads.
	/// </summary>
	public bool FlipDirection
	{
		get
		{
			return this.FlipDirectionValue();
		}
		set
		{
			this.FlipDirectionValue(value);
			this.IsProfileSettingsChanged = true;
			this.OnPropertyChanged(nameof(FlipDirection));
		}
	}

	private double _MinimumDistanceBetweenItems = 0.01;
	public RelayCommandWithResult IsValidDistanceBetweenItemsValueCommand { get; set; }
	private double _DistanceBetweenItems = UnitConstants.FeetPerMeter;
	public double DistanceBetweenItems
	{
		get => this._DistanceBetweenItems;
		set
		{
			if(value.Equals(this._DistanceBetweenItems))
			{ return; }
			// Values below 0.01 are raised to it, for example 0 becomes 0.01. There is no upper
			// bound.
			if (value < this._MinimumDistanceBetweenItems)
			{
				value = this._MinimumDistanceBetweenItems;
			}
			this._DistanceBetweenItems = value; this.IsProfileSettingsChanged = true; this.OnPropertyChanged(nameof(DistanceBetweenItems));
		}
	}

	private bool _AdaptToPathLength = false;
	public bool AdaptToPathLength
	{
		get => this._AdaptToPathLength;
		set
		{
			this._AdaptToPathLength = value; this.IsProfileSettingsChanged = true; this.OnPropertyChanged(nameof(AdaptToPathLength));
		}
	}

	/// <summary>
	/// Both option lists are fixed at construction and exposed without setters. Bindings select
	/// from them by mode value.
	/// </summary>
	private readonly ObservableCollection<PlacementOption> _PlacementMethods =
		new ObservableCollection<PlacementOption>
		{
				new PlacementOption(LineScatterIoC_2025.General.RegularPlacementText, ScatterMode.Regular, true),
				new PlacementOption(LineScatterIoC_2025.General.RandomPlacementText, ScatterMode.Random, true),
		};
	public ObservableCollection<PlacementOption> PlacementMethods
	{
		get => this._PlacementMethods;
	}

	private ScatterMode _PlacementMethod = ScatterMode.Regular;
	public ScatterMode PlacementMethod
	{
		get => this._PlacementMethod;
		set { this._PlacementMethod = value; this.IsProfileSettingsChanged = true; this.OnPropertyChanged(nameof(PlacementMethod)); }
	}

	private readonly ObservableCollection<RotateConditionItem> _RotateConditions =
		new ObservableCollection<RotateConditionItem>
		{
				new RotateConditionItem(LineScatterIoC_2025.General.RotateConditionsRandomRotation, RotationMode.RandomRotation, true),
				new RotateConditionItem(LineScatterIoC_2025.General.RotateConditionsSaveStartAngle, RotationMode.SaveStartAngle, true),
				new RotateConditionItem(LineScatterIoC_2025.General.RotateConditionsRotateWithLine, RotationMode.RotateWithLine, true),
		};
	public ObservableCollection<RotateConditionItem> RotateConditions
	{
		get => this._RotateConditions;
	}

	private RotationMode _RotateCondition = RotationMode.RandomRotation;
	public RotationMode RotateCondition
	{
		get => this._RotateCondition;
		set { this._RotateCondition = value; this.IsProfileSettingsChanged = true; this.OnPropertyChanged(nameof(RotateCondition)); }
	}

	/// <summary>
	/// Math.PI gives these limits in radians, ±π/2. Changing a limit does not re-clamp
	/// AdditionalAngle or mark the profile changed.
	/// </summary>
	private double _MinAngle = -Math.PI / 2;
	public double MinAngle
	{
		get => this._MinAngle;
		set { this._MinAngle = value; this.OnPropertyChanged(nameof(MinAngle)); }
	}
	private double _MaxAngle = Math.PI / 2;
	public double MaxAngle
	{
		get => this._MaxAngle;
		set { this._MaxAngle = value; this.OnPropertyChanged(nameof(MaxAngle)); }
	}

	private double _AdditionalAngle = 0;
	public double AdditionalAngle
	{
		get => this._AdditionalAngle;
		set
		{
			// Changes smaller than 0.001 are ignored. Otherwise the value is clamped, for example
			// 2.0 becomes π/2 ≈ 1.5708.
			if(Math.Abs(this._AdditionalAngle-value)<0.001)
			{ return; }
			if (value < MinAngle)
			{
				value = MinAngle;
			}
			else if (value > MaxAngle)
			{
				value = MaxAngle;
			}
			this._AdditionalAngle = value; this.IsProfileSettingsChanged = true; this.OnPropertyChanged(nameof(AdditionalAngle));
		}
	}

	private int _Randomizing = 0;
	public int Randomizing
	{
		get => this._Randomizing;
		set
		{
			if(value.Equals(this._Randomizing))
			{ return;}
			this._Randomizing = value; this.IsProfileSettingsChanged = true; this.OnPropertyChanged(nameof(Randomizing));
		}
	}

	private LevelItem _SelectedLevelElement;
	public LevelItem SelectedLevelElement
	{
		get => this._SelectedLevelElement;
		set
		{
			// Runs before the level is stored. A level without a valid element disables the host
			// option, and IsFindMyHostEnabled then forces IsFindMyHost off.
			this.IsFindMyHostEnabled = value?.GetElement()?.IsValidObject ?? false;
			this.IsProfileSettingsChanged = true;
			// Only while level tracking is on do level, offset and assembly edits raise their
			// Changed flags, which may enable OK.
			if (this.isLevelTrackingEnabled)
			{
				this.IsLevelElementChanged = true;
			}
			this._SelectedLevelElement = value;
			this.OnPropertyChanged(nameof(SelectedLevelElement));
		}
	}
	private ObservableCollection<LevelItem> _LevelElements = new ObservableCollection<LevelItem>();
	public ObservableCollection<LevelItem> LevelElements
	{
		get => this._LevelElements;
		set { this._LevelElements = value; }
	}

	private double _OffsetFromLevel = 0;
	public double OffsetFromLevel
	{
		get => this._OffsetFromLevel;
		set
		{
			if(value.Equals(this._OffsetFromLevel))
			{ return; }
			this._OffsetFromLevel = value; this.IsProfileSettingsChanged = true;
			if (this.isLevelTrackingEnabled)
			{
				this.IsLevelOffsetChanged = true;
			}
			this.OnPropertyChanged(nameof(OffsetFromLevel));
		}
	}

	private bool _CreateAssembly = true;
	public bool CreateAssembly
	{
		get => this._CreateAssembly;
		set
		{
			if (value.Equals(_CreateAssembly))
			{ return; }
			this._CreateAssembly = value; this.IsProfileSettingsChanged = true;
			if (this.isLevelTrackingEnabled)
			{
				this.IsCreateAssemblyValueChanged = true;
			}
			this.OnPropertyChanged(nameof(CreateAssembly));
		}
	}

	private bool _IsFindMyHostEnabled = false;
	public bool IsFindMyHostEnabled
	{
		get => this._IsFindMyHostEnabled;
		set
		{
			this._IsFindMyHostEnabled = value;
			// Turning the option off also clears IsFindMyHost, which marks the profile changed if
			// it was on.
			if (!value)
			{
				this.IsFindMyHost = false;
			}
			this.OnPropertyChanged(nameof(IsFindMyHostEnabled));
		}
	}

	private bool _IsFindMyHost = false;
	public bool IsFindMyHost
	{
		get => this._IsFindMyHost;
		set
		{
			if (value.Equals(this._IsFindMyHost))
			{ return; }
			this._IsFindMyHost = value; this.IsProfileSettingsChanged = true; this.OnPropertyChanged(nameof(IsFindMyHost));
		}
	}

	private UserControl _SelectionPanel;
	public UserControl SelectionPanel
	{
		get => this._SelectionPanel;
		set
		{
			this._SelectionPanel = value;
			this.OnPropertyChanged(nameof(SelectionPanel));
		}
	}

	private bool _IsOkEnabled = false;
	public bool IsOkEnabled
	{
		get => this._IsOkEnabled; set
		{ this._IsOkEnabled = value; this.OnPropertyChanged(nameof(IsOkEnabled)); }
	}

	private bool _IsCreateAssemblyValueChanged = false;
	public bool IsCreateAssemblyValueChanged
	{
		get => this._IsCreateAssemblyValueChanged;
		set
		{
			this._IsCreateAssemblyValueChanged = value;
			// OK is enabled only when the pending action equals RuleAvailable. Setting the flag
			// false never disables OK. The same rule is used by the level and offset flags below.
			if (value && ExternalEventHandler.pendingAction.Equals(ValueState.RuleAvailable))
			{
				this.IsOkEnabled = true;
			}
			this.OnPropertyChanged(nameof(IsCreateAssemblyValueChanged));
		}
	}

	private bool _IsLevelElementChanged = false;
	public bool IsLevelElementChanged
	{
		get => this._IsLevelElementChanged;
		set
		{
			this._IsLevelElementChanged = value;
			if (value && ExternalEventHandler.pendingAction.Equals(ValueState.RuleAvailable))
			{
				this.IsOkEnabled = true;
			}
			this.OnPropertyChanged(nameof(IsLevelElementChanged));
		}
	}

	private bool _IsLevelOffsetChanged = false;
	public bool IsLevelOffsetChanged
	{
		get => this._IsLevelOffsetChanged;
		set
		{
			this._IsLevelOffsetChanged = value;
			if (value && ExternalEventHandler.pendingAction.Equals(ValueState.RuleAvailable))
			{
				this.IsOkEnabled = true;
			}
			this.OnPropertyChanged(nameof(IsLevelOffsetChanged));
		}
	}

	private CurveLoop _TrajectoryCurveLoop = null;
	public CurveLoop TrajectoryCurveLoop
	{
		get => this._TrajectoryCurveLoop;
		// After load a new loop is passed to FlipDirectionValue. The setter itself does not
		// recompute IsCalculatePreviewEnabled.
		set { this._TrajectoryCurveLoop = value; if (this._IsLoaded) { this.FlipDirectionValue(value); } this.OnPropertyChanged(nameof(TrajectoryCurveLoop)); }
	}

	public DelegateCommand PickOnScreenCommand { get; set; }
	public DelegateCommand CalculatePreviewCommand { get; set; }
	private PlacementItem _SelectedHistoryElement;
	public PlacementItem SelectedHistoryElement
	{
		get => this._SelectedHistoryElement;
		set
		{
			this._SelectedHistoryElement = value;
			// Loading a history entry disables the main window, applies the entry's flip data,
			// serializes the profile and pushes it to the placement service. A null service gives
			// null, and !null ?? true returns early.
			if (this._IsHistorySelectionEnabled)
			{
				try
				{
					ExternalEventHandler.mainWindow?.Disable();
					this.FlipDirectionValue(value?.Data, true);
					var Parameters = this.SerializeProfile(this.RevitDocument, out var objectInfo);
					// Both early returns leave the setter after finally re-enables the window, so
					// the lines after the try block do not run on these paths.
					if (!Parameters) { return; }
					var success = this.placementService?.SetInitialValues(objectInfo, true, false);
					if (!success ?? true) { return; }
					this.IsProfileSettingsChanged = false;
					this.SetDistanceBetweenItemsRequestBased(false);
					// OK is enabled only when at least one preview is recorded in the history.
					this.IsOkEnabled = this.PreviewHistory.Any();
				}
				catch (Exception) { }
				finally
				{
					ExternalEventHandler.mainWindow?.Enable();
				}
			}
			// This runs after a successful load or a caught exception, so the false set inside the
			// try ends up true again.
			this.IsProfileSettingsChanged = true;
			this.OnPropertyChanged(nameof(SelectedHistoryElement));
		}
	}
	private readonly ObservableCollection<PlacementItem> _PreviewHistory = new ObservableCollection<PlacementItem>();
	public ObservableCollection<PlacementItem> PreviewHistory => this._PreviewHistory;

	private bool _KeepRelatedPosition = false;
	public bool KeepRelatedPosition
	{
		get => this._KeepRelatedPosition;
		set { this._KeepRelatedPosition = value; this.IsProfileSettingsChanged = true; this.OnPropertyChanged(nameof(KeepRelatedPosition)); }
	}

	private Visibility _FamilyAndTypePanelVisibilty = Visibility.Visible;
	public Visibility FamilyAndTypePanelVisibilty
	{
		get => this._FamilyAndTypePanelVisibilty;
		set { this._FamilyAndTypePanelVisibilty = value; this.OnPropertyChanged(nameof(FamilyAndTypePanelVisibilty)); }
	}

	/// <summary>
	/// Public working fields shared with other code. They raise no notifications.
	/// </summary>
	public DirectShape previewShape = null;
	public bool hasPendingChange = false;
	public bool isPreviewRefreshing = false;
	public ElementOverrideManager elementOverrideManager = null;
	public bool isPreviewLocked = false;
	public bool isLevelTrackingEnabled = false;
	internal ElementSelector placementService;
	private bool _IsHistorySelectionEnabled = false;
	/// <summary>
	/// Set after loading. Until then, trajectory and picked-element changes are only stored.
	/// </summary>
	private bool _IsLoaded = false;
	private bool _IsFirstLoad = true;
	#endregion
}
