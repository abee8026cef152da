/*
 * Backs the point elevation window: it holds the raw text of the two elevation boxes with their
 * validity brushes, the list of elevation reference types and the selected one, the tool toggle
 * states and the visibility of button groups. The constructor seeds the added-elevation text and
 * the selected type from an ElevationSettings2, and BuildElevationPoint turns the current
 * selection and text back into a new ElevationSettings2. Each relay command starts a pick in the
 * active UI document with its own CommandId, then asks the command runner to continue with the
 * pick result. All unit parsing and formatting goes through the shared unit formatting service
 * against decimal feet.
 */
using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using UltimateTopographyEditTool.Properties;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Begin MainWindow - ViewModel, which implements INotifyPropertyChanged
/// </summary>

internal sealed partial class PointElevationViewModel : INotifyPropertyChanged
{
    private bool _isAlignButtonPushed;
    private bool _isMoveButtonPushed;
    private bool _isCopyButtonPushed;
    private bool _isDeleteButtonPushed;
    private bool _isMultiple;
    private Visibility _isMultipleVisibility;
    private Visibility _splitLinesInterpolateVisibility;
    private Visibility _filterButtonVisibility;
    private string _selectedElementsStringType;

    private Document _document;
    private string _pointElevation;
    private SolidColorBrush _textBoxBrush;
    private ListCollectionView _elevationTypeElements;
    private ElevationReference _selectedElevationTypeElement;

    private string _numberOfPoints;
    private string _addedElevation;
    private bool _isAddedElevationValueValid;
    private SolidColorBrush _textBoxBrushAddedElevation;

    /// <summary>
    /// Value that GetPointElevationValue returns. It is set directly by SetPointElevation and reset
    /// to null whenever the PointElevation text fails to parse.
    /// </summary>
    private double? _typicalElevation;
    /// <summary>
    /// Elevation of the first type accepted by IsTypicalElevationType, read once in the
    /// constructor.
    /// </summary>
    private readonly double _initialTypicalElevation;

    public PointElevationViewModel(Document document, ElevationSettings2 elevationSettings)
    {
        Document = document;
        // Formats the stored elevation as text in the current units, and the AddedElevation setter
        // then validates that text and picks its brush.
        AddedElevation = ServiceContainer.GetUnitFormatting().FromFeetToCurrentUnitString(elevationSettings.GetElevation(), InternalUnitType.DecimalFeet);
        SetMultipleVisibility(false);
        // The type list must be filled before the next two calls, since GetTypicalElevation and
        // GetElementToSet both read ElevationTypeElements.
        ElevationTypeElements = GetTypeElements();
        _initialTypicalElevation = GetTypicalElevation();
        // The setter also calls UpdateAddedElevationValidity, so the selection is in place before
        // the window first binds.
        SelectedElevationTypeElement = GetElementToSet(elevationSettings);
        SelectedElementsStringType = "Select grade points";
    }

    /// <summary>
    /// Begin PointElevation
    /// </summary>
    #region
    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged([CallerMemberName]
                                      string propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    private double GetTypicalElevation()
    {
        // Falls back to 0 when the list is empty or no element is a typical elevation type.
        return ElevationTypeElements.Cast<ElevationReference>()
            .FirstOrDefault(x => IsTypicalElevationType(x))?.GetElevationValue() ?? 0d;
    }

    private ElevationReference GetElementToSet(ElevationSettings2 elevationSettings)
    {
        // Looks for the first selectable type that matches the settings. If none matches, it takes
        // the first fallback type whether selectable or not, and the result is null when neither
        // exists.
        ElevationReference firstOrDefault =
        ElevationTypeElements.Cast<ElevationReference>()
        .Where(x => IsSelectableElevationType(x))
        .FirstOrDefault(x => IsMatchingElevationType(x, elevationSettings));
        if (firstOrDefault == null)
            firstOrDefault = ElevationTypeElements.Cast<ElevationReference>().FirstOrDefault((x) => IsFallbackElevationType(x));
        return firstOrDefault;
    }

    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            OnPropertyChanged();
        }
    }
    public string PointElevation
    {
        get { return _pointElevation; }
        set
        {
            _pointElevation = value;
            // Blank text counts as valid here and gets the valid brush. Invalid text clears
            // _typicalElevation, so GetPointElevationValue then returns null.
            bool isValid = IsPointElevationCorrectValue(value);
            TextBoxBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            if (isValid)
                SetPointElevationAcordingToTypes();
            else
                _typicalElevation = default(double?);
            OnPropertyChanged();
        }
    }
    public SolidColorBrush TextBoxBrush
    {
        get { return _textBoxBrush; }
        set
        {
            _textBoxBrush = value;
            OnPropertyChanged();
        }
    }
    public void SetPointElevation(double? elevation)
    {
        // Writes the backing field instead of using the PointElevation setter, so no parsing runs.
        // The brush is forced to valid, and the PointElevation change is announced by name by
        // hand.
        _typicalElevation = elevation;
        _pointElevation = FromFootToProjectUnitString(elevation);
        TextBoxBrush = ViewColors.ValidBrush;
        OnPropertyChanged("PointElevation");
    }
    private bool IsPointElevationCorrectValue(string text)
    {
        // Blank input is accepted here, unlike IsUnitValueIsElevation, which rejects it.
        if (string.IsNullOrWhiteSpace(text))
            return true;
        return ServiceContainer.GetUnitFormatting().IsUnitValueDouble(text, InternalUnitType.DecimalFeet, out double elevation); ;
    }
    public double? GetPointElevationValue()
    {
        // Blank or unparseable text gives null. Otherwise the method returns the cached
        // _typicalElevation rather than parsing the text again.
        if (string.IsNullOrWhiteSpace(PointElevation))
            return default(double?);
        if (!IsPointElevationCorrectValue(PointElevation))
            return default(double?);
        return _typicalElevation;
    }
    #endregion
    /// <summary>
    /// End PointElevation
    /// </summary>

    /// <summary>
    /// Begin ElevationTypeElements
    /// </summary>
    #region
    public ListCollectionView ElevationTypeElements
    {
        get { return _elevationTypeElements; }
        set
        {
            _elevationTypeElements = value;
            OnPropertyChanged();
        }
    }
    public ElevationReference SelectedElevationTypeElement
    {
        get { return _selectedElevationTypeElement; }
        set
        {
            _selectedElevationTypeElement = value;
            // Each selection change reruns the added-elevation validity check before the change is
            // announced.
            UpdateAddedElevationValidity();
            OnPropertyChanged();
        }
    }

    public string NumberOfPoints
    {
        get => _numberOfPoints;
        set
        {
            _numberOfPoints = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// End ElevationTypeElements
    /// </summary>
    #endregion
    /// <summary>
    /// Begin AddedElevationTextBox
    /// </summary>
    #region

    public string AddedElevation
    {
        get { return _addedElevation; }
        set
        {
            _addedElevation = value;
            // Validity is recomputed on every assignment. Blank text is invalid here, so an empty
            // box shows the invalid brush and IsAddedElevationValueValid becomes false.
            IsAddedElevationValueValid = IsUnitValueIsElevation(AddedElevation);
            TextBoxBrushAddedElevation = IsAddedElevationValueValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            OnPropertyChanged();
        }
    }
    public bool IsAddedElevationValueValid
    {
        get => _isAddedElevationValueValid;
        set
        {
            _isAddedElevationValueValid = value;
            OnPropertyChanged();
        }
    }
    public SolidColorBrush TextBoxBrushAddedElevation
    {
        get => _textBoxBrushAddedElevation;
        set
        {
            _textBoxBrushAddedElevation = value;
            OnPropertyChanged();
        }
    }
    #endregion
    /// <summary>
    /// End AddedElevationTextBox
    /// </summary>

    /// <summary>
    /// Begin RelayCommands
    /// </summary>
    #region

    public RelayCommand AddElevationCommand => new RelayCommand(AddElevation);
    /// <summary>
    /// Each of these expression-bodied getters creates a new RelayCommand on every read instead of
    /// caching one.
    /// </summary>
    public RelayCommand SetElevationCommand => new RelayCommand(SetElevation);
    public RelayCommand DeletePointsCommand => new RelayCommand(DeletePoints);
    public RelayCommand MovePointsCommand => new RelayCommand(MovePoints);
    public RelayCommand CopyPointsCommand => new RelayCommand(CopyPoints);
    public RelayCommand AlignPointsCommand => new RelayCommand(AlignPoints);
    public RelayCommand FilterCommand => new RelayCommand(Filter);
    public RelayCommand InterpolateCommand => new RelayCommand(Interpolate);
    #endregion

    /// <summary>
    /// Begin RelayCommands

    #region
    private void Interpolate(object obj)
    {
        // Shared two-step pattern for every command handler below: register the pick for this
        // CommandId, then have the runner continue and collect the pick result. The command
        // parameter is not used.
        ServiceContainer.GetActiveUIDocument().Pick(CommandId.Interpolate);
        ServiceContainer.GetCommandRunner().ContinueRunGetPickResult();
    }
    private void Filter(object obj)
    {
        ServiceContainer.GetActiveUIDocument().Pick(CommandId.Filter);
        ServiceContainer.GetCommandRunner().ContinueRunGetPickResult();
    }
    private void AlignPoints(object obj)
    {
        ServiceContainer.GetActiveUIDocument().Pick(CommandId.AlignPoints);
        ServiceContainer.GetCommandRunner().ContinueRunGetPickResult();
    }
    private void CopyPoints(object obj)
    {
        ServiceContainer.GetActiveUIDocument().Pick(CommandId.CopyPoints);
        ServiceContainer.GetCommandRunner().ContinueRunGetPickResult();
    }
    private void MovePoints(object obj)
    {
        ServiceContainer.GetActiveUIDocument().Pick(CommandId.MovePoints);
        ServiceContainer.GetCommandRunner().ContinueRunGetPickResult();
    }
    private void DeletePoints(object obj)
    {
        ServiceContainer.GetActiveUIDocument().Pick(CommandId.DeletePoints);
        ServiceContainer.GetCommandRunner().ContinueRunGetPickResult();
    }
    private void AddElevation(object obj)
    {
        ServiceContainer.GetActiveUIDocument().Pick(CommandId.AddElevation);
        ServiceContainer.GetCommandRunner().ContinueRunGetPickResult();
    }
    private void SetElevation(object obj)
    {
        ServiceContainer.GetActiveUIDocument().Pick(CommandId.SetElevation);
        ServiceContainer.GetCommandRunner().ContinueRunGetPickResult();
    }
    #endregion
    /// <summary>
    /// End RelayCommands
    /// </summary>
    public double? GetAddedElevationValue()
    {
        // Checks validity first, so the parse below is known to succeed and its out value is the
        // result. Blank or unparseable text gives null.
        if (!IsUnitValueIsElevation(AddedElevation))
            return default(double?);
        ServiceContainer.GetUnitFormatting().IsUnitValueDouble(AddedElevation, InternalUnitType.DecimalFeet, out double elevationTypeValue);
        return elevationTypeValue;
    }

    private bool IsUnitValueIsElevation(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;
        return ServiceContainer.GetUnitFormatting().IsUnitValueDouble(value, InternalUnitType.DecimalFeet, out double elevationTypeValue);
    }

    public bool IsAlignButtonPushed
    {
        get { return _isAlignButtonPushed; }
        set
        {
            _isAlignButtonPushed = value;
            OnPropertyChanged();
        }
    }

    public bool IsMoveButtonPushed
    {
        get { return _isMoveButtonPushed; }
        set
        {
            _isMoveButtonPushed = value;
            OnPropertyChanged();
        }
    }

    public bool IsCopyButtonPushed
    {
        get { return _isCopyButtonPushed; }
        set
        {
            _isCopyButtonPushed = value;
            OnPropertyChanged();
        }
    }

    public bool IsDeleteButtonPushed
    {
        get { return _isDeleteButtonPushed; }
        set
        {
            _isDeleteButtonPushed = value;
            OnPropertyChanged();
        }
    }
    public void ResetButtonStates()
    {
        // Each assignment goes through its setter, so one PropertyChanged event fires per toggle,
        // four in all.
        IsAlignButtonPushed = false;
        IsMoveButtonPushed = false;
        IsCopyButtonPushed = false;
        IsDeleteButtonPushed = false;
    }

    public bool IsMultiple
    {
        get { return _isMultiple; }
        set
        {
            _isMultiple = value;
            OnPropertyChanged();
        }
    }

    public Visibility IsMultipleVisibility
    {
        get { return _isMultipleVisibility; }
        set
        {
            _isMultipleVisibility = value;
            OnPropertyChanged();
        }
    }

    public string SelectedElementsStringType
    {
        get { return _selectedElementsStringType; }
        set
        {
            _selectedElementsStringType = value;
            OnPropertyChanged();
        }
    }

    public void SetMultipleVisibility(bool isVisible)
    {
        // Collapsed rather than Hidden, so the hidden part takes no layout space, unlike
        // SetSplitLinesVisibility.
        IsMultipleVisibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    public ElevationSettings2 BuildElevationPoint()
    {
        // Unlike GetAddedElevationValue, blank or unparseable text falls back to 0 instead of
        // null. SelectedElevationTypeElement must be non-null when this is called.
        double elevation = ServiceContainer.GetUnitFormatting().IsUnitValueDouble(AddedElevation, InternalUnitType.DecimalFeet, out double addedElevation) ? addedElevation : 0d;
        return new ElevationSettings2(SelectedElevationTypeElement.GetElevationType(), elevation);
    }

    private string GetNamedElevation(bool isAlignElevations, bool isAlignCoordinates)
    {
        // Both flags give "Align both", and coordinates alone give "Align coordinates". Elevations
        // alone, or neither flag, fall through to "Select grade points".
        if (isAlignCoordinates && isAlignElevations)
            return "Align both";
        if (isAlignCoordinates)
            return "Align coordinates";
        return "Select grade points";
    }
    public void SetSplitLinesVisibility(bool isVisible)
    {
        // Hidden keeps the space reserved. The setter also flips the filter button to the opposite
        // visibility.
        SplitLinesInterpolateVisibility = isVisible ? Visibility.Visible : Visibility.Hidden; ;
    }

    public Visibility SplitLinesInterpolateVisibility
    {
        get { return _splitLinesInterpolateVisibility; }
        set
        {
            _splitLinesInterpolateVisibility = value;
            // SplitLinesInterpolateVisibility and FilterButtonVisibility are kept opposite. Each
            // setter writes the other's field directly, so the setters do not call each other, and
            // each raises both notifications. For example, Visible here makes the filter Hidden,
            // while Hidden or Collapsed here makes it Visible.
            _filterButtonVisibility = value.Equals(Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
            OnPropertyChanged();
            OnPropertyChanged("FilterButtonVisibility");
        }
    }
    public Visibility FilterButtonVisibility
    {
        get { return _filterButtonVisibility; }
        set
        {
            _filterButtonVisibility = value;
            // Mirror of the split-lines setter: a Visible filter button hides the split-lines
            // group, and any other value shows it.
            _splitLinesInterpolateVisibility = value.Equals(Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
            OnPropertyChanged();
            OnPropertyChanged("SplitLinesInterpolateVisibility");
        }
    }
}
/// <summary>
/// End MainWindow - ViewModel, which implements INotifyPropertyChanged
/// </summary>
