using System.ComponentModel;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Raises change notifications for bindings on behalf of the wrapped view model.
/// </summary>
internal sealed class NotifyingWrapper : INotifyPropertyChanged
{
    private ScatterViewModel m_viewModel;

    public NotifyingWrapper(ScatterViewModel viewModel)
    {
        m_viewModel = viewModel;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
