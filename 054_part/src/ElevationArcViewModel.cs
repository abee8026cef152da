/*
 * View model for the elevation panel of a profile: start, end and slope text, an elevation type, a
 * fix mode and an arc curve factor. Start and end are shown relative to the default elevation
 * type; internally _minimumStartValue and _finalEnd add the selected type's thickness and subtract
 * the default type's thickness. Option decides whether GetElevationAt and AdjustByOption derive
 * the end from the slope or the slope from the end. Edits made while the mode service is in the
 * Aligned state set EditProfilePoints and run the command runner, so the profile is redrawn.
 * Several setters compare against a tolerance and return early, so repeating a value does not
 * re-run commands.
 */
#pragma warning disable CS0165
#pragma warning disable CS0219
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElevationArcViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// ArcCurve values close to these steps are snapped onto them.
    /// </summary>
    private readonly IList<double> _factorSteps = new List<double> { -1, 0, 1 };
    private ListCollectionView _elevationTypeElements;
    private ElevationTypeElement _selectedElevationTypeElement;
    private ElevationFixMode _option;
    private string _startString;
    private string _endString;
    private string _slopeString;
    private double _arcCurve;
    private bool _isEndEnabled;
    private SolidColorBrush _endBrush;
    private SolidColorBrush _slopeBrush;
    /// <summary>
    /// Internal end: shown end plus selected thickness minus default thickness.
    /// </summary>
    private double _finalEnd;
    /// <summary>
    /// Internal start, with the same offset as _finalEnd.
    /// </summary>
    private double _minimumStartValue;
    /// <summary>
    /// The previously selected type, used to carry start and end over when the type changes.
    /// </summary>
    private ElevationTypeElement _prev;
    /// <summary>
    /// Thickness of the element flagged as the default elevation thickness, or 0 if none is
    /// flagged.
    /// </summary>
    private readonly double _defaultElevation;
    private double _slope;
    private Document _document;

    /// <summary>
    /// Elements and the default elevation must be set before the selection, and the selection
    /// before SetStart and SetEnd, because their setters read its thickness. ArcCurve = 0 is
    /// ignored by its setter, since the field already starts at 0.
    /// </summary>
    public ElevationArcViewModel(Document document, ElevationSettings tesDefaults)
    {
        Document = document;
        ElevationTypeElements = GetElevationTypeElements();
        _defaultElevation = GetDefaultElevation();
        SelectedElevationTypeElement = GetSelectedElevationTypeElement(tesDefaults);
        Option = tesDefaults.GetOption();
        SetStart(0);
        SetEnd(0);
        SetSlope(0);
        ArcCurve = 0;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [JetBrains.Annotations.NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string memberName)
    {
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    public RelayCommand InsertCommand => new RelayCommand(OnInsert, null);
    public RelayCommand UndoCommand => new RelayCommand(OnUndo, null);
    public RelayCommand DecreaseArcCommand => new RelayCommand(OnDecreaseArc, null);
    public RelayCommand IncreaseArcCommand => new RelayCommand(OnIncreaseArc, null);

    public ListCollectionView ElevationTypeElements
    {
        get => _elevationTypeElements;
        set { _elevationTypeElements = value; OnPropertyChanged(nameof(ElevationTypeElements)); }
    }

    public ElevationTypeElement SelectedElevationTypeElement
    {
        get => _selectedElevationTypeElement;
        set
        {
            // _prev only moves when a previous selection exists, so the first assignment leaves it
            // null.
            if (SelectedElevationTypeElement != null)
                _prev = SelectedElevationTypeElement;
            _selectedElevationTypeElement = value;

            if (AppServiceLocator.GetModeService().Current().Equals(AppState.Aligned))
            { UpdateValuesForNewType(); }
            OnPropertyChanged(nameof(SelectedElevationTypeElement));
        }
    }

    private void UpdateValuesForNewType()
    {
        if (_prev == null)
            return;
        UpdateStartForNewType();
        UpdateEndForNewType();
    }

    /// <summary>
    /// Keeps the internal end fixed while the shown value changes. For example, shown 10, old
    /// thickness 2, new thickness 3 and default 1 give 10 + 1 - 2 = 9, and both 10 + 2 - 1 and 9 +
    /// 3 - 1 equal 11.
    /// </summary>
    private void UpdateEndForNewType()
    {
        if (_prev == null)
            return;
        if (!GetDoubleFromString(EndString, out double value))
            return;
        var prevValue = _prev.GetThickness() - _defaultElevation;
        var selValue = SelectedElevationTypeElement.GetThickness() - _defaultElevation;
        var difference = value + prevValue - selValue;
        SetEnd(difference);
    }

    /// <summary>
    /// Same carry-over as for the end, applied to the start string.
    /// </summary>
    private void UpdateStartForNewType()
    {
        if (_prev == null)
            return;
        if (!GetDoubleFromString(StartString, out double value))
            return;
        var prevValue = _prev.GetThickness() - _defaultElevation;
        var selValue = SelectedElevationTypeElement.GetThickness() - _defaultElevation;
        var difference = value + prevValue - selValue;
        SetStart(difference);
    }

    private void OnIncreaseArc(object parameter)
    {
        var curve = ArcCurve + 0.01;
        SetArcCurve(curve);
    }

    /// <summary>
    /// Writes the field directly, so the ArcCurve setter's 0.01 threshold and snapping do not apply
    /// here; the value is only clamped to [-1, 1].
    /// </summary>
    private void SetArcCurve(double curve)
    {
        var value = TrimToFactorBoundary(curve);
        _arcCurve = value;
        OnPropertyChanged(nameof(ArcCurve));
        if (!AppServiceLocator.GetModeService().Current().Equals(AppState.Aligned))
            return;
        AppServiceLocator.GetModeService().Current(AppCommand.EditProfilePoints);
        AppServiceLocator.GetCommandRunner().Run();
    }

    private void OnDecreaseArc(object parameter)
    {
        var curve = ArcCurve - 0.01;
        SetArcCurve(curve);
    }

    private double TrimToFactorBoundary(double curve)
    {
        if (curve > 1)
            return 1;
        if (curve < -1)
            return -1;
        return curve;
    }

    private void OnUndo(object parameter)
    {
        // Undo runs the unalign-profile-points command rather than a value reset.
        AppServiceLocator.GetModeService().Current(AppCommand.EditUnAlignProfilePoints);
        AppServiceLocator.GetCommandRunner().Run();
    }

    private void OnInsert(object parameter)
    {
        AppServiceLocator.GetModeService().Current(AppCommand.DoneActivating);
        AppServiceLocator.GetCommandRunner().Run();
    }

    private double GetDefaultElevation()
    {
        var find = ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault(e => e.IsDefaultElevationThickness());
        if (find == null)
            return 0;
        return find.GetThickness();
    }

    /// <summary>
    /// Falls back to the first element, or null when the collection is empty.
    /// </summary>
    private ElevationTypeElement GetSelectedElevationTypeElement(ElevationSettings tesDefaults)
    {
        var find = ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault(e => e.GetIdValue() == tesDefaults.ElementTypeElementIntegerValue);
        return find ?? ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault();
    }

    public ElevationFixMode Option
    {
        get => _option;
        set
        {
            _option = value;
            // The end field is editable only in FixSlope mode.
            IsEndEnabled = Option.Equals(ElevationFixMode.FixSlope);
            OnPropertyChanged(nameof(Option));
        }
    }

    public string StartString
    {
        get => _startString;
        set
        {
            _startString = value;
            // An unparsable start leaves _minimumStartValue at its last value, and the start has
            // no validity brush.
            if (GetDoubleFromString(value, out double feetValue))
                _minimumStartValue = feetValue + SelectedElevationTypeElement.GetThickness() - _defaultElevation;
            OnPropertyChanged(nameof(StartString));
        }
    }

    public string EndString
    {
        get => _endString;
        set
        {
            _endString = value;
            var valueIsValid = GetDoubleFromString(value, out double feetValue);
            EndBrush = valueIsValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            if (!valueIsValid)
                return;
            //value is valid below:
            var finalEnd = feetValue + SelectedElevationTypeElement.GetThickness() - _defaultElevation;
            // An end equal within 0.00001 to the stored internal value only re-notifies and does
            // not re-run the command.
            if (Math.Abs(_finalEnd - finalEnd) < 0.00001)
            {
                OnPropertyChanged(nameof(EndString));
                return;
            }
            _finalEnd = finalEnd;
            if (AppServiceLocator.GetModeService().Current().Equals(AppState.Aligned))
            {
                // In FixEndElevation mode the end is derived by AdjustEndFromArc, so setting it
                // there does not trigger another profile edit.
                if (!Option.Equals(ElevationFixMode.FixEndElevation))
                {
                    AppServiceLocator.GetModeService().Current(AppCommand.EditProfilePoints);
                    AppServiceLocator.GetCommandRunner().Run();
                }
            }
            OnPropertyChanged(nameof(EndString));
        }
    }

    /// <summary>
    /// Slope is the internal end minus the internal start over the length. For example, 11 and 8
    /// over 6 give 0.5. Lengths near zero are skipped, which avoids a division by zero.
    /// </summary>
    public void ComputeSlopeFromLength(double length)
    {
        if (Math.Abs(length) < 0.00001)
            return;
        var difference = (_finalEnd - _minimumStartValue);
        var slope = difference / length;
        SetSlope(slope);
    }

    private bool GetDoubleFromString(string value, out double doubleValue)
    {
        return AppServiceLocator.GetUnitService().Convert(value, InternalUnitType.Length, out doubleValue);
    }

    public string SlopeString
    {
        get => _slopeString;
        set
        {
            _slopeString = value;
            var valueIsValid = GetSlopeFromString(value, out double feetValue);
            SlopeBrush = valueIsValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            if (!valueIsValid)
                return;
            //value is valid below:
            if (Math.Abs(Slope - feetValue) < 0.00001)
                return;
            Slope = feetValue;
            if (AppServiceLocator.GetModeService().Current().Equals(AppState.Aligned))
            {
                AppServiceLocator.GetModeService().Current(AppCommand.EditProfilePoints);
                AppServiceLocator.GetCommandRunner().Run();
            }
            OnPropertyChanged(nameof(SlopeString));
        }
    }

    private bool GetSlopeFromString(string value, out double doubleValue)
    {
        return AppServiceLocator.GetUnitService().Convert(value, InternalUnitType.Slope, out doubleValue);
    }

    /// <summary>
    /// Changes smaller than 0.01 are ignored. Unlike SetArcCurve, this setter does not clamp.
    /// </summary>
    public double ArcCurve
    {
        get => _arcCurve;
        set
        {
            if (Math.Abs(value - _arcCurve) < 0.01)
                return;
            _arcCurve = TryToGetMainValue(value);
            if (AppServiceLocator.GetModeService().Current().Equals(AppState.Aligned))
            {
                AppServiceLocator.GetModeService().Current(AppCommand.EditProfilePoints);
                AppServiceLocator.GetCommandRunner().Run();
            }
            OnPropertyChanged(nameof(ArcCurve));
        }
    }

    /// <summary>
    /// When IsAlmostEqual matches the value to -1, 0 or 1, the first step within 0.1 is returned
    /// instead, so near-step values land exactly on the step.
    /// </summary>
    private double TryToGetMainValue(double value)
    {
        if (!_factorSteps.Any(a => value.IsAlmostEqual(a)))
            return value;
        var opt = _factorSteps.FirstOrDefault(a => (Math.Abs(a - value) < 0.1));
        return opt;
    }

    public bool IsEndEnabled
    {
        get => _isEndEnabled;
        set
        {
            _isEndEnabled = value;
            OnPropertyChanged(nameof(IsEndEnabled));
        }
    }

    public SolidColorBrush EndBrush
    {
        get => _endBrush;
        set { _endBrush = value; OnPropertyChanged(nameof(EndBrush)); }
    }

    public SolidColorBrush SlopeBrush
    {
        get => _slopeBrush;
        set { _slopeBrush = value; OnPropertyChanged(nameof(SlopeBrush)); }
    }

    private void SetStart(double value)
    {
        StartString = AppServiceLocator.GetUnitService().Convert(value, InternalUnitType.Length);
    }

    private void SetEnd(double value)
    {
        EndString = AppServiceLocator.GetUnitService().Convert(value, InternalUnitType.Length);
    }

    /// <summary>
    /// Slope is set after the string, so it holds the exact value even when the formatted text
    /// round-trips differently or is rejected.
    /// </summary>
    private void SetSlope(double value)
    {
        SlopeString = AppServiceLocator.GetUnitService().Convert(value, InternalUnitType.Slope);
        Slope = value;
    }

    /// <summary>
    /// Plain storage with no change notification; SlopeString is the bound value.
    /// </summary>
    public double Slope
    {
        get => _slope;
        set { _slope = value; }
    }

    public void AdjustByOption(double length)
    {
        switch (Option)
        {
            case ElevationFixMode.FixEndElevation:
                AdjustEndFromArc(length);
                break;
            case ElevationFixMode.FixSlope:
                ComputeSlopeFromLength(length);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public Document Document
    {
        get => _document;
        set { _document = value; OnPropertyChanged(nameof(Document)); ; }
    }

    /// <summary>
    /// Internal end = internal start + slope × length, converted back to shown units. For example,
    /// 8 + 0.5 × 6 = 11, and with thickness 3 and default 1 the shown end is 9.
    /// </summary>
    public void AdjustEndFromArc(double arcLength)
    {
        if (Math.Abs(arcLength) < 0.00001)
            return;
        var elevationDifference = _minimumStartValue + Slope * arcLength;
        var notConvertedEleva = elevationDifference - SelectedElevationTypeElement.GetThickness() + _defaultElevation;
        SetEnd(notConvertedEleva);
    }

    /// <summary>
    /// Needs at least two points and uses only the first two. Slope uses the horizontal distance,
    /// with Z set to 0. For example, Z values 5 and 8 over a horizontal distance of 6 give 0.5.
    /// </summary>
    public void InitializeFromPoints(IList<XYZ> points)
    {
        ArcCurve = 0;
        var rawStart = points.First();
        var defaultThickness = GetSelectedDefaultThickness() - _defaultElevation;
        SetStart(rawStart.Z - defaultThickness);
        var rawEnd = points[1];
        SetEnd(rawEnd.Z - defaultThickness);
        var elevationDifference = (rawEnd.Z) - (rawStart.Z);
        var startPoint = new XYZ(rawStart.X, rawStart.Y, 0);
        var endPoint = new XYZ(rawEnd.X, rawEnd.Y, 0);
        var distance = endPoint.DistanceTo(startPoint);
        var slope = elevationDifference / distance;
        SetSlope(slope);
    }

    private double GetSelectedDefaultThickness()
    {
        return SelectedElevationTypeElement.GetThickness();
    }

    /// <summary>
    /// FixEndElevation returns a point along the slope from the start, while FixSlope returns the
    /// stored end regardless of length.
    /// </summary>
    public double GetElevationAt(double elementLength)
    {
        switch (Option)
        {
            case ElevationFixMode.FixEndElevation:
                return StoreElevationAtPosition(elementLength);
            case ElevationFixMode.FixSlope:
                return _finalEnd;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private double StoreElevationAtPosition(double elementLength)
    {
        return _minimumStartValue + Slope * elementLength;
    }

    public ElevationSettings BuildSettings()
    {
        return new ElevationSettings(Option, SelectedElevationTypeElement.GetIdValue());
    }

    /// <summary>
    /// Writes backing fields directly to avoid setter commands, and sets each internal value to
    /// what a shown 0 means for the selected type. Brushes are not reset, and ArcCurve goes through
    /// its setter, which may run EditProfilePoints in the Aligned state.
    /// </summary>
    public void ResetValues()
    {
        _startString = AppServiceLocator.GetUnitService().Convert(0, InternalUnitType.Length);
        OnPropertyChanged(nameof(StartString));
        _minimumStartValue = SelectedElevationTypeElement.GetThickness() - _defaultElevation;
        _endString = AppServiceLocator.GetUnitService().Convert(0, InternalUnitType.Length);
        OnPropertyChanged(nameof(EndString));
        _finalEnd = SelectedElevationTypeElement.GetThickness() - _defaultElevation;
        _slopeString = AppServiceLocator.GetUnitService().Convert(0, InternalUnitType.Slope);
        OnPropertyChanged(nameof(SlopeString));
        Slope = 0;
        ArcCurve = 0;
    }
}
