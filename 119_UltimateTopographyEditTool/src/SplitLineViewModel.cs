/*
 * Backs the split line settings view: offset text, height mode, elevation reference, draw mode and
 * interpolation, each raising PropertyChanged when set. _elevationOffset holds the height
 * including the reference's elevation for Absolute mode, and _drawDistance the value for
 * AlongSurface mode; OffsetString shows one of them, in Absolute mode relative to the selected
 * reference. Setting OffsetString parses it with the unit formatter, colours the text box and
 * stores a valid value, while changing mode or reference rebuilds the text from the stored
 * numbers. Draw mode changes and the insert command pass work to the tool context and command
 * handler.
 */
using Autodesk.Revit.DB;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Media;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using HeightMode = UltimateTopographyEditTool.Common.EnumsNS.SplitLineMode;
using CurveKinds = UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SplitLineViewModel : INotifyPropertyChanged
{
    private double _drawDistance;
    private double _elevationOffset;
    /// <summary>
    /// Used as the offset when no elevation reference is selected, and added in
    /// ConvertOffsetToOtherElevationType.
    /// </summary>
    private readonly double _splitLineOffset;
    private Document _document;
    private SolidColorBrush _textBoxBrush;
    private HeightMode _splitLineMode;
    private string _offsetString;
    private ListCollectionView _elevationTypeItems;
    private ElevationReference _selectedElevationTypeElement;
    private CurveKinds _splitLineDrawMode;
    private bool _interpolate;
    private readonly IUnitFormatter _unitFormatter;
    private bool _isComboboxActive;
    private readonly IToolCommandHandler _commandHandler;
    private readonly IToolContext _toolContext;
    /// <summary>
    /// Draw mode before the last change, returned by GetPreviousDrawMode.
    /// </summary>
    private CurveKinds _splitLineDrawModeOld;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the name of the calling property.
    /// </summary>
    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// For Level settings, picks the item MatchesLevel accepts, else the first MatchesFirst
    /// accepts, else the first MatchesSecond accepts. Otherwise it picks the first item passing
    /// both IsActive and MatchesElevation, else the first over all items that MatchesFallback
    /// accepts. Returns null when nothing matches.
    /// </summary>
    private ElevationReference FindElevationTypeElement(SplitLineSettings parameters)
    {
        var context = new FindContext();
        context.Parameters = parameters;
        if (context.Parameters.ElevationType.Equals(EnumsNS.ElevationType.Level))
        {
            var levelElement = ElevationTypeItems.Cast<ElevationReference>().FirstOrDefault(context.MatchesLevel);
            if (levelElement == null)
            {
                levelElement = ElevationTypeItems.Cast<ElevationReference>()
                                   .FirstOrDefault(Predicates.FirstPredicate ?? (Predicates.FirstPredicate = Predicates.Instance.MatchesFirst))
                               ?? ElevationTypeItems.Cast<ElevationReference>()
                                   .FirstOrDefault(Predicates.SecondPredicate ?? (Predicates.SecondPredicate = Predicates.Instance.MatchesSecond));
            }
            return levelElement;
        }

        var element = ElevationTypeItems.Cast<ElevationReference>()
            .Where(Predicates.ActivePredicate ?? (Predicates.ActivePredicate = Predicates.Instance.IsActive))
            .FirstOrDefault(context.MatchesElevation);
        if (element == null)
            element = ElevationTypeItems.Cast<ElevationReference>()
                .FirstOrDefault(Predicates.FallbackPredicate ?? (Predicates.FallbackPredicate = Predicates.Instance.MatchesFallback));
        return element;
    }

    private double GetFirstElevationValue()
    {
        // Elevation of the first item MatchesValue accepts, or 0 when none does.
        return ElevationTypeItems.Cast<ElevationReference>()
            .FirstOrDefault(Predicates.ValuePredicate ?? (Predicates.ValuePredicate = Predicates.Instance.MatchesValue))
            ?.GetElevationValue() ?? 0d;
    }

    private string GetDistanceString(double value)
    {
        return _unitFormatter.FormatValue(value, InternalUnitType.Length);
    }

    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            RaisePropertyChanged();
        }
    }

    public SolidColorBrush TextBoxBrush
    {
        get => _textBoxBrush;
        set
        {
            _textBoxBrush = value;
            RaisePropertyChanged();
        }
    }

    public HeightMode SplitLineMode
    {
        get => _splitLineMode;
        set
        {
            // The mode is stored first, since UpdateOffsetString reads it to choose which stored
            // number to show; the combo box is active only in Absolute mode.
            _splitLineMode = value;
            UpdateOffsetString();
            IsComboboxActive = SplitLineMode == HeightMode.Absolute;
            RaisePropertyChanged();
        }
    }

    private void UpdateOffsetString()
    {
        switch (SplitLineMode)
        {
            case HeightMode.AlongSurface:
                SetOffsetString_SurfaceMode();
                break;
            case HeightMode.Absolute:
                SetOffsetString_AbsoluteMode();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetOffsetString_AbsoluteMode()
    {
        double offset;

        // Lifted arithmetic: with no reference selected the difference is null and
        // _splitLineOffset is shown instead. Example: _elevationOffset 12 and a reference at 10
        // give text 2.
        var offsetUi = _elevationOffset - SelectedElevationTypeElement?.GetElevationValue();

        if (offsetUi.HasValue)
            offset = offsetUi.Value;
        else
            offset = _splitLineOffset;
        OffsetString = GetDistanceString(offset);
    }

    private void SetOffsetString_SurfaceMode()
    {
        OffsetString = GetDistanceString(_drawDistance);
    }

    public string OffsetString
    {
        get => _offsetString;
        set
        {
            _offsetString = value;
            // Invalid text only sets InvalidBrush and keeps the stored numbers; valid text is
            // written back, so in Absolute mode text 2 with a reference at 10 stores 12 again.
            var stringIsValid = TryGetDistanceDouble(OffsetString, out var parameterValue);
            TextBoxBrush = stringIsValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            if (stringIsValid)
                SetInternalValue(parameterValue);
            RaisePropertyChanged();
        }
    }

    private void SetInternalValue(double value)
    {
        switch (SplitLineMode)
        {
            case HeightMode.AlongSurface:
                SetInternalValue_AlongSurface(value);
                break;
            case HeightMode.Absolute:
                SetInternalValue_Absolute(value);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetInternalValue_Absolute(double value)
    {
        var offsetWithLevel = value + SelectedElevationTypeElement?.GetElevationValue();
        // With no reference selected the sum is null and _elevationOffset becomes
        // -_splitLineOffset.
        _elevationOffset = offsetWithLevel ?? -_splitLineOffset;
    }

    private void SetInternalValue_AlongSurface(double value)
    {
        _drawDistance = value;
    }

    private bool TryGetDistanceDouble(string value, out double result)
    {
        // A null string counts as invalid, with result 0, before the formatter is asked.
        if (value == null)
        {
            result = 0d;
            return false;
        }
        return _unitFormatter.TryParseValue(value, InternalUnitType.Length, out result);
    }

    public ListCollectionView ElevationTypeItems
    {
        get => _elevationTypeItems;
        set
        {
            _elevationTypeItems = value;
            RaisePropertyChanged();
        }
    }

    public ElevationReference SelectedElevationTypeElement
    {
        get => _selectedElevationTypeElement;
        set
        {
            _selectedElevationTypeElement = value;
            ConvertOffsetToOtherElevationType();
            RaisePropertyChanged();
        }
    }

    private void ConvertOffsetToOtherElevationType()
    {
        // The current text only needs to be valid; its parsed value is not used, as the new text
        // comes from _elevationOffset.
        var offsetIsValid =
                   TryGetDistanceDouble(OffsetString, out var offset);

        if (!offsetIsValid || SelectedElevationTypeElement == null)
            return;

        // Keeps the stored height and shows it against the new reference: _elevationOffset 12, a
        // new reference at 5 and _splitLineOffset 0 give text 7, which the OffsetString setter
        // turns back into 12 in Absolute mode.
        var result = _elevationOffset - SelectedElevationTypeElement.GetElevationValue() + _splitLineOffset;
        OffsetString = GetDistanceString(result);
    }

    public CurveKinds SplitLineDrawMode
    {
        get => _splitLineDrawMode;
        set
        {
            // The old mode is saved before the overwrite so GetPreviousDrawMode can return it; the
            // redraw state is set before RunWithoutContext is called.
            _splitLineDrawModeOld = SplitLineDrawMode;
            _splitLineDrawMode = value;
            _toolContext.ApplyState(CommandId.RedrawSplitLines);
            _commandHandler.RunWithoutContext();
            RaisePropertyChanged();
        }
    }

    public bool Interpolate
    {
        get => _interpolate;
        set
        {
            _interpolate = value;
            RaisePropertyChanged();
        }
    }

    public bool IsComboboxActive
    {
        get => _isComboboxActive;
        set
        {
            _isComboboxActive = value;
            RaisePropertyChanged();
        }
    }

    public double? GetCurrentOffset()
    {
        // Returns the stored number for the current mode, so in Absolute mode it includes the
        // reference elevation rather than matching the text; it never returns null.
        var drawDistance = SplitLineMode == HeightMode.Absolute
            ? _elevationOffset
            : _drawDistance;

        return drawDistance;
    }

    public CurveKinds GetPreviousDrawMode()
    {
        return _splitLineDrawModeOld;
    }

    public RelayCommand InsertSplitLinesCommand
    {
        get
        {
            // A new command is built on every get; its parameter is ignored, and the insert state
            // is applied before the handler runs.
            return new RelayCommand(parameters =>
            {
                _toolContext.ApplyState(CommandId.InsertSplitLines);
                _commandHandler.RunWithoutContext();
            }, null);
        }
    }

    public SplitLineSettings BuildSplitLineParameters()
    {
        // SelectedElevationTypeElement must be set, as it is dereferenced here; both stored
        // numbers are passed whatever the mode.
        return new SplitLineSettings(
            _elevationOffset,
            _drawDistance,
            SplitLineMode,
            SelectedElevationTypeElement.GetElevationType(),
            SelectedElevationTypeElement.GetLevelId().Value,
            SplitLineDrawMode);
    }

    [Serializable]
    private sealed partial class Predicates
    {
        /// <summary>
        /// Predicate delegates over Instance methods, each cached here on first use at its call
        /// site.
        /// </summary>
        public static Func<ElevationReference, bool> FirstPredicate;
        public static Func<ElevationReference, bool> SecondPredicate;
        public static Func<ElevationReference, bool> ActivePredicate;
        public static Func<ElevationReference, bool> FallbackPredicate;
        public static Func<ElevationReference, bool> ValuePredicate;
        public static Func<ElevationReference, bool> ExtraPredicate;
        public static readonly Predicates Instance = new Predicates();
    }

    private sealed partial class FindContext
    {
        /// <summary>
        /// Settings read by MatchesLevel and MatchesElevation while FindElevationTypeElement
        /// searches.
        /// </summary>
        public SplitLineSettings Parameters;
    }
}
