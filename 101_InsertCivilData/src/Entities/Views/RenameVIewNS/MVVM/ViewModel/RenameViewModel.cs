/*
 * Holds the state of the rename dialog for one LinkElement. Both PreviousText and NewName start
 * with the element's current name. OK closes the window and records whether the name changed.
 * Cancel only closes, so IsOk stays false. The caller reads IsOk after the dialog closes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Annotations;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.Views.RenameVIewNS.MVVM.ViewModel;

internal class RenameViewModel : INotifyPropertyChanged
{
    private bool _isOk;
    private string _previousText;
    private string _newName;


    public RenameViewModel(LinkElement linkElement)
    {
        PreviousText = linkElement.Name;
        NewName = linkElement.Name;
        _isOk = false;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool IsOk()
    {
        return _isOk;
    }

    public string PreviousText
    {
        get => _previousText;
        set
        {
            _previousText = value;
            OnPropertyChanged(nameof(PreviousText));
        }
    }


    public string NewName
    {
        get => _newName;
        set
        {
            _newName = value;
            OnPropertyChanged(nameof(NewName));
        }
    }

    /// <summary>
    /// Each read of these properties builds a new RelayCommand.
    /// </summary>
    public RelayCommand<ICloseable> CancelCommand => new(Cancel);
    public RelayCommand<ICloseable> OkCommand => new(Ok);

    private void Ok(ICloseable obj)
    {
        if (obj != null)
            obj.Close();
        // Uses an ordinal, case-sensitive comparison. Changing "Road" to "road" counts as a
        // rename, while confirming the text unchanged leaves IsOk false.
        _isOk = NewName.Equals(PreviousText) == false;
    }

    private void Cancel(ICloseable obj)
    {
        if (obj != null)
            obj.Close();
    }
}
