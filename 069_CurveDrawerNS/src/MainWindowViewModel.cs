/*
 * View model for a WPF window that holds the drawing and modify options its controls bind to. It
 * pushes choices into a settings view model, the curve settings and the stage controller. Most
 * setters store the value and then call OnPropertyChanged with a name from
 * ResourceLookup.GetString; Plugin, Top, Height, Left and Width do not notify. Three text
 * properties recolor their text boxes on every set, depending on whether TryParseValue accepts the
 * text and the number is in range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Converters;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.ViewModel;
using CurveDrawerNS.Misc;
using Curve = Autodesk.Revit.DB.Curve;
using Document = Autodesk.Revit.DB.Document;

internal sealed partial class MainWindowViewModel: INotifyPropertyChanged
{
	private CurveDrawerNS.Misc.Plugin _plugin;

	private bool _isHandled;

	private readonly DocumentBase _documentBase;

	private CurveSettingsViewModel2 _alignmentToolsViewModel;

	private SolidColorBrush _additionalPanelBackground;

	private Brush _gradientBrush;

	/// <summary>
	/// Column counts exposed through notifying properties; no range check is applied on set.
	/// </summary>
	private int _curveStyleColumnsNumber;

	private int _functionColumnsNumber;

	private readonly ICurveSettings _curveSettings;

	private readonly IStageController _stageController;

	private Action<object> _actionCallback;

	/// <summary>
	/// Receives every value assigned to IsToggleButtonChecked after the change notification; when
	/// it is null nothing is called.
	/// </summary>
	private Action<object> _toggleButtonCheckedChanged;

	/// <summary>
	/// Holds whatever the toggle was last set to, which the setter handles as an EnvCurveType, a
	/// ModifyType or any other object.
	/// </summary>
	private object _toggleButtonChecked;

	private bool _isDeleteButtonChecked;

	private bool _isChain;

	private bool _isChainEnabled;

	private string _offsetString;

	private SolidColorBrush _offsetTextBoxBrush;

	private SolidColorBrush _modifyOffsetTextBoxBrush;

	private Visibility _offsetVisibility;

	private SolidColorBrush _radiusTextBoxBrush;

	private string _radiusString;

	private Visibility _radiusVisibility;

	private bool _isRadiusChecked;

	private bool _isCopyModify;

	private Visibility _modifyCopyVisibility;

	private bool _isModifyOffsetEnabled;

	private string _modifyOffsetString;

	private bool _isMultiple;

	/// <summary>
	/// Compared first in the OffsetMode setter, so assigning the current mode again has no effect.
	/// </summary>
	private DisplayMode _offsetMode;

	private readonly IReadyCheck _readyCheck;

	/// <summary>
	/// Passed to CurveSettingsViewModel2 when AlignmentToolsViewModel is first read; if it is still
	/// null then, the settings view model is built with null.
	/// </summary>
	private Document _revitDocument;

	private int _top;

	private int _height;

	private int _left;

	private int _width;

	private readonly double _sizeFactor;

	private UserControl _additionalPanel;

	private bool _isModifyMultipleEnabled;

	private bool _disjoin;

	private bool _isDisjoinEnabled;

	private bool _isPasteEnabled;

	private readonly ICurveListHolder _curveListHolder;

	private List<Curve> _curves;

	private bool _isCopyToClipboardEnabled;

	private bool _isCutToClipboardEnabled;

	private bool _disjoinRotate;

	private bool _copyRotate;

	private string _rotateAngleString;

	private bool _isRotationPointChangeAvailable;

	private bool _isMultipleAlign;

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Each read of these command properties builds a new RelayCommand, so every binding read gets
	/// a fresh instance.
	/// </summary>
	public RelayCommand<double?> SizeChangedCommand => new RelayCommand<double?>(OnSizeChanged);

	public RelayCommand<double?> CurveSizeChangedCommand => new RelayCommand<double?>(OnCurveSizeChanged);

	public RelayCommand<EnvCurveType> PushButtonDrawCommand => new RelayCommand<EnvCurveType>(OnPushButtonDraw);

	public RelayCommand<ModifyType> PushButtonActionCommand => new RelayCommand<ModifyType>(OnPushButtonAction);

	public RelayCommand PlaceRotationPointCommand => new RelayCommand(PlaceRotationPoint, null);

	public RelayCommand DefaultRotationPointCommand => new RelayCommand(SetDefaultRotationPoint, null);

	public RelayCommand SetFixedRotationalAngleCommand => new RelayCommand(SetFixedRotationalAngle, null);

	public RelayCommand GestureCommand => new RelayCommand(OnGesture, null);

	public CurveDrawerNS.Misc.Plugin Plugin
	{
		get => _plugin;
		set => _plugin = value;
	}

	public RelayCommand<bool> FinishCommand => new RelayCommand<bool>(Finish);

	public CurveSettingsViewModel2 AlignmentToolsViewModel
	{
		get
		{
			// Lazy creation on first read. The getter raises no notification, whereas the setter
			// below does.
			if (_alignmentToolsViewModel == null)
			{
				_alignmentToolsViewModel = new CurveSettingsViewModel2(_revitDocument);
			}
			return _alignmentToolsViewModel;
		}
		set
		{
			_alignmentToolsViewModel = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946297));
		}
	}

	public SolidColorBrush AdditionalPanelBackground
	{
		get => _additionalPanelBackground;
		set
		{
			_additionalPanelBackground = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946267));
		}
	}

	public Brush GradientBrush
	{
		get => _gradientBrush;
		set
		{
			_gradientBrush = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946363));
		}
	}

	public int CurveStyleColumnsNumber
	{
		get => _curveStyleColumnsNumber;
		set
		{
			_curveStyleColumnsNumber = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946327));
		}
	}

	public int FunctionColumnsNumber
	{
		get => _functionColumnsNumber;
		set
		{
			_functionColumnsNumber = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946409));
		}
	}

	public object IsToggleButtonChecked
	{
		get => _toggleButtonChecked;
		set
		{
			// A curve type different from the current one is pushed to the settings view model.
			// The same curve type matches neither branch and changes nothing there. Reading
			// AlignmentToolsViewModel here can itself trigger its lazy creation.
			if (value is EnvCurveType curveType && !curveType.Equals(AlignmentToolsViewModel.CurrentCurveType))
			{
				AlignmentToolsViewModel.CurrentCurveType = curveType;
			}
			else if (value is ModifyType modifyType && modifyType.Equals(ModifyType.Selection))
			{
				// Only ModifyType.Selection clears the current curve type to Undefined; other
				// ModifyType values leave it as it is.
				AlignmentToolsViewModel.CurrentCurveType = EnvCurveType.Undefined;
			}
			// The field, the notification and the callback all get the raw value whichever branch
			// ran, including values of other types.
			_toggleButtonChecked = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946381));
			_toggleButtonCheckedChanged?.Invoke(value);
		}
	}

	public bool IsDeleteButtonChecked
	{
		get => _isDeleteButtonChecked;
		set
		{
			_isDeleteButtonChecked = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946465));
		}
	}

	public bool IsChain
	{
		get => _isChain;
		set
		{
			_isChain = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946437));
		}
	}

	public bool IsChainEnabled
	{
		get => _isChainEnabled;
		set
		{
			_isChainEnabled = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946455));
		}
	}

	public string OffsetString
	{
		get => _offsetString;
		set
		{
			_offsetString = value;
			// Any text TryParseValue accepts is valid here, zero and negatives included, unlike
			// the radius and modify offset checks.
			OffsetTextBoxBrush = TryParseValue(_offsetString, out _) ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
			OnPropertyChanged(ResourceLookup.GetString(-1351946018));
		}
	}

	public SolidColorBrush OffsetTextBoxBrush
	{
		get => _offsetTextBoxBrush;
		set
		{
			_offsetTextBoxBrush = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946047));
		}
	}

	public SolidColorBrush ModifyOffsetTextBoxBrush
	{
		get => _modifyOffsetTextBoxBrush;
		set
		{
			_modifyOffsetTextBoxBrush = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946006));
		}
	}

	public Visibility OffsetVisibility
	{
		get => _offsetVisibility;
		set
		{
			_offsetVisibility = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946103));
		}
	}

	public SolidColorBrush RadiusTextBoxBrush
	{
		get => _radiusTextBoxBrush;
		set
		{
			_radiusTextBoxBrush = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946064));
		}
	}

	public string RadiusString
	{
		get => _radiusString;
		set
		{
			_radiusString = value;
			// Radius must also be strictly positive: a parsed value of 0 or -2 still gets the
			// invalid brush.
			RadiusTextBoxBrush = TryParseValue(_radiusString, out double radius) && radius > 0d ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
			OnPropertyChanged(ResourceLookup.GetString(-1351946151));
		}
	}

	public Visibility RadiusVisibility
	{
		get => _radiusVisibility;
		set
		{
			_radiusVisibility = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946164));
		}
	}

	public bool IsRadiusChecked
	{
		get => _isRadiusChecked;
		set
		{
			_isRadiusChecked = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946125));
		}
	}

	public bool IsCopyModify
	{
		get => _isCopyModify;
		set
		{
			_isCopyModify = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946215));
		}
	}

	public Visibility ModifyCopyVisibility
	{
		get => _modifyCopyVisibility;
		set
		{
			_modifyCopyVisibility = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946228));
		}
	}

	public bool IsModifyOffsetEnabled
	{
		get => _isModifyOffsetEnabled;
		set
		{
			_isModifyOffsetEnabled = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351946185));
		}
	}

	public string ModifyOffsetString
	{
		get => _modifyOffsetString;
		set
		{
			_modifyOffsetString = value;
			// The test is strictly greater than 1e-05, so a parsed 1e-05 shows as invalid while
			// 2e-05 shows as valid.
			ModifyOffsetTextBoxBrush = TryParseValue(_modifyOffsetString, out double offset) && offset > 1e-05 ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
			OnPropertyChanged(ResourceLookup.GetString(-1351945773));
		}
	}

	public bool IsMultiple
	{
		get => _isMultiple;
		set
		{
			_isMultiple = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945732));
		}
	}

	public DisplayMode OffsetMode
	{
		get => _offsetMode;
		set
		{
			// Without this guard, reassigning the same mode would reapply the offset options and
			// restart the stage.
			if (_offsetMode.Equals(value))
			{
				return;
			}
			_offsetMode = value;
			// The modify offset input is enabled only in Numerical mode and disabled for every
			// other mode.
			IsModifyOffsetEnabled = _offsetMode.Equals(DisplayMode.Numerical);
			// On each real mode change the order is fixed: enable flag, apply the offset options,
			// start the stage, then notify.
			_curveSettings.Apply(ModifyOptions.Offset);
			_stageController.Start();
			OnPropertyChanged(ResourceLookup.GetString(-1351945747));
		}
	}

	public int Top
	{
		get => _top;
		set => _top = value;
	}

	public int Height
	{
		get => _height;
		set => _height = value;
	}

	public int Left
	{
		get => _left;
		set => _left = value;
	}

	public int Width
	{
		get => _width;
		set => _width = value;
	}

	public UserControl AdditionalPanel
	{
		get => _additionalPanel;
		set
		{
			_additionalPanel = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945826));
		}
	}

	public bool IsModifyMultipleEnabled
	{
		get => _isModifyMultipleEnabled;
		set
		{
			_isModifyMultipleEnabled = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945852));
		}
	}

	public bool Disjoin
	{
		get => _disjoin;
		set
		{
			_disjoin = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945822));
		}
	}

	public bool IsDisjoinEnabled
	{
		get => _isDisjoinEnabled;
		set
		{
			_isDisjoinEnabled = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945904));
		}
	}

	public bool IsPasteEnabled
	{
		get => _isPasteEnabled;
		set
		{
			_isPasteEnabled = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945913));
		}
	}

	public bool IsCopyToClipboardEnabled
	{
		get => _isCopyToClipboardEnabled;
		set
		{
			_isCopyToClipboardEnabled = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945876));
		}
	}

	public bool IsCutToClipboardEnabled
	{
		get => _isCutToClipboardEnabled;
		set
		{
			_isCutToClipboardEnabled = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945973));
		}
	}

	public bool DisjoinRotate
	{
		get => _disjoinRotate;
		set
		{
			_disjoinRotate = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945943));
		}
	}

	public bool CopyRotate
	{
		get => _copyRotate;
		set
		{
			_copyRotate = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945507));
		}
	}

	public string RotateAngleString
	{
		get => _rotateAngleString;
		set
		{
			_rotateAngleString = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945522));
		}
	}

	public bool IsRotationPointChangeAvailable
	{
		get => _isRotationPointChangeAvailable;
		set
		{
			_isRotationPointChangeAvailable = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945482));
		}
	}

	public bool IsMultipleAlign
	{
		get => _isMultipleAlign;
		set
		{
			_isMultipleAlign = value;
			OnPropertyChanged(ResourceLookup.GetString(-1351945589));
		}
	}
}
