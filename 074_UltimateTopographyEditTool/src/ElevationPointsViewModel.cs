/*
 * Backs an elevation-points panel. It holds the text typed for a point elevation and for an added
 * elevation, checks each as a length through the unit formatter, and colors the matching text box
 * with a valid or invalid brush. The constructor fills the type list and picks the selected type
 * from the incoming ElevationSetting, and BuildElevationSetting turns the current choices back
 * into a setting. Each button command stores a CommandId in the shared command request and then
 * raises the shared external event, so the actual work runs in that event's handler.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElevationPointsViewModel : INotifyPropertyChanged
{
    private Document _document;
    private string _pointElevation;
    private SolidColorBrush _textBoxBrush;
    private ListCollectionView _elevationTypeElements;
    private ElevationTypeElement _selectedElevationTypeElement;
    private string _numberOfPoints;
    private string _addedElevation;
    private bool _isAddedElevationValueValid;
    private SolidColorBrush _textBoxBrushAddedElevation;
    private bool _isAlignButtonPushed;
    private bool _isMoveButtonPushed;
    private bool _isCopyButtonPushed;
    private bool _isDeleteButtonPushed;
    private bool _isMultiple;
    private Visibility _isMultipleVisibility;
    /// <summary>
    /// Cached parse of PointElevation. It is null while the text is invalid, and
    /// GetPointElevationValue returns it only when the text is non-blank and parses.
    /// </summary>
    private double? _parsedPointElevation;
    /// <summary>
    /// Set once in the constructor from GetFirstZeroHeightType.
    /// </summary>
    private readonly double _firstZeroHeightType;
    private Visibility _filterButtonVisibility;
    private Visibility _splitLinesInterpolateVisibility;

    /// <summary>
    /// Order matters here. ElevationTypeElements must be loaded before GetFirstZeroHeightType and
    /// GetElevationTypeElement, which both read it. SelectedElevationTypeElement is set last
    /// because its setter calls ApplyFilter.
    /// </summary>
    public ElevationPointsViewModel(Document document, ElevationSetting inputData)
    {
        Document = document;

        // The incoming elevation is formatted back to display text. Assigning it through the
        // property also validates it and sets its brush.
        AddedElevation = ServiceLocator.GetUnitFormatter()
            .FormatValue(inputData.GetElevationValue(),
                InternalUnitType.UT_Length);

        IsMultipleVisibility = Visibility.Collapsed;
        ElevationTypeElements = LoadElevationTypeElements();
        _firstZeroHeightType = GetFirstZeroHeightType();
        SelectedElevationTypeElement = GetElevationTypeElement(inputData);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    [JetBrains.Annotations.NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns the height of the first type whose height is within 0.0001 of zero, or 0.0 when
    /// there is none. For example, heights 2.5 and 0.00003 give 0.00003.
    /// </summary>
    private double GetFirstZeroHeightType()
    {
        return ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault(i =>
            Math.Abs(i.GetHeight()) < 0.0001)?.GetHeight() ?? 0.0;
    }

    /// <summary>
    /// Prefers the type whose id equals the setting's type id. If none matches, it falls back to
    /// the first type in the view, and an empty view gives null.
    /// </summary>
    private ElevationTypeElement GetElevationTypeElement(ElevationSetting inputData)
    {
        return ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault(i => 
            i.GetTypeId() == inputData.GetTypeId()) ??
               ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault();
    }

    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            OnPropertyChanged(nameof(Document));
        }
    }

    /// <summary>
    /// Blank or whitespace text counts as valid and gets the valid brush, but it yields no number,
    /// since GetPointElevationValue returns null for it. Unparsable text gets the invalid brush and
    /// clears the cached parse.
    /// </summary>
    public string? PointElevation
    {
        get => _pointElevation;
        set
        {
            _pointElevation = value;
            var isValueValid = IsValueValid(value);
            TextBoxBrush = isValueValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

            if (isValueValid)
            {
                SetPointElevationIfValid();
            }
            else
            {
                _parsedPointElevation = null;
            }

            OnPropertyChanged(nameof(PointElevation));
        }
    }

    public SolidColorBrush TextBoxBrush
    {
        get => _textBoxBrush;
        set
        {
            _textBoxBrush = value;
            OnPropertyChanged(nameof(TextBoxBrush));
        }
    }

    /// <summary>
    /// Writes the backing field instead of going through the PointElevation setter, so the given
    /// number is kept as-is rather than reparsed from its formatted text. The brush is forced to
    /// valid and the change is still notified. Passing null stores null.
    /// </summary>
    public void SetPointElevationValue(double? parsedPointElevation)
    {
        _parsedPointElevation = parsedPointElevation;
        _pointElevation = GetPointElevation(parsedPointElevation);
        TextBoxBrush = ViewColors.ValidBrush;
        OnPropertyChanged(nameof(PointElevation));
    }

    private bool IsValueValid(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return true;
        }

        return ServiceLocator.GetUnitFormatter().TryParseValue(value,
            InternalUnitType.UT_Length, out var _);
    }

    /// <summary>
    /// Rechecks the current text before returning the cache, so blank or unparsable text yields
    /// null whatever the cached value holds.
    /// </summary>
    public double? GetPointElevationValue()
    {
        if (string.IsNullOrWhiteSpace(PointElevation))
        {
            return null;
        }

        if (!IsValueValid(PointElevation))
        {
            return null;
        }

        return _parsedPointElevation;
    }

    public ListCollectionView ElevationTypeElements
    {
        get => _elevationTypeElements;
        set
        {
            _elevationTypeElements = value;
            OnPropertyChanged(nameof(ElevationTypeElements));
        }
    }

    public ElevationTypeElement SelectedElevationTypeElement
    {
        get => _selectedElevationTypeElement;
        set
        {
            _selectedElevationTypeElement = value;
            // Runs on every assignment, including null, before the change notification.
            ApplyFilter();
            OnPropertyChanged(nameof(SelectedElevationTypeElement));
        }
    }

    public string NumberOfPoints
    {
        get => _numberOfPoints;
        set
        {
            _numberOfPoints = value;
            OnPropertyChanged(nameof(NumberOfPoints));
        }
    }

    /// <summary>
    /// Unlike PointElevation, blank text is invalid here. The validity flag is updated first, and
    /// the brush is then chosen from it.
    /// </summary>
    public string AddedElevation
    {
        get => _addedElevation;
        set
        {
            _addedElevation = value;
            IsAddedElevationValueValid = IsAddedElevationValid(AddedElevation);
            TextBoxBrushAddedElevation =
                IsAddedElevationValueValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            OnPropertyChanged(nameof(AddedElevation));
        }
    }

    public bool IsAddedElevationValueValid
    {
        get => _isAddedElevationValueValid;
        set
        {
            _isAddedElevationValueValid = value;
            OnPropertyChanged(nameof(IsAddedElevationValueValid));
        }
    }

    public SolidColorBrush TextBoxBrushAddedElevation
    {
        get => _textBoxBrushAddedElevation;
        set
        {
            _textBoxBrushAddedElevation = value;
            OnPropertyChanged(nameof(TextBoxBrushAddedElevation));
        }
    }

    /// <summary>
    /// Each getter builds a new RelayCommand on every access. All the handlers below follow one
    /// pattern: store the CommandId in the shared command request, then raise the external event,
    /// so the event's handler can read which action was asked for.
    /// </summary>
    public RelayCommand AddElevationCommand => new RelayCommand(AddElevation);
    public RelayCommand SetElevationCommand => new RelayCommand(SetElevation);
    public RelayCommand DeletePointsCommand => new RelayCommand(DeletePoints);
    public RelayCommand MovePointsCommand => new RelayCommand(MovePoints);
    public RelayCommand CopyPointsCommand => new RelayCommand(CopyPoints);
    public RelayCommand AlignPointsCommand => new RelayCommand(AlignPoints);
    public RelayCommand FilterCommand => new RelayCommand(Filter);
    public RelayCommand InterpolateCommand => new RelayCommand(Interpolate);

    private void Interpolate(object? sender)
    {
        ServiceLocator.GetCommandRequest()
            .SetCommand(CommandId.AddElevationInterpolate);

        ServiceLocator.GetExternalEvent().Raise();
    }

    private void Filter(object? sender)
    {
        ServiceLocator.GetCommandRequest().SetCommand(CommandId.Filter);
        ServiceLocator.GetExternalEvent().Raise();
    }

    private void AlignPoints(object? sender)
    {
        ServiceLocator.GetCommandRequest().SetCommand(CommandId.AlignPoints);

        ServiceLocator.GetExternalEvent().Raise();
    }

    private void CopyPoints(object? sender)
    {
        ServiceLocator.GetCommandRequest().SetCommand(CommandId.CopyPoints);

        ServiceLocator.GetExternalEvent().Raise();
    }

    private void MovePoints(object? sender)
    {
        ServiceLocator.GetCommandRequest().SetCommand(CommandId.MovePoints);

        ServiceLocator.GetExternalEvent().Raise();
    }

    private void DeletePoints(object? sender)
    {
        ServiceLocator.GetCommandRequest().SetCommand(CommandId.DeletePoints);

        ServiceLocator.GetExternalEvent().Raise();
    }

    private void AddElevation(object? sender)
    {
        ServiceLocator.GetCommandRequest().SetCommand(CommandId.AddElevation);

        ServiceLocator.GetExternalEvent().Raise();
    }

    private void SetElevation(object? sender)
    {
        ServiceLocator.GetCommandRequest().SetCommand(CommandId.SetElevation);
        ServiceLocator.GetExternalEvent().Raise();
    }

    /// <summary>
    /// Returns null for blank or unparsable text. Otherwise it parses the text again and returns
    /// the length, so text that parses to 1.5 gives 1.5.
    /// </summary>
    public double? GetAddedElevationValue()
    {
        if (!IsAddedElevationValid(AddedElevation))
        {
            return null;
        }

        ServiceLocator.GetUnitFormatter().TryParseValue(AddedElevation,
            InternalUnitType.UT_Length, out double parsedAddedElevation);

        return parsedAddedElevation;
    }

    private bool IsAddedElevationValid(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        return ServiceLocator.GetUnitFormatter().TryParseValue(value,
            InternalUnitType.UT_Length, out double _);
    }

    public bool IsAlignButtonPushed
    {
        get => _isAlignButtonPushed;
        set
        {
            _isAlignButtonPushed = value;
            OnPropertyChanged(nameof(IsAlignButtonPushed));
        }
    }

    public bool IsMoveButtonPushed
    {
        get => _isMoveButtonPushed;
        set
        {
            _isMoveButtonPushed = value;
            OnPropertyChanged(nameof(IsMoveButtonPushed));
        }
    }

    public bool IsCopyButtonPushed
    {
        get => _isCopyButtonPushed;
        set
        {
            _isCopyButtonPushed = value;
            OnPropertyChanged(nameof(IsCopyButtonPushed));
        }
    }

    public bool IsDeleteButtonPushed
    {
        get => _isDeleteButtonPushed;
        set
        {
            _isDeleteButtonPushed = value;
            OnPropertyChanged(nameof(IsDeleteButtonPushed));
        }
    }

    /// <summary>
    /// Resets the flags through their setters, so each one raises its own change notification.
    /// </summary>
    public void ClearButtonPushedStates()
    {
        IsAlignButtonPushed = false;
        IsMoveButtonPushed = false;
        IsCopyButtonPushed = false;
        IsDeleteButtonPushed = false;
    }

    public bool IsMultiple
    {
        get => _isMultiple;
        set
        {
            _isMultiple = value;
            OnPropertyChanged(nameof(IsMultiple));
        }
    }

    public Visibility IsMultipleVisibility
    {
        get => _isMultipleVisibility;
        set
        {
            _isMultipleVisibility = value;
            OnPropertyChanged(nameof(IsMultipleVisibility));
        }
    }

    /// <summary>
    /// Only changes visibility and leaves IsMultiple as it is. False collapses the row rather than
    /// hiding it.
    /// </summary>
    public void SetMultipleVisibility(bool isMultiple)
    {
        IsMultipleVisibility =
            isMultiple ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// A blank or unparsable AddedElevation falls back to a height of 0.0 instead of failing. A
    /// selected type is expected, since its type id is read without a null check.
    /// </summary>
    public ElevationSetting BuildElevationSetting()
    {
        var initialSurfaceHeight = ServiceLocator.GetUnitFormatter().TryParseValue(
            AddedElevation,
            InternalUnitType.UT_Length,
            out double parsedHeight) ? parsedHeight : 0.0;
        return new ElevationSetting(SelectedElevationTypeElement.GetTypeId(), initialSurfaceHeight);
    }

    /// <summary>
    /// This property and SplitLinesInterpolateVisibility are kept opposite. Each setter writes the
    /// other's backing field directly, so the two setters do not call each other, and then raises
    /// both notifications. Only Visible counts as shown, so setting Collapsed or Hidden here makes
    /// the split-lines control Visible.
    /// </summary>
    public Visibility FilterButtonVisibility
    {
        get => _filterButtonVisibility;
        set
        {
            _filterButtonVisibility = value;
            _splitLinesInterpolateVisibility =
                value.Equals(Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
            OnPropertyChanged(nameof(SplitLinesInterpolateVisibility));
            OnPropertyChanged(nameof(FilterButtonVisibility));
        }
    }

    public Visibility SplitLinesInterpolateVisibility
    {
        get => _splitLinesInterpolateVisibility;
        set
        {
            _splitLinesInterpolateVisibility = value;
            _filterButtonVisibility = value.Equals(Visibility.Visible)
                ? Visibility.Hidden
                : Visibility.Visible;
            OnPropertyChanged(nameof(FilterButtonVisibility));
            OnPropertyChanged(nameof(SplitLinesInterpolateVisibility));
        }
    }

    /// <summary>
    /// True shows the split-lines control and hides the filter button. False does the reverse,
    /// using Hidden, which keeps their layout space.
    /// </summary>
    public void SetSplitLinesInterpolateVisible(bool isMultiple)
    {
        SplitLinesInterpolateVisibility =
            isMultiple ? Visibility.Visible : Visibility.Hidden;
    }
}
