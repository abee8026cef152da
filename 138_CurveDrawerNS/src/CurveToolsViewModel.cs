/*
 * Backs a WPF curve tools panel through INotifyPropertyChanged: most settable properties store
 * their field and raise PropertyChanged with a name taken from ResourceDecoder, so bound controls
 * refresh. Some setters do more. Text setters parse lengths and choose a valid or invalid brush,
 * the toggle setter syncs the current curve type on AlignmentToolsViewModel and then fires
 * toggleButtonChanged, and OffsetMode switches the sketch state to Modify mode and refreshes the
 * mode controller. Command properties wrap handler methods in a RelayCommand built on every read,
 * while Top, Height, Left and Width are plain storage with no notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.ViewModel;
using CurveDrawerNS.Misc;

/// <summary>
/// View model of the curve tools panel.
/// </summary>
internal sealed partial class CurveToolsViewModel : INotifyPropertyChanged
{
    private bool isUpdating;
    private readonly ViewOptions viewOptions;
    /// <summary>
    /// Created on first read of AlignmentToolsViewModel from the current document; a later
    /// assignment through the setter replaces it.
    /// </summary>
    private CurveDrawerViewModel alignmentToolsViewModel;
    private SolidColorBrush additionalPanelBackground;
    private Brush gradientBrush;
    private int curveStyleColumnsNumber;
    private int functionColumnsNumber;
    /// <summary>
    /// Used by the OffsetMode setter, which puts the state into Modify mode before modeController
    /// refreshes.
    /// </summary>
    private readonly SketchStateBase sketchState;
    private readonly ModeController modeController;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Action<object> toggleButtonChanging;

    /// <summary>
    /// Invoked with the new value at the end of the IsToggleButtonChecked setter; hidden from
    /// debugger variable windows.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Action<object> toggleButtonChanged;

    /// <summary>
    /// Typed as object because the toggle can hold an EnvCurveType or a ModifyType; the setter
    /// treats each differently.
    /// </summary>
    private object isToggleButtonChecked;
    private bool isDeleteButtonChecked;
    private bool isChain;
    private bool isChainEnabled;
    /// <summary>
    /// Raw user text; the setter does not reject bad input, it only shows validity through
    /// OffsetTextBoxBrush.
    /// </summary>
    private string offsetString;
    private SolidColorBrush offsetTextBoxBrush;
    private SolidColorBrush modifyOffsetTextBoxBrush;
    private Visibility offsetVisibility;
    private SolidColorBrush radiusTextBoxBrush;
    private string radiusString;
    private Visibility radiusVisibility;
    private bool isRadiusChecked;
    private bool isCopyModify;
    private Visibility modifyCopyVisibility;
    private bool isModifyOffsetEnabled;
    private string modifyOffsetString;
    private bool isMultiple;
    private Converters.OffsetKind offsetMode;
    private readonly UnitSettings unitSettings;
    /// <summary>
    /// Passed to CurveDrawerViewModel when AlignmentToolsViewModel is first read, so its value at
    /// that moment is the one the child view model gets.
    /// </summary>
    private Autodesk.Revit.DB.Document document;
    private int top;
    private int height;
    private int left;
    private int width;
    private readonly double baseSize;
    private UserControl additionalPanel;
    private bool isModifyMultipleEnabled;
    private bool disjoin;
    private bool isDisjoinEnabled;
    private bool isPasteEnabled;
    private readonly PlaneTracker planeTracker;
    private List<Autodesk.Revit.DB.Curve> curves;
    private bool isCopyToClipboardEnabled;
    private bool isCutToClipboardEnabled;
    private bool disjoinRotate;
    private bool copyRotate;
    private string rotateAngleString;
    private bool isRotationPointChangeAvailable;
    private bool isMultipleAlign;

    /// <inheritdoc/>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Each read builds a new RelayCommand around OnSizeChanged; the parameter is a nullable
    /// double.
    /// </summary>
    public RelayCommand<double?> SizeChangedCommand
    {
        get { return new RelayCommand<double?>(OnSizeChanged); }
    }

    public RelayCommand<double?> CurveSizeChangedCommand
    {
        get { return new RelayCommand<double?>(OnCurveSizeChanged); }
    }

    public RelayCommand<EnvCurveType> PushButtonDrawCommand
    {
        get { return new RelayCommand<EnvCurveType>(OnPushButtonDraw); }
    }

    public RelayCommand<ModifyType> PushButtonActionCommand
    {
        get { return new RelayCommand<ModifyType>(OnPushButtonAction); }
    }

    /// <summary>
    /// The RelayCommand receives OnPlaceRotationPoint and null as its second argument.
    /// </summary>
    public RelayCommand PlaceRotationPointCommand
    {
        get { return new RelayCommand(OnPlaceRotationPoint, null); }
    }

    public RelayCommand DefaultRotationPointCommand
    {
        get { return new RelayCommand(OnDefaultRotationPoint, null); }
    }

    public RelayCommand SetFixedRotationalAngleCommand
    {
        get { return new RelayCommand(OnSetFixedRotationalAngle, null); }
    }

    public RelayCommand GestureCommand
    {
        get { return new RelayCommand(OnGesture, null); }
    }

    public Plugin Plugin { get; set; }

    public RelayCommand<bool> FinishCommand
    {
        get { return new RelayCommand<bool>(OnFinish); }
    }

    /// <summary>
    /// Lazy getter: the first read creates the child view model, and later reads return the same
    /// instance until the setter assigns another.
    /// </summary>
    public CurveDrawerViewModel AlignmentToolsViewModel
    {
        get
        {
            if (alignmentToolsViewModel == null)
            {
                alignmentToolsViewModel = new CurveDrawerViewModel(document);
            }

            return alignmentToolsViewModel;
        }
        set
        {
            alignmentToolsViewModel = value;
            // Only the setter notifies; the lazy creation in the getter raises no PropertyChanged.
            OnPropertyChanged(ResourceDecoder.GetString(-359536150));
        }
    }

    public SolidColorBrush AdditionalPanelBackground
    {
        get { return additionalPanelBackground; }
        set
        {
            additionalPanelBackground = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359536180));
        }
    }

    public Brush GradientBrush
    {
        get { return gradientBrush; }
        set
        {
            gradientBrush = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533012));
        }
    }

    public int CurveStyleColumnsNumber
    {
        get { return curveStyleColumnsNumber; }
        set
        {
            curveStyleColumnsNumber = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533000));
        }
    }

    public int FunctionColumnsNumber
    {
        get { return functionColumnsNumber; }
        set
        {
            functionColumnsNumber = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533030));
        }
    }

    public object IsToggleButtonChecked
    {
        get { return isToggleButtonChecked; }
        set
        {
            // Assigns the curve type only when it differs from the current one. For example, a
            // value equal to the current type fails this test and also fails the ModifyType test,
            // so nothing changes on the child view model.
            if (value is EnvCurveType curveType && !curveType.Equals(AlignmentToolsViewModel.CurrentCurveType))
            {
                AlignmentToolsViewModel.CurrentCurveType = curveType;
            }
            else if (value is ModifyType modifyType && modifyType == ModifyType.Selection)
            {
                // Choosing the Selection action clears the drawing type to Undefined; other
                // ModifyType values leave the current curve type as it was.
                AlignmentToolsViewModel.CurrentCurveType = EnvCurveType.Undefined;
            }

            // The field is stored and PropertyChanged raised before the callback, so a handler
            // that reads IsToggleButtonChecked sees the new value.
            isToggleButtonChecked = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532930));
            toggleButtonChanged?.Invoke(value);
        }
    }

    public bool IsDeleteButtonChecked
    {
        get { return isDeleteButtonChecked; }
        set
        {
            isDeleteButtonChecked = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532974));
        }
    }

    public bool IsChain
    {
        get { return isChain; }
        set
        {
            isChain = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532874));
        }
    }

    public bool IsChainEnabled
    {
        get { return isChainEnabled; }
        set
        {
            isChainEnabled = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532872));
        }
    }

    public string OffsetString
    {
        get { return offsetString; }
        set
        {
            offsetString = value;
            // Any text TryParseLength accepts is valid here, with no sign check, unlike the radius
            // and modify offset. The brush property raises its own notification before this one.
            OffsetTextBoxBrush = TryParseLength(offsetString, out _) ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            OnPropertyChanged(ResourceDecoder.GetString(-359532907));
        }
    }

    public SolidColorBrush OffsetTextBoxBrush
    {
        get { return offsetTextBoxBrush; }
        set
        {
            offsetTextBoxBrush = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532832));
        }
    }

    public SolidColorBrush ModifyOffsetTextBoxBrush
    {
        get { return modifyOffsetTextBoxBrush; }
        set
        {
            modifyOffsetTextBoxBrush = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532807));
        }
    }

    public Visibility OffsetVisibility
    {
        get { return offsetVisibility; }
        set
        {
            offsetVisibility = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532840));
        }
    }

    public SolidColorBrush RadiusTextBoxBrush
    {
        get { return radiusTextBoxBrush; }
        set
        {
            radiusTextBoxBrush = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532749));
        }
    }

    /// <summary>
    /// The radius text must parse and be strictly positive to get ValidBrush.
    /// </summary>
    public string RadiusString
    {
        get { return radiusString; }
        set
        {
            radiusString = value;
            // For example, a parsed radius of 0 or a negative value gives InvalidBrush, as does
            // text that fails to parse.
            RadiusTextBoxBrush = TryParseLength(radiusString, out var radius) && radius > 0d ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            OnPropertyChanged(ResourceDecoder.GetString(-359532792));
        }
    }

    public Visibility RadiusVisibility
    {
        get { return radiusVisibility; }
        set
        {
            radiusVisibility = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532697));
        }
    }

    public bool IsRadiusChecked
    {
        get { return isRadiusChecked; }
        set
        {
            isRadiusChecked = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532674));
        }
    }

    public bool IsCopyModify
    {
        get { return isCopyModify; }
        set
        {
            isCopyModify = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532728));
        }
    }

    public Visibility ModifyCopyVisibility
    {
        get { return modifyCopyVisibility; }
        set
        {
            modifyCopyVisibility = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532633));
        }
    }

    public bool IsModifyOffsetEnabled
    {
        get { return isModifyOffsetEnabled; }
        set
        {
            isModifyOffsetEnabled = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532614));
        }
    }

    public string ModifyOffsetString
    {
        get { return modifyOffsetString; }
        set
        {
            modifyOffsetString = value;
            // The modify offset must be greater than 1e-05, so zero, negatives and exactly 1e-05
            // all get InvalidBrush.
            ModifyOffsetTextBoxBrush = TryParseLength(modifyOffsetString, out var offset) && offset > 1e-05 ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            OnPropertyChanged(ResourceDecoder.GetString(-359532642));
        }
    }

    public bool IsMultiple
    {
        get { return isMultiple; }
        set
        {
            isMultiple = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532553));
        }
    }

    public Converters.OffsetKind OffsetMode
    {
        get { return offsetMode; }
        set
        {
            // Setting the current value again does nothing: no mode switch, no refresh and no
            // notification.
            if (offsetMode != value)
            {
                offsetMode = value;
                // The offset text box is enabled only in Numerical mode; this assignment raises
                // the IsModifyOffsetEnabled notification before OffsetMode's own.
                IsModifyOffsetEnabled = offsetMode == Converters.OffsetKind.Numerical;
                // The mode is set to Modify before the controller refreshes, so the refresh works
                // on the new mode.
                sketchState.SetMode(ModeKind.Modify);
                modeController.Refresh();
                OnPropertyChanged(ResourceDecoder.GetString(-359532604));
            }
        }
    }

    /// <summary>
    /// No PropertyChanged here, nor in Height, Left or Width, so changes to these four are not
    /// pushed to bindings by this class.
    /// </summary>
    public int Top
    {
        get { return top; }
        set { top = value; }
    }

    public int Height
    {
        get { return height; }
        set { height = value; }
    }

    public int Left
    {
        get { return left; }
        set { left = value; }
    }

    public int Width
    {
        get { return width; }
        set { width = value; }
    }

    /// <summary>
    /// Replacing the panel raises a notification so the bound host can show the new control.
    /// </summary>
    public UserControl AdditionalPanel
    {
        get { return additionalPanel; }
        set
        {
            additionalPanel = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359532587));
        }
    }

    public bool IsModifyMultipleEnabled
    {
        get { return isModifyMultipleEnabled; }
        set
        {
            isModifyMultipleEnabled = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533521));
        }
    }

    /// <summary>
    /// Plain flag with notification; its value is not checked against IsDisjoinEnabled here.
    /// </summary>
    public bool Disjoin
    {
        get { return disjoin; }
        set
        {
            disjoin = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533567));
        }
    }

    public bool IsDisjoinEnabled
    {
        get { return isDisjoinEnabled; }
        set
        {
            isDisjoinEnabled = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533549));
        }
    }

    public bool IsPasteEnabled
    {
        get { return isPasteEnabled; }
        set
        {
            isPasteEnabled = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533462));
        }
    }

    public bool IsCopyToClipboardEnabled
    {
        get { return isCopyToClipboardEnabled; }
        set
        {
            isCopyToClipboardEnabled = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533497));
        }
    }

    public bool IsCutToClipboardEnabled
    {
        get { return isCutToClipboardEnabled; }
        set
        {
            isCutToClipboardEnabled = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533402));
        }
    }

    public bool DisjoinRotate
    {
        get { return disjoinRotate; }
        set
        {
            disjoinRotate = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533384));
        }
    }

    public bool CopyRotate
    {
        get { return copyRotate; }
        set
        {
            copyRotate = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533420));
        }
    }

    /// <summary>
    /// Stored as raw text; unlike the offset and radius strings, this setter does no parsing or
    /// brush update.
    /// </summary>
    public string RotateAngleString
    {
        get { return rotateAngleString; }
        set
        {
            rotateAngleString = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533339));
        }
    }

    public bool IsRotationPointChangeAvailable
    {
        get { return isRotationPointChangeAvailable; }
        set
        {
            isRotationPointChangeAvailable = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533315));
        }
    }

    /// <summary>
    /// Plain flag with notification and no other side effect.
    /// </summary>
    public bool IsMultipleAlign
    {
        get { return isMultipleAlign; }
        set
        {
            isMultipleAlign = value;
            OnPropertyChanged(ResourceDecoder.GetString(-359533274));
        }
    }
}
