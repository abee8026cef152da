/*
 * Backs a WPF panel with three button commands. Each command stores a command id in the shared
 * command manager and then raises the shared external event, so the work itself runs elsewhere.
 * The surface-region button toggles: a second press while SurfaceFromEdge is active switches back
 * to the default mode. The bound properties raise PropertyChanged on every set, even when the
 * value is unchanged. The specify-surface button is enabled only while the surface-from-edge
 * operation judges the view orthogonal.
 */
using System.ComponentModel;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SpecifySurfaceViewModel : INotifyPropertyChanged
{
    private string _specifySurfaceLabel;
    private bool _isSpecifySurfaceEnabled;
    private bool _isGetConnectedPointsEnabled;

    public SpecifySurfaceViewModel(UIDocument uiDocument)
    {
        // Starts with the connected-points button disabled; ToolModeController turns it on or off
        // later through its SetSettingFlag.
        IsGetConnectedPointsEnabled = false;
        ResetSpecifySurfaceLabel();
        IsSpecifySurfaceEnabled = ServiceLocator.GetSurfaceFromEdgeOperation().IsViewOrthogonal(uiDocument.ActiveGraphicalView);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName)
    {
        // When nothing has subscribed, the event is null and the call is skipped.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public RelayCommand GetBoundaryCommand
    {
        get
        {
            // Each read builds a new RelayCommand, with null as the second argument.
            return new RelayCommand(GetBoundary, null);
        }
    }

    public RelayCommand GetConnectedPointsCommand
    {
        get
        {
            return new RelayCommand(GetConnectedPoints, null);
        }
    }

    public RelayCommand SpecifySurfaceRegionCommand
    {
        get
        {
            return new RelayCommand(SpecifySurfaceRegion, null);
        }
    }

    public string SpecifySurfaceLabel
    {
        get
        {
            return _specifySurfaceLabel;
        }
        set
        {
            _specifySurfaceLabel = value;
            OnPropertyChanged(ResourceCache.GetString(2099181931));
        }
    }

    public bool IsSpecifySurfaceEnabled
    {
        get
        {
            return _isSpecifySurfaceEnabled;
        }
        set
        {
            _isSpecifySurfaceEnabled = value;
            OnPropertyChanged(ResourceCache.GetString(2099168909));
        }
    }

    private void SpecifySurfaceRegion(object parameter)
    {
        // Pressing again while SurfaceFromEdge is already the active command cancels instead of
        // starting.
        if (ServiceLocator.GetCommandManager().GetActiveCommand().Equals(CommandId.SurfaceFromEdge))
        {
            CancelSpecifySurface();
            return;
        }
        StartSpecifySurface();
    }

    private void StartSpecifySurface()
    {
        // The command is set before the event is raised, so the handler sees SurfaceFromEdge as
        // the active command.
        ServiceLocator.GetCommandManager().SetActiveCommand(CommandId.SurfaceFromEdge);
        SpecifySurfaceLabel = GetActiveSpecifySurfaceLabel();
        ServiceLocator.GetExternalEvent().Raise();
    }

    private void CancelSpecifySurface()
    {
        // Cancelling sets the mode to ElevationMode.Default and then raises the same event.
        ServiceLocator.GetCommandManager().SetActiveCommand(ElevationMode.Default);
        ServiceLocator.GetExternalEvent().Raise();
    }

    private void GetConnectedPoints(object parameter)
    {
        ServiceLocator.GetCommandManager().SetActiveCommand(CommandId.GetConnectedPoints);
        ServiceLocator.GetExternalEvent().Raise();
    }

    private void GetBoundary(object parameter)
    {
        ServiceLocator.GetCommandManager().SetActiveCommand(CommandId.GetBoundary);
        ServiceLocator.GetExternalEvent().Raise();
    }

    public bool IsGetConnectedPointsEnabled
    {
        get
        {
            return _isGetConnectedPointsEnabled;
        }
        set
        {
            _isGetConnectedPointsEnabled = value;
            OnPropertyChanged(ResourceCache.GetString(2099168915));
        }
    }

    public void ResetSpecifySurfaceLabel()
    {
        SpecifySurfaceLabel = GetDefaultSpecifySurfaceLabel();
    }
}
