/*
 * Backs a WPF panel for drawing and modifying curves in one Revit document, exposing commands,
 * validated text inputs and layout values to bindings. Commands turn into calls on the
 * ICurveTypeSelector (a mode, a pick status, a modify type or a curve type). Most of them then
 * move focus to the ribbon and call Pause on the IWorkflow, while FinishEditing and OffsetMode can
 * call Start instead. Text inputs go through the IUnitFormatter, which sets a valid or invalid
 * brush on each edit and yields nullable values on demand. Curves from the selection handler are
 * kept in _selectedCurves and feed the clipboard actions. FinishEditing closes the current mode,
 * and _isSelection records whether that close was a real close.
 */
using Converters;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.ViewModel;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using Color = System.Windows.Media.Color;
using ComponentManager = Autodesk.Windows.ComponentManager;
using Point = System.Windows.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class AlignmentPanelViewModel : INotifyPropertyChanged
{
	/// <summary>
	/// The panel of one document and plugin; the services come from the drawer's container, and
	/// screen points are compared with the window's units one to one (96 DPI).
	/// </summary>
	public AlignmentPanelViewModel(Document doc, Plugin plugin)
	{
		this._document = doc;
		this.Plugin = plugin;
		this._managerAlt = ServiceLocator.Get<IUnitFormatter>();
		this._eventManager = ServiceLocator.Get<ICurveTypeSelector>();
		this._externalEventRequestManager = ServiceLocator.Get<IWorkflow>();
		this._enableState = ServiceLocator.Get<IEnableState>();
		this._curveTransferHandler = ServiceLocator.Get<ICurveSource>();
		this._sizeCoef = 1d;
	}

	/// <summary>
	/// Set by FinishEditing to its close argument and read back through IsActive; SetActive can
	/// overwrite it directly.
	/// </summary>
	private bool _isSelection;

	private readonly IUnitFormatter _managerAlt;

	private CurveSettingsViewModel2 _alignmentToolsViewModel;

	private SolidColorBrush _additionalPanelBackground;

	private Brush _gradientBrush;

	private int _curveStyleColumnsNumber;

	private int _functionColumnsNumber;

	private readonly ICurveTypeSelector _eventManager;

	private readonly IWorkflow _externalEventRequestManager;

	/// <summary>
	/// Typed as object because the toggle group may hold either an EnvCurveType or a ModifyType;
	/// the setter of IsToggleButtonChecked tells them apart.
	/// </summary>
	private object _isToggleButtonChecked;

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

	private InputMode _offsetMode;

	private readonly IEnableState _enableState;

	private Document _document;

	private int _top;

	private int _height;

	private int _left;

	private int _width;

	/// <summary>
	/// Divisor that IsPointInBounds applies to screen coordinates; the constructor sets it to 1, so
	/// points are compared unscaled.
	/// </summary>
	private readonly double _sizeCoef;

	private UserControl _additionalPanel;

	private bool _isModifyModeEnabled;

	private bool _disjoin;

	private bool _isDisjoinEnabled;

	private bool _isPasteEnabled;

	private readonly ICurveSource _curveTransferHandler;

	/// <summary>
	/// Original Revit curves of the latest selection, replaced as a whole by
	/// OnCurvesSelectedHandler; both clipboard actions do nothing while ListHelper.Any reports no
	/// curves here.
	/// </summary>
	private List<Curve> _selectedCurves;

	private bool _isCopyToClipboardEnabled;

	private bool _isCutToClipboardEnabled;

	private bool _disjoinRotate;

	private bool _copyRotate;

	private string _rotateAngleString;

	private bool _isRotationPointChangeAvailable;

	private bool _isMultipleAlign;

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Raises PropertyChanged for one name; the setters pass their names as resource strings, so a
	/// binding updates only if the string matches the property it watches.
	/// </summary>
	protected void OnPropertyChanged(string propertyName)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// Each read of a command property builds a new RelayCommand around the same handler, so the
	/// view gets a fresh object on every access.
	/// </summary>
	public RelayCommand<double?> SizeChangedCommand => new RelayCommand<double?>(this.RecalculateWindowSize);

	public RelayCommand<double?> CurveSizeChangedCommand => new RelayCommand<double?>(this.RecalculateCurveWindowSize);

	public RelayCommand<EnvCurveType> PushButtonDrawCommand => new RelayCommand<EnvCurveType>(this.DrawCurve);

	public RelayCommand<ModifyType> PushButtonActionCommand => new RelayCommand<ModifyType>(this.RunModifyAction);

	public RelayCommand PlaceRotationPointCommand => new RelayCommand(this.PlaceRotationPoint, null);

	public RelayCommand DefaultRotationPointCommand => new RelayCommand(this.DefaultRotationPoint, null);

	public RelayCommand SetFixedRotationalAngleCommand => new RelayCommand(this.OnSetFixedRotationalAngleCommand, null);

	/// <summary>
	/// Uses the angle text only as a gate: it must convert as an Angle, and the converted value is
	/// discarded. On failure nothing happens and no message is shown.
	/// </summary>
	private void OnSetFixedRotationalAngleCommand(object obj)
	{
		bool value = this._managerAlt.Convert(this.RotateAngleString, InternalUnitType.Angle, out _);
		if (!value)
		{
			return;
		}
		// Same sequence as the other pick handlers: set the status on the selector, move focus to
		// the ribbon, then Pause the workflow.
		this._eventManager.Apply(PickStatus.SetFixedRotationalAngle);
		ComponentManager.Ribbon.Focus();
		this._externalEventRequestManager.Pause();
	}

	private void DefaultRotationPoint(object obj)
	{
		this._eventManager.Apply(PickStatus.DefaultRotationPoint);
		ComponentManager.Ribbon.Focus();
		this._externalEventRequestManager.Pause();
	}

	private void PlaceRotationPoint(object obj)
	{
		this._eventManager.Apply(PickStatus.PlaceRotationPoint);
		ComponentManager.Ribbon.Focus();
		this._externalEventRequestManager.Pause();
	}

	public RelayCommand GestureCommand => new RelayCommand(this.OnGestureCommandExecuted, null);

	public Plugin Plugin { get; set; }

	private void OnGestureCommandExecuted(object obj)
	{
		// Shows a Revit TaskDialog whose title and body both come from resource strings.
		TaskDialog.Show(Strings.MainModel_OnGestureCommandExecuted_About, Strings.MainModel_OnGestureCommandExecuted_This_plugin_is_a_product_of_a_community_it_is_safe_to_use_Use_keyboard_or_maincolor_panel_);
	}

	public RelayCommand<bool> FinishCommand => new RelayCommand<bool>(this.Finish);

	/// <summary>
	/// Finalizing succeeds while a curve is being drawn or modified, i.e. not in plain selection.
	/// </summary>
	private bool IsFinalizedSuccesfully()
	{
		return !this._eventManager.GetModifyMode().Equals(ModifyMode.CurveSelection);
	}

	/// <summary>
	/// A close first needs the controller's consent, and only for AlignmentTools or LineScatter.
	/// Some non-close paths return early without applying Close, which leaves the current mode in
	/// place.
	/// </summary>
	public void FinishEditing(bool close, bool select)
	{
		// Not closing and not in CurveSelection, so a curve is in progress. For AlignmentTools,
		// previews are cleared first; if the enable state is missing or reports disabled, the
		// curves are rebuilt and the method stops.
		if (!close && this.IsFinalizedSuccesfully())
		{
			if (this.Plugin.Equals(Plugin.AlignmentTools))
			{
				AlignmentToolsController.Instance?.ClearAllPreviews();
				bool? flag = this._enableState?.IsEnabled();
				if (!flag.GetValueOrDefault())
				{
					AlignmentToolsController.Instance?.RebuildCurves(null, null);
					return;
				}
				AlignmentToolsController.Instance?.ClearControlPoints();
			}
			else if (!this._enableState.IsEnabled())
			{
				return;
			}
		}
		else if (!close && this.Plugin.Equals(Plugin.AlignmentTools))
		{
			AlignmentToolsController.Instance?.ClearControlPoints();
		}
		if (close && (this.Plugin.Equals(Plugin.AlignmentTools) || this.Plugin.Equals(Plugin.LineScatter)))
		{
			// A missing controller gives null, which GetValueOrDefault turns into false, so the
			// close is refused and nothing else changes.
			bool? canClose = AlignmentToolsController.Instance?.CanClose(this.Plugin);
			close = canClose.GetValueOrDefault();
			if (!close)
			{
				return;
			}
		}
		// Reached for every non-returning path. For example, Finish(true) with a consenting
		// controller stores true here, applies Close and calls Start, because select is false.
		this._isSelection = close;
		this._eventManager.Apply(ModifyMode.Close);
		bool flag4 = select;
		if (flag4)
		{
			this._externalEventRequestManager.Pause();
		}
		else
		{
			this._externalEventRequestManager.Start();
		}
	}

	/// <summary>
	/// Dispatches on the action and then raises ModifyRequested with it every time, even when a
	/// clipboard action returned early for lack of a selection.
	/// </summary>
	public void RunModifyAction(ModifyType obj)
	{
		ModifyType modifyType = obj;
		switch (modifyType)
		{
		case ModifyType.CopyToClipboard:
			this.IsCopyToClipboardEnabled_Executed();
			break;
		case ModifyType.CutToClipboard:
			this.IsCutToClipboardEnabled_Executed();
			break;
		case ModifyType.Selection:
			this.Pick();
			break;
		default:
			this.OnPushButtonActionCommand(obj);
			break;
		}
		Action<object> modifyRequested = this.ModifyRequested;
		if (modifyRequested == null)
		{
			return;
		}
		modifyRequested(obj);
	}

	private void IsCutToClipboardEnabled_Executed()
	{
		// Cut is only forwarded as a Modify action; copy, below, hands the curves straight to the
		// curve source without changing any mode.
		bool flag = !ListHelper.Any<Curve>(this._selectedCurves);
		if (flag)
		{
			return;
		}
		this.OnPushButtonActionCommand(ModifyType.CutToClipboard);
	}

	private void IsCopyToClipboardEnabled_Executed()
	{
		bool flag = !ListHelper.Any<Curve>(this._selectedCurves);
		if (flag)
		{
			return;
		}
		this._curveTransferHandler.LoadCurves(this._selectedCurves);
	}

	private void Pick()
	{
		this._eventManager.Apply(ModifyMode.CurveSelection);
		ComponentManager.Ribbon.Focus();
		this._externalEventRequestManager.Pause();
	}

	/// <summary>
	/// Puts the selector into Modify mode before passing the specific ModifyType, then moves focus
	/// off the panel and pauses the workflow.
	/// </summary>
	private void OnPushButtonActionCommand(ModifyType obj)
	{
		this._eventManager.Apply(ModifyMode.Modify);
		this._eventManager.Apply(obj);
		ComponentManager.Ribbon.Focus();
		this._externalEventRequestManager.Pause();
	}

	private void ClipboardPasteEnabledHandler()
	{
		this.IsPasteEnabled = true;
	}

	private void OnCurvesSelectedHandler(IList<EnvCurveElement> curves)
	{
		// Keeps each element's OriginalCurve. An empty list yields an empty _selectedCurves and
		// disables both cut and copy, while three elements enable both.
		this._selectedCurves = Enumerable.ToList<Curve>(Enumerable.Select<EnvCurveElement, Curve>(curves, (EnvCurveElement x) => x.OriginalCurve));
		this.IsCutToClipboardEnabled = Enumerable.Any<EnvCurveElement>(curves);
		this.IsCopyToClipboardEnabled = Enumerable.Any<EnvCurveElement>(curves);
	}

	/// <summary>
	/// Diagonal gradient from the top-left corner (0,0) to the bottom-right corner (1,1) with five
	/// stops at 0, 0.25, 0.5, 0.75 and 1. The outer pair and the inner pair each reuse one resource
	/// colour, so the gradient mirrors around the middle stop.
	/// </summary>
	private Brush GetGradientBrush2()
	{
		LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
		linearGradientBrush.StartPoint = new Point(0.0, 0.0);
		linearGradientBrush.EndPoint = new Point(1.0, 1.0);
		linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(Strings.MainModel_GetGradientBrush2_FF2E2E32), 0.0));
		linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(Strings.MainModel_GetGradientBrush2_FF5B5E6A), 0.25));
		linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(Strings.MainModel_GetGradientBrush2_FF7B7F8F), 0.5));
		linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(Strings.MainModel_GetGradientBrush2_FF5B5E6A), 0.75));
		linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(Strings.MainModel_GetGradientBrush2_FF2E2E32), 1.0));
		Brush result = linearGradientBrush;
		return result;
	}

	/// <summary>
	/// Created lazily for _document on first read; assigning a new instance replaces it and
	/// notifies.
	/// </summary>
	public CurveSettingsViewModel2 AlignmentToolsViewModel
	{
		get
		{
			if (this._alignmentToolsViewModel == null)
			{
				this._alignmentToolsViewModel = new CurveSettingsViewModel2(this._document);
			}
			return this._alignmentToolsViewModel;
		}
		set
		{
			this._alignmentToolsViewModel = value;
			this.OnPropertyChanged(Strings.MainModel_AlignmentToolsViewModel_AlignmentToolsViewModel);
		}
	}

	public SolidColorBrush AdditionalPanelBackground
	{
		get
		{
			return this._additionalPanelBackground;
		}
		set
		{
			this._additionalPanelBackground = value;
			this.OnPropertyChanged(Strings.MainModel_AdditionalPanelBackground_AdditionalPanelBackground);
		}
	}

	public Brush GradientBrush
	{
		get
		{
			return this._gradientBrush;
		}
		set
		{
			this._gradientBrush = value;
			this.OnPropertyChanged(Strings.MainModel_GradientBrush_GradientBrush);
		}
	}

	/// <summary>
	/// Stores the curve type on both the settings view model and the selector, with the DrawCurve
	/// mode applied before CurveType is set. It then focuses the ribbon, pauses the workflow and
	/// reports the type through ModifyRequested.
	/// </summary>
	public void DrawCurve(EnvCurveType obj)
	{
		this.AlignmentToolsViewModel.CurrentCurveType = obj;
		this._eventManager.Apply(ModifyMode.DrawCurve);
		this._eventManager.CurveType = obj;
		ComponentManager.Ribbon.Focus();
		this._externalEventRequestManager.Pause();
		Action<object> modifyRequested = this.ModifyRequested;
		if (modifyRequested == null)
		{
			return;
		}
		modifyRequested(obj);
	}

	/// <summary>
	/// One curve-style column per 27 units of the given size, truncated and capped at 14. For
	/// example, 300 gives 11, 500 gives 18 capped to 14, and 20 gives 0; a null size changes
	/// nothing.
	/// </summary>
	private void RecalculateCurveWindowSize(double? param)
	{
		bool flag = !param.HasValue;
		if (flag)
		{
			return;
		}
		int num = (int)(param.Value / 27.0);
		bool flag2 = num > 14;
		if (flag2)
		{
			num = 14;
		}
		this.CurveStyleColumnsNumber = num;
	}

	/// <summary>
	/// Same rule with 37 units per column and a cap of 8. For example, 200 gives 5 and 400 gives
	/// 10, capped to 8.
	/// </summary>
	private void RecalculateWindowSize(double? param)
	{
		bool flag = !param.HasValue;
		if (flag)
		{
			return;
		}
		int num = (int)(param.Value / 37.0);
		bool flag2 = num > 8;
		if (flag2)
		{
			num = 8;
		}
		this.FunctionColumnsNumber = num;
	}

	public int CurveStyleColumnsNumber
	{
		get
		{
			return this._curveStyleColumnsNumber;
		}
		set
		{
			this._curveStyleColumnsNumber = value;
			this.OnPropertyChanged(Strings.MainModel_CurveStyleColumnsNumber_CurveStyleColumnsNumber);
		}
	}

	public int FunctionColumnsNumber
	{
		get
		{
			return this._functionColumnsNumber;
		}
		set
		{
			this._functionColumnsNumber = value;
			this.OnPropertyChanged(Strings.MainModel_FunctionColumnsNumber_FunctionColumnsNumber);
		}
	}

	public event Action<object> CommandExecuted;

	/// <summary>
	/// Copies the delegate to a local before the null check, so a handler removed in between cannot
	/// cause a null call.
	/// </summary>
	public void RaiseCommandExecuted(object m)
	{
		Action<object> commandExecuted = this.CommandExecuted;
		if (commandExecuted == null)
		{
			return;
		}
		commandExecuted(m);
	}

	public event Action<object> ModifyRequested;

	public void RaiseModifyRequested(object m)
	{
		Action<object> modifyRequested = this.ModifyRequested;
		if (modifyRequested == null)
		{
			return;
		}
		modifyRequested(m);
	}

	/// <summary>
	/// The setter syncs the current curve type: a different EnvCurveType becomes current, and
	/// ModifyType.Selection resets it to Undefined. An EnvCurveType equal to the current one, other
	/// ModifyTypes and null leave it alone. The value is stored, notified and sent through
	/// ModifyRequested in every case.
	/// </summary>
	public object IsToggleButtonChecked
	{
		get
		{
			return this._isToggleButtonChecked;
		}
		set
		{
			bool flag;
			if (value is EnvCurveType)
			{
				EnvCurveType envCurveType = (EnvCurveType)value;
				flag = !envCurveType.Equals(this.AlignmentToolsViewModel.CurrentCurveType);
			}
			else
			{
				flag = false;
			}
			bool flag2 = flag;
			if (flag2)
			{
				this.AlignmentToolsViewModel.CurrentCurveType = (EnvCurveType)value;
			}
			else
			{
				bool flag3;
				if (value is ModifyType)
				{
					ModifyType modifyType = (ModifyType)value;
					flag3 = modifyType.Equals(ModifyType.Selection);
				}
				else
				{
					flag3 = false;
				}
				bool flag4 = flag3;
				if (flag4)
				{
					this.AlignmentToolsViewModel.CurrentCurveType = EnvCurveType.Undefined;
				}
			}
			this._isToggleButtonChecked = value;
			this.OnPropertyChanged(Strings.MainModel_IsToggleButtonChecked_IsToggleButtonChecked);
			this.ModifyRequested?.Invoke(value);
		}
	}

	public bool IsDeleteButtonChecked
	{
		get
		{
			return this._isDeleteButtonChecked;
		}
		set
		{
			this._isDeleteButtonChecked = value;
			this.OnPropertyChanged(Strings.MainModel_IsDeleteButtonChecked_IsDeleteButtonChecked);
		}
	}

	public bool IsChain
	{
		get
		{
			return this._isChain;
		}
		set
		{
			this._isChain = value;
			this.OnPropertyChanged(Strings.MainModel_IsChain_IsChain);
		}
	}

	public bool IsChainEnabled
	{
		get
		{
			return this._isChainEnabled;
		}
		set
		{
			this._isChainEnabled = value;
			this.OnPropertyChanged(Strings.MainModel_IsChainEnabled_IsChainEnabled);
		}
	}

	/// <summary>
	/// Any text the formatter accepts as a length colours the box valid, zero and negatives
	/// included.
	/// </summary>
	public string OffsetString
	{
		get
		{
			return this._offsetString;
		}
		set
		{
			this._offsetString = value;
			double num;
			this.OffsetTextBoxBrush = (this.StringToDoubleConverter(this._offsetString, out num) ? ViewColors.ValidBrush : ViewColors.InvalidBrush);
			this.OnPropertyChanged(Strings.MainModel_OffsetString_OffsetString);
		}
	}

	/// <summary>
	/// Every length field parses through the IUnitFormatter as UT_Length, so the accepted text
	/// follows the formatter's rules, not plain double parsing.
	/// </summary>
	private bool StringToDoubleConverter(string str, out double result)
	{
		bool result2 = this._managerAlt.Convert(str, InternalUnitType.UT_Length, out result);
		return result2;
	}

	public SolidColorBrush OffsetTextBoxBrush
	{
		get
		{
			return this._offsetTextBoxBrush;
		}
		set
		{
			this._offsetTextBoxBrush = value;
			this.OnPropertyChanged(Strings.MainModel_OffsetTextBoxBrush_OffsetTextBoxBrush);
		}
	}

	public SolidColorBrush ModifyOffsetTextBoxBrush
	{
		get
		{
			return this._modifyOffsetTextBoxBrush;
		}
		set
		{
			this._modifyOffsetTextBoxBrush = value;
			this.OnPropertyChanged(Strings.MainModel_ModifyOffsetTextBoxBrush_ModifyOffsetTextBoxBrush);
		}
	}

	/// <summary>
	/// Returns null when the offset text does not convert; otherwise returns the length.
	/// </summary>
	public double? OffsetValue()
	{
		double value;
		bool flag = this._managerAlt.Convert(this.OffsetString, InternalUnitType.UT_Length, out value);
		bool flag2 = !flag;
		double? result;
		if (flag2)
		{
			double? num = null;
			result = num;
		}
		else
		{
			result = new double?(value);
		}
		return result;
	}

	public Visibility OffsetVisibility
	{
		get
		{
			return this._offsetVisibility;
		}
		set
		{
			this._offsetVisibility = value;
			this.OnPropertyChanged(Strings.MainModel_OffsetVisibility_OffsetVisibility);
		}
	}

	public SolidColorBrush RadiusTextBoxBrush
	{
		get
		{
			return this._radiusTextBoxBrush;
		}
		set
		{
			this._radiusTextBoxBrush = value;
			this.OnPropertyChanged(Strings.MainModel_RadiusTextBoxBrush_RadiusTextBoxBrush);
		}
	}

	public string RadiusString
	{
		get
		{
			return this._radiusString;
		}
		set
		{
			this._radiusString = value;
			double num;
			// Stricter than the offset: the radius must also be above zero, so "0" or a negative
			// value turns the box invalid.
			this.RadiusTextBoxBrush = (this.StringToDoubleConverter(this._radiusString, out num) && num > 0.0) ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
			this.OnPropertyChanged(Strings.MainModel_RadiusString_RadiusString);
		}
	}

	public Visibility RadiusVisibility
	{
		get
		{
			return this._radiusVisibility;
		}
		set
		{
			this._radiusVisibility = value;
			this.OnPropertyChanged(Strings.MainModel_RadiusVisibility_RadiusVisibility);
		}
	}

	public bool IsRadiusChecked
	{
		get
		{
			return this._isRadiusChecked;
		}
		set
		{
			this._isRadiusChecked = value;
			this.OnPropertyChanged(Strings.MainModel_IsRadiusChecked_IsRadiusChecked);
		}
	}

	public bool IsCopyModify
	{
		get
		{
			return this._isCopyModify;
		}
		set
		{
			this._isCopyModify = value;
			this.OnPropertyChanged(Strings.MainModel_IsCopyModify_IsCopyModify);
		}
	}

	public Visibility ModifyCopyVisibility
	{
		get
		{
			return this._modifyCopyVisibility;
		}
		set
		{
			this._modifyCopyVisibility = value;
			this.OnPropertyChanged(Strings.MainModel_ModifyCopyVisibility_ModifyCopyVisibility);
		}
	}

	public bool IsModifyOffsetEnabled
	{
		get
		{
			return this._isModifyOffsetEnabled;
		}
		set
		{
			this._isModifyOffsetEnabled = value;
			this.OnPropertyChanged(Strings.MainModel_IsModifyOffsetEnabled_IsModifyOffsetEnabled);
		}
	}

	public string ModifyOffsetString
	{
		get
		{
			return this._modifyOffsetString;
		}
		set
		{
			this._modifyOffsetString = value;
			double num;
			// Requires more than 1E-05 after conversion, so a value such as 0.000001 colours the
			// box invalid.
			this.ModifyOffsetTextBoxBrush = ((this.StringToDoubleConverter(this._modifyOffsetString, out num) && num > 1E-05) ? ViewColors.ValidBrush : ViewColors.InvalidBrush);
			this.OnPropertyChanged(Strings.MainModel_ModifyOffsetString_ModifyOffsetString);
		}
	}

	public bool IsMultiple
	{
		get
		{
			return this._isMultiple;
		}
		set
		{
			this._isMultiple = value;
			this.OnPropertyChanged(Strings.MainModel_IsMultiple_IsMultiple);
		}
	}

	/// <summary>
	/// Setting the current value again does nothing. A change enables the modify-offset box only
	/// for Numerical, sends PickStatus.Update, starts the workflow and only then notifies.
	/// </summary>
	public InputMode OffsetMode
	{
		get
		{
			return this._offsetMode;
		}
		set
		{
			bool flag = this._offsetMode.Equals(value);
			if (!flag)
			{
				this._offsetMode = value;
				this.IsModifyOffsetEnabled = this._offsetMode.Equals(InputMode.Numerical);
				this._eventManager.Apply(PickStatus.Update);
				this._externalEventRequestManager.Start();
				this.OnPropertyChanged(Strings.MainModel_OffsetMode_OffsetMode);
			}
		}
	}

	/// <summary>
	/// Same rule as the radius brush: null on a failed conversion or when the value is not above
	/// zero. Written as !(value &gt; 0), it also rejects NaN.
	/// </summary>
	public double? RadiusValue()
	{
		double value;
		bool flag = !this.StringToDoubleConverter(this.RadiusString, out value);
		double? result;
		if (flag)
		{
			double? num = null;
			result = num;
		}
		else
		{
			bool flag2 = !(value > 0.0);
			if (flag2)
			{
				double? num = null;
				result = num;
			}
			else
			{
				result = new double?(value);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns null only when conversion fails; otherwise it returns whatever the formatter
	/// produced.
	/// </summary>
	public double? ModifyOffsetValue()
	{
		double value;
		bool flag = !this.StringToDoubleConverter(this.ModifyOffsetString, out value);
		double? result;
		if (flag)
		{
			double? num = null;
			result = num;
		}
		else
		{
			result = new double?(value);
		}
		return result;
	}

	public bool IsActive()
	{
		return this._isSelection;
	}

	public void SetActive(bool result)
	{
		this._isSelection = result;
	}

	/// <summary>
	/// Divides by _sizeCoef and includes the edges. With Left 100 and Width 200, X values from 100
	/// to 300 pass, and Top and Height bound Y the same way.
	/// </summary>
	public bool IsPointInBounds(System.Drawing.Point point)
	{
		bool flag = point.X / this._sizeCoef >= this.Left && point.X / this._sizeCoef <= this.Left + this.Width && point.Y / this._sizeCoef >= this.Top && point.Y / this._sizeCoef <= this.Top + this.Height;
		return flag;
	}

	// the views name the window's rectangle through this field; their bindings go to Top, Height, Left and Width below
	internal System.Windows.Rect _liveCanvasSize;

	/// <summary>
	/// The four bounds properties below store their values without raising PropertyChanged, so
	/// bound controls are not told when they change.
	/// </summary>
	public int Top
	{
		get
		{
			return this._top;
		}
		set
		{
			this._top = value;
		}
	}

	public int Height
	{
		get
		{
			return this._height;
		}
		set
		{
			this._height = value;
		}
	}

	public int Left
	{
		get
		{
			return this._left;
		}
		set
		{
			this._left = value;
		}
	}

	public int Width
	{
		get
		{
			return this._width;
		}
		set
		{
			this._width = value;
		}
	}

	public UserControl AdditionalPanel
	{
		get
		{
			return this._additionalPanel;
		}
		set
		{
			this._additionalPanel = value;
			this.OnPropertyChanged(Strings.MainModel_AdditionalPanel_AdditionalPanel);
		}
	}

	public bool IsModifyMultipleEnabled
	{
		get
		{
			return this._isModifyModeEnabled;
		}
		set
		{
			this._isModifyModeEnabled = value;
			this.OnPropertyChanged(Strings.MainModel_IsModifyMultipleEnabled_IsModifyMultipleEnabled);
		}
	}

	public bool Disjoin
	{
		get
		{
			return this._disjoin;
		}
		set
		{
			this._disjoin = value;
			this.OnPropertyChanged(Strings.MainModel_Disjoin_Disjoin);
		}
	}

	public bool IsDisjoinEnabled
	{
		get
		{
			return this._isDisjoinEnabled;
		}
		set
		{
			this._isDisjoinEnabled = value;
			this.OnPropertyChanged(Strings.MainModel_IsDisjoinEnabled_IsDisjoinEnabled);
		}
	}

	public bool IsPasteEnabled
	{
		get
		{
			return this._isPasteEnabled;
		}
		set
		{
			this._isPasteEnabled = value;
			this.OnPropertyChanged(Strings.MainModel_IsPasteEnabled_IsPasteEnabled);
		}
	}

	public bool IsCopyToClipboardEnabled
	{
		get
		{
			return this._isCopyToClipboardEnabled;
		}
		set
		{
			this._isCopyToClipboardEnabled = value;
			this.OnPropertyChanged(Strings.MainModel_IsCopyToClipboardEnabled_IsCopyToClipboardEnabled);
		}
	}

	public bool IsCutToClipboardEnabled
	{
		get
		{
			return this._isCutToClipboardEnabled;
		}
		set
		{
			this._isCutToClipboardEnabled = value;
			this.OnPropertyChanged(Strings.MainModel_IsCutToClipboardEnabled_IsCutToClipboardEnabled);
		}
	}

	public bool DisjoinRotate
	{
		get
		{
			return this._disjoinRotate;
		}
		set
		{
			this._disjoinRotate = value;
			this.OnPropertyChanged(Strings.MainModel_DisjoinRotate_DisjoinRotate);
		}
	}

	public bool CopyRotate
	{
		get
		{
			return this._copyRotate;
		}
		set
		{
			this._copyRotate = value;
			this.OnPropertyChanged(Strings.MainModel_CopyRotate_CopyRotate);
		}
	}

	public string RotateAngleString
	{
		get
		{
			return this._rotateAngleString;
		}
		set
		{
			this._rotateAngleString = value;
			this.OnPropertyChanged(Strings.MainModel_RotateAngleString_RotateAngleString);
		}
	}

	public bool IsRotationPointChangeAvailable
	{
		get
		{
			return this._isRotationPointChangeAvailable;
		}
		set
		{
			this._isRotationPointChangeAvailable = value;
			this.OnPropertyChanged(Strings.MainModel_IsRotationPointChangeAvailable_IsRotationPointChangeAvailable);
		}
	}

	/// <summary>
	/// Converts the angle text with InternalUnitType.Angle, the same check
	/// OnSetFixedRotationalAngleCommand uses, and returns null when that fails.
	/// </summary>
	public double? RotateAngleValue()
	{
		double value;
		bool flag = !this._managerAlt.Convert(this.RotateAngleString, InternalUnitType.Angle, out value);
		double? result;
		if (flag)
		{
			double? num = null;
			result = num;
		}
		else
		{
			result = new double?(value);
		}
		return result;
	}

	public bool IsMultipleAlign
	{
		get
		{
			return this._isMultipleAlign;
		}
		set
		{
			this._isMultipleAlign = value;
			this.OnPropertyChanged(Strings.MainModel_IsMultipleAlign_IsMultipleAlign);
		}
	}

	/// <summary>
	/// Backs FinishCommand: always passes select as false, so any finish that reaches the end calls
	/// Start on the workflow.
	/// </summary>
	private void Finish(bool close)
	{
		this.FinishEditing(close, false);
	}
}
