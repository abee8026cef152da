/*
 * Wraps a delegate as a WPF command with an untyped parameter; with no predicate it can always
 * run, and CanExecuteChanged rides on CommandManager.RequerySuggested, so WPF requeries it by
 * itself.
 */
using System;
using System.Windows.Input;

internal sealed class DelegateCommand : ICommand
{
    private Action<object> _execute;
    private Func<object, bool> _canExecute;

    public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter)
    {
        return _canExecute == null || _canExecute(parameter);
    }

    public void Execute(object parameter)
    {
        _execute(parameter);
    }
}
