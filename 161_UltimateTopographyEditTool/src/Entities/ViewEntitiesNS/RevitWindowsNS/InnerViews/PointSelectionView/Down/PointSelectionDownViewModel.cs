/*
 * Drives the point-selection panel's buttons without returning any results. Each command writes a
 * mode into the shared CurrentState and then sends Esc through PressKey, so the next step is
 * picked from that state. The region button works as a toggle. The first press sets
 * InsertTopography and relabels the button to apply. A second press, seeing that mode, sets
 * EscSender instead. The label and the enabled flags raise PropertyChanged so bound controls
 * refresh.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using static UltimateTopographyEditTool.IoC.IoCContainer;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down;

internal class PointSelectionDownViewModel : INotifyPropertyChanged
{
    private const string SpecifySurfaceStartLabel = "Draw Selection Region";
    private const string ApplySurfaceStartLabel = "Apply Selection Region";
    private string _specifySurfaceLabel;
    private bool _isSpecifySurfaceEnabled;
    private bool _isGetConnectedPointsEnabled;

    public event PropertyChangedEventHandler? PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChangedEventHandler? handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public PointSelectionDownViewModel(UIDocument uiDocument)
    {
        // Connected-point selection is always enabled, while region drawing is enabled only when
        // the filters factory accepts the active graphical view.
        IsGetConnectedPointsEnabled = true ;
        IsSpecifySurfaceEnabled = IoCContainer.FiltersFactory.IsViewProperForSpecifyBorder(uiDocument.ActiveGraphicalView);
        SetSepcifySurfaceBorderStartLabel();
    }

    /// <summary>
    /// Each read builds a new RelayCommand, but the commands hold no state, so a binding that reads
    /// them again gets an equivalent command.
    /// </summary>
    public RelayCommand GetBoundaryCommand => new RelayCommand(GetBoundary);
    public RelayCommand GetConnectedPointsCommand => new RelayCommand(GetConnectedPoints);
    public RelayCommand SpecifySurfaceRegionCommand => new RelayCommand(SpecifySurfaceRegion);

    public string SpecifySurfaceLabel
    {
        get => _specifySurfaceLabel;
        set
        {
            _specifySurfaceLabel = value;
            OnPropertyChanged();
        }
    }

    public bool IsSpecifySurfaceEnabled
    {
        get => _isSpecifySurfaceEnabled;
        set
        {
            _isSpecifySurfaceEnabled = value;
            OnPropertyChanged();
        }
    }

    private void SpecifySurfaceRegion(object obj)
    {
        // A PostAction still equal to InsertTopography means a region draw is under way, so this
        // press applies it instead of starting another.
        if (CurrentState.PostAction.Equals(PostAction.InsertTopography))
        {
            ApplyCurrentBorders();
            return;
        }

        StartSelection();
    }

    private void StartSelection()
    {
        // The state is set before Esc is sent, so it is already in place when the keypress is
        // handled.
        CurrentState.PostAction = PostAction.InsertTopography;
        PressKey.Esc();
        SpecifySurfaceLabel = ApplySurfaceStartLabel;
    }

    private void ApplyCurrentBorders()
    {
        // PostAction is left as InsertTopography and the label is not restored here;
        // SetSepcifySurfaceBorderStartLabel does that when it is called.
        CurrentState.EscSender = EscSender.SelectMarkedTopography;
        PressKey.Esc();
    }

    private void GetConnectedPoints(object obj)
    {
        CurrentState.PostAction = PostAction.SelectConnectedPoints;
        PressKey.Esc();
    }

    private void GetBoundary(object obj)
    {
        CurrentState.PostAction = PostAction.SelectMarkedTopography;
        PressKey.Esc();
    }


    public bool IsGetConnectedPointsEnabled
    {
        get => _isGetConnectedPointsEnabled;
        set
        {
            _isGetConnectedPointsEnabled = value;
            OnPropertyChanged();
        }
    }

    public void SetSepcifySurfaceBorderStartLabel()
    {
        SpecifySurfaceLabel = SpecifySurfaceStartLabel;
    }
}
