/*
 * Keeps the values for one upward slope path between two points: a start height, an end height, a
 * slope and an arc amount in steps from 0 to 2. Heights are shown relative to a chosen reference
 * element and are stored internally as that value plus the reference's BaseElevation, minus the
 * Bottom element's height. Option decides which value is input and which is computed:
 * RecalculateValues and CalculateEndElevation derive the slope or the end height from a horizontal
 * length. In Command selection mode, editing a value, changing the arc or pressing Insert or Undo
 * sets IoCContainer.CurrentState.PostAction and then sends Esc through IoCContainer.PressKey.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up;

/// <inheritdoc />
internal class SlopePathUpViewModel : INotifyPropertyChanged
{
    /// <inheritdoc />
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is copied to a local before the null check, so an unsubscribe between the check
    /// and the call cannot leave a null delegate to invoke.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler is null)
        {
            return;
        }

        handler(this, new PropertyChangedEventArgs(propertyName));
    }
    
    /// <summary>
    /// Each get builds a new RelayCommand; the same is true of the three commands below.
    /// </summary>
    public RelayCommand InsertCommand
    {
        get
        {
            return new RelayCommand(Insert);
        }
    }

    public RelayCommand UndoCommand
    {
        get
        {
            return new RelayCommand(Undo);
        }
    }

    public RelayCommand DecreaseArcCommand
    {
        get
        {
            return new RelayCommand(DecreaseArc);
        }
    }

    public RelayCommand IncreaseArcCommand
    {
        get
        {
            return new RelayCommand(IncreaseArc);
        }
    }

    /// <summary>
    /// Коллекция доступных типов отметок.
    /// </summary>
    public ListCollectionView ElevationTypeElements
    {
        get { return _elevationTypeElements; }
        set
        {
            _elevationTypeElements = value;
            OnPropertyChanged(nameof(ElevationTypeElements));
        }
    }

    /// <summary>
    /// Выбранный тип отметки.
    /// </summary>
    public ElevationTypeElement SelectedElevationTypeElement
    {
        get { return _selectedElevationTypeElement; }
        set
        {
            // The old value is kept before the new one is stored, so ChangeElevationType can
            // convert the existing numbers from the old reference to the new one.
            _previousElevationTypeElement = SelectedElevationTypeElement;
            _selectedElevationTypeElement = value;

            // Outside Command mode, the text values stay the same when the reference changes.
            if (IoCContainer.CurrentState.SelectionMode == SelectionMode.Command)
            {
                ChangeElevationType();
            }

            OnPropertyChanged(nameof(SelectedElevationTypeElement));
        }
    }
    
    private void ChangeElevationType()
    {
        // The constructor's first assignment has no previous element, so nothing is converted on
        // that call.
        if (_previousElevationTypeElement is null)
        {
            return;
        }
        
        ChangeElevationTypeForStartValue();
        ChangeElevationTypeForEndValue();
    }

    private void ChangeElevationTypeForEndValue()
    {
        if (_previousElevationTypeElement is null)
        {
            return;
        }

        // Text that cannot be parsed leaves the end value unchanged.
        if (!IsElevationValid(EndString, out double value))
        {
            return;
        }

        double previousElevation = _previousElevationTypeElement?.BaseElevation ?? 0 - _internalOriginElevation;
        double currentElevation = SelectedElevationTypeElement?.BaseElevation ?? 0 - _internalOriginElevation;
        
        // Keeps the same physical height under a new reference. For example, 5 relative to a base
        // of 100, moved to a base of 102, becomes 5 + 100 - 102 = 3.
        double newElevation = value + previousElevation - currentElevation;
        SetEndElevation(newElevation);
    }

    private void ChangeElevationTypeForStartValue()
    {
        if (_previousElevationTypeElement is null)
        {
            return;
        }
        
        if (!IsElevationValid(StartString, out double value))
        {
            return;
        }

        double previousElevation = _previousElevationTypeElement?.BaseElevation ?? 0 - _internalOriginElevation;
        double currentElevation = SelectedElevationTypeElement?.BaseElevation ?? 0 - _internalOriginElevation;
        
        double newElevation = value + previousElevation - currentElevation;
        SetStartElevation(newElevation);
    }
    
    /// <summary>
    /// Документ, в котором изменяется топографическая поверхность.
    /// </summary>
    public Document Document
    {
        get { return _document; }
        set
        {
            _document = value;
            OnPropertyChanged(nameof(Document));
        }
    }

    /// <summary>
    /// Опция задания движения с точки.
    /// </summary>
    public SlopePathFromPointOption Option
    {
        get { return _option; }
        set
        {
            _option = value;
            OnPropertyChanged(nameof(Option));
            // The end field can be edited only when the end height is the input; under the Slope
            // option it is computed.
            var isEnabled = Option == SlopePathFromPointOption.EndElevation;
            IsEndEnabled = isEnabled;
        }
    }

    /// <summary>
    /// Начальная координата пользователя.
    /// </summary>
    public string StartString
    {
        get { return _startString; }
        set
        {
            _startString = value;
            bool isValid = IsElevationValid(value, out double doubleValue);

            if (isValid)
            {
                // Internal start = shown value + reference base - origin height. For example, 2 +
                // 100 - 95 = 7. Text that cannot be parsed keeps the previous internal value.
                _startElevation = doubleValue + (SelectedElevationTypeElement?.BaseElevation ?? 0) - _internalOriginElevation;
            }

            OnPropertyChanged(nameof(StartString));
        }
    }

    /// <summary>
    /// Конечная координата пользователя.
    /// </summary>
    public string EndString
    {
        get { return _endString; }
        set
        {
            _endString = value;

            bool isValid = IsElevationValid(value, out double doubleValue);
            // The brush updates before the validity return, so invalid text is still marked red
            // even though nothing else changes.
            EndBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

            if (!isValid)
            {
                return;
            }

            double newEndElevation = doubleValue + (SelectedElevationTypeElement?.BaseElevation ?? 0) - _internalOriginElevation;
            
            OnPropertyChanged(nameof(EndString));

            // Changes smaller than 0.001 stop here, so writing back a value that is practically
            // the same raises no Esc.
            if (Math.Abs(_endElevation - newEndElevation) < 0.001)
            {
                return;
            }
            
            _endElevation = newEndElevation;
            
            // Under the Slope option the end height is a computed result. RecalculateElevation
            // writes it through this setter, so that write must not send Esc.
            if (IoCContainer.CurrentState.SelectionMode == SelectionMode.Command
                && Option != SlopePathFromPointOption.Slope)
            {
                IoCContainer.CurrentState.PostAction = PostAction.Finish;
                IoCContainer.PressKey.Esc();
            }

            OnPropertyChanged(nameof(EndString));
        }
    }

    /// <summary>
    /// Пересчет угла наклона в задаваемой точке.
    /// </summary>
    public void RecalculateSlope(double length)
    {
        if (Math.Abs(length) < 0.001)
        {
            return;
        }
                
        // Rise over run. For example, end 10, start 4 and length 20 give a slope of 0.3. This runs
        // only under the EndElevation option, so the SlopeString setter it calls does not send
        // Esc.
        double newSlope = (_endElevation - _startElevation) / length;
        SetSlope(newSlope);
    }

    private bool IsElevationValid(string value, out double doubleValue)
    {
        return IoCContainer.UnitsConverter.Parse(value, InternalUnitType.Length, out doubleValue);
    }
    
    /// <summary>
    /// Величина угла наклона пользователя.
    /// </summary>
    public string SlopeString
    {
        get { return _slopeString; }
        set
        {
            _slopeString = value;

            bool isValid = IsSlopeValid(value, out double doubleValue);
            SlopeBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

            if (!isValid)
            {
                return;
            }

            // Slope holds the parsed value, so text that parses to the current slope changes
            // nothing and sends no Esc.
            if (Math.Abs(Slope - doubleValue) < 0.001)
            {
                return;
            }
            
            Slope = doubleValue;
            
            if (IoCContainer.CurrentState.SelectionMode == SelectionMode.Command
                && Option != SlopePathFromPointOption.EndElevation)
            {
                IoCContainer.CurrentState.PostAction = PostAction.Finish;
                IoCContainer.PressKey.Esc();
            }

            OnPropertyChanged(nameof(SlopeString));
        }
    }

    private bool IsSlopeValid(string value, out double doubleValue)
    {
        return IoCContainer.UnitsConverter.Parse(value, InternalUnitType.Angle, out doubleValue);
    }
    
    /// <summary>
    /// величина скругления в проекции на горизонтальную плоскость.
    /// </summary>
    public double ArcCurve
    {
        get { return _arcCurve; }
        set
        {
            // Changes under 0.001 are ignored here. The plus and minus buttons write the field
            // directly in SetNewArcValueAndSedEsc.
            if (Math.Abs(value - _arcCurve) < 0.001)
            {
                return;
            }
            
            // Values within 0.1 of a tick are snapped to it; see RoundValue.
            _arcCurve = RoundValue(value);
            
            // In Command mode, any arc change of 0.001 or more sets PostAction to Finish and sends
            // Esc.
            if (IoCContainer.CurrentState.SelectionMode == SelectionMode.Command)
            {
                IoCContainer.CurrentState.PostAction = PostAction.Finish;
                IoCContainer.PressKey.Esc();
            }

            OnPropertyChanged(nameof(ArcCurve));
        }
    }

    private readonly IList<double> _tickValues = new List<double> { 0.0, 1.0, 2.0 };
    
    private double RoundValue(double value)
    {
        // Returns the tick within 0.1 of the value, or the value unchanged. For example, 1.95
        // becomes 2.0 while 1.5 stays 1.5.
        if (!_tickValues.Any(x => Math.Abs(x - value) < 0.1))
        {
            return value;
        }

        return _tickValues
            .FirstOrDefault(x => Math.Abs(x - value) < 0.1);
    }

    /// <summary>
    /// Доступна ли конечная точка для изменения.
    /// </summary>
    public bool IsEndEnabled
    {
        get { return _isEndEnabled; }
        set
        {
            _isEndEnabled = value;
            OnPropertyChanged(nameof(IsEndEnabled));
        }
    }

    /// <summary>
    /// Цвет фона конечной точки.
    /// </summary>
    public SolidColorBrush EndBrush
    {
        get { return _endBrush; }
        set
        {
            _endBrush = value;
            OnPropertyChanged(nameof(EndBrush));
        }
    }

    /// <summary>
    /// Цвет фона угла наклона.
    /// </summary>
    public SolidColorBrush SlopeBrush
    {
        get { return _slopeBrush; }
        set
        {
            _slopeBrush = value;
            OnPropertyChanged(nameof(SlopeBrush));
        }
    }

    private void SetStartElevation(double elevation)
    {
        // The formatted text goes back through the StartString setter, which parses it to set the
        // internal start height.
        StartString = IoCContainer.UnitsConverter.Format(elevation, InternalUnitType.Length);
    }
    
    private void SetEndElevation(double elevation)
    {
        EndString = IoCContainer.UnitsConverter.Format(elevation, InternalUnitType.Length);
    }

    private void SetSlope(double value)
    {
        // Slope is assigned after the text so that it holds the exact value rather than the one
        // parsed back from the formatted string.
        SlopeString = IoCContainer.UnitsConverter.Format(value, InternalUnitType.Angle);
        Slope = value;
    }
    
    public double Slope { get; set; }

    /// <summary>
    /// Пересчет в зависимости от задаваемой точки.
    /// </summary>
    public void RecalculateValues(double length)
    {
        // Any Option other than these two throws, so a new option value must be added here and in
        // CalculateEndElevation.
        switch (Option)
        {
            case SlopePathFromPointOption.EndElevation:
            {
                RecalculateSlope(length);
                break;
            }
            case SlopePathFromPointOption.Slope:
            {
                RecalculateElevation(length);
                break;
            }
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Пересчет для случая задания угла наклона.
    /// </summary>
    public void RecalculateElevation(double length)
    {
        // A length near zero leaves the end height unchanged, which avoids a meaningless result.
        if (Math.Abs(length) < 0.001)
        {
            return;
        }

        double heightDifference = length * Slope;
        // Convert the internal end height back to a number relative to the selected reference,
        // or to 0 with none selected.
        double newEndElevation = _startElevation + heightDifference - GetBaseElevation()
                                 + _internalOriginElevation;
        SetEndElevation(newEndElevation);
    }
    
    ///<summary>
    /// Установка выбранной области для планирования.
    ///</summary>
    public void SetDataFromPoints(IList<XYZ> points)
    {
        // A new pair of points starts with no arc.
        ArcCurve = 0;
        double baseElevation = GetBaseElevation() - _internalOriginElevation;
        
        // Первая точка, начало наклонной линии.
        XYZ firstPoint = points.First();
        // The point heights are internal values; subtracting the reference base and adding the
        // origin height converts them to the numbers shown.
        SetStartElevation(firstPoint.Z - baseElevation);

        // Последняя точка, конец наклонной линии.
        XYZ lastPoint = points[1];
        SetEndElevation(lastPoint.Z - baseElevation);

        // Угол наклона линии.
        double heightDifference = lastPoint.Z - firstPoint.Z;
        var firstPointXY = new XYZ(firstPoint.X, firstPoint.Y, 0);
        var lastPointXY = new XYZ(lastPoint.X, lastPoint.Y, 0);
        double horizontalDistance = lastPointXY.DistanceTo(firstPointXY);
        // A rise of 3 over a horizontal 10 gives 0.3. Points directly above each other give a zero
        // divisor, which produces an infinite or NaN slope.
        double newSlope = heightDifference / horizontalDistance;
        SetSlope(newSlope);
    }

    private double GetBaseElevation()
    {
        return SelectedElevationTypeElement?.BaseElevation ?? 0;
    }

    /// <summary>
    /// Расчет точки назначения.
    /// </summary>
    public double CalculateEndElevation(double flatLength)
    {
        switch (Option)
        {
            case SlopePathFromPointOption.EndElevation:
            {
                // The returned value is the internal end height, not the shown text.
                return _endElevation;
            }
            case SlopePathFromPointOption.Slope:
            {
                return CalculateEndElevationFromSlope(flatLength);
            }
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private double CalculateEndElevationFromSlope(double flatLength)
    {
        // Works in internal units. For example, start 7, slope 0.3 and length 20 give 13.
        double newEndElevation = _startElevation + Slope * flatLength;
        return newEndElevation;
    }

    public SlopePathInitialSettings GetSlopePathInitialSettings()
    {
        // With no element selected, the saved reference falls back to InternalOrigin.
        return new SlopePathInitialSettings(Option, SelectedElevationTypeElement?.ElevationType ?? ElevationType.InternalOrigin);
    }

    public void ResetValues()
    {
        // The fields are written directly with manual notifications. This skips the setters'
        // parsing, brush updates and Esc sends, so resetting never finishes a Command pick.
        _startString = IoCContainer.UnitsConverter.Format(0.0, InternalUnitType.Length);
        OnPropertyChanged(nameof(StartString));
        // Zero shown relative to the current reference is stored internally as the reference base
        // minus the origin height.
        _startElevation = GetBaseElevation() - _internalOriginElevation;
        _endElevation = GetBaseElevation() - _internalOriginElevation;
        _endString = IoCContainer.UnitsConverter.Format(0.0, InternalUnitType.Length);
        OnPropertyChanged(nameof(EndString));
        ArcCurve = 0.0;
        Slope = 0.0;
        _slopeString = IoCContainer.UnitsConverter.Format(0.0, InternalUnitType.Angle);
        OnPropertyChanged(nameof(SlopeString));
    }

    private void IncreaseArc(object obj)
    {
        double newValue = ArcCurve + 1.0;
        // The new value is clamped to the 0 to 2 range by CheckArcCurveValue. For example, 2 + 1
        // gives 2.
        SetNewArcValueAndSedEsc(newValue);
    }

    private void SetNewArcValueAndSedEsc(double newValue)
    {
        // This path writes the field directly and bypasses the ArcCurve setter's 0.001 check and
        // rounding. A click at a limit therefore still notifies and still sends Esc in Command
        // mode.
        double checkedValue = CheckArcCurveValue(newValue);

        _arcCurve = checkedValue;
        OnPropertyChanged(nameof(ArcCurve));

        if (IoCContainer.CurrentState.SelectionMode != SelectionMode.Command)
        {
            return;
        }

        IoCContainer.CurrentState.PostAction = PostAction.Finish;
        IoCContainer.PressKey.Esc();
    }

    private void DecreaseArc(object obj)
    {
        double newValue = ArcCurve - 1.0;
        SetNewArcValueAndSedEsc(newValue);
    }

    private double CheckArcCurveValue(double newValue)
    {
        if (newValue > 2.0)
        {
            return 2.0;
        }

        if (newValue < 0.0)
        {
            return 0.0;
        }

        return newValue;
    }

    private void Undo(object obj)
    {
        // Undo and Insert set their PostAction before sending Esc, and they do so whatever the
        // selection mode.
        IoCContainer.CurrentState.PostAction = PostAction.Undo;
        IoCContainer.PressKey.Esc();
    }

    private void Insert(object obj)
    {
        IoCContainer.CurrentState.PostAction = PostAction.Insert;
        IoCContainer.PressKey.Esc();
    }

    private double GetInternalOriginElevation()
    {
        // The Bottom element's BaseElevation is used as the origin height, or 0 when no Bottom
        // element is in the list.
        ElevationTypeElement bottomElevationTypeElement = ElevationTypeElements
            .Cast<ElevationTypeElement>()
            .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.Bottom));
        
        return bottomElevationTypeElement is null ? 0 : bottomElevationTypeElement.BaseElevation;
    }

    private ElevationTypeElement GetSelectedElevationTypeElement(SlopePathInitialSettings slopePathInitialSettings)
    {
        // Prefers a valid element of the saved type, then any valid element, and otherwise returns
        // null.
        return ElevationTypeElements
            .Cast<ElevationTypeElement>()
            .Where(x => x.IsValid)
            .FirstOrDefault(x => x.ElevationType.Equals(slopePathInitialSettings.ElevationType))
               ?? ElevationTypeElements
                   .Cast<ElevationTypeElement>()
                   .FirstOrDefault(x => x.IsValid);
    }

    private ListCollectionView CollectElevationTypeElements()
    {
        var elevationTypeElementsManager = IoCContainer.ResolveMain<IElevationTypeElementsManager>();
        // Top elements are left out of the list the user can choose from.
        var sourceItems = elevationTypeElementsManager.GetElements()
            .Where(x => x.ElevationType != ElevationType.Top)
            .ToList();

        var result = new ListCollectionView(sourceItems);

        var collectionView = result.GroupDescriptions;
        
        if (collectionView is null)
        {
            return result;
        }

        // Items are grouped in the view by their GroupName property.
        collectionView.Add(new PropertyGroupDescription("GroupName"));

        return result;
    }
    
    private ListCollectionView _elevationTypeElements;
    private double _endElevation;
    private double _startElevation;
    private ElevationTypeElement _selectedElevationTypeElement;
    private ElevationTypeElement _previousElevationTypeElement;
    private Document _document;
    private SlopePathFromPointOption _option;
    private string _startString;
    private string _endString;
    private string _slopeString;
    private const double Step = 0.01;
    private double _arcCurve;
    private bool _isEndEnabled;
    private SolidColorBrush _endBrush;
    private SolidColorBrush _slopeBrush;
    private readonly double _internalOriginElevation;
    
    public SlopePathUpViewModel(Document document, SlopePathInitialSettings initialSettings)
    {
        // ElevationTypeElements must be filled before GetSelectedElevationTypeElement and
        // GetInternalOriginElevation run, because both read it.
        Document = document;
        ElevationTypeElements = CollectElevationTypeElements();
        Option = initialSettings.SlopePathFromPointOption;
        SetSlope(0);
        SetEndElevation(0);
        ArcCurve = 0.0;
        SetStartElevation(0);
        SelectedElevationTypeElement = GetSelectedElevationTypeElement(initialSettings);
        // The origin height is read last, so the Set calls above run while this field still holds
        // its default of 0.
        _internalOriginElevation = GetInternalOriginElevation();
    }
}
