namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using System.ComponentModel;

internal sealed partial class ObservableList : INotifyPropertyChanged
{
    /// <summary>
    /// Keeps the batch entries shown in the bound view.
    /// </summary>
    private IList<StatusMessage> _items;

    /// <summary>
    /// Setting the items through the property also raises PropertyChanged once during construction.
    /// </summary>
    public ObservableList(IList<StatusMessage> items)
    {
        Items = items;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The change notice fires only when the list is replaced; adding or removing entries in the
    /// same list raises nothing.
    /// </summary>
    public IList<StatusMessage> Items
    {
        get
        {
            return _items;
        }
        set
        {
            _items = value;
            // The property name comes from the lookup and must match this property's name,
            // otherwise bound views will not refresh.
            OnPropertyChanged(StringLookup.fsm(-502852562));
        }
    }
}
