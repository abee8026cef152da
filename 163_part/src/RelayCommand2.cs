/*
 * Wraps a delegate as a WPF ICommand. Execute passes the parameter straight to the action,
 * CanExecute returns true when no predicate was given, and change notifications ride on
 * CommandManager.RequerySuggested, so the UI asks CanExecute again whenever WPF suggests a
 * requery.
 */
using System;
using System.Windows.Input;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class RelayCommand2 : ICommand
{
    private Action<object> _action;
    private Func<object, bool> _canExecute;
    public RelayCommand2(Action<object> action, Func<object, bool> canExecute = null)
    {
        _action = action;
        _canExecute = canExecute;
    }

    #region ICommand members
    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object parameter)
    {
        return _canExecute == null || _canExecute(parameter);
    }
    public void Execute(object parameter)
    {
        _action(parameter);
    }
    #endregion ICommand members
}
