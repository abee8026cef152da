/*
 * View model for the specify-surface panel: it exposes a label and two enabled flags with change
 * notification, plus three commands that each set the active UI document's current command id and
 * then notify the context manager. The region command toggles. If the region context is already
 * current, it switches to topography retrieval; otherwise it enters the region context and changes
 * the label.
 */
using System;
using System.ComponentModel;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SpecifySurfaceViewModel : INotifyPropertyChanged
{
    private readonly string _requestedContextLabelEvent;
    private readonly string _requestedContextLabelNotification;
    private bool _isGetConnectedPointsEnabled;
    private string _specifySurfaceLabel;
    private bool _isSpecifySurfaceEnabled;
    private PropertyChangedEventHandler _propertyChanged;

    /// <summary>
    /// Adds and removes handlers without a lock. Each loop combines or removes the handler against
    /// the value it last read, and CompareExchange retries if another thread changed the field in
    /// the meantime.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            var propertyChanged = _propertyChanged;
            PropertyChangedEventHandler comparand;
            do
            {
                comparand = propertyChanged;
                var value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                propertyChanged =
                    System.Threading.Interlocked.CompareExchange(ref _propertyChanged, value2, comparand);
            } while (propertyChanged != comparand);
        }
        remove
        {
            var propertyChanged = _propertyChanged;

            PropertyChangedEventHandler comparand;
            do
            {
                comparand = propertyChanged;
                var value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                propertyChanged =
                    System.Threading.Interlocked.CompareExchange(ref _propertyChanged, value2, comparand);
            } while (propertyChanged != comparand);
        }
    }

    /// <summary>
    /// Reads the backing delegate once, so a handler removed during the call can still be invoked.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName)
    {
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Each get creates a new command with no can-execute check, so binding code never shares one
    /// instance.
    /// </summary>
    public RelayCommand GetBoundaryCommand => new(OnTopoGetBoundaryClick, null);
    public RelayCommand GetConnectedPointsCommand => new(OnGetConnectedPointPressed, null);
    public RelayCommand SpecifySurfaceRegionCommand => new(OnSpecifySurfaceRegionPress, null);

    public string SpecifySurfaceLabel
    {
        get => _specifySurfaceLabel;
        set
        {
            _specifySurfaceLabel = value;
            OnPropertyChanged(nameof(SpecifySurfaceLabel));
        }
    }

    public bool IsSpecifySurfaceEnabled
    {
        get => _isSpecifySurfaceEnabled;
        set
        {
            _isSpecifySurfaceEnabled = value;
            OnPropertyChanged(nameof(IsSpecifySurfaceEnabled));
        }
    }

    /// <summary>
    /// Pressing while the region context is active leaves it for topography retrieval; any other
    /// current command enters the region context.
    /// </summary>
    private void OnSpecifySurfaceRegionPress(object obj)
    {
        if (ServiceContainer.GetActiveUIDocument().GetCurrentCommand().Equals(CommandId.SpecifySurfaceRegionContext))
        {
            OnTopoGetBoundaryClick();
            return;
        }

        OnSpecifySurfaceRegionPressedPress();
    }

    private void OnSpecifySurfaceRegionPressedPress()
    {
        // The command id is set before NotifyContextChanged, so listeners see the new context when
        // they are notified.
        ServiceContainer.GetActiveUIDocument().SetCurrentCommand(CommandId.SpecifySurfaceRegionContext);
        SpecifySurfaceLabel = _requestedContextLabelNotification;
        ServiceContainer.GetContextManager().NotifyContextChanged();
    }

    private void OnTopoGetBoundaryClick()
    {
        ServiceContainer.GetActiveUIDocument().SetCurrentCommand(CommandId.TopoRetreivalContext);
        ServiceContainer.GetContextManager().NotifyContextChanged();
    }

    private void OnGetConnectedPointPressed(object obj)
    {
        ServiceContainer.GetActiveUIDocument().SetCurrentCommand(CommandId.ConnectedPointsTopoRetreivalContext);
        ServiceContainer.GetContextManager().NotifyContextChanged();
    }

    private void OnTopoGetBoundaryClick(object obj)
    {
        ServiceContainer.GetActiveUIDocument().SetCurrentCommand(CommandId.TopoRetreivalContext);
        ServiceContainer.GetContextManager().NotifyContextChanged();
    }

    public bool IsGetConnectedPointsEnabled
    {
        get => _isGetConnectedPointsEnabled;
        set
        {
            _isGetConnectedPointsEnabled = value;
            OnPropertyChanged(nameof(IsGetConnectedPointsEnabled));
        }
    }

    /// <summary>
    /// Sets the label to the stored event text; setting it always raises PropertyChanged, even when
    /// the value is unchanged.
    /// </summary>
    public void ResetSpecifySurfaceLabel()
    {
        SpecifySurfaceLabel = _requestedContextLabelEvent;
    }
}
