/*
 * Backs an offset dialog through data binding. Text set in HeightOffsetString is parsed as a
 * distance by the unit formatter, and that result drives both the field's brush and whether Apply
 * is enabled. Apply needs at least one point and readable offset text, and it is recomputed
 * whenever either input changes. GetHeightOffset hands the parsed value to callers and falls back
 * to zero when the text can't be read. Each command property builds a new command on every read,
 * bound to OnCancel, OnApply or OnChangeOffset.
 */
using System.ComponentModel;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class OffsetViewModel : INotifyPropertyChanged
{
    private UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType _type;
    private Document _doc;
    private int _pointsCount;
    private string _heightOffsetString;
    private SolidColorBrush _heightOffsetBrush;
    private readonly IUnitFormatter _unitFormatter;
    private bool _isApplyEnabled;
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public RelayCommand2<IStateClearer> CancelCommand
    {
        get { return new RelayCommand2<IStateClearer>(OnCancel); }
    }

    public RelayCommand2<IStateClearer> ApplyCommand
    {
        get { return new RelayCommand2<IStateClearer>(OnApply); }
    }

    public RelayCommand ChangeOffsetCommand
    {
        get { return new RelayCommand(OnChangeOffset); }
    }

    public UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType Type
    {
        get { return _type; }
        set
        {
            _type = value;
            RaisePropertyChanged("Type");
        }
    }

    public Document Document
    {
        get { return _doc; }
        set
        {
            _doc = value;
            RaisePropertyChanged("Document");
        }
    }

    public int PointsCount
    {
        get { return _pointsCount; }
        set
        {
            _pointsCount = value;
            // Apply is refreshed before the count is announced, so listeners of PointsCount
            // already see the matching IsApplyEnabled.
            RefreshIsApplyEnabled();
            RaisePropertyChanged("PointsCount");
        }
    }

    public string HeightOffsetString
    {
        get { return _heightOffsetString; }
        set
        {
            _heightOffsetString = value;
            bool isValid = IsHeightOffsetValid();
            // The brush uses the same parse check as Apply, so the invalid brush always comes with
            // a disabled Apply.
            HeightOffsetBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            RefreshIsApplyEnabled();
            RaisePropertyChanged("HeightOffsetString");
        }
    }

    bool IsHeightOffsetValid()
    {
        // Only the success flag matters here; the value is thrown away and parsed again by
        // GetHeightOffset.
        bool success = _unitFormatter.TryParseValue(HeightOffsetString, InternalUnitType.DistanceType,
            out double _);
        return success;
    }

    public SolidColorBrush HeightOffsetBrush
    {
        get { return _heightOffsetBrush; }
        set
        {
            _heightOffsetBrush = value;
            RaisePropertyChanged("HeightOffsetBrush");
        }
    }

    public double GetHeightOffset()
    {
        bool success = _unitFormatter.TryParseValue(HeightOffsetString, InternalUnitType.DistanceType,
            out double heightOffset);
        // Unreadable text gives an offset of 0.0 rather than an error, so a caller can't tell bad
        // input from a real zero.
        if (success is false)
            return 0.0;

        return heightOffset;
    }

    public bool IsApplyEnabled
    {
        get { return _isApplyEnabled; }
        set
        {
            _isApplyEnabled = value;
            RaisePropertyChanged("IsApplyEnabled");
        }
    }

    void RefreshIsApplyEnabled()
    {
        // For example, 3 points with unreadable text, or 0 points with valid text, both leave
        // Apply disabled.
        IsApplyEnabled = _pointsCount > 0 && IsHeightOffsetValid();
    }
}
