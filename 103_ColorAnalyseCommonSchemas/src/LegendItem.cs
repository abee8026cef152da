/*
 * Holds one legend row for data binding: a Revit color, an optional start and end value, and a
 * validity flag. The color is kept twice, as a Revit Color and as a WPF SolidColorBrush, and each
 * form is converted to the other when it changes. Setters raise PropertyChanged for the view and
 * also call delegates registered through the Subscribe and Unsubscribe pairs, so other code learns
 * of edits to start, end, validity or color. The Silently methods and SetColorAndBrush change
 * values and refresh the view without calling those delegates.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using JetBrains.Annotations;
using Color = Autodesk.Revit.DB.Color;

internal sealed class LegendItem : INotifyPropertyChanged
{
    private Color _color;
    private readonly Document _uiDoc;
    private Visibility _colorVisibility;
    private Visibility _textVisibility;

    /// <summary>
    /// Multicast delegates grow with += and shrink with -= through the Subscribe and Unsubscribe
    /// methods; each is invoked with ?. so an empty list calls nothing.
    /// </summary>
    private Action<double?> _actionChangedStart;
    private Action<double?> _actionChangedEnd;
    private Action<bool> _actionChangedValid;
    private Action<Color> _actionChangedColor;

    /// <summary>
    /// The SubscribeBrushChanged overloads differ by parameter type: Action&lt;double?&gt; listens
    /// to start-value edits, Action&lt;bool&gt; to validity and Action&lt;Color&gt; to color.
    /// </summary>
    public void SubscribeBrushChanged(Action<double?> value)
    {
        _actionChangedStart += value;
    }

    public void UnsubscribeBrushChanged(Action<double?> value)
    {
        _actionChangedStart -= value;
    }

    public void SubscribeEndValueChanged(Action<double?> value)
    {
        _actionChangedEnd += value;
    }

    public void UnsubscribeEndValueChanged(Action<double?> value)
    {
        _actionChangedEnd -= value;
    }

    public void SubscribeBrushChanged(Action<bool> value)
    {
        _actionChangedValid += value;
    }

    public void UnsubscribeBrushChanged(Action<bool> value)
    {
        _actionChangedValid -= value;
    }

    public void SubscribeBrushChanged(Action<Color> value)
    {
        _actionChangedColor += value;
    }

    public void UnsubscribeBrushChanged(Action<Color> value)
    {
        _actionChangedColor -= value;
    }

    /// <summary>
    /// This setter raises no PropertyChanged; the IsValid setter, which sets it, raises it.
    /// </summary>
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

    private Visibility _isVisible;

    /// <summary>
    /// Whether the row's range is shown in the analysis window (it meets the surface's values).
    /// </summary>
    public Visibility IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }

    private bool _isValid;
    private bool _hasStartValue;
    private bool _hasEndValue;
    private double? _startValueForDisplayDouble;
    private double? _endValueForDisplayDouble;
    private Brush _brush;
    private bool _isCheckBoxEnabled;
    public bool IsValid
    {
        get => _isValid;
        set
        {
            // A valid row shows its color swatch and hides its text, and an invalid row does the
            // reverse; subscribers get the new flag before the view is notified.
            _isValid = value;
            ColorVisibility = IsValid ? Visibility.Visible : Visibility.Collapsed;
            TextVisibility = IsValid ? Visibility.Collapsed : Visibility.Visible;
            _actionChangedValid?.Invoke(IsValid);
            OnPropertyChanged(nameof(IsValid));
            OnPropertyChanged(nameof(ColorVisibility));
            OnPropertyChanged(nameof(TextVisibility));
        }
    }
    /// <summary>
    /// Fixed in the constructor from whether the initial start value was non-null; nothing else in
    /// the class changes it.
    /// </summary>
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
    /// FromRgb yields an opaque color, so the brush always has full alpha.
    /// </summary>
    private Brush GetBrushFromRevitColor(Color x) => new SolidColorBrush(System.Windows.Media.Color.FromRgb(x.Red, x.Green, x.Blue));

    public double? StartValueForDisplayDouble
    {
        get => _startValueForDisplayDouble;
        set
        {
            // Edits within 0.00001 are ignored: from 2.0, setting 2.000005 differs by 0.000005, so
            // neither subscribers nor the view hear of it. A null on either side always passes
            // through, so setting null twice notifies twice.
            if (_startValueForDisplayDouble != null && value != null && Math.Abs(value.Value - _startValueForDisplayDouble.Value) < 0.00001) return;
                
            _startValueForDisplayDouble = value;

            // Rows built without a start value never call start subscribers, though the view is
            // still notified.
            if (HasStartValue)
            {
                _actionChangedStart?.Invoke(StartValueForDisplayDouble);
            } 

            OnPropertyChanged(nameof(StartValueForDisplayDouble));
        }
    }
    public double? EndValueForDisplayDouble
    {
        get => _endValueForDisplayDouble;
        set
        {
            if (_endValueForDisplayDouble != null && value != null && Math.Abs(_endValueForDisplayDouble.Value - value.Value) < 0.00001)
                return;

            _endValueForDisplayDouble = value;

            if (HasEndValue)
            {
                _actionChangedEnd?.Invoke(EndValueForDisplayDouble);
            }

            OnPropertyChanged(nameof(EndValueForDisplayDouble));
        }
    }
    public Brush Brush
    {
        get => _brush;
        set
        {
            // _color is rebuilt from the new brush, so GetColor follows any brush set from the
            // view or through SetColor.
            _brush = value;
            _color = GetColorFromBrush(Brush);
            _actionChangedColor?.Invoke(_color);
            OnPropertyChanged(nameof(Brush));
        }
    }

    /// <summary>
    /// Reads only the red, green and blue channels of a SolidColorBrush; alpha is dropped.
    /// </summary>
    private Color GetColorFromBrush(Brush 
        x)
    {
        var brush = x as SolidColorBrush;
        return new Color(brush.Color.R, brush.Color.G, brush.Color.B);
    }

    /// <summary>
    /// Bypasses the tolerance check and the subscribers, but still raises PropertyChanged so
    /// bindings refresh.
    /// </summary>
    public void SetStartValueSilently(double? x)
    {
        _startValueForDisplayDouble = x;

        OnPropertyChanged(nameof(StartValueForDisplayDouble));
    }

    public void SetEndValueSilently(double? x)
    {
        _endValueForDisplayDouble = x;

        OnPropertyChanged(nameof(EndValueForDisplayDouble));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string x)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(x));
    }

    public LegendItem(Document x, double? y, double? z, Color c, bool valid)
    {
        _color = c;
        _uiDoc = x;

        // Brush and IsValid go through their setters, but no delegates can be subscribed yet, so
        // only PropertyChanged fires.
        Brush = GetBrushFromRevitColor(c);
        IsValid = valid;

        SetStartValueSilently(y);
        SetEndValueSilently(z);

        // The Has flags are set after the values, so the silent setters above decide nothing from
        // them.
        HasStartValue = y != null;
        HasEndValue = z != null;

        IsCheckBoxEnabled = true;
    }

    public Color GetColor()
    {
        return _color;
    }

    public void SetColor(Color x)
    {
        Brush = GetBrushFromRevitColor(x);
    }

    public bool IsCheckBoxEnabled
    {
        get => _isCheckBoxEnabled;
        set
        {
            _isCheckBoxEnabled = value;
            OnPropertyChanged(nameof(IsCheckBoxEnabled));
        }
    }

    public void DisableCheckBox()
    {
        IsCheckBoxEnabled = false;
    }

    public void EnableCheckBox()
    {
        IsCheckBoxEnabled = true;
    }

    /// <summary>
    /// Writes both fields directly, so unlike SetColor no color subscriber is called and _color is
    /// not read back from the brush.
    /// </summary>
    public void SetColorAndBrush(Color x)
    {
        _color = x;
        _brush = GetBrushFromRevitColor(x);
        OnPropertyChanged(nameof(Brush));
    }
}
