using System.ComponentModel;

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
