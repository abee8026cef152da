/*
 * Backs one range label: an optional start and end value, a Revit colour held alongside a WPF
 * brush, and a validity flag that chooses between a colour swatch and text. Setters pass changes
 * to optional callbacks for the owner and raise PropertyChanged for bindings. HasStartValue and
 * HasEndValue decide whether edits to each bound reach the owner.
 */
using System.ComponentModel;
using System;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Media;
using Color = Autodesk.Revit.DB.Color;

internal sealed partial class RangeLabelViewModel : INotifyPropertyChanged
{
    private Visibility _colorVisibility;
    private Visibility _textVisibility;
    private readonly Document _doc;
    private Color _color;
    /// <summary>
    /// Each callback is invoked with ?., so one left null is skipped.
    /// </summary>
    private Action<double?> _startValueChanged;
    private Action<double?> _endValueChanged;
    private Action<bool> _isValidChanged;
    private Action<Color> _colorChanged;
    private bool _isValid;
    private bool _hasStartValue;
    private bool _hasEndValue;
    private double? _startValue;
    private double? _endValue;
    private Brush _brush;
    public event PropertyChangedEventHandler PropertyChanged;
    private bool _isCheckBoxEnabled;

    /// <summary>
    /// The brush is set through its property, so _color is derived again from the converted brush.
    /// HasStartValue and HasEndValue come from whether each argument is non-null and are assigned
    /// after the values. Their private setters mean no code outside the class can change them.
    /// </summary>
    public RangeLabelViewModel(Document doc, double? startValue, double? endValue, Color color, bool isValid)
    {
        _color = color;
        _doc = doc;
        Brush = ConvertColor(color);
        IsValid = isValid;
        SetStartValue(startValue);
        SetEndValue(endValue);
        HasStartValue = startValue.HasValue;
        HasEndValue = endValue.HasValue;
        IsCheckBoxEnabled = true;
    }

    public Visibility ColorVisibility
    {
        get => _colorVisibility;
        set => _colorVisibility = value;
    }

    public Visibility TextVisibility
    {
        get => _textVisibility;
        set => _textVisibility = value;
    }

    /// <summary>
    /// There is no equality check. Setting the same value again still sets both visibilities, calls
    /// _isValidChanged and raises all three notifications.
    /// </summary>
    public bool IsValid
    {
        get => _isValid;
        set
        {
            _isValid = value;
            // Exactly one of the colour swatch and the text is visible at a time; neither
            // visibility property raises its own change notification, so it is raised here.
            ColorVisibility = IsValid ? Visibility.Visible : Visibility.Collapsed;
            TextVisibility = !IsValid ? Visibility.Visible : Visibility.Collapsed;
            _isValidChanged?.Invoke(IsValid);
            OnPropertyChanged();
            OnPropertyChanged(nameof(ColorVisibility));
            OnPropertyChanged(nameof(TextVisibility));
        }
    }

    public bool HasStartValue
    {
        get => _hasStartValue;
        private set => _hasStartValue = value;
    }

    public bool HasEndValue
    {
        get => _hasEndValue;
        private set => _hasEndValue = value;
    }

    /// <summary>
    /// When both the old and new values are non-null and differ by less than 0.00001, the call does
    /// nothing. For example, 2.000004 arriving over 2.0 is dropped, with no callback and no
    /// notification. A change from null, or to null, always goes through. The callback fires only
    /// when HasStartValue is true, but PropertyChanged is raised either way.
    /// </summary>
    public double? StartValueForDisplayDouble
    {
        get => _startValue;
        set
        {
            if (_startValue != null && value != null && Math.Abs((double)_startValue - (double)value) < 0.00001)
                return;
            _startValue = value;
            if (HasStartValue)
                _startValueChanged?.Invoke(StartValueForDisplayDouble);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Follows the same rule as the start value, using the same 0.00001 tolerance and gated by
    /// HasEndValue.
    /// </summary>
    public double? EndValueForDisplayDouble
    {
        get => _endValue;
        set
        {
            if (_endValue != null && value != null && Math.Abs((double)_endValue - (double)value) < 0.00001)
                return;
            _endValue = value;
            if (HasEndValue)
                _endValueChanged?.Invoke(EndValueForDisplayDouble);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// _color is always derived from the brush, so the two stay in step. Every set calls
    /// _colorChanged with the converted colour, even when the brush is unchanged.
    /// </summary>
    public Brush Brush
    {
        get => _brush;
        set
        {
            _brush = value;
            _color = ConvertColor(Brush);
            _colorChanged?.Invoke(_color);
            OnPropertyChanged();
        }
    }

    public bool IsCheckBoxEnabled
    {
        get => _isCheckBoxEnabled;
        set
        {
            _isCheckBoxEnabled = value;
            OnPropertyChanged();
        }
    }
}
