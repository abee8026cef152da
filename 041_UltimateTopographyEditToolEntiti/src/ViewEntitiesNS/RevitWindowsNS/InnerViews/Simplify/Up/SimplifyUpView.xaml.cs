/*
 * Hosts the Simplify Up user control and a bindable view model that turns a typed percentage into
 * a predicted interior point count. Setting PercentageString or InteriorPointsCount re-validates
 * the text and refreshes the activity flag. When the text holds a number from 0 to 100, either
 * setter also recomputes PredictedAmountOfInteriorPoints and raises change notifications.
 * SimplifyCommand stores a simplify post action in the shared current state and then sends Escape.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Up;

public partial class SimplifyUpView : UserControl
{
    public SimplifyUpView()
    {
        InitializeComponent();
    }
}

internal partial class SimplifyViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Upper bound of valid input, and the divisor that turns a percentage into a fraction.
    /// </summary>
    private const int ThresholdValue = 100;

    private int _interiorPointsCount;
    private int _predictedAmountOfInteriorPoints;
    private SolidColorBrush _textBoxBrush;
    private string _percentageString;
    private bool _isSimplifyActive;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// A new command instance is created each time this property is read.
    /// </summary>
    public RelayCommand SimplifyCommand => new(MakeSimplify, null);

    private void MakeSimplify(object obj)
    {
        // The post action is stored before Escape is sent, so it is already in the shared state
        // when the key press is processed.
        IoCContainer.ResolveMain<ICurrentState>().PostAction = PostAction.Simplify;
        IoCContainer.ResolveMain<IPressKey>().Esc();
    }

    public SimplifyViewModel()
    {
        // Going through the setter sets the valid brush and runs a first recalculation; the count
        // is still 0, so the prediction starts at 0.
        PercentageString = ThresholdValue.ToString();
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public int InteriorPointsCount
    {
        get => _interiorPointsCount;
        set
        {
            _interiorPointsCount = value;
            // An invalid percentage leaves the last prediction unchanged.
            if (IsPercentageStringValid())
            {
                RecalculateApproxPoints();
            }

            CheckIsSimplifyActive();
            OnPropertyChanged(nameof(InteriorPointsCount));
        }
    }

    private void RecalculateApproxPoints()
    {
        var percentageValue = GetDouble(PercentageString);
        if (!percentageValue.HasValue)
        {
            return;
        }

        // Example: text "25" with 2000 interior points gives 0.25 and a prediction of 500; the int
        // cast truncates any fraction.
        var asPercentage = percentageValue.Value / ThresholdValue;
        PredictedAmountOfInteriorPoints = (int)(InteriorPointsCount * asPercentage);
    }

    public int PredictedAmountOfInteriorPoints
    {
        get => _predictedAmountOfInteriorPoints;
        set
        {
            _predictedAmountOfInteriorPoints = value;
            OnPropertyChanged(nameof(PredictedAmountOfInteriorPoints));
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

    public string PercentageString
    {
        get => _percentageString;
        set
        {
            _percentageString = value;
            var isPercentageStringValid = IsPercentageStringValid();
            CheckIsSimplifyActive();
            TextBoxBrush = isPercentageStringValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            if (isPercentageStringValid)
            {
                RecalculateApproxPoints();
            }

            OnPropertyChanged(nameof(PercentageString));
        }
    }

    private bool IsPercentageStringValid()
    {
        var isDouble = GetDouble(PercentageString);
        if (!isDouble.HasValue)
        {
            return false;
        }

        // Both bounds are inclusive; because GetDouble truncates, "100.5" counts as 100 and
        // passes.
        return isDouble is <= ThresholdValue and >= 0;
    }

    private double? GetDouble(string stringValue)
    {
        // Invariant culture accepts only a dot as decimal separator whatever the system locale;
        // NumberStyles.Number also allows spaces, a leading sign and thousands separators.
        var tryParse = double.TryParse(stringValue, NumberStyles.Number, CultureInfo.InvariantCulture,
            out var valueDouble);
        // The value is truncated through an int, so "45.7" yields 45 despite the double return
        // type.
        int? valueInt = tryParse ? (int)valueDouble : null;
        return tryParse ? valueInt.Value : null;
    }

    public bool IsSimplifyActive
    {
        get => _isSimplifyActive;
        set
        {
            _isSimplifyActive = value;
            OnPropertyChanged(nameof(IsSimplifyActive));
        }
    }

    /// <summary>
    /// Goes through the InteriorPointsCount setter, so it triggers the same recalculation and
    /// notifications.
    /// </summary>
    public void SetInternalPointsCount(int value)
    {
        this.InteriorPointsCount = value;
    }

    public double GetPercentageValue()
    {
        if (!IsPercentageStringValid())
        {
            return ThresholdValue;
        }

        // Returns a fraction, e.g. text "40" gives 0.4.
        return GetDouble(PercentageString).Value / ThresholdValue;
    }
}
