/*
 * Backs a simplify panel where the user types a percentage and the host supplies the interior
 * point count through SetInternalPointsCount. Setting either value re-checks the percentage and
 * refreshes IsSimplifyActive. When the percentage is valid, it also recomputes the predicted
 * remaining points as count times percentage. Each change raises PropertyChanged so bound controls
 * update. The command stores Simplify as the pending post action in the current-state service and
 * sends Escape. GetPercentageValue then reports the chosen percentage as a fraction.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Up;

internal partial class SimplifyViewModel : INotifyPropertyChanged
{
    private int _interiorPointsCount;
    private int _predictedAmountOfInteriorPoints;
    private SolidColorBrush _textBoxBrush;
    private string _percentageString;
    private bool _isSimplifyActive;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A new RelayCommand wrapping MakeSimplify is built on every read of this property.
    /// </summary>
    public RelayCommand SimplifyCommand =>
        new RelayCommand(MakeSimplify, null);

    private void MakeSimplify(object obj)
    {
        // The post action is set before Escape is sent.
        IoCContainer.ResolveMain<ICurrentState>().PostAction = PostAction.Simplify;

        IoCContainer.ResolveMain<IPressKey>().Esc();
    }

    public SimplifyViewModel()
    {
        // Goes through the setter, and since 100 is outside the accepted range, the box starts
        // with the invalid brush and simplifying disabled.
        PercentageString = "100";
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public int InteriorPointsCount
    {
        get { return _interiorPointsCount; }
        set
        {
            _interiorPointsCount = value;

            // With an invalid percentage the prediction is not recomputed and keeps its last
            // value.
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
        var doubleValue = GetDouble(PercentageString);

        if (doubleValue is null)
        {
            return;
        }

        var percentage = (double)doubleValue / 100;

        // Truncates toward zero: 250 points at "40" gives 250 * 0.4 = 100, while 7 points at "50"
        // gives 3.5, stored as 3.
        PredictedAmountOfInteriorPoints = (int)(InteriorPointsCount * percentage);
    }

    public int PredictedAmountOfInteriorPoints
    {
        get { return _predictedAmountOfInteriorPoints; }
        set
        {
            _predictedAmountOfInteriorPoints = value;
            OnPropertyChanged(nameof(PredictedAmountOfInteriorPoints));
        }
    }

    public SolidColorBrush TextBoxBrush
    {
        get { return _textBoxBrush; }
        set
        {
            _textBoxBrush = value;
            OnPropertyChanged(nameof(TextBoxBrush));
        }
    }

    public string PercentageString
    {
        get { return _percentageString; }
        set
        {
            _percentageString = value;

            var isValid = IsPercentageStringValid();

            CheckIsSimplifyActive();

            TextBoxBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

            if (isValid)
            {
                RecalculateApproxPoints();
            }

            OnPropertyChanged(nameof(PercentageString));
        }
    }

    /// <summary>
    /// Simplifying needs a valid percentage and interior points to remove.
    /// </summary>
    private void CheckIsSimplifyActive()
    {
        IsSimplifyActive = IsPercentageStringValid() && InteriorPointsCount > 0;
    }

    private bool IsPercentageStringValid()
    {
        var doubleValue = GetDouble(PercentageString);

        if (doubleValue is null)
        {
            return false;
        }

        // Both bounds are exclusive, so "0" and "100" fail and only whole values 1 to 99 pass once
        // GetDouble has dropped the fraction; "0.5" becomes 0 and fails.
        return doubleValue > 0 && doubleValue < 100;
    }

    private double? GetDouble(string stringValue)
    {
        // Parses with the invariant culture, so a dot is the decimal separator, then casts to int,
        // dropping any fraction: "12.9" yields 12.0. Null or unparsable text yields null.
        var doubleValue = double.TryParse(stringValue,
            NumberStyles.Any, CultureInfo.InvariantCulture, out var intValue)
            ? (int)intValue
            : (int?)null;

        if (doubleValue is null)
        {
            return null;
        }

        return (double)doubleValue;
    }

    public bool IsSimplifyActive
    {
        get { return _isSimplifyActive; }
        set
        {
            _isSimplifyActive = value;
            OnPropertyChanged(nameof(IsSimplifyActive));
        }
    }

    public void SetInternalPointsCount(int value)
    {
        InteriorPointsCount = value;
    }

    public double GetPercentageValue()
    {
        if (!IsPercentageStringValid())
        {
            return 0;
        }

        var value = GetDouble(PercentageString);

        // Returns a fraction, for example "25" gives 0.25; an invalid percentage returns 0 above
        // instead.
        return (double)value / 100;
    }
}
