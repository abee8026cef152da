/*
 * Holds the current alignment name and raises PropertyChanged each time it is assigned.
 */
using System.ComponentModel;

internal sealed partial class AlignmentNameNotifier : INotifyPropertyChanged
{
    private string _currentAlignmentName = string.Empty;

    public event PropertyChangedEventHandler PropertyChanged;

    public string CurrentAlignmentName
    {
        get => _currentAlignmentName;
        set
        {
            // There is no equality check, so assigning the same name again still raises the event.
            _currentAlignmentName = value;
            OnPropertyChanged(nameof(CurrentAlignmentName));
        }
    }

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
