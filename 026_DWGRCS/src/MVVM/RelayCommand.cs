/*
 * Untyped ICommand that wraps an execute delegate and an optional can-execute predicate.
 */
using System;
using System.Windows.Input;

namespace DWGRCS.MVVM;

public class RelayCommand : ICommand
{
    private Action<object> execute;
    private Func<object, bool> canExecute;

    public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
    {
        this.execute = execute;
        this.canExecute = canExecute;
    }
    
    public event EventHandler CanExecuteChanged
    {
        // CanExecuteChanged forwards to CommandManager.RequerySuggested, so WPF re-queries
        // CanExecute by itself and nothing here raises the event.
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter)
    {
        // With no predicate the command is always executable.
        return canExecute == null || canExecute(parameter);
    }

    public void Execute(object parameter)
    {
        execute(parameter);
    }


}
