/*
 * Backs a dialog offering two choices: rebuild everything or keep the current schedules. Both
 * commands close the window passed as their parameter, but only the rebuild command sets the flag
 * that IsRebuildRequested reports. Once the flag is set, nothing in the class clears it.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ScheduleChoiceViewModel : INotifyPropertyChanged
{
    #region INotifyPropertyChanged
    private bool _rebuildAll = false;
    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(String info)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
    #endregion

    public ScheduleChoiceViewModel() { _rebuildAll = false; }

    #region DelegateCommand
    /// <summary>
    /// Each get builds a new command object around the handler.
    /// </summary>
    public GenericRelayCommand<ICommandRunner> RebuildAllCommand { get { return new GenericRelayCommand<ICommandRunner>(RebuildAll_Execute); } }
    public GenericRelayCommand<ICommandRunner> PreserveCurrentCommand { get { return new GenericRelayCommand<ICommandRunner>(PreserveCurrent_Execute); } }

    private void PreserveCurrent_Execute(ICommandRunner window)
    {
        // A null window is ignored, so the command can run without a bound window.
        if (window != null)
        {
            window.Close();
        }
    }

    private void RebuildAll_Execute(ICommandRunner wd)
    {
        _rebuildAll = true;
        if (wd != null)
        {
            wd.Close();
        }
    }

    public bool IsRebuildRequested()
    {
        return _rebuildAll;
    }
    #endregion Delegate


    #region DataBinding

    private bool _saveChoice;
    public bool SaveChoice
    {
        get { return _saveChoice; }
        set
        {
            _saveChoice = value;
            RaisePropertyChanged("DisplayOnOff");
        }
    }

    #endregion

}
