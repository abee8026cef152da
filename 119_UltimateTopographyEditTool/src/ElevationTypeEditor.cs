using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
using static System.Math;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#nullable enable

internal sealed partial class ElevationTypeEditor : INotifyPropertyChanged
{
    #region Fields

    /// <summary>
    /// Values that Get_refined_arc_curve snaps to when within 0.001. They are the same limits that
    /// GetSettedCurve clamps to, so -1 and 1 are exact end stops.
    /// </summary>
    private readonly IList<double> arcSnapValues = new List<double> {-1, 0, 1}; //!< The arc curv dummy

    #endregion
    private ListCollectionView elevationTypeElements; //!< The elevation type elements
    private ElevationReference selectedElevationType; //!< The selected elevation type element
    private Document currentDocument; //!< The document
    private UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption option; //!< The option

    private string startString; //!< The start string

    private string endString; //!< The end string

    private string slopeString; //!< The slope string

    private double arcCurveValue; //!< The arc curve

    private bool isEndEnabled; //!< The is end enabled

    private SolidColorBrush endBrush; //!< The end brush

    private SolidColorBrush slopeBrush; //!< The slope brush

    private double endElevation; //!< The end string as double; based on bottom

    private double startElevation; //!< The start string as double

    //! The selected elevation type element
    private ElevationReference? previousElevationType; //!< Selected element

    /// <summary>
    /// The elevation of the first base reference, or 0 when none is base. It is fixed at
    /// construction, and heights are stored relative to it.
    /// </summary>
    private readonly double baseElevation; //!< The base offset

    //! The slope
    private double slopeValue;

    /// <summary>
    ///     Initializes a new instance of the
    ///     <see cref="ElevationTypeEditor" /> class.
    /// </summary>
    /// <param name="document">         The document.</param>
    /// <param name="elevationInfo">    Information describing the elevation.</param>
    public ElevationTypeEditor(Document document, ElevationSettings3 elevationInfo)
    {
        // The order matters. The list must exist before baseElevation and the first selection are
        // read from it, and a selection must exist before the strings are set, because their
        // setters convert against the selected reference.
        Document = document;
        ElevationTypeElements = GetElevationTypes();
        baseElevation = GetBaseOffset();
        SelectedElevationTypeElement = TryGetElevationType(elevationInfo);
        Option = elevationInfo.GetOption();
        // The three strings start at zero. On this first selection previousElevationType is still
        // null, so UpdateElevations did nothing.
        SetStartElevation(0);
        SetEndElevation(0);
        SetSlope(0);
        ArcCurve = 0;
    }

    #region INotifyPropertyChanged

    /// -------------------------------------------------------------------------------
    /// <inheritdoc />
    /// <summary>Occurs when a property value changes.</summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    ///     Invokes the property changed.
    ///     From ReSharper.
    /// </summary>
    /// <param name="propertyName">
    ///     <see cref="string"/>
    ///     object containing the name
    ///     of the property that changed.
    /// </param>
    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    #endregion


    #region Commands

    /// <summary>   Gets insert command. </summary>
    /// <value> The insert command. </value>
    public RelayCommand InsertCommand =>
        new RelayCommand(OnInsert);

    /// <summary>   Gets undo command. </summary>
    /// <value> The undo command. </value>
    public RelayCommand UndoCommand =>
        new RelayCommand(OnUndo);

    /// <summary>   Gets decrease arc command. </summary>
    /// <value> The decrease arc command. </value>
    public RelayCommand DecreaseArcCommand =>
        new RelayCommand(DecreaseArc);

    /// <summary>   Gets increase arc command. </summary>
    /// <value> The increase arc command. </value>
    public RelayCommand IncreaseArcCommand =>
        new RelayCommand(IncreaseArc);

    #endregion

    #region String and view models

    /// <summary>   Gets or sets the document.</summary>
    /// <value> The document. </value>
    public Document Document
    {
        get => currentDocument;
        set
        {
            currentDocument = value;
            OnPropertyChanged(nameof(Document));
        }
    }

    /// <summary>   Gets the elevation type elements. </summary>
    /// <value> A list of type of the elevations. </value>
    public ListCollectionView ElevationTypeElements
    {
        get => elevationTypeElements;
        set
        {
            elevationTypeElements = value;
            OnPropertyChanged(nameof(ElevationTypeElements));
        }
    }

    /// <summary>   Gets or sets the selected elevation type element. </summary>
    /// <value> The selected elevation type element. </value>
    public ElevationReference SelectedElevationTypeElement
    {
        get => selectedElevationType;
        set
        {
            // Keeps the old reference so UpdateElevations can re-express the typed heights against
            // the new one. On the first assignment this is null and nothing is converted.
            previousElevationType = SelectedElevationTypeElement;
            selectedElevationType = value;
            // Typed values are only converted when no pick is in progress.
            if (ServiceContainer.GetActiveUIDocument()
                                .GetOption()
                                .Equals(PickState.NotSpecifiedYet))
            {
                UpdateElevations();
            }

            OnPropertyChanged(nameof(SelectedElevationTypeElement));
        }
    }

    private void UpdateElevations()
    {
        if (previousElevationType is null)
        {
            return;
        }

        SetStartElevation();
        SetEndElevation();
    }

    private void SetEndElevation()
    {
        if (previousElevationType is null)
        {
            return;
        }

        if (!TryGetLengthValue(EndString, out var valueTopComparedToRelativeZero))
        {
            return;
        }

        var bottomOffset =
            previousElevationType?.GetElevationValue() ?? 0 - baseElevation;
        // Value bottom compared to RelativeZero
        var valueBottomComparedToRelativeZero =
            SelectedElevationTypeElement?.GetElevationValue() ?? 0 - baseElevation;
        // Height is in bottom
        var height = valueTopComparedToRelativeZero + bottomOffset - valueBottomComparedToRelativeZero;
        SetEndElevation(height);
    }

    private void SetStartElevation()
    {
        if (previousElevationType is null)
        {
            return;
        }

        if (!TryGetLengthValue(StartString, out var valueTopComparedToRelativeZero))
        {
            return;
        }

        var bottomOffset =
            previousElevationType?.GetElevationValue() ?? 0 - baseElevation;
        // Value bottom compared to RelativeZero
        var valueBottomComparedToRelativeZero =
            SelectedElevationTypeElement?.GetElevationValue() ?? 0 - baseElevation;
        // Height is in bottom
        var height = valueTopComparedToRelativeZero + bottomOffset - valueBottomComparedToRelativeZero;
        SetStartElevation(height);
    }

    private void IncreaseArc(object? parameter)
    {
        // A step of 0.01 equals the change threshold in ArcCurve. The helper below writes the
        // field directly, so each step still takes effect.
        const double factor = 0.01;
        var arcCurve = ArcCurve + factor;
        IncreaseDecreaseArc(arcCurve);
    }

    /// <summary>
    /// This bypasses the ArcCurve setter, so its threshold and snapping do not apply here. The
    /// value is only clamped, and the host is asked to recompute only when no pick is active.
    /// </summary>
    private void IncreaseDecreaseArc(double arcCurve)
    {
        var arcCcurv = GetSettedCurve(arcCurve);
        arcCurveValue = arcCcurv;
        OnPropertyChanged(nameof(ArcCurve));
        if (!ServiceContainer.GetActiveUIDocument()
                             .GetOption()
                             .Equals(PickState.NotSpecifiedYet))
        {
            return;
        }

        ServiceContainer.GetActiveUIDocument()
                        .SetOption(CommandId.Increase_Decrease_Slope_command);
        ServiceContainer
           .GetExternalHandler()
           .ExecuteExecutable();
    }

    private void DecreaseArc(object? parameter)
    {
        const double factor = 0.01;
        var arcCurve = ArcCurve - factor;
        IncreaseDecreaseArc(arcCurve);
    }

    private double GetSettedCurve(double arcCurve)
    {
        // Clamps to [-1, 1]. For example, 1.005 becomes 1 and -1.2 becomes -1.
        if (arcCurve > 1)
        {
            return 1;
        }

        if (arcCurve < -1)
        {
            return -1;
        }

        return arcCurve;
    }

    private void OnUndo(object? parameter)
    {
        ServiceContainer.GetActiveUIDocument()
                        .SetOption(CommandId.Undo);
        ServiceContainer
           .GetExternalHandler()
           .ExecuteExecutable();
    }

    private void OnInsert(object? parameter)
    {
        ServiceContainer.GetActiveUIDocument()
                        .SetOption(CommandId.Insert);
        ServiceContainer
           .GetExternalHandler()
           .ExecuteExecutable();
    }

    /// <summary>
    /// Gives 0 when no element is a base reference.
    /// </summary>
    private double GetBaseOffset() =>
        ElevationTypeElements.Cast<ElevationReference>()
                             .FirstOrDefault(x => x.IsBase())
                             ?.GetElevationValue() ??
        0;

    private ElevationReference TryGetElevationType(ElevationSettings3 elevationInfo)
    {
        // The 2e-5 tolerance allows for rounding of stored heights. If nothing matches, it falls
        // back to the first base reference, or null when there is none.
        var selectedElevationTypeElement =
            ElevationTypeElements.Cast<ElevationReference>()
                                 .FirstOrDefault(x => Abs(x.GetElevationValue() -
                                                          elevationInfo.Height) <
                                                      2 * 1e-05);
        return selectedElevationTypeElement ??
               ElevationTypeElements.Cast<ElevationReference>()
                                    .FirstOrDefault(x => x.IsBase());
    }

    #endregion

    /// -------------------------------------------------------------------------------
    /// <summary>   Gets or sets the slope fix mode. </summary>
    /// <value> The slope fix mode. </value>
    public UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption Option
    {
        get => option;
        set
        {
            option = value;
            // The end field can only be edited in FixSlope mode.
            IsEndEnabled = Option.Equals(UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption.FixSlope);
            OnPropertyChanged(nameof(Option));
        }
    }

    /// <summary>   Gets or sets the start string. </summary>
    /// <value> The start string. </value>
    public string StartString
    {
        get => startString;
        set
        {
            startString = value;
            // Text that does not parse is kept as typed, and startElevation keeps its last value.
            // Example: typed 2, selected reference 10, base 4 gives 2 + 10 - 4 = 8.
            if (TryGetLengthValue(value, out var startValue))
            {
                startElevation = startValue + (SelectedElevationTypeElement?.GetElevationValue() ?? 0) - baseElevation;
            }

            OnPropertyChanged(nameof(StartString));
        }
    }

    /// <summary>   Gets or sets the end string. </summary>
    /// <value> The end string. </value>
    public string EndString
    {
        get => endString;
        set
        {
            endString = value;
            // The brush shows whether parsing succeeded. Invalid text returns before any change
            // notification.
            var b = TryGetLengthValue(value, out var valueTopComparedToRelativeZero);
            EndBrush = b
                           ? ViewColors.ValidBrush
                           : ViewColors.InvalidBrush;
            if (!b)
            {
                return;
            }

            var bottomOffset =
                (SelectedElevationTypeElement?.GetElevationValue() ?? 0) - baseElevation;
            // Height is in bottom
            var height = valueTopComparedToRelativeZero + bottomOffset;
            // Changes under 1e-5 only notify. This avoids a host round-trip when SetEndElevation
            // writes back a value that is already stored.
            if (Abs(endElevation - height) < 1e-05)
            {
                OnPropertyChanged(nameof(EndString));
                return;
            }

            endElevation = height;
            if (ServiceContainer.GetActiveUIDocument()
                                .GetOption()
                                .Equals(PickState.NotSpecifiedYet))
            {
                //! NO need to update elevation
                if (!Option.Equals(UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption.FixEndElevation))
                {
                    ServiceContainer.GetActiveUIDocument()
                                    .SetOption(CommandId.Increase_Decrease_Slope_command);
                    ServiceContainer
                       .GetExternalHandler()
                       .ExecuteExecutable();
                }
            }

            OnPropertyChanged(nameof(EndString));
        }
    }

    /// <summary>   Recalculates the slope from the horizontal distance. </summary>
    ///-------------------------------------------------------------------------------------------------
    /// <param name="dx">   The horizontal distance; values close to zero are ignored. </param>
    public void ApplySlopeChange(double dx)
    {
        // A near-zero dx is ignored so the division stays bounded. Example: end 5, start 2, dx 6
        // gives a slope of 0.5.
        if (Abs(dx) < 1e-05)
        {
            return;
        }

        var slope = (endElevation - startElevation) / dx;
        SetSlope(slope);
    }
    /// -------------------------------------------------------------------------------
    /// <summary>   Attempts to get length value from the given end string.   </summary>
    /// <param name="input"> . </param>
    /// <returns>   True if it succeeds, false if it fails. </returns>
    private bool TryGetLengthValue(string input, out double result) =>
        ServiceContainer.GetUnitConverter().CalculateInput(input, InternalUnitType.truncated_float,
            out result);

    /// <summary>   Gets or sets the slope string. </summary>
    /// <value> The slope string. </value>
    public string SlopeString
    {
        get => slopeString;
        set
        {
            slopeString = value;
            var b = TryGetSlopeValue(value, out var valueTopComparedToRelativeZero);
            SlopeBrush = b
                             ? ViewColors.ValidBrush
                             : ViewColors.InvalidBrush;
            if (!b)
            {
                return;
            }

            // A difference under 1e-5 is treated as unchanged. The brush is still updated, but no
            // request or notification follows.
            if (Abs(Slope - valueTopComparedToRelativeZero) < 1e-05)
            {
                return;
            }

            // Slope is set before the request, so the recompute reads the new value.
            Slope = valueTopComparedToRelativeZero;

            if (ServiceContainer.GetActiveUIDocument()
                                .GetOption()
                                .Equals(PickState.NotSpecifiedYet))
            {
                ServiceContainer.GetActiveUIDocument()
                                .SetOption(CommandId.Increase_Decrease_Slope_command);
                ServiceContainer
                   .GetExternalHandler()
                   .ExecuteExecutable();
            }

            OnPropertyChanged(nameof(SlopeString));
        }
    }

    /// <summary>   Attempts to get slope value from the given slope string. </summary>
    /// <param name="input">    The slope string. </param>
    /// <param name="value">    The parsed slope. </param>
    /// <returns>   True if it succeeds, false if it fails. </returns>
    private bool TryGetSlopeValue(string input, out double value) =>
        ServiceContainer.GetUnitConverter().CalculateInput(input, InternalUnitType.Slope, out value);

    /// <summary>   Gets or sets the arc curve. </summary>
    /// <value> The arc curve. </value>
    public double ArcCurve
    {
        get => arcCurveValue;
        set
        {
            // Changes under 0.01 are ignored. This includes resetting to 0 when the arc is already
            // within 0.01 of 0.
            if (Abs(value - arcCurveValue) < 0.01)
            {
                return;
            }

            arcCurveValue = Get_refined_arc_curve(value);

            if (ServiceContainer.GetActiveUIDocument()
                                .GetOption()
                                .Equals(PickState.NotSpecifiedYet))
            {
                ServiceContainer.GetActiveUIDocument()
                                .SetOption(CommandId.Increase_Decrease_Slope_command);
                ServiceContainer
                   .GetExternalHandler()
                   .ExecuteExecutable();
            }

            OnPropertyChanged(nameof(ArcCurve));
        }
    }

    /// <summary>   Gets the refined arc curve.</summary>
    /// <value> The refined arc curve. </value>
    private double Get_refined_arc_curve(double value)
    {
        // Snaps values near -1, 0 or 1 to that exact value. For example, 0.9995 becomes 1.
        if (arcSnapValues.Any(x => Abs(x - value) < 0.001))
        {
            return arcSnapValues.FirstOrDefault(x => Abs(x - value) < 0.001);
        }

        return value;
    }

    /// <summary>   Is end enabled. </summary>
    /// <value> The is end enabled. </value>
    public bool IsEndEnabled
    {
        get => isEndEnabled;
        set
        {
            isEndEnabled = value;
            OnPropertyChanged(nameof(IsEndEnabled));
        }
    }

    /// <summary>   Gets or sets the end brush. </summary>
    /// <value> The end brush. </value>
    public SolidColorBrush EndBrush
    {
        get => endBrush;
        set
        {
            endBrush = value;
            OnPropertyChanged(nameof(EndBrush));
        }
    }

    /// <summary>   Gets or sets the slope brush. </summary>
    /// <value> The slope brush. </value>
    public SolidColorBrush SlopeBrush
    {
        get => slopeBrush;
        set
        {
            slopeBrush = value;
            OnPropertyChanged(nameof(SlopeBrush));
        }
    }

    private void SetStartElevation(double start) =>
        StartString = ServiceContainer.GetUnitConverter().ConvertToCurrentDimension(start,
            InternalUnitType.truncated_float);

    private void SetEndElevation(double end) =>
        EndString = ServiceContainer.GetUnitConverter().ConvertToCurrentDimension(end,
            InternalUnitType.truncated_float);

    /// <summary>
    /// The SlopeString setter already stored the parsed, formatted value. Assigning afterwards
    /// keeps the exact number that was passed in.
    /// </summary>
    private void SetSlope(double slope)
    {
        SlopeString = ServiceContainer.GetUnitConverter().ConvertToCurrentDimension(slope,
            InternalUnitType.Slope);
        Slope = slope;
    }

    /// <summary>   Gets or sets the slope. </summary>
    /// <value> The slope. </value>
    public double Slope
    {
        get => slopeValue;
        // This raises no change notification. The view follows SlopeString.
        set => slopeValue = value;
    }

    /// <summary>   Change bottom elevation. </summary>
    /// <param name="dx">   The delta x. </param>
    ///-------------------------------------------------------------------------------------------------
    public void ApplyDelta(double dx)
    {
        // Only these two modes are handled. Any other value throws.
        switch (Option)
        {
            case UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption.FixEndElevation:
                AdjustEndElevation(dx);
                break;
            case UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption.FixSlope:
                ApplySlopeChange(dx);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>   Change bottom. </summary>
    /// <param name="dx">   The delta x. </param>
    ///-------------------------------------------------------------------------------------------------
    public void AdjustEndElevation(double dx)
    {
        if (Abs(dx) < 1e-05)
        {
            return;
        }

        // Example: startElevation 8, dx 10, slope 0.5 gives dy 5. With the selected reference at
        // 10 and base at 4, the end shown is 13 - 10 + 4 = 7.
        var dy = dx * Slope;
        var end = startElevation + dy - SelectedElevationTypeElement.GetElevationValue() + baseElevation;
        SetEndElevation(end);
    }

    /// <summary>   Populates Elevation. </summary>
    ///-------------------------------------------------------------------------------------------------
    /// <param name="corssedPoints">    The crossed points. </param>
    public void SetFromPoints(IList<XYZ> corssedPoints)
    {
        // At least two points are required. First throws on an empty list, and index 1 throws when
        // there is only one point.
        ArcCurve = 0;
        var mm = corssedPoints.First();
        var baseOffset = GetSelectedRelativeZero() - baseElevation;
        // Example: point Z 12, selected reference 10, base 4 gives an offset of 6 and a start of
        // 6.
        var start = mm.Z - baseOffset;
        var dd = corssedPoints[1];
        var end = dd.Z - baseOffset;
        SetStartElevation(start);
        SetEndElevation(end);
        var height = dd.Z - mm.Z;
        // Z is dropped so the slope uses horizontal distance only.
        var oo = new XYZ(mm.X, mm.Y, 0);
        XYZ hh = new XYZ(dd.X, dd.Y, 0);
        var distance = hh.DistanceTo(oo);
        var slope = height / distance;
        SetSlope(slope);
    }

    private double GetSelectedRelativeZero() =>
        SelectedElevationTypeElement.GetElevationValue();

    /// <summary>   Gets end elevation. </summary>
    /// <param name="distance"> The d distance. </param>
    /// <returns>   The end elevation. </returns>
    ///-------------------------------------------------------------------------------------------------
    public double GetElevationAt(double distance)
    {
        switch (Option)
        {
            case UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption.FixEndElevation:
                return GetBottomElevation(distance);
            case UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption.FixSlope:
                // In FixSlope the stored end is returned whatever the distance.
                return endElevation;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>   Gets bottom elevation. </summary>
    /// <param name="distance"> The d distance. </param>
    /// <returns>   The bottom elevation. </returns>
    ///-------------------------------------------------------------------------------------------------
    private double GetBottomElevation(double distance) => startElevation + Slope * distance;

    /// <summary>   Creates the elevation settings. </summary>
    /// <returns>   The new <see cref="ElevationSettings3"/></returns>
    /// ////////////////////////////////////////////////////////////////////////////////////////////
    public ElevationSettings3 CreateSettings() =>
        new ElevationSettings3(Option, SelectedElevationTypeElement.GetElevationType());

    /// <summary>   Initializes the controls.   </summary>
    public void Reset()
    {
        // This writes the backing fields directly so the setters send no host requests. Each
        // elevation becomes the selected reference minus base, so a displayed 0 sits at the
        // reference.
        startString = ServiceContainer.GetUnitConverter().ConvertToCurrentDimension(0, InternalUnitType.truncated_float);
        OnPropertyChanged(nameof(StartString));
        startElevation = SelectedElevationTypeElement.GetElevationValue() - baseElevation;
        endString = ServiceContainer.GetUnitConverter().ConvertToCurrentDimension(0, InternalUnitType.truncated_float);
        OnPropertyChanged(nameof(EndString));
        endElevation = SelectedElevationTypeElement.GetElevationValue() - baseElevation;
        slopeString = ServiceContainer.GetUnitConverter().ConvertToCurrentDimension(0, InternalUnitType.Slope);
        OnPropertyChanged(nameof(SlopeString));
        Slope = 0;
        // The setter ignores this when the arc is already within 0.01 of 0.
        ArcCurve = 0;
    }
}
