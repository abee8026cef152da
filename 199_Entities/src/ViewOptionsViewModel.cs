/*
 * Offers two commands, each built fresh on every read, that pass the bound ICommandRunner to
 * OnRebuildAll or OnPreserveCurrent, and a SaveChoice flag that notifies bindings whenever it is
 * set.
 */
using System.ComponentModel;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed partial class ViewOptionsViewModel : INotifyPropertyChanged
{
    private bool _IsChoiceMade;
    private bool _SaveChoice;

    public ViewOptionsViewModel()
    {
        // Starts unchosen; the field has no public property, so only code inside the class reads
        // it.
        _IsChoiceMade = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public GenericRelayCommand<ICommandRunner> RebuildAllCommand
    {
        get
        {
            return new GenericRelayCommand<ICommandRunner>(OnRebuildAll);
        }
    }

    public GenericRelayCommand<ICommandRunner> PreserveCurrentCommand
    {
        get
        {
            return new GenericRelayCommand<ICommandRunner>(OnPreserveCurrent);
        }
    }

    public bool SaveChoice
    {
        get => _SaveChoice;
        set
        {
            _SaveChoice = value;
            OnPropertyChanged();
        }
    }
}
